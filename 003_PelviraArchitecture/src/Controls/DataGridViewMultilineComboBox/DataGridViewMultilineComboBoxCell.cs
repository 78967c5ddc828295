/*
 * Shows a bound list value as text, with a combo drop-down button drawn at the cell's right edge,
 * and edits it through DataGridViewMultilineComboBoxEditingControl. Display text comes from the
 * editing control's static FormatValue, and typed text goes back through its ParseFormattedValue,
 * both using the cell's list source and member names. Mouse handlers track hover over the button
 * for repainting and flag a button click, so that InitializeEditingControl opens the drop-down
 * list once editing begins. Button geometry uses border widths cached in AdjustCellBorderStyle;
 * until that runs, the button is placed as if all borders were zero.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    internal class DataGridViewMultilineComboBoxCell : DataGridViewCell
    {
        #region Fields

        /// <summary>
        /// Border thickness per side (X left, Y top, Width right, Height bottom) from the last
        /// AdjustCellBorderStyle call; GetButtonRectInCellBounds subtracts it so the button sits
        /// inside the borders.
        /// </summary>
        private Rectangle _borderWidths;

        /// <summary>
        /// Set by OnMouseDown when the button is clicked outside edit mode, consumed and cleared by
        /// InitializeEditingControl to open the list, and cleared again by DetachEditingControl.
        /// </summary>
        private bool _buttonPressed;

        /// <summary>
        /// Hover flag that Paint uses to choose the Hot or Normal button look; the mouse handlers
        /// flip it and invalidate the cell only when it changes, so plain movement does not
        /// repaint.
        /// </summary>
        private bool _mouseOverButton;

        #endregion Fields

        #region Constructors

        public DataGridViewMultilineComboBoxCell() : base()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// InitializeEditingControl substitutes this empty string when the cell Value is null.
        /// </summary>
        public override object DefaultNewRowValue => "";

        public override System.Type EditType => typeof(DataGridViewMultilineComboBoxEditingControl);

        public override System.Type ValueType => typeof(object);

        /// <summary>
        /// With a Commit context GetFormattedValue still hands back the raw value, not a string.
        /// </summary>
        public override System.Type FormattedValueType => typeof(string); // Это таже ячейка только в режиме просмотра, тут ттолько текст

        /// <summary>
        /// Filled from the owning column's CellTemplate getter, then passed to the editing control
        /// and used for both formatting and parsing.
        /// </summary>
        public object ListDataSource { get; set; }

        public string ListItemDisplayMember { get; set; }

        public string ListItemValueMember { get; set; }

        private bool IsMouseOverButton
        {
            get
            {
                // Reads the live cursor position rather than event coordinates, converting it from
                // screen to grid client space so it matches the rectangle from
                // GetCellDisplayRectangle.
                Point mousePisition = this.DataGridView.PointToClient(Control.MousePosition);
                return GetButtonRect().Contains(mousePisition);
            }
        }

        #endregion Properties

        #region Methods

        public override DataGridViewAdvancedBorderStyle AdjustCellBorderStyle(DataGridViewAdvancedBorderStyle advancedBorderStyleInput, DataGridViewAdvancedBorderStyle advancedBorderStylePlaceholder, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            var style = base.AdjustCellBorderStyle(advancedBorderStyleInput, advancedBorderStylePlaceholder, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            // Caching here as a side effect keeps the button geometry in step with the border
            // style the grid actually applies.
            _borderWidths = BorderWidths(style);
            return style;
        }

        

        public override object Clone()
        {
            var cell = base.Clone() as DataGridViewMultilineComboBoxCell;
            // The cached borders and list binding are custom state, so they are copied onto the
            // clone explicitly.
            cell._borderWidths = _borderWidths;
            cell.ListDataSource = this.ListDataSource;
            cell.ListItemDisplayMember = this.ListItemDisplayMember;
            cell.ListItemValueMember = this.ListItemValueMember;
            return cell;
        }

        public override void DetachEditingControl()
        {
            // Clearing both flags keeps a stale click or hover from reopening the list or drawing
            // a hot button the next time the cell is shown or edited.
            _mouseOverButton = false;
            _buttonPressed = false;
            base.DetachEditingControl();
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // Drop-down style comes from the owning column, while the list binding comes from the
            // cell itself.
            var column = this.OwningColumn as DataGridViewMultilineComboBoxColumn;
            var editingControl = this.DataGridView.EditingControl as DataGridViewMultilineComboBoxEditingControl;
            editingControl.Style = column.DropDownStyle;
            editingControl.ListDataSource = this.ListDataSource;
            editingControl.ListItemDisplayMember = this.ListItemDisplayMember;
            editingControl.ListItemValueMember = this.ListItemValueMember;
            if (this.Value == null)
                editingControl.Value = this.DefaultNewRowValue;
            else
                editingControl.Value = this.Value;
            bool lButtonIsDown = (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left;
            // The flag covers clicks caught by OnMouseDown; the second test opens the list when
            // editing starts while the left button is held over the button, even if the flag was
            // not set.
            if (_buttonPressed || (IsMouseOverButton && lButtonIsDown))
            {
                _buttonPressed = false;
                editingControl.DropDownListVisible = true;
            }
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // The type converters are ignored; the text is mapped back to a value by looking it up
            // in the cell's list source.
            return DataGridViewMultilineComboBoxEditingControl.ParseFormattedValue(
                formattedValue as string, this.ListDataSource,
                this.ListItemDisplayMember, this.ListItemValueMember);
        }

        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            var bounds = base.GetContentBounds(graphics, cellStyle, rowIndex);
            var value = this.GetValue(rowIndex);
            var text = (this.GetFormattedValue(value, rowIndex, ref cellStyle, null, null,
                DataGridViewDataErrorContexts.Display) as string);
            // Wrap width leaves room for the 16-pixel button plus 6 pixels of padding; for
            // example, a column 100 wide measures text at 78. If the result is zero or less, the
            // base bounds are returned unchanged.
            var width = this.OwningColumn.Width - 16 - 6;
            if (width > 0)
            {
                var size = graphics.MeasureString(text, cellStyle.Font, width, StringFormat.GenericDefault);
                // Measured sizes are rounded up so wrapped text is never clipped by a fractional
                // pixel.
                bounds.Width = (int)System.Math.Ceiling(size.Width);
                bounds.Height = (int)System.Math.Ceiling(size.Height);
            }
            return bounds;
        }

        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            Rectangle iconBounds = base.GetErrorIconBounds(graphics, cellStyle, rowIndex);
            // The error icon is pinned near the left edge, away from the button drawn on the
            // right.
            iconBounds.X = 5;
            return iconBounds;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Commit passes the value through untouched; every other context formats it to display
            // text through the list source.
            if ((context & DataGridViewDataErrorContexts.Commit) != 0)
                return value;
            return DataGridViewMultilineComboBoxEditingControl.FormatValue(value,
                this.ListDataSource, this.ListItemDisplayMember, this.ListItemValueMember);
        }

        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            var size = this.GetContentBounds(graphics, cellStyle, rowIndex).Size;
            // Adds 6 pixels of padding each way; measured text of 50×15 gives a preferred size of
            // 56×21.
            size.Height += 6;
            size.Width += 6;
            return size;
        }

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            // Acts only for a click on the button of a writable cell that is not already editing.
            if (IsMouseOverButton && !this.IsInEditMode && !ReadOnly)
            {
                //Если применять вообще новый функционал, то у нас лишний вызов OnMouseDown и соотвесвенно повторный BeginEdit в базовом классе, поэтому будем работать через IsMouseOverButton 
                _buttonPressed = true;
                // In other edit modes, the cell is made current and BeginEdit(false) is called so
                // one click both starts editing and, through the flag, opens the list.
                if (this.DataGridView.EditMode != DataGridViewEditMode.EditOnEnter)
                {
                    this.DataGridView.CurrentCell = this;
                    this.DataGridView.BeginEdit(false);
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            // Hover is only cleared outside edit mode on writable cells, the same cases in which
            // it was set.
            if (_mouseOverButton && !this.IsInEditMode && !this.ReadOnly)
            {
                _mouseOverButton = false;
                this.DataGridView.InvalidateCell(this);
            }
            base.OnMouseLeave(rowIndex);
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            // Read-only cells never track hover, so their button always paints Normal.
            if (!ReadOnly)
            {
                if (IsMouseOverButton)
                {
                    if (!_mouseOverButton)
                    {
                        _mouseOverButton = true;
                        this.DataGridView.InvalidateCell(this);
                    }
                }
                else
                {
                    if (_mouseOverButton)
                    {
                        _mouseOverButton = false;
                        this.DataGridView.InvalidateCell(this);
                    }
                }
            }
            base.OnMouseMove(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            bool selected = (cellState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
            bool readOnly = (cellState & DataGridViewElementStates.ReadOnly) == DataGridViewElementStates.ReadOnly;
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                SolidBrush cellBackground = null;
                // Background priority is selected colour first, then the system light colour for
                // read-only cells, then the style's back colour.
                if (selected)
                    cellBackground = new SolidBrush(cellStyle.SelectionBackColor);
                else if (readOnly)
                    cellBackground = new SolidBrush(SystemColors.ControlLight);
                else
                    cellBackground = new SolidBrush(cellStyle.BackColor);
                graphics.FillRectangle(cellBackground, cellBounds);
            }
            if ((paintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground)
            {
                var contentBounds = GetContentBounds(graphics, cellStyle, rowIndex);
                // Text starts 3 pixels in from the left and is centred vertically; a 30-high cell
                // with 16-high content gives a top offset of 7.
                var textBounds = new RectangleF(
                    cellBounds.X + 3,
                    cellBounds.Y + (cellBounds.Height - contentBounds.Height) / 2,
                    contentBounds.Width,
                    contentBounds.Height);
                // Nothing is drawn when the measured box is empty.
                if (textBounds.Width > 0 && textBounds.Height > 0)
                {
                    Brush brush = null;
                    if (selected)
                        brush = new SolidBrush(cellStyle.SelectionForeColor);
                    else
                        brush = new SolidBrush(cellStyle.ForeColor);
                    graphics.DrawString(formattedValue as string, cellStyle.Font, brush, textBounds, StringFormat.GenericDefault);
                }

                // The button is drawn in the content pass in every state, Hot only while hovered.
                var buttonState = _mouseOverButton ? DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Hot :
                    DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Normal;
                var buttonBounds = GetButtonRectInCellBounds(cellBounds);
                DataGridViewMultilineComboBoxEditingControl.DrawComboButton(graphics, buttonBounds, buttonState);
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }
        }
        
        private Rectangle GetButtonRect()
        {
            // With cutOverflow false, the full cell rectangle is used even when the cell is partly
            // scrolled out of view.
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, false);
            return GetButtonRectInCellBounds(cellBounds);
        }

        private Rectangle GetButtonRectInCellBounds(Rectangle cellBounds)
        {
            var fullArea = cellBounds;
            fullArea.X += _borderWidths.X;
            fullArea.Y += _borderWidths.Y;
            fullArea.Width -= _borderWidths.X + _borderWidths.Width;
            fullArea.Height -= _borderWidths.Y + _borderWidths.Height;
            // A button 16 wide is placed against the inner right edge; cell (0,0,100,22) with
            // right and bottom borders of 1 gives inner area (0,0,99,21) and button (83,0,16,21).
            return new Rectangle(fullArea.X + fullArea.Width - 16, fullArea.Y, 16, fullArea.Height);
        }

        #endregion Methods
    }
}
