/*
 * Turns a color string into a WPF Media color: ColorToStringConverter.ConvertBack parses it into a
 * System.Drawing.Color, and its A, R, G and B channels are copied.
 */
using McKM.UI.Controls;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace McKM.UI.Converters
{
    internal class StringToMediaColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is String)
            {
                var colorConverter = new ColorToStringConverter();
                System.Drawing.Color color = (System.Drawing.Color)colorConverter.ConvertBack(value, null, null, null);
                return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            // Null and non-string values give black.
            return System.Windows.Media.Colors.Black;
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse direction ignores its input and returns System.Drawing's black.
            return System.Drawing.Color.Black;
        }
    }
}
