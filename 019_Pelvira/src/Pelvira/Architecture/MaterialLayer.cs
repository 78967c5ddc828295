/*
 * Setters share one path: an equal value returns before MemberChanging is even raised, otherwise
 * handlers may cancel before the field is written. Hatch skips the equality check and is cloned on
 * every accepted assignment.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using Pelvira.Architecture.Materials;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Defaults: black colour, priority 1, no hatch, and width 0 unless one is given. A change is
    /// made only when no handler of MemberChanging cancels it, and is then told through
    /// PropertyChanged.
    /// </summary>
    public class MaterialLayer : INotifyPropertyChanged
    {
        public event EventHandler<TryModifyCancelEventArgs> MemberChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        IMaterial _material;
        public IMaterial Material
        {
            get { return _material; }
            set { Set(ref _material, value, nameof(Material)); }
        }

        double _width;
        public double Width
        {
            get { return _width; }
            set { Set(ref _width, value, nameof(Width)); }
        }

        /// <summary>
        /// Whether Width is a share of the object's thickness rather than a length.
        /// </summary>
        bool _widthIsRelative;
        public bool WidthIsRelative
        {
            get { return _widthIsRelative; }
            set { Set(ref _widthIsRelative, value, nameof(WidthIsRelative)); }
        }

        Color _color;
        public Color Color
        {
            get { return _color; }
            set { Set(ref _color, value, nameof(Color)); }
        }

        int _priority;
        public int Priority
        {
            get { return _priority; }
            set { Set(ref _priority, value, nameof(Priority)); }
        }

        EntityGeometry _hatch;
        public EntityGeometry Hatch
        {
            get { return _hatch; }
            set
            {
                // Hatch has no equality check, so assigning the same geometry again still raises
                // MemberChanging and PropertyChanged and stores a fresh clone.
                if (!TrySet())
                    return;
                _hatch = value == null ? null : (EntityGeometry)value.Clone();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Hatch)));
            }
        }

        bool TrySet()
        {
            var args = new TryModifyCancelEventArgs();
            MemberChanging?.Invoke(this, args);
            return !args.Cancel;
        }

        void Set<T>(ref T field, T value, string propertyName)
        {
            // Equals here is object.Equals, so value types are boxed and compared by value; with
            // no MemberChanging handlers TrySet returns true.
            if (Equals(field, value) || !TrySet())
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // copy ctor
        protected MaterialLayer(MaterialLayer layer)
        {
            // The copy goes through the setters, so the Hatch setter clones the source's hatch
            // while Material is assigned as is.
            Material = layer.Material;
            Priority = layer.Priority;
            Width = layer.Width;
            WidthIsRelative = layer.WidthIsRelative;
            Color = layer.Color;

            Hatch = layer.Hatch;
        }

        public MaterialLayer()
        {
            // Assigning 0 to a new layer equals the default and raises nothing; Color and Priority
            // do change and go through Set, though no handler can be attached yet.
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

        public object Clone()
        {
            // Returns the copy as object, so callers cast back to MaterialLayer.
            return new MaterialLayer(this);
        }

    }
}
