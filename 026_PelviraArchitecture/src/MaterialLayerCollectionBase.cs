using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture
{
    /// <summary>What changed in a collection.</summary>
    public enum CollectionChangedAction
    {
        Add,
        Remove,
        RemoveRange
    }

    /// <summary>A change of a collection: the action and the items it concerns.</summary>
    public class CollectionChangedEventArgs<T> : EventArgs
    {
        public CollectionChangedEventArgs(CollectionChangedAction action)
            : this(action, new T[0])
        {
        }

        public CollectionChangedEventArgs(CollectionChangedAction action, T item)
            : this(action, new[] { item })
        {
        }

        public CollectionChangedEventArgs(CollectionChangedAction action, IEnumerable<T> items)
        {
            ChangeAction = action;
            ChangedItems = new List<T>(items);
        }

        public CollectionChangedAction ChangeAction { get; private set; }

        public IList<T> ChangedItems { get; private set; }
    }

    /// <summary>
    /// The material layers of an object. A change is made only when no handler of MemberChanging
    /// cancels it (TrySet), and is then told through CollectionChanged.
    /// </summary>
    public abstract class MaterialLayerCollectionBase : IEnumerable<MaterialLayer>
    {
        public event EventHandler<TryModifyCancelEventArgs> MemberChanging;

        public event EventHandler<CollectionChangedEventArgs<MaterialLayer>> CollectionChanged;

        public abstract MaterialLayer this[int index] { get; set; }

        public abstract int Count { get; }

        public abstract void Add(MaterialLayer item);

        public abstract void Insert(int index, MaterialLayer item);

        public abstract void Clear();

        public abstract void RemoveAt(int index);

        public abstract void AddRange(IEnumerable<MaterialLayer> items);

        public abstract IEnumerator<MaterialLayer> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected bool TrySet()
        {
            var args = new TryModifyCancelEventArgs();
            MemberChanging?.Invoke(this, args);
            return !args.Cancel;
        }

        protected void OnCollectionChanged(CollectionChangedEventArgs<MaterialLayer> e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
