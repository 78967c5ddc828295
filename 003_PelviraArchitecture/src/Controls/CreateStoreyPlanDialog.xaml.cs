/*
 * Dialog for creating a storey plan, built from its XAML and hooked to the shared McWindow loaded
 * handler.
 */
using System.Windows;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Controls;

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
      this.Loaded += new RoutedEventHandler(McWindow.CommonWindow_Loaded);
    }

    /// <summary>
    /// Persists window state and the topmost flag as well as position and size, which the level and
    /// standard storey dialogs do not.
    /// </summary>
    protected override WindowPersistedParameters PersistedParameters
    {
      get { return (WindowPersistedParameters.Position | WindowPersistedParameters.Size | WindowPersistedParameters.WindowState | WindowPersistedParameters.Topmost); }
    }
  }
}
