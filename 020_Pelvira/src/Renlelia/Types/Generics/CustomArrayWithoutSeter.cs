/*
 * Read-only indexed collection base: a subclass supplies only getValue and Count, and indexing,
 * enumeration and CopyTo are all built on those two members. The nested enumerator keeps a
 * position and reads each element through the indexer, so it always sees current data rather than
 * a copy. Both CopyTo overloads check that the target has room for Count items from arrayIndex on,
 * then write element i to slot i + arrayIndex.
 */
namespace Renlelia.Types.Generics
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
    [Serializable]
    public abstract class CustomArrayWithoutSeter<T> : IEnumerable, IEnumerable<T>, ICollection
    {
        /// <summary>
        /// Walks the parent by index and calls its indexer on every Current read.
        /// </summary>
        private class _Enumerator : IEnumerator, System.Collections.Generic.IEnumerator<T>
        {
            private CustomArrayWithoutSeter<T> parent;
            private int index;
			
        	private _Enumerator()
        	{}
			
            public _Enumerator(CustomArrayWithoutSeter<T> parent)
            {
                this.parent = parent;
                // Position starts at -1, so the first MoveNext moves to element 0.
                Reset();
            }
            //interface IEnumerator
            public object Current { get { return parent[index]; } }
            
            //interface IEnumerator<T>
            T IEnumerator<T>.Current { get { return parent[index]; } }
            
            public void Reset()
            {
                index = -1;
            }

            public bool MoveNext()
            {
                index++;
                // Count is read again on every step, so a collection that shrinks during
                // enumeration stops earlier.
                return index < parent.Count ? true : false;
            }
			
			public void Dispose() {}
        }
		#region Indexer
        public T this[int index]
        {
            get { return getValue(index); }
        }
        
        protected abstract T getValue(int index);
        public abstract int Count { get; }
        #endregion Indexer
        #region IEnumerable

        //interface IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new _Enumerator(this);
        }
        
        //interface IEnumerable<T>
        public virtual IEnumerator<T> GetEnumerator()
        {
            // The cast succeeds because _Enumerator also implements IEnumerator<T>.
            return (IEnumerator<T>)(this as IEnumerable).GetEnumerator();
        }
        
        public virtual bool IsReadOnly { get { return true; } }
        #endregion IEnumerable
        
        protected CustomArrayWithoutSeter() {}
        
        //interface ICollection
        public virtual bool IsSynchronized { get { return false; } }
        public virtual object SyncRoot { get { return null; } }
        
        public virtual void CopyTo(T[] array, int arrayIndex)
        {
        	int Count = this.Count;
            // Example: length 5, arrayIndex 3, Count 3 gives 2 free slots, fewer than 3, so it
            // throws before writing anything.
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            for (int i = 0; i < Count; ++i)
            {
                array.SetValue(getValue(i), i + arrayIndex);
            }
        }

        //interface ICollection
        public virtual void CopyTo(Array array, int arrayIndex)
        {
        	// Count is read once and kept in a local, so the check and the loop use the same
        	// value.
        	int Count = this.Count;
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            for (int i = 0; i < Count; ++i)
            {
                array.SetValue(getValue(i), i + arrayIndex);
            }
        }
    }
}
