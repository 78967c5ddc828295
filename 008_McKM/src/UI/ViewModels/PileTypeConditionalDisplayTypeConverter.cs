/*
 * Converts KmPileInst.TypeConditionalDisplay values to and from strings for code that edits them
 * as text through a TypeConverter. Both directions hand the actual mapping to KmPileInst helpers
 * and fall back to the base TypeConverter when a helper rejects the input.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace McKM.UI.ViewModels
{
    public class PileTypeConditionalDisplayTypeConverter : TypeConverter
    {
        // Return whether a KmPileInst.TypeConditionalDisplay value can be converted to the specified type.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type? destinationType)
        {
            // String is the only destination reported as convertible; every other type, including
            // null, gives false.
            if (typeof(System.String) == destinationType) return true;

            return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type? sourceType)
        {
            if (typeof(System.String) == sourceType) return true;

            return false;
        }

        //  Convert the value from the given type into the KmPileInst.TypeConditionalDisplay type.
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo? culture, object value)
        {
            System.String sEnum = value as System.String;
            KmPileInst.TypeConditionalDisplay eValue;

            // A null, empty or non-string value skips the helper lookup and goes straight to the
            // base converter.
            if (!System.String.IsNullOrEmpty(sEnum) &&
                KmPileInst.TypeConditionalConvertToEnum(sEnum, out eValue))
            {
                return eValue;
            }

            return base.ConvertFrom(context, culture, value);
        }

        // When converting to System.String, return the enum
        // name instead of the enum value

        public override object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            System.String sValue;
            // All four checks must pass; otherwise a non-enum value, a non-string destination or a
            // rejected enum falls through to the base converter.
            if (value != null &&
            typeof(System.String) == destinationType &&
            value is KmPileInst.TypeConditionalDisplay &&
            KmPileInst.TypeConditionalConvertToString((KmPileInst.TypeConditionalDisplay)value, out sValue))
            {
                return sValue;
            }
           return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
