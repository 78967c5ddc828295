/*
 * Converts between strings and McParametricObject.ViewType for TypeConverter callers, handing the
 * mapping both ways to KmObject's string helpers.
 */
using Pelvira.Objects;
using System;
using System.ComponentModel;

namespace McKM.UI.Converters
{
    public class ParametricViewType_Converter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (typeof(String) == destinationType)
            {
                return true;
            }

            return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (typeof(String) == sourceType)
            {
                return true;
            }

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            String strValue = value as String;

            // Null, empty and non-string input goes to the base class, which throws
            // NotSupportedException.
            if (!String.IsNullOrEmpty(strValue))
            {
                return KmObject.StringToParametricViewType(strValue);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Anything that is not a ViewType headed for string falls to the base, which turns a
            // value into a string with ToString.
            if (value != null && typeof(String) == destinationType && value is McParametricObject.ViewType)
            {
                return KmObject.ParametricViewTypeToString((McParametricObject.ViewType)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
