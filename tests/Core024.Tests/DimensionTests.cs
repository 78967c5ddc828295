using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Dimensions;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class DimensionTests
	{
		/// <summary>
		/// A bar's dimensions (008): a linear one measures its points along its direction, a radial
		/// one its radius; a value added to the measured one (the arcs cut off a bar segment) is what
		/// the dimension found again by its id shows.
		/// </summary>
		[Fact]
		public void ADimensionShowsItsMeasuredValueUnlessOneIsSet()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McLinearDimension dim = new McLinearDimension();
			dim.Direction = new Vector3d(0, 2, 0);
			dim.SetPosition(0, new Point3d(1, 1, 0));
			dim.SetPosition(1, new Point3d(7, 5, 0));
			Assert.Equal(4.0, dim.Value, 9);
			Assert.True(dim.DbEntity.AddToCurrentDocument());
			dim.Value += 2.5;
			Assert.Equal(6.5, dim.ID.GetObjectOfType<McLinearDimension>().Value, 9);

			McRadialDimension radial = new McRadialDimension();
			radial.Center = new Point3d(2, 2, 0);
			radial.Position = new Point3d(5, 6, 0);
			Assert.Equal(5.0, radial.Value, 9);
		}
	}
}
