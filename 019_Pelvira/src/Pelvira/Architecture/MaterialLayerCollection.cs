/*
 * Keeps material layers in insertion order in one private list, with index access, count, add,
 * insert, remove and enumeration; Add and Insert silently ignore a null layer.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Pelvira.Architecture
{
    public class MaterialLayerCollection : IEnumerable<MaterialLayer>
    {
        private readonly List<MaterialLayer> _items = new List<MaterialLayer>();

        public MaterialLayer this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                // Writes only when the != comparison finds a different layer, so assigning the
                // same layer does nothing; an out-of-range index throws from the list read.
                if (_items[index] != value)
                {
                    _items[index] = value;
                }
            }
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public void Add(MaterialLayer item)
        {
            if (item == null) return;

            _items.Add(item);
        }

        public void Insert(int index, MaterialLayer item)
        {
            // An index below 0 or above Count throws from List.Insert.
            if (item == null) return;

            _items.Insert(index, item);
        }
        public void Clear()
        {
            _items.Clear();
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            _items.RemoveAt(index);
        }

        public void AddRange(IEnumerable<MaterialLayer> items)
        {
            if (items == null) return;
            _items.AddRange(items);
        }

        public IEnumerator<MaterialLayer> GetEnumerator()
        {
            // Returns the list's own enumerator, so changing the collection inside a foreach
            // throws InvalidOperationException.
            return _items.GetEnumerator();
        }

        IEnumerator<MaterialLayer> IEnumerable<MaterialLayer>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
