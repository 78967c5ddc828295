/*
 * Supplies defaults for a tree node view model. The name, expansion, selection and image are
 * stored and notified. The entity, children, context menu and commands stay empty until a derived
 * node overrides them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// Base of the view models of tree nodes: the node's name, state, image, children, context menu
    /// and commands, each of which a node overrides as it needs.
    /// </summary>
    public abstract class TreeViewModel : ViewModelBase, ITreeViewModelEx
    {
        private string _name;
        private bool _isExpanded;
        private bool _isSelected;
        private ImageSource _image;

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged(nameof(Name)); }
        }

        /// <summary>
        /// Null unless a derived node returns the object it shows.
        /// </summary>
        public virtual object Entity
        {
            get { return null; }
        }

        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            // Raises PropertyChanged on every set, even when the value is unchanged. Name,
            // IsSelected and Image behave the same way.
            set { _isExpanded = value; NotifyPropertyChanged(nameof(IsExpanded)); }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; NotifyPropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>
        /// A plain auto-property: setting it raises no PropertyChanged.
        /// </summary>
        public virtual ITreeViewModelEx CreatingParent { get; set; }

        /// <summary>
        /// Returns an empty sequence rather than null, so callers can enumerate it without a check.
        /// </summary>
        public virtual IEnumerable<ITreeViewModelEx> Children
        {
            get { return Enumerable.Empty<ITreeViewModelEx>(); }
        }

        public virtual IEnumerable<ICommandItem> ContextMenu
        {
            get { return Enumerable.Empty<ICommandItem>(); }
        }

        public virtual IEnumerable<ICommandItem> Commands
        {
            get { return Enumerable.Empty<ICommandItem>(); }
        }

        public virtual ImageSource Image
        {
            get { return _image; }
            set { _image = value; NotifyPropertyChanged(nameof(Image)); }
        }
    }
}
