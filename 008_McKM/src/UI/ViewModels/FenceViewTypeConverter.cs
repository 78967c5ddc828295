/*
 * Type converter that turns fence view type values into strings and back through KmFenceInst's
 * conversion helpers. It accepts only strings in both directions, and any value the helpers cannot
 * handle is passed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace McKM.UI.ViewModels
{
    public class FenceViewTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (typeof(string) == destinationType)
                return true;

            return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (typeof(string) == sourceType)
                return true;

            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // An empty string or a text the helper does not recognise skips the enum result and
            // falls through to the base conversion.
            if (value is string sValue &&
                !string.IsNullOrEmpty(sValue) &&
                KmFenceInst.ViewTypeConvertToEnum(sValue, out KmFenceInst.ViewType eViewType))
            {
                return eViewType;
            }

            // The base TypeConverter throws NotSupportedException for values it cannot convert, so
            // unknown texts end in an exception rather than a default enum.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The null check, target type, enum type and helper result must all hold before the
            // helper's string is returned.
            if (value != null &&
                typeof(string) == destinationType &&
                value is KmFenceInst.ViewType type &&
                KmFenceInst.ViewTypeConvertToString(type, out string sViewType))
            {
                return sViewType;
            }

            // Other targets or values fall back to the base, which gives ToString for a string
            // target and throws for other types.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
