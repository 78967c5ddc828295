/*
 * Formats a number as linear text with UnitUtils.Lin2Str for display and parses edited text back
 * with UnitUtils.Str2Lin. Strings pass through Convert unchanged, and errors in either direction
 * are swallowed.
 */
using System;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Units;
using System.Windows.Data;

namespace McKM.UI.Converters;

public class DoubleWithDocPrecision_Converter : IValueConverter
{
	public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
	{
		// представление
		if (value is string)
			return value;

		try
		{
			string str;
			if (
			UnitUtils.Lin2Str(System.Convert.ToDouble(value), out str, (Name)255, (Name)255, (LinearMode)(-1), -1, (LinearSuppressZero)(-1), (DisplayFormat)(-1))
			)
			{
				return str;
			}
		}
		catch
		{
		}
		// Reached when the value isn't convertible to double or Lin2Str reports failure; the raw
		// value is shown.
		return value!;

	} // Converter.Convert

	public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
	{
		// редактирование
		if (value != null)
		{
			try
			{
				double d;
				if ( value is string && UnitUtils.Str2Lin((string)value, out d, (Name)255, (Name)255) )
					return d;
				else
					return System.Convert.ToDouble(value);

			}
			catch
			{ }
		}
		return 0.0;

	} // Converter.ConvertBack

} // DoubleWithDocPrecision_Converter
