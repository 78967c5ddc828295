/*
 * Shows modal WPF dialogs through a single lazily created instance. ShowDialog builds the window,
 * binds it to the given view model and parents it to a Win32 owner handle. While the dialog is
 * open it keeps a reference to it, so PostMessage can forward messages when the window implements
 * IManagedDialog.
 */
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using System;
using System.Windows;
using System.Windows.Interop;

namespace Pelvira.Architecture.ViewModels
{
    internal class DialogManager : IDialogManager
    {
        private static DialogManager _Instance;

        private IManagedDialog _managedDialog;

        private DialogManager()
        {
        }

        public static DialogManager Instance
        {
            get
            {
                return _Instance ?? (_Instance = new DialogManager());
            }
        }

        public bool ShowDialog<T>(IntPtr ownerHwnd, ViewModelBase dialogViewModel)
            where T : Window, new()
        {
            var window = new T()
            {
                DataContext = dialogViewModel,
            };

            var helper = new System.Windows.Interop.WindowInteropHelper(window);
            // The owner is a raw window handle, so a native host window can own the WPF dialog.
            helper.Owner = ownerHwnd;
            
            // Null when the window type does not implement IManagedDialog; PostMessage then does
            // nothing.
            _managedDialog = window as IManagedDialog;

            bool result = false;
            try
            {
                // A null result from ShowDialog counts as false.
                result = window.ShowDialog() == true;
            }
            catch (Exception e)
            {
                ErrorManager.OutputMessage(e.Message);
                window.Close();
                
                return false;
            }
            finally
            {
                // Runs on every exit path, so messages posted after the dialog closes are dropped.
                _managedDialog = null;
            }

            return result;
        }

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton buttons)
        {
            return MessageBox.Show(message, caption, buttons);
        }

        public void PostMessage(DialogManagerMessage message)
        {
            if (_managedDialog!=null)
            {
                _managedDialog.ReceiveEvent(message);
            }
        }
    }
}
