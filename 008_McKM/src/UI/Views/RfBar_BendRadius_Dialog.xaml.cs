using System;
using System.Windows;
using System.Windows.Interop;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using Pelvira.Wpf;

namespace McKM.UI.Views
{
    /// <summary>The bend radius of one bend of a bar (the bar's grip on a bend opens it), over the host's main window.</summary>
    public partial class RfBar_BendRadius_Dialog : KMWindow
    {
        public RfBar_BendRadius_Dialog(IntPtr parentHandle, RfBar_BendRadius_DialogViewModel vm)
        {
            InitializeComponent();
            new WindowInteropHelper(this).Owner = parentHandle;
            DataContext = vm;
            Loaded += McWindow.CommonWindow_Loaded;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            IsClosedOnEnter = true;
            DialogResult = true;
        }
    }
}
