using System;
using System.ComponentModel;
using System.Globalization;

namespace Pelvira.ComponentModel
{
    /// <summary>
    /// The converter of numbers shown in the property grids (McPropertiesUnion gives it to every
    /// property of type double): a number is read with either decimal separator, and written in
    /// the culture of the grid. Written from its caller: no file held it.
    /// </summary>
    public class McDoubleConverter : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            NumberFormatInfo format = (culture ?? CultureInfo.CurrentCulture).NumberFormat;
            text = text.Trim().Replace(",", format.NumberDecimalSeparator).Replace(".", format.NumberDecimalSeparator);
            return double.Parse(text, NumberStyles.Float, format);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
                return ((double)value).ToString(culture ?? CultureInfo.CurrentCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
