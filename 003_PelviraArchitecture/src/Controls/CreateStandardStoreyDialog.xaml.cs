/*
 * Dialog for creating a standard storey, built from its XAML, using the shared McWindow loaded
 * handler with position and size as its persisted parameters.
 */
using System.Windows;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Controls;

namespace Pelvira.Architecture.Controls
{
  /// <summary>
  /// Interaction logic for CreateStandardStoreyDialog.xaml
  /// </summary>
  public partial class CreateStandardStoreyDialog : McWindow
  {
    public CreateStandardStoreyDialog()
    {
      InitializeComponent();
      this.Loaded += new RoutedEventHandler(McWindow.CommonWindow_Loaded);
    }

    protected override WindowPersistedParameters PersistedParameters
    {
      get { return (WindowPersistedParameters.Position | WindowPersistedParameters.Size); }
    }

    /// <summary>
    /// Checking the box makes the list box's SelectedItem binding write its current value to the
    /// source at once.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      var be = this.listBox.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty);
      be.UpdateSource();
    }
  }
}
