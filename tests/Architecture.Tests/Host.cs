using Pelvira.Engine;
using Xunit;

namespace Architecture.Tests
{
	/// <summary>
	/// renlelia and the architecture plug-in loaded in the host stand-in, with a new drawing; the
	/// commands run through renlelia's test host (Renlelia.Tests.Host.Run, compiled here).
	/// </summary>
	internal static class Host
	{
		public static void Start()
		{
			NativeHost.Start();
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(Renlelia.RoomForm).Assembly.Location));
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(Pelvira.Architecture.ArchInitializer).Assembly.Location));
			Database.Reset();
			DataService.Reset();
			Database.NewDocument("Drawing1.dwg");
		}

		public static string Run(string command, string typed)
		{
			return Renlelia.Tests.Host.Run(command, typed);
		}
	}
}
