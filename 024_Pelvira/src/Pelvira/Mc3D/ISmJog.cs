/*
 * Jog combines the over-segment and edge settings, adding a height type, an added material flag
 * and an elevation variable id.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.Mc3D
{
    public interface ISmJog : ISmOverSegCommon, ISmEdgeCommon, ISmCornerProcessing, ISmBendRelease, ISmFeature
    {
        SheetSolidHeightType HeightType { get; set; }

        bool AddedMaterial { get; set; }

        McObjectId ElevationVarID { get; }
    }
}
