/*
 * Tracks which items of a tree are selected. Attach subscribes to every item's PropertyChanged
 * and, recursively, to the Items of every item that has children. Those nested collections feed
 * the same ItemsChanged handler as the root collection, so additions and removals at any depth are
 * seen. IsSelected changes then flow through ItemPropertyChanged into Select or into removal from
 * SelectedItems. Detach undoes all of this for a removed subtree.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// The view model of a tree: its root items and the items selected in it. An item of the tree
    /// (at any depth) that becomes selected joins SelectedItems, and leaves it when it is
    /// deselected or removed; without multiple selection, selecting an item deselects the others.
    /// </summary>
    public abstract class TreeViewModelBase : ViewModelBase, ITreeViewModel
    {
        private readonly ItemsCollection _items = new ItemsCollection();
        private readonly ItemsCollection _selectedItems = new ItemsCollection();

        protected TreeViewModelBase()
        {
            _items.CollectionChanged += ItemsChanged;
        }

        public IItemsCollection Items
        {
            get { return _items; }
        }

        public bool HasItems
        {
            get { return _items.Count > 0; }
        }

        public bool MultiSelectionEnabled { get; set; }

        public IItemsCollection SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>Shows the child items of every item of the tree.</summary>
        public void ExpandAll()
        {
            SetExpanded(_items, true);
        }

        /// <summary>Hides the child items of every item of the tree.</summary>
        public void CollapseAll()
        {
            SetExpanded(_items, false);
        }

        /// <summary>
        /// Recurses only through items that are ITreeItemViewModel; any other item, and everything
        /// beneath it, is left unchanged.
        /// </summary>
        private static void SetExpanded(IItemsCollection items, bool isExpanded)
        {
            foreach (ITreeItemViewModel item in items.OfType<ITreeItemViewModel>())
            {
                item.IsExpanded = isExpanded;
                SetExpanded(item.Items, isExpanded);
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (IItemViewModel item in e.OldItems)
                    Detach(item);
            if (e.NewItems != null)
                foreach (IItemViewModel item in e.NewItems)
                    Attach(item);
            // Clear raises Reset without OldItems, so nothing is detached above. Instead, every
            // selected item that can no longer be reached from the roots is dropped. The loop runs
            // over a copy because the collection changes inside it.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (IItemViewModel item in _selectedItems.ToList())
                    if (!Contains(item))
                        _selectedItems.Remove(item);
        }

        private bool Contains(IItemViewModel item)
        {
            // Depth-first search: an item matches if it is a root, or if it lies at any depth in
            // the Items of a root that is an IItemsSourceViewModel.
            return _items.Any(root => root == item || Contains(root as IItemsSourceViewModel, item));
        }

        private static bool Contains(IItemsSourceViewModel parent, IItemViewModel item)
        {
            return parent != null && parent.Items.Any(child => child == item || Contains(child as IItemsSourceViewModel, item));
        }

        private void Attach(IItemViewModel item)
        {
            item.PropertyChanged += ItemPropertyChanged;
            if (item is IItemsSourceViewModel source)
            {
                source.Items.CollectionChanged += ItemsChanged;
                foreach (IItemViewModel child in source.Items)
                    Attach(child);
            }
            // An item that is already selected when it is added joins SelectedItems at once.
            // Unless multiple selection is on, this deselects the others.
            if (item is ItemViewModelBase baseItem && baseItem.IsSelected)
                Select(item);
        }

        private void Detach(IItemViewModel item)
        {
            item.PropertyChanged -= ItemPropertyChanged;
            if (item is IItemsSourceViewModel source)
            {
                source.Items.CollectionChanged -= ItemsChanged;
                foreach (IItemViewModel child in source.Items)
                    Detach(child);
            }
            _selectedItems.Remove(item);
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes of ItemViewModelBase items matter, because IsSelected is
            // read from that type.
            if (e.PropertyName != "IsSelected" || !(sender is ItemViewModelBase item))
                return;
            if (item.IsSelected)
                Select(item);
            else
                _selectedItems.Remove(item);
        }

        private void Select(IItemViewModel item)
        {
            // Setting other.IsSelected to false raises its PropertyChanged, which removes an
            // attached item from SelectedItems through ItemPropertyChanged. The ToList copy keeps
            // that removal from breaking the loop. Example: A is selected and B becomes selected;
            // A is set to false and removed, then B is added, leaving [B].
            if (!MultiSelectionEnabled)
                foreach (ItemViewModelBase other in _selectedItems.OfType<ItemViewModelBase>().Where(other => other != item).ToList())
                    other.IsSelected = false;
            if (!_selectedItems.Contains(item))
                _selectedItems.Add(item);
        }
    }
}
