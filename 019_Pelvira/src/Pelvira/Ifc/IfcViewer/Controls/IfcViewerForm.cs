/*
 * A WinForms control that hosts a WPF SolutionControl filling its whole area, exposes that element
 * as IfcViewerPanel, and answers the dialog interface with its window handle.
 */
using System;
using System.Windows.Forms;
using Pelvira.Architecture.Controls;
using Pelvira.DataServices;

namespace Pelvira.Ifc.IfcViewer.Controls
{
    public partial class IfcViewerForm : Control, IMgdBaseDialog
    {
        public IfcViewerForm()
        {
            // Runs first so the designer size and name are set before the host is added.
            InitializeComponent();
            var host = new WpfHostControl<SolutionControl>();
            host.Dock = DockStyle.Fill;
            Controls.Add(host);
            IfcViewerPanel = host.GetWpfElement();
        }

        public SolutionControl IfcViewerPanel { get; private set; }

        public IntPtr GetHandle()
        {
            return Handle;
        }

        /// <summary>
        /// Accepts every event without acting on it.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            return true;
        }
    }
}
