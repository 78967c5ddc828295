/*
 * Implements a set on top of a Dictionary: the keys are the members and every value is null.
 * Adding, removing, lookup and counting all go to that dictionary, so the dictionary's equality
 * comparer decides which items count as the same. Both enumerators walk the dictionary's key
 * collection; the generic one is reached through GetEnumeratorT.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    public partial class HashSet<T> : ICollection<T>, IEnumerable<T>, IEnumerable
    {
        public HashSet()
        {
            collection = new Dictionary<T, object>();
        }
        public HashSet(ICollection<T> collection)
        {
            this.collection = new Dictionary<T, object>();
            // Starts as null so the finally block disposes the enumerator only if one was
            // obtained.
            IEnumerator<T> t = null;
            try
            {
                t = collection.GetEnumerator();
                while (t.MoveNext())
                {
                    T item = t.Current;
                    // Duplicates in the source collapse, since Add overwrites an existing key.
                    Add(item);
                }
            }
            finally
            {
                if (t != null)
                    t.Dispose();
            }
        }
        public HashSet(IEqualityComparer<T> comparer)
        {
            // This comparer, not the default, decides which items count as duplicates.
            collection = new Dictionary<T, object>(comparer);
        }

        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator temp = collection.Keys.GetEnumerator();
            return temp;
        }

        public virtual void Add(T item)
        {
            // Assigning through the indexer, unlike Dictionary.Add, does not throw on a repeat:
            // adding 3 twice leaves Count at 1.
            collection[item] = null;
        }

        public virtual void Clear()
        {
            collection.Clear();
        }

        public virtual bool Contains(T item)
        {
            bool temp = collection.ContainsKey(item);
            return temp;
        }

        public virtual void CopyTo(T[] dest, int arrayIndex)
        {
            collection.Keys.CopyTo(dest, arrayIndex);
        }

        public virtual int Count
        {
            get
            {
                return collection.Count;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual bool Remove(T item)
        {
            bool temp = collection.Remove(item);
            return temp;
        }

        public virtual System.Collections.Generic.IEnumerator<T> GetEnumeratorT()
        {
            System.Collections.Generic.IEnumerator<T> temp = collection.Keys.GetEnumerator() as IEnumerator<T>;
            return temp;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.GetEnumeratorT();
        }
    }
}
