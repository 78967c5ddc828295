/*
 * Tests the connection network by typing Port and Trace commands into the host and then checking
 * the objects in the drawing. xUnit makes a new instance for each test, so the constructor
 * restarts the host every time. The shared "host" collection keeps these classes from running at
 * the same time against the same host state. TracingAdd selects every network object and ticks
 * every offered option, so the traces it lays depend only on the link table written first. The
 * last test puts a serialized first-version port in the last-placed file and checks that Port
 * reads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Pelvira.Geometry;
using Xunit;

namespace CalvoNia.Tests
{
	/// <summary>The network of ports and traces: what connects to what, and the traces that tracing lays.</summary>
	[Collection("host")]
	public class NetworkTests
	{
		public NetworkTests()
		{
			// Each test starts from a new drawing with no last-placed files, so objects from
			// earlier tests do not change these counts or indexes.
			Host.Start();
		}

		/// <summary>Runs TracingAdd on every object of the drawing, ticking every connect type and template it offers.</summary>
		private static void TracingAdd()
		{
			// The handles are joined with commas into one answer to the selection prompt, and the
			// newline ends the selection.
			string all = string.Join(",", Host.Objects<McDynPropObject2>().Select(Host.Handle));
			Host.Run("TracingAdd", all + "\n", screen =>
			{
				// Host.Nodes walks the nested nodes too, so every connect type and template is
				// ticked and none filters a link out. Single throws if the screen has more or
				// fewer than one TreeView.
				foreach (TreeNode node in Host.Nodes(screen.Controls.OfType<TreeView>().Single().Nodes))
					node.Checked = true;
				((Button)screen.AcceptButton).PerformClick();
			});
		}

		[Fact]
		public void TracingAddLaysATraceBetweenLinkedPortsAlongTheDirectionalTraceOnce()
		{
			// The two ports sit at the ends of the trace typed next, so that trace starts on port
			// 0 and ends on port 1. The empty line ends each command.
			Host.Run("Port", "0,0\n\n");
			Host.Run("Port", "10,0\n\n");
			Host.Run("Trace", "0,0\n10,0\n\n");
			List<McConnectorObj2> ports = Host.Objects<McConnectorObj2>();
			McTraceObj2 route = Host.Objects<McTraceObj2>().Single();
			// The trace is opened for change before Directional is set, the same order the other
			// tests use before changing an object.
			route.TryModify();
			route.Directional = true;
			// the link that the port table writes
			Main.NetSwitcher.ActiveManager.MgrScheme.LinkTableWrite(new Dictionary<uint, List<uint>>
			{
				{ ports[0].ObjNetId, new List<uint> { ports[1].ObjNetId } },
				{ ports[1].ObjNetId, new List<uint> { ports[0].ObjNetId } }
			}, null);

			TracingAdd();
			// Except removes the hand-typed trace, so Single fails if tracing laid no trace or
			// more than one.
			McTraceObj2 laid = Host.Objects<McTraceObj2>().Except(new[] { route }).Single();
			Assert.Equal(new Point3d(0, 0, 0), laid.Trace.Points.FirstPoint);
			Assert.Equal(new Point3d(10, 0, 0), laid.Trace.Points.LastPoint);

			// the link is traced now: tracing again lays nothing more
			TracingAdd();
			// The count is two: the typed trace and the one laid by the first TracingAdd.
			Assert.Equal(2, Host.Objects<McTraceObj2>().Count);
		}

		[Fact]
		public void TracingAddLaysATraceThroughThePortBetweenTwoDirectionalTraces()
		{
			// the first port (index 0 of the scheme) is the middle of the path
			Host.Run("Port", "0,0\n\n");
			// Ports 1 and 2 are the linked ends. No single trace joins them, so the laid trace has
			// to pass through port 0, where both typed traces meet.
			Host.Run("Port", "-10,0\n\n");
			Host.Run("Port", "0,10\n\n");
			Host.Run("Trace", "-10,0\n0,0\n\n");
			Host.Run("Trace", "0,0\n0,10\n\n");
			List<McConnectorObj2> ports = Host.Objects<McConnectorObj2>();
			List<McTraceObj2> routes = Host.Objects<McTraceObj2>();
			foreach (McTraceObj2 route in routes)
			{
				route.TryModify();
				route.Directional = true;
			}
			Main.NetSwitcher.ActiveManager.MgrScheme.LinkTableWrite(new Dictionary<uint, List<uint>>
			{
				{ ports[1].ObjNetId, new List<uint> { ports[2].ObjNetId } },
				{ ports[2].ObjNetId, new List<uint> { ports[1].ObjNetId } }
			}, null);
			TracingAdd();
			McTraceObj2 laid = Host.Objects<McTraceObj2>().Except(routes).Single();
			// The laid trace goes from port 1 at -10,0, through port 0 at the origin, to port 2 at
			// 0,10.
			Assert.Equal(new[] { new Point3d(-10, 0, 0), new Point3d(0, 0, 0), new Point3d(0, 10, 0) }, laid.Trace.Points.ToArray());
		}

		[Fact]
		public void ATraceTypedFromAPortStartsOnThePort()
		{
			Host.Run("Port", "0,0\n\n");
			Host.Run("Trace", "0,0\n10,0\n\n");
			// The trace's first point is where the port stands, so its start parameter refers to
			// the port by its ID.
			Assert.Equal(Host.Objects<McConnectorObj2>().Single().ID, Host.Objects<McTraceObj2>().Single().ParamStart.ID);
		}

		[Fact]
		public void ObjectsConnectWhenTheirTypesOrTraceTemplatesAgree()
		{
			Host.Run("Port", "0,0\n\n");
			Host.Run("Trace", "20,0\n30,0\n\n");
			McConnectorObj2 port = Host.Objects<McConnectorObj2>().Single();
			McTraceObj2 trace = Host.Objects<McTraceObj2>().Single();
			// Both objects are still as they were placed, and they can connect.
			Assert.True(McDynPropObject2.IsEnableConnectionTo(port, trace));

			port.TryModify();
			port.GetProperty("ConnectType").SetValue("Water");
			// another type, but the trace template that the port takes is the trace's
			Assert.True(McDynPropObject2.IsEnableConnectionTo(port, trace));
			// The template UId is set to one past the trace's, so now both the type and the
			// template disagree. This check is asked from the trace's side.
			port.TraceTemplateUId = trace.TemplateUId + 1;
			Assert.False(McDynPropObject2.IsEnableConnectionTo(trace, port));
			// a port of no type takes any trace
			port.GetProperty("ConnectType").SetValue("");
			// An empty type makes the check pass again even though the template UId still differs.
			Assert.True(McDynPropObject2.IsEnableConnectionTo(trace, port));
		}

		[Fact]
		public void APortOfTheFirstVersionKeptAsTheLastPlacedIsPlacedAsAPortOfTheCurrentOne()
		{
			// Reflection sets only the first version's private trace template name.
			// BinaryFormatter then writes the object to the last-placed file for type 820, which
			// the Port command reads.
			McConnectorObj old = new McConnectorObj();
			typeof(McConnectorObj).GetField("m_sTraceTemplateName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(old, "Cable");
			using (FileStream file = File.Create(Host.LastPlacedFile(820)))
				new BinaryFormatter().Serialize(file, old);

			// The placed port takes its template name from the old object and its origin from the
			// typed point 10,5.
			Host.Run("Port", "10,5\n\n");
			McConnectorObj2 port = Host.Objects<McConnectorObj2>().Single();
			Assert.Equal("Cable", port.TraceTemplateName);
			Assert.True(port.ucsOrigin.IsEqualTo(new Point3d(10, 5, 0)));
		}
	}
}
