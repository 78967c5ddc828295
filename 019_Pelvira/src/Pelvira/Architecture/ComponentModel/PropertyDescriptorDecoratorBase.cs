/*
 * Base for descriptors that wrap another PropertyDescriptor and forward every metadata query and
 * value operation to it. A subclass overrides only what it changes. The base PropertyDescriptor is
 * given only a name and no attributes, so all metadata comes from these overrides and not from the
 * base class.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.ComponentModel
{
    /// <summary>
    /// A property descriptor that hands everything to the descriptor it decorates (_Property);
    /// derived decorators change what they need.
    /// </summary>
    internal abstract class PropertyDescriptorDecoratorBase : PropertyDescriptor
    {
        protected readonly PropertyDescriptor _Property;

        /// <summary>
        /// Keeps the wrapped descriptor's name.
        /// </summary>
        protected PropertyDescriptorDecoratorBase(PropertyDescriptor property)
            : this(property, property.Name)
        {
        }

        /// <summary>
        /// The other constructor can expose the property under a different Name, while values still
        /// go through the wrapped descriptor. The attribute array passed to the base is null.
        /// </summary>
        protected PropertyDescriptorDecoratorBase(PropertyDescriptor property, string name)
            : base(name, null)
        {
            _Property = property;
        }

        public override string Category => _Property.Category;
        public override Type ComponentType => _Property.ComponentType;
        public override bool IsReadOnly => _Property.IsReadOnly;
        public override Type PropertyType => _Property.PropertyType;
        public override TypeConverter Converter => _Property.Converter;
        /// <summary>
        /// Attributes come from the wrapped descriptor and not from the base's empty set, so
        /// attribute checks see the real property's attributes.
        /// </summary>
        public override AttributeCollection Attributes => _Property.Attributes;
        public override string DisplayName => _Property.DisplayName;
        public override string Description => _Property.Description;
        public override bool IsBrowsable => _Property.IsBrowsable;

        public override bool CanResetValue(object component) => _Property.CanResetValue(component);
        /// <summary>
        /// The component is passed through unchanged, so it must be an instance the wrapped
        /// descriptor accepts (its ComponentType).
        /// </summary>
        public override object GetValue(object component) => _Property.GetValue(component);
        public override void ResetValue(object component) => _Property.ResetValue(component);
        public override void SetValue(object component, object value) => _Property.SetValue(component, value);
        public override bool ShouldSerializeValue(object component) => _Property.ShouldSerializeValue(component);
    }
}
