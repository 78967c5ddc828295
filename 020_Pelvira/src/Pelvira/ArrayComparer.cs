/*
 * Orders, compares and hashes arrays of comparable elements, so arrays can serve as sort or
 * dictionary keys; two arrays are equal when Compare returns zero.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Pelvira
{
    public sealed class ArrayComparer<T> : IComparer<T[]>, IEqualityComparer<T[]> 
        where T : IComparable
    {
        public Int32 Compare(T[] x, T[] y)
        {
            // Length decides first, so [1,2] against [1,2,3] gives -1; only arrays of equal length
            // reach the loop, which stops at the first nonzero CompareTo.
            Int32 D = x.Length - y.Length;

            for (Int32 I = 0; (D == 0) && (I < x.Length); I++)
                D = x[I].CompareTo(y[I]);

            return D;
        }

        public Boolean Equals(T[] x, T[] y)
        {
            return Compare(x, y) == 0;
        }

        public Int32 GetHashCode(T[] obj)
        {
            // Starts from the element type's hash; for each element the total is shifted left two
            // bits and that element's hash is added.
            Int32 H = typeof(T).GetHashCode();

            for (Int32 I = 0; I < obj.Length; I++)
            {
                H <<= 2;

                H += obj[I].GetHashCode();
            }

            return H;
        }
    }
}
