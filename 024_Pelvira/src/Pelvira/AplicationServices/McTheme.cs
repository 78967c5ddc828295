using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Класс окружения (интерфейс) используется для задания цвета элементов управления.
    /// </summary>
    public partial class McTheme : IDisposable
    {
        /// <summary>
        /// Указатель на неуправляемый интерфейс IMcTheme.
        /// </summary>
        internal unsafe IMcTheme* m_pUmObj;

        /// <summary>
        /// Типы элементов окружения.
        /// </summary>
        public enum ThemeElement
        {
            /// <summary>
            /// Рамка активной ячейки.
            /// </summary>
            ActiveCellFrame = 9,
            /// <summary>
            /// Цвет текста неактивного элемента ввода.
            /// </summary>
            EditInactiveText = 8,
            /// <summary>
            /// Цвет текста активного элемента ввода.
            /// </summary>
            EditActiveText = 7,
            /// <summary>
            /// Цвет заднего фона неактивного элемента ввода.
            /// </summary>
            EditInactiveBackground = 6,
            /// <summary>
            /// Цвет заднего фона активного элемента ввода.
            /// </summary>
            EditActiveBackground = 5,
            /// <summary>
            /// Цвет текста неактивного элемента управления.
            /// </summary>
            ControlInactiveText = 4,
            /// <summary>
            /// Цвет текста элемента управления.
            /// </summary>
            ControlText = 3,
            /// <summary>
            /// Цвет текста активного элемента управления.
            /// </summary>
            ControlActiveText = 2,
            /// <summary>
            /// Цвет заднего фона элемента управления.
            /// </summary>
            ControlBackground = 1,
            /// <summary>
            /// Заданный фон, текст и фон окна, неактивный текст.
            /// </summary>
            Background = 10,
            WindowText = 11,
            Window = 12,
            GrayText = 13
        }

        /// <summary>
        /// The pointer is stored as given; null is not rejected here, unlike McsProgress and
        /// McTabManager.
        /// </summary>
        internal unsafe McTheme(IMcTheme* extObj)
        {
            this.m_pUmObj = extObj;
        }

        ~McTheme()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Only clears the pointer; nothing native is released, so this wrapper does not own the
        /// IMcTheme object.
        /// </summary>
        internal unsafe void Uninit()
        {
            this.m_pUmObj = null;
        }

        private void Destruct()
        {
            this.Cleanup();
        }

        private void Cleanup()
        {
            this.Uninit();
        }

        /// <summary>
        /// Освобождение памяти объекта.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Either path just clears the pointer, so disposal order and repeats are harmless.
            if (disposing)
            {
                this.Destruct();
            }
            else
            {
                this.Cleanup();
            }
        }

        /// <summary>
        /// Освобождение ресурсов объекта.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization would only clear the pointer again, so it is skipped after explicit
            // disposal.
            GC.SuppressFinalize(this);
        }
    }
}
