/*
 * Turns values of one enumeration into display text and back for anything that asks a
 * TypeConverter, such as a property grid. Each subclass hands the base the two mapping functions
 * of its enumeration, and the base answers string conversions only.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace McKM.UI.Converters
{
    /// <summary>An enumeration shown as its localized text, and read back from that text.</summary>
    public class LocalizedEnumConverter<T> : TypeConverter where T : struct
    {
        private readonly Func<T, string> m_toText;
        private readonly Func<string, T> m_fromText;

        /// <summary>
        /// Protected, so only a subclass can make one, and the subclass fixes both T and the two
        /// functions.
        /// </summary>
        protected LocalizedEnumConverter(Func<T, string> toText, Func<string, T> fromText)
        {
            m_toText = toText;
            m_fromText = fromText;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A string goes to m_fromText; any other source falls to the base TypeConverter, which
            // throws NotSupportedException.
            return value is string text ? m_fromText(text) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a T asked for as a string uses m_toText; other values or destinations go to the
            // base TypeConverter.
            return value is T item && destinationType == typeof(string) ? m_toText(item) : base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>The presentation of a profile (exact, simple, schematic) and its text.</summary>
    public class PresentType_Converter : LocalizedEnumConverter<KmObject.KmPresentType>
    {
        /// <summary>
        /// Binds the base to KmObject's two text functions for KmPresentType.
        /// </summary>
        public PresentType_Converter()
            : base(KmObject.PresentTypeToString, KmObject.StringToPresentType)
        {
        }
    }

    /// <summary>The view of a plate (front, top, bottom, left, right) and its text.</summary>
    public class PlateViewType_Converter : LocalizedEnumConverter<KmPlate.OrientationType>
    {
        public PlateViewType_Converter()
            : base(KmPlate.PlateViewTypeToString, KmPlate.StringToPlateViewType)
        {
        }
    }
}
