using System.IO;
using Pelvira.Engine;
using Xunit;

namespace SymbolsTests.Tests
{
	/// <summary>The host stand-in as the start command makes it: a new drawing, 018 and then 004 and 006 loaded through the core's loader.</summary>
	public abstract class Host : TestTool.Tests.Host
	{
		protected Host()
		{
			string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
			Assert.Equal(0, NativeHost.LoadPlugin(Path.Combine(folder, "SymbolsTests.dll")));
			Assert.Equal(0, NativeHost.LoadPlugin(Path.Combine(folder, "SPDSTests.dll")));
		}
	}
}
