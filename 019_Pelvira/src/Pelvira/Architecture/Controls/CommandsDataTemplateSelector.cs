/*
 * Picks a WPF data template for each command item in a panel from the item's type and whether it
 * can be checked. Each template comes from its settable property, so an unset template is returned
 * as null.
 */
using System.Windows;
using System.Windows.Controls;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Класс выбора темплейта по типу команды
    /// </summary>
    internal class CommandsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CmdButtonDataTemplate { get; set; }
        public DataTemplate CmdToggleButtonDataTemplate { get; set; }
        public DataTemplate CmdComboBoxDataTemplate { get; set; }
        public DataTemplate NamedCheckBoxDataTemplate { get; set; }
        public DataTemplate SeparatorDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is FrameworkElement) || item == null)
                return SeparatorDataTemplate;

            if (item is ComboBoxCommandItemBase)
                return CmdComboBoxDataTemplate;

            // Checkable commands show as a toggle button when they have an image and as a named
            // check box otherwise. Combo box items are tested first, so they never reach this
            // branch even if they are checkable.
            if (item is ICommandItem command && command.IsCheckable)
            {
                if (command.Image != null)
                    return CmdToggleButtonDataTemplate;

                return NamedCheckBoxDataTemplate;
            }

            return CmdButtonDataTemplate;
        }
    }
}
