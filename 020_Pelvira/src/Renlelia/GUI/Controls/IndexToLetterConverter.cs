/*
 * Turns a number, or text holding a whole number, into whatever Pelvira.Util.ConvertIndex returns
 * for it, and maps text back through its string overload. Convert first widens any supported
 * primitive into a ulong, then narrows it to int for the call.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Renlelia.GUI.Controls
{
    public class IndexToLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null gives a null type, whose code is TypeCode.Empty, so it reaches the default
            // branch and returns null.
            var code = Type.GetTypeCode(value?.GetType());
            ulong tempValue = 0;
            switch (code)
            {
                case TypeCode.Byte:
                    tempValue = (byte)value;
                    break;
                case TypeCode.Decimal:
                    // Decimal, double and float values lose their fraction by truncation, so 2.9
                    // becomes 2.
                    tempValue = (ulong)(decimal)value;
                    break;
                case TypeCode.Double:
                    tempValue = (ulong)(double)value;
                    break;
                case TypeCode.Int16:
                    tempValue = (ulong)(short)value;
                    break;
                case TypeCode.Int32:
                    tempValue = (ulong)(int)value;
                    break;
                case TypeCode.Int64:
                    tempValue = (ulong)(long)value;
                    break;
                case TypeCode.SByte:
                    tempValue = (ulong)(sbyte)value;
                    break;
                case TypeCode.Single:
                    tempValue = (ulong)(float)value;
                    break;
                case TypeCode.UInt16:
                    tempValue = (ushort)value;
                    break;
                case TypeCode.UInt32:
                    tempValue = (uint)value;
                    break;
                case TypeCode.UInt64:
                    tempValue = (ulong)value;
                    break;
                case TypeCode.String:
                    // Text that is not an unsigned whole number, such as "A" or "-1", is returned
                    // unchanged instead of converted.
                    var valueParsed = ulong.TryParse(value.ToString(), out tempValue);
                    if(!valueParsed)
                    {
                        return value;
                    }
                    break;
                default:
                    // Booleans, chars, dates and other types convert to null.
                    return null;
            }
            return Pelvira.Util.ConvertIndex((int)tempValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null becomes empty text, so the string overload never receives null.
            return Pelvira.Util.ConvertIndex((value?? "").ToString());
        }
    }

}
