using System.Linq;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The project hierarchy on the node storage held in memory, and its transactions.</summary>
	[Collection("host")]
	public class NodeStorageTests
	{
		public NodeStorageTests()
		{
			Host.Start();
		}

		/// <summary>A site, building, level, storey and floor plan as the tree's actions make them.</summary>
		internal static ProjectNode BuildProject(SolutionNode solution)
		{
			var project = new ProjectNode(solution) { Name = "House" };
			var site = project.Sites.Create("Site 1");
			var building = site.Buildings.Create("Building 1");
			var level = new LevelNode(building.Levels) { Name = "Level 0", Elevation = 0 };
			var storey = building.Storeys.Create("Storey 1", level);
			storey.FloorPlans.Create("Plan 1");
			return project;
		}

		[Fact]
		public void AProjectMadeInATransactionIsKeptWithItsHierarchy()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				Assert.NotNull(tr);
				BuildProject(solution);
			}

			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
			{
				var project = solution.NodeStorage.GetChildren<ProjectNode>(false).Single();
				Assert.Equal("House", project.Name);
				var building = project.Sites.Single().Buildings.Single();
				Assert.Equal("Building 1", building.Name);
				var storey = building.Storeys.Single();
				Assert.Equal("Storey 1", storey.Name);
				Assert.Equal("Level 0", storey.GetLevels().Single().Name);
				Assert.Equal("Plan 1", storey.FloorPlans.Single().Name);
				// A building has its construction-lines plan from the start.
				Assert.NotNull(building.UbiquitousFloorPlan);
			}
		}

		/// <summary>
		/// A product of the building's construction-lines plan (the ubiquitous plan), copied onto
		/// the storey's plan, erased, takes its copy and their position with it.
		/// </summary>
		[Fact]
		public void AProductOfTheUbiquitousPlanErasedTakesItsCopyAndPositionWithIt()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				var building = BuildProject(solution).Sites.Single().Buildings.Single();
				var wall = new WallNode(building.UbiquitousFloorPlan);
				building.UbiquitousFloorPlan.EnsureProductsExistanceOnDependantFloorPlans();
				var position = wall.Position;
				Assert.Equal(2, position.ProductInstanceCount);
				wall.Erase();
				Assert.Empty(building.Storeys.Single().FloorPlans.Single().GetProducts());
				Assert.Equal(0, position.ProductInstanceCount);
			}
		}

		/// <summary>
		/// In the drawing's project, what a transaction made and then undid is gone (the drawing's
		/// undo takes it back), while what a closed one made stays.
		/// </summary>
		[Fact]
		public void WhatAnUndoneTransactionMadeInTheDrawingIsGone()
		{
			bool isNew;
			SolutionNode solution = new Pelvira.Architecture.Tools.CurrentArchSolutionProvider(ARRoot.App).Provide(out isNew);
			Assert.NotNull(solution);
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				new ProjectNode(solution) { Name = "Kept" };
			}
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				new ProjectNode(solution) { Name = "Dropped" };
				tr.Undo();
			}
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
			{
				Assert.Equal(new[] { "Kept" }, solution.NodeStorage.GetChildren<ProjectNode>(false).Select(p => p.Name).ToArray());
			}
		}

		/// <summary>The descriptor of a property never set reads null, as the property's getter does.</summary>
		[Fact]
		public void TheDescriptorOfAPropertyNeverSetReadsNull()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.Read))
			{
				var descriptor = (System.ComponentModel.PropertyDescriptor)solution.NodeStorage.GetPrjPropertyDescriptor("Note");
				Assert.Null(descriptor.GetValue(null));
			}
		}

		/// <summary>
		/// A material collection named, or given by its id, in the property grid for an object's
		/// materials is found in the material group of the project, and set on the object.
		/// </summary>
		[Fact]
		public void AMaterialCollectionNamedInThePropertyGridIsFoundAndSet()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				var group = BuildProject(solution).MaterialsRoot.GetMaterialGroup(StyleCategory.Wall);
				var stored = group.Add(new Pelvira.Architecture.Materials.MaterialLayerCollection { new MaterialLayer(250) }, "Brick 250");
				var owner = Pelvira.Architecture.ViewModels.MaterialLayersControlViewModel.CreateDefaultMaterialLayersObject();
				var property = new Pelvira.Architecture.Models.MaterialLayerCollectionProperty(owner, "Materials", group);
				Assert.Equal(stored.Id, (property.Converter.ConvertFrom(stored.Id.ToString()) as IMaterialLayerCollectionNode)?.Id);
				property.SetValue(owner, property.Converter.ConvertFrom("Brick 250"));
				Assert.Equal(250, owner.Materials.Single().Width);
			}
		}

		/// <summary>
		/// A nested transaction that takes a node held by another transaction gives it back when
		/// it ends; its parent's end leaves that node with the other transaction.
		/// </summary>
		[Fact]
		public void ANestedTransactionsParentLeavesANodeOfAnotherTransactionWithIt()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			var other = new SolutionNode(new MemoryNodeStorage());
			using (var holder = NodeStorageTransaction.BeginWith(other, TransactionTypes.ReadWrite))
			{
				using (var parent = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
				{
					using (var child = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
					{
						Assert.True(child.ActivateNode(other));
					}
				}
				Assert.Same(holder, other.NodeStorage.Transaction);
			}
		}

		/// <summary>A node's copy has the node's name.</summary>
		[Fact]
		public void ACopiedNodeKeepsItsName()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				var storey = BuildProject(solution).Sites.Single().Buildings.Single().Storeys.Single();
				var copy = storey.FloorPlans.Single().NodeStorage.CopyNode(storey.NodeStorage);
				Assert.Equal("Plan 1", copy.Name);
			}
		}

		/// <summary>An element embedded in a slab reads back with the embedding type it was given.</summary>
		[Fact]
		public void AnElementEmbeddedInASlabReadsBackWithItsEmbeddingType()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				var plan = BuildProject(solution).Sites.Single().Buildings.Single().Storeys.Single().FloorPlans.Single();
				var slab = new SlabNode(plan);
				slab.AddEmbeddedElement(new ContourNode(plan), "Niche", SlabElementEmbeddingType.Concave);
				Assert.Equal(SlabElementEmbeddingType.Concave, slab.GetEmbeddedElements().Single().EmbeddingType);
			}
		}
	}
}
