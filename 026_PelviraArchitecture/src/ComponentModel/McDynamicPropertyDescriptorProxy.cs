/*
 * Exposes an ArchNodeMcDynamicProperty to a property grid by forwarding value access, type,
 * read-only state, display name, description, category and browsability to it. The component
 * argument the grid passes is ignored, since the wrapped property already knows its owner. For the
 * type converter, the property's own converter is preferred; failing that, a property that offers
 * standard values gets a private converter that lists them in a drop-down and still accepts free
 * text; otherwise the descriptor returns none.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ComponentModel
{
    class McDynamicPropertyDescriptorProxy : ArchNodePropertyDescriptorBase
    {
        private readonly ArchNodeMcDynamicProperty _property;

        public McDynamicPropertyDescriptorProxy(ArchNodeMcDynamicProperty property) : base(property.Name)
        {
            _property = property;
        }

        public override INodeStorage OwnerNodeStorage
        {
            get { return _property.Owner.NodeStorage; }
        }

        /// <summary>
        /// GetStandardValues is called here only to test for null; the nested converter calls it
        /// again each time the grid asks for the list or converts text.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                var converter = _property.Converter;
                if (converter != null)
                    return converter;

                if (_property.GetStandardValues() != null)
                    return new McDynamicPropertyStandardValuesTypeConverter(_property);

                return null;
            }
        }

        private class McDynamicPropertyStandardValuesTypeConverter : TypeConverter
        {
            private readonly McDynamicProperty _property;

            public McDynamicPropertyStandardValuesTypeConverter(McDynamicProperty property)
            {
                _property = property;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(_property.GetStandardValues());
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Declaring string support lets the grid accept typed text and show values as
                // text: text matching a standard value converts to that value, other text is kept
                // as typed.
                if (sourceType == typeof (string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // Text is matched against each standard value's ToString with exact,
                // case-sensitive comparison, and the first match is returned. With standard values
                // 10 and 20, "20" yields the value 20, while "25" is returned as the string "25",
                // so SetValue may receive a string rather than a value of the property's type.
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

            /// <summary>
            /// Claiming string support lets the base TypeConverter render every value with
            /// ToString.
            /// </summary>
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }
        }

        /// <summary>
        /// The component argument is ignored here and in SetValue; value access goes straight to
        /// the wrapped property.
        /// </summary>
        public override object GetValue(object component)
        {
            return _property.GetValue();
        }

        public override void SetValue(object component, object value)
        {
            _property.SetValue(value);
        }

        public override bool IsReadOnly
        {
            get
            {
                return _property.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get { return _property.PropertyType; }
        }

        public override string DisplayName
        {
            get
            {
                return _property.DisplayName;
            }
        }

        public override string Description
        {
            get
            {
                return _property.Description;
            }
        }

        public override string Category
        {
            get
            {
                return _property.Category;
            }
        }

        public override bool IsBrowsable
        {
            get
            {
                return _property.IsBrowsable;
            }
        }
    }
}
