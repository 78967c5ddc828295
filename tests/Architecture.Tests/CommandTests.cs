using System.Linq;
using Pelvira.Engine;
using Pelvira;
using Xunit;

namespace Architecture.Tests
{
	[Collection("host")]
	public class CommandTests
	{
		public CommandTests()
		{
			Host.Start();
		}

		public static readonly string[] Commands =
		{
			"TestArch", "TestArchFull", "explrooms", "editexplrooms", "listofopennings", "editlistofopennings",
			"explfloors", "editexplfloors", "archObjectOcurrence", "arch_delegate_node_storage_command",
			"arch_delegate_command", "arch_place_style", "Slab", "Roof", "BrowserTest", "convertToRooms",
			"EquipmentList", "IfcExportSb", "IfcImportSb", "importIfcPlans", "IfcView3D", "IfcUpdate",
			"DeleteIfcEntity", "tablerooms", "editconfigtable",
		};

		[Fact]
		public void ThePluginRegistersItsCommands()
		{
			foreach (string command in Commands)
				NativeHost.GetFlags(command);
		}

		/// <summary>
		/// With no architecture project in the drawing, the IFC export has nothing to write: it ends
		/// quietly and leaves the drawing as it was.
		/// </summary>
		[Fact]
		public void TheIfcExportRunWithNoProjectEndsQuietly()
		{
			string printed = Host.Run("IfcExportSb", "");
			Assert.DoesNotContain("Exception", printed);
			Assert.Empty(Database.Active.Objects);
			Assert.Null(Pelvira.Projects.McProjectManager.GetProject(Pelvira.Projects.McProjectManager.GetPrjType.GetCurrent, Pelvira.Projects.McProjectManager.Root_ARCH));
		}

		/// <summary>
		/// 018's T_CLOSEACTIVE closes the drawing, though the plug-in's handler of its close reaches
		/// WPF types that Mono cannot load: the host reports it and closes the drawing all the same.
		/// </summary>
		[Fact]
		public void CloseActiveClosesTheDrawingWithThePluginLoaded()
		{
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(TestTool.Test).Assembly.Location));
			// the host reads the line that 018 typed on its start
			NativeHost.ReadInput("Command: ");
			Host.Run("T_CLOSEACTIVE", "");
			Assert.Empty(Pelvira.DatabaseServices.McDocumentsManager.GetDocuments());
		}

		/// <summary>
		/// EquipmentList is the architecture's list, whose template table is the one that program
		/// parameter 28490 names: with no template it places no table and ends quietly.
		/// </summary>
		[Fact]
		public void EquipmentListWithNoTemplatePlacesNoTable()
		{
			string printed = Host.Run("EquipmentList", "0,0\n");
			Assert.DoesNotContain("Exception", printed);
			Assert.Empty(Database.Active.Objects);
		}

		/// <summary>
		/// EquipmentList fills the template with the drawing's position markers: the template's
		/// body row above its "$row" row goes, the "$row" row stays hidden, then the category's
		/// heading and its positions follow.
		/// </summary>
		[Fact]
		public void EquipmentListFillsATemplateWithABodyRowAboveItsTemplateRow()
		{
			Renlelia.Tests.Host.TableTemplate(28490, 7002, new[] { "Pos.", "Name", "Type", "Code", "Maker", "Units", "Quantity", "Mass", "Note" }, new[] { "$row" });
			Renlelia.Tests.Host.PositionMarker("1", "Pump", "2");
			Renlelia.Tests.Host.PositionMarker("2", "Tank", "1");

			string printed = Host.Run("EquipmentList", "0,0\n");
			Assert.DoesNotContain("Exception", printed);
			Pelvira.Symbols.Tables.McTable table = Database.Active.Objects.Select(o => o.Managed).OfType<Pelvira.Symbols.Tables.McTable>().Single();
			Assert.Equal(new[] { "$row", "%%uEquipment", "1", "2" }, table.Rows.Select(row => row.RowIndex == 1 ? table[1, 1].Value : table[row.RowIndex, 0].Value).ToArray());
			Assert.Equal(0, table.Rows[0].Height);
			Assert.Equal("2", table[2, 6].Value);
		}
	}
}
