/*
 * Abstract ICollection<T> base in which a subclass supplies the items as a list through getValues,
 * plus Add, Clear and Remove. Enumeration, Contains, Count and CopyTo all work from that list.
 * Each enumerator takes a list from getValues when it is created or reset and iterates that list,
 * while Count calls getValues again on every read. Contains and CopyTo enumerate, so they each
 * fetch a fresh list as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Renlelia.Types.Generics
{
    public abstract class CustomICollection<T> : ICollection<T>, IEnumerable
    {
        #region Indexer
        /// <summary>
        /// Steps through the list that getValues returned at the last Reset, not through the parent
        /// directly.
        /// </summary>
        private class _Enumerator : IEnumerator, System.Collections.Generic.IEnumerator<T>
        {
            private CustomICollection<T> parent;
            private int index;
            private List<T> objects;
			
        	private _Enumerator()
        	{}
			
            public _Enumerator(CustomICollection<T> parent)
            {
                this.parent = parent;
                Reset();
            }
            //interface IEnumerator
            object IEnumerator.Current { get { return objects[index]; } }
            
            //interface IEnumerator<T>
            T IEnumerator<T>.Current { get { return objects[index]; } }
            
            public void Reset()
            {
                index = -1;
                // The list is fetched here, so Reset gets any changes made since the previous
                // pass.
                objects = parent.getValues();
            }

            public bool MoveNext()
            {
                index++;
                return index < objects.Count ? true : false;
            }
			
			public void Dispose() {}
        }

        protected abstract List<T> getValues();
        #endregion Indexer

        #region ICollection
        //interface ICollection<T>
        public abstract void Add(T item);
        public abstract void Clear();
        public virtual bool Contains(T item)
        {
            // The default comparer uses IEquatable<T> when T provides it and handles null items
            // and null search values.
            EqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
            foreach (T t in this)
            {
                if (equalityComparer.Equals(t, item))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each read calls getValues, so the cost depends on how the subclass builds its list.
        /// </summary>
        public virtual int Count { get { return getValues().Count; } }
        public virtual bool IsReadOnly { get { return true; } }
        public abstract bool Remove(T item);
        #endregion ICollection

        #region IEnumerable
        //interface IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new _Enumerator(this);
        }
        
        //interface IEnumerable<T>
        public virtual IEnumerator<T> GetEnumerator()
        {
            return (IEnumerator<T>)(this as IEnumerable).GetEnumerator();
        }
        #endregion IEnumerable
        
        protected CustomICollection() {}
        
        public virtual bool IsSynchronized { get { return false; } }
        public virtual object SyncRoot { get { return null; } }
		
        //interface ICollection<T>
        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            // Example: array length 4, arrayIndex 2, Count 3 leaves 2 slots, so it throws before
            // copying.
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            // The slot is counted by hand because the items are reached through enumeration, not
            // by index.
            int i = 0;
            foreach (T t in this)
            {
                array.SetValue(t, i + arrayIndex);
                ++i;
            }
        }

        public virtual void CopyTo(Array array, int arrayIndex)
        {
            // Count and the enumeration each call getValues, so the size check and the copy can
            // see different lists.
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            int i = 0;
            foreach (T t in this)
            {
                array.SetValue(t, i + arrayIndex);
                ++i;
            }
        }
    }
}
