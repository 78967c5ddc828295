using System;
using System.Windows;
using System.Windows.Interop;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>Windows of the chart over the host's windows.</summary>
    public static class GanttWpfHelper
    {
        /// <summary>The window is owned by the host window and opens in its centre.</summary>
        public static void SetWindowToCenterParent(IntPtr parentWindowHandle, Window window)
        {
            new WindowInteropHelper(window).Owner = parentWindowHandle;
            window.WindowStartupLocation = parentWindowHandle != IntPtr.Zero
                ? WindowStartupLocation.CenterOwner
                : WindowStartupLocation.CenterScreen;
        }
    }
}
