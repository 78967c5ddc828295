/*
 * Win32 GetWindowLong and SetWindowLong indexes for reading or writing window data.
 */
namespace Renlelia.Native.Windows
{
    public enum W32_GWL : int
    {
        GWL_WNDPROC = (-4),
        GWL_HINSTANCE = (-6),
        GWL_HWNDPARENT = (-8),
        GWL_STYLE = (-16),
        GWL_EXSTYLE = (-20),
        GWL_USERDATA = (-21),
        GWL_ID = (-12)
    }
}
