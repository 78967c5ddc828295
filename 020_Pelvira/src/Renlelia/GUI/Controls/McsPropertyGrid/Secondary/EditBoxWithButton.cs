/*
 * A small user control that places a caller-supplied text box beside a button. Clicking the button
 * reads the box's text as a double and passes it, together with the extra object kept from
 * construction, to a callback. Each resize centres the text box vertically again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
	public class EditBoxWithButton : System.Windows.Forms.UserControl
	{
        TextBoxBase _tb;

        GetNewDoubleValue _getValueMethod;
        McPropertyEditor _editor;
        object _additionalParametr;

        public System.Windows.Forms.Button btn;

        public EditBoxWithButton(TextBoxBase tb, GetNewDoubleValue getValueMethod, McPropertyEditor editor, object additionalParametr)
        {
            // The text box must be stored before InitializeComponent runs, because that method
            // sets its anchor, location and size and adds it to the control.
            _tb = tb;
            _getValueMethod = getValueMethod;
            _editor = editor;
            _additionalParametr = additionalParametr;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void GetDoubleControl_SizeChanged(object sender, EventArgs e)
        {
            // A text box taller than the control is pinned to the top; otherwise it is centred.
            // For example, a height of 19 with a 13-pixel box gives Top = (19 - 13) / 2 = 3.
            if (_tb.Height >= Height)
            {
                _tb.Top = 0;
            }
            else
            {
                _tb.Top = (Height - _tb.Height) / 2;
            }
        }

        private void btn_Click(object sender, EventArgs e)
        {
            if (_getValueMethod == null)
            {
                // Without a callback the click only turns the text red.
                _tb.ForeColor = System.Drawing.Color.Red;
                return;
            }

            double val = 0;
            try
            {
                val = Convert.ToDouble(_tb.Text);
            }
            catch (Exception)
            { }
            _getValueMethod(val, _additionalParametr);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);      
        }

        #region Component Designer generated code
        /// <summary>
        /// This method is required for Windows.Forms Designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn
            // 
            this.btn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btn.Location = new System.Drawing.Point(114, -1);
            this.btn.Margin = new System.Windows.Forms.Padding(0);
            this.btn.Name = "btn";
            this.btn.Size = new System.Drawing.Size(22, 20);
            this.btn.TabIndex = 1;
            this.btn.UseVisualStyleBackColor = true;
            this.btn.Image = Renlelia.Gate.IMGate.Gate.GetCommonImage(Renlelia.Gate.Icons.IconsAlgorithm.icons.DotMenu);
            this.btn.Click += new System.EventHandler(btn_Click);
            // 
            // _tb
            // 
            this._tb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))); 
            this._tb.BorderStyle = BorderStyle.None;
            this._tb.Location = new System.Drawing.Point(0, 2);
            this._tb.Margin = new System.Windows.Forms.Padding(0);
            this._tb.Name = "tb";
            this._tb.Size = new System.Drawing.Size(111, 13);
            this._tb.TabIndex = 2;
            _tb.BorderStyle = BorderStyle.None;
            // 
            // GetDoubleControl
            // 
            this.BorderStyle = BorderStyle.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tb);
            this.Controls.Add(this.btn);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "GetDoubleControl";
            this.Size = new System.Drawing.Size(138, 19);
            this.SizeChanged += new System.EventHandler(this.GetDoubleControl_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

}
        #endregion
	}
}
