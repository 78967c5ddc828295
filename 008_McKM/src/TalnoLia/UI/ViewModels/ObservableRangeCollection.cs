using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TalnoLia.UI.ViewModels
{

    /// <summary>
    /// Collection that applies many changes through the protected Items list, so per-item events
    /// are skipped and listeners get a single Reset once the batch is done.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
            : base()
        { }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        { }

        public void AddRange(IEnumerable<T> collection)
        {
            // A null source is ignored and raises no event; an empty source still raises a Reset.
            if (collection == null)
                return;

            // Items bypasses InsertItem, so no Add notification fires per element.
            foreach (T i in collection)
                Items.Add(i);

            // This is not the perfect way TBH. This probably should be Add action, but other info is not
            // provided as to what was added and where
            // Per documentation (https://msdn.microsoft.com/en-ca/library/ms668604.aspx?f=255&MSPPError=-2147217396),
            // Reset is normal recommend way for bulk operation.
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            // Items.Remove drops only the first equal element each time, and elements that are not
            // present are skipped without error.
            foreach (T i in collection)
                Items.Remove(i);

            // This is not the perfect way TBH. This probably should be Remove action, but other info is not
            // provided as to what was removed and where
            // Per documentation (https://msdn.microsoft.com/en-ca/library/ms668604.aspx?f=255&MSPPError=-2147217396),
            // Reset is normal recommend way for bulk operation.
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                return;

            // The old contents are cleared only after the null check, so a null argument leaves
            // the list unchanged.
            Items.Clear();
            foreach (var item in collection)
                Items.Add(item);

            // A single Reset covers both the clear and the adds, so bound views rebuild once.
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
