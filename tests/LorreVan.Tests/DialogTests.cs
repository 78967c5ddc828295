using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorreVanDialogs;
using MyControls.TableTreeView;
using Xbim.Common.Step21;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>
	/// The merge dialog (WinForms, under Xvfb) on a model and its updated copy, and the object
	/// matcher on a model.
	/// </summary>
	public class DialogTests
	{
		static DialogTests()
		{
			Data.Init();
		}

		private static IEnumerable<T> Controls<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T t)
					yield return t;
				foreach (var inner in Controls<T>(c))
					yield return inner;
			}
		}

		[Fact]
		public void TheMergeDialogPairsTheModelsAndMergesTheUpdate()
		{
			var current = Data.BuildStorey(out _);
			var file = Data.TempFile("dialog-update.ifc");
			Assert.True(current.Save(file));
			var update = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(update.OpenIfcFile(file));
			update.Objects<Space>().Single().Name = "Study";

			using (var dialog = new IfcMergeDialog(current, update))
			{
				dialog.Show();
				Application.DoEvents();

				// both trees show the project and its containers; the update's project is paired
				// with the current one by its GUID
				var trees = Controls<TableTreeView>(dialog).ToList();
				Assert.Equal(2, trees.Count);
				var roots = trees.Select(t => (MergeTreeNodeViewModel)t.Nodes.Cast<TableTreeNode>().Single().AssociatedObject).ToList();
				Assert.All(roots, r => Assert.Equal("House", r.Caption));
				Assert.Contains(roots, r => r.MatchingObject == "House");
				Assert.StartsWith("Шаг 1", dialog.Text);

				var next = Controls<Button>(dialog).Single(b => b.Text == "Далее");
				next.PerformClick();
				Assert.StartsWith("Шаг 2", dialog.Text);
				Controls<Button>(dialog).Single(b => b.Text == "Готово").PerformClick();
				Assert.Equal(DialogResult.OK, dialog.DialogResult);

				dialog.m_ViewModel.Inmerge();
			}
			Assert.Equal("Study", current.Objects<Space>().Single().Name);
		}

		[Fact]
		public void TheMatcherPairsTheModelsTypesWithTheCatalogueAndADraggedMaterial()
		{
			var model = Data.BuildStorey(out _);
			var directory = Environment.CurrentDirectory;
			// the matcher reads data\Properties.xml from the program's folder (the current one)
			var program = Path.GetDirectoryName(Data.TempFile(Path.Combine("program", "data", "Properties.xml")));
			Directory.CreateDirectory(program);
			File.Copy(Path.Combine(Data.Repository, "019_Pelvira", "Data", "Properties.xml"), Path.Combine(program, "Properties.xml"), true);
			Environment.CurrentDirectory = Path.GetDirectoryName(program);
			try
			{
				var matcher = new IfcObjectMatcherDialogViewModel(model) { LeftTree = new TreeViewModel(), RightTree = new TreeViewModel() };
				// the matcher's form (not in the repository) fills the view model through these
				foreach (var step in new[] { "InitPropertyMapCollectionList", "PopulateTreeView" })
					typeof(IfcObjectMatcherDialogViewModel).GetMethod(step, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(matcher, null);
				matcher.SelectedMapCollectionIndex = 0;

				// the model's types are paired with the catalogue's by the names they show as (a line wall as an axis wall)
				var nodes = matcher.RightTree.Children.Cast<MatcherTreeNodeViewModel<object>>().ToList();
				Assert.Equal("AxisWall", nodes.Single(n => n.MatchObject.Name == "LineWall").MatchObject.MatchedObjects.Single().Name);
				var materials = nodes.Single(n => n.MatchObject.Name == "Material");
				Assert.Equal("Material", materials.MatchObject.MatchedObjects.Single().Name);

				// the left tree shows the catalogue entry of the selected type; a material dragged
				// onto a catalogue material is matched with it
				matcher.RightTree.SelectedNode = materials;
				matcher.UpdateEntityTree();
				var catalogue = (MatcherTreeNodeViewModel<object>)matcher.LeftTree.Children.Single();
				Assert.Equal(new[] { "Brick", "Concrete" }, catalogue.Children.Cast<MatcherTreeNodeViewModel<object>>().Select(n => n.MatchObject.Name));
				var brick = materials.Children.Cast<MatcherTreeNodeViewModel<object>>().Single(n => n.MatchObject.Name == "Brick");
				var plaster = materials.Children.Cast<MatcherTreeNodeViewModel<object>>().Single(n => n.MatchObject.Name == "Plaster");
				matcher.DragDrop(brick, catalogue.Children.Cast<MatcherTreeNodeViewModel<object>>().First());
				Assert.Equal(MatchState.Matched, brick.MatchObject.State);
				Assert.Equal(MatchState.Unmatched, plaster.MatchObject.State);
				Assert.Equal(MatchState.PartiallyMatchedNode, materials.MatchObject.State);
			}
			finally
			{
				Environment.CurrentDirectory = directory;
			}
		}
	}
}
