/*
 * Code-behind for a WPF dialog. The constructor builds the XAML content and subscribes to Loaded.
 * The window gives its base class a fixed persisted-parameters value, and the template button
 * passes the browse request to the view model.
 */
using System.Windows;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for CreateStyleDialog.xaml
    /// </summary>
    public partial class CreateStyleDialog : McWindow
    {
        public CreateStyleDialog()
        {
            InitializeComponent();
            this.Loaded += CommonWindow_Loaded;
        }

        protected override WindowPersistedParameters PersistedParameters
        {
            get { return (WindowPersistedParameters)7; }
        }

        private void selectTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            // The click does nothing unless the DataContext is a CreateStyleDialogViewModel.
            if (this.DataContext is CreateStyleDialogViewModel)
            {
                (this.DataContext as CreateStyleDialogViewModel).ShowTemplateBrowseDialog();
            }
        }
    }

}
