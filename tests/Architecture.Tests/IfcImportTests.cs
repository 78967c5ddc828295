using System;
using System.IO;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>An IFC model read into the architecture's project hierarchy by the IFC import adapter.</summary>
	[Collection("host")]
	public class IfcImportTests
	{
		public IfcImportTests()
		{
			Host.Start();
			LorreVan.Tests.Data.Init();
		}

		/// <summary>An IFC file of a storey, written for the run.</summary>
		internal static string StoreyFile()
		{
			string path = Path.Combine(Path.GetTempPath(), "arch-house.ifc");
			using (var model = LorreVan.Tests.Data.BuildStorey(out _))
				Assert.True(model.Save(path));
			return path;
		}

		/// <summary>
		/// Runs a command that reads an IFC file, named through the import's file provider where its
		/// open dialog would name it (Mono's file dialog lists its folder on a thread that can
		/// outlive it).
		/// </summary>
		internal static string RunOnFile(string command, string path)
		{
			ARRoot.App.IfcImportModelProvider = new Pelvira.Ifc.IfcViewer.FromFileIfcModelProvider(new Pelvira.Ifc.IfcViewer.Tools.SpecifiedFilenameProvider(path));
			try
			{
				return Host.Run(command, "");
			}
			finally
			{
				ARRoot.App.IfcImportModelProvider = null;
			}
		}

		/// <summary>
		/// The three commands that read the IFC file chosen in their open dialog: IfcImportSb makes the
		/// project in the drawing's project and places its plans; importIfcPlans places the plans
		/// from a project held in memory; IfcView3D makes the project in the drawing's project and
		/// its 3D model, which the IFC viewer makes (not on this platform: no objects).
		/// </summary>
		[Theory]
		[InlineData("IfcImportSb", true, true)]
		[InlineData("importIfcPlans", false, true)]
		[InlineData("IfcView3D", true, false)]
		public void AnIfcFileIsReadIntoTheProjectAndTheDrawing(string command, bool inDrawingProject, bool plansPlaced)
		{
			string path = StoreyFile();
			string printed = RunOnFile(command, path);
			Assert.DoesNotContain("Exception", printed);

			// the plan's walls, door and room, and the plan's border, placed in the drawing
			var placed = Pelvira.Engine.Database.Active.Objects.Select(o => o.Managed).ToList();
			Assert.Equal(plansPlaced ? 2 : 0, placed.OfType<McPTWall>().Count());
			Assert.Equal(plansPlaced, placed.OfType<Pelvira.Architecture.McRoom>().Any());
			if (plansPlaced)
			{
				// with the file's geometry, moved with the plan: a wall of 6000 along X, then one of 4000 along Y, 260 wide; the room's number
				var walls = placed.OfType<McPTWall>().ToList();
				Assert.True((walls[0].EndPoint - walls[0].StartPoint).IsEqualTo(new Vector3d(6000, 0, 0)), walls[0].StartPoint + " " + walls[0].EndPoint);
				Assert.True(walls[1].StartPoint.IsEqualTo(walls[0].EndPoint), walls[1].StartPoint.ToString());
				Assert.True((walls[1].EndPoint - walls[1].StartPoint).IsEqualTo(new Vector3d(0, 4000, 0)), walls[1].EndPoint.ToString());
				Assert.All(walls, w => Assert.Equal(260, w.Width, 6));
				Assert.Equal("101", placed.OfType<Pelvira.Architecture.McRoom>().Single().Number);
			}

			var drawingProject = Pelvira.Projects.McProjectManager.GetProject(Pelvira.Projects.McProjectManager.GetPrjType.GetCurrent, Pelvira.Projects.McProjectManager.Root_ARCH);
			Assert.Equal(inDrawingProject, drawingProject != null);
			if (!inDrawingProject)
				return;
			SolutionNode solution = ArchApp.CreateArchSolutionFromMcProject(drawingProject);
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
			{
				var project = solution.NodeStorage.GetChildren<ProjectNode>(false).Single();
				Assert.Equal(path, project.IfcFileName);
				var plan = project.NodeStorage.GetChildren<FloorPlanNode>(true).Single();
				Assert.Equal(plansPlaced, plan.IsOnDrawing);
				Assert.Equal("Ground floor", plan.Storey.LongName);
				Assert.Equal(2, plan.GetProducts<WallNode>().Count());
				Assert.Equal("101", plan.GetProducts<RoomNode>().Single().Number);
				var door = plan.GetProducts<DoorNode>().Single();
				Assert.Equal(900, door.Width, 6);
				Assert.Equal(2100, door.Height, 6);
				// in the middle of the opening, which starts 1500 along the wall
				Assert.True(door.Origin.IsEqualTo(new Point3d(1950, 0, 0)), door.Origin.ToString());
			}
		}

		/// <summary>
		/// The update of an imported project from its file, once the file holds no project (an IFC
		/// file with no entities), imports nothing and keeps the project's walls.
		/// </summary>
		[Fact]
		public void AnUpdateFromAFileWithNoProjectKeepsTheProject()
		{
			string path = StoreyFile();
			Assert.DoesNotContain("Exception", RunOnFile("IfcImportSb", path));
			File.WriteAllText(path, "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\nFILE_NAME('','',(''),(''),'','','');\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\nENDSEC;\nEND-ISO-10303-21;\n");
			SolutionNode solution = ArchApp.CreateArchSolutionFromMcProject(Pelvira.Projects.McProjectManager.GetProject(Pelvira.Projects.McProjectManager.GetPrjType.GetCurrent, Pelvira.Projects.McProjectManager.Root_ARCH));
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				ProjectNode project = solution.NodeStorage.GetChildren<ProjectNode>(false).Single();
				ARRoot.App.IfcUpdate(project);
				Assert.Equal(2, project.NodeStorage.GetChildren<FloorPlanNode>(true).Single().GetProducts<WallNode>().Count());
			}
		}

		/// <summary>A file that is not IFC STEP text is refused: no project, nothing in the drawing.</summary>
		[Fact]
		public void AFileThatIsNotIfcIsRefused()
		{
			string path = Path.Combine(Path.GetTempPath(), "arch-not-ifc.ifc");
			File.WriteAllText(path, "a plain text, not an IFC file");
			string printed = RunOnFile("IfcImportSb", path);
			Assert.Contains("not IFC", printed);
			Assert.Empty(Pelvira.Engine.Database.Active.Objects);
			Assert.Null(Pelvira.Projects.McProjectManager.GetProject(Pelvira.Projects.McProjectManager.GetPrjType.GetCurrent, Pelvira.Projects.McProjectManager.Root_ARCH));
		}
	}
}
