using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Обеспечивает обращение управляемого кода к неуправляемому окружению системы.
    /// </summary>
    public static partial class McNativeGate
    {
        /// <summary>
        /// Блокировать или разблокировать главное окно системы.
        /// </summary>
        /// <param name="hActive">Дескриптор активного окна</param>
        /// <param name="fLock">Если <c>true</c>, то блокировать, иначе разблокировать.</param>
        /// <returns>Статус операции.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool LockMainWindow(IntPtr hActive, [MarshalAs(UnmanagedType.U1)] bool fLock)
        {
            // The native call reports success as zero, so any nonzero status becomes false;
            // hActive is passed through as a raw window handle.
            return Module1.LockMainWnd((HWND__*)hActive.ToPointer(), fLock ? 1 : 0) == 0;
        }
    }
}
