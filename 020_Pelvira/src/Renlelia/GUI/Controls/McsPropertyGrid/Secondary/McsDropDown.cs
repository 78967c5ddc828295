/*
 * Shows a property value as read-only text with an optional painted preview, next to a 16-pixel
 * button whose look follows the editor style. Clicking the button passes the current value to the
 * wrapped UI type editor, and an accepted result is shown again and written back through
 * SetTargetProperty. ShowControl hosts an editor-supplied control below the button and
 * CloseControl hides it. The public SetValue must run first to set the target type.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
	internal class McsDropDown : UserControl
	{
		#region Fields

		private UITypeMcsPropertyEditor _mcsEditor;

		private IServiceProvider _service;

		private bool _modal;

		private ITypeDescriptorContext _context;

		private FormDropDown _controlsForm;

		private PropertyDescriptor _property;

		private object _value;

		private Type _targetPropertyType;

		#region Gui

		System.ComponentModel.IContainer components = null;

		private PictureBox pictureBox;

		private TextBoxBase richTextBox;

		private Panel button;

		#endregion

		#endregion

		#region Constructors

		public McsDropDown(
			UITypeMcsPropertyEditor mcsEditor,
			bool modal,
			UITypeEditorEditStyle uiStyle,
			PropertyDescriptor property,
			object propertyOwner,
            Form parent)
		{
			// This is set before InitializeComponent because InitializeComponent passes _property
			// to TextBoxFactory to choose the text box.
			_property = property;

			InitializeComponent();
			
			_service = new McsServiceProviderClass(this, parent);
			_context = new McsTypeDescriptorContext(_property, _service, propertyOwner);
			_modal = modal;
			_mcsEditor = mcsEditor;
			
			if (uiStyle == UITypeEditorEditStyle.DropDown)
			{
				// Draws a downward triangle: two lines from (3,3) and (11,3) meet at (7,7), and a
				// top edge closes it.
				button.BackgroundImage = new Bitmap(button.Width, button.Height);
				var graph = Graphics.FromImage(button.BackgroundImage);

				// Рисуем стрелке вниз.
				graph.DrawLine(Pens.Black, 3, 3, 6 + 1, 6 + 1);
				graph.DrawLine(Pens.Black, 12 - 1, 3, 6 + 1, 6 + 1);
				graph.DrawLine(Pens.Black, 3, 3, 12 - 1, 3);
			}

			if (uiStyle == UITypeEditorEditStyle.Modal)
			{
				button.BackgroundImage = new Bitmap(button.Width, button.Height);
				var graph = Graphics.FromImage(button.BackgroundImage);
	
				// Рисуем три точки.
				graph.DrawLine(Pens.Black, 2, 6 + 1, 3, 6 + 1);
				graph.DrawLine(Pens.Black, 6, 6 + 1, 7, 6 + 1);
				graph.DrawLine(Pens.Black, 10, 6 + 1, 11, 6 + 1);

			}

			if (uiStyle == UITypeEditorEditStyle.None)
			{
				button.Visible = false;
			}

			button.ForeColor = Color.Black;
			richTextBox.ForeColor = Color.Black;
		}

        private void PaintValue()
        {
            if (_mcsEditor._uiEditor.GetPaintValueSupported())
            {
                pictureBox.Visible = true;
                
                pictureBox.Image = new Bitmap(pictureBox.Width, pictureBox.Height);
                Graphics graph = Graphics.FromImage(pictureBox.Image);
                // The rectangle takes the text box's origin, which is (0,0) in the layout, and the
                // picture box's 32x16 size, and it is drawn into the new bitmap.
                Rectangle rect = new Rectangle(
                    richTextBox.Left,
                    richTextBox.Top,
                    pictureBox.Width,
                    pictureBox.Height);

                var e = new PaintValueEventArgs(_context, _value, graph, rect);
                _mcsEditor._uiEditor.PaintValue(e);
            }
            else
            {
                pictureBox.Visible = false;
            }
        }

		#endregion

		#region Working With Secondary Dialog.

		public void ShowControl(Control control)
		{
			if (control == null)
			{
				return;
			}

			// Lines up the hosted control's right edge with the button's right edge and its top
			// with this control's bottom. For example, a button at screen X 500 that is 16 wide,
			// with a 200-wide control, gives deskX = 316.
			var drawPoint = this.PointToScreen(button.Location);
			int deskX = drawPoint.X - control.Width + button.Width;
			int deskY = drawPoint.Y + this.Height;

			var ctrls = new FormDropDown(deskX, deskY);
            ctrls.SetDesctopLocation(deskX, deskY);
			_controlsForm = ctrls;

			ctrls.Controls.Add(control);
			control.Left = 0;
			control.Top = 0;

			ctrls.Height = control.Height;
			ctrls.Width = control.Width;

			ctrls.ShowDialog();
		}

		public void CloseControl()
		{
			// This needs an earlier ShowControl call, which sets _controlsForm.
			_controlsForm.Hide();
		}

		#endregion

		#region Actions

		private void button_Click(object sender, System.EventArgs e)
		{
            // The result goes through SetValue with init set to false, so an accepted result is
            // also written to the target property.
            var resValue = _mcsEditor._uiEditor.EditValue(_context, _service, _value);
            SetValue(resValue, false);
		}

		private void SetValue(object value, bool init)
		{
            if (value == null) return;
			// Values of the target type or a derived type are accepted; other types are ignored silently.
			if (_targetPropertyType != null && _targetPropertyType.IsInstanceOfType(value))
			{
                _value = value;
                PaintValue();

				this.ForeColor = Color.Black;
				richTextBox.ForeColor = Color.Black;

                string strValue = Pelvira.Util.ObjectToString(
                    McsTypeConverterManager.ConvertToInUIEditor(
                    _property, value));

                // If the string parses as RTF and the box is a RichTextBox, it is loaded as RTF;
                // otherwise it is shown as plain text.
                var strValueRTF = Pelvira.Text.RTF.Node.Parse(strValue, true);
                RichTextBox rtb = strValueRTF != null ? richTextBox as RichTextBox : null;
                if (rtb != null)
                {
                    rtb.Rtf = strValue;
                }
                else
                {
                    richTextBox.Text = strValue;
                }
				// An initial load only shows the value; later changes are pushed to the target
				// property.
				if (!init)
				{
					_mcsEditor.SetTargetProperty(_value);
				}
			}
		}

		public void SetValue(object newValue, Type targetPropertyType, bool init)
		{
			// This is stored first because the private overload's type check reads it; with a null
			// type, every value is ignored.
			_targetPropertyType = targetPropertyType;
			SetValue(newValue, init);
		}

		public object GetValue()
		{
            return _value;
		}
		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The picture box at x 88 overlaps the right end of the text box, and the button sits at x
		/// 123; both are anchored right, so they stay at the right edge when the control is
		/// resized.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox = new PictureBox();
			this.richTextBox = TextBoxFactory.GetTextBox(_property);
			this.button = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right));
			this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
			this.pictureBox.Location = new System.Drawing.Point(88, 0);
			this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(32, 16);
			this.pictureBox.TabIndex = 2;
			this.pictureBox.TabStop = false;
			// 
			// richTextBox
			// 
			this.richTextBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			this.richTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.richTextBox.BorderStyle = BorderStyle.None;
			this.richTextBox.Location = new System.Drawing.Point(0, 0);
			this.richTextBox.Margin = new System.Windows.Forms.Padding(0);
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			this.richTextBox.Size = new System.Drawing.Size(120, 13);
			this.richTextBox.TabIndex = 3;
			// 
			// button
			// 
			this.button.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.button.BorderStyle = BorderStyle.FixedSingle;
			this.button.Cursor = Cursors.Hand;
			this.button.Location = new System.Drawing.Point(123, 0);
			this.button.Margin = new System.Windows.Forms.Padding(0);
			this.button.MaximumSize = new System.Drawing.Size(16, 16);
			this.button.MinimumSize = new System.Drawing.Size(16, 16);
			this.button.Name = "button";
			this.button.Size = new System.Drawing.Size(16, 16);
			this.button.TabIndex = 4;
			this.button.Click += new System.EventHandler(this.button_Click);
			// 
			// McsDropDown
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.button);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.richTextBox);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "McsDropDown";
			this.Size = new System.Drawing.Size(143, 16);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
