// Stand-in for the host's hatch properties dialog behind Pelvira.Geometry.UI.HatchPropertiesEditor
// (the hatch's pattern, scale, angle, colours, line type and weight, each field shown or locked by
// the field masks). The console host has no dialogs: the dialog is never confirmed and the hatch is
// left as it was. Compiled into the core.
using System.Runtime.InteropServices;

namespace Pelvira.Geometry.UI
{
    public partial class HatchPropertiesEditor
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ShowDialog(EntityGeometry inEntHatch, System.Windows.Forms.IWin32Window sender, Fields shownFields, Fields lockedFields)
        {
            return false;
        }
    }
}
