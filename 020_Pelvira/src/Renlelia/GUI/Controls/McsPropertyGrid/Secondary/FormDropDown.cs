/*
 * A borderless, topmost pop-up form with no taskbar entry, shown at desktop coordinates given at
 * construction. It hides itself when the left mouse button is pressed anywhere outside its bounds.
 * A timer polls the global mouse button state and cursor position to detect that press.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class FormDropDown : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        int x;
        int y;
        private System.Windows.Forms.Timer timer1;
        private CheckBox checkBox1;

        public FormDropDown(int x1, int y1)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The timer exists only after InitializeComponent has run. No interval is set, so it
            // ticks at the Windows Forms default of 100 ms.
            timer1.Enabled = true;
            x = x1;
            y = y1;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Control.MouseButtons == MouseButtons.Left)
            {
                // The bounds test is inclusive: a cursor exactly on the right or bottom edge still
                // counts as inside. The form is hidden, not closed, so it can be shown again.
                if (
                    Cursor.Position.X > (this.Left + this.Width)
                    || Cursor.Position.X < this.Left
                    || Cursor.Position.Y > (this.Top + this.Height)
                    || Cursor.Position.Y < this.Top)
                {
                    this.Hide();
                }
            }
        }

        private void FormDropDown_Shown(object sender, EventArgs e)
        {
            // The stored position is applied once the form is shown; SetDesctopLocation moves it
            // at any later time.
            DesktopLocation = new Point(x, y);
        }

        public void SetDesctopLocation(int x1, int y1)
        {
            DesktopLocation = new Point(x1, y1);
        }
  
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(89, 72);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(122, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "checkBox1 yj tyj ty j ";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // FormDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(238, 189);
            this.ControlBox = false;
            this.Controls.Add(this.checkBox1);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDropDown";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.FormDropDown_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
