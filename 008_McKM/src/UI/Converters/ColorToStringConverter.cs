/*
 * Converts between colors and their text descriptions for WPF bindings. Convert turns either a WPF
 * media color or a System.Drawing color into a System.Drawing color and formats it with
 * IMGate.Gate.FormatColorValue. ConvertBack tries a chain of parsers in a fixed order. Each parser
 * sits in its own try block with an empty catch, so a failure falls through to the next one. If
 * none succeeds, it writes a debug message and returns McDbEntity.ByObject.
 */
using System;
using Renlelia.Gate;
using McKM.UI;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using System.Windows.Data;
using System.Windows.Media;
using Renlelia.Gate;
using System;

namespace McKM.UI.Converters;

/// <summary>
/// перевод между цветом и описанием цвета
/// </summary>
public class ColorToStringConverter : IValueConverter
{
	/// <summary>
	/// перевод цвета в строку
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		bool succeeded = false;
		System.Drawing.Color colorToConvert = System.Drawing.Color.Black;

		if (value is System.Windows.Media.Color col_Media)
		{
			System.Windows.Media.Color col = (System.Windows.Media.Color)value;
			// Alpha is carried over too, so a semi-transparent media color keeps its transparency
			// in the formatted text.
			colorToConvert = System.Drawing.Color.FromArgb(col.A, col.R, col.G, col.B);
			succeeded = true;

		}
		else if (value is System.Drawing.Color col_Dra)
		{
			colorToConvert = (System.Drawing.Color)value;
			succeeded = true;
		}

		if (succeeded)
			return IMGate.Gate.FormatColorValue(colorToConvert);

		// Null and every other type give an empty string, never null.
		return string.Empty;

	} // Convert

	/// <summary>
	/// Перевод из описания цвета в цвет
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		string sColor = String.Empty;
		if (value is string)
			sColor = (string)value;

		if (!string.IsNullOrEmpty(sColor))
		{
			try
			{
				// Space, brackets and comma all split the text and empty pieces are dropped, so
				// "Цвет 5" gives two pieces and "Цвет(10, 20, 30)" gives four.
				string[] ss = sColor.Split(new[] { ' ', '(', ')', ',' }, StringSplitOptions.RemoveEmptyEntries);

				if (ss.Length > 0 && ss[0] == "Цвет")
				{
					if (ss.Length == 2)
					{
						int num;
						if (System.Int32.TryParse(ss[1], out num))
							return McNativeGate.GetRgbByAcadColorIndex(num);
					}
					else if (ss.Length == 4)
					{
						int r;
						int g;
						int b;
						// FromArgb throws for a component outside 0..255; the empty catch then
						// passes the string on to the dictionary lookups.
						if (System.Int32.TryParse(ss[1], out r) && System.Int32.TryParse(ss[2], out g) && System.Int32.TryParse(ss[3], out b))
							return System.Drawing.Color.FromArgb(r, g, b);
					}
				}
			}
			catch { }

			// Поиск хэш-таблице по именам "стандартных" цветов сквозного проекта (PMPropGridColorDict)
			try
			{
				// Both dictionaries are searched with the whole unsplit string and before WPF
				// color names, so an entry here wins over a same-named standard color.
				if (KmPMHelper.sPMPropGridColorDict != null)
				{
					if (KmPMHelper.sPMPropGridColorDict.ContainsKey(sColor))
						return KmPMHelper.sPMPropGridColorDict[sColor];
				}
			}
			catch { }

			// Поиск в хэш-таблице цветов, под наименованиями которых они допускаются
			// в стандартах ГП (sPlmColorStdValuesDict)
			try
			{
				if (KmPMHelper.sPlmColorStdValuesDict != null)
				{
					if (KmPMHelper.sPlmColorStdValuesDict.ContainsKey(sColor))
						return KmPMHelper.sPlmColorStdValuesDict[sColor];
				}
			}
			catch { }

			try
			{
				// Handles WPF color names and hex forms such as #FF8000; unknown text throws and
				// falls through.
				System.Windows.Media.Color uiColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(sColor);

				return System.Drawing.Color.FromArgb(uiColor.A, uiColor.R, uiColor.G, uiColor.B);
			}
			catch { }

			try
			{
				return System.Drawing.ColorTranslator.FromHtml(sColor);
			}
			catch { }
		}

		McContext.DebugOutputMessage("ColorToStringConverter.ConvertBack() can't convert value to System.Drawing.Color");
		// Reached for null, non-string or empty input, and when every parser above fails.
		return McDbEntity.ByObject;

	} // ConvertBack

} // ColorToStringConverter
