/*
 * A grid cell that shows a list-backed value as text with a drop-down button painted at its right
 * edge, and hands editing to a multiline combo box editing control. Display text comes from the
 * editing control's static FormatValue, and edited text goes back through its static
 * ParseFormattedValue, both using this cell's list source and member names. Border widths cached
 * in AdjustCellBorderStyle fix where the 16-pixel button sits. Mouse handlers track hover over the
 * button for painting, and a press on the button sets a flag that InitializeEditingControl
 * consumes to open the list once editing starts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Renlelia.GUI.Controls.DataGridViewMultilineComboBox
{
	internal class DataGridViewMultilineComboBoxCell : DataGridViewCell
	{
		public override object DefaultNewRowValue
		{
			get { return ""; }
		}

		public override Type EditType
		{
			get { return typeof(DataGridViewMultilineComboBoxEditingControl); }
		}

		public override Type ValueType
		{
			get { return typeof(object); }
		}

		public override Type FormattedValueType
		{
			get { return typeof(string); }
		}

		public object ListDataSource { get; set; }

		public string ListItemDisplayMember { get; set; }

		public string ListItemValueMember { get; set; }

		/// <summary>
		/// Converts the screen mouse position to grid client coordinates and tests it against the
		/// button's rectangle in the cell's current display area.
		/// </summary>
		private bool IsMouseOverButton
		{
			get
			{
				Point mousePosition = DataGridView.PointToClient(Control.MousePosition);
				Rectangle buttonRect = GetButtonRect();
				return buttonRect.Contains(mousePosition);
			}
		}

		/// <summary>
		/// Widths of the borders on each side, recorded on every AdjustCellBorderStyle call; the
		/// button rectangle is computed from this value, so it reflects the last border layout.
		/// </summary>
		private Rectangle _borderWidths;
		public override DataGridViewAdvancedBorderStyle AdjustCellBorderStyle(DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStyleInput, DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStylePlaceholder, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
		{
			DataGridViewAdvancedBorderStyle result = base.AdjustCellBorderStyle(dataGridViewAdvancedBorderStyleInput, dataGridViewAdvancedBorderStylePlaceholder, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);

			_borderWidths = BorderWidths(result);
			return result;
		}
		/// <summary>
		/// Return a copy of this cell
		/// </summary>
		public override object Clone()
		{
			// Copies the list binding and cached borders, so a cell cloned from the column's
			// template keeps the same source, members and button placement.
			DataGridViewMultilineComboBoxCell result = (DataGridViewMultilineComboBoxCell)base.Clone();
			result._borderWidths = this._borderWidths;
			result.ListDataSource = this.ListDataSource;
			result.ListItemDisplayMember = this.ListItemDisplayMember;
			result.ListItemValueMember = this.ListItemValueMember;
			return result;
		}

		public override void DetachEditingControl()
		{
			// Clears both mouse flags so a hover or a pending press does not carry over into the
			// next edit session.
			_mouseOverButton = false;
			_buttonPressed = false;
			base.DetachEditingControl();
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			// Expects the owning column and the grid's current editing control to be the multiline
			// combo types, because their members are read and set without a null check.
			DataGridViewMultilineComboBoxColumn owningColumn = OwningColumn as DataGridViewMultilineComboBoxColumn;
			DataGridViewMultilineComboBoxEditingControl editingControl = DataGridView.EditingControl as DataGridViewMultilineComboBoxEditingControl;
			editingControl.Style = owningColumn.DropDownStyle;
			editingControl.ListDataSource = ListDataSource;
			editingControl.ListItemDisplayMember = ListItemDisplayMember;
			editingControl.ListItemValueMember = ListItemValueMember;
			// A null cell value is shown in the editor as DefaultNewRowValue, the empty string.
			if (Value == null)
			{
				editingControl.Value = DefaultNewRowValue;
			}
			else
			{
				editingControl.Value = Value;
			}

			// The list opens either because OnMouseDown recorded a press on the button, or because
			// the left button is held over the button now, as happens when the grid starts editing
			// on enter; the flag is cleared so the list opens only once.
			bool mouseKeyDown = (Control.MouseButtons & MouseButtons.Left) != 0;
			if (_buttonPressed || (mouseKeyDown && IsMouseOverButton))
			{
				_buttonPressed = false;
				editingControl.DropDownListVisible = true;
			}
		}
		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			// A formatted value that is not a string reaches the parser as null.
			return DataGridViewMultilineComboBoxEditingControl.ParseFormattedValue(formattedValue as string, this.ListDataSource, this.ListItemDisplayMember, this.ListItemValueMember);
		}
		protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
		{
			Rectangle result = base.GetContentBounds(graphics, cellStyle, rowIndex);

			object value = GetValue(rowIndex);
			string formattedValue = GetFormattedValue(value, rowIndex, ref cellStyle, null, null, DataGridViewDataErrorContexts.Display) as string;
			// Room for text is the column width less the 16-pixel button and 6 pixels of padding.
			// Example: a 100-pixel column leaves 78 pixels for wrapping. At 22 pixels or less, the
			// base bounds are returned unchanged.
			int availableTextWidth = OwningColumn.Width - 16 - 6;
			if (availableTextWidth > 0)
			{
				SizeF textSize = graphics.MeasureString(formattedValue, cellStyle.Font, availableTextWidth, StringFormat.GenericDefault);
				result.Width = (int)Math.Ceiling(textSize.Width);
				result.Height = (int)Math.Ceiling(textSize.Height);
			}

			return result;
		}

		protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
		{
			Rectangle result = base.GetErrorIconBounds(graphics, cellStyle, rowIndex);
			// Moves the error icon to a fixed x offset of 5, whatever position the base method
			// chose.
			result.X = 5;
			return result;
		}

		protected override object GetFormattedValue(object value,
 int rowIndex, ref DataGridViewCellStyle cellStyle,
 TypeConverter valueTypeConverter,
 TypeConverter formattedValueTypeConverter,
 DataGridViewDataErrorContexts context)
		{
			// On commit, the value is passed through as it is, so no display formatting is applied
			// to what gets stored.
			if ((context & DataGridViewDataErrorContexts.Commit) != 0)
			{
				return value;
			}

			return DataGridViewMultilineComboBoxEditingControl.FormatValue(value, this.ListDataSource, this.ListItemDisplayMember, this.ListItemValueMember);
		}

		protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
		{
			// Preferred size is the measured text plus 6 pixels each way, the same padding that
			// GetContentBounds subtracts.
			Size result = GetContentBounds(graphics, cellStyle, rowIndex).Size;
			result.Height += 6;
			result.Width += 6;
			return result;
		}

		private bool _mouseOverButton;
		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// A press only counts when it lands on the button of an editable cell that is not
			// already editing. In EditOnEnter mode the grid begins the edit by itself, so the cell
			// moves the current cell and calls BeginEdit only in the other modes.
			if (IsMouseOverButton && !IsInEditMode && !ReadOnly)
			{
				_buttonPressed = true;
				if (DataGridView.EditMode != DataGridViewEditMode.EditOnEnter)
				{
					DataGridView.CurrentCell = this;
					DataGridView.BeginEdit(false);
				}
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseLeave(int rowIndex)
		{
			if (_mouseOverButton && !IsInEditMode && !ReadOnly)
			{
				_mouseOverButton = false;
				DataGridView.InvalidateCell(this);
			}
			base.OnMouseLeave(rowIndex);
		}
		protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
		{
			// The cell is invalidated only when the hover state changes, so the button repaints on
			// entering or leaving it, not on every move.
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
				else if (_mouseOverButton)
				{
					_mouseOverButton = false;
					DataGridView.InvalidateCell(this);
				}
			}
			base.OnMouseMove(e);
		}

		bool _buttonPressed;
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			bool selected = ((cellState & DataGridViewElementStates.Selected) != 0);
			bool readOnly = ((cellState & DataGridViewElementStates.ReadOnly) != 0);

			if ((paintParts & DataGridViewPaintParts.Background) != 0)
			{
				SolidBrush cellBackground = null;
				if (selected)
				{
					cellBackground = new SolidBrush(cellStyle.SelectionBackColor);
				}
				else if (readOnly)
				{
					cellBackground = new SolidBrush(SystemColors.ControlLight);
				}
				else
				{
					cellBackground = new SolidBrush(cellStyle.BackColor);
				}
				graphics.FillRectangle(cellBackground, cellBounds);
			}

			if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
			{
				Rectangle contentBounds = GetContentBounds(graphics, cellStyle, rowIndex);
				// The text starts 3 pixels in from the left and is centred vertically. Example: a
				// 40-pixel-high cell with 16-pixel-high text puts the text 12 pixels below the
				// cell top.
				RectangleF cellLabelBounds = new Rectangle(cellBounds.X + 3, cellBounds.Y + (cellBounds.Height - contentBounds.Height) / 2, contentBounds.Width, contentBounds.Height);

				if (cellLabelBounds.Width > 0 && cellLabelBounds.Height > 0)
				{
					Brush cellForeground = null;
					if (selected)
					{
						cellForeground = new SolidBrush(cellStyle.SelectionForeColor);
					}
					else
					{
						cellForeground = new SolidBrush(cellStyle.ForeColor);
					}
					graphics.DrawString(formattedValue as string, cellStyle.Font, cellForeground, cellLabelBounds, StringFormat.GenericDefault);
				}

				// Hovering draws the button in its pressed state; otherwise it is drawn normally.
				DataGridViewMultilineComboBoxEditingControl.ComboButtonState buttonState = (_mouseOverButton ? DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Pressed : DataGridViewMultilineComboBoxEditingControl.ComboButtonState.Normal);
				Rectangle dropDownRect = GetButtonRectInCellBounds(cellBounds);
				DataGridViewMultilineComboBoxEditingControl.DrawComboButton(graphics, dropDownRect, buttonState);
			}

			if ((paintParts & DataGridViewPaintParts.Border) != 0)
			{
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}
		}

		/// <summary>
		/// return the rect of the button within the cell bounds
		/// </summary>
		private Rectangle GetButtonRect()
		{
			Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, false);
			return GetButtonRectInCellBounds(cellBounds);
		}
		private Rectangle GetButtonRectInCellBounds(Rectangle cellBounds)
		{
			/* the button is part of the cell and will adjust to the cells size */
			Rectangle result = cellBounds;
			// Removes the cached border widths from the cell bounds, then takes the rightmost 16
			// pixels at full inner height. Example: bounds (0,0,100,22) with right and bottom
			// borders of 1 give a button at (83,0,16,21).
			result.X += _borderWidths.X;
			result.Y += _borderWidths.Y;
			result.Width -= (_borderWidths.X + _borderWidths.Width);
			result.Height -= (_borderWidths.Y + _borderWidths.Height);

			/* now we have the cells bounds when borders are drawn */
			return new Rectangle(result.X + result.Width - 16, result.Y, 16, result.Height);
		}

	}
}
