/*
 * Converts doubles to and from text for WPF bindings using the current thread's culture rather
 * than the culture argument the binding passes in.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Threading;

namespace Renlelia.GUI.WPF.McPropertyGrid.Converters
{
    /// <summary>
    /// Zeigt Double Werte lokalisiert an mit culture.CurrentThread.CurrentCulture
    /// </summary>
    public class DoubleConverter : IValueConverter
    {
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The value must be a boxed double; null yields null.
                return ((double)value).ToString(Thread.CurrentThread.CurrentCulture);
            }
            else
            {
                return null;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var _val = value as string;
            // When the culture's decimal separator is a comma, dots are turned into commas first,
            // so "3.5" parses as 3.5 in such cultures. Empty or non-string input returns 0.
            if (_val != null && _val.Length > 0)
            {
                if (_val.IndexOf(".") >= 0 &&
                    Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    _val = _val.Replace(".", ",");

                }
                return Double.Parse(_val, Thread.CurrentThread.CurrentCulture);
            }
            else
                return 0d;
        }


    }

}
