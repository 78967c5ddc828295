namespace Pelvira.BimAccess
{
    /// <summary>
    /// Values are fixed integers that cross the native boundary, so renumbering or inserting
    /// members changes stored and exchanged meaning.
    /// </summary>
    public enum IfcCommonType
    {
        IfcDefault = 0,
        IfcBuilding = 1,
        IfcColumn = 2,
        IfcDoor = 3,
        IfcProject = 4,
        IfcRoof = 5,
        IfcSite = 6,
        IfcSlab = 7,
        IfcSpace = 8,
        IfcStair = 9,
        IfcStorey = 10,
        IfcWall = 11,
        IfcWindow = 12,
        IfcRamp = 13,
        /// <summary>Any element that none of the other kinds names.</summary>
        IfcOther = 14
    }
}
