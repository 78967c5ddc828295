using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Renlelia
{
    class WallGroupViewPort : UserControl
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int CallWindowProc(IntPtr wndProc, IntPtr hWnd, uint msg, uint wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr newWndProc);

        delegate int WindowProcedure(IntPtr hWnd, uint msg, uint wParam, int lParam);

        IntPtr _oldWindowProc = IntPtr.Zero;
        /// <summary>
        /// The delegate is kept in a field so it stays alive while its function pointer is
        /// installed as the window procedure.
        /// </summary>
        WindowProcedure _newWindowProc = new WindowProcedure(WindowProc);

        static int WindowProc(IntPtr hWnd, uint msg, uint wParam, int lParam)
        {
            WallGroupViewPort wpp = Control.FromHandle(hWnd) as WallGroupViewPort;

            if (msg == 0x20A) // WM_MOUSEWHEEL
            {
                // The high word of wParam is the wheel delta and the low word holds key-state
                // flags, which are kept unchanged.
                ushort high = (ushort)((((uint)wParam) >> 16) & 0xFFFF);
                ushort low = (ushort)(((uint)wParam) & 0xFFFF);
                // Negates the delta, so 120 becomes -120 (0xFF88). -32768 has no positive
                // counterpart and stays as it is.
                high = (ushort)(-(short)high);
                wParam = (((uint)high) << 16) | low;
            }
            return CallWindowProc(wpp._oldWindowProc, hWnd, msg, wParam, lParam);
        }

        void InstallHook()
        {
            // Skipped when a hook is already installed. Installing twice would store this
            // procedure as the "old" one, so every message would be forwarded back into itself.
            if (this.Handle != IntPtr.Zero && _oldWindowProc == IntPtr.Zero)
                _oldWindowProc = SetWindowLong(this.Handle, -4, Marshal.GetFunctionPointerForDelegate(_newWindowProc));
        }

        void UninstallHook()
        {
            if (this.Handle != IntPtr.Zero && _oldWindowProc != IntPtr.Zero)
            {
                IntPtr proc = GetWindowLong(this.Handle, -4);
                IntPtr component = Marshal.GetFunctionPointerForDelegate(_newWindowProc);
                // Restores the old procedure only if this hook is still the current one. If
                // another hook was installed later, nothing is removed.
                if (proc == component)
                {
                    SetWindowLong(this.Handle, -4, _oldWindowProc);
                    _oldWindowProc = IntPtr.Zero;
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The wheel is reversed only while the control has focus.
            InstallHook();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            UninstallHook();
            base.OnLostFocus(e);
        }
    }
}
