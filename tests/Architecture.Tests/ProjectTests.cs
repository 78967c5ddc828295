using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Projects;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The architecture project kept in the drawing's project, its data version and its upgrade.</summary>
	[Collection("host")]
	public class ProjectTests
	{
		public ProjectTests()
		{
			Host.Start();
		}

		private static SolutionNode DrawingSolution()
		{
			return ArchApp.CreateArchSolutionFromMcProject(McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, McProjectManager.Root_ARCH));
		}

		/// <summary>
		/// The tree's actions make a project in the drawing's project (a new solution reads as data
		/// version 1.0); the upgrader, run as the project is loaded, brings it to 6.0 and renames the
		/// properties that older versions wrote.
		/// </summary>
		[Fact]
		public void AProjectKeptInTheDrawingIsUpgradedToTheCurrentDataVersion()
		{
			bool isNew;
			SolutionNode solution = new CurrentArchSolutionProvider(ARRoot.App).Provide(out isNew);
			Assert.NotNull(solution);
			Assert.True(isNew);
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				Assert.NotNull(tr);
				var project = NodeStorageTests.BuildProject(solution);
				project.Sites.Single().NodeStorage.SetPrjProperty("Ifc_Guid", "2O2Fr$t4X7Zf8NOew3FLOH");
			}

			VersionUpgrader.UpgradeSolution(McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, McProjectManager.Root_ARCH));

			SolutionNode read = DrawingSolution();
			Assert.NotNull(read);
			using (var tr = NodeStorageTransaction.BeginWith(read, TransactionTypes.Read))
			{
				Assert.Equal(new ArchVersion(6, 0), read.Version);
				var project = read.NodeStorage.GetChildren<ProjectNode>(false).Single();
				var site = project.Sites.Single();
				Assert.Equal("Storey 1", site.Buildings.Single().Storeys.Single().Name);
				Assert.Null(site.NodeStorage.GetPrjProperty("Ifc_Guid"));
				Assert.Equal("2O2Fr$t4X7Zf8NOew3FLOH", site.NodeStorage.GetPrjProperty("IfcGlobalId"));
			}
		}
	}
}
