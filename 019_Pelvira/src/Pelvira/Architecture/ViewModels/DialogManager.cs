using System;
using System.Windows;
using System.Windows.Interop;
using Pelvira.AplicationServices;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Предоставляет механизм, обеспечивающий открытие окон из модели представления. Данный класс является
    /// одиночкой
    /// </summary>
    public class DialogManager : IDialogManager
    {
        /// <summary>
        /// Статический экземпляр класса, используемый в качестве <b>одиночки</b> 
        /// </summary>
        private static DialogManager _Instance;

        /// <summary>
        /// Holds the dialog that is open inside ShowDialog so PostMessage can reach it. Only one
        /// dialog is tracked at a time.
        /// </summary>
        private IManagedDialog _managedDialog;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Pelvira.Architecture.ViewModels.DialogManager"></see>. 
        /// </summary>
        private DialogManager()
        {
        }

        /// <summary>
        /// Получает статический экземпляр класса, используемый в качестве шаблона <b>одиночки</b>. В случае если
        /// такого объекта не существует - создает его. 
        /// </summary>
        public static DialogManager Instance
        {
            get { return _Instance ?? (_Instance = new DialogManager()); }
        }

        /// <summary>
        /// Открывает модальный диалог на основе типа и модели представления.  
        /// В случае успешной инициализации диоалога и его закрытия по кнопке подтверждения (ОК) возвращает true,
        /// в противном случае false
        /// </summary>
        /// <param name="ownerHwnd">
        /// Родительское окно
        /// </param>
        /// <param name="dialogViewModel">
        /// Модель представления
        /// </param>
        /// <typeparam name="T">
        /// Тип диалогового окна, учитывается при создании объекта
        /// </typeparam>
        /// <returns>
        /// Возвращает true если диалог был успешно проинициализирован и закрыт по кнопке подтверждения, иначе false
        /// </returns>
        public bool ShowDialog<T>(IntPtr ownerHwnd, ViewModelBase dialogViewModel) where T : Window, new()
        {
            T window = new T { DataContext = dialogViewModel };
            // Sets a native window handle as owner, so the WPF dialog stays above and modal to a
            // host window that is not a WPF Window. The helper is needed only for this assignment.
            WindowInteropHelper wih = new WindowInteropHelper(window) { Owner = ownerHwnd };

            // A window that does not implement IManagedDialog leaves this null, and PostMessage
            // then drops every message.
            _managedDialog = window as IManagedDialog;

            Boolean dialogResult = false;
            try
            {
                // A null result, as from closing the window without a result, counts as false.
                dialogResult = window.ShowDialog() ?? false;
            }
            catch (Exception exc)
            {
                // On failure the exception is logged, the window is closed and false is returned;
                // the finally block still runs.
                McContext.DebugOutputMessage(exc);
                window.Close();
                return false;
            }
            finally
            {
                // Cleared in every case so messages posted after the dialog closes go nowhere.
                _managedDialog = null;
            }

            return dialogResult;
        }

        /// <summary>
        /// Открывает модальное окно MessageBox.
        /// </summary>
        /// <param name="message">
        /// Текст сообщения
        /// </param>
        /// <param name="caption">
        /// Загаловок сообщения
        /// </param>
        /// <param name="buttons">
        /// Кнопки, отображаемые в MessageBox
        /// </param>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        public MessageBoxResult ShowMessageBox(String message, String caption, MessageBoxButton buttons)
        {
            return MessageBox.Show(message, caption, buttons);
        }

        /// <summary>
        /// Forwards the message only while a managed dialog is open; otherwise it is silently
        /// ignored.
        /// </summary>
        public void PostMessage(DialogManagerMessage message)
        {
            if(_managedDialog != null)
            {
                _managedDialog.ReceiveEvent(message);
            }
        }
    }
}
