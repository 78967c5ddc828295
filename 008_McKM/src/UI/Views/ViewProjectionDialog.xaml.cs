/*
 * Code-behind for a dialog bound to a CreateProjectionViews_DialogViewModel and owned by a native
 * parent window handle. The constructor sets the data context, restores a base font size from the
 * registry, and wires the load, render and close handlers. Closing writes the current font size
 * back, so the value carries over between sessions. Tree selection sets the view model's
 * SelectedNode, and the show button displays the selected view cube.
 */
namespace McKM.UI.Views
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using McKM.UI.Controls;
    using McKM.UI.NewInterface;
    using McKM.UI.ViewModels;
    using Pelvira.Wpf;
    using Pelvira.Wpf.Extensions;

    /// <summary>
    /// Interaction logic for ViewProjectionDialog.xaml
    /// </summary>
    public partial class ViewProjectionDialog : KMWindow
    {
        private CreateProjectionViews_DialogViewModel m_ViewModel;

        public ViewProjectionDialog(IntPtr parentHandle, CreateProjectionViews_DialogViewModel dialogVM)
        {
            this.InitializeComponent();
            this.m_ViewModel = dialogVM;

            this.DataContext = this.m_ViewModel;

            this.LoadSettingsFromRegistry();

            // Setting the owner through WindowInteropHelper lets a Win32 parent window own this
            // WPF dialog, so the dialog stays above that parent.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            helper.Owner = parentHandle;

            this.Loaded += McWindow.CommonWindow_Loaded;
            this.ContentRendered += this.OnContentRendered;
            this.Closed += this.OnDialogClosed;
        }

        protected override McWindow.wmHostKeepFocus HostKeepFocusMessage => McWindow.wmHostKeepFocus.KeepFocus;

        protected override WindowPersistedParameters PersistedParameters => 
            WindowPersistedParameters.Size | 
            WindowPersistedParameters.Location |
            WindowPersistedParameters.None |
            WindowPersistedParameters.None;

        private void LoadSettingsFromRegistry()
        {
            // If no value can be read, the base font size keeps its default.
            if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out double size))
            {
                this.SetValue(FontSizeAssist.BaseFontSizeProperty, size);
            }
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            KmDialogsUtils.WriteBaseFontSizeInRegistry((double)this.GetValue(FontSizeAssist.BaseFontSizeProperty));
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            Focus();
        }

        private void ButtonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IsClosedOnEnter = true;

            // A window shown with ShowDialog runs a modal loop, and setting DialogResult there
            // closes it and returns true to the caller. A modeless window throws if DialogResult
            // is set, so it is closed directly.
            if (System.Windows.Interop.ComponentDispatcher.IsThreadModal)
            {
                this.DialogResult = true;
                return;
            }

            this.Close();
        }

        private void ButtonShowSelectedViewCube_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The click does nothing when there is no view model or no view cube is selected.
            if (this.m_ViewModel == null)
            {
                return;
            }

            if (this.m_ViewModel.SelectedViewCube == null)
            {
                return;
            }

            this.m_ViewModel.SelectedViewCube.Show();
        }

        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // A null new value leaves the view model's selection unchanged. An item that is not a
            // ViewProjectionTreeNodeBase is turned into null by the as cast.
            if (e.NewValue != null)
            {
                var selectedItem = e.NewValue as ViewProjectionTreeNodeBase;
                this.m_ViewModel.SelectedNode = selectedItem;
            }
        }
    }
}
