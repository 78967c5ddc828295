using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Pelvira.Wpf.Converters
{
    /// <summary>
    /// The converter of a property whose value is picked from a list (StandardValues, which its
    /// owner may replace): a text is the standard value that shows as it, or the text itself.
    /// </summary>
    public class StandardValuesTypeConverter : TypeConverter
    {
        public StandardValuesTypeConverter(ICollection standardValues)
        {
            StandardValues = standardValues;
        }

        public ICollection StandardValues { get; set; }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return StandardValues != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(StandardValues);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text))
                return base.ConvertFrom(context, culture, value);
            return StandardValues?.Cast<object>().FirstOrDefault(v => Convert.ToString(v, culture) == text) ?? text;
        }
    }
}
