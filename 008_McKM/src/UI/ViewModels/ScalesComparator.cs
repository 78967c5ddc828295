/*
 * Sorts scale values: when both arguments are strings that KmViewInstance.sTryGetScaleFromString
 * parses, their numeric scales decide the order; otherwise the inherited alphanumeric comparison
 * does.
 */
using McUnits;
using Pelvira.Wpf.Extensions;
using System.Windows.Interop;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Компаратор масштабов: сначала сравнение по числовому значению масштаба, иначе алфавитно-цифровое
    /// </summary>
    public class ScalesComparator : AlphanumComparatorFast
    {
        /// <summary>
        /// Сравнение строк масштабов
        /// </summary>
        public override int Compare(object x, object y)
        {
            string xStr = null;
            if (x is string) xStr = x as string;
            string yStr = null;
            if (y is string) yStr = y as string;
            double xDouble;
            double yDouble;
            if (KmViewInstance.sTryGetScaleFromString(xStr, out xDouble) && KmViewInstance.sTryGetScaleFromString(yStr, out yDouble))
            {
                if (Pelvira.Util.FLT(xDouble, yDouble)) return -1;
                if (Pelvira.Util.FGT(xDouble, yDouble)) return 1;
                // When neither FLT nor FGT holds, the two scales count as equal.
                return 0;
            }
            // This is reached when either value fails to parse, and the base comparer gets the
            // original objects.
            return base.Compare(x, y);
        }
    }
}
