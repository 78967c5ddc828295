/*
 * Hosts the architecture WPF panel inside a WinForms control so it can serve as a dialog through
 * IMgdBaseDialog. The constructor gets the host from ArchitecturePanelProvider, fills the control
 * with it and exposes the panel. When no host is returned, the control stays empty and
 * IfcViewerPanel stays null.
 */
namespace Pelvira.Architecture.Ifc.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Pelvira.Architecture.Controls;
    using Pelvira.DataServices;

    public class IfcViewerForm : Control, IMgdBaseDialog
    {
        private IContainer components;

        public IfcViewerForm()
        {
            InitializeComponent();

            var host = new ArchitecturePanelProvider().GetArchWpfControlHost();
            if (host != null)
            {
                host.Dock = DockStyle.Fill;
                Controls.Add(host);
                IfcViewerPanel = host.GetArchAppPanel();
            }
        }

        public ArchWPFControl IfcViewerPanel { get; private set; }

        /// <summary>
        /// Reading Handle creates the window handle if it doesn't exist yet.
        /// </summary>
        public IntPtr GetHandle()
        {
            return this.Handle;
        }

        /// <summary>
        /// Every event is reported as handled. The event code and both parameters are ignored.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IfcViewerForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "IfcViewerForm";
            this.Text = "IfcViewerForm";
            this.ResumeLayout(false);
        }

    }
}
