using System;
using System.IO;
using System.Linq;
using LorreVan;
using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;
using Xbim.Common.Step21;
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
			// LorreVan finds its data one folder above the main assembly's, in 019_Pelvira/Data.
			string repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(IfcImportTests).Assembly.Location), ".."));
			AppDomain.CurrentDomain.SetData("MCS_MAIN_ASSEMBLY_PATH", Path.Combine(repository, "019_Pelvira", "Bins").Replace('/', '\\'));
		}

		/// <summary>A storey with two walls, an opening in the first and a room.</summary>
		private static Model BuildStorey()
		{
			var model = new Model(XbimSchemaVersion.Ifc2X3);
			var project = new Project(model, "House");
			var storey = project.CreateBuilding().CreateStorey();
			storey.Name = "Ground floor";
			var brick = new Material(model, "Brick");
			var layers = new MaterialLayerSet(model, new[] { new LorreVan.MaterialLayer(250, brick) }, "Wall 250");
			var wall = new LineWall(storey, layers, 3000, new Point3d(0, 0, 0), new Point3d(6000, 0, 0), MaterialJustify.Center);
			new LineWall(storey, layers, 3000, new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0), MaterialJustify.Center);
			new LorreVan.Architecture.Opening(model, wall, 900, 2100, 1500);
			var footprint = new Contour(new Polyline3d(new[] { new Point3d(0, 0, 0), new Point3d(6000, 0, 0), new Point3d(6000, 4000, 0), new Point3d(0, 4000, 0), new Point3d(0, 0, 0) }.ToList()));
			new Space(storey, 2700, footprint, new LorreVan.Internal.Location(), "101", "Living room");
			return model;
		}

		[Fact]
		public void AnIfcStoreyBecomesABuildingStoreyWithItsWallsAndRoom()
		{
			var solution = new SolutionNode(new MemoryNodeStorage());
			using (var tr = NodeStorageTransaction.BeginWith(solution, TransactionTypes.ReadWrite))
			{
				Assert.NotNull(tr);
				var adapter = new IfcImportAdapter();
				string errors = null;
				adapter.ModelImportCompleted += (sender, e) => errors = e.ErrorMessage;
				ProjectNode project = adapter.Import(BuildStorey(), solution);
				Assert.NotNull(project);
				Assert.True(string.IsNullOrEmpty(errors), errors);
				var building = project.Buildings.Concat(project.Sites.SelectMany(s => s.Buildings)).Single();
				var storey = building.Storeys.Single();
				Assert.Equal("Ground floor", storey.LongName);
				Assert.Single(storey.GetLevels());
				var plan = storey.FloorPlans.Single();
				var walls = plan.GetProducts<WallNode>().ToList();
				Assert.Equal(2, walls.Count);
				Assert.Contains(walls, w => w.StartPoint.IsEqualTo(new Point3d(0, 0, 0)) && w.EndPoint.IsEqualTo(new Point3d(6000, 0, 0)));
				var room = plan.GetProducts<RoomNode>().Single();
				Assert.Equal("101", room.Number);
			}
		}
	}
}
