using System;
using System.Collections;
using System.ComponentModel;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// The items of a property list made from a source: each property item of the source as it
    /// is, each other element (a dynamic property) as a PropertyItemViewModel initialised from it.
    /// It keeps the items selected in the list and tells when the user changes an item's value.
    /// </summary>
    public class PropertyItemsSourceViewModel : ViewModelBase, IItemsSourceViewModel
    {
        private readonly ItemsCollection _items = new ItemsCollection();
        private readonly ItemsCollection _selectedItems = new ItemsCollection();
        private IEnumerable _source;

        public PropertyItemsSourceViewModel(IEnumerable source)
        {
            Source = source;
        }

        /// <summary>Raised when the value of one of the items changes after it was listed.</summary>
        public event EventHandler<PropertyItemValueChangedEventArgs> PropertyItemValueChanged;

        /// <summary>The elements listed; setting it replaces every item (and clears the selection).</summary>
        public IEnumerable Source
        {
            get { return _source; }
            set
            {
                foreach (IItemViewModel item in _items)
                    item.PropertyChanged -= ItemPropertyChanged;
                _selectedItems.Clear();
                _items.Clear();
                _source = value;
                if (value != null)
                {
                    foreach (object element in value)
                    {
                        IPropertyItemViewModel item = element as IPropertyItemViewModel;
                        if (item == null)
                        {
                            PropertyItemViewModel made = new PropertyItemViewModel();
                            if (!made.InitFrom(element))
                                continue;
                            item = made;
                        }
                        item.PropertyChanged += ItemPropertyChanged;
                        _items.Add(item);
                    }
                }
                NotifyPropertyChanged("Source");
            }
        }

        public IItemsCollection Items
        {
            get { return _items; }
        }

        public bool HasItems
        {
            get { return _items.Count > 0; }
        }

        public IItemsCollection SelectedItems
        {
            get { return _selectedItems; }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                PropertyItemValueChanged?.Invoke(this, new PropertyItemValueChangedEventArgs((IPropertyItemViewModel)sender));
            else if (e.PropertyName == "IsSelected" && sender is ItemViewModelBase item)
            {
                if (item.IsSelected && !_selectedItems.Contains(item))
                    _selectedItems.Add(item);
                else if (!item.IsSelected)
                    _selectedItems.Remove(item);
            }
        }
    }
}
