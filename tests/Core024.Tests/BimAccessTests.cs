/*
 * Writes a small IFC text to a temporary file and imports it for the active document through
 * McBimAccess. It then checks the node tree, a property, visibility, hash checking and removal.
 * The file must be imported before any query. The hash script is built before the file is changed.
 */
using System;
using System.IO;
using System.Linq;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class BimAccessTests
	{
		/// <summary>
		/// The project aggregates the building, the building aggregates the storey, the storey
		/// contains the wall, and a property set holds FireRating for the wall. The doubled quote
		/// in the storey name reads back as Level '1'.
		/// </summary>
		private const string Ifc = @"ISO-10303-21;
HEADER;
FILE_SCHEMA(('IFC2X3'));
ENDSEC;
DATA;
#1= IFCPROJECT('0YvctVUKr0kugbFTf53O9L',$,'Project',$,$,$,$,$,$);
#2= IFCBUILDING('2ZkTVeh0H1ie8ir$HkNVeW',$,'Building',$,$,$,$,$,.ELEMENT.,$,$,$);
#3= IFCBUILDINGSTOREY('1C9ndgP2XAOQwg8W2kzl7j',$,'Level ''1''',$,$,$,$,$,.ELEMENT.,0.);
#4= IFCWALLSTANDARDCASE('3vB2YO$MX4xv5uCqZZG05x',$,'Wall',$,$,$,$,$);
#5= IFCRELAGGREGATES('0Zl1UfBZ5CaAqDs$OqXzRn',$,$,$,#1,(#2));
#6= IFCRELAGGREGATES('1Zl1UfBZ5CaAqDs$OqXzRn',$,$,$,#2,(#3));
#7= IFCRELCONTAINEDINSPATIALSTRUCTURE('2Zl1UfBZ5CaAqDs$OqXzRn',$,$,$,(#4),#3);
#8= IFCPROPERTYSINGLEVALUE('FireRating',$,IFCLABEL('EI 60'),$);
#9= IFCPROPERTYSET('3Zl1UfBZ5CaAqDs$OqXzRn',$,'Pset_WallCommon',$,(#8));
#10= IFCRELDEFINESBYPROPERTIES('0Zl1UfBZ5CaAqDs$OqXzRm',$,$,$,(#4),#9);
ENDSEC;
END-ISO-10303-21;
";

		/// <summary>
		/// An imported IFC file gives its objects as a tree of nodes (GlobalIds as GUIDs), whose
		/// visibility the panel sets and whose properties it shows, and its hash, with which the panel finds changed files.
		/// </summary>
		[Fact]
		public void ImportedIfcGivesItsNodeTreeAndTellsWhenTheFileChanged()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			// A GUID in the name keeps runs from sharing a file, and the finally block deletes it.
			string path = Path.Combine(Path.GetTempPath(), "core024-" + Guid.NewGuid() + ".ifc");
			File.WriteAllText(path, Ifc);
			try
			{
				McBimAccess access = McDynamicBimAccess.GetAccess();
				Assert.True(access.ImportIFC(path, false));
				// A second import of the same path returns false, and the path is still listed
				// once.
				Assert.False(access.ImportIFC(path, false));
				Pelvira.McObjectId doc = McDocumentsManager.GetActiveDoc().ID;
				Assert.Equal(new[] { path }, access.GetImportedIfcPaths(doc));

				var nodes = access.GetIfcNodes(doc, path);
				Assert.Equal(new[] { "Project", "Building", "Level '1'", "Wall" }, nodes.Select(n => n.Name).ToArray());
				Assert.Equal(new Guid("22e66ddf-794d-40bb-8aa5-3dda450d8255"), nodes[0].Id);
				// IfcType is lower-cased before it is compared with IfcCommonTypeName.IfcStorey.
				McNetIfcNode storey = nodes.Single(n => n.IfcType.ToLower() == IfcCommonTypeName.IfcStorey);
				Assert.Equal("Wall", nodes[storey.ChildrenIndices.Single()].Name);
				// Following single child indices from the project through the building must lead
				// to the storey.
				Assert.Equal(storey, nodes[nodes[nodes[0].ChildrenIndices.Single()].ChildrenIndices.Single()]);

				// Index 3 is the wall, as the name order above shows.
				Guid wall = nodes[3].Id;
				Pelvira.McDynamicProperty fireRating = access.GetNodeProperties(doc, path, wall).Single(p => p.Name == "FireRating");
				Assert.Equal("EI 60", fireRating.GetValue());
				Assert.Equal("Pset_WallCommon", fireRating.Category);
				bool visible = false;
				access.SetNodesVisibility(doc, path, new[] { wall }, false);
				Assert.True(access.GetNodeVisibility(doc, path, wall, ref visible));
				Assert.False(visible);

				// Backslashes are doubled so a Windows path stays valid inside the JSON string.
				string script = "{\"HashItems\":[{\"FilePath\":\"" + path.Replace("\\", "\\\\") + "\",\"FileHash\":\"" + access.GetImportedIfcHash(doc, path) + "\"}]}";
				Assert.Contains("\"CheckResult\":true", access.CheckIfcHashs(script));
				// One appended newline changes the file's contents, so the stored hash no longer
				// matches.
				File.AppendAllText(path, "\n");
				Assert.Contains("\"CheckResult\":false", access.CheckIfcHashs(script));
				Assert.True(access.RemoveIFC(path));
				Assert.Empty(access.GetImportedIfcPaths(doc));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
