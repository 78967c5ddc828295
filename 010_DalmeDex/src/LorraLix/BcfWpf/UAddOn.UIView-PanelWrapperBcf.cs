using System.Windows.Forms;
using System.Windows.Forms.Integration;
using LorraLix.BcfWpf;
using Pelvira.DataServices;

namespace BcfWpf
{
    /// <summary>
    /// Hosts 017's BCF panel in a WinForms control for the host's tab manager, as PanelWrapperIfc
    /// hosts the IFC panel; the panel gets the units and camera settings of the platform.
    /// </summary>
    public class PanelWrapperBcf : UserControl, IMgdBaseDialog
    {
        private readonly ElementHost elementHost = new ElementHost { Dock = DockStyle.Fill };

        public PanelWrapperBcf(out BcfWpfWindow bcfWindow)
        {
            Controls.Add(elementHost);
            bcfWindow = new BcfWpfWindow(this, DalmeDex.Globals.BCF_COEF_UNITS, DalmeDex.Globals.BCF_ORT_CAM_SCALE_COEF, DalmeDex.Globals.BCF_PERSP_CAM_OPTIMAL_ANGLE);
            elementHost.Child = bcfWindow;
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
