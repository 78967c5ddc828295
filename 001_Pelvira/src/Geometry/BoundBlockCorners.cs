using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>The corners of a box, its box along the world axes, and disjointness with a tolerance.</summary>
    public sealed unsafe partial class BoundBlock
    {
        /// <summary>The eight corners of the box.</summary>
        public Point3d[] GetCorners()
        {
            return new System.Collections.Generic.List<Point3d>(Box.Corners()).ToArray();
        }

        /// <summary>A copy of the box made orthogonal (this box stays as it is).</summary>
        public BoundBlock GetOrthogonal()
        {
            return new BoundBlock(this).MakeOrthogonal();
        }

        /// <summary>True when the boxes do not overlap: a gap larger than the tolerance between them along some axis.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDisjoint(BoundBlock other, double tol)
        {
            if (!IsValid || (object)other == null || !other.IsValid)
                return true;
            Point3d min1 = GetMinimumPoint(), max1 = GetMaximumPoint(), min2 = other.GetMinimumPoint(), max2 = other.GetMaximumPoint();
            return min1.X > max2.X + tol || min2.X > max1.X + tol || min1.Y > max2.Y + tol || min2.Y > max1.Y + tol || min1.Z > max2.Z + tol || min2.Z > max1.Z + tol;
        }
    }
}
