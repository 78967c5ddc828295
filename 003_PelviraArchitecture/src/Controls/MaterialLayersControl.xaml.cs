/*
 * Code-behind that hands two UI events to the view model held in DataContext: a hatch-edit button
 * click, and a binding transfer event that makes the view model redraw dependent objects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Controls.ViewItemModels;
using Pelvira.Architecture.Materials;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for MaterialLayersControl.xaml
    /// </summary>
    public partial class MaterialLayersControl : UserControl
    {
        public MaterialLayersControl()
        {
            InitializeComponent();
        }

        private void LayerHatchEditButton_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null for any other DataContext, and the click is then ignored.
            MaterialLayersControlViewModel viewModel = this.DataContext as MaterialLayersControlViewModel;
            if (viewModel != null)
            {
                viewModel.EditSelectedLayerHatch(sender);
            }
        }

        /// <summary>
        /// Takes DataTransferEventArgs, the argument type of binding transfer events. Like the
        /// click handler, it does nothing when the view model is absent.
        /// </summary>
        private void SourceLayerUpdated(object sender, DataTransferEventArgs args)
        {
            MaterialLayersControlViewModel viewModel = this.DataContext as MaterialLayersControlViewModel;
            if (viewModel != null)
            {
                viewModel.RedrawDependentObjects();
            }
        }
    }
}
