/*
 * Owner-drawn ComboBox that lists entity property choices by mode: layer names and line types from
 * IMGate.Gate, a fixed color palette, or line weights. Setting Mode refills Items.
 * GetValueAsString turns an item into display text, which OnDrawItem paints beside a color swatch
 * or a line sample. Special colors with reduced alpha, and the weights -1, -2 and -4, stand for
 * by-layer, by-block and by-object. Picking the Other color opens the native color dialog and
 * inserts the result. OnDropDownStyleChanged pins the style to DropDown in Layer mode and to
 * DropDownList otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Pelvira.DatabaseServices;
using Renlelia.Gate;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Brilelio.Properties;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
	public class McEntityComboBox : System.Windows.Forms.ComboBox
	{
		public enum ComboBoxMode
		{
			Undefined = 0,
			Layer = 1,
			Color = 2,
			LineWeight = 3,
			LineType = 4
		}
		/// <summary>
		/// Keyed by ToArgb, so any Color with the same components gets the palette name.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<int, string> _ColorNames;
		public static readonly System.Drawing.Color ColorByLayer;
		public static readonly System.Drawing.Color ColorByBlock;
		public static readonly System.Drawing.Color ColorByObject;
		public static readonly System.Drawing.Color ColorOther;
		public static readonly System.Drawing.Color ColorGreen;
		private const int LnWtByLayer = -1;
		private const int LnWtByBlock = -2;
		private const int LnWtByObject = -4;
		private static readonly object[] _defaultLineWeights;
		/// <summary>
		/// The last selection, used to seed the color dialog when Other is picked.
		/// </summary>
		private object oldValue;
		private McEntityComboBox.ComboBoxMode _mode;
		static McEntityComboBox()
		{
			McEntityComboBox._ColorNames = new System.Collections.Generic.Dictionary<int, string>();
			// The special entries are black with alpha 254, 253, 252 and 240, so their ARGB keys
			// differ from each other and from opaque Black in the name table.
			McEntityComboBox.ColorByLayer = System.Drawing.Color.FromArgb(254, 0, 0, 0);
			McEntityComboBox.ColorByBlock = System.Drawing.Color.FromArgb(253, 0, 0, 0);
			McEntityComboBox.ColorByObject = System.Drawing.Color.FromArgb(252, 0, 0, 0);
			McEntityComboBox.ColorOther = System.Drawing.Color.FromArgb(240, 0, 0, 0);
			// Full-intensity green is defined here because Color.Green is (0, 128, 0).
			McEntityComboBox.ColorGreen = System.Drawing.Color.FromArgb(255, 0, 255, 0);
			// Standard weights in hundredths, listed after the three negative codes; 25 is shown
			// as 0.25.
			McEntityComboBox._defaultLineWeights = new object[] { 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };
			McEntityComboBox._ColorNames.Add(McEntityComboBox.ColorByLayer.ToArgb(), Resources.IDS_ByLayer);
			McEntityComboBox._ColorNames.Add(McEntityComboBox.ColorByBlock.ToArgb(), Resources.IDS_ByBlock);
			McEntityComboBox._ColorNames.Add(McEntityComboBox.ColorByObject.ToArgb(), Resources.IDS_ByObject);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Red.ToArgb(), Resources.IDS_Red);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Yellow.ToArgb(), Resources.IDS_Yellow);
			McEntityComboBox._ColorNames.Add(McEntityComboBox.ColorGreen.ToArgb(), Resources.IDS_Green);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Cyan.ToArgb(), Resources.IDS_Cyan);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Blue.ToArgb(), Resources.IDS_Blue);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Magenta.ToArgb(), Resources.IDS_Magenta);
			McEntityComboBox._ColorNames.Add(System.Drawing.Color.Black.ToArgb(), Resources.IDS_Black);
			McEntityComboBox._ColorNames.Add(McEntityComboBox.ColorOther.ToArgb(), Resources.IDS_Other);
		}
		[DefaultValue(McEntityComboBox.ComboBoxMode.Undefined)]
		public McEntityComboBox.ComboBoxMode Mode
		{
			get
			{
				return this._mode;
			}
			set
			{
				// Items are rebuilt only when the mode actually changes, so assigning the same
				// mode again keeps any items added since.
				if (value != this._mode)
				{
					base.Items.Clear();
					switch (value)
					{
					case McEntityComboBox.ComboBoxMode.Layer:
					{
						ICollection<string> layers = IMGate.Gate.GetLayers();
						// The current-layer entry is index 0 in Layer mode, and
						// ComboBoxMcsPropertyEditor relies on that position.
						base.Items.Add(Resources.IDS_Current);
						foreach (string current in layers)
						{
							base.Items.Add(current);
						}
						break;
					}
					case McEntityComboBox.ComboBoxMode.Color:
						base.Items.Add(McEntityComboBox.ColorByLayer);
						base.Items.Add(McEntityComboBox.ColorByBlock);
						base.Items.Add(McEntityComboBox.ColorByObject);
						base.Items.Add(System.Drawing.Color.Red);
						base.Items.Add(System.Drawing.Color.Yellow);
						base.Items.Add(McEntityComboBox.ColorGreen);
						base.Items.Add(System.Drawing.Color.Cyan);
						base.Items.Add(System.Drawing.Color.Blue);
						base.Items.Add(System.Drawing.Color.Magenta);
						base.Items.Add(System.Drawing.Color.Black);
						base.Items.Add(McEntityComboBox.ColorOther);
						break;
					case McEntityComboBox.ComboBoxMode.LineWeight:
						// The three codes GetValueAsString names as by-layer, by-block and
						// by-object come before the standard weights.
						base.Items.Add(-1);
						base.Items.Add(-2);
						base.Items.Add(-4);
						for (int i = 0; i < McEntityComboBox._defaultLineWeights.Length; i++)
						{
							base.Items.Add(McEntityComboBox._defaultLineWeights[i]);
						}
						break;
					case McEntityComboBox.ComboBoxMode.LineType:
					{
						ICollection<string> linetypes = IMGate.Gate.GetLinetypes();
				foreach (string current in linetypes)
				{
					base.Items.Add(current);
				}
                break;
            }
        }
        this._mode = value;
    }
}
}
/// <summary>
/// The selected weight converted from hundredths, so item 50 gives 0.5; outside LineWeight mode the
/// result is NaN.
/// </summary>
public double LineWeightValue
{
	get
	{
		if (this.Mode != McEntityComboBox.ComboBoxMode.LineWeight)
		{
			return double.NaN;
		}
		return (int)base.Items[this.SelectedIndex] * 0.01;
	}
}
public McEntityComboBox()
{
	// Owner drawing sends all item painting through OnDrawItem.
	this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
	this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
}
/// <summary>
/// Lets other code paint an item with this control's drawing logic.
/// </summary>
public void DrawItem(System.Windows.Forms.DrawItemEventArgs e)
{
	this.OnDrawItem(e);
}
/// <summary>
/// Returns "" in Color or LineWeight mode when the value has the wrong type; colors not in the
/// table are formatted by the gate. The format keeps at least one integer digit and two decimals,
/// so 211 gives "2.11" plus the unit text.
/// </summary>
public string GetValueAsString(object value)
{
	string text = "";
	switch (this._mode)
	{
	case McEntityComboBox.ComboBoxMode.Color:
		if (value is System.Drawing.Color)
		{
			if (!McEntityComboBox._ColorNames.TryGetValue(((System.Drawing.Color)value).ToArgb(), out text))
			{
				text = IMGate.Gate.FormatColorValue((System.Drawing.Color)value);
			}
		}
		break;
	case McEntityComboBox.ComboBoxMode.LineWeight:
		if (value is int)
		{
			switch ((int)value)
			{
			case -1:
				text = Resources.IDS_ByLayer;
				break;
			case -2:
				text = Resources.IDS_ByBlock;
				break;
			case -4:
				text = Resources.IDS_ByObject;
				break;
			default:
				text = (0.01 * (int)value).ToString("#####################0.00") + " " + Resources.IDS_mm;
				break;
			}
		}
		break;
	default:
		text = Pelvira.Util.ObjectToString(value);
		break;
	}
	return text;
}
/// <summary>
/// Reapplies the mode's style on every change. The nested assignment raises this method again, but
/// the style then already matches, so it stops.
/// </summary>
protected override void OnDropDownStyleChanged(System.EventArgs e)
{
	if (this._mode == McEntityComboBox.ComboBoxMode.Layer)
	{
		if (base.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDown)
		{
			base.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
		}
	}
	else if (base.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList)
	{
		base.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	}
}
protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
{
	base.OnDrawItem(e);
	using (System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(e.BackColor))
	{
		e.Graphics.FillRectangle(backBrush, e.Bounds);
	}
	object item;
	// Index -1 paints the edit area with no selection as the asterisk-wrapped Different text.
	if (e.Index == -1)
	{
		item = null;
	}
	else
	{
		item = base.Items[e.Index];
	}
	// Text in a focused control is drawn one pixel lower.
	int textOffsetY = this.ContainsFocus ? 1 : 0;
	string text;
	if (item == null)
	{
		text = "*" + Resources.Different + "*";
	}
	else
	{
		text = this.GetValueAsString(item);
	}
	bool drawn = false;
	switch (this._mode)
	{
	case McEntityComboBox.ComboBoxMode.Color:
		if (e.Index >= 0 && e.Index < base.Items.Count && item is System.Drawing.Color)
		{
			// A swatch is drawn for list rows, and for the edit portion only when the item's
			// ToString equals Text; otherwise the text-only path at the end paints the item.
			if ((e.State & System.Windows.Forms.DrawItemState.ComboBoxEdit) == System.Windows.Forms.DrawItemState.None || !(item.ToString() != this.Text))
			{
				using (System.Drawing.SolidBrush swatchBrush = new System.Drawing.SolidBrush((System.Drawing.Color)item))
				{
					// The square swatch is ItemHeight - 3 pixels wide and 5 pixels from the left
					// edge; the text starts after it at X + 6 + ItemHeight.
					e.Graphics.FillRectangle(swatchBrush, e.Bounds.X + 5, e.Bounds.Y + 1, base.ItemHeight - 3, base.ItemHeight - 3);
				}
				e.Graphics.DrawRectangle(System.Drawing.Pens.Black, e.Bounds.X + 5, e.Bounds.Y + 1, base.ItemHeight - 3, base.ItemHeight - 3);
				using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(text ?? ((System.Drawing.Color)item).ToKnownColor().ToString(), this.Font, textBrush, e.Bounds.X + 6 + base.ItemHeight, e.Bounds.Y + textOffsetY);
				}
				drawn = true;
			}
		}
		break;
	case McEntityComboBox.ComboBoxMode.LineWeight:
		if (e.Index >= 0 && e.Index < base.Items.Count && item is int)
		{
			if ((e.State & System.Windows.Forms.DrawItemState.ComboBoxEdit) == System.Windows.Forms.DrawItemState.None || !(item.ToString() != this.Text))
			{
				using (System.Drawing.Pen pen = new System.Drawing.Pen(e.ForeColor))
				{
					// The pen is 0.05 pixels wide per hundredth, so weight 100 draws a 5-pixel
					// line from X + 5 to X + 55.
					pen.Width = (float)(0.05 * (int)item);
					e.Graphics.DrawLine(pen, e.Bounds.X + 5f, e.Bounds.Y + e.Bounds.Height * 0.5f, e.Bounds.X + 55f, e.Bounds.Y + e.Bounds.Height * 0.5f);
				}
				using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(text, this.Font, textBrush, e.Bounds.X + 60, e.Bounds.Y + textOffsetY);
				}
				drawn = true;
			}
		}
		break;
	}
	// Rows the cases above did not draw get text only, at X + 3.
	if (!drawn)
	{
		using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(e.ForeColor))
		{
			e.Graphics.DrawString(text, this.Font, textBrush, e.Bounds.X + 3, e.Bounds.Y + textOffsetY);
		}
	}
}
protected override void OnSelectedValueChanged(System.EventArgs e)
{
	base.OnSelectedValueChanged(e);
	// Choosing Other opens the native color dialog, seeded with the previous selection or with
	// black if that is not a Color. The result is inserted and selected, which re-enters this
	// method with the new color.
	if (McEntityComboBox.ComboBoxMode.Color == this._mode && base.SelectedItem as System.Drawing.Color? == McEntityComboBox.ColorOther)
	{
		System.Drawing.Color? previous = (this.oldValue ?? base.SelectedItem) as System.Drawing.Color?;
		System.Drawing.Color value = previous.HasValue ? previous.Value : System.Drawing.Color.Black;
		System.Drawing.Color color = IMGate.Gate.ShowNativeColorDialog(value, base.Parent);
		// After the insert, Other is still last, so Items.Count - 2 is the new color.
		base.Items.Insert(base.Items.Count - 1, color);
		base.SelectedItem = base.Items[base.Items.Count - 2];
	}
	// Recorded after any dialog handling, so the next pick of Other starts from the color chosen
	// here.
	this.oldValue = base.SelectedItem;
}
}
}
