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
			// a new drawing, opened as the host opens one: the plug-in is told that it is active
			Pelvira.DatabaseServices.McDocumentsManager.CreateDocument();
		}

		public static string Run(string command, string typed)
		{
			return Renlelia.Tests.Host.Run(command, typed);
		}
	}
}
