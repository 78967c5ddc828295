/*
 * Enumerations that describe slabs: how an element is embedded, the edge type, the slab kind, the
 * axis alignment and the cross-section representation. Each enumeration carries a TypeConverter
 * attribute. Property grids and other TypeDescriptor users therefore convert its values through
 * that converter instead of using the default enum text.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Slab alignment enumeration class
    /// </summary>
    [TypeConverter(typeof(SlabElementEmbeddingTypeConverter))]
    public enum SlabElementEmbeddingType
    {
        Convex,
        Concave,
        Opening
    }

    /// <summary>
    /// Slab edge type enumeration class
    /// </summary>
    [TypeConverter(typeof(SlabEdgeTypeConverter))]
    public enum SlabEdgeType
    {
        Vertical,
        Perpendicular,
        Custom
    }

    /// <summary>
    /// SlabType enumeration class
    /// </summary>
    [TypeConverter(typeof(SlabTypeConverter))]
    public enum SlabType
    {
        Floor,
        Roof,
        BaseSlab
    }

    [TypeConverter(typeof(AxisTypeConverter))]
    public enum SlabAxisAlignment
    {
        Top,
        Center,
        Bottom,
        Custom
    }

    [TypeConverter(typeof(SlabCrossSectionRepresentationConverter))]
    public enum SlabCrossSectionRepresentation
    {
        Full,
        WithoutMaterialLayers
    }
}
