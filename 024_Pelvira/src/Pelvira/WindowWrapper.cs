using System;
using System.Windows.Forms;

namespace Pelvira
{
    /// <summary>
    /// Данный класс позволяет создать обертку вокруг неуправляемого окна автокада.
    /// </summary>
    class WindowWrapper : IWin32Window
    {
        IntPtr _hwnd;

        /// <summary>
        /// Конструктор создающий объект-обертку по хэндлу, полученному от автокада.
        /// </summary>
        public unsafe WindowWrapper(HWND__* hwnd)
        {
            SetFromHWND(hwnd);
        }

        /// <summary>
        /// конструктор без параметров
        /// </summary>
        public WindowWrapper()
        {
        }

        /// <summary>
        /// Конструктор создающий объект-обертку по хэндлу, полученному из managed кода.
        /// </summary>
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        /// <summary>
        /// Позволяет установить обертку по хэндлу, полученному из автокада.
        /// </summary>
        public unsafe void SetFromHWND(HWND__* hwnd)
        {
            // The native window pointer is stored as is. A null pointer gives IntPtr.Zero, which
            // WinForms treats as having no owner window.
            IntPtr windowHandle = new IntPtr(hwnd);
            _hwnd = windowHandle;
        }

        /// <summary>
        /// Возвращает хэндл окна (дескриптор окна).
        /// </summary>
        public virtual IntPtr Handle
        {
            // This handle lets the wrapper be passed as the owner to WinForms dialogs. The
            // parameterless constructor leaves it as IntPtr.Zero.
            get { return _hwnd; }
        }
    }
}
