namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// An item of a list or tree view model: its selection, notified to the view and to the tree
    /// that holds it.
    /// </summary>
    public abstract class ItemViewModelBase : ViewModelBase, IItemViewModel
    {
        private bool _isSelected;

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
