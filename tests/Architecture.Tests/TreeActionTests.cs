using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Projects;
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

		/// <summary>
		/// "Add site" and "add building" (CreateSiteCommand's and CreateBuildingCommand's work: the
		/// node activated in the command's transaction, then its child made) on a project of the
		/// drawing are kept in the drawing's project; each action runs once.
		/// </summary>
		[Fact]
		public void SiteAndBuildingAddedThroughTheDelegateCommandAreKeptInTheDrawing()
		{
			bool isNew;
			SolutionNode solution = new CurrentArchSolutionProvider(ARRoot.App).Provide(out isNew);
			ProjectNode project;
			using (NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
				project = new ProjectNode(solution) { Name = "House" };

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
	}
}
