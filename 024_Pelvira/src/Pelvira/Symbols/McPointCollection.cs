using System;
using System.Collections.ObjectModel;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>The points of a symbol (the trajectory of a section): each change is told to the symbol.</summary>
    public class McPointCollection : Collection<Point3d>
    {
        /// <summary>A change of the points: the index of the point added, set or removed (-1 when all were removed).</summary>
        public class McPointChangedEventArgs : EventArgs
        {
            public readonly int Index;

            internal McPointChangedEventArgs(int index)
            {
                Index = index;
            }
        }

        private readonly EventHandler<McPointChangedEventArgs> m_changed;

        public McPointCollection(EventHandler<McPointChangedEventArgs> changed)
        {
            m_changed = changed;
        }

        protected override void InsertItem(int index, Point3d item)
        {
            base.InsertItem(index, item);
            OnChanged(index);
        }

        protected override void SetItem(int index, Point3d item)
        {
            base.SetItem(index, item);
            OnChanged(index);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged(-1);
        }

        private void OnChanged(int index)
        {
            if (m_changed != null)
                m_changed(this, new McPointChangedEventArgs(index));
        }
    }
}
