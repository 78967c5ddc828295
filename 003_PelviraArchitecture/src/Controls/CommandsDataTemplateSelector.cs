/*
 * Gives the command button template for any non-null item in a FrameworkElement container; a null
 * item, or a container that is not a FrameworkElement, gets the separator template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Architecture.Controls
{
  class CommandsDataTemplateSelector : DataTemplateSelector
  {
    public DataTemplate CmdButtonDataTemplate { get; set; }
    public DataTemplate SeparatorDataTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      var element = container as FrameworkElement;
      if (element != null && item != null)
      {
        return this.CmdButtonDataTemplate;
      }
      else
        return this.SeparatorDataTemplate;
    }
  }
}
