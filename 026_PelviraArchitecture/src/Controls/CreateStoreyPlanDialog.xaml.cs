/*
 * Code-behind for the storey plan creation window: it adds the shared window load handler and asks
 * that all window parameters be persisted.
 */
using System.Windows;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for CreateStoreyPlanDialog.xaml
    /// </summary>
    public partial class CreateStoreyPlanDialog : McWindow
    {
        public CreateStoreyPlanDialog()
        {
            this.InitializeComponent();
            Loaded += new RoutedEventHandler(McWindow.CommonWindow_Loaded);
        }

        protected override WindowPersistedParameters PersistedParameters => 
            WindowPersistedParameters.All;
    }
}
