using System;
using System.Windows;
using System.Windows.Interop;
using Pelvira.Wpf;

namespace McKM.UI.Controls
{
    /// <summary>
    /// An edit dialog over the host's main window with its view model: OK closes it with a positive
    /// result; disposing it lets the view model go.
    /// </summary>
    public class KmEditDialog : KMWindow, IDisposable
    {
        /// <param name="writeSettings">what keeps the view model's settings in the registry when the window closes</param>
        protected void Init(IntPtr parentHandle, object viewModel, Action writeSettings)
        {
            new WindowInteropHelper(this).Owner = parentHandle;
            DataContext = viewModel;
            Loaded += McWindow.CommonWindow_Loaded;
            Closed += (s, e) => writeSettings();
        }

        protected void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            IsClosedOnEnter = true;
            // DialogResult may be set only on a window shown with ShowDialog.
            if (ComponentDispatcher.IsThreadModal)
                DialogResult = true;
            else
                Close();
        }

        public void Dispose()
        {
            DataContext = null;
        }
    }
}
