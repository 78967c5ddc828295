using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BimChecking.Tests;
using DalmeDex.IfcWpf.Hashing;
using Newtonsoft.Json;
using Pelvira;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Xunit;

namespace DalmeDex.Tests
{
	/// <summary>
	/// The IFC panel's work with the drawing's BIM access, as its code (IfcWpfWindow, the commands of
	/// Initializer) calls it: the panel itself is WPF, which does not run here.
	/// </summary>
	[Collection("host")]
	public class IfcPanelTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ifcpanel-" + Guid.NewGuid());

		public IfcPanelTests()
		{
			NativeHost.Start();
			Database.NewDocument("Drawing1.dwg");
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
		}

		public void Dispose()
		{
			McBimAccess access = McDynamicBimAccess.GetAccess();
			foreach (string path in access.GetImportedIfcPaths(McDocument.ActiveDocument.ID))
				access.RemoveIFC(path);
			Directory.Delete(folder, true);
		}

		/// <summary>A model of one object of the type, written to a file of the folder.</summary>
		private string Model(string name, string type)
		{
			IfcModel model = new IfcModel();
			model.Box(type, new double[] { 0, 0, 0 }, new double[] { 1, 1, 1 });
			string path = Path.Combine(folder, name);
			model.Write(path);
			return path;
		}

		/// <summary>
		/// IfcView3D with a folder dropped on the panel: the .ifc files of the folder and its
		/// subfolders are imported into the drawing with their nodes, a file that is not IFC is not, a
		/// file imported already is not imported again; SetNodesVisibility hides the nodes it is given
		/// in their own file only (both files have the same GlobalIds).
		/// </summary>
		[Fact]
		public void DroppedFolderIsImportedAndNodesAreHiddenInTheirFile()
		{
			string wall = Model("wall.ifc", "IFCWALL"), slab = Model(Path.Combine("sub", "slab.ifc"), "IFCSLAB");
			File.WriteAllText(Path.Combine(folder, "sub", "notes.ifc"), "not a model");
			McBimAccess access = McDynamicBimAccess.GetAccess();
			McObjectId document = McDocument.ActiveDocument.ID;
			List<string> imported = Directory.EnumerateFiles(folder, "*.ifc", SearchOption.AllDirectories).Where(path => access.ImportIFC(path, false)).ToList();
			Assert.Equal(new[] { slab, wall }, imported.OrderBy(p => p));
			Assert.Equal(imported, access.GetImportedIfcPaths(document));
			Assert.False(access.ImportIFC(wall, false));
			Assert.Contains(access.GetIfcNodes(document, slab), n => n.IfcType.Equals("IFCSLAB", StringComparison.OrdinalIgnoreCase));

			// the command applies the panel's nodes to change, file by file
			Guid[] slabNodes = access.GetIfcNodes(document, slab).Select(n => n.Id).ToArray();
			var changeStateNodeGuidsDict = new Dictionary<string, ICollection<Guid>> { { slab, slabNodes } };
			foreach (var pair in changeStateNodeGuidsDict)
				access.SetNodesVisibility(document, pair.Key, pair.Value, false);
			Func<string, bool[]> visibility = path => access.GetIfcNodes(document, path).Select(n =>
			{
				bool visible = false;
				Assert.True(access.GetNodeVisibility(document, path, n.Id, ref visible));
				return visible;
			}).Distinct().ToArray();
			Assert.Equal(new[] { false }, visibility(slab));
			Assert.Equal(new[] { true }, visibility(wall));
		}

		/// <summary>
		/// UpdateSelectedChangedIfcModels finds the changed files by the panel's hash script: a file
		/// changed on disk is checked and differs, one unchanged is the same, one deleted is not
		/// checked and so not taken as changed.
		/// </summary>
		[Fact]
		public void ChangedModelFilesAreFoundByTheHashScript()
		{
			string[] paths = { Model("changed.ifc", "IFCWALL"), Model("same.ifc", "IFCSLAB"), Model("deleted.ifc", "IFCDOOR") };
			McBimAccess access = McDynamicBimAccess.GetAccess();
			McObjectId document = McDocument.ActiveDocument.ID;
			Assert.All(paths, path => Assert.True(access.ImportIFC(path, false)));
			var hashLines = new HashItemRoot { HashItems = new List<HashItem>() };
			foreach (string path in access.GetImportedIfcPaths(document))
				hashLines.HashItems.Add(new HashItem { FilePath = path, FileHash = access.GetImportedIfcHash(document, path) });
			string hashScript = JsonConvert.SerializeObject(hashLines, Formatting.Indented);
			File.AppendAllText(paths[0], "\n");
			File.Delete(paths[2]);

			HashItemRoot checkedLines = JsonConvert.DeserializeObject<HashItemRoot>(access.CheckIfcHashs(hashScript));
			Assert.Equal(paths, checkedLines.HashItems.Select(h => h.FilePath));
			Assert.Equal(new[] { "True False", "True True", "False False" }, checkedLines.HashItems.Select(h => h.CheckDone + " " + h.CheckResult));
		}
	}
}
