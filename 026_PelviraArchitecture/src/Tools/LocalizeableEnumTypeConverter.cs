/*
 * Serves as the base for enum property converters: a subclass supplies a value-to-name table, and
 * conversions, validity checks and the drop-down list all come from it. Enum values become strings
 * through ConvertFromEnum, and strings come back through a reverse scan in ConvertToEnum. The
 * standard-values list converts each declared enum value in turn, so a value missing from the
 * table makes both display and the list throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Pelvira.Architecture.Tools
{
	internal abstract class LocalizeableEnumTypeConverter<T>
		: System.ComponentModel.TypeConverter
	{
		protected
		abstract
		Dictionary<T, string>
		LocalizedNames
		{
			get;
		}

		public
		string
		ConvertFromEnum(T enumValue)
		{
			string result;

			if(this.LocalizedNames.TryGetValue(enumValue, out result))
				return result;
			else
				throw new System.NotImplementedException
					(string.Format(
							"Convertion of {0}.{1} to String is not implemented."
						,	typeof(T).Name
						,	enumValue.ToString()
						)
					);

		}

		/// <summary>
		/// Matches by exact, case-sensitive string equality and returns the first key whose name
		/// matches, so two values sharing a name cannot both be parsed back.
		/// </summary>
		public
		T
		ConvertToEnum(string enumValueName)
		{
			foreach(KeyValuePair<T, string> item in this.LocalizedNames)
				if(item.Value == enumValueName)
					return item.Key;

			throw new ArgumentException(
					string.Format(
							"Cannot convert from String \"{1}\" to type {0}."
						,	typeof(T).Name
						,	enumValueName
						)
				,	enumValueName
				);
		}

		/// <summary>
		/// Only strings equal to one of the standard display names count; a boxed enum or integer
		/// yields false.
		/// </summary>
		public
		override
		bool
		IsValid(
				ITypeDescriptorContext	context
			,	object					value
			)
		{
			if(value is string)
				foreach(var item in this.GetStandardValues())
					if(value.Equals(item))
						return true;

			return false;
		}

		public
		override
		bool
		CanConvertFrom(
				ITypeDescriptorContext	context
			,	Type					sourceType
			)
		{
			return sourceType == typeof(string) ||
				base.CanConvertFrom(context, sourceType);
		}

		public
		override
		bool
		CanConvertTo(
				ITypeDescriptorContext	context
			,	Type					destinationType
			)
		{
			return destinationType == typeof(T) ||
				base.CanConvertTo(context, destinationType);
		}

		public
		override
		object
		ConvertFrom(
			ITypeDescriptorContext	context
			,	CultureInfo				culture
			,	object					value
			)
		{
			// A boxed Int32 naming a declared value is unboxed straight to T, so 2 becomes
			// SlabType.BaseSlab; undeclared numbers fall through to the base converter.
			if(value is string)
				return this.ConvertToEnum(value as string);

			else if(value is Int32 && Enum.IsDefined(typeof(T), value))
				return (T)value;

			else
				return base.ConvertFrom(context, culture, value);
		}

		public
		override
		object
		ConvertTo(
				ITypeDescriptorContext	context
			,	CultureInfo				culture
			,	object					value
			,	Type					destinationType
			)
		{
			if(destinationType == typeof(string) && value is T)
				return this.ConvertFromEnum((T)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public
		override
		bool
		GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Restricts editing to the listed names, with no free text.
		/// </summary>
		public
		override
		bool
		GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public
		override
		StandardValuesCollection
		GetStandardValues(ITypeDescriptorContext context)
		{
			if(typeof(T).IsEnum)
			{
				// Enum.GetValues orders values by their numbers, so the list follows the
				// declaration order of these enums.
				var values = Enum.GetValues(typeof(T)).Cast<T>();
				var standardValues = new List<string>();

				foreach(T value in values)
					standardValues.Add(this.ConvertFromEnum(value));

				return new StandardValuesCollection(standardValues);
			}
			else
				return null;

		}
	}
}
