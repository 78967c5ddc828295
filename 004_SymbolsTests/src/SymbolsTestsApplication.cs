using Pelvira.AplicationServices;
using Pelvira.Runtime;

namespace SymbolsTests
{
	/// <summary>
	/// The plug-in's start-up, moved out of its copy of Common (left out: 018's TestTool.Common is
	/// the one kept).
	/// </summary>
	[ContainsCommands]
	class SymbolsTestsApplication : IExtensionApplication
	{
		public void Initialize()
		{
			McContext.ShowNotification("\r\nSYMBOLSTESTS INITIALIZED\r\n");
		}

		public void Terminate()
		{
		}
	}
}
