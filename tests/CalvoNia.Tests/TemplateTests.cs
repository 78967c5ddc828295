/*
 * Tests the commands that write port, trace and equipment templates to the data service, and the
 * library screen that lists them. The constructor restarts the host and sets the Ports, Traces and
 * Equipment parameters before each test. One test checks that a port template lands in the folder
 * named Ports.
 */
using System.Linq;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace CalvoNia.Tests
{
	/// <summary>Templates of ports, traces and equipment, written to the data service and shown in the library.</summary>
	[Collection("host")]
	public class TemplateTests
	{
		public TemplateTests()
		{
			Host.Start();
			McParamManager.SetParam("Ports", 32001);
			McParamManager.SetParam("Traces", 32002);
			McParamManager.SetParam("Equipment", 32003);
		}

		private static DataElement Element(string name)
		{
			// Searches the whole tree under the root. It returns null when no template has the
			// name and throws when more than one does.
			return DataService.Elements(DataService.Root, true).SingleOrDefault(e => e.Name == name);
		}

		private static void Ok(Form screen)
		{
			Renlelia.Tests.Host.Find<Button>(screen, "buttonOk").PerformClick();
		}

		[Fact]
		public void CreatePortWritesAPortTemplateInTheFolderOfItsParameter()
		{
			// The command's printed text is used as the assertion message, so a failure shows what
			// the command said.
			string printed = Host.Run("CreatePort", "\nWater inlet\n", Ok);
			DataElement template = Element("Water inlet");
			Assert.True(template != null, printed);
			Assert.Equal(820, template.DataType);
			Assert.Equal("Ports", template.Folder.Name);
			Assert.Contains("Water inlet", template.Documents.Single(d => d.SysName == "Template").Text);
			// the port made for the screen leaves the drawing with it
			Assert.Empty(Host.Objects<McConnectorObj2>());
		}

		[Fact]
		public void CreateTraceCancelledTakesBackTheTemplateItMade()
		{
			// Cancel is clicked on the screen that CreateTrace opens after the name Cable.
			Host.Run("CreateTrace", "Cable\n", screen => Renlelia.Tests.Host.Find<Button>(screen, "buttonCancel").PerformClick());
			Assert.Null(Element("Cable"));
			// the trace that the screen edited was in the container, in no drawing
			Assert.Empty(Database.Active.Objects);
		}

		[Fact]
		public void CreateEquipmentTakesTheGraphicsSelectedAroundTheInsertPoint()
		{
			// The line runs from 5,0 to 15,0. Its handle answers the selection prompt, and 5,0,
			// its start, is typed as the insert point.
			DbLine line = new LineSeg3d(new Point3d(5, 0, 0), new Point3d(15, 0, 0));
			line.DbEntity.AddToCurrentDocument();
			string printed = Host.Run("CreateEquipment", Host.Handle(line) + "\n5,0\nPump\n", Ok);
			DataElement template = Element("Pump");
			Assert.True(template != null, printed);
			Assert.Equal(822, template.DataType);
			// The saved template text has to carry the selected graphics.
			Assert.Contains("TemplateGraphics", template.Documents.Single(d => d.SysName == "Template").Text);
		}

		[Fact]
		public void EquipmentSaveTemplateSavesAPlacedPortAsATemplate()
		{
			Host.Run("Port", "10,5\n\n");
			McConnectorObj2 port = Host.Objects<McConnectorObj2>().Single();
			// The port's handle answers the selection prompt, and Drain is typed as the name.
			string printed = Host.Run("EquipmentSaveTemplate", Host.Handle(port) + "\nDrain\n");
			DataElement template = Element("Drain");
			Assert.True(template != null, printed);
			Assert.Equal(820, template.DataType);
			Assert.Equal("Ports", template.Folder.Name);
			// Saving also gives the port the template's name as its CustomName.
			Assert.Equal("Drain", port.CustomName);
		}

		[Fact]
		public void EquipmentLibraryListsTheTemplatesOfTheDataService()
		{
			Host.Run("Port", "10,5\n\n");
			Host.Run("EquipmentSaveTemplate", Host.Handle(Host.Objects<McConnectorObj2>().Single()) + "\nDrain\n");
			string[] listed = null;
			Host.Run("EquipmentLibrary", "", screen =>
			{
				// Host.Nodes includes the nested nodes, so a template inside a folder node is
				// listed too.
				listed = Host.Nodes(Renlelia.Tests.Host.Find<TreeView>(screen, "treeViewTemplate").Nodes).Select(n => n.Text).ToArray();
				Ok(screen);
			});
			// Only the placed port remains in the drawing afterwards.
			Assert.Contains("Drain", listed);
			// the templates' objects that the library shows belong to no drawing
			Assert.Single(Database.Active.Objects);
		}
	}
}
