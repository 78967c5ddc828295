/*
 * Maps KmPileInst.AlignmentType to strings and back for bindings, using KmPileInst's try-style
 * helpers; each direction also passes through a value that already has the target type.
 */
using System;
using System.Windows.Data;

namespace McKM.UI.Converters
{
    public class StringToPileAlignmentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Center is the result for null, for other types and for text the helper rejects, so
            // unrecognized text gives Center.
            KmPileInst.AlignmentType type = KmPileInst.AlignmentType.Center;

            if (value is KmPileInst.AlignmentType)
            {
                type = (KmPileInst.AlignmentType)value;
            }
            else if (value is String && value != null)
            {
                if (KmPileInst.AlignmentTypeConvertToEnum((String)value, out KmPileInst.AlignmentType result))
                {
                    type = result;
                }
            }

            return type;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Strings pass through unchanged; an enum value the helper cannot name, or any other
            // value, gives an empty string.
            String result = String.Empty;

            if (value is String && value != null)
            {
                result = (String)value;
            }
            else if (value is KmPileInst.AlignmentType)
            {
                if (KmPileInst.AlignmentTypeConvertToString((KmPileInst.AlignmentType)value, out String value_result))
                {
                    result = value_result;
                }
            }

            return result;
        }
    }
}
