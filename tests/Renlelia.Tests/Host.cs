using Pelvira.Engine;
using Xunit;

namespace Renlelia.Tests
{
	/// <summary>renlelia loaded in the host stand-in, with a new drawing.</summary>
	internal static class Host
	{
		public static void Start()
		{
			NativeHost.Start();
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(PlacingService.PlacingService).Assembly.Location));
			Database.Reset();
			DataService.Reset();
			Database.NewDocument("Drawing1.dwg");
		}
	}
}
