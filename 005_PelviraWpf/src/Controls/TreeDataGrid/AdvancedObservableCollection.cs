using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Wpf.Controls.TreeDataGrid
{
    /// <summary>
    /// An observable collection that also takes and drops ranges of items, telling of each range
    /// once (as a reset of the collection).
    /// </summary>
    public class AdvancedObservableCollection<T> : ObservableCollection<T>
    {
        public void InsertRange(int index, IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (T item in items.ToList())
                Items.Insert(index++, item);
            OnRangeChanged();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (T item in items.ToList())
                Items.Remove(item);
            OnRangeChanged();
        }

        private void OnRangeChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
