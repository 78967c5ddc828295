/*
 * Adapts caller-supplied delegates into an IEqualityComparer<T>: Equals always calls the equals
 * delegate, and GetHashCode uses the supplied hash delegate or, if none was given, the object's
 * own GetHashCode.
 */
using System;
using System.Collections.Generic;

namespace Pelvira
{
    /// <summary>
    /// Inside namespace Pelvira, this name is chosen over
    /// System.Collections.Generic.EqualityComparer&lt;T&gt;.
    /// </summary>
    public sealed class EqualityComparer<T> : IEqualityComparer<T>
    {

        private Func<T, T, Boolean> equals;
        private Func<T, Int32> getHashCode;

        public EqualityComparer(Func<T, T, Boolean> equals, Func<T, Int32> getHashCode)
        {
            if (equals == null) throw new ArgumentNullException("equals is null");
            if (getHashCode == null) throw new ArgumentNullException("getHashCode is null");

            this.equals = equals;
            this.getHashCode = getHashCode;
        }

        /// <summary>
        /// Leaves getHashCode null, so hashing falls back to obj.GetHashCode(); for hash-based
        /// collections, that hash must agree with the equals delegate.
        /// </summary>
        public EqualityComparer(Func<T, T, Boolean> equals)
        {
            if (equals == null) throw new ArgumentNullException("equals is null");

            this.equals = equals;
            this.getHashCode = null;
        }

        public Boolean Equals(T x, T y)
        {
            return equals(x, y);
        }

        public Int32 GetHashCode(T obj)
        {
            if (getHashCode == null) return obj.GetHashCode();

            return getHashCode(obj);
        }
    }
}
