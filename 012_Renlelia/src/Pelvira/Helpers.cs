using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvira.AplicationServices;

namespace Pelvira.WinForms
{
    /// <summary>
    /// Shows and hides the plug-ins' modeless forms over the CAD main window (moved from
    /// 012's ContainerControlHelper.cs).
    /// </summary>
    public class Helpers
    {
        [DllImport("user32.dll", EntryPoint = "SetCapture")]
        private static extern IntPtr _SetCapture(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        private static extern bool _ReleaseCapture();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetCaptureCaller(IntPtr hWnd)
        {
            _SetCapture(hWnd);
            _ReleaseCapture();
        }

        /// <summary>
        /// The window takes the mouse capture and releases it. As 012's NativeMethods: where user32
        /// is missing (a host without Windows), its control does so through WinForms.
        /// </summary>
        private static void SetAndReleaseCapture(IntPtr hWnd)
        {
            try
            {
                SetCaptureCaller(hWnd);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Control control = Control.FromHandle(hWnd);
                if (control != null)
                {
                    control.Capture = true;
                    control.Capture = false;
                }
            }
        }

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        /// <summary>
        /// Unlocks the CAD main window for this form. The SetCapture/ReleaseCapture pair on the
        /// main window clears any mouse capture.
        /// </summary>
        public static void HideForm(ContainerControl ctl)
        {
            // Embedded controls are resolved to their parent form, whose handle is the one
            // registered with the lock.
            if (!(ctl is Form))
            {
                if (ctl.ParentForm != null)
                    ctl = ctl.ParentForm;
            }

            // Делаем окно модальным
            McNativeGate.LockMainWindow(ctl.Handle, false);
            IWin32Window mainWindow = McContext.MainWindow();
            if (mainWindow != null && mainWindow.Handle != IntPtr.Zero)
            {
                SetAndReleaseCapture(mainWindow.Handle);
            }
        }

        public static void ShowForm(ContainerControl ctl)
        {
            ShowForm(ctl, false);
        }

        /// <summary>
        /// Locks the main window while this form is shown. Pass true when the main window must stay
        /// enabled anyway.
        /// </summary>
        public static void ShowForm(ContainerControl ctl, bool keepMainWindowEnabled)
        {
            if (!(ctl is Form))
            {
                if (ctl.ParentForm != null)
                    ctl = ctl.ParentForm;
            }

            // Делаем окно модальным
            McNativeGate.LockMainWindow(ctl.Handle, true);

            // Корректировка для событий объектов с более чем одним контейнером
            if (keepMainWindowEnabled)
            {
                IWin32Window mainWindow = McContext.MainWindow();
                if (mainWindow != null && mainWindow.Handle != IntPtr.Zero)
                    EnableWindow(mainWindow.Handle, true);
            }
        }
    }
}
