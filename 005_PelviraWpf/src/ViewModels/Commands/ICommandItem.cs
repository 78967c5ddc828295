/*
 * Extends ICommand with display data (name, description and image), check and enable state, and
 * child items, so commands can nest.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace Pelvira.Wpf.ViewModels.Commands
{
    #region interface ICommandItem

    public interface ICommandItem : ICommand
    {
        string Name { get; set; }
        string Description { get; set; }

        IEnumerable<ICommandItem> Children { get; }

        ImageSource Image { get; set; }
        bool IsCheckable { get; set; }
        bool IsChecked { get; set; }
        bool IsEnabled { get; set; }
    }
    #endregion
}
