/*
 * Chooses how each command list item is shown: a non-null item in a FrameworkElement gets the
 * command-button template, and a null item or another kind of container gets the separator.
 */
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.Controls
{
    public class ParamCodeCommands_DataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SeparatorDataTemplate { get; set; }
        public DataTemplate CmdButtonWithChildrenDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var c = container as FrameworkElement;
            if (c != null && item != null)
                return CmdButtonWithChildrenDataTemplate;
            else
                return SeparatorDataTemplate;
        }
    }
}
