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
	}
}
