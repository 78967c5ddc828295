/*
 * Dialog for creating a level, built from its XAML. It hooks the shared McWindow loaded handler
 * and lists position and size as the parameters that the McWindow base persists.
 */
using System.Windows;
using System.Windows.Controls;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Controls;

namespace Pelvira.Architecture.Controls
{
  /// <summary>
  /// Interaction logic for CreateLevelDialog.xaml
  /// </summary>
  public partial class CreateLevelDialog : McWindow
  {
    public CreateLevelDialog()
    {
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(McWindow.CommonWindow_Loaded);
    }

    protected override WindowPersistedParameters PersistedParameters
    {
      get { return (WindowPersistedParameters.Position | WindowPersistedParameters.Size); }
    }
  }
}
