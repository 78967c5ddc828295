/*
 * A WinForms control that replaces its own window procedure while it has focus. The replacement
 * reverses the sign of the mouse-wheel delta and forwards every message to the previous procedure.
 * The hook is installed when focus arrives and removed when focus leaves, and only if it is still
 * the current procedure.
 */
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

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr newWndProc);

        /// <summary>
        /// On 64-bit processes (IntPtr.Size 8) the Ptr entry points are used, because GetWindowLong
        /// handles only 32-bit values and would truncate a procedure address.
        /// </summary>
        private static IntPtr GetWindowLongAny(IntPtr hWnd, int nIndex)
        {
            return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : GetWindowLong(hWnd, nIndex);
        }

        private static IntPtr SetWindowLongAny(IntPtr hWnd, int nIndex, IntPtr newWndProc)
        {
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, newWndProc) : SetWindowLong(hWnd, nIndex, newWndProc);
        }

        delegate int WindowProcedure(IntPtr hWnd, uint msg, uint wParam, int lParam);

        IntPtr _oldWindowProc = IntPtr.Zero;
        /// <summary>
        /// The delegate is kept in an instance field so the garbage collector keeps it alive while
        /// Windows holds the function pointer made from it.
        /// </summary>
        WindowProcedure _newWindowProc = new WindowProcedure(WindowProc);

        static int WindowProc(IntPtr hWnd, uint msg, uint wParam, int lParam)
        {
            WallGroupViewPort wpp = Control.FromHandle(hWnd) as WallGroupViewPort;

            // The high word of wParam is the signed wheel delta. For example, one forward notch is
            // 120 (0x0078); negating it gives 0xFF88 (-120). The low word, which holds key-state
            // flags, is kept unchanged.
            if (msg == 0x20A) // WM_MOUSEWHEEL
            {
                ushort high = (ushort)((wParam >> 16) & 0xFFFF);
                ushort low = (ushort)(wParam & 0xFFFF);
                high = (ushort)(-(short)high);
                wParam = (((uint)high) << 16) | low;
            }
            return CallWindowProc(wpp._oldWindowProc, hWnd, msg, wParam, lParam);
        }

        void InstallHook()
        {
            // -4 is GWL_WNDPROC. The zero check stops a second install, which would save this hook
            // as the "old" procedure and make it call itself.
            if (this.Handle != IntPtr.Zero && _oldWindowProc == IntPtr.Zero)
                _oldWindowProc = SetWindowLongAny(this.Handle, -4, Marshal.GetFunctionPointerForDelegate(_newWindowProc));
        }

        void UninstallHook()
        {
            if (this.Handle != IntPtr.Zero && _oldWindowProc != IntPtr.Zero)
            {
                IntPtr proc = GetWindowLongAny(this.Handle, -4);
                IntPtr component = Marshal.GetFunctionPointerForDelegate(_newWindowProc);
                // The original is restored only if this hook is still on top. If another subclass
                // was chained later, restoring would cut it out, so the hook and the saved pointer
                // are left in place.
                if (proc == component)
                {
                    SetWindowLongAny(this.Handle, -4, _oldWindowProc);
                    _oldWindowProc = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Because the hook exists only between focus gain and focus loss, the wheel inversion
        /// applies only while the control is focused.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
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
