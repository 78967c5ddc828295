/*
 * An ObservableCollection that changes many items at once. Each range method edits the inner list
 * directly, so no per-item events fire, and then it raises the Count and indexer notifications and
 * a single Reset. Example: AddRange of three items gives one Reset instead of three Add events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace McKM.UI
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            // Nothing is raised until all items are in, so listeners see the complete set on
            // Reset.
            foreach (T i in collection)
                Items.Add(i);

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            // Each element removes its first equal match, and elements not in the collection are
            // skipped; the events are raised either way.
            foreach (T i in collection)
                Items.Remove(i);

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces the whole content, not a matching entry, so afterwards the collection holds
        /// only this item.
        /// </summary>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            // The null check comes before Clear, so a null argument leaves the contents unchanged.
            if (collection == null)
                throw new ArgumentNullException("collection");

            Items.Clear();
            foreach (T i in collection)
                Items.Add(i);

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        public ObservableRangeCollection() : base() { }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }
    }
}
