/*
 * Builds a transform that places the plane with the given normal at the point, rotating first and
 * then translating.
 */
using Pelvira.Geometry;

namespace McKM.Utilities
{
    internal static class Utils
    {
        public static Matrix3d CreateMatrixFrom(Point3d point, Vector3d normal)
        {
            var rotation = Matrix3d.WorldToPlane(normal).Inverse();
            return Matrix3d.Displacement(point.GetAsVector()) * rotation;
        }
    }
}
