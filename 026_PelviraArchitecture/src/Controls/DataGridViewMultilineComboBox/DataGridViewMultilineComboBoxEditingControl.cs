/*
 * An editing control for a data grid cell that pairs a borderless multiline text box with a
 * self-drawn drop-down button and a popup list box hosted in a ToolStripDropDown. The Value
 * property holds the cell's underlying value, and the text box shows it through FormatValue, which
 * maps a value member to a display member across the list's data source. ParseFormattedValue maps
 * text back to a value when the grid sets a formatted value. Mouse handlers track hover and press
 * on the button, and a click builds a fresh popup sized from the owning column's settings and the
 * measured item heights. Picking an item by click, Enter or Space stores its value, updates the
 * text, closes the popup and ends the grid edit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// Provides editing facilities for <see cref="DataGridViewMultilineComboBoxCell">DataGridViewMultilineComboBoxCell</see>.
    /// </summary>
    internal class DataGridViewMultilineComboBoxEditingControl : Control, IDataGridViewEditingControl
    {
        #region Instance fields
        /// <summary>
        /// Width in pixels of the button at the right edge; GetButtonRectInBounds uses it to place
        /// the button, and OnSizeChanged uses it to shrink the text box.
        /// </summary>
        public const int ButtonWidth = 16;
        public const int TextAreaPadding = 3;

        /// <summary>
        /// With DropDownList the text box is read-only, and text set through
        /// EditingControlFormattedValue that matches no list item leaves the value null instead of
        /// keeping the raw string.
        /// </summary>
        private ComboBoxStyle _style = ComboBoxStyle.DropDown;
        private DataGridView _dataGridView;
        private int _rowIndex;
        private object _value;
        /// <summary>
        /// True while the popup is open; DropDownListVisible exposes it, and if it is set before
        /// PrepareEditingControlForEdit runs, that method opens the list.
        /// </summary>
        private bool _buttonPressed;
        private bool _mouseOverButton;
        /// <summary>
        /// Set only inside InitializeTextBox, so that text written from Value does not count as a
        /// user edit in OnTextBox_TextChanged.
        /// </summary>
        private bool _preventFromChangeValueNotification;
        /// <summary>
        /// Set by OnPopupStrip_Closing when the popup closes from a click elsewhere in the
        /// application while the pointer is over the button; the next OnMouseDown clears it instead
        /// of reopening, so a click on the button while the list is open just closes it.
        /// </summary>
        private bool _preventPopupStripFromShow;
        /// <summary>
        /// One-shot flag read by OnPaint: set before invalidating only the button so that paint
        /// does not also refresh the text box, then cleared by that paint.
        /// </summary>
        private bool _preventTextBoxFromRedraw;
        /// <summary>
        /// Holds the control's whole Bounds from the last size change, not just the button area;
        /// OnSizeChanged compares widths against it.
        /// </summary>
        private Rectangle _previousButtonBounds;
        private bool _valueChanged;
        #region Controls
        private ToolStripControlHost _listBoxWrapper;
        /// <summary>
        /// Built anew by each ShowDropDownList call and set back to null by OnPopupStrip_Closed, so
        /// it is non-null only while a popup exists.
        /// </summary>
        private ToolStripDropDown _popupStrip;
        private System.ComponentModel.IContainer components;
        private TextBox _textBox;
        private ListBoxEx _listBox;
        #endregion
        #endregion
        #region Public properties
        /// <summary>
        /// Visual state passed to the drawing helpers; OnPaint picks Pressed over Hot over Normal.
        /// </summary>
        public enum ComboButtonState
        {
            Normal,
            Hot,
            Pressed
        }

        /// <summary>
        /// Only reads or writes the pressed flag; setting it does not open or close the popup by
        /// itself.
        /// </summary>
        public bool DropDownListVisible
        {
            get { return _buttonPressed; }
            set { _buttonPressed = value; }
        }

        public object ListDataSource
        {
            get { return _listBox.DataSource; }
            set
            {
                // The list box is not in this control's Controls collection and sits only inside
                // the popup host, so it is given this control's BindingContext directly for data
                // binding.
                _listBox.DataSource = value;
                _listBox.BindingContext = this.BindingContext;
            }
        }

        public string ListItemDisplayMember
        {
            get { return _listBox.DisplayMember; }
            set
            {
                _listBox.DisplayMember = value;
                // A new display or value member changes how Value maps to text, so the text box is
                // reformatted.
                InitializeTextBox();
            }
        }

        public string ListItemValueMember
        {
            get { return _listBox.ValueMember; }
            set
            {
                _listBox.ValueMember = value;
                InitializeTextBox();
            }
        }

        public ComboBoxStyle Style
        {
            get { return _style; }
            set
            {
                if (_style != value)
                {
                    _style = value;
                    // Read-only text means only a list selection can change the shown text.
                    _textBox.ReadOnly = (_style == ComboBoxStyle.DropDownList);
                }
            }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                // Reformats the text box without marking the cell dirty, because InitializeTextBox
                // suppresses the change notification.
                _value = value;
                InitializeTextBox();
            }
        }
        #endregion
        #region Constructors
        public DataGridViewMultilineComboBoxEditingControl() : base()
        {
            InitializeComponent();
        }
        #endregion
        #region Public methods
        public static void DrawComboButton(Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            // Visual-styles rendering is used where the system supports it, and plain system pens
            // and brushes are used otherwise.
            if (ComboBoxRenderer.IsSupported)
                DrawStyledComboButton(graphics, bounds, state);
            else
                DrawUnstyledComboButton(graphics, bounds, state);
        }

        
        // Geting formatted value from value to displaing in text box.
        public static string FormatValue(object value, object dataSource, string displayMemberName, string valueMemberName)
        {
            // Returns the display text for a value. With no value member the value's own string is
            // used; otherwise the list (an IList, or IListSource.GetList) is scanned for the first
            // item whose value member equals the value. Example: value 2, items {Id=2,
            // Name="Two"}, valueMember "Id", displayMember "Name" gives "Two". With no display
            // member the matched member's string is returned.
            if (value == null)
                return String.Empty;
            if (String.IsNullOrEmpty(valueMemberName))
                return Pelvira.Util.ObjectToString(value);

            IList source = null;
            if (dataSource is IList)
                source = (IList)dataSource;
            else if (dataSource is IListSource)
                source = ((IListSource)dataSource).GetList();
            else
                return Pelvira.Util.ObjectToString(value);

            // Any exception during the scan, such as from a member name the items do not have,
            // ends it and the value's own string is returned.
            try
            {
                foreach (object item in source)
                {
                    Type type = item.GetType();
                    PropertyDescriptor valueMemberProperty = TypeDescriptor.GetProperties(item)[valueMemberName];
                    object memberValue = valueMemberProperty.GetValue(item);
                    if (memberValue.Equals(value))
                    {
                        if (!String.IsNullOrEmpty(displayMemberName))
                        {
                            PropertyDescriptor displayMemberProperty = TypeDescriptor.GetProperties(item)[displayMemberName];
                            return displayMemberProperty.GetValue(item).ToString();
                        }
                        else
                            return Pelvira.Util.ObjectToString(memberValue);
                    }
                }
            }
            catch {}
            return Pelvira.Util.ObjectToString(value);
        }

        // Returns result value of parsing of formatted value.
        public static object ParseFormattedValue(string formattedValue, object dataSource, string displayMemberName, string valueMemberName)
        {
            // Inverse of FormatValue: looks for the first item whose display member is a string
            // exactly equal to the text, case-sensitive. It returns that item's value member, or
            // the item itself when no value member is set. With no match or on an exception, the
            // text itself is returned.
            if (formattedValue == null)
                return null;
            if (String.IsNullOrEmpty(displayMemberName))
                return formattedValue;

            IList source = null;
            if (dataSource is IList)
                source = (IList)dataSource;
            else if (dataSource is IListSource)
                source = ((IListSource)dataSource).GetList();
            else
                return formattedValue;

            try
            {
                foreach (object item in source)
                {
                    Type type = item.GetType();
                    PropertyDescriptor displayMemberProperty = TypeDescriptor.GetProperties(item)[displayMemberName];
                    // The "as string" cast means items whose display member is not a string never
                    // match.
                    string memberValue = displayMemberProperty.GetValue(item) as string;
                    if ((memberValue != null) && memberValue.Equals(formattedValue))
                    {
                        if (!String.IsNullOrEmpty(valueMemberName))
                        {
                            PropertyDescriptor valueMemberProperty = TypeDescriptor.GetProperties(item)[valueMemberName];
                            return valueMemberProperty.GetValue(item);
                        }
                        else
                            return item;
                    }
                }
            }
            catch {}
            return formattedValue;
        }
        #endregion
        #region Protected methods
        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.GotFocus event.
        //
        // Parameters:
        //   e:
        //     An System.EventArgs that contains the event data.
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is passed on to the inner text box, and then to the popup's list host while a
            // popup is open, so keyboard input reaches the list.
            base.OnGotFocus(e);
            _textBox.Focus();
            if (_listBoxWrapper != null)
                _listBoxWrapper.Focus();
        }

        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.MouseLeave event.
        //
        // Parameters:
        //   e:
        //     An System.EventArgs that contains the event data.
        protected override void OnMouseLeave(EventArgs e)
        {
            // Hover is cleared here because OnMouseMove stops firing once the pointer has left the
            // control; only the button area is repainted.
            if (this._mouseOverButton)
            {
                this._mouseOverButton = false;
                this._preventTextBoxFromRedraw = true;
                this.Invalidate(this.GetButtonRect());
            }
            base.OnMouseLeave(e);
        }

        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.MouseDown event.
        //
        // Parameters:
        //   e:
        //     A System.Windows.Forms.MouseEventArgs that contains the event data.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press on the button opens the list when it is closed and not suppressed, and
            // closes it when it is still open. The suppression flag is cleared after either case,
            // so it only affects the one click that closed the popup.
            if (_mouseOverButton)
            {
                if (!_buttonPressed && !_preventPopupStripFromShow)
                {
                    _buttonPressed = true;
                    _preventTextBoxFromRedraw = true;
                    this.Invalidate(GetButtonRect());
                    ShowDropDownList();
                }
                else if (_buttonPressed)
                    _popupStrip.Close(ToolStripDropDownCloseReason.CloseCalled);

                _preventPopupStripFromShow = false;
            }
            base.OnMouseDown(e);
        }

        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.MouseMove event.
        //
        // Parameters:
        //   e:
        //     A System.Windows.Forms.MouseEventArgs that contains the event data.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The hover flag and repaint change only when the pointer crosses the button edge, not
            // on every move inside or outside it.
            Rectangle buttonRect = this.GetButtonRect();
            if (buttonRect.Contains(e.Location))
            {
                if (!_mouseOverButton)
                {
                    _mouseOverButton = true;
                    _preventTextBoxFromRedraw = true;
                    this.Invalidate(buttonRect);
                }
            }
            else if (_mouseOverButton)
            {
                _mouseOverButton = false;
                _preventTextBoxFromRedraw = true;
                this.Invalidate(buttonRect);
            }
            base.OnMouseMove(e);
        }

        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.Paint event.
        //
        // Parameters:
        //   e:
        //     A System.Windows.Forms.PaintEventArgs that contains the event data.
        protected override void OnPaint(PaintEventArgs e)
        {
            // The button is drawn on every paint; the text box is refreshed too unless this paint
            // came from a button-only invalidate.
            base.OnPaint(e);
            ComboButtonState state = ComboButtonState.Normal;
            if (_buttonPressed)
                state = ComboButtonState.Pressed;
            else if (_mouseOverButton)
                state = ComboButtonState.Hot;
            DrawComboButton(e.Graphics, GetButtonRect(), state);

            if (!_preventTextBoxFromRedraw)
                _textBox.Refresh();
            else
                _preventTextBoxFromRedraw = false;
        }

        //
        // Summary:
        //     Raises the System.Windows.Forms.Control.SizeChanged event.
        //
        // Parameters:
        //   e:
        //     An System.EventArgs that contains the event data.
        protected override void OnSizeChanged(EventArgs e)
        {
            // GetButtonRectInBounds keeps the current X but takes the width from its argument, so
            // a wider control repaints the old button spot and a narrower one repaints the new
            // spot. Both cases then repaint correctly.
            if (this.Bounds.Width > this._previousButtonBounds.Width)
                this.Invalidate(this.GetButtonRectInBounds(this._previousButtonBounds));
            if (this.Bounds.Width < this._previousButtonBounds.Width)
                this.Invalidate(this.GetButtonRect());
            this._previousButtonBounds = this.Bounds;

            // Text box layout: with padding 3 it sits at (3, 2) and is smaller by (16 + 6, 4); a
            // 196x182 control gives a 174x178 text box.
            int padding = 3;
            Size textBoxButtonPadding = new Size(ButtonWidth + 2 * padding, 2 * (padding - 1));
            this._textBox.Location = new Point(padding, padding - 1);
            this._textBox.Size = Size.Subtract(this.Size, textBoxButtonPadding);
            base.OnSizeChanged(e);
        }
        #endregion
        #region Private methods
        private Rectangle GetButtonRect()
        {
            return GetButtonRectInBounds(this.Bounds);
        }

        /// <summary>
        /// X is the current Bounds.X plus the given width minus ButtonWidth, and Y is the current
        /// Bounds.Y. Example: Bounds (10, 20, 100, 22) gives (94, 20, 16, 22).
        /// </summary>
        private Rectangle GetButtonRectInBounds(Rectangle bounds)
        {
            Rectangle rect = Bounds;
            return new Rectangle(rect.X + bounds.Width - DataGridViewMultilineComboBoxEditingControl.ButtonWidth, this.Bounds.Y, DataGridViewMultilineComboBoxEditingControl.ButtonWidth, bounds.Height);
        }

        private void InitializeTextBox()
        {
            // The guard flag brackets the assignment because setting Text raises TextChanged
            // synchronously.
            _preventFromChangeValueNotification = true;
            _textBox.Text = FormatValue(Value, ListDataSource, ListItemDisplayMember, ListItemValueMember);
            _preventFromChangeValueNotification = false;
        }

        private void ShowDropDownList()
        {
            // Preselects the first item that FindString matches against the text box text, a
            // case-insensitive prefix match. Empty text or no match selects item 0; an empty list
            // selects nothing.
            if (_listBox.Items.Count > 0)
            {
                int foundIndex = 0;
                if (_textBox.Text != String.Empty)
                    foundIndex = _listBox.FindString(_textBox.Text);
                if (foundIndex != -1)
                    _listBox.SelectedIndex = foundIndex;
                else
                    _listBox.SelectedIndex = 0;
            }
            
            // Sizing comes from the current cell's owning column, which this code takes to be a
            // DataGridViewMultilineComboBoxColumn.
            DataGridViewCell cell = EditingControlDataGridView.CurrentCell;
            DataGridViewMultilineComboBoxColumn col = cell.OwningColumn as DataGridViewMultilineComboBoxColumn;
            // The list is 2 pixels narrower than the popup to leave room for the popup's 1-pixel
            // side padding. Example: minimum 150 and control width 100 give list width 148 and
            // popup width 150. A negative DropDownListHeight means DropDownListMaximumHeight is
            // the cap.
            int width = Math.Max(col.DropDownListMinimumWidth, Bounds.Width) - 2;
            int maxHeight = col.DropDownListHeight < 0 ? col.DropDownListMaximumHeight : col.DropDownListHeight;
            bool notEnoughRoomForItems = false;
            // When the measured items reach the cap, the height is clipped and the scroll bar is
            // forced on.
            int height = _listBox.CalculateHeightForWidth(width, maxHeight, out notEnoughRoomForItems);
            _listBox.ScrollAlwaysVisible = notEnoughRoomForItems;

            _popupStrip = new ToolStripDropDown();
            // AutoSize is off so that the explicit size set here holds; the popup opens just below
            // this control, at its left edge.
            _popupStrip.AutoSize = false;
            _popupStrip.MinimumSize = new Size(col.DropDownListMinimumWidth, 0);
            _popupStrip.MaximumSize = new Size(0, Int32.MaxValue);
            _popupStrip.Padding = new Padding(1, 0, 1, 0);
            _popupStrip.Size = new Size(width + 2, height + 2);
            // The handlers are attached to this popup instance only; each new popup gets its own.
            _popupStrip.Opened += new EventHandler(OnPopupStrip_Opened);
            _popupStrip.Closing += new ToolStripDropDownClosingEventHandler(OnPopupStrip_Closing);
            _popupStrip.Closed += new ToolStripDropDownClosedEventHandler(OnPopupStrip_Closed);
            // Wrapping the list box in a ToolStripControlHost is what lets it appear inside the
            // drop-down.
            _listBoxWrapper = new ToolStripControlHost(_listBox);
            _listBoxWrapper.AutoSize = false;
            _listBoxWrapper.Padding = Padding.Empty;
            _listBoxWrapper.Size = new Size(width, height);
            _popupStrip.Items.Add(_listBoxWrapper);
            _popupStrip.Show(this, 0, Bounds.Height);
        }
        #endregion
        #region Event handlers
        private void OnPopupStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Whatever the close reason, the pressed state is reset and the button repainted.
            // Suppression is recorded only for an application click while hovering the button, so
            // item picks (ItemClicked) never block the next open.
            bool isClicked = e.CloseReason == ToolStripDropDownCloseReason.AppClicked;
            _preventPopupStripFromShow = _mouseOverButton ? isClicked : false;
            _buttonPressed = false;
            _preventTextBoxFromRedraw = true;
            Invalidate(GetButtonRect());
        }

        private void OnPopupStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // References are dropped so the next open builds a new popup and host, and so
            // OnGotFocus sees that no popup is open.
            _listBoxWrapper = null;
            _popupStrip = null;
        }

        private void OnPopupStrip_Opened(object sender, EventArgs e)
        {
            // Focusing the host on open lets the arrow keys, Enter and Space act on the list at
            // once.
            _listBoxWrapper.Focus();
        }

        private void OnListBox_KeyDown(object sender, KeyEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // Enter or Space commits the selected item: its SelectedValue when a value member is
            // set, else the item itself. Text is set on both the text box and this control, the
            // popup closes with ItemClicked, and the grid is told to end the edit.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                if (!String.IsNullOrEmpty(ListItemValueMember))
                    _value = listBox.SelectedValue;
                else
                    _value = listBox.SelectedItem;
                _textBox.Text = this.Text = listBox.GetItemText(listBox.SelectedItem);
                _popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
                EditingControlDataGridView.EndEdit();
            }
            e.SuppressKeyPress = false;
        }

        private void OnListBox_MouseClick(object sender, MouseEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // Only a single left click on a real item commits. A click below the last item gives
            // an index outside the range and is ignored.
            if ((e.Button == MouseButtons.Left) && (e.Clicks == 1))
            {
                int index = listBox.IndexFromPoint(e.Location);
                if ((index >= 0) && (index < listBox.Items.Count))
                {
                    object item = listBox.Items[index];
                    // With a value member the value is read from SelectedValue, which here comes
                    // from the list box's current selection rather than from the clicked index.
                    if (!String.IsNullOrEmpty(ListItemValueMember))
                        _value = listBox.SelectedValue;
                    else
                        _value = item;
                    _textBox.Text = this.Text = listBox.GetItemText(item);
                    _popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
                    EditingControlDataGridView.EndEdit();
                }
            }
        }

        private void OnTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any user-driven text change marks the edit as changed and tells the grid the cell is
            // dirty, so the grid will commit it.
            if (!_preventFromChangeValueNotification)
            {
                _valueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
        #endregion
        #region IDataGridViewEditingControl implementation
        #region Properties
        public DataGridView EditingControlDataGridView
        {
            get { return _dataGridView; }
            set { _dataGridView = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return _textBox.Text; }
            // Non-string values are ignored. The text is parsed to a value; if that gives null and
            // the style allows free text, the raw string becomes the value. The text box then
            // shows the string, which counts as an edit because the notification guard is not set
            // here.
            set { if ((value != null) && (value is string)){
                    this._value = ParseFormattedValue((string)value, ListDataSource, ListItemDisplayMember, ListItemValueMember);
                    if ((this._value == null) && (Style != ComboBoxStyle.DropDownList))
                        this._value = (string)value;
                    _textBox.Text = Pelvira.Util.ObjectToString(value);
                }
            }
        }

        public int EditingControlRowIndex
        {
            get { return _rowIndex; }
            set { _rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return _valueChanged; }
            set { _valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            // Returning false means the grid does not move the editing control when the value
            // changes.
            get { return false; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// The cell style goes to this control and the text box; the list box takes only the font.
        /// Text wraps only when the style's WrapMode is True.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            BackColor = dataGridViewCellStyle.BackColor;
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;

            _listBox.Font = Font;
            _textBox.BackColor = BackColor;
            _textBox.Font = Font;
            _textBox.ForeColor = ForeColor;
            _textBox.WordWrap = dataGridViewCellStyle.WrapMode == DataGridViewTriState.True;
        }
        
        /// <summary>
        /// Returns true to keep a key in the text box and false to let the grid navigate. Example
        /// for Up: in "ab\r\ncd" with the caret at 4, the first line break is at 2 and 4 &gt;= 2,
        /// so the caret moves up a line. With the caret at 1 the grid moves to the row above.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Process navigation keys and let grid handle it and don's let text box handle it
            switch (keyData & Keys.KeyCode) {
                case Keys.Home:
                case Keys.End:
                    // Home and End stay with the text box unless the whole text is already
                    // selected.
                    if (_textBox.SelectionLength != _textBox.Text.Length)
                        return true;
                    break;
                case Keys.Left:
                    bool leftKeyNavigation = false;
                    // Left and Right check caret movement against the reading direction; with
                    // right-to-left text, moving left means the caret index grows.
                    if (_textBox.RightToLeft == RightToLeft.Yes)
                        leftKeyNavigation = _textBox.SelectionStart < _textBox.TextLength;
                    else if (_textBox.RightToLeft == RightToLeft.No)
                        leftKeyNavigation = _textBox.SelectionStart > 0;
                    if (leftKeyNavigation || _textBox.SelectionLength > 0)
                        return true;
                    break;
                case Keys.Right:
                    bool rightKeyNavigation = false;
                    if (_textBox.RightToLeft == RightToLeft.Yes)
                        rightKeyNavigation = _textBox.SelectionStart > 0;
                    else if (_textBox.RightToLeft == RightToLeft.No)
                        rightKeyNavigation = _textBox.SelectionStart < _textBox.TextLength;
                    if (rightKeyNavigation || _textBox.SelectionLength > 0)
                        return true;
                    break;
                case Keys.Up:
                    if (_textBox.Text.IndexOf("\r\n") >= 0 && _textBox.SelectionStart + _textBox.SelectionLength >= _textBox.Text.IndexOf("\r\n"))
                        return true;
                    break;
                case Keys.Down:
                    // Ctrl+Down always stays with this control; a plain Down stays only if a line
                    // break follows the selection's end.
                    if ((keyData & Keys.Control) != 0)
                        return true;
                    int selectionStart = _textBox.SelectionStart + _textBox.SelectionLength;
                    if (_textBox.Text.IndexOf("\r\n", selectionStart) != -1)
                        return true;
                    break;
                case Keys.Delete:
                    // Delete stays with the text box while there is a selection or text after the
                    // caret.
                    if (_textBox.SelectionLength > 0 || _textBox.SelectionStart < _textBox.Text.Length)
                        return true;
                    break;
                case Keys.Enter:
                    // Enter is always kept by this control and never goes to the grid.
                    return true;
            }
            return false;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // The text box text is returned whatever the error context.
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Each edit session starts unchanged with a fresh undo buffer. The list opens here
            // only if DropDownListVisible was set before the session began.
            _valueChanged = false;
            _textBox.ClearUndo();
            if (selectAll)
                _textBox.SelectAll();
            if (_buttonPressed)
                ShowDropDownList();
        }
        #endregion
        #endregion
        #region Controls
        #region ListBoxEx class
        // Custom ListBox with item painting and row height support.
        private class ListBoxEx : ListBox
        {
            #region Instance fields
            /// <summary>
            /// Space in pixels above and below each item's text; OnMeasureItem adds it twice to the
            /// height.
            /// </summary>
            private const int ListBoxItemPadding = 3;
            private Brush _evenItemBackgroundBrush;
            #endregion

            #region Constructors
            public ListBoxEx() : base()
            {
                // The alternate-row brush is computed once per list box from the current system
                // window color.
                _evenItemBackgroundBrush = GetListBoxEvenItemBackgroundBrush();
                this.CreateControl();
            }
            #endregion

            #region Methods
            /// <summary>
            /// Shifts each channel of the window color by up to 24: darker for a light color,
            /// lighter when all channels are below 32. A channel far below the maximum shifts less.
            /// Examples: white (255,255,255) gives (231,231,231); black gives (24,24,24);
            /// (255,255,200) gives (231,231,181), since B shifts round((1 - 55/255) * 24) = 19.
            /// </summary>
            private static Brush GetListBoxEvenItemBackgroundBrush()
            {
                int R = SystemColors.Window.R;
                int G = SystemColors.Window.G;
                int B = SystemColors.Window.B;
                int maximum = Math.Max(Math.Max(R, G), B);
                int difD = 24;
                int section = (R < 32 && G < 32 && B < 32) ? 1 : -1;

                R += (int)(Math.Round((1 - ((maximum - R) / 255.0)) * difD)) * section;
                G += (int)(Math.Round((1 - ((maximum - G) / 255.0)) * difD)) * section;
                B += (int)(Math.Round((1 - ((maximum - B) / 255.0)) * difD)) * section;
                return new SolidBrush(Color.FromArgb(R, G, B));
            }
            #endregion

            #region Protected methods
            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                // The focused item is highlighted, and other items with even indexes (0, 2, ...)
                // get the tinted background. The whole item rectangle is filled, but the text is
                // drawn inset by the padding at top and bottom.
                if ((e.Index >= 0) && (e.Index < this.Items.Count))
                {
                    bool evenItem = (e.Index % 2) == 0;
                    Brush itemBackgroundBrush = SystemBrushes.Window;
                    Brush itemTextBrush = SystemBrushes.WindowText;
                    if ((e.State & DrawItemState.Focus) != 0)
                    {
                        itemBackgroundBrush = SystemBrushes.Highlight;
                        itemTextBrush = SystemBrushes.HighlightText;
                    } else if (evenItem)
                        itemBackgroundBrush = _evenItemBackgroundBrush;

                    Rectangle itemBounds = e.Bounds;
                    itemBounds.Y += ListBoxItemPadding;
                    itemBounds.Height -= 2 * ListBoxItemPadding;
                    
                    e.Graphics.FillRectangle(itemBackgroundBrush, e.Bounds);
                    e.Graphics.DrawString(GetItemText(this.Items[e.Index]), this.Font, itemTextBrush, itemBounds, StringFormat.GenericDefault);
                }
            }

            /// <summary>
            /// Items are measured with word wrap at the given width. When no width is given, the
            /// client width is used if the scroll bar is always shown, else the full width. Height
            /// is text height plus 6, capped at 255, the largest item height a ListBox accepts.
            /// </summary>
            protected override void OnMeasureItem(MeasureItemEventArgs e)
            {
                if ((e.Index >= 0) && (e.Index < this.Items.Count)) {
                    int width = e.ItemWidth;
                    if (width <= 0) {
                        if (ScrollAlwaysVisible)
                            width = ClientRectangle.Width;
                        else
                            width = Bounds.Width;
                    }
                    string text = GetItemText(this.Items[e.Index]);
                    Size textSize = Size.Ceiling(e.Graphics.MeasureString(text, this.Font, width, StringFormat.GenericDefault));
                    e.ItemWidth = textSize.Width;
                    e.ItemHeight = textSize.Height + 2 * ListBoxItemPadding;

                    if (e.ItemHeight > 255)
                        e.ItemHeight = 255;
                }
            }
            #endregion
            #region Public methods
            /// <summary>
            /// Adds up measured item heights at the given width until the total reaches maxHeight,
            /// then returns maxHeight and flags the overflow. Example: three items of 20 with a cap
            /// of 50 reach 60 on the third, giving 50 and true. An empty list gives 0 and false.
            /// Reaching the cap exactly also counts as overflow.
            /// </summary>
            public int CalculateHeightForWidth(int width, int maxHeight, out bool notEnoughRoomForItems)
            {
                int height = 0;
                int length = this.Items.Count;
                if (length > 0)
                {
                    Graphics graphics = this.CreateGraphics();
                    for (int i = 0; i < length; i++)
                    {
                        MeasureItemEventArgs args = new MeasureItemEventArgs(graphics, i);
                        args.ItemWidth = width;
                        OnMeasureItem(args);
                        height += args.ItemHeight;
                        if (height >= maxHeight)
                        {
                            notEnoughRoomForItems = true;
                            return maxHeight;
                        }
                    }
                }
                notEnoughRoomForItems = false;
                return height;
            }
            #endregion
        }
        #endregion
        #region Code generated by Visual Studio
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this._textBox = new System.Windows.Forms.TextBox();
            this._listBox = new ListBoxEx();
            this.SuspendLayout();

            // 
            // textBox
            // 
            this._textBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._textBox.BackColor = System.Drawing.SystemColors.Window;
            this._textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._textBox.Location = new System.Drawing.Point(0, 0);
            this._textBox.Margin = new System.Windows.Forms.Padding(0);
            this._textBox.Multiline = true;
            this._textBox.Name = "_textBox";
            this._textBox.Size = new System.Drawing.Size(100, 20);
            this._textBox.TabIndex = 0;
            this._textBox.TextChanged += new System.EventHandler(OnTextBox_TextChanged);
            // 
            // listBox
            // 
            this._listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this._listBox.FormattingEnabled = true;
            this._listBox.IntegralHeight = false;
            this._listBox.Location = new System.Drawing.Point(0, 0);
            this._listBox.Name = "_listBox";
            this._listBox.ScrollAlwaysVisible = true;
            this._listBox.Size = new System.Drawing.Size(120, 96);
            this._listBox.TabIndex = 0;
            this._listBox.Visible = false;
            this._listBox.MouseClick += new MouseEventHandler(OnListBox_MouseClick);
            this._listBox.KeyDown += new KeyEventHandler(OnListBox_KeyDown);
            // 
            // McEditingControl
            //
            this.Controls.Add(this._textBox);
            this.Name = "McEditingControl";
            this.Size = new System.Drawing.Size(196, 182);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
        #region Static methods
        /// <summary>
        /// Normal draws only the triangle over whatever is already there. Pressed puts shadow on
        /// the top and left edges and highlight on the bottom and right, so the button looks
        /// sunken. Hot swaps the two pens so it looks raised.
        /// </summary>
        public static void DrawUnstyledComboButton(Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            if (state != ComboButtonState.Normal)
            {
                graphics.FillRectangle(SystemBrushes.ButtonFace, bounds);
                Point[] shadow = new Point[] { new Point(bounds.X, bounds.Y + bounds.Height - 1), new Point(bounds.X, bounds.Y), new Point(bounds.X + bounds.Width - 1, bounds.Y) };
                Point[] highlight = new Point[] { new Point(bounds.X + bounds.Width - 1, bounds.Y), new Point(bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1), new Point(bounds.X, bounds.Y + bounds.Height - 1) };
                if (state == ComboButtonState.Pressed)
                {
                    graphics.DrawLines(SystemPens.ButtonShadow, shadow);
                    graphics.DrawLines(SystemPens.ButtonHighlight, highlight);
                } else if (state == ComboButtonState.Hot)
                {
                    graphics.DrawLines(SystemPens.ButtonHighlight, shadow);
                    graphics.DrawLines(SystemPens.ButtonShadow, highlight);
                }
            }
            DrawComboButtonTriangle(graphics, bounds, state);
        }

        /// <summary>
        /// Draws nothing when visual styles are unsupported; in the Normal state only the triangle
        /// is drawn, with no button face.
        /// </summary>
        public static void DrawStyledComboButton(Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            if (ComboBoxRenderer.IsSupported)
            {
                if (state == ComboButtonState.Pressed)
                    ComboBoxRenderer.DrawDropDownButton(graphics, bounds, ComboBoxState.Pressed);
                else if (state == ComboButtonState.Hot)
                    ComboBoxRenderer.DrawDropDownButton(graphics, bounds, ComboBoxState.Hot);
                else
                    DrawComboButtonTriangle(graphics, bounds, state);
            }
        }

        public static void DrawComboButtonTriangle(Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            // The center rounds up on odd sizes: width 16 gives Left + 8, and height 21 gives Top
            // + 11. The points form a downward triangle 7 pixels wide and 4 pixels tall.
            Point centerPoint = new Point(bounds.Left + bounds.Width / 2 + bounds.Width % 2, bounds.Top + bounds.Height / 2 + bounds.Height % 2);
            Point[] trianglePoints = new Point[] { new Point(centerPoint.X - 3, centerPoint.Y - 2), new Point(centerPoint.X  + 4, centerPoint.Y - 2), new Point(centerPoint.X, centerPoint.Y + 2)};
            graphics.FillPolygon(SystemBrushes.ControlText, trianglePoints);
        }
        #endregion
    }
}
