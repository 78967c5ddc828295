/*
 * Renders a grid cell as measured, wrapping text with a 16-pixel combo arrow drawn at its right
 * edge, and hands editing to DataGridViewMultilineComboBoxEditingControl. Converting between
 * stored values and display text is delegated to that control's static FormatValue and
 * ParseFormattedValue, using the list source and members the cell gets from its column. Mouse
 * moves over the arrow toggle a hot state and repaint the cell. A click on the arrow starts
 * editing and sets a flag that InitializeEditingControl consumes to open the drop-down list. The
 * arrow's position depends on the border widths recorded in AdjustCellBorderStyle.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    using Graphics = System.Drawing.Graphics;

    class DataGridViewMultilineComboBoxCell : DataGridViewCell
    {
        /// <summary>
        /// Left, top, right and bottom border widths, stored in X, Y, Width and Height as
        /// BorderWidths returns them; GetButtonRectInCellBounds uses them to inset the arrow.
        /// </summary>
        private Rectangle _borderWidths;
        /// <summary>
        /// Set by OnMouseDown when a click on the arrow starts editing; InitializeEditingControl
        /// reads and clears it to open the list, and DetachEditingControl clears it too.
        /// </summary>
        private bool _buttonPressed;
        /// <summary>
        /// Hot state used by Paint; every change is followed by InvalidateCell so the arrow is
        /// redrawn.
        /// </summary>
        private bool _mouseOverButton;

        public DataGridViewMultilineComboBoxCell() { }

        /// <summary>
        /// Also used as the editor's value when Value is null.
        /// </summary>
        public override object DefaultNewRowValue
        { get { return ""; } }

        public override Type EditType
        { get { return typeof(DataGridViewMultilineComboBoxEditingControl); } }

        public override Type ValueType
        { get { return typeof(object); } }

        public override Type FormattedValueType
        { get { return typeof(string); } }

        public object ListDataSource { get; set; }

        public string ListItemDisplayMember { get; set; }

        public string ListItemValueMember { get; set; }

        /// <summary>
        /// Uses the current screen mouse position rather than event coordinates, converted to grid
        /// client coordinates to match GetCellDisplayRectangle in GetButtonRect.
        /// </summary>
        private bool IsMouseOverButton
        {
            get
            {
                Point p = DataGridView.PointToClient(Control.MousePosition);
                return GetButtonRect().Contains(p);
            }
        }

        /// <summary>
        /// Returns the base style unchanged and only records its border widths for arrow placement.
        /// </summary>
        public override DataGridViewAdvancedBorderStyle
            AdjustCellBorderStyle(DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStyleInput, DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStylePlaceholder, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            DataGridViewAdvancedBorderStyle dgvabsDefault = base.AdjustCellBorderStyle(dataGridViewAdvancedBorderStyleInput, dataGridViewAdvancedBorderStylePlaceholder, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            _borderWidths = BorderWidths(dgvabsDefault);
            return dgvabsDefault;
        }

        public override object Clone()
        {
            DataGridViewMultilineComboBoxCell cell = base.Clone() as DataGridViewMultilineComboBoxCell;
            cell._borderWidths = _borderWidths;
            cell.ListDataSource = this.ListDataSource;
            cell.ListItemDisplayMember = this.ListItemDisplayMember;
            cell.ListItemValueMember = this.ListItemValueMember;
            return cell;
        }

        public override void DetachEditingControl()
        {
            _mouseOverButton = false;
            _buttonPressed = false;
            base.DetachEditingControl();
        }

        /// <summary>
        /// The owning column must be a DataGridViewMultilineComboBoxColumn and the grid's editing
        /// control must be of EditType; otherwise the as casts yield null. The list source and
        /// members are assigned before Value.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewMultilineComboBoxColumn comboBoxCol = OwningColumn as DataGridViewMultilineComboBoxColumn;
            DataGridViewMultilineComboBoxEditingControl comboBoxCtrl = DataGridView.EditingControl as DataGridViewMultilineComboBoxEditingControl;

            comboBoxCtrl.Style = comboBoxCol.DropDownStyle;
            comboBoxCtrl.ListDataSource = this.ListDataSource;
            comboBoxCtrl.ListItemDisplayMember = this.ListItemDisplayMember;
            comboBoxCtrl.ListItemValueMember = this.ListItemValueMember;

            if (this.Value == null)
            { comboBoxCtrl.Value = this.DefaultNewRowValue; }
            else
            { comboBoxCtrl.Value = this.Value; }

            // && binds tighter than ||, so this opens the list if a click flagged the arrow, or if
            // the left button is held over the arrow right now. The second case covers
            // EditOnEnter, where OnMouseDown does not call BeginEdit.
            bool mouseButtonLeft = (Control.MouseButtons & MouseButtons.Left) != 0;
            if (_buttonPressed || IsMouseOverButton && mouseButtonLeft)
            {
                _buttonPressed = false;
                comboBoxCtrl.DropDownListVisible = true;
            }
        }

        /// <summary>
        /// Style and converters are ignored; parsing uses only the text and this cell's list
        /// settings.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return DataGridViewMultilineComboBoxEditingControl.ParseFormattedValue(formattedValue as string, ListDataSource, ListItemDisplayMember, ListItemValueMember);
        }

        /// <summary>
        /// Measures the display text wrapped to the column width minus the 16-pixel arrow and 6
        /// pixels of padding. For example, a 100-pixel column gives a 78-pixel wrap width, so long
        /// text grows in height. At 22 pixels or less, the base bounds are kept.
        /// </summary>
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            Rectangle contentRectangle = base.GetContentBounds(graphics, cellStyle, rowIndex); ;

            object value = GetValue(rowIndex);
            string formattedValue = GetFormattedValue(value, rowIndex, ref cellStyle, null, null, DataGridViewDataErrorContexts.Display) as string;

            int maxContentWidth = OwningColumn.Width - 16 - 6;
            if (maxContentWidth > 0)
            {
                SizeF sizeF = graphics.MeasureString(formattedValue, cellStyle.Font, maxContentWidth, StringFormat.GenericDefault);
                contentRectangle.Width = (int)Math.Ceiling(sizeF.Width);
                contentRectangle.Height = (int)Math.Ceiling(sizeF.Height);
            }

            return contentRectangle;
        }

        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            Rectangle r = base.GetErrorIconBounds(graphics, cellStyle, rowIndex);
            // Keeps the base size and Y but pins the icon at X = 5.
            r.X = 5;
            return r;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Commit contexts get the raw value back unchanged; every other context gets display
            // text.
            if ((context & DataGridViewDataErrorContexts.Commit) != 0)
            { return value; }
            return DataGridViewMultilineComboBoxEditingControl.FormatValue(value, this.ListDataSource, this.ListItemDisplayMember, this.ListItemValueMember);
        }

        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            // Adds 6 pixels each way to the measured text, e.g. 78 x 30 becomes 84 x 36. The arrow
            // width is not included.
            Size preferredSize = GetContentBounds(graphics, cellStyle, rowIndex).Size;
            preferredSize.Height += 6;
            preferredSize.Width += 6;
            return preferredSize;
        }

        /// <summary>
        /// Only acts outside edit mode on writable cells. Under EditOnEnter the grid begins editing
        /// when the cell becomes current, so only the flag is set.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (IsMouseOverButton && !IsInEditMode && !ReadOnly)
            {
                this._buttonPressed = true;

                if(DataGridView.EditMode != DataGridViewEditMode.EditOnEnter)
                {
                    DataGridView.CurrentCell = this;
                    DataGridView.BeginEdit(false);
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            // Clears the hot state when the mouse leaves, unless editing or read-only.
            if (_mouseOverButton && !IsInEditMode && !ReadOnly)
            {
                _mouseOverButton = false;
                DataGridView.InvalidateCell(this);
            }
            base.OnMouseLeave(rowIndex);
        }

        /// <summary>
        /// Invalidates only when the hot state changes, not on every move.
        /// </summary>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            if (!ReadOnly)
            {
                if (IsMouseOverButton)
                {
                    if (!_mouseOverButton)
                    {
                        _mouseOverButton = true;
                        DataGridView.InvalidateCell(this);
                    }
                }
                else
                {
                    if (_mouseOverButton)
                    {
                        _mouseOverButton = false;
                        DataGridView.InvalidateCell(this);
                    }
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Paints in three parts: the background, then the text and arrow, then the border. The
        /// arrow is only drawn when ContentForeground is requested.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
            bool readOnly = (cellState & DataGridViewElementStates.ReadOnly) != 0;
            bool paintBackground = (paintParts & DataGridViewPaintParts.Background) != 0;
            SolidBrush brush;
            if (paintBackground)
            {
                brush = null;
                // Selection colour wins over the read-only ControlLight shade, which wins over the
                // normal BackColor.
                if (selected)
                { brush = new SolidBrush(cellStyle.SelectionBackColor); }
                else
                     if (readOnly)
                { brush = new SolidBrush(SystemColors.ControlLight); }
                else
                { brush = new SolidBrush(cellStyle.BackColor); }
                graphics.FillRectangle(brush, cellBounds);
            }

            bool paintContentForeground = (paintParts & DataGridViewPaintParts.ContentForeground) != 0;
            if (paintContentForeground)
            {
                Rectangle contentArea = GetContentBounds(graphics, cellStyle, rowIndex);
                // Text starts 3 pixels in and is centred vertically: for a 40-pixel cell and
                // 16-pixel text, Y is offset by (40 - 16) / 2 = 12.
                RectangleF textArea = new Rectangle(cellBounds.X + 3, cellBounds.Y + (cellBounds.Height - contentArea.Height) / 2, contentArea.Width, contentArea.Height);
                bool textAreaExists = textArea.Width > 0 && textArea.Height > 0;
                if (textAreaExists)
                {
                    brush = null;
                    if (selected)
                    { brush = new SolidBrush(cellStyle.SelectionForeColor); }
                    else
                    { brush = new SolidBrush(cellStyle.ForeColor); }
                    graphics.DrawString(formattedValue as string, cellStyle.Font, brush, textArea, StringFormat.GenericDefault);
                }

                DataGridViewMultilineComboBoxEditingControl.ComboButtonState state = _mouseOverButton ? DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Hot : DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Normal;

                Rectangle buttonRect = GetButtonRectInCellBounds(cellBounds);

                DataGridViewMultilineComboBoxEditingControl.DrawComboButton(graphics, buttonRect, state);
            }
            bool paintBorder = (paintParts & DataGridViewPaintParts.Border) != 0;
            if (paintBorder)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }
        }

        private Rectangle GetButtonRect()
        {
            // Display rectangle in grid client coordinates, matching IsMouseOverButton's converted
            // mouse point.
            Rectangle cellBounds = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
            return GetButtonRectInCellBounds(cellBounds);
        }

        /// <summary>
        /// Insets the cell by its borders, then takes the rightmost 16 pixels at full inner height.
        /// For a cell at X = 100 with width 80 and a 1-pixel right border, the inner width is 79
        /// and the arrow spans X 163 to 179.
        /// </summary>
        private Rectangle GetButtonRectInCellBounds(Rectangle cellBounds)
        {
            Rectangle buttonRect = cellBounds;

            buttonRect.X += _borderWidths.X;
            buttonRect.Y += _borderWidths.Y;
            buttonRect.Width -= _borderWidths.X + _borderWidths.Width;
            buttonRect.Height -= _borderWidths.Y + _borderWidths.Height;

            Rectangle arrowRect = new Rectangle(buttonRect.X + buttonRect.Width - 16, buttonRect.Y, 16, buttonRect.Height);
            return arrowRect;
        }
    }
}
