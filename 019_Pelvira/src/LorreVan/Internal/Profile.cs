using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    /// <summary>
    /// Utility to work with area definition shapes
    /// </summary>
    internal static partial class Profile
    {
        /// <summary>
        /// Gets a box which bounds the area profile.
        /// IFC Coordinate System is used for the box, not actual profile
        /// </summary>
        public static BoundBlock BoundingBox(this IIfcProfileDef profile)
        {
            var contour = profile.GetContour();
            return contour != null ? contour.BoundingBox : default(BoundBlock);
        }

        /// <summary>
        /// This transformation should be applied before any other actions with profile.
        /// For example right after the outer contoure definition
        /// </summary>
        private static Matrix3d GetPosition(IIfcProfileDef profile)
        {
            // Non-parameterized profiles get no extra placement, so their curve coordinates are
            // used as is.
            Matrix3d toolPosition = Matrix3d.Identity;
            if (profile is IIfcParameterizedProfileDef)
            {
                Location csLocation =
                    GeometryConverter.ConvertToMc(((IIfcParameterizedProfileDef)profile).Position);
                // Displacement and axes are combined so the profile follows the origin and the
                // directions of its Position.
                toolPosition = Matrix3d.Displacement(csLocation.Translation);
                toolPosition = toolPosition.PostMultiplyBy(csLocation.Lcs);
            }
            return toolPosition;
        }

        public static Contour GetContour(this IIfcProfileDef profile)
        {
            var coordSystem = GetPosition(profile);
            var contour = GetContourCore(profile);
            // Null when the profile kind yields no contour.
            return contour?.TransformBy(coordSystem);
        }

        private static Contour Contour(this IIfcArbitraryClosedProfileDef profile)
        {
            Contour contour = new Contour();
            contour.Outer = GeometryConverter.ConvertToMc(profile.OuterCurve);
            if (profile is IIfcArbitraryProfileDefWithVoids)
            {
                // Each void curve becomes an inner loop of the same contour.
                foreach (var ifcCurve in (profile as IIfcArbitraryProfileDefWithVoids).InnerCurves)
                {
                    contour.Inner.Add(GeometryConverter.ConvertToMc(ifcCurve));
                }
            }
            return contour;
        }
            /// <summary>
        /// The contour of a profile in its own coordinates: an arbitrary closed profile's curves,
        /// a rectangle or a circle centred on the origin; null for other kinds of profile.
        /// </summary>
        private static Contour GetContourCore(IIfcProfileDef profile)
        {
            switch (profile)
            {
                case IIfcArbitraryClosedProfileDef arbitrary:
                    return arbitrary.Contour();
                case IIfcRectangleProfileDef rectangle:
                    double x = rectangle.XDim / 2.0, y = rectangle.YDim / 2.0;
                    var outer = Polyline3d.CreateRectangle(new Point3d(-x, -y, 0), new Point3d(x, y, 0));
                    return new Contour(outer);
                case IIfcCircleProfileDef circle:
                    return new Contour(new Polyline3d(new CircArc3d(Point3d.Origin, Vector3d.ZAxis, circle.Radius)));
                default:
                    return null;
            }
        }
    }
}
