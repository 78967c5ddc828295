using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    internal partial class RepresentationItem
    {
        /// <summary>
        /// The outline of the item seen along the Z axis of the placement, in the object's own
        /// coordinates (those of its representation, which its callers take to its parent's): the
        /// profile of an extruded solid (of a clipped one, its solid's) placed by the solid's
        /// position, or, for a solid swept across that axis (an opening in a wall), the hull of its
        /// profile at both ends; or a curve. Null for other items.
        /// </summary>
        private Contour GetFootPrint(Location placement)
        {
            Contour contour = null;
            var solid = _item as IIfcExtrudedAreaSolid
                ?? (_item is IIfcBooleanResult clip ? GetExtrudedAreaSolid(clip) : null);
            if (solid != null)
            {
                Location position = solid.Position.ConvertToMc();
                contour = solid.SweptArea.GetContour()?.TransformBy(Matrix3d.Displacement(position.Translation).PostMultiplyBy(position.Lcs));
                Vector3d extrusion = solid.ExtrudedDirection.ConvertToMc(Vector3d.ZAxis).TransformBy(position.Lcs) * solid.Depth;
                if (contour != null && !extrusion.IsParallelTo(placement.Axes.Z))
                    contour = new Contour(new Polyline3d(Hull(contour.Outer.Points.Concat(contour.Outer.Points.Select(p => p + extrusion)), placement)));
            }
            else if (_item is IIfcCurve curve)
                contour = new Contour(curve.ConvertToMc());
            if (contour == null)
                return null;

            Vector3d direction = placement.Axes.Z;
            return contour.Project(new Plane3d(Point3d.Origin, direction), direction, new Tolerance(_model.XBimModel.ModelFactors.Precision));
        }

        /// <summary>The closed convex hull of points seen along the Z axis of the placement (Andrew's monotone chain).</summary>
        private static List<Point3d> Hull(IEnumerable<Point3d> points, Location placement)
        {
            Vector3d x = placement.Axes.X, y = placement.Axes.Y;
            var sorted = points.OrderBy(p => p.GetAsVector().DotProduct(x)).ThenBy(p => p.GetAsVector().DotProduct(y)).ToList();
            var hull = new List<Point3d>();
            foreach (var pass in new[] { sorted, Enumerable.Reverse(sorted).ToList() })
            {
                int start = hull.Count;
                foreach (var p in pass)
                {
                    while (hull.Count >= start + 2 && (hull[hull.Count - 1] - hull[hull.Count - 2]).CrossProduct(p - hull[hull.Count - 1]).DotProduct(placement.Axes.Z) <= 1e-9)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            hull.Add(hull[0]);
            return hull;
        }
    }
}
