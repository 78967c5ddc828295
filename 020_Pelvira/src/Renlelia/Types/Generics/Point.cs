namespace Renlelia.Types.Generics
{
    using System;

    /// <summary>
    /// Defines two-dimensional point, generic typed.
    /// </summary>
    /// <typeparam name="T">
    /// Typeparameter has limitation - it must implement
    /// <see cref="System.IComparable"/> (e.g. double, float, int etc.)
    /// </typeparam>
    [Serializable]
    public sealed class Point<T> : ICloneable, IComparable<Point<T>> where T : IComparable
    {
        private T x;
        private T y;

        /// <summary>
        /// Gets or sets first coordinate.
        /// </summary>
        public T X { get { return x; } set { x = value; } }

        /// <summary>
        /// Gets or sets second coordinate.
        /// </summary>
        public T Y { get { return y; } set { y = value; } }

        /// <summary>
        /// Creates new instance of generic point.
        /// </summary>
        public Point()
        {
            this.x = this.y = default(T);
        }

        /// <summary>
        /// Creates new instance of generic point
        /// with specified coordinate values.
        /// </summary>
        /// <param name="x">First coordinate value.</param>
        /// <param name="y">Second coordinate value.</param>
        public Point(T x, T y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Clone of the current object.
        /// It's MemberWiseClone with clone calls of member variables,
        /// which supports <see cref="System.ICloneable"/>.
        /// </summary>
        /// <returns>A clone of the current object.</returns>
        public object Clone()
        {
            // Only x is tested for ICloneable. Because x and y share type T, y is cloned as well.
            // If x is null, neither coordinate is cloned.
            if (x is ICloneable)
            {
                return new Point<T>((T)((ICloneable)x).Clone(), (T)((ICloneable)y).Clone());
            }
            else
            {
                return new Point<T>(this.x, this.y);
            }
        }

        /// <summary>
        /// Returns string view like "X, Y".
        /// </summary>
        /// <returns>String in format "X, Y".</returns>
        public override string ToString()
        {
            return ToString(',');
        }

        /// <summary>
        /// Returns string view delimited by char "X{delimiter} Y".
        /// </summary>
        /// <param name="delimiter">Delimiter.</param>
        /// <returns>String in format "X, Y".</returns>
        public string ToString(char delimiter)
        {
            // Example: X 1 and Y 2 with ';' give "1; 2".
            return x.ToString() + delimiter + " " + y;
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal
        /// to the current System.Object.
        /// </summary>
        /// <param name="obj">
        /// The object to compare with the current object.
        /// </param>
        /// <returns>
        /// <c>true </c>if the specified System.Object is equal
        /// to the current object, otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is Point<T>))
            {
                return false;
            }

            // Throws if either coordinate of this point is null, because Equals is called on the
            // other point's coordinates.
            return (obj as Point<T>).x.Equals(x) && (obj as Point<T>).y.Equals(y);
        }

        /// <summary>
        /// Determines whether two values is not equal.
        /// </summary>
        /// <param name="left">First value.</param>
        /// <param name="right">Second value.</param>
        /// <returns>
        /// <c>true</c> if first value isn't equal to second value,
        /// otherwise <c>false</c>.
        /// </returns>
        public static bool operator !=(Point<T> left, Point<T> right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether two values is equal.
        /// </summary>
        /// <param name="left">First value</param>
        /// <param name="right">Second value</param>
        /// <returns>
        /// <c>true</c> if first value is equal to second value,
        /// otherwise <c>false</c>.
        /// </returns>
        public static bool operator ==(Point<T> left, Point<T> right)
        {
            // The casts to object keep these null tests from calling this operator again and
            // recursing.
            if ((object)right == null && (object)left == null)
            {
                return true;
            }
            else if ((object)right == null || (object)left == null)
            {
                return false;
            }
            // Unreachable, since the branches above already return for any null operand.
            if ((object)right == null)
            {
                return false;
            }
            return right.x.Equals(left.x) && right.y.Equals(left.y);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // Adding the hashes gives (1,2) and (2,1) the same hash code. This is allowed, because
            // only equal points must hash alike.
            return x.GetHashCode() + y.GetHashCode();
        }

        #region IComparable<Point<T>> Members

        /// <summary>
        /// The result is reversed from the usual order: a larger other gives a positive result, so
        /// a sort using this is descending. A null other gives -1, placing it after this point.
        /// </summary>
        public int CompareTo(Point<T> other)
        {
            if ((object)other == null) return -1;
            // X is compared first, and Y only decides when the X values are equal.
            if (other.x.CompareTo(this.x) != 0)
                return other.x.CompareTo(this.x);
            if (other.y.CompareTo(this.y) != 0)
                return other.y.CompareTo(this.y);
            return 0;
        }

        #endregion
    }
}
