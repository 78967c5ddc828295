using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Services;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class ServiceTests
	{
		/// <summary>
		/// A contour asked for as 003 asks for a slab's: a polyline point by point, closed by Enter,
		/// with the first point told to the caller; a rectangle by a side and its width; the way
		/// used is the one offered next; a cancelled contour is none.
		/// </summary>
		[Fact]
		public void AContourIsBuiltFromThePointsGiven()
		{
			NativeHost.Start();
			NativeHost.Output = new System.IO.StringWriter();
			NativeHost.Input = new System.IO.StringReader("0,0\n@40,0\n@0,30\n\n0,0\n10,0\n5,-4\n1,1\n");
			McContourBuilder builder = new McContourBuilder();
			Point3d first = Point3d.Origin;
			builder.FirstPointSelected += (s, e) => first = e.pt;

			LocationLoops loops = builder.BuildContour(ContourBuildMethod.Polyline);
			Assert.Equal(600.0, loops.GetArea(), 6);
			Assert.Equal(new Point3d(40, 30, 0), loops.GetBoundBlock().GetMaximumPoint());
			Assert.Equal(ContourBuildMethod.Polyline, builder.GetLastMethod());

			loops = builder.BuildContour(ContourBuildMethod.RectangleBy3Points);
			Assert.Equal(40.0, loops.GetArea(), 6);
			Assert.Equal(new Point3d(0, -4, 0), loops.GetBoundBlock().GetMinimumPoint());
			Assert.Equal(ContourBuildMethod.RectangleBy3Points, builder.GetLastMethod());

			Assert.Null(builder.BuildContour(ContourBuildMethod.Rectangle));
			Assert.Equal(new Point3d(1, 1, 0), first);
			Assert.Equal(ContourBuildMethod.RectangleBy3Points, builder.GetLastMethod());
		}

		/// <summary>
		/// Geometry cut by a closed contour as 008 cuts a bar or a view: a segment and a circle
		/// that cross it are split at the crossings and each piece goes in or out; a polyline
		/// inside goes whole; with coincident parts deleted, a segment on the contour goes nowhere.
		/// </summary>
		[Fact]
		public void GeometryCutByAContourIsSplitInsideAndOutside()
		{
			Polyline3d square = new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0) });
			square.SetClosed(true, false);
			EntityGeometry[] geometry =
			{
				new LineSeg3d(new Point3d(-5, 5, 0), new Point3d(15, 5, 0)),
				new CircArc3d(new Point3d(5, 10, 0), Vector3d.ZAxis, 3),
				new Polyline3d(new[] { new Point3d(1, 1, 0), new Point3d(2, 1, 0), new Point3d(2, 2, 0) }),
			};
			McCutter cutter = new McCutter();
			Assert.Equal(hresult.s_Ok, cutter.Cut(geometry, square));
			Assert.Equal(3, cutter.GetInnerGeometry().Count);
			Assert.Equal(12 + 3 * Math.PI, cutter.GetInnerGeometry().Sum(g => g.AsCurve().GetLength()), 6);
			Assert.Same(geometry[2], cutter.GetInnerGeometry().Last());
			Assert.Equal(3, cutter.GetOuterGeometry().Count);
			Assert.Equal(10 + 3 * Math.PI, cutter.GetOuterGeometry().Sum(g => g.AsCurve().GetLength()), 6);

			cutter = new McCutter(new CutterParameters { CreateOutside = false, DeleteCoincident = true });
			Assert.Equal(hresult.s_Ok, cutter.Cut(new EntityGeometry[] { new LineSeg3d(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), geometry[0] }, square));
			Assert.Equal(10.0, cutter.GetInnerGeometry().Single().AsCurve().GetLength(), 6);
			Assert.Empty(cutter.GetOuterGeometry());
		}

		/// <summary>
		/// Holed areas combined as 008 combines a plate's contours: two overlapping rectangles
		/// joined, cut and intersected; a rectangle inside another cuts (or, folded by Xor, makes)
		/// a hole; geometry cut by the holed area goes out where it crosses the hole.
		/// </summary>
		[Fact]
		public void HoledAreasAreJoinedCutAndIntersected()
		{
			Func<double, double, double, double, Polyline3d> rect = (x0, y0, x1, y1) =>
			{
				Polyline3d p = new Polyline3d(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0) });
				p.SetClosed(true, false);
				return p;
			};
			LocationLoops[] plate = { new LocationLoops(rect(0, 0, 10, 10)) };
			McHoledAreaCutter cutter = new McHoledAreaCutter();
			Assert.Equal(130.0, cutter.Join(plate, rect(5, 2, 15, 8)).Single().GetArea(), 6);
			Assert.Equal(70.0, cutter.Cut(plate, rect(5, 2, 15, 8)).Single().GetArea(), 6);
			Assert.Equal(30.0, cutter.Intersect(plate, rect(5, 2, 15, 8)).Single().GetArea(), 6);

			LocationLoops holed = cutter.Cut(plate, rect(2, 2, 4, 4)).Single();
			Assert.Equal(96.0, holed.GetArea(), 6);
			Assert.Equal(4.0, holed.Internal.Single().GetArea(), 6);
			Assert.Equal(96.0, cutter.Xor(cutter.Xor(new LocationLoops[0], rect(2, 2, 4, 4)), rect(0, 0, 10, 10)).Single().GetArea(), 6);

			ICollection<EntityGeometry> inner = null, outer = null;
			cutter.Cut(new EntityGeometry[] { new LineSeg3d(new Point3d(1, 3, 0), new Point3d(9, 3, 0)) }, new[] { holed }, ref outer, ref inner, new CutterParameters());
			Assert.Equal(6.0, inner.Sum(g => g.AsCurve().GetLength()), 6);
			Assert.Equal(2.0, outer.Single().AsCurve().GetLength(), 6);
		}
	}
}
