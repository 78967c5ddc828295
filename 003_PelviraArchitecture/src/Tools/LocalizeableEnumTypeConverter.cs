using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.Tools
{
    /// <summary>Generic TypeConverter with autodetected Standard Values and limited capabilities of conversion from String. Ensures that Type Converter in other part of code is becoming like a single-line code Attribute.</summary>
    /// <typeparam name="T">Type of values to be converted to/from and from/to String.</typeparam>
    internal abstract class LocalizeableEnumTypeConverter<T> : TypeConverter
    {
        /// <summary>Enum and corresponding Localized Name.</summary>
        protected abstract Dictionary<T, string> LocalizedNames
        {
            get;
        }

        /// <summary>Converts Enum type T values to localized String.</summary>
        /// <param name="enumValue">Value of Enum type T to be converted to String.</param>
        /// <returns>Localized name of input value.</returns>
        public string ConvertFromEnum(T enumValue)
        {
            string result;

            // A value with no entry in LocalizedNames throws here, so every enum member needs a
            // name or GetStandardValues fails for the whole type.
            if (LocalizedNames.TryGetValue(enumValue, out result)) return result;
            else throw new NotImplementedException(string.Format("Convertion of {0}.{1} to String is not implemented.", typeof(T).Name, enumValue.ToString()));
        }

        /// <summary>Converts String to specific Enum type T value, based on localized names.</summary>
        /// <param name="enumValueName">String corresponding to Enum's Localizable Name.</param>
        /// <returns>Specified between a set of Enum's values.</returns>
        public T ConvertToEnum(string enumValueName)
        {
            // Linear search returning the first match, so two members sharing one translated name
            // always convert back to the earlier entry.
            foreach (var knownName in LocalizedNames)
                if (knownName.Value == enumValueName) return knownName.Key;

            // The argument name passed is the input string itself, not a parameter name.
            throw new ArgumentException(string.Format("Cannot convert from String \"{1}\" to type {0}.", typeof(T).Name, enumValueName), enumValueName);
        }

        /// <summary>
        /// Only strings that equal a current localized name are valid; enum values and ints are
        /// rejected even though ConvertFrom accepts ints.
        /// </summary>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            if (value is string)
                foreach (var standardValue in GetStandardValues())
                    if (value.Equals(standardValue)) return true;

            return false;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(T) || base.CanConvertTo(context, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A string goes through the localized names; an int is accepted only if it is a
            // defined member of T.
            if (value is string) return ConvertToEnum(value as string);
            else if (value is int && Enum.IsDefined(typeof(T), value)) return (T)value;
            else return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only T to string is handled here; every other pair falls to the base converter.
            if (destinationType == typeof(string) && value is T) return ConvertFromEnum((T)value);
            else return base.ConvertTo(context, culture, value, destinationType);
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        /// <summary>
        /// Exclusive, so the property grid offers only the listed names and no free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // For a non-enum T there is no list of standard values, and IsValid then fails on the
            // null collection.
            if (typeof(T).IsEnum)
            {
                // Names follow the declared order of the enum values, not the dictionary order.
                var enumValues = Enum.GetValues(typeof(T)).Cast<T>();
                var localNames = new List<string>();
                foreach (var enumValue in enumValues)
                    localNames.Add(ConvertFromEnum(enumValue));

                return new TypeConverter.StandardValuesCollection(localNames);
            }
            else return null;
        }
    }

}
