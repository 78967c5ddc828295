/*
 * Stored object kind codes with explicit values: Default is 200, the others run from 670 to 680,
 * skipping 679.
 */
namespace Pelvira.DataServices
{
    /// <summary>
    /// Типы хранимых объектов.
    /// </summary>
    internal enum DbDataTypes
    {
        Default = 200,
        ObjWindow = 670,
        ObjWall = 671,
        ObjWallModifier = 672,
        ObjWallobject = 673,
        ObjObject = 674,
        ObjColumn = 675,
        ObjOpening = 676,
        ObjSlab = 677,
        ObjRoof = 678,
        ObjDoor = 680
    }
}
