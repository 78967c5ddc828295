namespace Renlelia.Types.Generics
{
    using System;

    /// <summary>
    /// Defines two-dimensional size, generic typed; Width and Height may be computed by a
    /// subclass.
    /// </summary>
    /// <typeparam name="T">
    /// Typeparameter has limitation - it must implement
    /// <see cref="System.IComparable"/> (e.g. double, float, int etc.)
    /// </typeparam>
    [Serializable]
    public class Size<T> where T : IComparable
    {
        private T width;
        private T height;

        public virtual T Width { get { return width; } set { width = value; } }

        public virtual T Height { get { return height; } set { height = value; } }

        /// <summary>
        /// Returns string view like "Width, Height" of the stored values.
        /// </summary>
        public override string ToString()
        {
            return width + ", " + height;
        }
    }
}
