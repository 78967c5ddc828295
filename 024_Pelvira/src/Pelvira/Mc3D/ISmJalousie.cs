/*
 * Jalousie settings on a sketch: width, height and radius as read-only variable ids, a coefficient
 * and a height type. Flags cover reversed direction, opposite side, normal to thickness and
 * stretching.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmJalousie : ISmFeature
    {
        McObjectId SketchID { get; set; }

        McObjectId WidthVarID { get; }

        McObjectId HeightVarID { get; }

        McObjectId RadiusVarID { get; }

        double Coefficient { get; set; }

        bool IsReversedDirection { get; set; }

        bool IsOppositeSide { get; set; }

        bool IsNormToThick { get; set; }

        bool IsStretching { get; set; }

        SheetSolidHeightType HeightType { get; set; }
    }
}
