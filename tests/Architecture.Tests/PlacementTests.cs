using System;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Engine;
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
	}
}
