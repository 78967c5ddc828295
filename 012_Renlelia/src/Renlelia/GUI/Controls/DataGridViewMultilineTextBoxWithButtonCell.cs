/*
 * Provides a DataGridView text cell that paints a drop-down button at its right edge and hosts a
 * multiline text box with a list as its editor. The cell keeps the list's DataSource,
 * DisplayMember, ValueMember and DropDownStyle, copies them in Clone, and pushes them into the
 * editing control when editing starts. When the style is DropDownList and a value member is set,
 * the stored value is shown as the matching item's display member instead of its own text. Mouse
 * handlers track whether the pointer is over or pressing the button, and for which row, and Paint
 * reads those flags to choose how the button is drawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using Pelvira;

namespace Renlelia.GUI.Controls
{
    public class DataGridViewMultilineTextBoxWithButtonCell : DataGridViewTextBoxCell
    {
        #region helper
        /// <summary>
        /// Keeps the base size and vertical position of the error icon but moves it to x = 5 within
        /// the cell, on the side opposite the button.
        /// </summary>
        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {

            var _result = base.GetErrorIconBounds(graphics, cellStyle, rowIndex);
            _result.X = 5;
            return _result;

        }
        #endregion


        /// <summary>
        /// Copies the list settings and the drop-down style onto the clone made by the base class.
        /// </summary>
        public override object Clone()
        {
            DataGridViewMultilineTextBoxWithButtonCell _result = base.Clone() as DataGridViewMultilineTextBoxWithButtonCell;
            _result.DropDownStyle = DropDownStyle;
            _result.DataSource = DataSource;
            _result.DisplayMember = DisplayMember;
            _result.ValueMember = ValueMember;
            return _result;
        }

        #region data source
        /// <summary>
        /// Accepts any object, which is handed as is to the editor's list box; GetDisplayValue
        /// searches it only when it implements IList.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue("")]
        [AttributeProvider(typeof(IListSource))]
        public object DataSource { get { return m_DataSource; } set { m_DataSource = value; } }
        protected object m_DataSource;

        [DefaultValue("")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string DisplayMember { get { return m_DisplayMember; } set { m_DisplayMember = value; } }
        protected string m_DisplayMember;

        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string ValueMember { get { return m_ValueMember; } set { m_ValueMember = value; } }
        protected string m_ValueMember;
        #endregion

        #region Drop Down Style
        /// <summary>
        /// Only DropDownList changes behavior here: it makes the editor's text box read-only and
        /// turns on the display-member lookup in GetFormattedValue, while any other value leaves
        /// the text editable and shows the value's own text.
        /// </summary>
        public ComboBoxStyle DropDownStyle
        {
            get { return m_DropDownStyle; }
            set { m_DropDownStyle = value; }
        }
        protected ComboBoxStyle m_DropDownStyle;
        #endregion

        #region constructor
        public DataGridViewMultilineTextBoxWithButtonCell()
            : base()
        {


        }
        #endregion

        #region textbox initialization
        /// <summary>
        /// Resizes the editing textbox and sets its value when it gets an editing control
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="initialFormattedValue"></param>
        /// <param name="dataGridViewCellStyle"></param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue,
                dataGridViewCellStyle);

            // The grid creates the editing control from EditType; if it is some other type the
            // cast yields null and none of the setup below runs.
            DataGridViewMultilineTextBoxWithButtonEditingControl _textBox =
                this.DataGridView.EditingControl as DataGridViewMultilineTextBoxWithButtonEditingControl;

            if (_textBox != null)
            {
                // The flag stays true while the text box, list and values are set up, and is
                // cleared only after SetupControls and the button check.
                _textBox.IsInititalization = true;
                _textBox.textBox1.BorderStyle = BorderStyle.None;
                // Multiline and AcceptsReturn both follow the cell style: only WrapMode True
                // allows line breaks, so NotSet and False give a single-line box.
                _textBox.textBox1.AcceptsReturn =
                    _textBox.textBox1.Multiline = dataGridViewCellStyle.WrapMode == DataGridViewTriState.True;
                _textBox.textBox1.MaxLength = this.MaxInputLength;

                _textBox.m_listBox.DataSource = DataSource;
                _textBox.m_listBox.DisplayMember = DisplayMember;
                _textBox.m_listBox.ValueMember = ValueMember;

                // DropDownList restricts input to picking from the list, so the text box is
                // read-only; other styles allow typing.
                if (DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    _textBox.textBox1.ReadOnly = true;
                }
                else
                {
                    _textBox.textBox1.ReadOnly = false;
                }

                // A formatted value that is null or not a string becomes empty text; the raw Value
                // is passed separately, as a string or null.
                string _val = initialFormattedValue as string;
                if (_val == null) _val = string.Empty;
                _textBox.SetupControls(this.Value as string, _val);


                // If the pointer is over the button at the moment editing begins, the editor's
                // pressed flag is set.
                if (this.CheckInButton())
                {
                    _textBox.m_MouseDownInButton = true;
                }

                _textBox.IsInititalization = false;
                // The editor's height is forced to the owning row's height while its width is
                // kept; SetWindowPos then applies the same size to the window handle at its
                // current location.
                Size _itemSize = _textBox.Size;
                _itemSize.Height = this.OwningRow.Height;
                _textBox.Size = _itemSize;
                SafeNativeMethods.SetWindowPos(_textBox.Handle, 0, _textBox.Location.X, _textBox.Location.Y, _itemSize.Width, _itemSize.Height, 0);


            }
        }
        #endregion

        #region detach editing control
        /// <summary>
        /// Detaches the editing control
        /// </summary>
        public override void DetachEditingControl()
        {

            DataGridViewMultilineTextBoxWithButtonEditingControl _textBox =
                this.DataGridView.EditingControl as DataGridViewMultilineTextBoxWithButtonEditingControl;

            DataGridView _dataGridView = this.DataGridView;
            // Throws when the cell is not in a grid or nothing is being edited.
            if (_dataGridView == null || _dataGridView.EditingControl == null)
            {
                throw new InvalidOperationException();
            }
            // Clears the text box's undo buffer before the base detaches the control, so undo
            // history from this edit does not carry into the next one when the grid reuses the
            // editor.
            TextBox _editor = _textBox.textBox1;
            if (_editor != null)
            {
                _editor.ClearUndo();

            }

            base.DetachEditingControl();
        }

        #endregion

        #region Type Management
        /// <summary>
        /// Gets the editor for the cell.
        /// </summary>
        public override Type EditType
        {
            // The grid instantiates this type as the editor when editing starts.
            get
            {
                return typeof(DataGridViewMultilineTextBoxWithButtonEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);

            }
        }

        public override Type FormattedValueType
        {
            get
            {
                //use string for a clear display
                return typeof(string);
            }
        }
        #endregion

        #region DataSource Helper Methods
        /// <summary>
        /// Walks the data source item by item and compares each item's ValueMember value, as a
        /// string, to Value; the first match returns its DisplayMember value. For example, with
        /// ValueMember "Id" and DisplayMember "Name", Value "3" returns the Name of the first item
        /// whose Id converts to "3". A null or non-IList source, or no match, gives an empty
        /// string.
        /// </summary>
        public string GetDisplayValue(string Value)
        {

            if (DataSource != null)
            {
                IList l = DataSource as IList;
                if (l != null)
                {

                    foreach (object item in l)
                    {
                        if (Value == Convert.ToString(FilterItemOnProperty(item, this.ValueMember)))
                        {
                            return Convert.ToString(FilterItemOnProperty(item, this.DisplayMember));
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks the member up case-insensitively, using the currency manager's item properties
        /// when the data source provides one and the item's own properties otherwise. If no
        /// property is found or the lookup throws, the item itself is returned, which the caller
        /// then turns into the item's own text.
        /// </summary>
        private object FilterItemOnProperty(object item, string MemberName)
        {
            if (this.DataSource != null)
            {
                ICurrencyManagerProvider dsp = this.DataSource as ICurrencyManagerProvider;
                try
                {
                    PropertyDescriptor pd = null;
                    if (dsp != null)
                    {
                        pd = dsp.GetRelatedCurrencyManager(string.Empty).GetItemProperties().Find(MemberName, true);
                    }
                    else
                    {
                        pd = TypeDescriptor.GetProperties(item).Find(MemberName, true);
                    }
                    if (pd != null)
                    {
                        item = pd.GetValue(item);
                    }

                }
                catch { }
            }
            return item;
        }

        /// <summary>
        /// Formats the value.
        /// Overriden for redefining, what is the displayed value. 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rowIndex"></param>
        /// <param name="cellStyle"></param>
        /// <param name="valueTypeConverter"></param>
        /// <param name="formattedValueTypeConverter"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override object GetFormattedValue(object value, int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            // The base formatting runs first; a null result becomes empty text.
            value = base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            if (value == null) return string.Empty;

            // The lookup needs all three: a data source, a value member and the DropDownList
            // style; a value with no matching item then shows as empty text.
            if (this.DataSource != null && !string.IsNullOrEmpty(this.ValueMember) &&
                this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                return GetDisplayValue(value.ToString());
            }
            else
            {
                // In every other case the value is rendered through its type converter.
                return TypeDescriptor.GetConverter(value).ConvertToString(value);
            }
        }
        #endregion

        #region button painting
        /// <summary>
        /// Changing the value repaints the cell at once, so the cell must belong to a grid when it
        /// changes; setting the same value does nothing.
        /// </summary>
        public bool ShowButton
        {
            get { return m_ShowButton; }
            set
            {
                if (m_ShowButton != value)
                {
                    m_ShowButton = value;
                    this.DataGridView.InvalidateCell(this);
                }

            }
        }
        private bool m_ShowButton = true;

        protected override void Paint(Graphics graphics,
          Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
          DataGridViewElementStates cellState, object value,
          object formattedValue, string errorText,
          DataGridViewCellStyle cellStyle,
          DataGridViewAdvancedBorderStyle advancedBorderStyle,
          DataGridViewPaintParts paintParts)
        {
            base.Paint(
              graphics, clipBounds, cellBounds, rowIndex, cellState,
              value, formattedValue, errorText, cellStyle,
              advancedBorderStyle, paintParts);


            // The button is painted after the base content, over it, in the rectangle from
            // ButtonRect.
            if (m_ShowButton)
            {
                Rectangle _buttonRect = ButtonRect(rowIndex);
                ComboBoxState _state;
                // With visual styles, the pressed or hovered row gets the themed hot drop-down
                // button and any other row gets only a small arrow with no button face;
                // m_ButtonRowIndex limits the hot look to the row the flags were set for.
                if (ComboBoxRenderer.IsSupported)
                {
                    _state = ComboBoxState.Normal;
                    if (m_MouseDownInButton && m_ButtonRowIndex == rowIndex)
                    {
                        _state = ComboBoxState.Hot;
                        ComboBoxRenderer.DrawDropDownButton(graphics, _buttonRect, _state);
                    }
                    else if (m_MouseOverButton && m_ButtonRowIndex == rowIndex)
                    {
                        _state = ComboBoxState.Hot;
                        ComboBoxRenderer.DrawDropDownButton(graphics, _buttonRect, _state);
                    }
                    else
                    {
                        // The arrow is centered in the button and shifted one pixel right or down
                        // for odd sizes. Example: a button at x 183, y 40, 16 by 21 gives center
                        // (191, 50), then (191, 51), and the triangle (188, 49), (195, 49), (191,
                        // 53).
                        Point _arrowLocation = new Point(_buttonRect.Left + _buttonRect.Width / 2,
                           _buttonRect.Top + _buttonRect.Height / 2);
                        _arrowLocation.X += (_buttonRect.Width % 2);
                        _arrowLocation.Y += (_buttonRect.Height % 2);


                        Point[] triangle = new Point[]{
                                                    new Point(_arrowLocation.X - 3, _arrowLocation.Y - 2),
                                                    new Point(_arrowLocation.X + 4, _arrowLocation.Y - 2),
                                                    new Point(_arrowLocation.X, _arrowLocation.Y + 2)};
                        graphics.FillPolygon(SystemBrushes.ControlText,triangle);
                    }
                }
                else
                {
                    // Without visual styles a classic flat combo button is drawn, pushed only for
                    // the pressed row, and skipped when the rectangle is empty, as it is for a
                    // cell that is not displayed.
                    ButtonState _bstate = ButtonState.Flat;
                    if (m_MouseDownInButton && m_ButtonRowIndex == rowIndex)
                    {

                        _bstate = ButtonState.Flat | ButtonState.Pushed;
                    }
                    Rectangle _buttonRectRefresh = ButtonRect(rowIndex);
                    if (_buttonRectRefresh.Height > 0 && _buttonRectRefresh.Width > 0)
                    {
                        ControlPaint.DrawComboButton(graphics, _buttonRectRefresh, _bstate);
                    }
                }

            }
        }

        #region button size
        /// <summary>
        /// The button sits at the right of the cell's displayed rectangle, 16 pixels wide and one
        /// pixel short of its height, with one pixel left free at the right. Example: a cell with
        /// Right 200, Top 40, Height 22 gives x 183, y 40, width 16, height 21.
        /// </summary>
        private const int ButtonWidth = 16;
        private Rectangle ButtonRect(int rowIndex)
        {
            Rectangle _cellRect = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, rowIndex, false);
            return new Rectangle(_cellRect.Right - DataGridViewMultilineTextBoxWithButtonCell.ButtonWidth - 1, _cellRect.Top,
                DataGridViewMultilineTextBoxWithButtonCell.ButtonWidth, _cellRect.Height - 1);
        }
        #endregion

        public bool CheckInButton()
        {
            return CheckInButton(this.RowIndex);
        }

        /// <summary>
        /// The hit test uses the current screen position of the mouse converted to grid
        /// coordinates, not event coordinates, and is false whenever the button is hidden.
        /// </summary>
        private bool CheckInButton(int rowIndex)
        {
            bool _buttonFound = false;
            if (m_ShowButton)
            {

                Rectangle _buttonRect = ButtonRect(rowIndex);
                Point _p = this.DataGridView.PointToClient(Control.MousePosition);
              
                if (_buttonRect.Contains(_p))
                {
                    _buttonFound = true;
                }
            }
            return _buttonFound;
        }
        /// <summary>
        /// Clicks on the button are not forwarded to the base, so only clicks in the text area get
        /// the base handling.
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {

            if (!this.CheckInButton(e.RowIndex))
            {
                base.OnMouseClick(e);
            }

        }

        /// <summary>
        /// Each press first clears the pressed flag, then sets it, records the row and repaints
        /// that cell only when the press is inside the button.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_MouseDownInButton = false;
            if (CheckInButton(e.RowIndex))
            {
                m_MouseDownInButton = true;
                m_ButtonRowIndex = e.RowIndex;
                this.DataGridView.InvalidateCell(this.ColumnIndex, e.RowIndex);
            }
        }

        /// <summary>
        /// The release repaints the row recorded at press time, which may differ from the row now
        /// under the pointer.
        /// </summary>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {

            if (this.m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                this.DataGridView.InvalidateCell(this.ColumnIndex, m_ButtonRowIndex);
            }


            base.OnMouseUp(e);
        }
        /// <summary>
        /// Each flag that was set is cleared and the cell in the row being left is repainted.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
            if (m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                this.DataGridView.InvalidateCell(this.ColumnIndex, rowIndex);
            }
            if (m_MouseOverButton)
            {
                m_MouseOverButton = false;
                this.DataGridView.InvalidateCell(this.ColumnIndex, rowIndex);
            }
            base.OnMouseLeave(rowIndex);
        }

        /// <summary>
        /// Repaints only when the hover state flips, and records the row so Paint knows where to
        /// show the hot button.
        /// </summary>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            bool _btnPressed = CheckInButton(e.RowIndex);

            if (m_MouseOverButton != _btnPressed)
            {
                m_MouseOverButton = _btnPressed;
                m_ButtonRowIndex = e.RowIndex;
                this.DataGridView.InvalidateCell(this.ColumnIndex, e.RowIndex);
            }

            base.OnMouseMove(e);
        }
        /// <summary>
        /// The pressed and hover flags are qualified by m_ButtonRowIndex, which stays -1 until the
        /// first press in the button or hover change.
        /// </summary>
        private bool m_MouseDownInButton = false;
        private bool m_MouseOverButton = false;
        private int m_ButtonRowIndex = -1;
        #endregion



    }
}
