/*
 * Contract for showing a window for a view model, showing message boxes and posting
 * DialogManagerMessage values; new() lets implementations construct TWindow.
 */
using System.Windows;
using System.Windows.Controls;

using Pelvira.Wpf.ViewModels;


namespace Pelvira.Architecture.ViewModels
{
	public interface IDialogManager
	{
        bool ShowDialog<TWindow>(System.IntPtr ownerHwnd, ViewModelBase dialogViewModel) where TWindow : Window, new();

		MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton buttons);

		void PostMessage(DialogManagerMessage message);
	}
}
