namespace LorreVan
{
    /// <summary>
    /// The units of measure that the unit library knows.
    /// </summary>
    public enum UnitName
    {
        Undefined,
        UserDefined,
        Acre,
        Angstroms,
        Astronomical,
        CelsiusDegree,
        Centimeters,
        Decimeters,
        Degrees,
        Dekameters,
        Feet,
        Gigameters,
        Gradians,
        Gram,
        Hectometers,
        Hertz,
        Inches,
        Kelvin,
        KiloWatt,
        Kilogram,
        Kilometers,
        LightYears,
        Litre,
        Lux,
        Meters,
        Microinches,
        Microns,
        Miles,
        Millimeters,
        Mils,
        Minutes,
        Monetary,
        Nanometers,
        Ounce,
        Parsecs,
        Pound,
        Radians,
        Ratio,
        RotationsPerSecond,
        Seconds,
        TimeSecond,
        UKGallon,
        UKPint,
        USGallon,
        USPint,
        Volt,
        Watt,
        Yards
    }
}

namespace LorreVan.Units
{
    /// <summary>
    /// The dimensionality of a unit made from a unit name: a prefix-free unit is of power one.
    /// </summary>
    public static class UnitPrefix
    {
        public const int None = 1;
    }

    /// <summary>
    /// The dimensionality of a unit made from a unit name: the square of a length is an area.
    /// </summary>
    public static class DimensionalExponents
    {
        public const int Square = 2;
    }
}
