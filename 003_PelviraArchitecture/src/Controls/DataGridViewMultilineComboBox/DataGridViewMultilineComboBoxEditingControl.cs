/*
 * Provides the in-cell editor for a DataGridView column of multiline combo boxes: a borderless
 * multiline TextBox on the left and a self-painted drop-down button on the right. Clicking the
 * button builds a ToolStripDropDown that hosts an owner-drawn ListBoxEx sized to its items.
 * Choosing an item by click, Enter or Space stores its value, shows its display text and calls
 * EndEdit on the grid. FormatValue and ParseFormattedValue translate between stored values and
 * display text through the data source's value and display members. Mouse and popup handlers keep
 * _mouseOverButton and _buttonPressed in step, and _preventTextBoxFromRedraw lets button-only
 * repaints skip refreshing the text box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;

namespace Pelvira.Architecture.Controls.DataGridViewMultilineComboBox
{
    /// <summary>
    /// Implements IDataGridViewEditingControl, so the hosting grid drives it through the interface
    /// members below. The list handlers and OnTextBox_TextChanged call into
    /// EditingControlDataGridView, so the grid reference must be set before the user edits.
    /// </summary>
    internal class DataGridViewMultilineComboBoxEditingControl : System.Windows.Forms.Control, System.Windows.Forms.IDataGridViewEditingControl
    {
        #region Static Public methods

        /// <summary>
        /// Width in pixels of the drop-down button strip; GetButtonRectInBounds and the text box
        /// layout in OnSizeChanged both take it off the control width.
        /// </summary>
        public const int ButtonWidth = 16;

        public const int TextAreaPadding = 3;

        /// <summary>
        /// Visual state of the drop-down button; OnPaint picks Pressed first, then Hot, else
        /// Normal.
        /// </summary>
        public enum ComboButtonState
        {
            Normal,

            Hot,

            Pressed
        }

        /// <summary>
        /// Uses the visual-style renderer when ComboBoxRenderer reports support, and the hand-drawn
        /// button otherwise.
        /// </summary>
        public static void DrawComboButton (Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            if (System.Windows.Forms.ComboBoxRenderer.IsSupported)
            {
                DrawStyledComboButton(graphics, bounds, state);
                return;
            }
            DrawUnstyledComboButton(graphics, bounds, state);
        }

        public static void DrawComboButtonTriangle (Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            // The centre rounds up for odd sizes, since Width / 2 + Width % 2 turns 15 into 8. For
            // a 16 by 20 button at the origin the centre is (8, 10), and the downward triangle has
            // corners (5, 8), (12, 8) and (8, 12).
            Point rectCenter = new Point(bounds.Left + bounds.Width / 2 + bounds.Width % 2, bounds.Top + bounds.Height / 2 + bounds.Height % 2);
            Point[] points =
            {
                new Point(rectCenter.X - 3, rectCenter.Y - 2),
                new Point(rectCenter.X + 4, rectCenter.Y - 2),
                new Point(rectCenter.X, rectCenter.Y + 2)
            };
            graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, points);
        }

        /// <summary>
        /// Turns a stored cell value into display text by finding the data source item whose value
        /// member equals it and reading that item's display member. For an item with Id 2 and Name
        /// Room, value 2 with display member Name and value member Id gives Room.
        /// </summary>
        public static string FormatValue (object value, object dataSource, string displayMemberName, string valueMemberName)
        {
            if (value == null)
                return string.Empty;

            // Without a value member there is nothing to look up, so the value's own string form
            // is shown.
            if (string.IsNullOrEmpty(valueMemberName))
                return Pelvira.Util.ObjectToString(value);

            // Only IList and IListSource data sources are searched; anything else, null included,
            // falls back to the value's string form.
            IList list = null;
            if (dataSource is IList)
            {
                list = dataSource as IList;
            }
            else
            {
                if (dataSource is IListSource)
                {
                    list = (dataSource as IListSource).GetList();
                }
                else
                {
                    return Pelvira.Util.ObjectToString(value);
                }
            }
            // Any exception while reading members drops out of the loop to the final fallback. A
            // member name the item lacks gives a null descriptor, and a null member value fails on
            // Equals.
            try
            {
                foreach (var item in list)
                {
                    var itemType = item.GetType();
                    var valueProperty = TypeDescriptor.GetProperties(item)[valueMemberName];
                    var valueFromDataSource = valueProperty.GetValue(item);
                    // Matching uses the data source value's Equals, so a boxed int 2 does not
                    // match a long 2 or the string "2".
                    if (valueFromDataSource.Equals(value))
                    {
                        //Если есть DisplayMember, то вывожу его
                        if (!string.IsNullOrEmpty(displayMemberName))
                        {
                            var displayProperty = TypeDescriptor.GetProperties(item)[displayMemberName];
                            var displayText = displayProperty.GetValue(item).ToString();
                            return displayText;
                        }
                        else
                        {
                            return Pelvira.Util.ObjectToString(valueFromDataSource);
                        }
                    }
                }
            }
            catch
            {

            }
            // Reached when no item matches or the lookup throws; the raw value is shown as text.
            return Pelvira.Util.ObjectToString(value);
        }

        /// <summary>
        /// Reverse of FormatValue: finds the item whose display member text equals formattedValue
        /// and returns its value member, or the item itself when no value member is set. In the
        /// example above, Room maps back to 2.
        /// </summary>
        public static object ParseFormattedValue(string formattedValue, object dataSource, string displayMemberName, string valueMemberName)
        {
            if (formattedValue == null)
                return null;

            // Without a display member the typed text is itself the value.
            if (string.IsNullOrEmpty(displayMemberName))
                return formattedValue;
           
            IList list = null;
            if (dataSource is IList)
            {
                list = dataSource as IList;
            }
            else
            {
                if (dataSource is IListSource)
                {
                    list = (dataSource as IListSource).GetList();
                }
                else
                {
                    return formattedValue;
                }
            }
            try
            {
                foreach (var item in list)
                {
                    var itemType = item.GetType();
                    var displayProperty = TypeDescriptor.GetProperties(item)[displayMemberName];
                    var displayText = displayProperty.GetValue(item) as string;
                    // The string comparison is ordinal and case-sensitive, and items whose display
                    // member is not a string never match.
                    if (displayText != null
                        && displayText.Equals(formattedValue))
                    {
                        if (!string.IsNullOrEmpty(valueMemberName))
                        {
                            var valueProperty = TypeDescriptor.GetProperties(item)[valueMemberName];
                            var valueFromDataSource = valueProperty.GetValue(item);
                            return valueFromDataSource;
                        }
                        else
                        {
                            return item;
                        }
                    }
                }
            }
            catch
            {

            }
            // No match, an unsupported data source or a thrown exception all return the typed text
            // unchanged, so free text survives parsing.
            return formattedValue;
        }

        #endregion

        #region Ctors, Destructors

        public DataGridViewMultilineComboBoxEditingControl ()
        {
            InitializeComponent();
        }

        #endregion

        #region Static drawing methods

        /// <summary>
        /// Hand-drawn button for systems without visual styles. Normal draws only the triangle over
        /// whatever is already painted, Hot adds a raised border and Pressed a sunken one.
        /// </summary>
        public static void DrawUnstyledComboButton (Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
            if (state != ComboButtonState.Normal)
            {
                graphics.FillRectangle(SystemBrushes.ButtonFace, bounds);
                Point[] upperLeftBorder =
                {
                    new Point(bounds.X, bounds.Y + bounds.Height - 1),
                    new Point(bounds.X, bounds.Y),
                    new Point(bounds.X + bounds.Width - 1, bounds.Y)
                };
                Point[] lowerRightBorder =
                {
                    new Point(bounds.X + bounds.Width - 1, bounds.Y),
                    new Point(bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1),
                    new Point(bounds.X, bounds.Y + bounds.Height - 1)
                };

                // Pressed swaps the pens of the Hot case: shadow on the upper-left edge and
                // highlight on the lower-right, so the button looks pushed in.
                if (state == ComboButtonState.Pressed)
                {
                    graphics.DrawLines(System.Drawing.SystemPens.ButtonShadow, upperLeftBorder);
                    graphics.DrawLines(System.Drawing.SystemPens.ButtonHighlight, lowerRightBorder);
                }
                else
                {
                    if (state == ComboButtonState.Hot)
                    {
                        graphics.DrawLines(System.Drawing.SystemPens.ButtonHighlight, upperLeftBorder);
                        graphics.DrawLines(System.Drawing.SystemPens.ButtonShadow, lowerRightBorder);
                    }
                }
            }
            DrawComboButtonTriangle (graphics, bounds, state);
        }

        /// <summary>
        /// Pressed and Hot go through ComboBoxRenderer; the Normal state gets only the triangle,
        /// with no themed button face.
        /// </summary>
        public static void DrawStyledComboButton (Graphics graphics, Rectangle bounds, ComboButtonState state)
        {
			if (System.Windows.Forms.ComboBoxRenderer.IsSupported) 
			{
				// If the combo box style is supported
				if (state == ComboButtonState.Pressed) 
				{
					System.Windows.Forms.ComboBoxRenderer.DrawDropDownButton(graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Pressed);
				}
				else 
				{
					if (state == ComboButtonState.Hot) 
					{
						System.Windows.Forms.ComboBoxRenderer.DrawDropDownButton(graphics, bounds, System.Windows.Forms.VisualStyles.ComboBoxState.Hot);
					}
					else
						DrawComboButtonTriangle (graphics, bounds, state);
				}
			}
        }

        #endregion

        #region  Event handlers

        /// <summary>
        /// Focus given to the editor goes on to the text box, and further to the hosted list while
        /// the popup exists. _listBoxWrapper is non-null only between ShowDropDownList and the
        /// popup's Closed event.
        /// </summary>
        protected override void OnGotFocus (EventArgs e)
        {
            base.OnGotFocus(e);
            _textBox.Focus();

            if (_listBoxWrapper != null)
                _listBoxWrapper.Focus();
        }

        protected override void OnMouseDown (MouseEventArgs e)
        {
            if (_mouseOverButton)
            {
                // A press over the button opens the list unless OnPopupStrip_Closing flagged that
                // this click has just dismissed the popup.
                if (!_buttonPressed && !_preventPopupStripFromShow)
                {
                    _buttonPressed = true;
                    // Only the button area is invalidated, and this flag makes OnPaint skip
                    // refreshing the text box for that repaint.
                    _preventTextBoxFromRedraw = true;
                    Invalidate(GetButtonRect());
                    ShowDropDownList();
                }
                else if (_buttonPressed)
                {
                    // A press on the button while the list is open closes it; OnPopupStrip_Closing
                    // then releases the pressed state.
                    _popupStrip.Close(System.Windows.Forms.ToolStripDropDownCloseReason.CloseCalled);
                }
                // The suppression applies to one press only, so it is cleared whether or not the
                // list was opened.
                _preventPopupStripFromShow = false;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave (EventArgs e)
        {
            if (_mouseOverButton)
            {
                _mouseOverButton = false;
                _preventTextBoxFromRedraw = true;
                Invalidate(GetButtonRect());
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Tracks hover over the button and invalidates it only when the hover state changes, so
        /// movement within one region causes no repaint.
        /// </summary>
        protected override void OnMouseMove (MouseEventArgs e)
        {
            Rectangle buttonRect = GetButtonRect();
            if (buttonRect.Contains(e.Location))
            {
                if (!_mouseOverButton)
                {
                    _mouseOverButton = true;
                    _preventTextBoxFromRedraw = true;
                    Invalidate(buttonRect);
                }
            }
            else
            {
                if (_mouseOverButton)
                {
                    _mouseOverButton = false;
                    _preventTextBoxFromRedraw = true;
                    Invalidate(buttonRect);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnPaint (PaintEventArgs e)
        {
            base.OnPaint(e);
            ComboButtonState buttonState = ComboButtonState.Normal;

            if (_buttonPressed)
            {
                buttonState = ComboButtonState.Pressed;
            }
            else
            {
                if (_mouseOverButton)
                {
                    buttonState = ComboButtonState.Hot;
                }
            }
            DrawComboButton (e.Graphics, GetButtonRect(), buttonState);
            // The flag set before a button-only invalidation is used up here; any other paint
            // refreshes the text box as well.
            if (!_preventTextBoxFromRedraw)
            {
                _textBox.Refresh();
            }
            else
            {
                _preventTextBoxFromRedraw = false;
            }
        }

        /// <summary>
        /// When the control grows, the old button area now lies inside the text region and is
        /// invalidated; when it shrinks, the new button area is. The bounds are then remembered for
        /// the next change.
        /// </summary>
        protected override void OnSizeChanged (EventArgs e)
        {
            if (Bounds.Width > _previousButtonBounds.Width)
            {
                Invalidate(GetButtonRectInBounds(_previousButtonBounds));
            }
            if (Bounds.Width < _previousButtonBounds.Width)
            {
                Invalidate(GetButtonRect());
            }
            _previousButtonBounds = Bounds;
            // The text box sits 3 pixels from the left and 2 from the top and gives up ButtonWidth
            // plus 6 pixels of width and 4 of height. A 200 by 30 control gets a 178 by 26 text
            // box at (3, 2).
            int padding = 3;
            Size spaceForButton = new Size(ButtonWidth + 2 * padding, 2 * (padding - 1));
            _textBox.Location = new Point(padding, padding - 1);
            _textBox.Size = Size.Subtract(Size, spaceForButton);
            base.OnSizeChanged(e);
        }

        private Rectangle GetButtonRect ()
        {
            return GetButtonRectInBounds(Bounds);
        }

        /// <summary>
        /// Returns a ButtonWidth-wide strip ending at bounds.Width with bounds' height, positioned
        /// from this control's own Bounds.X and Bounds.Y.
        /// </summary>
        private Rectangle GetButtonRectInBounds (Rectangle bounds)
        {
            return new Rectangle(Bounds.X + bounds.Width - ButtonWidth, Bounds.Y, ButtonWidth, bounds.Height);
        }

        #endregion

        #region dynamics menu and ListBox related functions
        /// <summary>
        /// Rewrites the text from Value through FormatValue with change notification suppressed, so
        /// programmatic updates do not mark the cell dirty. Called by the Value,
        /// ListItemDisplayMember and ListItemValueMember setters.
        /// </summary>
        private void InitializeTextBox ()
        {
            _preventFromChangeValueNotification = true;
            _textBox.Text = FormatValue(Value, ListDataSource, ListItemDisplayMember, ListItemValueMember);
            _preventFromChangeValueNotification = false;
        }

        /// <summary>
        /// Builds a new popup on every call: it selects the item matching the text, sizes the list
        /// within the column's width and height limits, and shows it just below the control.
        /// </summary>
        private void ShowDropDownList ()
        {
            if (_listBox.Items.Count > 0)
            {
                int selectedIndex = 0;
                // FindString matches the first item that begins with the text, ignoring case; an
                // empty text keeps the first item selected.
                if (_textBox.Text != string.Empty)
                {
                    selectedIndex = _listBox.FindString(_textBox.Text);
                }
                // Если значение редактируемой ячейки не содержится в списке,
                // выделяется первый элемент
                if (selectedIndex != -1)
                {
                    _listBox.SelectedIndex = selectedIndex;
                }
                else
                {
                    _listBox.SelectedIndex = 0;
                }
			}

			// Вычисляю высоту ПуллДаун меню:
			DataGridViewMultilineComboBoxColumn mcColumn = EditingControlDataGridView.CurrentCell.OwningColumn
														  as DataGridViewMultilineComboBoxColumn;
			// The list is as wide as the editor but no narrower than the column's minimum
			// drop-down width, less 2 pixels for the popup's 1-pixel side padding. A 150-pixel
			// editor with a 200 minimum gives a 198-pixel list in a 200-pixel popup.
			int width         = Math.Max(mcColumn.DropDownListMinimumWidth, Bounds.Width) - 2;
			// A negative DropDownListHeight means no fixed height, so the maximum height caps the
			// list instead.
			int maxHeight     = (mcColumn.DropDownListHeight < 0) ? mcColumn.DropDownListMaximumHeight
																  : mcColumn.DropDownListHeight;
			bool showScrollBar;

			// The height is the sum of item heights or the cap, and the out flag turns on the
			// scroll bar when the cap was reached.
			int height = _listBox.CalculateHeightForWidth(width, maxHeight, out showScrollBar);
			_listBox.ScrollAlwaysVisible = showScrollBar;

			// AutoSize is off so the explicit Size, 2 pixels larger than the list each way, holds.
			// Closed clears the fields that refer to this popup.
			_popupStrip = new ToolStripDropDown();
			_popupStrip.AutoSize    = false;
			_popupStrip.MinimumSize = new Size(mcColumn.DropDownListMinimumWidth, 0);
			_popupStrip.MaximumSize = new Size(0, int.MaxValue);
			_popupStrip.Padding     = new Padding(1, 0, 1, 0);
			_popupStrip.Size        = new Size(width + 2, height + 2);
			_popupStrip.Opened   += OnPopupStrip_Opened;
			_popupStrip.Closing  += OnPopupStrip_Closing;
			_popupStrip.Closed   += OnPopupStrip_Closed;

			_listBoxWrapper = new ToolStripControlHost(_listBox);
			_listBoxWrapper.AutoSize = false;
			_listBoxWrapper.Padding  = Padding.Empty;
			_listBoxWrapper.Size     = new Size(width, height);

			_popupStrip.Items.Add(_listBoxWrapper);
			// Shown at the control's bottom-left corner in its own coordinates, so the list opens
			// directly under the cell editor.
			_popupStrip.Show (this, 0, Bounds.Height);
		}

		#region ToolStrip related functions

		private void OnPopupStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			bool canShowStrip = e.CloseReason == System.Windows.Forms.ToolStripDropDownCloseReason.AppClicked;

			// Releases the pressed state and repaints the button. If the popup closed because the
			// user clicked elsewhere in the application while the pointer was over the button, the
			// next mouse-down on the button only clears the flag instead of reopening the list.
			_preventPopupStripFromShow = _mouseOverButton & canShowStrip;
			_buttonPressed             = false;
			_preventTextBoxFromRedraw  = true;
			Invalidate(GetButtonRect());
		}

		/// <summary>
		/// Drops the references so OnGotFocus stops forwarding focus to the list; the next
		/// ShowDropDownList builds a new popup.
		/// </summary>
		private void OnPopupStrip_Closed (object sender, ToolStripDropDownClosedEventArgs e)
		{
			_listBoxWrapper = null;
			_popupStrip = null;
		}

		private void OnPopupStrip_Opened (object sender, EventArgs e)
		{
			// Moves keyboard focus into the list as soon as it opens, so arrow keys, Enter and
			// Space reach OnListBox_KeyDown.
			_listBoxWrapper.Focus();
		}

		//Всплывающий список ListBoxEx
		// The function checks if the keyboard key is to select item
		private void OnListBox_KeyDown (object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ListBox lb = sender as ListBox;
			// if the 'enter' key or 'space' key is pressed then commit the currently selected index
			// and close the list
			if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.Space)
			{
				// if the value member is specified then get the selected value
				if (!string.IsNullOrEmpty(ListItemValueMember))
				{
					_value = lb.SelectedValue;
				}
				else
				{
					// just the selected item is the value
					_value = lb.SelectedItem;
				}
				// display the value in the text box
				string displayString = lb.GetItemText(lb.SelectedItem);
				this.Text = displayString;
				// Setting the text fires OnTextBox_TextChanged, which marks the cell dirty before
				// EndEdit commits it.
				_textBox.Text = displayString;
				// close the list
				_popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
				// commit the selected value to the cell
				this.EditingControlDataGridView.EndEdit();
			}
			// The key press still reaches the list box's own handling, after the commit as well.
			e.SuppressKeyPress = false;
		}

		// <summary>
		// The function handles the list box on mouse click event and commits
		// the selected index to the cell and closes the list on single click
		// </summary>
		// <param name="sender">Event sender, a list box event</param>
		// <param name="e">Event args, mouse event</param>
		private void OnListBox_MouseClick(object sender, MouseEventArgs e)
		{
			ListBox lb = sender as ListBox;
			// if the left button is pressed and a single click then
			if (e.Button == MouseButtons.Left && e.Clicks == 1)
			{
				// if the index is valid then
				int itemIndex = lb.IndexFromPoint(e.Location);
				// IndexFromPoint gives -1 for points below the last item, which this range check
				// rejects.
				if (0 <= itemIndex && itemIndex < lb.Items.Count)
				{
					object text = lb.Items[itemIndex];
					// if the value member is specified then get the selected value
					if (!string.IsNullOrEmpty(ListItemValueMember))
					{
						_value = lb.SelectedValue;
					}
					else
					{
						// just the selected item is the value
						_value = text;
					}
					// display the value in the text box
					string displayString= lb.GetItemText(text);
					this.Text = displayString;
					_textBox.Text = displayString;
					// close the list box
					_popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);
					// commit the changes to the cell
					this.EditingControlDataGridView.EndEdit();
				}
			}
		}

		/// <summary>
		/// Only user edits reach the grid as dirty-cell notifications; text written through
		/// InitializeTextBox is filtered out by the flag.
		/// </summary>
		private void OnTextBox_TextChanged (object sender, EventArgs e)
		{
			if (!_preventFromChangeValueNotification)
			{
				_valueChanged = true;
				this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
		}

		#endregion

		#endregion

		#region IDataGridViewEditingControl Members

		private DataGridView _dataGridView;

		/// <summary>
		/// Provides access to owner DataGridView
		/// </summary>
		public DataGridView EditingControlDataGridView
		{
			get
			{
				return _dataGridView;
			}
			set
			{
				_dataGridView = value;
			}
		}

		/// <summary>
		/// The getter hands the grid the text as displayed. The setter ignores anything that is not
		/// a string and maps a string back to an underlying value.
		/// </summary>
		public object EditingControlFormattedValue
		{
			get
			{
				return _textBox.Text;
			}
			set
			{
				if (value != null && value is string)
				{
					_value = ParseFormattedValue(value as string, this.ListDataSource, this.ListItemDisplayMember, this.ListItemValueMember);
					// ParseFormattedValue returns the text itself when nothing matches, so _value
					// is null here only when a matching item has a null value. Outside
					// DropDownList style the text is then kept as the value.
					if (_value == null && this.Style != ComboBoxStyle.DropDownList)
						_value = value;
					_textBox.Text = Pelvira.Util.ObjectToString(value);
				}
			}
		}

		private int _rowIndex;

		public int EditingControlRowIndex
		{
			get
			{
				return _rowIndex;
			}
			set
			{
				_rowIndex = value;
			}
		}

		private bool _valueChanged;

		public bool EditingControlValueChanged
		{
			get
			{
				return _valueChanged;
			}
			set
			{
				_valueChanged = value;
			}
		}

		public Cursor EditingPanelCursor
		{
			get
			{
				return Cursor;
			}
		}

		public bool RepositionEditingControlOnValueChange
		{
			get
			{
				return false;
			}
		}

		public void ApplyCellStyleToEditingControl (DataGridViewCellStyle dataGridViewCellStyle)
		{
			BackColor = dataGridViewCellStyle.BackColor;
			Font = dataGridViewCellStyle.Font;
			ForeColor = dataGridViewCellStyle.ForeColor;
			_listBox.Font = Font;
			_textBox.BackColor = BackColor;
			_textBox.Font = Font;
			_textBox.ForeColor = ForeColor;
			// Word wrap follows the cell style only when WrapMode is True; NotSet and False both
			// turn it off.
			_textBox.WordWrap = dataGridViewCellStyle.WrapMode == DataGridViewTriState.True;
        }

		/// <summary>
		/// Returns true for keys the text box should handle instead of the grid, judged from the
		/// caret and the selection.
		/// </summary>
		public bool EditingControlWantsInputKey (Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Modifier bits are masked off so the switch sees only the key; the Down case checks
			// keyData for Alt separately.
			Keys key = (keyData & Keys.KeyCode);
			switch (key)
			{
				// Home and End stay in the editor unless the whole text is already selected, in
				// which case the grid gets them.
				case Keys.Home:
				case Keys.End:
					//wants to process the key
					return (_textBox.SelectionLength != _textBox.Text.Length);
				// Left is kept while the caret can still move backwards in reading order or text
				// is selected. With RightToLeft set to Inherit, neither branch applies and only a
				// selection keeps the key.
				case Keys.Left:
					//text cursor cannot move left
					bool lessThanOneCharacterSelected = false;
					if (_textBox.RightToLeft == RightToLeft.Yes)
						lessThanOneCharacterSelected = _textBox.SelectionStart < _textBox.TextLength;
					else if (_textBox.RightToLeft == RightToLeft.No)
						lessThanOneCharacterSelected = _textBox.SelectionStart > 0;
					return lessThanOneCharacterSelected || _textBox.SelectionLength > 0;
				case Keys.Right:
					//text cursor cannot move right
					bool lessThanAllCharactersSelected = false;
					if (_textBox.RightToLeft == RightToLeft.Yes)
						lessThanAllCharactersSelected = _textBox.SelectionStart > 0;
					else if (_textBox.RightToLeft == RightToLeft.No)
						lessThanAllCharactersSelected = _textBox.SelectionStart < _textBox.TextLength;
					return lessThanAllCharactersSelected || _textBox.SelectionLength > 0;
				// Up is kept when the text has a line break and the selection ends at or after the
				// first one. For ab, line break, cd with the caret at 4, the first break is at 2,
				// so Up stays in the editor.
				case Keys.Up:
					//text cursor cannot move up
					return _textBox.Text.IndexOf("\r\n") >= 0 && _textBox.SelectionStart + _textBox.SelectionLength >= _textBox.Text.IndexOf("\r\n");
				// Down is kept while Alt is held or a line break follows the selection end, so on
				// the last line it passes to the grid.
				case Keys.Down:
					return keyData.HasFlag(Keys.Alt) || _textBox.Text.IndexOf("\r\n", _textBox.SelectionStart + _textBox.SelectionLength) != -1;
				case Keys.Delete:
					//text cursor may delete some text
					return _textBox.SelectionLength > 0 || _textBox.SelectionStart < _textBox.Text.Length;
				case Keys.Enter:
					//always wants to process the key
					return true;
				default:
					//cannot such keys
					return false;
			}
		}

		public object GetEditingControlFormattedValue (DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		/// <summary>
		/// Resets the changed flag and undo history at the start of each edit. If the button was
		/// already set pressed, for example through DropDownListVisible, the list opens at once.
		/// </summary>
		public void PrepareEditingControlForEdit (bool selectAll)
		{
			_valueChanged = false;
			_textBox.ClearUndo();
			if (selectAll)
			{
				_textBox.SelectAll();
			}
			//если создётся вновь
			if (_buttonPressed)
			{
				ShowDropDownList();
			}
		}

		#endregion

		#region Control implmentation

		private System.Windows.Forms.ComboBoxStyle _style = System.Windows.Forms.ComboBoxStyle.DropDown;

		public System.Windows.Forms.ComboBoxStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				if (_style != value)
				{
					_style = value;
					// DropDownList style makes the text read-only, so only list choices can change
					// the value.
					_textBox.ReadOnly = (_style == System.Windows.Forms.ComboBoxStyle.DropDownList);
				}
			}
		}

		#region Listbox and listbox items related properties

		/// <summary>
		/// Tied to the pressed state of the button, which PrepareEditingControlForEdit turns into
		/// an open list.
		/// </summary>
		public bool DropDownListVisible
		{
			get
			{
				return _buttonPressed;
			}
			set
			{
				_buttonPressed = true;
			}
		}

		public object ListDataSource
		{
			get
			{
				return _listBox.DataSource;
			}
			set
			{
				_listBox.DataSource = value;
				// The list box is not one of this control's child controls, so it is given this
				// control's BindingContext for its DataSource binding.
				_listBox.BindingContext = BindingContext;
			}
		}

		public string ListItemDisplayMember
		{
			get
			{
				return _listBox.DisplayMember;
			}
			set
			{
				_listBox.DisplayMember = value;
				InitializeTextBox();
			}
		}

		public string ListItemValueMember
		{
			get
			{
				return _listBox.ValueMember;
			}
			set
			{
				_listBox.ValueMember = value;
				InitializeTextBox();
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				InitializeTextBox();
			}
		}
		#endregion

		#endregion

		#region Constructor and Initialization

		private IContainer components = null;

		//overriding the dispose method from Control
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose(); //disposing the components
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the text box and the list box. Only the text box is added to Controls; the list
		/// box is hosted later by the popup.
		/// </summary>
		private void InitializeComponent ()
		{
			// Если в ячейке не редактируемый текст, то в зависимости от выделения курсором мыши этой ячейки
			//      некоторые буквы могли обрезаться: латинская 'g', русская 'р'!
			//      При этом тип BorderStyle Control или TextBox - не имело значения
			_textBox = new TextBox();
			_listBox = new ListBoxEx();
			SuspendLayout();

			_textBox.Anchor = AnchorStyles.None;
			_textBox.BackColor = SystemColors.Window;
			_textBox.BorderStyle = BorderStyle.None;
			// This gives the flicker free combobox but it does not look like regular TextBox.
			// So, in order to avoid flickering on EditingControl,
			// the EditingTextBox is custom in the PaintEvent,
			// and the background color should be same
			
			_textBox.Location = new Point(0, 0);
			_textBox.Margin = new Padding(0);
			// Multiline lets cell text contain line breaks, which EditingControlWantsInputKey uses
			// for the Up and Down keys.
			_textBox.Multiline = true;
			_textBox.Name = "_textBox";
			_textBox.Size = new Size(100, 20);
			_textBox.TabIndex = 0;
			_textBox.TextChanged += OnTextBox_TextChanged;

			_listBox.BorderStyle = BorderStyle.None;
			// OwnerDrawVariable makes ListBoxEx measure and draw each item itself, so rows can
			// differ in height.
			_listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			_listBox.FormattingEnabled = true;
			// With IntegralHeight off, the list takes exactly the height computed by
			// CalculateHeightForWidth.
			_listBox.IntegralHeight = false;
			_listBox.Location = new Point(0, 0);
			_listBox.Name = "_listBox";
			_listBox.ScrollAlwaysVisible = true;
			_listBox.Size = new Size(120, 96);
			_listBox.TabIndex = 0;
			_listBox.Visible = false;
			_listBox.MouseClick += OnListBox_MouseClick;
			_listBox.KeyDown    += new KeyEventHandler(OnListBox_KeyDown);

			Controls.Add(_textBox);
			Name = "McEditingControl";
			Size = new Size(196, 182);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private TextBox      _textBox = null;
		private ListBoxEx    _listBox = null;
		/// <summary>
		/// Current cell value: the selected item, its value member, or free text.
		/// </summary>
		private object _value;
		/// <summary>
		/// True while the popup is open or requested through DropDownListVisible; drawn as the
		/// Pressed state.
		/// </summary>
		private bool _buttonPressed                 = false;
		private bool _mouseOverButton               = false;
		/// <summary>
		/// Set while text is written programmatically, so OnTextBox_TextChanged does not mark the
		/// cell dirty.
		/// </summary>
		private bool _preventFromChangeValueNotification  = false;
		/// <summary>
		/// Set when a click elsewhere in the application closed the popup while the pointer was
		/// over the button, so that click does not reopen the list; cleared by the next mouse-down
		/// over the button.
		/// </summary>
		private bool _preventPopupStripFromShow     = false;
		/// <summary>
		/// Lets the next OnPaint skip refreshing the text box after a button-only invalidation.
		/// </summary>
		private bool _preventTextBoxFromRedraw      = false;
		/// <summary>
		/// The control's Bounds as of the last OnSizeChanged, used to find where the button was
		/// drawn.
		/// </summary>
		private Rectangle _previousButtonBounds     = Rectangle.Empty;

		/// <summary>
		/// Both are non-null only while a popup exists; OnPopupStrip_Closed resets them.
		/// </summary>
		private ToolStripControlHost _listBoxWrapper = null;
		private ToolStripDropDown    _popupStrip     = null;

		/// <summary>
		/// Owner-drawn list with variable-height, word-wrapped items, 3 pixels of padding above and
		/// below the text, and tinted even rows.
		/// </summary>
		private class ListBoxEx : System.Windows.Forms.ListBox
		{
			private const int  ListBoxItemPadding = 3;
			private System.Drawing.Brush _evenItemBackgroundBrush;

			public ListBoxEx ()
			{
				_evenItemBackgroundBrush = GetListBoxEvenItemBackgroundBrush();
				CreateControl();
			}

			/// <summary>
			/// Derives the even-row tint from the window colour. Each channel moves by up to 24,
			/// scaled by how close it is to the brightest channel. Light backgrounds get darker,
			/// and backgrounds with every channel below 32 get lighter. White 255, 255, 255 gives
			/// 231, 231, 231, and 20, 20, 20 gives 44, 44, 44.
			/// </summary>
			private static System.Drawing.Brush GetListBoxEvenItemBackgroundBrush()
			{
				Color clrWindow = SystemColors.Window;
				int r = clrWindow.R, g = clrWindow.G, b = clrWindow.B;
				int max = Math.Max(Math.Max(r, g), b);
				int delta = 24;
				int op = ((r < 32) && (g < 32) && (b < 32)) ? +1 : -1;
				r += (int)Math.Round((1.0 - (max - r) / 255.0) * delta) * op;
				g += (int)Math.Round((1.0 - (max - g) / 255.0) * delta) * op;
				b += (int)Math.Round((1.0 - (max - b) / 255.0) * delta) * op;
				return new System.Drawing.SolidBrush(Color.FromArgb(r, g, b));
			}

			protected override void OnDrawItem (System.Windows.Forms.DrawItemEventArgs e)
			{
				if (0 <= e.Index && e.Index < Items.Count)
				{
					bool evenItem   = (e.Index % 2) == 0;
					System.Drawing.Brush bgBrush = System.Drawing.SystemBrushes.Window;
					System.Drawing.Brush fgBrush = System.Drawing.SystemBrushes.WindowText;

					// The focused item takes highlight colours; otherwise even indexes get the
					// tinted brush and odd ones the plain window brush.
					if ((e.State & System.Windows.Forms.DrawItemState.Focus) != 0)
					{
						bgBrush = System.Drawing.SystemBrushes.Highlight;
						fgBrush = System.Drawing.SystemBrushes.HighlightText;
					}
					else 
					{
						if (evenItem == true)
							bgBrush = _evenItemBackgroundBrush;;
					}
					// The background fills the whole item bounds, while the text is drawn into a
					// rectangle inset by the padding at top and bottom.
					RectangleF itemRect = e.Bounds;
					itemRect.Y      += ListBoxItemPadding;
					itemRect.Height -= 2 * ListBoxItemPadding;

					e.Graphics.FillRectangle(bgBrush, e.Bounds);
					e.Graphics.DrawString(GetItemText(Items[e.Index]), this.Font, fgBrush, itemRect, System.Drawing.StringFormat.GenericDefault);
				}
			}

			/// <summary>
			/// Measures the item text wrapped at the given width and adds the padding;
			/// CalculateHeightForWidth calls this directly with its own width.
			/// </summary>
			protected override void OnMeasureItem (System.Windows.Forms.MeasureItemEventArgs e)
			{
				if (0 <= e.Index && e.Index < Items.Count)
				{
					int width = e.ItemWidth;
					// A width of 0 or less means none was supplied. The client width is then used
					// when the scroll bar is always shown, and the full bounds width otherwise.
					if (width <= 0)
					{
						if (ScrollAlwaysVisible)
						{
							width = ClientRectangle.Width;
						}
						else
						{
							width = Bounds.Width;
						}
					}

					string item = GetItemText(Items[e.Index]);
					System.Drawing.Size size = Size.Ceiling(e.Graphics.MeasureString(item, this.Font, width, System.Drawing.StringFormat.GenericDefault));
					e.ItemWidth   = size.Width;			// width of e.ItemWidth owner DropDownList
					e.ItemHeight  = size.Height+2*ListBoxItemPadding; 
					// Item heights are capped at 255 pixels, so a row never grows past that
					// however long its text.
					if (e.ItemHeight > 255)
					{
						e.ItemHeight = 255;
					}
				}
			}

			// <summary>
			// The function calculates the height for the list box as per list items
			// It also checks if scroll is required
			// </summary>
			// <param name="width">Width of the list box</param>
			// <param name="maxHeight">Max height of the list box</param>
			// <param name="notEnoughRoomForItems">Does all items have to fit with height</param>
			// <returns></returns>
			public int CalculateHeightForWidth (int width, int maxHeight, out bool notEnoughRoomForItems)
			{
				// Adds up measured item heights at the given width and stops at maxHeight. With
				// 26-pixel items and a cap of 60, the sums run 26, 52, 78, so it returns 60 with
				// the flag set. An exact fit also sets the flag, and an empty list returns 0 with
				// the flag cleared.
				int useHeight     = 0;
				int numberOfItems = Items.Count;
				if (numberOfItems > 0)
				{
					System.Drawing.Graphics graphics = this.CreateGraphics();
					for (int i = 0; i < numberOfItems; i++)
					{
						MeasureItemEventArgs measureItemEventArgs = new MeasureItemEventArgs(graphics, i);
						measureItemEventArgs.ItemWidth = width;
						OnMeasureItem(measureItemEventArgs);
						useHeight += measureItemEventArgs.ItemHeight;

						if (useHeight >= maxHeight)
						{
							notEnoughRoomForItems = true;
							return maxHeight;
						}
					}
				}
				notEnoughRoomForItems = false;
				return useHeight;
			}
		}
	}
}
