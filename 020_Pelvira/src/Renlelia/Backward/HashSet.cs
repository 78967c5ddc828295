/*
 * A set of distinct elements stored as the keys of a Dictionary whose values are always null, so
 * membership, removal, copying and enumeration all go straight to the dictionary's keys. Only the
 * comparer constructor sets how elements are compared; the other two use the default equality.
 */
using System;
using System.Collections.Generic;

namespace Renlelia.Backward
{
    public class HashSet<T> : ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable
    {
        private Dictionary<T, object> collection;

        public HashSet()
        {
            this.collection = new Dictionary<T, object>();
        }

        public HashSet(ICollection<T> collection)
        {
            this.collection = new Dictionary<T, object>();
            // Adding through Add means duplicates in the source collapse, so Count can come out
            // lower than the source's count.
            foreach (T item in collection)
                this.Add(item);
        }

        public HashSet(IEqualityComparer<T> comparer)
        {
            this.collection = new Dictionary<T, object>(comparer);
        }

        public void Add(T item)
        {
            // The indexer overwrites an existing key instead of throwing, so adding an element
            // twice keeps one entry; a null item throws from the dictionary.
            this.collection[item] = null;
        }

        public int Count => this.collection.Count;
        public bool IsReadOnly => false;

        public void Clear() => this.collection.Clear();
        public bool Contains(T item) => this.collection.ContainsKey(item);
        public void CopyTo(T[] array, int arrayIndex) => this.collection.Keys.CopyTo(array, arrayIndex);
        
        public bool Remove(T item) => this.collection.Remove(item);

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => this.collection.Keys.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.collection.Keys.GetEnumerator();
    }
}
