/*
 * Describes a tree node view model that raises property changes: its name, entity, expanded and
 * selected state, image, CreatingParent and children, plus command items for its context menu and
 * commands.
 */
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Pelvira.Wpf.ViewModels
{
    #region interface ITreeViewModelEx

    public interface ITreeViewModelEx : INotifyPropertyChanged
    {
        string Name { get; set; }
        object Entity { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        ITreeViewModelEx CreatingParent { get; set; }
        IEnumerable<ITreeViewModelEx> Children { get; }
        IEnumerable<ICommandItem> ContextMenu { get; }
        IEnumerable<ICommandItem> Commands { get; }
        ImageSource Image { get; set; }
    }
    #endregion
}
