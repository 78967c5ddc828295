using System.Linq;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class ArchitectureTests
	{
		/// <summary>
		/// A wall and a window made and joined as 003's floor plans do (FloorPlansMethods): read back
		/// from the drawing by id, the wall keeps its points and justification, has the outline of
		/// its faces and holds the window, which is known by its class id (as the openings list
		/// picks windows and doors).
		/// </summary>
		[Fact]
		public void WallWithWindowIsReadBackFromTheDrawing()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McPTWall wall = new McPTWall();
			wall.StartPoint = new Point3d(0, 0, 0);
			wall.EndPoint = new Point3d(5000, 0, 0);
			wall.Justtify = McPTWall.WallJusttify.WALL_JUSTIFY_LEFT;
			wall.WallType = WallType.Partition;
			wall.Width = 200;
			Assert.True(wall.DbEntity.AddToCurrentDocument());
			McPTWindow window = new McPTWindow();
			window.Width = 1200;
			window.WallID = wall.ID;
			Assert.True(window.DbEntity.AddToCurrentDocument());
			wall.SubObjects.Add(window.ID);
			wall.SubObjects.Add(window.ID);

			McPTWall found = wall.ID.GetObjectOfType<McPTWall>();
			Assert.Equal(new Point3d(5000, 0, 0), found.EndPoint);
			Assert.Equal(McPTWall.WallJusttify.WALL_JUSTIFY_LEFT, found.Justtify);
			Assert.Equal(WallType.Partition, found.WallType);
			Assert.Equal(new[] { window.ID }, found.SubObjects);
			Polyline3d outline = Assert.Single(found.GetConnectedContour());
			Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5000, 0, 0), new Point3d(5000, -200, 0), new Point3d(0, -200, 0) },
				new[] { 0, 1, 2, 3 }.Select(i => outline.Vertices[i].Point));
			McEntity opening = window.ID.GetObjectOfType<McEntity>();
			Assert.Equal(McPTWindow.TypeID, opening.ClassID);
			Assert.NotEqual(McPTDoor.TypeID, opening.ClassID);
			Assert.Equal(1200.0, ((McPTWindow)opening).Width);
			Assert.Equal(wall.ID, ((McPTWindow)opening).WallID);
			Assert.Equal(6126595229629365309L, ((McPTWindow)opening).TemplateID);
		}

		/// <summary>
		/// A room given its contour as 003's floor plans do (its Loops): read back from the drawing,
		/// its area is that of its contour with the holes taken off, as the floor explication lists it.
		/// </summary>
		[Fact]
		public void RoomAreaIsThatOfItsContoursLessTheirHoles()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McRoom room = new McRoom();
			room.Number = "101";
			LocationLoops loops = new LocationLoops(Polyline3d.CreateRectangle(new Point3d(0, 0, 0), new Point3d(4000, 3000, 0)));
			loops.Internal.Add(Polyline3d.CreateRectangle(new Point3d(1000, 1000, 0), new Point3d(1500, 1500, 0)));
			room.Loops.Add(loops);
			Assert.True(room.DbEntity.AddToCurrentDocument());

			McRoom found = room.ID.GetObjectOfType<McRoom>();
			Assert.Equal("101", found.Number);
			Assert.Equal(4000.0 * 3000 - 500 * 500, found.Area, 6);
			// 003's finishing table takes the rooms among objects by their class.
			Assert.True(found.DbEntity.IsKindOf(typeof(McRoom)));
			Assert.False(found.DbEntity.IsKindOf(typeof(McPTWall)));
		}
	}
}
