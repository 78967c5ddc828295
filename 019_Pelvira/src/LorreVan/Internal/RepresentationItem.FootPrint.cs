using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    internal partial class RepresentationItem
    {
        /// <summary>
        /// The outline of the item seen along the Z axis of the placement, in the object's own
        /// coordinates (those of its representation, which its callers take to its parent's): the
        /// profile of an extruded solid (of a clipped one, its solid's), or a curve. Null for other
        /// items.
        /// </summary>
        private Contour GetFootPrint(Location placement)
        {
            Contour contour = null;
            var solid = _item as IIfcExtrudedAreaSolid
                ?? (_item is IIfcBooleanResult clip ? GetExtrudedAreaSolid(clip) : null);
            if (solid != null)
                contour = solid.SweptArea.GetContour()?.TransformBy(solid.Position.ConvertToMc());
            else if (_item is IIfcCurve curve)
                contour = new Contour(curve.ConvertToMc());
            if (contour == null)
                return null;

            Vector3d direction = placement.Axes.Z;
            return contour.Project(new Plane3d(Point3d.Origin, direction), direction, new Tolerance(_model.XBimModel.ModelFactors.Precision));
        }
    }
}
