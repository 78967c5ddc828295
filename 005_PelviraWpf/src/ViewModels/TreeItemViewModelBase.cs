namespace Pelvira.Wpf.ViewModels
{
    /// <summary>An item of a tree view model: its child items and whether they are shown.</summary>
    public abstract class TreeItemViewModelBase : ItemViewModelBase, IItemsSourceViewModel
    {
        private readonly ItemsCollection _items = new ItemsCollection();
        private bool _isExpanded;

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
    }
}
