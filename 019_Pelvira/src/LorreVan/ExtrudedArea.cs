/*
 * Holds an extruded solid's profile, contour, direction, depth and placement, and rescales its
 * lengths uniformly about the world origin.
 */
using Pelvira.Geometry;
using LorreVan.Internal;

namespace LorreVan
{
    public class ExtrudedArea
    { 
        public Xbim.Ifc4.Interfaces.IIfcProfileDef SweptArea { get; set; }

        public Contour Contour { get; set; }

        public Vector3d ExtrusionDirection { get; set; }

        public double ExtrusionDepth { get; set; }

        public Location Location { get; set; }
        /// <summary>
        /// The contour, the placement origin and the depth are scaled. ExtrusionDirection and
        /// SweptArea are left unchanged, and Contour and Location must be non-null.
        /// </summary>
        public void ScaleBy(double factor)
        {
            Contour = Contour.TransformBy( Matrix3d.Scaling(factor, Point3d.Origin));
            Location.Origin *= factor;
            ExtrusionDepth *= factor;
        }
    }
}
