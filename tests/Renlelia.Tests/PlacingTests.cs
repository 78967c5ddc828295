/*
 * These tests call PlacingService.MarkObjects directly. It takes a map from each drawing object to
 * pairs of a marker template id and an object id, and returns the created markers indexed by
 * object and then by template. Host.MarkerTemplate stores a position note with one leader branch
 * under a new data-service element and returns that element's id. The checks read back each
 * marker's text, its leader start, its origin and the leader's companion object.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Xunit;

namespace Renlelia.Tests
{
	[Collection("host")]
	public class PlacingTests
	{
		public PlacingTests()
		{
			Host.Start();
		}

		[Fact]
		public void MarkObjectsPutsANewMarkerOfTheTemplateBesideTheObjectWithItsLeaderOnIt()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(20, 0, 0));
			Assert.True(line.DbEntity.AddToCurrentDocument());
			long template = Host.MarkerTemplate("P1");

			// Each pair is a template id and McObjectId.Null.
			var result = PlacingService.PlacingService.MarkObjects(new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>
			{
				{ line.ID, new[] { new KeyValuePair<long, McObjectId>(template, McObjectId.Null) } }
			});

			McNotePosition marker = result[line.ID][template].GetObject() as McNotePosition;
			Assert.NotNull(marker);
			Assert.Equal("P1", marker.FirstLine);
			// The leader starts at the corner of the object's box nearest to it, the text a step up and right.
			Assert.Equal(new Point3d(20, 0, 0), marker.Leader.Childs[0].Start);
			Assert.Equal(new Point3d(25, 5, 0), marker.Origin);
			// The leader branch's companion is the marked line.
			Assert.Equal(line.ID, marker.Leader.Childs[0].Companion.ID);
		}

		[Fact]
		public void MarkObjectsPutsTheMarkerOfEachOfTwoObjectsAStepUpAndRightOfItsOwnObject()
		{
			// The second line lies 50 units above the first.
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(20, 0, 0)), other = new LineSeg3d(new Point3d(0, 50, 0), new Point3d(20, 50, 0));
			Assert.True(line.DbEntity.AddToCurrentDocument() && other.DbEntity.AddToCurrentDocument());
			long template = Host.MarkerTemplate("P2");

			var result = PlacingService.PlacingService.MarkObjects(new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>
			{
				{ line.ID, new[] { new KeyValuePair<long, McObjectId>(template, McObjectId.Null) } },
				{ other.ID, new[] { new KeyValuePair<long, McObjectId>(template, McObjectId.Null) } }
			});

			Assert.Equal(new Point3d(25, 5, 0), ((McNotePosition)result[line.ID][template].GetObject()).Origin);
			// Each marker is offset from its own object, 5 up and 5 right of it: (25,55) for the
			// line at y = 50.
			Assert.Equal(new Point3d(25, 55, 0), ((McNotePosition)result[other.ID][template].GetObject()).Origin);
		}
	}
}
