using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace ObjectModel.Tests
{
	[Collection("host")]
	public class StdObjectTests
	{
		public StdObjectTests()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
		}

		[Fact]
		public void LineAndPolylineAddedToTheDrawingAreReadBackByIdWithTheirGeometry()
		{
			// As 004 draws a separator line and 026 a contour.
			DbLine line = new DbLine();
			line.Line = new LineSeg3d(new Point3d(1, 2, 0), new Point3d(11, 2, 0));
			Assert.True(line.DbEntity.AddToCurrentDocument());
			DbPolyline contour = new DbPolyline();
			contour.Polyline = Polyline3d.CreateRectangle(Point3d.Origin, new Point3d(100, 50, 0));
			Assert.True(contour.DbEntity.AddToCurrentDocument());

			McObjectId lineId = line.ID;
			Assert.True(lineId.IdentifiesObjectOfType<DbLine>());
			Assert.False(lineId.IdentifiesObjectOfType<DbPolyline>());
			LineSeg3d seg = lineId.GetObjectOfType<DbLine>().Line;
			Assert.Equal(new Point3d(11, 2, 0), seg.EndPoint);
			Assert.Equal(10, seg.Length, 9);

			McEntity read = contour.ID.GetObject() as McEntity;
			Assert.Equal(DbPolyline.TypeID, read.ClassID);
			Polyline3d poly = ((DbPolyline)read).Polyline;
			Assert.Equal(4, poly.Vertices.Count);
			Assert.Equal(300, poly.Length, 9);
		}
	}
}
