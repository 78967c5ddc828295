using System;
using System.ComponentModel;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Slab embedded elements enumeration class
    /// </summary>
    [TypeConverter(typeof(SlabEmbeddedElementTypeConverter))]
    public enum SlabEmbeddedElementType
    {
        /// <summary>
        /// An embedded element is taken either from a drawing object or from a bare contour.
        /// </summary>
        Object,
        Contour
    }
}
