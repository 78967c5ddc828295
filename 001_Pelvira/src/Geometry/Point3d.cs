/*
 * Holds a 3D point as three doubles, with arithmetic against Vector3d and projection onto planes.
 * Equals and == compare coordinates exactly. IsEqualTo compares them within a distance tolerance.
 * A point whose coordinates are all NaN marks "no value". Because NaN never equals NaN, Unknown ==
 * Unknown is false, so callers must test IsUnknown instead. A native point is read as three
 * consecutive doubles and written the same way into scratch memory.
 */
using System;
using System.Globalization;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Point in 3D space (value type). The fields x, y, z are written by McSerializer.
    /// </summary>
    [Serializable]
    public partial struct Point3d : IEquatable<Point3d>
    {
        internal double x;
        internal double y;
        internal double z;

        public static readonly Point3d Origin = new Point3d(0.0, 0.0, 0.0);
        /// <summary>A point with no value (all coordinates NaN); see IsUnknown.</summary>
        public static readonly Point3d Unknown = new Point3d(double.NaN, double.NaN, double.NaN);
        /// <summary>
        /// The same value as Unknown, so IsUnknown detects both.
        /// </summary>
        public static readonly Point3d Undefined = Unknown;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point3d(double x, double y)
            : this(x, y, 0.0)
        {
        }

        /// <summary>From the array {x, y, z}; a missing z is 0.</summary>
        public Point3d(double[] xyz)
            : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0.0)
        {
        }

        /// <summary>From a native point.</summary>
        internal unsafe Point3d(McGePoint3d* p)
            : this(((double*)p)[0], ((double*)p)[1], ((double*)p)[2])
        {
        }

        /// <summary>The native point (scratch memory read by the callee at once).</summary>
        internal unsafe McGePoint3d* op_Implicit()
        {
            // Writes x, y, z in the same order as the McGePoint3d* constructor reads them back.
            double* p = (double*)Pelvira.Engine.GeScratch.Take(3);
            p[0] = x;
            p[1] = y;
            p[2] = z;
            return (McGePoint3d*)p;
        }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }

        public bool IsUnknown
        {
            // A single NaN is enough; for example, (1, NaN, 0) counts as unknown.
            get { return double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z); }
        }

        public void Set(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point3d TransformBy(Matrix3d m)
        {
            // The matrix is applied with the point on the right-hand side of the product.
            return m * this;
        }

        public double DistanceTo(Point3d p)
        {
            return (this - p).Length;
        }

        public bool IsEqualTo(Point3d p)
        {
            return IsEqualTo(p, Tolerance.Global);
        }

        public bool IsEqualTo(Point3d p, Tolerance tol)
        {
            // Tolerant comparison by distance; for example, (0,0,0) and (3,4,0) are 5 apart, so
            // they are equal only when EqualPoint is at least 5.
            return DistanceTo(p) <= tol.EqualPoint;
        }

        public Vector3d GetAsVector()
        {
            return new Vector3d(x, y, z);
        }

        public Vector3d GetVectorTo(Point3d p)
        {
            // Gives the vector from this point to p; from (1,1,0) to (4,5,0) it is (3,4,0).
            return p - this;
        }

        /// <summary>The point moved along dir onto the plane.</summary>
        public Point3d Project(Plane3d plane, Vector3d dir)
        {
            return plane.Pln.Project(this, dir);
        }

        /// <summary>The nearest point of the plane.</summary>
        public Point3d OrthoProject(Plane3d plane)
        {
            // Moving along the plane's normal gives the foot of the perpendicular.
            return plane.Pln.Project(this, plane.Normal);
        }

        public Point3d Add(Vector3d v)
        {
            return this + v;
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.x + v.m_x, p.y + v.m_y, p.z + v.m_z);
        }

        public static Point3d operator -(Point3d p, Vector3d v)
        {
            return new Point3d(p.x - v.m_x, p.y - v.m_y, p.z - v.m_z);
        }

        public static Point3d operator *(Point3d p, double f)
        {
            return new Point3d(p.x * f, p.y * f, p.z * f);
        }

        public static Point3d operator /(Point3d p, double f)
        {
            // Dividing by 0 follows IEEE rules and gives infinities, or NaN for a zero coordinate.
            return new Point3d(p.x / f, p.y / f, p.z / f);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Point3d p)
        {
            // Exact comparison with no tolerance, so values that differ only by rounding are
            // unequal.
            return x == p.x && y == p.y && z == p.z;
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d && Equals((Point3d)obj);
        }

        public override int GetHashCode()
        {
            // The multipliers mix the coordinates, so swapped points such as (1,2,0) and (2,1,0)
            // usually hash differently.
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            // The invariant culture always writes '.' as the decimal point; for example, (1.5, 2,
            // 0) prints as "(1.5,2,0)".
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", x, y, z);
        }
    }
}
