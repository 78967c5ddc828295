using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Pelvira.DataServices;

namespace DalmeDex.CheckIM
{
    /// <summary>
    /// Hosts the check panel in a WinForms control for the host's tab manager, as PanelWrapperIfc
    /// hosts the IFC panel.
    /// </summary>
    public class PanelWrapperCheckIM : UserControl, IMgdBaseDialog
    {
        private readonly ElementHost elementHost = new ElementHost { Dock = DockStyle.Fill };

        public PanelWrapperCheckIM(out CheckIMWindow checkIMWindow)
        {
            Controls.Add(elementHost);
            checkIMWindow = new CheckIMWindow(this);
            elementHost.Child = checkIMWindow;
        }

        public nint GetHandle()
        {
            return Handle;
        }

        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }
    }
}
