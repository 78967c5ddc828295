using System;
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
	}
}
