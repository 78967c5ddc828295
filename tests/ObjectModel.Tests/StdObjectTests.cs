/*
 * Adds a line, a polyline and a block reference to a fresh drawing and reads them back by ID. The
 * tests check the type of each ID, its geometry, and the undo of later changes. The constructor
 * restarts the host and resets the database before each test.
 */
using System.Collections.Generic;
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
			// The rectangle from the origin to (100,50,0) has 4 vertices and a perimeter of 2 ×
			// (100 + 50) = 300.
			contour.Polyline = Polyline3d.CreateRectangle(Point3d.Origin, new Point3d(100, 50, 0));
			Assert.True(contour.DbEntity.AddToCurrentDocument());

			McObjectId lineId = line.ID;
			// The ID identifies a DbLine but not a DbPolyline.
			Assert.True(lineId.IdentifiesObjectOfType<DbLine>());
			Assert.False(lineId.IdentifiesObjectOfType<DbPolyline>());
			LineSeg3d seg = lineId.GetObjectOfType<DbLine>().Line;
			Assert.Equal(new Point3d(11, 2, 0), seg.EndPoint);
			// The segment from (1,2) to (11,2) has a length of 10.
			Assert.Equal(10, seg.Length, 9);

			McEntity read = contour.ID.GetObject() as McEntity;
			Assert.Equal(DbPolyline.TypeID, read.ClassID);
			Polyline3d poly = ((DbPolyline)read).Polyline;
			Assert.Equal(4, poly.Vertices.Count);
			Assert.Equal(300, poly.Length, 9);
		}

		[Fact]
		public void BlockReferenceInsertedIsReadBackByIdWithItsBlock()
		{
			// As 008 does: an entity put in a new block, a reference to the block placed in the drawing.
			McDocument drawing = McDocumentsManager.GetActiveDoc();
			McDocument block = drawing.CreateBlock("testBlock", true);
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(4, 0, 0));
			Assert.True(block.AddObject(line.DbEntity));
			// The new block does not count as a separate document, so the list still holds only
			// the drawing.
			Assert.Single(McDocumentsManager.GetDocuments());

			McBlockRef blockRef = new McBlockRef();
			// The drawing's first block is the one just created, so the reference points at
			// testBlock.
			blockRef.SetBlock(McDocumentsManager.GetDocument(drawing.GetBlocks()[0]));
			Assert.True(drawing.AddObject(blockRef.DbEntity));

			McObjectId id = blockRef.ID;
			Assert.True(id.IdentifiesObjectOfType<McBlockRef>());
			McBlockRef read = id.GetObjectOfType<McBlockRef>();
			Assert.Equal("testBlock", read.BlockName);
			Assert.Equal(block.ID, read.BlockDocument.ID);
			List<McObjectId> parts = new List<McObjectId>();
			// Decompose fills parts with the block's contents, here the single line of length 4.
			Assert.True(read.Decompose(parts));
			Assert.Equal(4, parts[0].GetObjectOfType<DbLine>().Line.Length, 9);
		}

		[Fact]
		public void UndoPointTakesTheDrawingBackToItsStart()
		{
			DbLine kept = new LineSeg3d(Point3d.Origin, new Point3d(5, 0, 0));
			kept.DbEntity.AddToCurrentDocument();
			DbLine erased = new LineSeg3d(Point3d.Origin, new Point3d(0, 5, 0));
			erased.DbEntity.AddToCurrentDocument();
			McObjectId erasedId = erased.ID;

			// As 008 does when a placement fails.
			McUndoPoint undoPoint = new McUndoPoint(true);
			// The changes made after the undo point are a modified line, an erased line and an
			// added line.
			kept.Line = new LineSeg3d(Point3d.Origin, new Point3d(7, 0, 0));
			erased.DbEntity.Erase();
			DbLine added = new LineSeg3d(Point3d.Origin, new Point3d(1, 1, 0));
			added.DbEntity.AddToCurrentDocument();
			undoPoint.Undo();
			undoPoint.Dispose();

			// After Undo, the kept line is back to length 5, the erased line is found again as the
			// same instance, and the added line's ID is null.
			Assert.Equal(5, kept.Line.Length, 9);
			Assert.Same(erased, erasedId.GetObject());
			Assert.True(added.ID.IsNull);
		}
	}
}
