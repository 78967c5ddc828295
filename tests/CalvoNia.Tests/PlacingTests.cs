/*
 * These tests run placing commands through Host.Run with scripted keyboard answers, then read the
 * placed objects back with Host.Objects to check their points, axes and trace paths. Each answer
 * ends with "\n", so an empty line is a bare Enter. The printed command output is passed as the
 * assertion message so that a failure shows the prompts. Host.Start runs in the constructor, and
 * xUnit builds a new instance for each test. The "host" collection stops these tests from running
 * in parallel with the others in that collection.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Xunit;

namespace CalvoNia.Tests
{
	[Collection("host")]
	public class PlacingTests
	{
		public PlacingTests()
		{
			Host.Start();
		}

		[Fact]
		public void PortPlacesAPortAtThePointTyped()
		{
			string printed = Host.Run("Port", "10,5\n\n");
			McConnectorObj2 port = Host.Objects<McConnectorObj2>().Single();
			Assert.True(port.ucsOrigin.IsEqualTo(new Point3d(10, 5, 0)), printed);
		}

		[Fact]
		public void APortTypedOnACircleFacesAwayFromItsCentre()
		{
			// The circle has radius 10 about the origin, so (0,10) lies on it and the radial
			// direction there is +Y.
			DbCircle circle = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, 10);
			circle.DbEntity.AddToCurrentDocument();
			string printed = Host.Run("Port", "0,10\n\n");
			Assert.True(Host.Objects<McConnectorObj2>().Single().ucsX.IsCodirectionalTo(Vector3d.YAxis), printed);
		}

		[Fact]
		public void TracePlacesATraceThroughThePointsTyped()
		{
			// Three points follow the start prompt, and two bare Enters come after them.
			string printed = Host.Run("Trace", "0,0\n10,0\n10,10\n\n\n");
			McTraceObj2 trace = Host.Objects<McTraceObj2>().Single();
			Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0) }, trace.Trace.Points.ToArray());
			Assert.Contains("Specify start point", printed);
		}

		[Fact]
		public void EquipmentPlacesEquipmentAtThePointTypedAndEndsOnEnter()
		{
			// the point, Enter at its direction, Enter at the next base point
			string printed = Host.Run("Equipment", "20,20\n\n\n");
			McEquipmentObj2 equipment = Host.Objects<McEquipmentObj2>().Single();
			Assert.True(equipment.ucsOrigin.IsEqualTo(new Point3d(20, 20, 0)), printed);
		}

		[Fact]
		public void ExtendTraceGoesOnFromTheEndOfTheTraceChosen()
		{
			Host.Run("Trace", "0,0\n10,0\n\n\n");
			McTraceObj2 trace = Host.Objects<McTraceObj2>().Single();
			// The trace's handle is typed as the answer to the selection prompt, and (20,0) is the
			// point the trace is extended to.
			string printed = Host.Run("ExtendTrace", Host.Handle(trace) + "\n20,0\n\n\n");
			// Single() also checks that extending the trace replaced nothing with a second trace.
			Assert.Equal(new Point3d(20, 0, 0), Host.Objects<McTraceObj2>().Single().Trace.Points.LastPoint);
			Assert.Contains("Select trace to extend", printed);
		}

		[Fact]
		public void ATraceCancelledAfterItsFirstPointLeavesNothingInTheDrawing()
		{
			// The input ends after the first point, so the command never gets a second point or an
			// Enter.
			Host.Run("Trace", "0,0\n");
			Assert.Empty(Host.Objects<McTraceObj2>());
		}

		[Fact]
		public void APortTiltedOutOfItsEquipmentsPlaneKeepsItsAxesAtRightAngles()
		{
			Host.Run("Equipment", "20,20\n\n\n");
			McEquipmentObj2 equipment = Host.Objects<McEquipmentObj2>().Single();
			Host.Run("Port", "10,5\n\n");
			McConnectorObj2 port = Host.Objects<McConnectorObj2>().Single();
			// These fields tie the port to the equipment and give it two free angles.
			// OnPersistentReactor then recomputes the port's axes from the equipment entity.
			port.HasDirection = true;
			port.Param = new Pelvira.McGeomParam { ID = equipment.ID, Data = 5 };
			port.AssocFreeXAngle = 0.3;
			port.AssocFreeNormalAngle = 0.5;
			port.OnPersistentReactor(equipment.DbEntity, false);
			Assert.False(port.ucsX.IsCodirectionalTo(Vector3d.XAxis));
			// The X and Y axes must stay perpendicular, so their dot product is 0 to 6 places.
			Assert.Equal(0, port.ucsX.DotProduct(port.ucsY), 6);
		}

		[Fact]
		public void AMarkerIsPlacedForATraceWhosePathBendsInAnArc()
		{
			Polyline3d path = new Polyline3d(new[] { Point3d.Origin, new Point3d(10, 0, 0) });
			// The arc is centred at (10,5) with radius 5, and its reference direction is -Y.
			// Sweeping 0..π about +Z, it starts at (10,0), which is the end of the line, passes
			// (15,5) and ends at (10,10).
			Assert.True(path.Segments.AddSegment(new CircArc3d(new Point3d(10, 5, 0), Vector3d.ZAxis, -Vector3d.YAxis, 5, 0, System.Math.PI), 0, 0, Tolerance.Global));
			McTraceObj2 trace = new McTraceObj2 { Trace = path };
			Assert.True(trace.DbEntity.AddToCurrentDocument());
			long template = Renlelia.Tests.Host.MarkerTemplate("T1");

			// Each object id maps to pairs of a template id and McObjectId.Null. The result is
			// indexed by object id, then by template id.
			var result = Renlelia.PlacingService.PlacingService.MarkObjects(new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>
			{
				{ trace.ID, new[] { new KeyValuePair<long, McObjectId>(template, McObjectId.Null) } }
			});

			Assert.Equal("T1", ((Pelvira.Symbols.McNotePosition)result[trace.ID][template].GetObject()).FirstLine);
		}

		[Fact]
		public void APortPlacedIsKeptForTheNextPlacing()
		{
			Host.Run("Port", "10,5\n\n");
			// The file path that Host.LastPlacedFile gives for 820 must hold bytes that
			// deserialize into a port.
			byte[] kept = System.IO.File.ReadAllBytes(Host.LastPlacedFile(820));
			Assert.IsType<McConnectorObj2>(McEntity.DeserializeNewFromBytes(kept));
		}
	}
}
