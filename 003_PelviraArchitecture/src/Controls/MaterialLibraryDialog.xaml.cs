/*
 * Code-behind for the material library dialog window. It builds the XAML content and gives the
 * base window a fixed persisted-parameters value. It also has two event handlers: one sends hatch
 * editing to the view model, and the other selects a list row when keyboard focus changes within
 * it.
 */
using System.Windows;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for MaterialLibraryDialog.xaml
    /// </summary>
    public partial class MaterialLibraryDialog : McWindow
    {
        public MaterialLibraryDialog()
        {
            InitializeComponent();
        }

        protected override WindowPersistedParameters PersistedParameters
        {
            get
            {
                return (WindowPersistedParameters)15;
            }
        }

        /// <summary>
        /// The clicked button is passed on as the sender, so the view model can work from the
        /// visual element that started the edit.
        /// </summary>
        private void MaterialHatchEditButton_Click(object sender, RoutedEventArgs e)
        {
            MaterialLibraryDialogViewModel vm = this.DataContext as MaterialLibraryDialogViewModel;
            if (vm != null)
            {
                vm.EditSelectedMaterialHatch(sender);
            }
        }

        /// <summary>
        /// Marks the ListViewItem that raised the keyboard-focus event as selected, so the
        /// selection follows focus. The direct cast requires the handler to be attached to
        /// ListViewItem elements.
        /// </summary>
        protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
        {
            ListViewItem item = (ListViewItem)sender;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }
    }
}
