using System;
using System.Windows;
using System.Windows.Interop;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using Pelvira.Wpf;

namespace McKM.UI.Views
{
    /// <summary>The edit dialog of reinforcement grids, over the host's main window.</summary>
    public partial class RfGrid_EditDialog : KMWindow, IDisposable
    {
        public RfGrid_EditDialog(IntPtr parentHandle, RfGrid_EditDialogViewModel vm)
        {
            InitializeComponent();
            new WindowInteropHelper(this).Owner = parentHandle;
            DataContext = vm;
            Loaded += McWindow.CommonWindow_Loaded;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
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
