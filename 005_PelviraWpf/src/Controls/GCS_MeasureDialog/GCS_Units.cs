namespace Pelvira.Wpf.Controls.GCS_MeasureDialog
{
    /// <summary>
    /// Units of length of the section characteristics dialog; values are stored in millimetres.
    /// </summary>
    public enum GCS_Units
    {
        eMillimeters,
        eCentimeters,
        eDecimeters,
        eMeters
    }

    /// <summary>
    /// The power of the length unit of a value: none (a plain number), length, area, volume or
    /// moment of inertia.
    /// </summary>
    public enum GCS_UnitsDegree
    {
        eNoDegree,
        eDegree1,
        eDegree2,
        eDegree3,
        eDegree4
    }

    /// <summary>
    /// Units of mass; values are stored in kilograms.
    /// </summary>
    public enum GCS_MassUnits
    {
        eKilogram,
        eTon
    }

    /// <summary>
    /// Number format of a value: fixed point ("F") or scientific ("e"), with the item's precision.
    /// </summary>
    public enum MeasureFormat
    {
        eFixed,
        eScientific
    }
}
