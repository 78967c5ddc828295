using System.Linq;
using McKM.Facade;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The facade, fence and pile commands (stCreateFcRegion, stFence, stPile) past their gate.</summary>
	[Collection("host")]
	public class FacadeFencePileBehindGateTests : BehindTheGate
	{
		/// <summary>A polyline through the points (x, y) drawn in the drawing.</summary>
		private static McObjectId Draw(bool closed, params double[] xy)
		{
			var polyline = new Polyline3d(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0)).ToList());
			polyline.SetClosed(closed, false);
			var geometry = new DbGeometry { Geometry = new EntityGeometry(polyline) };
			Assert.True(geometry.DbEntity.AddToCurrentDocument());
			return geometry.ID;
		}

		/// <summary>An object placed in an undo point, as the commands' bodies place theirs; true if it was placed, else its changes are undone.</summary>
		private static bool Place(McEntity entity, McEntity.PlaceFlags flags)
		{
			using (var undo = new McUndoPoint())
			{
				undo.Start();
				bool placed = entity.PlaceObject(flags) == hresult.s_Ok;
				if (placed)
					entity.DbEntity.Update();
				else
					undo.Undo();
				return placed;
			}
		}

		/// <summary>Where the origin of an object's coordinate system lies.</summary>
		private static Point3d Origin(McEntity entity)
		{
			entity.GetECS(out Matrix3d ecs);
			return Point3d.Origin.TransformBy(ecs);
		}

		[Fact]
		public void AFacadeRegionTwoFencesAndTwoPilesArePlaced()
		{
			// stCreateFcRegion: the longest closed contour chosen bounds the region, the other is its
			// hole; an open polyline chosen bounds nothing; what was chosen is erased
			McObjectId[] chosen = { Draw(true, 0, 0, 6000, 0, 6000, 3000, 0, 3000), Draw(true, 1000, 1000, 2000, 1000, 2000, 2000, 1000, 2000), Draw(false, 0, 4000, 6000, 4000) };
			RunBehindTheGate(() => Assert.True(Place(new FcRegion(), McEntity.PlaceFlags.Normal)), string.Join(" ", chosen.Select(Handle)));
			Assert.Equal(new[] { 18000.0, 4000.0 }, Placed<FcRegion>().Single().GeometryCache.Select(g => g.Polyline.Length));
			Assert.Empty(Placed<DbGeometry>());

			// stFence: a fence a run, by the drawing method asked (its window is off, option 33501)
			// and two points; spans of 1000 are added while the length past its first span and the
			// spans it has holds another (a fence of 5000 has 4)
			RunBehindTheGate(() => Assert.True(Place(new KmFenceInst(), McEntity.PlaceFlags.Normal)), "LinearContour", "0,0", "5000,0");
			RunBehindTheGate(() => Assert.True(Place(new KmFenceInst(), McEntity.PlaceFlags.Normal)), "LinearContour", "0,3000", "0,7000");
			KmFenceInst[] fences = Placed<KmFenceInst>().OrderBy(f => Origin(f).Y).ToArray();
			Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(0, 3000, 0) }, fences.Select(Origin));
			Assert.Equal(new[] { 4, 3 }, fences.Select(f => f.Count_n));
			// a copy of the command's multiple insertion (kMultipleInsertion, the fence's Repeat)
			// keeps the spans of the fence it copies, however long it is drawn
			var copy = (KmFenceInst)((McDbObject)fences[1].DbEntity.Clone()).Entity;
			RunBehindTheGate(() => Assert.True(Place(copy, McEntity.PlaceFlags.kMultipleInsertion)), "LinearContour", "0,9000", "6000,9000");
			Assert.Equal(new Point3d(0, 9000, 0), Origin(copy));
			Assert.Equal(3, copy.Count_n);

			// stPile: a pile at a point, numbered in turn; placed without its window (whose edit asks
			// the licence again and is WPF), as the command places the copies of its multiple mode
			RunBehindTheGate(() => Assert.True(Place(new KmPileInst(), McEntity.PlaceFlags.kMultipleInsertion)), "0,0");
			RunBehindTheGate(() => Assert.True(Place(new KmPileInst(), McEntity.PlaceFlags.kMultipleInsertion)), "5000,0");
			KmPileInst[] piles = Placed<KmPileInst>().OrderBy(p => p.PositionNum).ToArray();
			Assert.Equal(new[] { 1, 2 }, piles.Select(p => p.PositionNum));
			Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5000, 0, 0) }, piles.Select(Origin));
		}

		/// <summary>A fence's conditional side view with the intermediate element switched off.</summary>
		[Fact]
		public void AFenceSideViewWithoutItsIntermediateElementDrawsNoSymbolOfIt()
		{
			var fence = new KmFenceInst();
			RunBehindTheGate(() => Assert.True(Place(fence, McEntity.PlaceFlags.Normal)), "LinearContour", "0,0", "5000,0");
			fence.ViewTypeValue = KmFenceInst.ViewType.Side;
			fence.IsIntermediateElementOn = false;
			var drawn = new GeometryBuilder();
			fence.OnDraw(drawn);
			// the handrail's symbol and the post from it down to the base, as with no height h1
			Assert.Equal(2, drawn.Drawn.Count);
		}
	}
}
