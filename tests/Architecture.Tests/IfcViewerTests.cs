using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Pelvira.CustomObjectBase;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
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

		/// <summary>
		/// Stored shapes read into an entity (as an undo restores it) replace its own also when
		/// their count is the same: it takes their colour and transparency.
		/// </summary>
		[Fact]
		public void StoredShapesReadIntoAnEntityReplaceItsOwnOfTheSameCount()
		{
			McIfcEntity entity = Triangle(Color.Blue, 0), stored = Triangle(Color.Red, 0.5);
			byte[] data = stored.SerializeToBytes();

			// what the drawing stored (past the class id) read into the entity itself
			var context = new McSerializationContext(null, false) { CurrentObject = entity };
			Assert.NotNull(new McSerializer().ReadObject(new MemoryStream(data, 16, data.Length - 16), new StreamingContext(StreamingContextStates.All, context)));
			var drawn = new GeometryBuilder();
			entity.OnDraw(drawn);
			Assert.Equal(Color.Red.ToArgb(), drawn.Drawn.Single().Color.ToArgb());
			Assert.Equal(0.5, ((EntityGeometry)drawn.Drawn.Single().Geometry).Transparency);
		}

		private static McIfcEntity Triangle(Color color, double transparency)
		{
			var entity = new McIfcEntity();
			entity.DbEntity.AddToCurrentDocument();
			var mesh = new Mesh();
			Assert.True(mesh.InitAsShell(new[] { new Point3d(0, 0, 5), new Point3d(2, 0, 5), new Point3d(0, 2, 5) }, null, new[] { 3, 0, 1, 2 }));
			((IMcIfcEntity)entity).AddMesh(mesh, Matrix3d.Identity, color, transparency);
			return entity;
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
