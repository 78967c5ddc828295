/*
 * Contract for showing a modal window of type T with a view model and an owner handle. It also
 * shows message boxes and posts dialog messages.
 */
using System;
using System.Windows;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal interface IDialogManager
    {
        bool ShowDialog<T>(IntPtr ownerHwnd, ViewModelBase dialogViewModel) where T:Window, new();
        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton buttons);
        void PostMessage(DialogManagerMessage message);
    }
}
