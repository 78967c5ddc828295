using System;
using System.IO;
using System.Linq;
using LorreVan.Architecture;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xunit;

namespace LorreVan.Tests
{
	/// <summary>
	/// A model of a storey with walls, an opening and a space, with materials and properties,
	/// written as IFC and read back.
	/// </summary>
	public class ModelTests
	{
		static ModelTests()
		{
			Data.Init();
		}

		[Fact]
		public void AStoreyWrittenAsIfcReadsBackWithItsObjectsRelationsAndProperties()
		{
			var model = Data.BuildStorey(out _);
			var file = Data.TempFile("storey.ifc");
			Assert.True(model.Save(file));

			var read = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.True(read.OpenIfcFile(file));

			Assert.Equal(2, read.Objects<LineWall>().Count());
			var opening = read.Objects<Opening>().Single();
			var space = read.Objects<Space>().Single();
			Assert.Equal("Living room", space.Name);
			Assert.Equal("Oak", space.GetPropertySingleValue("Pset_Finishes", "FloorFinish")?.ToString());
			var wall = read.Objects<LineWall>().Single(w => w.GetPropertySingleValue("Pset_WallCommon", "FireRating") != null);
			Assert.Equal("REI 60", wall.GetPropertySingleValue("Pset_WallCommon", "FireRating").ToString());
			Assert.Equal(wall.Guid, opening.ModifiedBuildingElement.Guid);
			Assert.Equal("Ground floor", wall.ParentStorey.Name);
			Assert.Equal(space.ParentStorey.Guid, wall.ParentStorey.Guid);
			Assert.Equal(new[] { "Brick", "Plaster" }, ((System.Collections.Generic.IEnumerable<MaterialLayer>)wall.Materials.MaterialLayerSet).Select(l => l.Material.Name));

			// the file the read model writes is the file it read
			var again = Data.TempFile("storey-again.ifc");
			Assert.True(read.Save(again));
			Assert.Equal(Data.Body(file), Data.Body(again));
		}

		[Fact]
		public void AFileThatIsNotIfcIsNotOpened()
		{
			var file = Data.TempFile("not-ifc.ifc");
			File.WriteAllText(file, "Walls: 2\nSpaces: 1\n");
			var model = new Model(XbimSchemaVersion.Ifc2X3);
			Assert.ThrowsAny<Exception>(() => model.OpenIfcFile(file));
			Assert.Empty(model.Objects<LineWall>());
		}

		[Fact]
		public void AnUnventilatedAirGapLayerReadsBackAsOne()
		{
			System.Collections.Generic.IEnumerable<MaterialLayer> layers = new MaterialLayerSet(new Model(XbimSchemaVersion.Ifc2X3), new[] { new MaterialLayer(50, null, MaterialLayerType.UnventilatedAirGap) });
			Assert.Equal(MaterialLayerType.UnventilatedAirGap, layers.Single().IsAir);
		}
	}
}
