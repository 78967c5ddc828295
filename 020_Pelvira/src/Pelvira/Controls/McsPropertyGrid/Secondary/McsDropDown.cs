/*
 * Edits one property value in a row through a text box, a small preview area and a 16-pixel button
 * that opens the type's UI editor. Values arrive through the Value setter, from typed text, or
 * through JustSetValueWithoutEvent; each path asks the wrapped UITypeMcsPropertyEditor to accept
 * the value, keeps a non-null result in _value, repaints the preview, and turns the text red on
 * null. ShowControl hosts a given control in a FormDropDown under the button and waits in
 * ShowDialog until CloseControl hides it. Edits are reported through the ValueChanged event.
 */
namespace Pelvira.Controls.McsPropertyGrid.Secondary {
    using Pelvira.Controls.McsPropertyGrid.Base;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class McsDropDown : UserControl {
        //Fields
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox;
        private TextBox richTextBox;
        private Panel button;
        /// <summary>
        /// Last value the editor accepted; rejected input leaves it unchanged and only turns the
        /// text red.
        /// </summary>
        private object _value;
        private UITypeMcsPropertyEditor _mcsEditor;
        private McsServiceProviderClass _service;
        private bool _modal;
        private McsTypeDescriptorContext _context;
        /// <summary>
        /// Form opened by the latest ShowControl call; CloseControl hides it, so CloseControl needs
        /// a prior ShowControl.
        /// </summary>
        private FormDropDown _controlsForm;

        public McsDropDown(UITypeMcsPropertyEditor mcsEditor, bool modal, System.Drawing.Design.UITypeEditorEditStyle uiStyle, System.ComponentModel.PropertyDescriptor property, object propertyOwner, System.Windows.Forms.Form parent) {
            this.InitializeComponent();
            this._service = new McsServiceProviderClass(this, parent);
            // The same context is handed to both PaintValue and EditValue, tying them to this
            // property and owner.
            this._context = new McsTypeDescriptorContext(property, this._service, propertyOwner);
            this._modal = modal;
            this._mcsEditor = mcsEditor;
            // DropDown draws a small downward triangle outline on the button bitmap, Modal draws
            // three short dashes, and None hides the button so only typed text can change the
            // value.
            if (uiStyle == System.Drawing.Design.UITypeEditorEditStyle.DropDown) {
                this.button.BackgroundImage = new System.Drawing.Bitmap(this.button.Width, this.button.Height);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.button.BackgroundImage);
                graphics.DrawLine(System.Drawing.Pens.Black, 3, 3, 7, 7);
                graphics.DrawLine(System.Drawing.Pens.Black, 11, 3, 7, 7);
                graphics.DrawLine(System.Drawing.Pens.Black, 3, 3, 11, 3);
            }
            if (uiStyle == System.Drawing.Design.UITypeEditorEditStyle.Modal) {
                this.button.BackgroundImage = new System.Drawing.Bitmap(this.button.Width, this.button.Height);
                System.Drawing.Graphics graphics2 = System.Drawing.Graphics.FromImage(this.button.BackgroundImage);
                graphics2.DrawLine(System.Drawing.Pens.Black, 2, 7, 3, 7);
                graphics2.DrawLine(System.Drawing.Pens.Black, 6, 7, 7, 7);
                graphics2.DrawLine(System.Drawing.Pens.Black, 10, 7, 11, 7);
            }
            if (uiStyle == System.Drawing.Design.UITypeEditorEditStyle.None) {
                this.button.Visible = false;
            }
            this.button.ForeColor = System.Drawing.Color.Black;
            this.richTextBox.ForeColor = System.Drawing.Color.Black;
            this.Height = McsPropertyGrid._standartControlHeight;
        }

        private void PaintValue() {
            // Nothing is drawn unless the wrapped UI editor reports that it can paint values.
            if (this._mcsEditor._uiEditor.GetPaintValueSupported()) {
                // The new bitmap is assigned before the old one is disposed, so the picture box
                // never holds a disposed image.
                System.Drawing.Image oldImage = this.pictureBox.Image;
                this.pictureBox.Image = new System.Drawing.Bitmap(this.pictureBox.Width, this.pictureBox.Height);
                if (oldImage != null) {
                    oldImage.Dispose();
                }
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.pictureBox.Image);
                // Bounds take the text box origin, which the designer sets to (0, 0), with the
                // picture box size, giving (0, 0, 32, 17) inside the fresh bitmap at designer
                // sizes.
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(this.richTextBox.Left, this.richTextBox.Top, this.pictureBox.Width, this.pictureBox.Height);
                System.Drawing.Design.PaintValueEventArgs paintValueEventArgs = new System.Drawing.Design.PaintValueEventArgs(this._context, this.Value, graphics, bounds);
                this._mcsEditor._uiEditor.PaintValue(paintValueEventArgs);
                graphics.Dispose();
            }
        }

        //PUBLIC METHODS
        public void ShowControl(Control control) {
            if (control == null) {
                return;
            }
            // The form's right edge lines up with the button's right edge and its top with this
            // control's bottom: with the button at screen X 500, width 16, and a 200-pixel
            // control, posX is 316 and the form spans 316 to 516.
            System.Drawing.Point pt = this.PointToScreen(this.button.Location);
            int posX = (pt.X - control.Width) + this.button.Width;
            int posY = pt.Y + this.Height;
            FormDropDown dropForm = new FormDropDown(posX, posY);
            dropForm.SetDesctopLocation(posX, posY);
            this._controlsForm = dropForm;
            dropForm.Controls.Add(control);
            control.Left = 0;
            control.Top = 0;
            dropForm.Height = control.Height;
            dropForm.Width = control.Width;
            // ShowDialog blocks here until the drop-down form is no longer shown; CloseControl
            // hides it.
            dropForm.ShowDialog();
        }

        public void CloseControl() {
            this._controlsForm.Hide();
        }

        /// <summary>
        /// Validates with CheckValue instead of ValueChanged and raises no ValueChanged event.
        /// </summary>
        public void JustSetValueWithoutEvent(object val) {
            this.ForeColor = Color.Black;
            this.richTextBox.ForeColor = Color.Black;
            object accepted = this._mcsEditor.CheckValue(val);
            if (accepted != null) {
                this._value = accepted;
                this.PaintValue();
                // Detaching the handler keeps the text assignment from being parsed again through
                // richTextBox_TextChanged, which would call ValueChanged and raise the event.
                this.richTextBox.TextChanged -= this.richTextBox_TextChanged;
                this.richTextBox.Text = this._value.ToString();
                this.richTextBox.TextChanged += this.richTextBox_TextChanged;
            }
            else {
                this.ForeColor = Color.Red;
                this.richTextBox.ForeColor = Color.Red;
            }
        }

        //EVENT HANDLERS
        #region Events

        public event ValueChangedEventHandler ValueChanged;
        public virtual void OnValueChangedEvent() {
            if (this.ValueChanged != null) {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);

        #endregion

        private void button_MouseEnter(object sender, EventArgs e) {
            this.button.BorderStyle = BorderStyle.Fixed3D;
        }

        private void button_MouseLeave(object sender, EventArgs e) {
            this.button.BorderStyle = BorderStyle.FixedSingle;
        }

        private void button_Click(object sender, EventArgs e) {
            // The editor's result goes through the Value setter, so it is validated, shown and
            // announced even when it equals the old value.
            this.Value = this._mcsEditor._uiEditor.EditValue(this._context, this._service, this.Value);
        }

        public object Value {
            get {
                return this._value;
            }
            set {
                this.ForeColor = Color.Black;
                this.richTextBox.ForeColor = Color.Black;
                // The text handler stays attached here, so assigning a different Text also runs
                // richTextBox_TextChanged, which passes the new text to ValueChanged again.
                object accepted = this._mcsEditor.ValueChanged(value);
                if (accepted != null) {
                    this._value = accepted;
                    this.PaintValue();
                    this.richTextBox.Text = this._value.ToString();
                }
                else {
                    this.ForeColor = Color.Red;
                    this.richTextBox.ForeColor = Color.Red;
                }
                // The event is raised even when the value was rejected.
                this.OnValueChangedEvent();
            }
        }

        private void richTextBox_TextChanged(object sender, EventArgs e) {
            this.ForeColor = Color.Black;
            this.richTextBox.ForeColor = Color.Black;
            // Every text edit is offered to the editor as a string; rejected text stays in the box
            // in red while _value keeps the last accepted value.
            object accepted = this._mcsEditor.ValueChanged(this.richTextBox.Text);
            if (accepted != null) {
                this._value = accepted;
                this.PaintValue();
            }
            else {
                this.ForeColor = Color.Red;
                this.richTextBox.ForeColor = Color.Red;
            }
            this.OnValueChangedEvent();
        }

        // Methods
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the text box stretches from the left, while the 32-by-17 preview at X
        /// 103 and the fixed 16-by-16 button at X 138 stay anchored to the right edge of the
        /// 158-by-17 control.
        /// </summary>
        private void InitializeComponent() {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.richTextBox = new System.Windows.Forms.TextBox();
            this.button = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox.Location = new System.Drawing.Point(103, 0);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 17);
            this.pictureBox.TabIndex = 2;
            this.pictureBox.TabStop = false;
            // 
            // richTextBox
            // 
            this.richTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox.Location = new System.Drawing.Point(0, 0);
            this.richTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.Size = new System.Drawing.Size(100, 13);
            this.richTextBox.TabIndex = 3;
            this.richTextBox.TextChanged += new System.EventHandler(this.richTextBox_TextChanged);
            // 
            // button
            // 
            this.button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.button.Location = new System.Drawing.Point(138, 0);
            this.button.Margin = new System.Windows.Forms.Padding(0);
            this.button.MaximumSize = new System.Drawing.Size(16, 16);
            this.button.MinimumSize = new System.Drawing.Size(16, 16);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(16, 16);
            this.button.TabIndex = 4;
            this.button.MouseLeave += new System.EventHandler(this.button_MouseLeave);
            this.button.Click += new System.EventHandler(this.button_Click);
            this.button.MouseEnter += new System.EventHandler(this.button_MouseEnter);
            // 
            // McsDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button);
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.pictureBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "McsDropDown";
            this.Size = new System.Drawing.Size(158, 17);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
