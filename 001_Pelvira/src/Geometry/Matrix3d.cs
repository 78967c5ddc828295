/*
 * A 4x4 matrix held as sixteen doubles that transforms points and vectors and builds translations,
 * rotations, scalings, reflections and coordinate-system changes. Most operations flatten the
 * fields with ToArray into a row-major array (index row * 4 + column) and rebuild through the
 * array constructor, so the two must keep the same order. Transforms about a point come from
 * AboutPoint, and coordinate-system changes are products of SetCoordinateSystem and its Inverse.
 * == and Equals compare exactly, while IsEqualTo and IsIdentity compare within a tolerance.
 */
using System;
using System.Globalization;
using System.Text;

namespace Pelvira.Geometry
{
    /// <summary>
    /// 4x4 transformation matrix (value type), row-major: dataRC is row R, column C; the
    /// translation is in the fourth column (data14, data24, data34). A point is transformed as the
    /// column (x, y, z, 1). The fields data11..data44 are written by McSerializer.
    /// </summary>
    [Serializable]
    public partial struct Matrix3d : IEquatable<Matrix3d>
    {
        /// <summary>
        /// Declared in the order that ToArray and the array constructor use; every builder in this
        /// file leaves the fourth row at (0, 0, 0, 1).
        /// </summary>
        internal double data11, data12, data13, data14;
        internal double data21, data22, data23, data24;
        internal double data31, data32, data33, data34;
        internal double data41, data42, data43, data44;

        /// <summary>
        /// Identity is a static readonly struct, so builders like MakeTranslation work on a copy
        /// and never alter Identity itself.
        /// </summary>
        public static readonly Matrix3d Identity = new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        /// <summary>From 16 values, row by row.</summary>
        public Matrix3d(double[] values)
        {
            // Needs at least 16 elements; a shorter array throws IndexOutOfRangeException, and any
            // extra elements are ignored.
            data11 = values[0]; data12 = values[1]; data13 = values[2]; data14 = values[3];
            data21 = values[4]; data22 = values[5]; data23 = values[6]; data24 = values[7];
            data31 = values[8]; data32 = values[9]; data33 = values[10]; data34 = values[11];
            data41 = values[12]; data42 = values[13]; data43 = values[14]; data44 = values[15];
        }

        /// <summary>The 16 values, row by row.</summary>
        public double[] ToArray()
        {
            return new double[] { data11, data12, data13, data14, data21, data22, data23, data24,
                data31, data32, data33, data34, data41, data42, data43, data44 };
        }

        public double this[int row, int column]
        {
            // Uses the flat index row * 4 + column, so [1, 3] reads element 7, data24, the y
            // translation; the whole array is rebuilt to read or write one element.
            get { return ToArray()[row * 4 + column]; }
            set
            {
                double[] a = ToArray();
                a[row * 4 + column] = value;
                this = new Matrix3d(a);
            }
        }

        public Vector3d Translation
        {
            get { return new Vector3d(data14, data24, data34); }
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            // Standard row-by-column product. With points as columns, (a * b) * p equals a * (b *
            // p), so b acts first: Displacement(v) * Scaling(2, origin) scales, then moves.
            double[] l = a.ToArray(), r = b.ToArray(), m = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; k++)
                        sum += l[i * 4 + k] * r[k * 4 + j];
                    m[i * 4 + j] = sum;
                }
            return new Matrix3d(m);
        }

        public static Point3d operator *(Matrix3d m, Point3d p)
        {
            // The homogeneous weight comes from the fourth row; for the matrices this file builds
            // it is 1, and the division is skipped.
            double w = m.data41 * p.x + m.data42 * p.y + m.data43 * p.z + m.data44;
            Point3d r = new Point3d(
                m.data11 * p.x + m.data12 * p.y + m.data13 * p.z + m.data14,
                m.data21 * p.x + m.data22 * p.y + m.data23 * p.z + m.data24,
                m.data31 * p.x + m.data32 * p.y + m.data33 * p.z + m.data34);
            // A weight of 0 returns the undivided result instead of dividing by zero. Any other
            // weight projects: with an otherwise identity matrix whose fourth row is (0, 0, 1, 0),
            // the point (x, y, 2) becomes (x/2, y/2, 1).
            return w == 1.0 || w == 0.0 ? r : r / w;
        }

        public static Vector3d operator *(Matrix3d m, Vector3d v)
        {
            // Only the upper 3x3 block is applied, so vectors ignore translation and the fourth
            // row; MakeTranslation leaves a direction unchanged.
            return new Vector3d(
                m.data11 * v.m_x + m.data12 * v.m_y + m.data13 * v.m_z,
                m.data21 * v.m_x + m.data22 * v.m_y + m.data23 * v.m_z,
                m.data31 * v.m_x + m.data32 * v.m_y + m.data33 * v.m_z);
        }

        public static bool operator ==(Matrix3d a, Matrix3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Matrix3d a, Matrix3d b)
        {
            return !a.Equals(b);
        }

        /// <summary>leftSide * this.</summary>
        public Matrix3d PreMultiplyBy(Matrix3d leftSide)
        {
            // Returns a new matrix and leaves this one as it was; on points, leftSide acts after
            // this.
            return leftSide * this;
        }

        /// <summary>this * rightSide.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d rightSide)
        {
            return this * rightSide;
        }

        public static Matrix3d Displacement(Vector3d v)
        {
            return MakeTranslation(v.m_x, v.m_y, v.m_z);
        }

        public static Matrix3d MakeTranslation(Vector3d v)
        {
            return MakeTranslation(v.m_x, v.m_y, v.m_z);
        }

        public static Matrix3d MakeTranslation(double x, double y, double z)
        {
            Matrix3d m = Identity;
            m.data14 = x;
            m.data24 = y;
            m.data34 = z;
            return m;
        }

        /// <summary>Rotation by angle (radians) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            // Normalizing the axis makes a scaled axis give the same rotation; the rows are the
            // axis-angle (Rodrigues) form. For example, angle π/2 about z gives c = 0 and s = 1,
            // so the first two rows become (0, -1, 0) and (1, 0, 0), and (1,0,0) turns into
            // (0,1,0).
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1.0 - c;
            Matrix3d r = new Matrix3d(new double[]
            {
                t * k.m_x * k.m_x + c, t * k.m_x * k.m_y - s * k.m_z, t * k.m_x * k.m_z + s * k.m_y, 0,
                t * k.m_x * k.m_y + s * k.m_z, t * k.m_y * k.m_y + c, t * k.m_y * k.m_z - s * k.m_x, 0,
                t * k.m_x * k.m_z - s * k.m_y, t * k.m_y * k.m_z + s * k.m_x, t * k.m_z * k.m_z + c, 0,
                0, 0, 0, 1
            });
            return AboutPoint(r, center);
        }

        /// <summary>Uniform scaling about center.</summary>
        public static Matrix3d Scaling(double scale, Point3d center)
        {
            return AboutPoint(new Matrix3d(new double[] { scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, 1 }), center);
        }

        private static Matrix3d AboutPoint(Matrix3d m, Point3d center)
        {
            Vector3d c = center.GetAsVector();
            // The rightmost factor acts first: move the center to the origin, apply m, then move
            // back. Scaling by 2 about (1,0,0) takes (2,0,0) to (1,0,0), then to (2,0,0), then to
            // (3,0,0).
            return Displacement(c) * m * Displacement(-c);
        }

        /// <summary>The matrix taking local coordinates of the system (origin, x, y, z) to world ones.</summary>
        public static Matrix3d SetCoordinateSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            // The axes become the first three columns and the origin the translation, with no
            // normalizing. A local (1,0,0) maps to origin + xAxis, and axes of length 2 also scale
            // by 2.
            return new Matrix3d(new double[]
            {
                xAxis.m_x, yAxis.m_x, zAxis.m_x, origin.x,
                xAxis.m_y, yAxis.m_y, zAxis.m_y, origin.y,
                xAxis.m_z, yAxis.m_z, zAxis.m_z, origin.z,
                0, 0, 0, 1
            });
        }

        /// <summary>Reads the system set by SetCoordinateSystem back: origin and axes.</summary>
        public void GetCoordinateSystem(ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis, ref Vector3d zAxis)
        {
            origin = new Point3d(data14, data24, data34);
            xAxis = new Vector3d(data11, data21, data31);
            yAxis = new Vector3d(data12, data22, data32);
            zAxis = new Vector3d(data13, data23, data33);
        }

        /// <summary>The matrix taking the system "from" onto the system "to".</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            // The right factor acts first: the inverse takes a world point into "from" local
            // coordinates, and the "to" system maps those back out, so fromOrigin lands on
            // toOrigin. Inverse throws when the "from" axes are linearly dependent.
            return SetCoordinateSystem(toOrigin, toXAxis, toYAxis, toZAxis)
                * SetCoordinateSystem(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();
        }

        public static Matrix3d RecalcCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            return AlignCoordinateSystem(fromOrigin, fromXAxis, fromYAxis, fromZAxis, toOrigin, toXAxis, toYAxis, toZAxis);
        }

        /// <summary>World coordinates to coordinates in the system (origin, x, y, z).</summary>
        public static Matrix3d RecalcFromGlobalToLocalCoordinateSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            return SetCoordinateSystem(origin, xAxis, yAxis, zAxis).Inverse();
        }

        /// <summary>Coordinates in the system (origin, x, y, z) to world coordinates.</summary>
        public static Matrix3d RecalcFromLocalToGlobalCoordinateSystem(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            return SetCoordinateSystem(origin, xAxis, yAxis, zAxis);
        }

        /// <summary>Plane coordinates (its origin and axes) to world coordinates.</summary>
        public static Matrix3d PlaneToWorld(Plane3d plane)
        {
            // U and V become local x and y, and the normal becomes local z, so points on the plane
            // have local z = 0.
            return SetCoordinateSystem(plane.Origin, plane.DirU, plane.DirV, plane.Normal);
        }

        public static Matrix3d WorldToPlane(Plane3d plane)
        {
            return PlaneToWorld(plane).Inverse();
        }

        /// <summary>World coordinates to those of the plane through the origin with this normal.</summary>
        public static Matrix3d WorldToPlane(Vector3d normal)
        {
            return WorldToPlane(new Plane3d(Point3d.Origin, normal));
        }

        /// <summary>The reflection in the plane.</summary>
        public static Matrix3d Mirroring(Plane3d plane)
        {
            // I - 2nnᵀ reflects in the plane through the origin with normal n when n has unit
            // length; n = (0,0,1) gives diag(1, 1, -1), flipping z. AboutPoint then moves the
            // reflection to the plane's origin.
            Vector3d n = plane.Normal;
            Matrix3d r = new Matrix3d(new double[]
            {
                1 - 2 * n.m_x * n.m_x, -2 * n.m_x * n.m_y, -2 * n.m_x * n.m_z, 0,
                -2 * n.m_y * n.m_x, 1 - 2 * n.m_y * n.m_y, -2 * n.m_y * n.m_z, 0,
                -2 * n.m_z * n.m_x, -2 * n.m_z * n.m_y, 1 - 2 * n.m_z * n.m_z, 0,
                0, 0, 0, 1
            });
            return AboutPoint(r, plane.Origin);
        }

        /// <summary>The reflection in the line: a half turn about it.</summary>
        public static Matrix3d Mirroring(Line3d line)
        {
            // A rotation by π, so its 3x3 determinant is +1 and IsMirroring reports false, unlike
            // the reflection in a plane.
            return Rotation(Math.PI, line.Direction, line.PointOnLine);
        }

        /// <summary>The native matrix (scratch memory read by the callee at once).</summary>
        internal unsafe McGeMatrix3d* op_Implicit()
        {
            // Copies the values in ToArray order, so the native side sees the same row-major
            // layout that FromNative reads back.
            double* p = (double*)Pelvira.Engine.GeScratch.Take(16);
            double[] a = ToArray();
            for (int i = 0; i < 16; i++)
                p[i] = a[i];
            return (McGeMatrix3d*)p;
        }

        internal static unsafe Matrix3d FromNative(McGeMatrix3d* m)
        {
            double[] a = new double[16];
            for (int i = 0; i < 16; i++)
                a[i] = ((double*)m)[i];
            return new Matrix3d(a);
        }

        /// <summary>The transform m expressed relative to the system of basis: basis^-1 * m.</summary>
        public static Matrix3d MakeRelative(Matrix3d m, Matrix3d basis)
        {
            return basis.Inverse() * m;
        }

        public static Matrix3d Invert(Matrix3d m)
        {
            return m.Inverse();
        }

        /// <summary>The inverse (Gauss-Jordan with partial pivoting); a singular matrix throws.</summary>
        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination on a working copy: every row operation on a is repeated on
            // inv, which starts as the identity, so once a has become the identity, inv holds the
            // inverse.
            double[] a = ToArray();
            double[] inv = Identity.ToArray();
            for (int col = 0; col < 4; col++)
            {
                // Partial pivoting picks the row at or below the diagonal with the largest
                // absolute entry in this column.
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                        pivot = row;
                // The threshold is absolute; since the pivot is the largest candidate, a value
                // below it means no usable entry is left in this column.
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
                    throw new InvalidOperationException("Matrix3d: singular matrix has no inverse");
                // Rows are swapped in both arrays together to keep them in step.
                if (pivot != col)
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[col * 4 + k]; a[col * 4 + k] = a[pivot * 4 + k]; a[pivot * 4 + k] = t;
                        t = inv[col * 4 + k]; inv[col * 4 + k] = inv[pivot * 4 + k]; inv[pivot * 4 + k] = t;
                    }
                // The pivot is read before the loop, because the loop divides the pivot itself
                // down to 1.
                double d = a[col * 4 + col];
                for (int k = 0; k < 4; k++)
                {
                    a[col * 4 + k] /= d;
                    inv[col * 4 + k] /= d;
                }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col)
                        continue;
                    // Clears this column from every other row, above and below; zero factors are
                    // skipped because they would change nothing. For example,
                    // MakeTranslation(1,2,3) inverts to MakeTranslation(-1,-2,-3).
                    double f = a[row * 4 + col];
                    if (f == 0.0)
                        continue;
                    for (int k = 0; k < 4; k++)
                    {
                        a[row * 4 + k] -= f * a[col * 4 + k];
                        inv[row * 4 + k] -= f * inv[col * 4 + k];
                    }
                }
            }
            return new Matrix3d(inv);
        }

        private double Determinant3x3()
        {
            // Cofactor expansion along the first row of the upper 3x3 block; translation and the
            // fourth row don't enter.
            return data11 * (data22 * data33 - data23 * data32)
                - data12 * (data21 * data33 - data23 * data31)
                + data13 * (data21 * data32 - data22 * data31);
        }

        /// <summary>True when the matrix turns right-handed systems into left-handed ones.</summary>
        public bool IsMirroring()
        {
            // Scaling(-1, p) has determinant -1 and counts as mirroring; a flattening matrix with
            // determinant 0 does not.
            return Determinant3x3() < 0.0;
        }

        /// <summary>The largest scale factor of the axes.</summary>
        public double GetScale()
        {
            // Takes the column lengths of the 3x3 block, so signs are lost: axis scales of (1, 3,
            // -2) give 3.
            double sx = new Vector3d(data11, data21, data31).Length;
            double sy = new Vector3d(data12, data22, data32).Length;
            double sz = new Vector3d(data13, data23, data33).Length;
            return Math.Max(sx, Math.Max(sy, sz));
        }

        /// <summary>True when the axes stay perpendicular and are scaled alike.</summary>
        public bool IsUniscaledOrtho(Tolerance tol)
        {
            Vector3d vx = new Vector3d(data11, data21, data31);
            Vector3d vy = new Vector3d(data12, data22, data32);
            Vector3d vz = new Vector3d(data13, data23, data33);
            // Lengths are compared relative to len and dot products relative to len², so the test
            // behaves the same at any uniform scale; a zero-length x axis fails at once.
            double len = vx.Length;
            if (len <= tol.EqualVector)
                return false;
            if (Math.Abs(vy.Length - len) > tol.EqualVector * len || Math.Abs(vz.Length - len) > tol.EqualVector * len)
                return false;
            // Only lengths and right angles are checked, not orientation, so a plane reflection
            // passes too; Scaling(3, p) passes because all three lengths are 3 and all dot
            // products are 0.
            return Math.Abs(vx.DotProduct(vy)) <= tol.EqualVector * len * len
                && Math.Abs(vy.DotProduct(vz)) <= tol.EqualVector * len * len
                && Math.Abs(vz.DotProduct(vx)) <= tol.EqualVector * len * len;
        }

        public bool IsIdentity()
        {
            return IsIdentity(Tolerance.Global);
        }

        public bool IsIdentity(Tolerance tol)
        {
            return IsEqualTo(Identity, tol);
        }

        public bool IsEqualTo(Matrix3d m)
        {
            return IsEqualTo(m, Tolerance.Global);
        }

        /// <summary>Every element within EqualVector.</summary>
        public bool IsEqualTo(Matrix3d m, Tolerance tol)
        {
            // Uses an absolute difference per element, translation included, so large translations
            // are held to the same tolerance as rotation terms.
            double[] a = ToArray(), b = m.ToArray();
            for (int i = 0; i < 16; i++)
                if (Math.Abs(a[i] - b[i]) > tol.EqualVector)
                    return false;
            return true;
        }

        public bool Equals(Matrix3d m)
        {
            // Compares with != on doubles, so 0.0 and -0.0 count as equal, and a matrix holding
            // NaN is not equal to itself.
            double[] a = ToArray(), b = m.ToArray();
            for (int i = 0; i < 16; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix3d && Equals((Matrix3d)obj);
        }

        public override int GetHashCode()
        {
            int h = 0;
            foreach (double d in ToArray())
                h = h * 31 + d.GetHashCode();
            return h;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("(");
            double[] a = ToArray();
            // Invariant culture keeps the decimal point fixed, and rows after the first get a
            // leading comma: the identity prints as ((1,0,0,0),(0,1,0,0),(0,0,1,0),(0,0,0,1)).
            for (int r = 0; r < 4; r++)
                sb.Append(string.Format(CultureInfo.InvariantCulture, r == 0 ? "({0},{1},{2},{3})" : ",({0},{1},{2},{3})", a[r * 4], a[r * 4 + 1], a[r * 4 + 2], a[r * 4 + 3]));
            return sb.Append(")").ToString();
        }
    }
}
