/*
 * Keeps a set of distinct T values as the keys of the Dictionary<T, object> field collection,
 * whose values are only ever set to null. Each member forwards to that dictionary, so equality and
 * hashing come from its comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Collections.Generic {
    public partial class HashSet<T> : ICollection<T>, IEnumerable<T>, IEnumerable {
        public virtual int Count {
			get {
				int num = collection.Count;
				return num;
			}
        }

        public virtual bool IsReadOnly {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				bool result = false;
				return result;
			}
        }

        public HashSet() {
			collection = new Dictionary<T, object>();
        }

        /// <summary>
        /// Items are added one at a time through Add, so duplicates in the source collapse to a
        /// single member; this overload uses the default comparer.
        /// </summary>
        public HashSet(ICollection<T> collection) {
			this.collection = new Dictionary<T, object>();
			foreach (T current in collection) {
				Add(current);
			}
        }

        public HashSet(IEqualityComparer<T> comparer)
        {
			collection = new Dictionary<T, object>(comparer);
		}
        public virtual void Add(T item)
        {
			// Assigning through the indexer rather than calling Dictionary.Add makes adding an
			// existing item a no-op instead of an exception.
			collection[item] = null;
		}

        public virtual void Clear() {
			collection.Clear();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(T item) {
			bool result = collection.ContainsKey(item);
			return result;
        }

        /// <summary>
        /// Dictionary's Keys.CopyTo throws if dest has too little room after arrayIndex.
        /// </summary>
        public virtual void CopyTo(T[] dest, int arrayIndex) {
			collection.Keys.CopyTo(dest, arrayIndex);
		}

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Remove(T item) {
			bool result = collection.Remove(item);
			return result;
        }

        public virtual IEnumerator<T> GetEnumeratorT() {
			IEnumerator<T> result = collection.Keys.GetEnumerator();
			return result;
        }

        /// <summary>
        /// Routes the generic interface call to GetEnumeratorT, which enumerates the dictionary's
        /// keys.
        /// </summary>
        IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
			return GetEnumeratorT();
		}

        public virtual IEnumerator GetEnumerator() {
			IEnumerator result = collection.Keys.GetEnumerator();
			return result;
        }
	}
}
