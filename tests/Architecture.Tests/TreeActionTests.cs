using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>
	/// The project tree's actions as the panel runs them: its command items (which cannot load
	/// under Mono: their base class holds a WPF image) hand their work to McCommandExecutor, which
	/// runs it in the host's command arch_delegate_node_storage_command, in a transaction of the
	/// drawing's project.
	/// </summary>
	[Collection("host")]
	public class TreeActionTests
	{
		public TreeActionTests()
		{
			Host.Start();
		}

		/// <summary>Nodes made in the drawing's project, in a transaction of their own.</summary>
		internal static T MadeInTheDrawing<T>(System.Func<SolutionNode, T> make)
		{
			bool isNew;
			SolutionNode solution = new CurrentArchSolutionProvider(ARRoot.App).Provide(out isNew);
			using (NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
				return make(solution);
		}

		/// <summary>
		/// The floor plan of a project made in the drawing's project, placed on the drawing by the
		/// tree's "place on the drawing" (PlaceFloorPlanCommand's work) with its frame at 1000,0.
		/// </summary>
		internal static FloorPlanNodeBase PlacedPlan()
		{
			FloorPlanNodeBase plan = MadeInTheDrawing(solution => NodeStorageTests.BuildProject(solution).Sites.Single().Buildings.Single().Storeys.Single().FloorPlans.Single());
			Pelvira.Engine.NativeHost.Input = new System.IO.StringReader("1000,0\n");
			bool placed = false;
			new McCommandExecutor().ExecuteCommand(tr =>
			{
				if (tr.ActivateNode(plan))
					placed = (plan.FloorBorder ?? new FloorBorderNode(plan)).PlaceOnDrawing();
			});
			Assert.True(placed);
			return plan;
		}

		/// <summary>
		/// "Add site" and "add building" (CreateSiteCommand's and CreateBuildingCommand's work: the
		/// node activated in the command's transaction, then its child made) on a project of the
		/// drawing are kept in the drawing's project; each action runs once.
		/// </summary>
		[Fact]
		public void SiteAndBuildingAddedThroughTheDelegateCommandAreKeptInTheDrawing()
		{
			ProjectNode project = MadeInTheDrawing(solution => new ProjectNode(solution) { Name = "House" });

			var executor = new McCommandExecutor();
			int runs = 0;
			executor.ExecuteCommand(tr =>
			{
				runs++;
				if (tr.ActivateNode(project))
					project.Sites.Create("Site 1");
			});
			executor.ExecuteCommand(tr =>
			{
				SiteNode site = tr.ActivateNode(project) ? project.Sites.Single() : null;
				if (tr.ActivateNode(site))
					site.Buildings.Create("Building 1");
			});
			// the command typed again finds no action left to run
			Host.Run(McCommandExecutor.g_DelegateNodeStorageCommandName, "");
			Assert.Equal(1, runs);

			SolutionNode read = ArchApp.CreateArchSolutionFromMcProject(McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, McProjectManager.Root_ARCH));
			using (NodeStorageTransaction.BeginWith(read, TransactionTypes.Read))
			{
				BuildingNode building = read.Projects.Single().Sites.Single().Buildings.Single();
				Assert.Equal("Building 1", building.Name);
				Assert.NotNull(building.UbiquitousFloorPlan);
			}
		}

		/// <summary>
		/// "Place on the drawing" of a floor plan (PlaceFloorPlanCommand's work) puts the plan's
		/// format frame where the user points, bound to the plan's floor border, and puts the plan's
		/// origin half the frame's drawing area away from the frame's corner; a slab then placed
		/// inside the frame becomes a product of the plan, and so does a wall (by the box of its
		/// outline); a library part placed on the slab is embedded in it.
		/// </summary>
		[Fact]
		public void AFloorPlanPlacedOnTheDrawingGetsItsFrameAndTheSlabsPlacedInIt()
		{
			FloorPlanNodeBase plan = PlacedPlan();

			McFormat frame = Pelvira.Engine.Database.Active.Objects.Select(o => o.Managed).OfType<McFormat>().Single();
			Assert.Equal(new Point3d(1000, 0, 0), frame.Origin);
			using (var tr = NodeStorageTransaction.Begin(TransactionTypes.Read))
			{
				var border = (FloorBorderNode)McPrjNodeStorage.GetFromCacheOrCreateActivated(frame.DbEntity.ProjectNode, tr);
				Assert.Equal(plan.Id, border.FloorPlan.Id);
				// an A4 frame's drawing area is 185 by 287
				Assert.Equal(new Point3d(1092.5, 143.5, 0), border.FloorPlan.Origin);
			}

			Host.Run("Slab", "1020,20\n1180,20\n1180,250\n1020,250\n\n");
			McSlab slab = Pelvira.Engine.Database.Active.Objects.Select(o => o.Managed).OfType<McSlab>().Single();
			using (var tr = NodeStorageTransaction.Begin(TransactionTypes.Read))
			{
				Assert.True(tr.ActivateNode(plan));
				Assert.Equal(slab.ID, plan.GetProducts<SlabNode>().Single().DbEntity.ID);
			}

			McPTWall wall = new McPTWall { StartPoint = new Point3d(1030, 40, 0), EndPoint = new Point3d(1170, 40, 0), Width = 10 };
			wall.DbEntity.AddToCurrentDocument();
			Pelvira.Objects.McParametricObject part = new Pelvira.Objects.McParametricObject { Origin = new Point3d(1100, 100, 0) };
			part.DbEntity.AddToCurrentDocument();
			Assert.True(slab.EmbeddedElements.Contains(part.ID));
			using (var tr = NodeStorageTransaction.Begin(TransactionTypes.Read))
			{
				Assert.True(tr.ActivateNode(plan));
				Assert.Equal(wall.ID, plan.GetProducts<WallNode>().Single().DbEntity.ID);
			}
		}
	}
}
