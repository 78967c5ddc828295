/*
 * Implements a set of distinct items on top of a Dictionary whose keys are the members and whose
 * values are always null. Adding an item that is already present leaves the count unchanged.
 * Lookup, removal, copying and enumeration all use the dictionary's keys, and its comparer decides
 * equality.
 */
namespace System.Collections.Generic
{
    public partial class HashSet<T> : ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable
    {
        public virtual int Count
        {
            get { return collection.Count; }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public HashSet()
        {
            collection = new Dictionary<T, object>();
        }

        public HashSet(ICollection<T> collection)
        {
            this.collection = new Dictionary<T, object>();
            // Duplicates in the source merge, so the count can be lower than the source's count.
            foreach (T item in collection)
            {
                Add(item);
            }
        }

        public HashSet(IEqualityComparer<T> comparer)
        {
            collection = new Dictionary<T, object>(comparer);
        }

        public virtual void Add(T item)
        {
            // Indexer assignment does not throw on an existing key, unlike Dictionary.Add.
            collection[item] = null;
        }

        public virtual void Clear()
        {
            collection.Clear();
        }

        public virtual bool Contains(T item)
        {
            return collection.ContainsKey(item);
        }

        public virtual void CopyTo(T[] dest, int arrayIndex)
        {
            collection.Keys.CopyTo(dest, arrayIndex);
        }

        public virtual bool Remove(T item)
        {
            return collection.Remove(item);
        }

        public virtual IEnumerator<T> GetEnumeratorT()
        {
            return collection.Keys.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return collection.Keys.GetEnumerator();
        }
    }
}
