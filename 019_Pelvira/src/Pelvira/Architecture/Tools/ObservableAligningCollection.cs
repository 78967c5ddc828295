/*
 * Keeps an observable sequence laid out as a start group followed by an end group. End-aligned
 * items are appended at the very end. Start-aligned items are inserted just before the end group.
 * The two side lists record which group each item joined, which lets CopyFrom rebuild the same
 * layout elsewhere. Change notifications come straight from the inner ObservableCollection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Pelvira.Architecture.Tools
{
    class ObservableAligningCollection<T>: 
        IEnumerable<T>, 
        INotifyCollectionChanged
    {
        private readonly ObservableCollection<T> _observableCollection = new ObservableCollection<T>();
        private readonly List<T> _endAlignedItems = new List<T>();
        private readonly List<T> _startAlignedItems = new List<T>();

        public void AddEndAlignedItem(T item)
        {
            _endAlignedItems.Add(item);
            _observableCollection.Add(item);
        }

        public void AddStartAlignedItem(T item)
        {
            _startAlignedItems.Add(item);
            // The insert position sits just after the last start item. With 2 start items and 1
            // end item the count is 3, so the new item goes to index 3 − 1 = 2, ahead of the end
            // item.
            _observableCollection.Insert( _observableCollection.Count - _endAlignedItems.Count,item );
        }

        /// <summary>
        /// A plain Add joins the start group.
        /// </summary>
        public void Add(T item)
        {
            AddStartAlignedItem(item);
        }

        public void Clear()
        {
            // Clearing the inner collection raises its Reset event. The side lists are then
            // emptied to match.
            _observableCollection.Clear();
            _startAlignedItems.Clear();
            _endAlignedItems.Clear();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _observableCollection.CollectionChanged += value;

            remove => _observableCollection.CollectionChanged -= value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _observableCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _observableCollection.GetEnumerator();
        }

        /// <summary>
        /// Items are appended without clearing first, start group before end group. The copied
        /// start items therefore still land ahead of every end item.
        /// </summary>
        public void CopyFrom(ObservableAligningCollection<T> items)
        {
            foreach (var itemToAdd in items._startAlignedItems)
            {
                AddStartAlignedItem(itemToAdd);
            }
            foreach (var itemToAdd in items._endAlignedItems)
            {
                AddEndAlignedItem(itemToAdd);
            }
        }
    }
}
