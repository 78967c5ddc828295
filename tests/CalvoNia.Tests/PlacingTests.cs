using System.Linq;
using Pelvira.Engine;
using Pelvira.Geometry;
using Xunit;

namespace CalvoNia.Tests
{
	[Collection("host")]
	public class PlacingTests
	{
		public PlacingTests()
		{
			Host.Start();
		}

		[Fact]
		public void PortPlacesAPortAtThePointTyped()
		{
			string printed = Host.Run("Port", "10,5\n\n");
			McConnectorObj2 port = Database.Active.Objects.Select(o => o.Managed).OfType<McConnectorObj2>().Single();
			Assert.True(port.ucsOrigin.IsEqualTo(new Point3d(10, 5, 0)), printed);
		}
	}
}
