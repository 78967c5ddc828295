using System.Collections.Specialized;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// An item of a tree view model: its child items and whether they are shown; an item added to
    /// the child items has this item as its Parent until it is removed.
    /// </summary>
    public abstract class TreeItemViewModelBase : ItemViewModelBase, ITreeItemViewModel
    {
        private readonly ItemsCollection _items = new ItemsCollection();
        private bool _isExpanded;

        protected TreeItemViewModelBase()
        {
            CanHaveItems = true;
            _items.CollectionChanged += ItemsChanged;
        }

        /// <summary>The item whose child items hold this one; null for a root item.</summary>
        public TreeItemViewModelBase Parent { get; private set; }

        /// <summary>Whether the item takes child items (a leaf such as a cutting does not).</summary>
        public bool CanHaveItems { get; protected set; }

        public IItemsCollection Items
        {
            get { return _items; }
        }

        public bool HasItems
        {
            get { return _items.Count > 0; }
        }

        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object item in e.OldItems)
                    if (item is TreeItemViewModelBase child && child.Parent == this)
                        child.Parent = null;
            if (e.NewItems != null)
                foreach (object item in e.NewItems)
                    if (item is TreeItemViewModelBase child)
                        child.Parent = this;
        }
    }
}
