using System;
using System.Globalization;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Vector in 3D space (value type). The fields m_x, m_y, m_z are written by McSerializer.
    /// </summary>
    [Serializable]
    public partial struct Vector3d : IEquatable<Vector3d>
    {
        internal double m_x;
        internal double m_y;
        internal double m_z;

        public static readonly Vector3d XAxis = new Vector3d(1.0, 0.0, 0.0);
        public static readonly Vector3d YAxis = new Vector3d(0.0, 1.0, 0.0);
        public static readonly Vector3d ZAxis = new Vector3d(0.0, 0.0, 1.0);
        /// <summary>The zero vector: callers use it as "no offset" and "no direction".</summary>
        public static readonly Vector3d Identity = new Vector3d(0.0, 0.0, 0.0);
        public static readonly Vector3d Zero = new Vector3d(0.0, 0.0, 0.0);
        /// <summary>A vector with no value yet (all coordinates NaN).</summary>
        public static readonly Vector3d Undefined = new Vector3d(double.NaN, double.NaN, double.NaN);

        public Vector3d(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        /// <summary>From the array {x, y, z}.</summary>
        internal Vector3d(double[] xyz)
            : this(xyz[0], xyz[1], xyz[2])
        {
        }

        /// <summary>From a native vector.</summary>
        internal unsafe Vector3d(McGeVector3d* v)
            : this(((double*)v)[0], ((double*)v)[1], ((double*)v)[2])
        {
        }

        /// <summary>The native vector (scratch memory read by the callee at once).</summary>
        internal unsafe McGeVector3d* op_Implicit()
        {
            double* p = (double*)Pelvira.Engine.GeScratch.Take(3);
            p[0] = m_x;
            p[1] = m_y;
            p[2] = m_z;
            return (McGeVector3d*)p;
        }

        public double X { get { return m_x; } set { m_x = value; } }
        public double Y { get { return m_y; } set { m_y = value; } }
        public double Z { get { return m_z; } set { m_z = value; } }

        public double Length { get { return Math.Sqrt(LengthSqrd); } }
        public double LengthSqrd { get { return m_x * m_x + m_y * m_y + m_z * m_z; } }
        public Vector3d Normal { get { return GetNormal(); } }
        public bool ZeroLength { get { return IsZeroLength(); } }

        public void Set(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        /// <summary>The unit vector of this direction; a zero vector stays zero.</summary>
        public Vector3d GetNormal()
        {
            return GetNormal(Tolerance.Global);
        }

        public Vector3d GetNormal(Tolerance tol)
        {
            double len = Length;
            if (len <= tol.EqualVector)
                return this;
            return new Vector3d(m_x / len, m_y / len, m_z / len);
        }

        public bool IsZeroLength()
        {
            return IsZeroLength(Tolerance.Global);
        }

        public bool IsZeroLength(Tolerance tol)
        {
            return Length <= tol.EqualVector;
        }

        public double DotProduct(Vector3d v)
        {
            return m_x * v.m_x + m_y * v.m_y + m_z * v.m_z;
        }

        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(m_y * v.m_z - m_z * v.m_y, m_z * v.m_x - m_x * v.m_z, m_x * v.m_y - m_y * v.m_x);
        }

        /// <summary>Angle to v in [0, pi].</summary>
        public double GetAngleTo(Vector3d v)
        {
            return Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        }

        /// <summary>Angle to v in [0, 2pi), counter-clockwise seen from the tip of refAxis.</summary>
        public double GetAngleTo(Vector3d v, Vector3d refAxis)
        {
            double angle = GetAngleTo(v);
            if (CrossProduct(v).DotProduct(refAxis) < 0.0)
                angle = 2.0 * Math.PI - angle;
            return angle >= 2.0 * Math.PI ? 0.0 : angle;
        }

        /// <summary>Angle in [0, 2pi) of the projection onto the plane, from the plane's X axis.</summary>
        public double AngleOnPlane(Plane3d plane)
        {
            Vector3d u, v;
            plane.GetAxes(out u, out v);
            double angle = Math.Atan2(DotProduct(v), DotProduct(u));
            return angle < 0.0 ? angle + 2.0 * Math.PI : angle;
        }

        /// <summary>A unit vector perpendicular to this one (arbitrary axis rule).</summary>
        public Vector3d GetPerpendicularVector()
        {
            Vector3d n = GetNormal();
            if (Math.Abs(n.m_x) < 1.0 / 64.0 && Math.Abs(n.m_y) < 1.0 / 64.0)
                return YAxis.CrossProduct(n).GetNormal();
            return ZAxis.CrossProduct(n).GetNormal();
        }

        /// <summary>Rotation by angle (radians) about axis, counter-clockwise seen from the axis tip.</summary>
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return this * c + k.CrossProduct(this) * s + k * (k.DotProduct(this) * (1.0 - c));
        }

        public Vector3d Negate()
        {
            return new Vector3d(-m_x, -m_y, -m_z);
        }

        public Vector3d TransformBy(Matrix3d m)
        {
            return m * this;
        }

        public Vector3d MultiplyBy(double factor)
        {
            return this * factor;
        }

        public Vector3d Add(Vector3d v)
        {
            return this + v;
        }

        /// <summary>Projection onto the plane with normal planeNormal along dir.</summary>
        public Vector3d ProjectTo(Vector3d planeNormal, Vector3d dir)
        {
            double d = dir.DotProduct(planeNormal);
            if (Math.Abs(d) <= Tolerance.Global.EqualVector)
                return this;
            return this - dir * (DotProduct(planeNormal) / d);
        }

        /// <summary>Orthogonal projection onto the plane with normal planeNormal.</summary>
        public Vector3d OrthoProjectTo(Vector3d planeNormal)
        {
            return ProjectTo(planeNormal, planeNormal);
        }

        public bool IsEqualTo(Vector3d v)
        {
            return IsEqualTo(v, Tolerance.Global);
        }

        public bool IsEqualTo(Vector3d v, Tolerance tol)
        {
            return (this - v).Length <= tol.EqualVector;
        }

        public bool IsParallelTo(Vector3d v)
        {
            return IsParallelTo(v, Tolerance.Global);
        }

        /// <summary>Both vectors non-zero and the sine of their angle within the tolerance.</summary>
        public bool IsParallelTo(Vector3d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol))
                return false;
            return GetNormal().CrossProduct(v.GetNormal()).Length <= tol.EqualVector;
        }

        public bool IsCodirectionalTo(Vector3d v)
        {
            return IsCodirectionalTo(v, Tolerance.Global);
        }

        public bool IsCodirectionalTo(Vector3d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol))
                return false;
            return (GetNormal() - v.GetNormal()).Length <= tol.EqualVector;
        }

        public bool IsPerpendicularTo(Vector3d v)
        {
            return IsPerpendicularTo(v, Tolerance.Global);
        }

        public bool IsPerpendicularTo(Vector3d v, Tolerance tol)
        {
            if (IsZeroLength(tol) || v.IsZeroLength(tol))
                return false;
            return Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= tol.EqualVector;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        }

        public static Vector3d operator -(Vector3d a)
        {
            return a.Negate();
        }

        public static Vector3d operator *(Vector3d a, double f)
        {
            return new Vector3d(a.m_x * f, a.m_y * f, a.m_z * f);
        }

        public static Vector3d operator *(double f, Vector3d a)
        {
            return a * f;
        }

        public static Vector3d operator /(Vector3d a, double f)
        {
            return new Vector3d(a.m_x / f, a.m_y / f, a.m_z / f);
        }

        public static bool operator ==(Vector3d a, Vector3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vector3d a, Vector3d b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vector3d v)
        {
            return m_x == v.m_x && m_y == v.m_y && m_z == v.m_z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3d && Equals((Vector3d)obj);
        }

        public override int GetHashCode()
        {
            return m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", m_x, m_y, m_z);
        }
    }
}
