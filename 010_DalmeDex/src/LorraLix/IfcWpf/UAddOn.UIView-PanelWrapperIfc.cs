/*
 * Hosts a WPF IfcWpfWindow inside a WinForms UserControl so it can act as an IMgdBaseDialog panel;
 * the window is created in the constructor, placed in a docked ElementHost and handed back through
 * an out parameter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.DataServices;
using System.Windows.Forms.Integration;

using DalmeDex.IfcWpf;

namespace LorraLix.IfcWpf
{
    public class PanelWrapperIfc : UserControl, IMgdBaseDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost;

        public PanelWrapperIfc(out IfcWpfWindow ifcWindow)
        {
            // Must run first: it creates elementHost, which the next lines fill.
            InitializeComponent();
            var wpfWindow = new IfcWpfWindow(this);
            elementHost.Child = wpfWindow;

            // The caller receives the same window instance that is hosted, built with this panel
            // passed in.
            ifcWindow = wpfWindow;
        }

        #region IMgdBaseDialog

        public nint GetHandle()
        {
            return Handle;
        }

        public bool OnEvent(int Event, object param1, object param2)
        {
            // Returns false for every event, whatever the arguments.
            return false;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The null check lets a resize arrive before elementHost is assigned; Invalidate(true)
            // also repaints its child controls.
            if (elementHost != null)
            {
                elementHost.Invalidate(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(150, 150);
            this.elementHost.TabIndex = 0;
            this.elementHost.Text = "elementHost";
            this.elementHost.Child = null;
            // 
            // PanelWrapperIfc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost);
            this.Name = "PanelWrapperIfc";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
