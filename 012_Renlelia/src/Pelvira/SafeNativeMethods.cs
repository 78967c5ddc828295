/*
 * P/Invoke declarations for user32 SetWindowPos and shlwapi SHAutoComplete, plus a
 * window-procedure delegate; the grid cell calls SetWindowPos to resize its editing control's
 * native window.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Pelvira
{
    [SuppressUnmanagedCodeSecurity]
    static internal class SafeNativeMethods
    {
        [DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);
        public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("shlwapi.dll")]
        public static extern int SHAutoComplete(System.Runtime.InteropServices.HandleRef hwndEdit, int flags);

    }
}
