/*
 * Borderless, topmost window with no taskbar button that opens at a given screen point and hides
 * itself once the left mouse button is pressed outside it. The constructor stores the point and
 * starts the polling timer. The point is applied when the form is first shown, and
 * SetDesctopLocation moves the form later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class FormDropDown : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // FormDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(238, 189);
            this.ControlBox = false;
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDropDown";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.FormDropDown_Shown);
            this.ResumeLayout(false);

        }

        #endregion


        #region Functions
        public FormDropDown(int x1, int y1)
        {
            this.InitializeComponent();
            timer1.Enabled = true;
            x = x1;
            y = y1;
        }
        int x;
        int y;
        private void timer1_Tick(object sender, EventArgs e)
        {
           
            // Edges count as inside: with Left 100 and Width 238, a press at X 338 keeps the form
            // open and X 339 hides it.
            if (Control.MouseButtons == MouseButtons.Left && (Cursor.Position.X > (Left + Width) ||
              
                Cursor.Position.X < Left ||

                Cursor.Position.Y > (Top + Height) || Cursor.Position.Y < Top))
            {
                Hide();
            }
        }
        private void FormDropDown_Shown(object sender, EventArgs e)
        {
            this.DesktopLocation = new Point(x,y);
        }
        public void SetDesctopLocation(int x1, int y1)
        {
            DesktopLocation = new Point(x1, y1);
        }
        #endregion
    }
}
