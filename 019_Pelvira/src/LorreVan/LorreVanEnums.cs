using System;

namespace LorreVan
{
    /// <summary>
    /// What a space boundary bounds the space with.
    /// </summary>
    public enum SpaceBoundaryType
    {
        Unknown,
        Wall,
        Floor,
        Ceiling,
        Door
    }

    /// <summary>
    /// What lies on the other side of a space boundary.
    /// </summary>
    public enum SpaceBoundaryOtherSideIs
    {
        Unknown,
        Other
    }

    /// <summary>
    /// How a wall's material layers lie against its axis.
    /// </summary>
    public enum MaterialJustify
    {
        Left,
        Center,
        Right,
        FromBaseline
    }

    /// <summary>
    /// Whether a material layer is a solid layer or an air gap.
    /// </summary>
    public enum MaterialLayerType
    {
        Solid,
        VentilatedAirGap,
        UnventilatedAirGap,
        NotAir = Solid,
        Layer = Solid
    }

    /// <summary>
    /// The kind of a property set of an object.
    /// </summary>
    public enum PropertySetCategory
    {
        PropertySet,
        ElementQuantity,
        PredefinedPropertySet
    }

    /// <summary>
    /// The direction of an arc; Positive is counter-clockwise.
    /// </summary>
    public enum CircleDirection
    {
        ClockWise,
        CounterClockWise,
        Positive = CounterClockWise
    }

    /// <summary>
    /// Environment classes of a room by the electrical installation code (PUE-7); a room may have several.
    /// </summary>
    [Flags]
    public enum PUE7EnvironmentTypes
    {
        Dry = 1,
        Moist = 2,
        Damp = 4,
        Wet = 8,
        Hot = 16,
        DustyConductive = 32,
        DustyUnconductive = 64,
        ChemicalOrOrganic = 128
    }

    /// <summary>
    /// Explosion hazard zone classes by the electrical installation code (PUE-7).
    /// </summary>
    public enum PUE7ExplosiveZoneCategory
    {
        I,
        Ia,
        Ib,
        Ig,
        II,
        IIa
    }

    /// <summary>
    /// Fire hazard zone classes by the electrical installation code (PUE-7).
    /// </summary>
    public enum PUE7FlameableZoneCategory
    {
        I,
        II,
        IIa,
        III
    }

    /// <summary>
    /// Fire hazard categories of rooms by NPB 105-03.
    /// </summary>
    public enum NPB105_03_SpaceCategory
    {
        A,
        B,
        V1,
        V2,
        V3,
        V4,
        G,
        D
    }

    /// <summary>
    /// Fire hazard categories of buildings by NPB 105-03.
    /// </summary>
    public enum NPB105_03_BuildingCategory
    {
        A,
        B,
        V,
        G,
        D
    }

    /// <summary>
    /// Categories of explosive mixtures (by the safe experimental maximum gap).
    /// </summary>
    public enum ExplosiveMixCategory
    {
        IIA,
        IIB,
        IIC
    }

    /// <summary>
    /// Groups of explosive mixtures (by their autoignition temperature).
    /// </summary>
    public enum ExplosiveMixGroup
    {
        T1,
        T2,
        T3,
        T4,
        T5,
        T6
    }
}
