/*
 * Edits a DataGridView cell with a borderless multiline text box and a drop-down button drawn
 * along the control's right edge. Pressing the button builds a ToolStripDropDown that hosts an
 * owner-drawn list box sized to its items. Picking an item by left click, Return or Space stores
 * its value, copies its text into the box and ends the grid edit. Values and display strings are
 * mapped both ways through the list's data source by property name. Flag fields tie the mouse,
 * paint and popup events together, and the popup and its host exist only from ShowDropDownList
 * until the popup's Closed event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Renlelia.GUI.Controls.DataGridViewMultilineComboBox
{
	internal class DataGridViewMultilineComboBoxEditingControl 
		: Control, IDataGridViewEditingControl
	{

		#region Constants

		/// <summary>
		/// Pixel width of the button strip. OnSizeChanged subtracts it, plus padding on both sides,
		/// from the text box width, and GetButtonRectInBounds uses it as the button width.
		/// </summary>
		public const int ButtonWidth = 16;
		/// <summary>
		/// The text box sits at (3, 2) and is 22 pixels narrower and 4 pixels shorter than the
		/// control. For a 200x40 control it is 178x36.
		/// </summary>
		public const int TextAreaPadding = 3;
		

		#endregion


		#region Types

		/// <summary>
		/// OnPaint picks Pressed while the list is open, otherwise Hot while the mouse is over the
		/// button, otherwise Normal.
		/// </summary>
		public enum ComboButtonState
		{
			Normal,
			Hot,
			Pressed
		};

		/// <summary>
		/// List shown inside the popup. It measures each item's wrapped text so multiline entries
		/// are shown whole, and it shades even rows.
		/// </summary>
		private class ListBoxEx : ListBox
		{		
			
			#region Constants

			/// <summary>
			/// Added above and below each item's text, so every item is 6 pixels taller than its
			/// measured text.
			/// </summary>
			private const int ListBoxItemPadding = 3;

			#endregion

			#region Methods

			public ListBoxEx()
			{
				_evenItemBackgroundBrush = GetListBoxEvenItemBackgroundBrush();
				CreateControl();
			}

			/// <summary>
			/// Shifts each channel of the window color by round((1 - (max - c) / 255) * 24). The
			/// brightest channel moves the full 24 and weaker channels move less. The shift
			/// lightens when all three channels are below 32 and darkens otherwise. Example: white
			/// (255,255,255) becomes (231,231,231); (240,240,200) becomes (216,216,180).
			/// </summary>
			private static Brush GetListBoxEvenItemBackgroundBrush()
			{
				int r = SystemColors.Window.R;
				int g = SystemColors.Window.G;
				int b = SystemColors.Window.B;

				int max = Math.Max(Math.Max(r, g), b);

				// Calculate how much we should lighten (or darken) base color
				int dif = 24;
				// Darken light colors, lighten dark colors			
				int sign = r < 32 && g < 32 && b < 32 ? +1 : -1;

				r += (int)Math.Round((1 - (max - r) / ((double)255)) * dif) * sign;
				g += (int)Math.Round((1 - (max - g) / ((double)255)) * dif) * sign;
				b += (int)Math.Round((1 - (max - b) / ((double)255)) * dif) * sign;

				Brush newBrush = new SolidBrush(Color.FromArgb(r, g, b));
				return newBrush;
			}

			#endregion


			#region Event Handling 

			/// <summary>
			/// The focused row uses the highlight colors, even rows (0, 2, ...) use the shaded
			/// brush and odd rows use the plain window brush. The whole bounds are filled, but the
			/// text goes into the padded rectangle with the same StringFormat that OnMeasureItem
			/// uses, so the drawn text matches the measured height.
			/// </summary>
			protected override void OnDrawItem(DrawItemEventArgs e)
			{			
				// Index is -1 when the list has nothing to draw, so this guard skips painting.
				if (e.Index >= 0 && e.Index < Items.Count)
				{							
					bool even = (e.Index % 2 == 0);

					Brush backgroundColor = SystemBrushes.Window;
					Brush textColor = SystemBrushes.WindowText;

					if ((e.State & DrawItemState.Focus) != 0)
					{
						backgroundColor = SystemBrushes.Highlight;
						textColor = SystemBrushes.HighlightText;
					}
					else if (even)
					{
						backgroundColor = _evenItemBackgroundBrush;
					}

					Rectangle itemRectangle = e.Bounds;
					itemRectangle.Y += ListBoxItemPadding;
					itemRectangle.Height -= ListBoxItemPadding * 2;

					e.Graphics.FillRectangle(backgroundColor, e.Bounds);
					e.Graphics.DrawString(GetItemText(Items[e.Index]), Font, textColor, itemRectangle, StringFormat.GenericDefault);
				}
			}

			/// <summary>
			/// Called by the ListBox itself in OwnerDrawVariable mode and directly by
			/// CalculateHeightForWidth with a fixed width.
			/// </summary>
			protected override void OnMeasureItem(MeasureItemEventArgs e)
			{
				if (e.Index >= 0 && e.Index < Items.Count)
				{
					// If ItemWidth is zero then measured item should be stretched
					// across entire ListBox's client area horizontally					
					
					int itemWidth = e.ItemWidth;

					if (itemWidth <= 0)
					{
						// Vertical scrollbar is always placed outside of the ListBox's client area,
						// so if ScrollbarVisible is set to true item should be stretched by ClientRectangle.
						// In other case use Bounds to find out ListBox's width.
						if (ScrollAlwaysVisible)
							itemWidth = this.ClientRectangle.Width;
						else
							itemWidth = this.Bounds.Width;
					}

					string itemText = GetItemText(Items[e.Index]);
					// Pass appropriate stringFormat to make sure that
					// calculated item height is the same as height of the drawn text.
					Size itemSize = Size.Ceiling(e.Graphics.MeasureString(itemText, Font, itemWidth, StringFormat.GenericDefault));

					// Example: text measured at 150x30 gives an item 150 wide and 36 high.
					e.ItemWidth = itemSize.Width;
					e.ItemHeight = itemSize.Height + ListBoxItemPadding * 2;


					// Note, ListBoxs doesn't support ItemHeights larger then certain value
					// (see http://support.microsoft.com/default.aspx?scid=kb;en-us;172913;EN-US;q172913).
					if (e.ItemHeight > 255)
					{
						// Taller items are clipped to 255 pixels of height.
						e.ItemHeight = 255;
					}
				}
			}


			#endregion
			

			#region Properties

			/// <summary>
			/// Measures every item at the given width and adds up the heights. It stops as soon as
			/// the total reaches maxHeight and returns maxHeight with the flag set, so the caller
			/// turns the scroll bar on. Example: items 36 high with a limit of 100 give 36, 72,
			/// then 108, so it returns 100 and true. An empty list gives 0 and false.
			/// </summary>
			public int CalculateHeightForWidth(int width, int maxHeight, out bool notEnoughRoomForItems)
			{
				int height = 0;
				int count = Items.Count;

				if (count > 0)
				{
					Graphics graphics = this.CreateGraphics();

					for (int i = 0; i < count; i++)
					{
						MeasureItemEventArgs e = new MeasureItemEventArgs(graphics, i);
						e.ItemWidth = width;
						OnMeasureItem(e);

						height += e.ItemHeight;

						if (height >= maxHeight)
						{
							// There are to many items to be fit into the available vertical space			
							notEnoughRoomForItems = true;
							return maxHeight;
						}
						else
						{
							continue;
						}
					}
				}
				
				// There are enough room to fit all existing items
				notEnoughRoomForItems = false;
				return height;
			}

			#endregion


			#region Variables

			private Brush _evenItemBackgroundBrush;

			#endregion
		}

		#endregion
		  

		private DataGridView _dataGridView;
		private int _rowIndex;
		/// <summary>
		/// Underlying cell value, kept apart from the displayed text. It is set by Value, by
		/// EditingControlFormattedValue and by list picks.
		/// </summary>
		private object _value;

		private bool _buttonPressed;
		private bool _mouseOverButton;

		/// <summary>
		/// Set while code rewrites the text, so OnTextBox_TextChanged does not mark the cell dirty.
		/// </summary>
		private bool _preventFromChangeValueNotification;
		/// <summary>
		/// Set when the click that closed the popup landed on the button, so that same click does
		/// not reopen it.
		/// </summary>
		private bool _preventPopupStripFromShow;
		/// <summary>
		/// Lets OnPaint skip one text box refresh after an invalidation that only concerns the
		/// button.
		/// </summary>
		private bool _preventTextBoxFromRedraw;
		
		/// <summary>
		/// Bounds from the last resize, used to invalidate the area where the button used to be.
		/// </summary>
		private Rectangle _previousButtonBounds;


		private bool _valueChanged;

		private ComboBoxStyle _style = ComboBoxStyle.DropDown;

		/// <summary>
		/// Both are non-null only while a popup is open. ShowDropDownList creates them and
		/// OnPopupStrip_Closed clears them.
		/// </summary>
		private ToolStripControlHost _listBoxWrapper;
		private ToolStripDropDown _popupStrip;
			    
		private System.ComponentModel.IContainer components;

		private TextBox _textBox;
		private ListBoxEx _listBox;


		#region Methods
		
		// Initialization.
		public DataGridViewMultilineComboBoxEditingControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Uses visual-style rendering when ComboBoxRenderer supports it, and the hand-drawn
		/// emulation otherwise.
		/// </summary>
		public static void DrawComboButton(Graphics graphics, Rectangle bounds, ComboButtonState state)
		{
			if (ComboBoxRenderer.IsSupported)
			{
				DrawStyledComboButton(graphics, bounds, state);
			}
			else
			{
				DrawUnstyledComboButton(graphics, bounds, state);
			}
		}

		/// <summary>
		/// Convert value to a formatted string (displayed value).
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="dataSource">Object that provides the colletion of disposable items.</param>
		/// <param name="displayMember">The DisplayMember property value.</param>
		/// <param name="valueMember">The ValueMember property value.</param>
		/// <returns>Formatted string.</returns>
		public static string FormatValue(object value, object dataSource, string displayMemberName, string valueMemberName)
		{
			if (value == null)
				return string.Empty;

			// With no value member name, the value itself is what is shown.
			if (string.IsNullOrEmpty(valueMemberName))
				return Pelvira.Util.ObjectToString(value);

			// Looks for the item whose value-member property equals the value and returns its
			// display-member text. Example: items with Id and Name, Id 2 named "Steel": value 2
			// gives "Steel", and value 5 matches nothing and falls back to
			// Pelvira.Util.ObjectToString(5).
			IList list = null;
			if (dataSource is IList)
				list = (IList)dataSource;
			else if (dataSource is IListSource)
				list = ((IListSource)dataSource).GetList();
			else
				return Pelvira.Util.ObjectToString(value);
			
			// A member name the items lack, or a null property value, throws. The empty catch ends
			// the search and the fallback below is used.
			try
			{
				foreach (object item in list)
				{
					Type itemType = item.GetType();

					object currentValue = TypeDescriptor.GetProperties(item)[valueMemberName].GetValue(item);
					if (currentValue.Equals(value))
					{
						if (!string.IsNullOrEmpty(displayMemberName))
							return TypeDescriptor.GetProperties(item)[displayMemberName].GetValue(item).ToString();
						else
							return Pelvira.Util.ObjectToString(currentValue);
					}
				}
			}
			catch { }

			return Pelvira.Util.ObjectToString(value);
		}

		/// <summary>
		/// Convert formatted string (displayed value) to value.
		/// </summary>
		/// <param name="formattedValue">Formatted string (displayed value).</param>
		/// <param name="dataSource">Object that provides the colletion of disposable items.</param>
		/// <param name="displayMember">The DisplayMember property value.</param>
		/// <param name="valueMember">The ValueMember property value.</param>
		/// <returns>Value.</returns>
		public static object ParseFormattedValue(string formattedValue, object dataSource, string displayMemberName, string valueMemberName)
		{
			if (formattedValue == null)
				return null;

			// With no display member the text is itself the value. Otherwise the first item whose
			// display text equals the string exactly (case-sensitive) supplies its value-member
			// property, or the whole item when no value member is set. Example: "Steel" gives 2,
			// and unmatched text comes back unchanged.
			if (string.IsNullOrEmpty(displayMemberName))
				return formattedValue;

			IList list = null;
			if (dataSource is IList)
				list = (IList)dataSource;
			else if (dataSource is IListSource)
				list = ((IListSource)dataSource).GetList();
			else
				return formattedValue;

			try
			{
				foreach (object item in list)
				{
					Type itemType = item.GetType();

					string currentFormattedValue = TypeDescriptor.GetProperties(item)[displayMemberName].GetValue(item) as string;
					if (currentFormattedValue != null && currentFormattedValue.Equals(formattedValue))
					{
						if (!string.IsNullOrEmpty(valueMemberName))
							return TypeDescriptor.GetProperties(item)[valueMemberName].GetValue(item);
						else
							return item;
					}
				}
			}
			catch { }

			return formattedValue;
		}

		/// <summary>
		/// Emulate combo box button that is drawn by ComboBoxRenderer.DrawDropDownButton method.
		/// </summary>
		public static void DrawUnstyledComboButton(Graphics graphics, Rectangle bounds,
			ComboButtonState state)
		{
			// Check state of the button
			if (state != ComboButtonState.Normal)
			{
				// Fill button with button-face color			
				graphics.FillRectangle(SystemBrushes.ButtonFace, bounds);

				// The top-left and bottom-right edge paths are drawn in swapped pens: shadow on
				// top-left looks sunken when Pressed, and highlight on top-left looks raised when
				// Hot. In the Normal state there is no fill or border, only the arrow.
				Point[] topLeftPath = new Point[]
				{
					new Point(bounds.X, bounds.Y + bounds.Height - 1),
					new Point(bounds.X, bounds.Y),
					new Point(bounds.X + bounds.Width - 1, bounds.Y)
				};

				Point[] rightBottomPath = new Point[]
				{
					new Point(bounds.X + bounds.Width - 1, bounds.Y),
					new Point(bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1),
					new Point(bounds.X, bounds.Y + bounds.Height - 1)
				};
							
				if (state == ComboButtonState.Pressed)
				{
					// Draw borders as if button is beign pressed						
					graphics.DrawLines(SystemPens.ButtonShadow, topLeftPath);
					graphics.DrawLines(SystemPens.ButtonHighlight, rightBottomPath);
				}
				else if (state == ComboButtonState.Hot)
				{
					// Draw borders as if button is beign hot
					graphics.DrawLines(SystemPens.ButtonHighlight, topLeftPath);
					graphics.DrawLines(SystemPens.ButtonShadow, rightBottomPath);
				}
			}			
			
			DrawComboButtonTriangle(graphics, bounds, state);
		}

		/// <summary>
		/// Draw combobox button with a visual style.
		/// </summary>
		public static void DrawStyledComboButton(Graphics graphics, Rectangle bounds, ComboButtonState state)
		{
			// Check whether visual style support for combo box's button drawing are enabled.
			if (ComboBoxRenderer.IsSupported)
			{						
				// Draw button borders and fill them with button-face color.
				// Set button state that will determine the color of button borders 
				// and also fill color of the button.

				if (state == ComboButtonState.Pressed)
				{
					// The renderer draws the whole button, arrow included, for Pressed and Hot, so
					// the method returns. Normal draws only the triangle, with no styled frame.
					ComboBoxRenderer.DrawDropDownButton(graphics, bounds, ComboBoxState.Pressed);
					return;
				}
				else if (state == ComboButtonState.Hot)
				{
					ComboBoxRenderer.DrawDropDownButton(graphics, bounds, ComboBoxState.Hot);
					return;
				}
				
				DrawComboButtonTriangle(graphics, bounds, state);
			}
		}

		/// <summary>
		/// The center is the midpoint rounded up. Bounds (100,0,16,20) give center (108,10) and
		/// points (105,8), (112,8), (108,12): a downward arrow 7 pixels wide and 4 tall.
		/// </summary>
		public static void DrawComboButtonTriangle(Graphics graphics, Rectangle bounds, ComboButtonState state)
		{
			// Calculate triangle center.
			Point triangleCenter = new Point(
				bounds.Left + bounds.Width / 2 + bounds.Width % 2, 
				bounds.Top + bounds.Height / 2 + bounds.Height % 2);

			Point[] triangle = new Point[]
			{
				new Point(triangleCenter.X - 3, triangleCenter.Y - 2),
				new Point(triangleCenter.X + 4, triangleCenter.Y - 2),
				new Point(triangleCenter.X, triangleCenter.Y + 2)
			};
			graphics.FillPolygon(SystemBrushes.ControlText, triangle);
		}

		#endregion


		#region Event Handling 

		/// <summary>
		/// Focus passes on to the text box, then to the hosted list if a popup is open, so keys
		/// reach the list while it shows.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_textBox.Focus();
			if (_listBoxWrapper != null)
				_listBoxWrapper.Focus();
		}

		/// <summary>
		/// A click on the button opens the list when it is closed, unless the popup just closed on
		/// this same click. A click while it is open closes it. The suppress flag is cleared
		/// afterwards, so it affects one click only.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_mouseOverButton)
			{
				if (!_buttonPressed && !_preventPopupStripFromShow)
				{
					_buttonPressed = true;
					_preventTextBoxFromRedraw = true;
					Invalidate(GetButtonRect());
					ShowDropDownList();
				}
				else if (_buttonPressed)
				{
					_popupStrip.Close(ToolStripDropDownCloseReason.CloseCalled);
				}

				_preventPopupStripFromShow = false;
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Clears the hot look when the pointer leaves the control over the button.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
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
		/// Invalidates the button only when the pointer crosses its edge, not on every move inside
		/// or outside it.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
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
			else if (_mouseOverButton)
			{
				_mouseOverButton = false;
				_preventTextBoxFromRedraw = true;
				Invalidate(buttonRect);
			}
			base.OnMouseMove(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		   
			ComboButtonState state = ComboButtonState.Normal;
			if (_buttonPressed)
				state = ComboButtonState.Pressed;
			else if (_mouseOverButton)
				state = ComboButtonState.Hot;

			DrawComboButton(e.Graphics, GetButtonRect(), state);

			// After a button-only invalidation the text box refresh is skipped once and the flag
			// is cleared. Any other paint refreshes the text box too.
			if (!_preventTextBoxFromRedraw)
				_textBox.Refresh();
			else
				_preventTextBoxFromRedraw = false;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// When growing, the button drawn at the old right edge is invalidated so it is erased.
			// When shrinking, the button's new place is invalidated.
			if (Bounds.Width > _previousButtonBounds.Width)
				Invalidate(GetButtonRectInBounds(_previousButtonBounds));
			if (Bounds.Width < _previousButtonBounds.Width)
				Invalidate(GetButtonRect());

			_previousButtonBounds = Bounds;

			int padding = TextAreaPadding;
			Size difference = new Size(ButtonWidth + padding * 2, 2 * (padding - 1));

			_textBox.Location = new Point(padding, padding - 1);
			_textBox.Size = Size.Subtract(this.Size, difference);

			base.OnSizeChanged(e);
		}

		private Rectangle GetButtonRect()
		{
			return GetButtonRectInBounds(this.Bounds);
		}

		/// <summary>
		/// Right-aligns a ButtonWidth-wide strip to the given width, offset by this control's
		/// current X and Y. Bounds (50,10,200,40) give (234,10,16,40).
		/// </summary>
		private Rectangle GetButtonRectInBounds(Rectangle bounds)
		{			
			return new Rectangle(
				this.Bounds.X + bounds.Width - ButtonWidth,
				this.Bounds.Y,
				ButtonWidth,
				bounds.Height);
		}

		/// <summary>
		/// Rebuilds the text from Value through the list mapping. The Value, display-member and
		/// value-member setters each call it, so the text stays right whatever order they are set
		/// in.
		/// </summary>
		private void InitializeTextBox()
		{
			_preventFromChangeValueNotification = true;

			_textBox.Text = FormatValue(Value, ListDataSource, ListItemDisplayMember, ListItemValueMember);

			_preventFromChangeValueNotification = false;
		}

		/// <summary>
		/// Preselects the first item whose text starts with the typed text (ListBox.FindString,
		/// prefix match, ignores case). With no match, or an empty box, it uses item 0.
		/// </summary>
		private void ShowDropDownList()
		{
			if (_listBox.Items.Count > 0)
			{
				int bestIndex = 0;
				if (_textBox.Text != string.Empty)
					bestIndex = _listBox.FindString(_textBox.Text);

				if (bestIndex != -1)
				{
					_listBox.SelectedIndex = bestIndex;
				}
				else
				{
					_listBox.SelectedIndex = 0;
				}
			}
			
			// The current cell must belong to a DataGridViewMultilineComboBoxColumn, whose
			// settings size the popup.
			DataGridViewMultilineComboBoxColumn owningColumn = this.EditingControlDataGridView.CurrentCell.OwningColumn 
				as DataGridViewMultilineComboBoxColumn;

			// Width is the larger of the column minimum and the control width, less 2 for the
			// strip's side padding. A minimum of 150 and a control 200 wide give a 198 list in a
			// 200 strip. A negative DropDownListHeight means the maximum height is used.
			int maxDesiredWidth = Math.Max(owningColumn.DropDownListMinimumWidth, Bounds.Width) - 2;
			int maxDesiredHeight = owningColumn.DropDownListHeight < 0
				? owningColumn.DropDownListMaximumHeight : owningColumn.DropDownListHeight;
			bool notEnoughRoomForItems = false;
			int popupStripHeight = _listBox.CalculateHeightForWidth(maxDesiredWidth,
				maxDesiredHeight, out notEnoughRoomForItems);

			_listBox.ScrollAlwaysVisible = notEnoughRoomForItems;      

			// Create new popup strip
			_popupStrip = new ToolStripDropDown();

			// Setup popup strip properties
			_popupStrip.AutoSize = false;
			_popupStrip.MinimumSize = new Size(owningColumn.DropDownListMinimumWidth, 0);
			_popupStrip.MaximumSize = new Size(0, int.MaxValue);
			_popupStrip.Padding = new Padding(1, 0, 1, 0);
			_popupStrip.Size = new Size(maxDesiredWidth + 2, popupStripHeight + 2);

			// Handle popup strip events
			_popupStrip.Opened += OnPopupStrip_Opened;
			_popupStrip.Closing += OnPopupStrip_Closing;
			_popupStrip.Closed += OnPopupStrip_Closed;

			// Create new listbox wrapper
			_listBoxWrapper = new ToolStripControlHost(_listBox);

			// Setup listbox wrapper properties
			_listBoxWrapper.AutoSize = false;
			_listBoxWrapper.Padding = Padding.Empty;
			_listBoxWrapper.Size = new Size(maxDesiredWidth, popupStripHeight);
						
			_popupStrip.Items.Add(_listBoxWrapper);

            // Opens just below the control, aligned to its left edge.
            _popupStrip.Show(this, 0, this.Bounds.Height);
            
		}

		/// <summary>
		/// AppClicked with the pointer on the button means the closing click hit the button.
		/// Setting the flag stops OnMouseDown from reopening the list on that click. Closing for
		/// any reason releases the pressed look.
		/// </summary>
		private void OnPopupStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{			
			bool closedByUser = e.CloseReason == ToolStripDropDownCloseReason.AppClicked;

			_preventPopupStripFromShow = _mouseOverButton && closedByUser;

			_buttonPressed = false;
            _preventTextBoxFromRedraw = true;
            Invalidate(GetButtonRect());
		}

		private void OnPopupStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{			
			_listBoxWrapper = null;
			_popupStrip = null;
		}

		private void OnPopupStrip_Opened(object sender, EventArgs e)
		{
			_listBoxWrapper.Focus();
		}

		/// <summary>
		/// Return or Space commits the selected item. The value comes from SelectedValue when a
		/// value member is set and from the item otherwise. The text change marks the cell dirty,
		/// and closing with ItemClicked leaves the reopen flag clear before EndEdit commits.
		/// </summary>
		private void OnListBox_KeyDown(object sender, KeyEventArgs e)
		{
			ListBox listBox = sender as ListBox;

			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
			{
				if (!string.IsNullOrEmpty(ListItemValueMember))
					_value = listBox.SelectedValue;
				else
					_value = listBox.SelectedItem;

				_textBox.Text = this.Text = listBox.GetItemText(listBox.SelectedItem);

				_popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);

				this.EditingControlDataGridView.EndEdit();
			}
			e.SuppressKeyPress = false;
		}

		/// <summary>
		/// Only a single left click on an actual item commits. Clicks below the last item are
		/// ignored.
		/// </summary>
		private void OnListBox_MouseClick(object sender, MouseEventArgs e)
		{
			ListBox listBox = sender as ListBox;
			
			if (e.Button == MouseButtons.Left && e.Clicks == 1)
			{
				int index = listBox.IndexFromPoint(e.Location);

				if (index >= 0 && index < listBox.Items.Count)
				{					
					object selectedItem = listBox.Items[index];
					if (!string.IsNullOrEmpty(ListItemValueMember))
						_value = listBox.SelectedValue;
					else
						_value = selectedItem;

					_textBox.Text = this.Text = listBox.GetItemText(selectedItem);

					_popupStrip.Close(ToolStripDropDownCloseReason.ItemClicked);

					this.EditingControlDataGridView.EndEdit();
				}

			}
		}

		/// <summary>
		/// Typing, or a commit from the list, sets the changed flag and tells the grid the cell is
		/// dirty.
		/// </summary>
		private void OnTextBox_TextChanged(object sender, EventArgs e)
		{
			if (!_preventFromChangeValueNotification)
			{
				_valueChanged = true;
				this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
		}


		#endregion

		
		#region Properties

		/// <summary>
		/// Mirrors the pressed flag. If it is true when PrepareEditingControlForEdit runs, the list
		/// opens.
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
				_listBox.DataSource = value;
                // The list box is not a child of this control, so it is given this control's
                // BindingContext to resolve its data source and members.
                _listBox.BindingContext = this.BindingContext;
			}
		}

		public string ListItemDisplayMember
		{
			get { return _listBox.DisplayMember; }
			set
			{
				_listBox.DisplayMember = value;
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
					// A DropDownList style makes the text box read-only, so only list picks change
					// the text.
					_style = value;
					// ReadOnly textbox indicates, that ComboBoxStyle is DropDownList
					_textBox.ReadOnly = (_style == ComboBoxStyle.DropDownList); 
				}
			}
		}

		public object Value
		{
			get { return _value; }
			set
			{
				_value = value;
				InitializeTextBox();
			}
		}

		public DataGridView EditingControlDataGridView 
		{
			get { return _dataGridView; } 
			set { _dataGridView = value; }
		}

		public object EditingControlFormattedValue 
		{
			get { return _textBox.Text; }
			set
			{
				// Anything but a string is ignored. Unmatched text parses to itself, so _value
				// turns null only when a matched item's value property is null. Then, outside
				// DropDownList, the typed text is kept as the value.
				if (value == null || !(value is string))
					return;

				_value = ParseFormattedValue(value as string, ListDataSource, ListItemDisplayMember, ListItemValueMember);

				if(_value == null && Style != ComboBoxStyle.DropDownList)
					_value = value;

				_textBox.Text = Pelvira.Util.ObjectToString(value);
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
			get { return base.Cursor; }
		}

		/// <summary>
		/// False: the grid never moves or resizes the control when its value changes.
		/// </summary>
		public bool RepositionEditingControlOnValueChange 
		{
			get { return false; }
		}

		#endregion


		#region Interface IDataGridViewEditingControl

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			BackColor = dataGridViewCellStyle.BackColor;
			Font = dataGridViewCellStyle.Font;
			ForeColor = dataGridViewCellStyle.ForeColor;

			_listBox.Font = Font;
			
			_textBox.BackColor = BackColor;
			_textBox.Font = Font;
			_textBox.ForeColor = ForeColor;
			// Wrapping only when the style says True. NotSet and False both turn it off.
			_textBox.WordWrap = dataGridViewCellStyle.WrapMode == DataGridViewTriState.True;			
		}

		public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Returns true for keys the text box should handle rather than the grid. Home and End
			// stay unless all text is already selected. Left and Right stay while the caret can
			// move that way or text is selected, with the directions swapped for right-to-left
			// text.
			Keys key = (keyData & Keys.KeyCode);
			switch (key)
			{
				case Keys.Home:
				case Keys.End:
					if (_textBox.SelectionLength != _textBox.Text.Length)
						return true;
					break;

				case Keys.Left:
					bool cursorMoved = false;
					if (_textBox.RightToLeft == RightToLeft.Yes)
					{
						cursorMoved = _textBox.SelectionStart < _textBox.TextLength;
					}
					else if (_textBox.RightToLeft == RightToLeft.No)
					{
						cursorMoved = _textBox.SelectionStart > 0;
					}
					if (cursorMoved || _textBox.SelectionLength > 0)
						return true;
					break;

				case Keys.Right:
					cursorMoved = false;
					if (_textBox.RightToLeft == RightToLeft.Yes)
					{
						cursorMoved = _textBox.SelectionStart > 0;
					}
					else if (_textBox.RightToLeft == RightToLeft.No)
					{
						cursorMoved = _textBox.SelectionStart < _textBox.TextLength;
					}
					if (cursorMoved || _textBox.SelectionLength > 0)
						return true;
					break;

				case Keys.Up:
					// Up stays when the selection ends at or after the first line break, that is,
					// off the first line. For "ab\r\ncd", caret 4 stays in the box, while caret 1
					// lets the grid move up a row.
					if (_textBox.Text.IndexOf("\r\n") >= 0 &&
						_textBox.SelectionStart + _textBox.SelectionLength >= _textBox.Text.IndexOf("\r\n"))
						return true;
					break;

				case Keys.Down:
					// Ctrl+Down is always kept. Plain Down stays while a line break follows the
					// selection end.
					if ((keyData & Keys.Control) != 0)
						return true;

					int nextLineIndex = _textBox.SelectionStart + _textBox.SelectionLength;
					if (_textBox.Text.IndexOf("\r\n", nextLineIndex) != -1)
						return true;
					break;

				case Keys.Delete:
					if (_textBox.SelectionLength > 0 || _textBox.SelectionStart < _textBox.Text.Length)
						return true;
					break;

				case Keys.Return:
					// Return is always kept, so the grid never uses it to leave the cell. Any key
					// not handled here goes to the grid.
					return true;
			}

			return false;
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			// Each edit session starts clean: nothing changed and no undo history left from the
			// previous cell.
			_valueChanged = false;
			_textBox.ClearUndo();

			if (selectAll)
				_textBox.SelectAll();

			// The keys go to the text box once this control has the focus. Mono's grid does not give
			// it (it keeps the focus and sends the keys to this control's own window).
			Focus();

			if (_buttonPressed)
				ShowDropDownList();
		}
		
		#endregion


		#region Visual Elements

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list box is owner-drawn with variable heights and IntegralHeight off, so the heights
		/// from CalculateHeightForWidth apply exactly. Only the text box is added to Controls. The
		/// list stays hidden until a popup hosts it.
		/// </summary>
		private void InitializeComponent()
		{
			this._textBox = new System.Windows.Forms.TextBox();
			this._listBox = new ListBoxEx();
			this.SuspendLayout();
			// 
			// _textBox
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
			this._textBox.TextChanged += new System.EventHandler(this.OnTextBox_TextChanged);
			// 
			// _listBox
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
			this._listBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnListBox_MouseClick);
			this._listBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnListBox_KeyDown);
			// 
			// DataGridViewMultilineComboBoxEditingControl
			// 
			this.Controls.Add(this._textBox);
			this.Name = "McEditingControl";
			this.Size = new System.Drawing.Size(196, 182);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion
	}
}
