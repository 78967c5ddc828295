using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorreVan;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The project of the drawing written to an IFC file by IfcExportSb.</summary>
	[Collection("host")]
	public class IfcExportTests
	{
		public IfcExportTests()
		{
			Host.Start();
			LorreVan.Tests.Data.Init();
		}

		/// <summary>
		/// The project tree's export action hands its project to IfcExportSb, whose save dialog
		/// names the file (the file provider here): the file reads back with the project's site, building, storey and wall.
		/// </summary>
		[Fact]
		public void IfcExportSbWritesTheProjectToTheChosenFile()
		{
			bool isNew;
			SolutionNode solution = new CurrentArchSolutionProvider(ARRoot.App).Provide(out isNew);
			ProjectNode project;
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				project = NodeStorageTests.BuildProject(solution);
				var plan = project.Sites.Single().Buildings.Single().Storeys.Single().FloorPlans.Single();
				// a wall as placing it on the plan keeps it
				var wall = new WallNode(plan)
				{
					StartPoint = new Point3d(1000, 0, 0), EndPoint = new Point3d(7000, 0, 0), Height = 3000, Thickness = 250,
					IsArc = false, Bulge = 0, InStoreyLevel = 0, OffsetFromCenter = 0, BearingType = WallType.Main, AxisJustify = McPTWall.WallJusttify.WALL_JUSTIFY_CENTER,
				};
				var outline = new Polyline3d(new[] { new Point3d(1000, -125, 0), new Point3d(7000, -125, 0), new Point3d(7000, 125, 0), new Point3d(1000, 125, 0), new Point3d(1000, -125, 0) });
				wall.Contours = new List<LocationLoops> { new LocationLoops(outline, new List<Polyline3d>()) };
			}
			string path = Export(project, "arch-export.ifc");

			using (var model = new Model(XbimSchemaVersion.Ifc2X3))
			{
				Assert.True(model.OpenIfcFile(path));
				Assert.Equal("House", model.Project.Name);
				// a node's name is the zone's number (the IFC Name; LorreVan's Name is the LongName)
				Assert.Equal("Site 1", model.Objects<Site>().Single().Number);
				Assert.Equal("Building 1", model.Objects<Building>().Single().Number);
				Assert.Equal("Storey 1", model.Objects<Storey>().Single().Number);
				var read = model.Objects<AxisWall>().Single();
				Assert.True(read.StartPoint.IsEqualTo(new Point3d(1000, 0, 0)), read.StartPoint.ToString());
				Assert.True(read.EndPoint.IsEqualTo(new Point3d(7000, 0, 0)), read.EndPoint.ToString());
				// valid IFC: an optional list with no items is not given, and each shape representation has its context
				Assert.DoesNotContain("()", File.ReadAllText(path));
				var representations = model.XBimModel.Instances.OfType<IIfcShapeRepresentation>().ToList();
				Assert.NotEmpty(representations);
				Assert.All(representations, r => Assert.Equal("Model", r.ContextOfItems?.ContextType?.ToString()));
			}
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
				Assert.Equal(path, solution.NodeStorage.GetChildren<ProjectNode>(false).Single().IfcFileName);
		}

		/// <summary>
		/// A slab and a roof drawn (Slab, Roof) and a wall added inside a floor plan placed on the
		/// drawing become products of the plan with their object's values, so that IfcExportSb
		/// writes them: they read back, the roof with its slab.
		/// </summary>
		[Fact]
		public void ASlabARoofAndAWallInAPlacedPlanAreExported()
		{
			FloorPlanNodeBase plan = TreeActionTests.PlacedPlan();
			const string insideTheFrame = "1020,20\n1180,20\n1180,250\n1020,250\n\n";
			Host.Run("Slab", insideTheFrame);
			Host.Run("Roof", insideTheFrame);
			new McPTWall { StartPoint = new Point3d(1020, 20, 0), EndPoint = new Point3d(1170, 20, 0), Width = 10, Height = 30 }.DbEntity.AddToCurrentDocument();

			string path = Export(TreeActionTests.MadeInTheDrawing(solution => solution.Projects.Single()), "arch-export-slabs.ifc");
			using (var model = new Model(XbimSchemaVersion.Ifc2X3))
			{
				Assert.True(model.OpenIfcFile(path));
				var slabs = model.Objects<LorreVan.Architecture.Slab>().ToList();
				Assert.Equal(new IfcSlabTypeEnum?[] { IfcSlabTypeEnum.FLOOR, IfcSlabTypeEnum.ROOF }, slabs.Select(slab => slab.Type).ToArray());
				Assert.Single(model.Objects<LorreVan.Architecture.Roof>());
				var wall = model.Objects<AxisWall>().Single();
				Assert.True((wall.EndPoint - wall.StartPoint).IsEqualTo(new Vector3d(150, 0, 0)), wall.StartPoint + " " + wall.EndPoint);
			}
		}

		/// <summary>
		/// A building read by IfcImportSb and exported again: its plan's frame, laid out at the scale
		/// that the plan's extent needs, holds the walls, so a slab drawn over them joins the plan; the
		/// file holds the walls, the door's opening, the room with its number and the slab.
		/// </summary>
		[Fact]
		public void AnImportedBuildingIsExportedAgainWithItsRoomAndASlabDrawnOverItsWalls()
		{
			IfcImportTests.RunOnFile("IfcImportSb", IfcImportTests.StoreyFile());
			var placed = Pelvira.Engine.Database.Active.Objects.Select(o => o.Managed).ToList();
			BoundBlock sheet = placed.OfType<Pelvira.Symbols.McFormat>().Single().GetArea().Single().OrthoBoundBlock();
			var walls = placed.OfType<McPTWall>().ToList();
			Assert.All(walls, wall => Assert.True(sheet.Contains(wall.StartPoint) && sheet.Contains(wall.EndPoint), sheet.BasePoint + " " + wall.EndPoint));
			Point3d corner = walls[0].StartPoint;
			Host.Run("Slab", string.Join("\n", new[] { new Vector3d(100, -100, 0), new Vector3d(900, -100, 0), new Vector3d(900, 500, 0), new Vector3d(100, 500, 0) }
				.Select(offset => (corner + offset).X + "," + (corner + offset).Y)) + "\n\n");

			string path = Export(TreeActionTests.MadeInTheDrawing(solution => solution.Projects.Single()), "arch-reexport.ifc");
			using (var model = new Model(XbimSchemaVersion.Ifc2X3))
			{
				Assert.True(model.OpenIfcFile(path));
				Assert.Equal(2, model.Objects<AxisWall>().Count());
				Assert.Single(model.Objects<LorreVan.Architecture.Opening>());
				Assert.Equal("101", model.Objects<Space>().Single().Number);
				// the storey aggregates the room once
				Assert.Single(model.XBimModel.Instances.OfType<IIfcRelAggregates>().Single(r => r.RelatedObjects.OfType<IIfcSpace>().Any()).RelatedObjects);
				Assert.Single(model.Objects<LorreVan.Architecture.Slab>());
			}
		}

		/// <summary>
		/// An imported building exported twice to the same file: the second export reuses the
		/// room's space of the first and gives it its boundaries once, not a second set on top.
		/// </summary>
		[Fact]
		public void ARoomExportedAgainToItsFileKeepsOneSetOfBoundaries()
		{
			IfcImportTests.RunOnFile("IfcImportSb", IfcImportTests.StoreyFile());
			ProjectNode project = TreeActionTests.MadeInTheDrawing(solution => solution.Projects.Single());
			int Boundaries(string path)
			{
				using (var model = new Model(XbimSchemaVersion.Ifc2X3))
				{
					Assert.True(model.OpenIfcFile(path));
					Assert.Single(model.Objects<Space>());
					return model.XBimModel.Instances.OfType<IIfcRelSpaceBoundary>().Count();
				}
			}
			int first = Boundaries(Export(project, "arch-boundaries.ifc"));
			Assert.NotEqual(0, first);
			Assert.Equal(first, Boundaries(Export(project, "arch-boundaries.ifc", again: true)));
		}

		/// <summary>
		/// Runs IfcExportSb on a project as the project tree's export action hands it over, the file
		/// named through the export's file provider where its save dialog would name it; the file's
		/// path (written anew, or again over the file of an earlier export). Every object of the
		/// project is written: none is reported left out.
		/// </summary>
		private static string Export(ProjectNode project, string name, bool again = false)
		{
			string path = Path.Combine(Path.GetTempPath(), name);
			if (!again)
				File.Delete(path);
			ARRoot.App.IfcExportFilenameProvider = new Pelvira.Ifc.IfcViewer.Tools.SpecifiedFilenameProvider(path);
			IfcCommands.ExportedProject = project;
			try
			{
				Assert.DoesNotContain("not exported", Host.Run("IfcExportSb", ""));
			}
			finally
			{
				ARRoot.App.IfcExportFilenameProvider = null;
			}
			return path;
		}
	}
}
