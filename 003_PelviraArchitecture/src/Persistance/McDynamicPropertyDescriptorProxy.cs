/*
 * Presents a node's dynamic property as a property descriptor, forwarding value access, read-only
 * state, type and display metadata to the wrapped ArchNodeMcDynamicProperty. When that property
 * has no converter of its own but does supply standard values, a private converter is used that
 * lists those values while still accepting free text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Pelvira.Architecture.Persistance
{
    class McDynamicPropertyDescriptorProxy : ArchNodePropertyDescriptorBase
    {
        /// <summary>
        /// The dynamic property that every member reads from; the descriptor's name is taken from
        /// it once, in the constructor.
        /// </summary>
        private readonly ArchNodeMcDynamicProperty _property;

        public McDynamicPropertyDescriptorProxy(ArchNodeMcDynamicProperty property)
            : base(property.Name) { this._property = property; }

        /// <summary>
        /// Resolves, on each access, to the repository of the node that owns the dynamic property.
        /// </summary>
        public override IHierarchycalRepository Owner { get { return _property.Owner.NodeRepository; } }

        public override TypeConverter Converter
        {
            get
            {
                // A converter supplied by the property itself takes priority. The standard-values
                // converter is built only when the property has none and GetStandardValues returns
                // a non-null set; otherwise no converter is returned.
                TypeConverter customConverter = _property.Converter;
                if (customConverter != null) return customConverter;
                return _property.GetStandardValues() != null ?
                    (TypeConverter)new McDynamicPropertyStandardValuesTypeConverter(_property) :
                    null;
            }
        }

        /// <summary>
        /// The component argument is ignored: the value always comes from the wrapped property,
        /// whatever object the caller passes.
        /// </summary>
        public override object GetValue(object component)
        { return _property.GetValue(); }

        public override void SetValue(object component, object value)
        { _property.SetValue(value); }

        public override bool IsReadOnly { get { return _property.IsReadOnly; } }

        public override Type PropertyType { get { return _property.PropertyType; } }

        public override string DisplayName { get { return _property.DisplayName; } }

        public override string Description { get { return _property.Description; } }

        public override string Category { get { return _property.Category; } }

        public override bool IsBrowsable { get { return _property.IsBrowsable; } }

        
        /// <summary>
        /// Offers the property's standard values as a non-exclusive list, so typed text is accepted
        /// too. Text matching a standard value converts to that value; other text is kept as typed.
        /// </summary>
        private class McDynamicPropertyStandardValuesTypeConverter : TypeConverter
        {
            /// <summary>
            /// Keeping the property rather than a copy of its values means the standard values are
            /// fetched again on every call.
            /// </summary>
            private readonly McDynamicProperty _property;
            public McDynamicPropertyStandardValuesTypeConverter(McDynamicProperty property)
            { this._property = property; }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            { return true; }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            { return new StandardValuesCollection(_property.GetStandardValues()); }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // With standard values 1, 2 and 3, the text "2" returns the value 2 itself, while
                // "4" comes back as the string "4". Matching compares ToString results exactly, so
                // case and spacing count, and a null standard value never matches.
                string text = value as string;
                if (text != null)
                {
                    foreach (object standardValue in _property.GetStandardValues())
                        if (standardValue != null && standardValue.ToString() == text)
                            return standardValue;
                    return text;
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }
        }
    }
}
