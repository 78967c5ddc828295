/*
 * Describes one property of a style node for a property grid. It files the property under the
 * style's name and attaches a style-property attribute built from its optional and inherited
 * flags. It can swap in a custom type converter. An inherited copy made by CloneAsInhereted is
 * read-only. On a write, the value goes through the converter first and is then handed to the base
 * descriptor with the caller's transaction.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary> Property Descriptor для свойств ноды стиля </summary>
    internal class StyleProperty : ArchNodePropertyDescriptor
    {
        readonly string _ownerStyleName;
        readonly StyleNode _ownerStyle;

        bool _isInhereted = false;
        private readonly TypeConverter _typeConverter;
        private Attribute[] _attributes;
        private bool _isOptional = true;

        public StyleProperty(StyleNode style, string propertyName, Type propertyType) : base(style.NodeStorage, propertyName, propertyType)
        {
            _ownerStyle = style;
            // The name is read only once, so Category keeps showing the name the style had when
            // this descriptor was created.
            _ownerStyleName = _ownerStyle.Name;            
        }

        public StyleProperty(StyleNode style, string propertyName, Type propertyType, TypeConverter typeConverter) : this(style, propertyName, propertyType)
        {
            _typeConverter = typeConverter;
        }

        public StyleNode Style { get { return _ownerStyle; } }

        public override AttributeCollection Attributes
        {
            get
            {
                // The attribute array is built lazily and cached until a flag change clears it.
                if (_attributes == null)
                    _attributes = new Attribute[] { new StylePropertyAttribute(_isOptional, true, IsInhereted) };

                return ExpandBaseAttributes(_attributes);
            }
        }

        public bool IsOptional
        {
            get { return _isOptional; }
            set
            {
                if (_isOptional != value)
                {
                    _isOptional = value;
                    // Clearing the cache makes the next Attributes read rebuild the attribute with
                    // the new optional flag. Setting the same value keeps the cache.
                    _attributes = null;
                }
            }
        }

        public bool IsInhereted { get { return _isInhereted; } }

        public override string Category { get { return _ownerStyleName; } }

        /// <summary>
        /// An inherited clone is always read-only. Otherwise the base descriptor decides.
        /// </summary>
        public override bool IsReadOnly { get { return _isInhereted || base.IsReadOnly; } }

        public override TypeConverter Converter
        {
            get
            {
                if (_typeConverter != null)
                    return _typeConverter;
                return base.Converter;
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the style and converter; its attribute cache is cleared
        /// so the next read rebuilds it with the inherited flag.
        /// </summary>
        public StyleProperty CloneAsInhereted()
        {
            var clone = (StyleProperty)this.MemberwiseClone();
            clone._isInhereted = true;
            clone._attributes = null;
            return clone;
        }

        protected override void SetValueCore(object component, object value, NodeStorageTransaction transaction)
        {
            var convertedVal = value;

            var converter = this.Converter;
            // The converter is asked with a null context whether it can produce the property type.
            // Only then is the value converted. Otherwise, for example with no converter, the raw
            // value goes to the base unchanged.
            if (converter != null && converter.CanConvertTo(null, this.PropertyType))
            {
                convertedVal = converter.ConvertTo(value, this.PropertyType);
            }

            base.SetValueCore(component, convertedVal, transaction);
        }
    }
}
