/*
 * Drawing-view break contract with a fixed Guid: a target view, a line gap, a break type index,
 * input points that can only be written, shifted break lines and a transform for the cutting
 * points.
 */
using Pelvira.Geometry;
using Pelvira.Runtime;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvira.Mc3D
{
    [Guid("A081572D-F0A5-4B3D-8FB2-BB64A9B2CC5C")]
    public interface IDrawingViewBreak
    {
        McObjectId TargetDrawingViewId { get; set; }
        double GapBetweenLines { get; set; }
        int BreakTypeIndex { get; set; }
        ICollection<Point3d> SetPoints { set; }
        ICollection<EntityGeometry> GetShiftedBreakLines();
        void TransformCuttingPoints(Matrix3d tfm);
    }
}
