/*
 * Both overloads end in the string one, which walks both texts with an index each: two digit runs
 * are compared as numbers, other characters one at a time by current culture, and when either text
 * ends, the one with fewer characters left comes first.
 */
using System;
using System.Collections;
using System.Globalization;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Compares texts in their natural order: runs of digits by their numbers, the rest as text
    /// ("A2" before "A10", "1.5" before "1.10"); other values by their text.
    /// </summary>
    public class AlphanumComparatorFast : IComparer
    {
        public virtual int Compare(object x, object y)
        {
            return Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture));
        }

        public static int Compare(string x, string y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped and the runs are never parsed, so runs of any
                    // length work: "007" and "7" both become "7" and tie.
                    string nx = x.Substring(si, i - si).TrimStart('0'), ny = y.Substring(sj, j - sj).TrimStart('0');
                    // A longer trimmed run is the larger number: "10" against "2" gives
                    // 2.CompareTo(1) = 1, so "A10" sorts after "A2".
                    int result = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : string.CompareOrdinal(nx, ny);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int result = string.Compare(x[i].ToString(), y[j].ToString(), StringComparison.CurrentCulture);
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
