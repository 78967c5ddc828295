using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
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

		/// <summary>A marker template in the data service: a position note with one leader branch.</summary>
		private static long MarkerTemplate(string text)
		{
			McNotePosition note = new McNotePosition { FirstLine = text };
			note.Leader.AddSegment(Point3d.Origin, Point3d.Origin);
			Element element = new Connection().GetRoot("Markers", true).CreateElement(text, DbDataTypes.Markers);
			DataService.FindElement(element.ID).Object = note;
			return element.ID;
		}

		[Fact]
		public void MarkObjectsPutsANewMarkerOfTheTemplateBesideTheObjectWithItsLeaderOnIt()
		{
			DbLine line = new LineSeg3d(Point3d.Origin, new Point3d(20, 0, 0));
			Assert.True(line.DbEntity.AddToCurrentDocument());
			long template = MarkerTemplate("P1");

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
			Assert.Equal(line.ID, marker.Leader.Childs[0].Companion.ID);
		}
	}
}
