using System;
using System.IO;
using System.Linq;
using NetGeomExt;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace Geometry.Tests
{
	/// <summary>027's trimmed offset, loaded as the host loads it and reached through the core's Polyline3d.</summary>
	[Collection("host")]
	public class OffsetTests
	{
		/// <summary>
		/// One tolerance of 1e-6 serves both the offset requests and the point checks.
		/// </summary>
		private static readonly Tolerance Tol = new Tolerance(1e-6);

		/// <summary>Loads 027 through the core's loader, as the host stand-in does.</summary>
		internal static void LoadExtension()
		{
			// The host is started before the plug-in is loaded, and the test expects LoadPlugin to
			// return 0.
			NativeHost.Start();
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(NetGeomExtMain).Assembly.Location));
		}

		private static Polyline3d.PolylineOffsetData Offset(Polyline3d pline, double distance)
		{
			Polyline3d.PolylineOffsetData data = new Polyline3d.PolylineOffsetData
			{
				Distance = distance,
				Normal = Vector3d.ZAxis,
				Tolerance = Tol,
				ExtensionType = GeOffsetCrvExtType.eOCX_TypeD,
			};
			Assert.True(pline.GetTrimmedOffset(data));
			return data;
		}

		[Fact]
		public void RectangleOffsetsInwardAndOutward()
		{
			LoadExtension();
			Polyline3d rect = Polyline3d.CreateRectangle(new Point3d(0, 0, 0), new Point3d(10, 5, 0));

			Polyline3d inner = Offset(rect, 1).Result.Single();
			Assert.True(inner.IsClosed());
			// A 10 × 5 rectangle offset inward by 1 is 8 × 3, so its perimeter is 2 × (8 + 3) =
			// 22.
			Assert.Equal(2 * (8 + 3), inner.Length, 6);
			Assert.True(inner.Points.All(p => p.X >= 1 - 1e-6 && p.X <= 9 + 1e-6 && p.Y >= 1 - 1e-6 && p.Y <= 4 + 1e-6));

			// outward the sides are extended to meet at the corners
			Polyline3d.PolylineOffsetData outward = Offset(rect, -1);
			Polyline3d outer = outward.Result.Single();
			// Offset outward by 1 it is 12 × 7, perimeter 38. The point (-0.9, -0.9) lies inside
			// only if the corner stays square rather than rounded.
			Assert.Equal(2 * (12 + 7), outer.Length, 6);
			Assert.True(outer.IsIn(new Point3d(-0.9, -0.9, 0)) && !outer.IsIn(new Point3d(-1.1, 0, 0)));
			Assert.Equal(4, outward.ResultAssoc.Count);

			// an inward offset wider than the rectangle leaves nothing
			Assert.Empty(Offset(rect, 3).Result);
		}

		[Fact]
		public void PolylineWithArcOffsetsInwardAndOutward()
		{
			LoadExtension();
			// a closed outline of three lines and a half circle (centre (10,5), radius 5)
			Polyline3d pline = new Polyline3d();
			pline.AddGeometry(new LineSeg3d(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
			pline.AddGeometry(CircArc3d.MakeArcWithBulge(new Point3d(10, 0, 0), new Point3d(10, 10, 0), Vector3d.ZAxis, 1, Tol));
			pline.AddGeometry(new LineSeg3d(new Point3d(10, 10, 0), new Point3d(0, 10, 0)));
			pline.AddGeometry(new LineSeg3d(new Point3d(0, 10, 0), new Point3d(0, 0, 0)));
			Assert.True(pline.IsClosed() && pline.Segments.HasBulges());

			Polyline3d inner = Offset(pline, 1).Result.Single();
			// Inward, the bottom and top lines are 9 long and the left line is 8, which makes 26.
			// The half circle of radius 4 adds 4π.
			Assert.Equal(26 + 4 * Math.PI, inner.Length, 6);
			CircArc3d innerArc = inner.Segments.OfType<CircArc3d>().Single();
			Assert.Equal(4, innerArc.Radius, 9);
			Assert.True(innerArc.Center.IsEqualTo(new Point3d(10, 5, 0), Tol));

			Polyline3d outer = Offset(pline, -1).Result.Single();
			// Outward, the lines are 11, 11 and 12, which makes 34. The half circle of radius 6
			// adds 6π.
			Assert.Equal(34 + 6 * Math.PI, outer.Length, 6);
			Assert.Equal(6, outer.Segments.OfType<CircArc3d>().Single().Radius, 9);

			// far from the origin the pieces still join into one closed outline
			pline.TransformBy(Matrix3d.Displacement(new Vector3d(654321.123, 987654.321, 0)));
			Assert.True(Offset(pline, 1).Result.Single().IsClosed());
		}

		[Fact]
		public void SampleIsStoredAndReplayed()
		{
			LoadExtension();
			// A new folder holds no earlier samples, so the count of 1 checked below is this run's
			// sample only.
			string dir = Path.Combine(Path.GetTempPath(), "geom-samples-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string cwd = Directory.GetCurrentDirectory();
			try
			{
				// The samples file is written to the current directory. That directory belongs to
				// the whole process, so the finally block puts it back.
				Directory.SetCurrentDirectory(dir);
				Polyline3d rect = Polyline3d.CreateRectangle(new Point3d(0, 0, 0), new Point3d(10, 5, 0));
				GeomExtension tests = NetGeomExtMain.s_TrimOstTests;

				// Offset data that was never computed is refused and nothing is stored.
				Assert.False(tests.GetTrimOfs_Test_StoreSample(rect, new Polyline3d.PolylineOffsetData()));
				Assert.True(tests.GetTrimOfs_Test_StoreSample(rect, Offset(rect, 1)));
				Assert.True(File.Exists(Path.Combine(dir, "PlinesOffsetSamples.xml")));

				Assert.Equal(1, tests.GetTrimOfs_Test_GetTestSamplesNumber());
				Assert.Equal(Pelvira.hresult.s_Ok, tests.GetTrimOfs_Test_DoTestSample(0));
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
				Directory.Delete(dir, true);
			}
		}
	}
}
