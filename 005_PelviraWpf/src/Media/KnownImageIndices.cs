/*
 * Names the icons of the project tree's node kinds by giving each enum member the value of a
 * McContext.Images constant, so code that picks a node's icon can use these names and cast a
 * member to int to get the image number. The enum holds no logic; its values follow those
 * constants.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Wpf.Media
{
    /// <summary>
    /// The common images (McImageService.GetCommonImage) under the names of the nodes of the
    /// project tree: the numbers of the McContext.Images they show.
    /// </summary>
    public enum KnownImageIndices
    {
        Default = McContext.Images.IMG_OBJECT,
        ProjectICon = McContext.Images.IMG_TREE_ROOT,
        SiteIcon = McContext.Images.IMG_PT_LAND,
        BuildingIcon = McContext.Images.IMG_PT_BUILDING,
        Storey = McContext.Images.IMG_FLOOR,
        FloorPlan = McContext.Images.IMG_PT_FLOOR,
        CurvedEntity = McContext.Images.IMG_PT_BORDER,
        Levels = McContext.Images.IMG_LEVEL_MARKER,
        Styles = McContext.Images.IMG_ARCHITECTURE_SETSTYLE,
        MaterialsRoot = McContext.Images.IMG_ARCH_MATERIALS,
        ReportsFolder = McContext.Images.IMG_TREE_FOLDER,
        Report = McContext.Images.IMG_TABLE,
        /// <summary>
        /// From here down, as above, every value comes straight from McContext.Images, so no number
        /// is fixed in this file and casting any member to int yields the number to pass to the
        /// image lookup.
        /// </summary>
        ARWall = McContext.Images.IMG_WALL,
        ARWindow = McContext.Images.IMG_WINDOW,
        ARDoor = McContext.Images.IMG_DOOR,
        ARColumn = McContext.Images.IMG_COLUMN,
        ARStair = McContext.Images.IMG_STAIR,
        ARRoom = McContext.Images.IMG_ROOM,
        ARSlab = McContext.Images.IMG_SLAB,
        ARRoof = McContext.Images.IMG_ROOF,
        AxisXPlane = McContext.Images.IMG_AXIS,
        AxisYPlane = McContext.Images.IMG_AXISORIENT,
        AxisXYPlane = McContext.Images.IMG_GRID,
    }
}
