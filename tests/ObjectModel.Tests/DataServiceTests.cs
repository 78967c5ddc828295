/*
 * Builds a folder tree through a Connection after a Reset. GetRoot with create set to false
 * returns null for a missing path, and with true it creates the path and its parent. Elements are
 * found by ID and by type filter.
 */
using System.Linq;
using Pelvira.DataServices;
using Pelvira.Engine;
using Xunit;

namespace ObjectModel.Tests
{
	[Collection("host")]
	public class DataServiceTests
	{
		[Fact]
		public void FoldersAndElementsFormATreeThatFiltersSearch()
		{
			DataService.Reset();
			Connection connection = new Connection();
			Assert.Null(connection.GetRoot("Catalog\\Walls", false));
			Folder walls = connection.GetRoot("Catalog\\Walls", true);
			Folder catalog = connection.GetRoot("Catalog");
			Assert.Equal(catalog.ID, walls.Parent.ID);
			Element brick = walls.CreateElement("Brick", DbDataTypes.ObjWall);
			catalog.CreateElement("Door", DbDataTypes.ObjDoor);

			Assert.Equal("Walls", connection.GetElement(brick.ID).Parent.Name);
			Assert.Equal(new[] { "Brick" }, connection.GetElements(new ElementFilter { DataType = DbDataTypes.ObjWall }).Select(e => e.Name));
			Assert.Equal(new[] { "Door" }, catalog.GetElements(new ElementFilter()).Select(e => e.Name));
			// With IncludeSubfolders set, the count is Door in Catalog plus Brick in Walls, which
			// gives 2.
			Assert.Equal(2, catalog.GetElements(new ElementFilter { IncludeSubfolders = true }).Count);

			brick.Delete();
			Assert.Null(connection.GetElement(brick.ID));
			Assert.Empty(walls.GetElements());
		}
	}
}
