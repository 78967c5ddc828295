using System;
using System.Linq;
using Pelvira.Geometry;
using Xunit;

namespace Geometry.Tests
{
	public class ValueTypeTests
	{
		private static readonly Tolerance Tol = new Tolerance(1e-9);

		[Fact]
		public void TransformsComposeAndInvert()
		{
			Point3d p = new Point3d(1, 2, 3);
			// A quarter turn about Z through (1,0,0) takes the offset (0,2) to (-2,0), giving
			// (-1,0,3).
			Matrix3d rot = Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, new Point3d(1, 0, 0));
			Assert.True(p.TransformBy(rot).IsEqualTo(new Point3d(-1, 0, 3), Tol));
			// The displacement is applied first and the scaling second: (1,2,3) becomes (6,2,3),
			// then (12,4,6).
			Matrix3d m = Matrix3d.Displacement(new Vector3d(5, 0, 0)).PreMultiplyBy(Matrix3d.Scaling(2, Point3d.Origin));
			Assert.True(p.TransformBy(m).IsEqualTo(new Point3d(12, 4, 6), Tol));
			Assert.True((m * m.Inverse()).IsIdentity(Tol));
			Assert.True(p.TransformBy(m).TransformBy(m.Inverse()).IsEqualTo(p, Tol));
			// vectors take no translation; the row-major array keeps it in [3], [7], [11]
			Assert.True(new Vector3d(1, 0, 0).TransformBy(Matrix3d.Displacement(new Vector3d(5, 6, 7))).IsEqualTo(Vector3d.XAxis, Tol));
			Assert.Equal(new double[] { 5, 6, 7 }, new[] { 3, 7, 11 }.Select(i => Matrix3d.MakeTranslation(5, 6, 7).ToArray()[i]));
			// A zero scale cannot be inverted, and Inverse throws.
			Assert.Throws<InvalidOperationException>(() => Matrix3d.Scaling(0, Point3d.Origin).Inverse());
		}

		[Fact]
		public void CoordinateSystemsAlignAndReadBack()
		{
			Point3d o = new Point3d(1, 1, 0);
			// The axes are the world axes turned a quarter turn about Z, so they stay
			// right-handed.
			Vector3d x = Vector3d.YAxis, y = -Vector3d.XAxis, z = Vector3d.ZAxis;
			Matrix3d cs = Matrix3d.SetCoordinateSystem(o, x, y, z);
			Point3d ro = Point3d.Undefined;
			Vector3d rx = Vector3d.Undefined, ry = Vector3d.Undefined, rz = Vector3d.Undefined;
			cs.GetCoordinateSystem(ref ro, ref rx, ref ry, ref rz);
			Assert.True(ro.IsEqualTo(o) && rx.IsEqualTo(x) && ry.IsEqualTo(y) && rz.IsEqualTo(z));
			Matrix3d toLocal = Matrix3d.RecalcFromGlobalToLocalCoordinateSystem(o, x, y, z);
			// (1,3,0) lies (0,2,0) from the origin. Along local x (world Y) that is 2, and along
			// local y (world -X) it is 0.
			Assert.True(new Point3d(1, 3, 0).TransformBy(toLocal).IsEqualTo(new Point3d(2, 0, 0), Tol));
			Matrix3d align = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, o, x, y, z);
			Assert.True(align.IsEqualTo(cs, Tol) && align.IsUniscaledOrtho(Tol) && !align.IsMirroring());
			// Reversing y makes the system left-handed, which counts as mirroring.
			Assert.True(Matrix3d.SetCoordinateSystem(o, x, -y, z).IsMirroring());
			Assert.Equal(3.0, Matrix3d.Scaling(3, o).GetScale(), 9);
		}

		[Fact]
		public void AnglesAndProjectionsOfVectors()
		{
			Vector3d v = new Vector3d(1, 1, 0);
			Assert.Equal(Math.PI / 4, Vector3d.XAxis.GetAngleTo(v), 12);
			// Measured about -Z the turn runs the other way, so the angle is 2π - π/4.
			Assert.Equal(7 * Math.PI / 4, Vector3d.XAxis.GetAngleTo(v, -Vector3d.ZAxis), 12);
			Assert.True(Vector3d.XAxis.RotateBy(Math.PI / 2, Vector3d.ZAxis).IsEqualTo(Vector3d.YAxis, Tol));
			Assert.True(new Vector3d(3, 4, 5).OrthoProjectTo(Vector3d.ZAxis).IsEqualTo(new Vector3d(3, 4, 0), Tol));
			// Moving (0,0,2) along (1,0,1) until z = 0 takes t = -2, giving (-2,0,0).
			Assert.True(new Vector3d(0, 0, 2).ProjectTo(Vector3d.ZAxis, new Vector3d(1, 0, 1)).IsEqualTo(new Vector3d(-2, 0, 0), Tol));
			// (1,1,0)·(1,-1,7) = 0.
			Assert.True(v.IsParallelTo(-v) && !v.IsCodirectionalTo(-v) && v.IsPerpendicularTo(new Vector3d(1, -1, 7)));
			Vector3d perp = new Vector3d(0, 0, 3).GetPerpendicularVector();
			Assert.True(perp.IsPerpendicularTo(Vector3d.ZAxis) && Math.Abs(perp.Length - 1) < 1e-12);
			// The normal of the zero vector stays zero, and the zero vector counts as parallel to
			// nothing.
			Assert.True(Vector3d.Zero.GetNormal().IsZeroLength() && !Vector3d.Zero.IsParallelTo(v));
			Assert.True(Point3d.Unknown.IsUnknown && !Point3d.Origin.IsUnknown);
		}
	}
}
