using System;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>The slabs and roofs that the architecture places in the drawing.</summary>
	[Collection("host")]
	public class PlacementTests
	{
		public PlacementTests()
		{
			Host.Start();
		}

		/// <summary>
		/// Slab and Roof ask for the corners of a contour and put their object on it in the drawing;
		/// run with no architecture project in the drawing, they link it to no floor plan.
		/// </summary>
		[Fact]
		public void SlabAndRoofArePlacedOnTheContourTypedWithNoProject()
		{
			const string rectangle = "0,0\n6000,0\n6000,4000\n0,4000\n\n";
			string printed = Host.Run("Slab", rectangle) + Host.Run("Roof", rectangle);
			Assert.True(printed.IndexOf("Exception", StringComparison.Ordinal) < 0, printed);
			var placed = Database.Active.Objects.Where(o => !o.Erased).Select(o => o.Managed).OfType<McSlabBase>().ToList();
			Assert.Equal(new[] { typeof(McSlab), typeof(McRoof) }, placed.Select(o => o.GetType()).ToArray());
			Assert.All(placed, o => Assert.Equal(6000 * 4000, o.GrossArea, 3));
			Assert.All(placed, o => Assert.Equal(20000, o.Perimeter, 3));
			Assert.All(placed, o => Assert.Null(o.DbEntity.ProjectNode));
		}

		/// <summary>
		/// A slab turned (here nearly half round about the middle of its slope's pivot axis, so the
		/// axis's start comes near where its end was) keeps its pivot axis, turned.
		/// </summary>
		[Fact]
		public void ASlabTurnedKeepsItsPivotAxisTurned()
		{
			Host.Run("Slab", "0,0\n6000,0\n6000,4000\n0,4000\n\n");
			McSlab slab = Database.Active.Objects.Where(o => !o.Erased).Select(o => o.Managed).OfType<McSlab>().Single();
			Point3d start = new Point3d(1000, 2000, 0), end = new Point3d(5000, 2000, 0);
			slab.PivotAxisStartPoint = start;
			slab.PivotAxisEndPoint = end;
			Matrix3d turn = Matrix3d.Rotation(Math.PI * 179 / 180, Vector3d.ZAxis, new Point3d(3000, 2000, 0));
			Assert.True(slab.DbEntity.Transform(turn));
			Assert.True(slab.PivotAxisStartPoint.DistanceTo(start.TransformBy(turn)) < 1e-6, slab.PivotAxisStartPoint.ToString());
			Assert.True(slab.PivotAxisEndPoint.DistanceTo(end.TransformBy(turn)) < 1e-6, slab.PivotAxisEndPoint.ToString());
		}

		/// <summary>
		/// A slab placed by a slab style's "place" action (StyledObjectPlacer, which runs Slab) in a
		/// floor plan on the drawing takes the style; a Slab typed after it has none.
		/// </summary>
		[Fact]
		public void APlainSlabAfterAStyledOneHasNoStyle()
		{
			FloorPlanNodeBase plan = TreeActionTests.PlacedPlan();
			StyleNode style = TreeActionTests.MadeInTheDrawing(solution =>
			{
				var project = solution.Projects.Single();
				Pelvira.Architecture.ProjectNode.CreateDefaultNodes(project);
				return project.StylesRoot.GetStyleGroup(StyleCategory.Slab).CreateStyle();
			});
			NativeHost.Input = new System.IO.StringReader("1020,20\n1080,20\n1080,100\n1020,100\n\n");
			new StyledObjectPlacer(style).StartObjectPlacement();
			Host.Run("Slab", "1100,20\n1180,20\n1180,100\n1100,100\n\n");

			using (var tr = Pelvira.Architecture.Persistance.NodeStorageTransaction.Begin(Pelvira.Architecture.Persistance.TransactionTypes.Read))
			{
				Assert.True(tr.ActivateNode(plan));
				Assert.Equal(new[] { style.Id, Guid.Empty }, plan.GetProducts<SlabNode>().Select(slab => slab.StyleId).ToArray());
			}
		}

		/// <summary>A storey plan zone (either of its two classes) turned by 30 degrees keeps its shape, turned.</summary>
		[Fact]
		public void AStoreyZoneTurnedKeepsItsRectangleTurned()
		{
			StoreyZoneEntity zone = new StoreyZoneEntity();
			McFloorBorder border = new McFloorBorder();
			zone.End = border.End = new Point3d(4000, 3000, 0);
			zone.Position = border.Position = Point3d.Origin;
			Matrix3d turn = Matrix3d.Rotation(Math.PI / 6, Vector3d.ZAxis, Point3d.Origin);
			foreach (Pelvira.CustomObjectBase.McCustomBase placed in new Pelvira.CustomObjectBase.McCustomBase[] { zone, border })
			{
				placed.DbEntity.AddToCurrentDocument();
				Assert.True(placed.DbEntity.Transform(turn));
				Point3d[] area = ((Pelvira.DataServices.IAreaObject)placed).GetArea().Single().Points.ToArray();
				foreach (Point3d corner in new[] { new Point3d(0, 0, 0), new Point3d(4000, 0, 0), new Point3d(4000, 3000, 0), new Point3d(0, 3000, 0) })
					Assert.Contains(area, point => point.DistanceTo(corner.TransformBy(turn)) < 1e-6);
			}
		}
	}
}
