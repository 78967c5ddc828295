using Pelvira.DatabaseServices;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Ifc.IfcViewer.Tools;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The IFC viewer's entities of the drawing (McIfcEntity) and its project tree.</summary>
	[Collection("host")]
	public class IfcViewerTests
	{
		public IfcViewerTests()
		{
			Host.Start();
		}

		/// <summary>
		/// A property updated with an IFC value is kept as its text, as a new one is, so the entity
		/// is written and read back with it.
		/// </summary>
		[Fact]
		public void APropertyUpdatedWithAnIfcValueIsWrittenAndReadBack()
		{
			var entity = new McIfcEntity();
			entity.DbEntity.AddToCurrentDocument();
			entity.AddProperty(new IfcProperty("Material", "Pset_WallCommon", "Brick"));
			entity.AddProperty(new IfcProperty("Material", "Pset_WallCommon", new Xbim.Ifc4.MeasureResource.IfcLabel("Concrete")));

			var copy = (IMcIfcEntity)McEntity.DeserializeNewFromBytes(entity.SerializeToBytes());
			Assert.NotNull(copy);
			Assert.Equal("Concrete", copy.GetPropertyValueOrNull("Material", "Pset_WallCommon"));
		}

		/// <summary>An IFC type whose name only begins with IfcSpace is an object of the tree, not a space.</summary>
		[Fact]
		public void ASpaceHeaterIsAContainedObjectOfTheTree()
		{
			var heater = new McIfcEntity { IfcType = "IfcSpaceHeater" };
			Assert.IsType<IfcContainedObjectNode>(new LorreVanProjectAdapter().Convert(heater, null));
		}
	}
}
