using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    /// <summary>
    /// Combo box whose inner text box receives all keys and swallows Enter.
    /// </summary>
    internal class ComboBoxInternal : ComboBox
    {
        //объект класса ComboTextBox, использующийся для работы с TextBox ComboBox
        private ComboTextBox m_textBox;

        public ComboBoxInternal()
            : base()
        { }

 
        protected override void OnHandleCreated(EventArgs e)
        {
            // The inner edit child exists only after the combo handle is created, so it is hooked
            // here.
            base.OnHandleCreated(e);
            // подключаем объект ComboTextBox к ComboBox
            m_textBox = new ComboTextBox(this);
        }

 
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Releases the inner edit handle before the combo is destroyed; assumes
            // OnHandleCreated ran first.
            m_textBox.Dispose();
            m_textBox = null;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Вспомогательный класс для работы с TextBox ComboBox
        /// <remarks>
        /// Данный класс является надстройкой над TextBox, отвечающей за ввод текста в ComboBox,
        /// и позволяет получать все клавиши, а также не передавать дальше нажатие Enter
        /// </remarks>
        /// </summary>
        private class ComboTextBox : NativeWindow, IDisposable
        {
            // дескриптор TextBox
            private IntPtr m_handle;

            // ComboBox, в который входит данный TextBox
            private ComboBoxInternal m_owner;

            /// <summary>
            /// Ответ на события
            /// Класс является более низким уровнем реализации, в связи с чем работает напрямую с
            /// Windows сообщениями WM_GETDLGCODE(0x87) и WM_KEYDOWN(0x100)
            /// </summary>
            /// <param name="m">
            /// Windows сообщение
            /// </param>
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                // Answering all dialog codes stops the host from taking Tab, arrows or Enter for
                // navigation.
                if (m.Msg == 0x87)                         // если запрашиваются коды диалога
                {
                    // то сообщаем, что TextBox принимает все клавиши
                    m.Result = new IntPtr(0x0F);
                    return;
                }
                else if (m.Msg == 0x100)                   // если нажата клавиша на клавиатуре
                {
                    // Marks the key as handled; Enter then returns without reaching the base
                    // procedure, while other keys continue.
                    m.Result = new IntPtr(0x01);
                    if ((int)m.WParam == (int)Keys.Return) // при этом, если нажата клавиша Enter
                    {
                        return;                            // не передаем это сообщение дальше
                    }
                }
                base.WndProc(ref m);
            }

            /// <summary>
            /// Метод, отвечающий за подключение данного TextBox к ComboBox
            /// </summary>
            /// <param name="comboBox">
            /// ComboBox, к которому подключается TextBox
            /// Передается для получения его дескриптора, содержащего в себе ссылку на ComboBox 
            /// </param>
            public ComboTextBox(ComboBoxInternal comboBox)
            {
                m_owner      = comboBox;        // подключение ComboBox к данному классу  
                // Takes the first child window of the combo, which for an editable combo is its
                // text box.
                m_handle     = GetWindow(comboBox.Handle, GW_CHILD); // получение дескриптора TextBox
                AssignHandle(m_handle);         // подключение TextBox к данному классу
            }

            /// <summary>
            /// Встроенный метод, отвечающий за высвобождение присвоенного ресурса при закрытии
            /// </summary>
            public void Dispose()
            {
                // Detaches this object from the window without destroying the window itself.
                base.ReleaseHandle();           // высвобождение ресурса, присвоенного AssignHandle
                m_handle = IntPtr.Zero;         // обнуление дескриптора
                m_owner = null;                 // удаление подключения к ComboBox
            }

            const int GW_CHILD = 5;             // значение для вызова GetWindow с параметром GW_CHILD
            [DllImport("user32", EntryPoint="GetWindow")]
            // получение дочернего окна для указанного окна
            private static extern System.IntPtr GetWindow(System.IntPtr hWnd, int wCmd);
        }
    }
}
