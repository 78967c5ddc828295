using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Defaults: black colour, priority 1, no hatch, and width 0 unless one is given.
    /// </summary>
    public class MaterialLayer
    {
        public ArchMaterial Material { get; set; }
        public double Width { get; set; }

        public Color Color { get; set; }
        public int Priority { get; set; }

        EntityGeometry _hatch;
        public EntityGeometry Hatch
        {
            get { return _hatch; }
            set
            {
                _hatch = value == null ? null : (EntityGeometry)value.Clone();
            }
        }

        // copy ctor
        protected MaterialLayer(MaterialLayer layer)
        {
            // Material is shared with the source layer, not copied; only Hatch is cloned, through
            // its setter.
            Material = layer.Material;
            Priority = layer.Priority;
            Width = layer.Width;
            Color = layer.Color;

            Hatch = layer.Hatch;
        }

        public MaterialLayer()
        {
            Width = 0;
            Color = Color.Black;
            Priority = 1;
            _hatch = null;
        }

        public MaterialLayer(double width)
        {
            Width = width;
            Color = Color.Black;
            Priority = 1;
            _hatch = null;
        }

        /// <summary>
        /// Returns a new layer; the copy constructor decides what is shared.
        /// </summary>
        public object Clone()
        {
            return new MaterialLayer(this);
        }

    }


    /// <summary>
    /// Add, Insert and AddRange silently ignore a null argument. An out-of-range index throws, as
    /// it does for List&lt;T&gt;.
    /// </summary>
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
                // Compares references, since MaterialLayer doesn't override equality.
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
                // Checked here so the exception names the "index" parameter.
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
