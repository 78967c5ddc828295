/*
 * A keyed store that holds each value both in a dictionary and in an observable list. The list is
 * exposed read-only as Items, so a view can bind to it while callers change it only through Set,
 * Remove and Clear. The nested collection raises one Add or Remove event per item, carrying the
 * item and its index, followed by a Count property change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Pelvira.Architecture.Tools
{
    class ObservableDictionaryContainer<TKey, TValue>
    {
        private readonly CustomObservableCollection<TValue> _solutions = new CustomObservableCollection<TValue>();
        private readonly ReadOnlyObservableCollection<TValue> _readOnlyItems;
        private readonly IDictionary<TKey, TValue> _keyValueMap;

        public ObservableDictionaryContainer()
        {
            _readOnlyItems = new ReadOnlyObservableCollection<TValue>(_solutions);
            _keyValueMap = new Dictionary<TKey, TValue>();
        }

        public TValue GetItemBy(TKey key)
        {
            // A missing key yields default, which is null for reference types.
            return _keyValueMap.TryGetValue(key, out var result) 
                ? result 
                : default;
        }
        /// <summary>
        /// Setting an existing key replaces the map entry; its old value leaves the list and the
        /// new one is added.
        /// </summary>
        public void Set(TValue value, TKey key)
        {
            // A replaced value is removed and the new one appended at the end, so a replaced entry
            // moves to the last position in Items.
            if (_keyValueMap.TryGetValue(key, out var oldValue))
                _solutions.Remove(oldValue);
            _keyValueMap[key] = value;
            _solutions.Add(value);
        }
        public void Remove(TKey key)
        {
            // An unknown key is ignored and raises no event.
            if (_keyValueMap.TryGetValue(key, out var value))
            {
                _keyValueMap.Remove(key);
                _solutions.Remove(value);
            }
        }
        public void Clear()
        {
            _keyValueMap.Clear();
            // ClearItems is not overridden, so this raises the base collection's Reset.
            _solutions.Clear();
        }

        public ReadOnlyObservableCollection<TValue> Items => _readOnlyItems;

        class CustomObservableCollection<T> : ObservableCollection<T>
        {
            /// <summary>
            /// Unlike the base implementation, this override skips the reentrancy check and raises
            /// no "Item[]" property change, only Count.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                // The item is read before removal so the Remove event can carry it.
                var removedItem = this.Items[index];
                this.Items.RemoveAt(index);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        removedItem,
                        index));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            }

            protected override void InsertItem(int index, T item)
            {
                this.Items.Insert(index, item);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        item,
                        index));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            }
        }

    }

}
