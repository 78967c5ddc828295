/*
 * Grid cell that shows text with a drop-down style button drawn at its right edge, and edits
 * through DataGridViewMultilineTextBoxWithButtonEditingControl. The cell keeps list settings
 * (DataSource, DisplayMember, ValueMember, DropDownStyle). It hands them to the editing control
 * when editing starts and uses them during formatting to turn a stored value into its display
 * text. Mouse handlers record whether the pointer is over or pressing the button, and in which
 * row, then invalidate that cell. Paint reads the same fields to draw the button as normal, hot or
 * pushed. The cell must belong to a grid, since painting, hit testing and invalidation all go
 * through DataGridView.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections;
using System.Drawing;
using System.ComponentModel;

namespace Pelvira.Controls
{
    public class DataGridViewMultilineTextBoxWithButtonCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Width in pixels of the button strip; ButtonRect places it against the cell's right edge.
        /// </summary>
        private const int ButtonWidth = 16;
        public DataGridViewMultilineTextBoxWithButtonCell() : base() { }
        /// <summary>
        /// Runs each time editing begins in this cell. It configures the editing control from this
        /// cell's style and list settings, loads the current value, then sizes the control to the
        /// row height. IsInititalization is raised for the whole setup and lowered before the
        /// resize.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewMultilineTextBoxWithButtonEditingControl ctl = DataGridView.EditingControl as DataGridViewMultilineTextBoxWithButtonEditingControl;
            if(ctl != null)
            {
                ctl.IsInititalization = true;
                ctl.textBox1.BorderStyle = BorderStyle.None;
                // A cell style with WrapMode True makes the box multiline and lets it take Enter
                // as input; any other wrap mode gives a single-line box.
                ctl.textBox1.AcceptsReturn = ctl.textBox1.Multiline = (dataGridViewCellStyle.WrapMode == DataGridViewTriState.True);
                ctl.textBox1.MaxLength = MaxInputLength;

                // The list box gets the same binding as the cell, so its entries match what
                // GetDisplayValue looks up.
                ctl.m_listBox.DataSource = DataSource;
                ctl.m_listBox.DisplayMember = DisplayMember;
                ctl.m_listBox.ValueMember = ValueMember;

                // DropDownList makes the text box read-only; every other style leaves it editable.
                if (DropDownStyle == ComboBoxStyle.DropDownList)
                    ctl.textBox1.ReadOnly = true;
                else
                    ctl.textBox1.ReadOnly = false;

                String val = initialFormattedValue as String;
                if (val == null)
                    val = String.Empty;
                // Passes two strings: the raw value (an int 42 becomes "42", null stays null) and
                // the formatted text, which is empty when the formatted value was null or not a
                // string.
                ctl.SetupControls((Value == null || Value is String) ? (String)Value : Convert.ToString(Value), val);
                // If the pointer is already over the button when editing starts, the editing
                // control is told that the press began there.
                if (CheckInButton())
                    ctl.m_MouseDownInButton = true;

                ctl.IsInititalization = false;

                // The control is stretched to the row height, and SetWindowPos applies the same
                // size, at the current location, to the native window.
                Size size = ctl.Size;
                size.Height = OwningRow.Height;
                ctl.Size = size;
                SafeNativeMethods.SetWindowPos(ctl.Handle, 0, ctl.Location.X, ctl.Location.Y, size.Width, size.Height, 0);
            }
        }
        /// <summary>
        /// Throws InvalidOperationException when no editing control is active. Otherwise it clears
        /// the text box undo history before the grid detaches the control, because the grid reuses
        /// one editing control for every cell of the same EditType.
        /// </summary>
        public override void DetachEditingControl()
        {
            DataGridViewMultilineTextBoxWithButtonEditingControl ctl = DataGridView.EditingControl as DataGridViewMultilineTextBoxWithButtonEditingControl;
            if (DataGridView == null || DataGridView.EditingControl == null)
                throw new InvalidOperationException();
            if (ctl.textBox1 != null)
                ctl.textBox1.ClearUndo();
            base.DetachEditingControl();
        }
        /// <summary>
        /// These overrides make the grid create
        /// DataGridViewMultilineTextBoxWithButtonEditingControl for editing, and treat both the
        /// stored and the shown value as strings.
        /// </summary>
        public override Type EditType { get { return typeof(DataGridViewMultilineTextBoxWithButtonEditingControl); } }
        public override Type ValueType { get { return typeof(String); } }
        public override Type FormattedValueType { get { return typeof(String); } }

        /// <summary>
        /// List source for the editing control and for the display text lookup; GetDisplayValue
        /// only searches it when it implements IList.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint), AttributeProvider(typeof(IListSource)), DefaultValue("")]
        public Object DataSource
        {
            get
            {
                return m_DataSource;
            }
            set
            {
                m_DataSource = value;
            }
        }
        /// <summary>
        /// Member read from each list item to get its shown text; passed to the list box and used
        /// by GetDisplayValue.
        /// </summary>
        [
            Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)),
            TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
            DefaultValue("")
        ]
        public String DisplayMember
        {
            get
            {
                return m_DisplayMember;
            }
            set
            {
                m_DisplayMember = value;
            }
        }
        /// <summary>
        /// Member compared against the cell value; when it is empty, GetFormattedValue skips the
        /// lookup.
        /// </summary>
        [
            TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
            DefaultValue(""),
            Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))
        ]
        public String ValueMember
        {
            get
            {
                return m_ValueMember;
            }
            set
            {
                m_ValueMember = value;
            }
        }

        /// <summary>
        /// DropDownList makes the editor read-only and makes formatting show the looked-up display
        /// text; other styles keep the text as typed.
        /// </summary>
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return m_DropDownStyle;
            }
            set
            {
                m_DropDownStyle = value;
            }
        }
        /// <summary>
        /// Simple is the default, so a new cell edits free text and formats without a lookup.
        /// </summary>
        protected ComboBoxStyle m_DropDownStyle = ComboBoxStyle.Simple;
        protected object m_DataSource = null;
        protected String m_DisplayMember;
        protected String m_ValueMember;
        /// <summary>
        /// Copies the four list settings onto the base clone, so cells made from a column template
        /// keep the same binding.
        /// </summary>
        public override object Clone()
        {
            DataGridViewMultilineTextBoxWithButtonCell cell = (DataGridViewMultilineTextBoxWithButtonCell)base.Clone();
            cell.DropDownStyle = DropDownStyle;
            cell.DataSource = DataSource;
            cell.DisplayMember = DisplayMember;
            cell.ValueMember = ValueMember;
            return cell;
        }

        /// <summary>
        /// Moves the error icon to X = 5 inside the cell, away from the button area at the right
        /// edge; the rest of the base bounds is kept.
        /// </summary>
        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            Rectangle retval = base.GetErrorIconBounds(graphics, cellStyle, rowIndex);
            retval.X = 5;
            return retval;
        }

        /// <summary>
        /// Returns the display member, as a string, of the first item in an IList source whose
        /// value member equals Value in string form. Returns an empty string when there is no
        /// source, the source is not an IList, or nothing matches.
        /// </summary>
        public String GetDisplayValue(string Value)
        {
            if (DataSource != null)
            {
                IList dl = DataSource as IList;
                if (dl != null)
                    foreach (var item in dl)
                    {
                        // The comparison is by string form: a Value of "3" matches an item whose
                        // ValueMember property holds the int 3.
                        if (Value == Convert.ToString(FilterItemOnProperty(item, ValueMember)))
                            return Convert.ToString(FilterItemOnProperty(item, DisplayMember));
                    }
            }
            return String.Empty;
        }
        /// <summary>
        /// Returns the named member of item, looking up the descriptor case-insensitively. The
        /// lookup goes through the source's currency manager, or through the item's own properties
        /// when the source has none. The item itself comes back when there is no source, the member
        /// is not found, or any step throws. For a list of plain strings with an empty member name,
        /// this makes each string compare and display as itself.
        /// </summary>
        private Object FilterItemOnProperty(Object item, string MemberName)
        {
            if (DataSource != null)
            {
                ICurrencyManagerProvider dl = DataSource as ICurrencyManagerProvider;
                try
                {
                    PropertyDescriptor prop;
                    if (dl != null)
                        prop = dl.GetRelatedCurrencyManager(String.Empty).GetItemProperties().Find(MemberName, true);
                    else
                        prop = TypeDescriptor.GetProperties(item).Find(MemberName, true);
                    if (prop != null)
                        item = prop.GetValue(item);
                }
                catch
                {
                }
            }
            return item;
        }
        /// <summary>
        /// Null formats as an empty string. With a source, a non-empty ValueMember and the
        /// DropDownList style, the base-formatted text is treated as a key and replaced by its
        /// display text (empty if not found). Otherwise the value goes through its type's
        /// converter.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            value = base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            if (value == null)
                return String.Empty;
            if (DataSource != null && !String.IsNullOrEmpty(ValueMember) && DropDownStyle == ComboBoxStyle.DropDownList)
                return GetDisplayValue(value.ToString());

            return TypeDescriptor.GetConverter(value).ConvertToString(value);
        }

        bool m_ShowButton = true;
        /// <summary>
        /// Changing the flag repaints this cell, and setting the same value does nothing; the
        /// setter needs the cell to be in a grid.
        /// </summary>
        public bool ShowButton
        {
            get { return m_ShowButton; }
            set
            {
                if (m_ShowButton != value)
                {
                    m_ShowButton = value;
                    DataGridView.InvalidateCell(this);
                }
            }
        }
        /// <summary>
        /// Draws the normal text cell first, then draws the button over its right edge when
        /// ShowButton is set.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (m_ShowButton)
            {
                // Calculate buttons location
                Rectangle buttonRect = ButtonRect(rowIndex);
                if (ComboBoxRenderer.IsSupported)
                {
                    // Use new Theme API to a draw a dropdown button thats shows
                    // focus and hot states.
                    ComboBoxState state = ComboBoxState.Normal;
                    // Pressed and hovered states look the same, drawn as the themed hot button,
                    // and only for the row held in m_ButtonRowIndex; every other row gets a bare
                    // triangle.
                    if (m_MouseDownInButton && m_ButtonRowIndex == rowIndex)
                    {
                        state = ComboBoxState.Hot;
                        ComboBoxRenderer.DrawDropDownButton(graphics, buttonRect, state);
                    }
                    else if (m_MouseOverButton && m_ButtonRowIndex == rowIndex)
                    {
                        state = ComboBoxState.Hot;
                        ComboBoxRenderer.DrawDropDownButton(graphics, buttonRect, state);
                    }
                    else
                    {
                        // draw triangle
                        Point triangleCenter = new Point(buttonRect.Left + buttonRect.Width / 2, buttonRect.Top + buttonRect.Height / 2);
                        // The remainder shifts the center by one pixel on odd sizes: a 16 by 21
                        // button gets its center at Left + 8, Top + 11.
                        triangleCenter.X += buttonRect.Width % 2;
                        triangleCenter.Y += buttonRect.Height % 2;
                        // These points give a downward triangle 7 pixels wide and 4 pixels high
                        // around that center.
                        Point[] points = new Point[]{
                        new Point(triangleCenter.X - 3, triangleCenter.Y -2),
                        new Point(triangleCenter.X + 4, triangleCenter.Y -2),
                        new Point(triangleCenter.X, triangleCenter.Y +2)};
                        graphics.FillPolygon(SystemBrushes.ControlText, points);
                    }
                }
                else
                {
                    // So use the old ComboBoxStyle to draw the button
                    ButtonState bstate = ButtonState.Flat;
                    // Without visual styles the button is drawn flat, and also pushed while a
                    // press in this row is active.
                    if (m_MouseDownInButton && m_ButtonRowIndex == rowIndex)
                    {
                        bstate = ButtonState.Flat | ButtonState.Pushed;
                    }
                    Rectangle rect = ButtonRect(rowIndex);
                    // A zero-size rectangle, as for a cell that is not displayed, is skipped.
                    if (rect.Height > 0 && rect.Width > 0)
                        ControlPaint.DrawComboButton(graphics, rect, bstate);
                }
            }
        }

        /// <summary>
        /// Button area in grid client coordinates: 16 pixels wide, one pixel in from the displayed
        /// cell's right edge and one pixel shorter than the cell. A cell with Right 200, Top 40 and
        /// Height 22 gives X 183, Y 40, width 16, height 21.
        /// </summary>
        private Rectangle ButtonRect(int rowIndex)
        {
            Rectangle cellRect = DataGridView.GetCellDisplayRectangle(ColumnIndex, rowIndex, false);
            return new Rectangle((cellRect.Right - ButtonWidth - 1), cellRect.Top, ButtonWidth, cellRect.Height - 1);
        }
        /// <summary>
        /// Hit test for the cell's own row; InitializeEditingControl calls it when editing starts.
        /// </summary>
        public bool CheckInButton()
        {
            return CheckInButton(RowIndex);
        }
        /// <summary>
        /// Converts the current screen mouse position to grid client coordinates, the same space
        /// ButtonRect uses, and tests whether the button contains it. Always false while the button
        /// is hidden.
        /// </summary>
        private bool CheckInButton(int rowIndex)
        {
            bool gridInButton = false;
            if (m_ShowButton)
            {
                Rectangle buttonRect = ButtonRect(rowIndex);
                // Get the mouse position relative to the cell
                Point mousePosition = DataGridView.PointToClient(Control.MousePosition);
                if (buttonRect.Contains(mousePosition))
                    gridInButton = true;
            }
            return gridInButton;
        }
        /// <summary>
        /// A click on the button never reaches the base handling; elsewhere the cell behaves as a
        /// plain text cell.
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (!CheckInButton(e.RowIndex))
                base.OnMouseClick(e);
        }
        /// <summary>
        /// Shared by the mouse handlers and Paint: a press flag, a hover flag and the row they
        /// refer to, which is -1 before any event.
        /// </summary>
        private bool m_MouseDownInButton = false;
        private bool m_MouseOverButton = false;
        private int m_ButtonRowIndex = -1;

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Cleared first, so a press outside the button drops any earlier pressed state.
            m_MouseDownInButton = false;
            if (CheckInButton(e.RowIndex))
            {
                m_MouseDownInButton = true;
                m_ButtonRowIndex = e.RowIndex;
                DataGridView.InvalidateCell(ColumnIndex, e.RowIndex);
            }
        }
        /// <summary>
        /// Repaints the row where the press happened, which may differ from the row under the
        /// release.
        /// </summary>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            if (m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                DataGridView.InvalidateCell(ColumnIndex, m_ButtonRowIndex);
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Clears whichever flags are set and repaints the cell, so the button returns to its
        /// normal look.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
            if (m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                DataGridView.InvalidateCell(ColumnIndex, rowIndex);
            }
            if (m_MouseOverButton)
            {
                m_MouseOverButton = false;
                DataGridView.InvalidateCell(ColumnIndex, rowIndex);
            }
            base.OnMouseLeave(rowIndex);
        }
        /// <summary>
        /// Invalidates only when the hover state flips, so moving within or outside the button does
        /// not repaint on every event.
        /// </summary>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            bool t = CheckInButton(e.RowIndex);
            if (m_MouseOverButton != t)
            {
                m_MouseOverButton = t;
                m_ButtonRowIndex = e.RowIndex;
                DataGridView.InvalidateCell(ColumnIndex, e.RowIndex);
            }
            base.OnMouseMove(e);
        }
    }
}
