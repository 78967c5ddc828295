using System;
using System.Linq;
using Pelvira.Geometry;
using Xunit;

namespace Geometry.Tests
{
	public class CurveTests
	{
		private static readonly Tolerance Tol = new Tolerance(1e-9);

		[Fact]
		public void ArcsAndLinesIntersect()
		{
			CircArc3d circle = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, 5);
			int n;
			Point3d p1, p2;
			Assert.True(circle.IntersectWith(new Line3d(new Point3d(0, 3, 0), Vector3d.XAxis), out n, out p1, out p2, Tol));
			Assert.Equal(2, n);
			Assert.Equal(4, Math.Abs(p1.X), 9);
			Assert.Equal(-p1.X, p2.X, 9);
			// tangent: one point; the upper half circle misses y = -3
			Assert.True(circle.IntersectWith(new Line3d(new Point3d(0, 5, 0), Vector3d.XAxis), out n, out p1, out p2, Tol) && n == 1);
			CircArc3d upper = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, 5, 0, Math.PI);
			Assert.False(upper.IntersectWith(new LineSeg3d(new Point3d(-9, -3, 0), new Point3d(9, -3, 0)), out n, out p1, out p2, Tol));
			Assert.True(circle.IntersectWith(new CircArc3d(new Point3d(8, 0, 0), Vector3d.ZAxis, 5), out n, out p1, out p2, Tol) && n == 2);
			Assert.True(new[] { p1, p2 }.All(p => p.IsEqualTo(new Point3d(4, 3, 0), Tol) || p.IsEqualTo(new Point3d(4, -3, 0), Tol)));

			LineSeg3d a = new LineSeg3d(new Point3d(0, 0, 0), new Point3d(10, 10, 0));
			Point3d x;
			Assert.True(a.IntersectWith(new LineSeg3d(new Point3d(0, 10, 0), new Point3d(10, 0, 0)), out x, Tol) && x.IsEqualTo(new Point3d(5, 5, 0), Tol));
			Assert.False(a.IntersectWith(new LineSeg3d(new Point3d(1, 0, 0), new Point3d(11, 10, 0)), out x, Tol));
			Assert.False(a.IntersectWith(new LineSeg3d(new Point3d(0, 30, 0), new Point3d(30, 0, 0)), out x, Tol));

			// the parameters of an intersection give its point on each curve
			CurveCurveInt3d cci = new CurveCurveInt3d(upper, a, Vector3d.ZAxis, Tol);
			Assert.Equal(1, cci.NumIntPoints);
			Assert.True(upper.EvalPoint(cci.GetPointOnCurve1(0).Parameter).IsEqualTo(a.EvalPoint(cci.GetPointOnCurve2(0).Parameter), Tol));
			Assert.Equal(Math.PI / 4, cci.GetPointOnCurve1(0).Parameter, 9);
		}

		[Fact]
		public void PolylineOfLinesAndArcs()
		{
			// a bulge of 1 is a half circle turning counter-clockwise: from (0,0) to (10,0) it passes (5,-5)
			CircArc3d half = CircArc3d.MakeArcWithBulge(new Point3d(0, 0, 0), new Point3d(10, 0, 0), Vector3d.ZAxis, 1, Tol);
			Assert.True(half.MidPoint.IsEqualTo(new Point3d(5, -5, 0), Tol));

			Polyline3d pline = new Polyline3d(half);
			Assert.True(pline.AddGeometry(new LineSeg3d(new Point3d(0, 0, 0), new Point3d(10, 0, 0))));
			Assert.False(pline.AddGeometry(new LineSeg3d(new Point3d(20, 0, 0), new Point3d(30, 0, 0))));
			Assert.True(pline.IsClosed());
			Assert.Equal(10 + 5 * Math.PI, pline.Length, 9);
			Assert.True(pline.IsIn(new Point3d(5, -4, 0)) && !pline.IsIn(new Point3d(5, 1, 0)));
			Assert.Equal(SegPlType.sgArc, pline.Segments.SegType(0, Tol));

			// parts split off keep the parameters of the curve they were cut from
			LineSeg3d seg = new LineSeg3d(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
			Curve3d first, second;
			seg.GetSplitCurves(0.25, out first, out second);
			Assert.Equal(0.25, second.GetInterval().Lower, 12);
			Assert.True(second.EvalPoint(0.5).IsEqualTo(new Point3d(5, 0, 0), Tol));

			// a mirror turns the arc's bulge with the geometry; the text form reads back equal
			Polyline3d mirrored = (Polyline3d)((Polyline3d)pline.Clone()).TransformBy(Matrix3d.Mirroring(new Plane3d(Point3d.Origin, Vector3d.YAxis)));
			Assert.True(mirrored.Segments.OfType<CircArc3d>().Single().MidPoint.IsEqualTo(new Point3d(5, 5, 0), Tol));
			Assert.True(Polyline3d.CreateFromString(mirrored.SerializeToString()).IsEqualGeometry(mirrored, Tol));
			Assert.True(pline.Segments.OfType<CircArc3d>().Single().MidPoint.IsEqualTo(new Point3d(5, -5, 0), Tol));
			// projected along Z from a parallel plane onto XY the polyline keeps its arc
			Polyline3d lifted = (Polyline3d)((Polyline3d)pline.Clone()).TransformBy(Matrix3d.Displacement(new Vector3d(1, 2, 5)));
			Assert.True(((Polyline3d)lifted.Project(Plane3d.XYPlane, Vector3d.ZAxis)).IsEqualGeometry((Curve3d)pline.TransformBy(Matrix3d.Displacement(new Vector3d(1, 2, 0))), Tol));
		}

		[Fact]
		public void BoundBlocksBoundContainAndMeet()
		{
			BoundBlock box = new BoundBlock(new Point3d(0, 0, 0), new Point3d(4, 2, 1));
			Assert.True(box.Contains(new Point3d(4, 2, 1)) && !box.Contains(new Point3d(4.1, 0, 0)));
			Assert.Equal(1.0, box.DistanceTo(new Point3d(5, 1, 0.5)), 12);
			Assert.True(box.Center.IsEqualTo(new Point3d(2, 1, 0.5), Tol));

			// seen along Z only X and Y count; a gap within the tolerance is no gap
			Assert.False(box.IsDisjoint_XOY(new BoundBlock(new Point3d(1, 1, 50), new Point3d(2, 2, 60)), 0));
			Assert.True(box.IsDisjoint_XOY(new BoundBlock(new Point3d(4.5, 0, 0), new Point3d(5, 1, 0)), 0.1));
			Assert.False(box.IsDisjoint_XOY(new BoundBlock(new Point3d(4.05, 0, 0), new Point3d(5, 1, 0)), 0.1));

			// an orthogonal box stays on the world axes when turned, growing to hold the turned one
			box.TransformBy(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin));
			Assert.True(box.GetMinimumPoint().IsEqualTo(new Point3d(-2, 0, 0), Tol) && box.GetMaximumPoint().IsEqualTo(new Point3d(0, 4, 1), Tol));

			// the box of a quarter arc holds its extreme point, not only its ends
			CircArc3d arc = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, 2, -Math.PI / 4, Math.PI / 4);
			Assert.Equal(2.0, arc.OrthoBoundBlock().GetMaximumPoint().X, 12);
		}

		[Fact]
		public void LoopsWithoutAHoleListCompare()
		{
			Polyline3d outline = Polyline3d.CreateRectangle(new Point3d(0, 0, 0), new Point3d(4, 3, 0));
			Assert.True(new LocationLoops(outline, null).IsEqualTo(new LocationLoops(outline)));
		}
	}
}
