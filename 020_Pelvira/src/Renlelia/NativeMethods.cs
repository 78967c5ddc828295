/*
 * Static P/Invoke signatures for the Desktop Window Manager, user32 and gdi32 calls used elsewhere
 * in the library.
 */
namespace Renlelia
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        #region Native Interop

        /// <summary>
        /// Public wrapper that hands the margin array on to the private native entry point and
        /// returns its HRESULT unchanged.
        /// </summary>
        public static int DwmExtendFrameIntoClientArea(
           IntPtr hWnd,
           ref int[] pMarInset)
        {
            return DwmExtendFrameIntoClientAreaNative(hWnd, pMarInset);
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        private static extern int DwmExtendFrameIntoClientAreaNative(
           IntPtr hWnd,
           int[] pMarInset);

        /// <summary>
        /// With PreserveSig false, a failing HRESULT is thrown as an exception and the native BOOL
        /// out parameter becomes the return value.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern Boolean DwmIsCompositionEnabled();

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// SetLastError lets callers read the failure cause through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int GetCaretBlinkTime();

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        public static extern bool HideCaret(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DestroyCaret();
        #endregion Native Interop
    }
}
