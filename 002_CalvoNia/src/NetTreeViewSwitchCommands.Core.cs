/*
 * Four public static integer codes, numbered one to four, select tree-view switch commands.
 */
namespace CalvoNia
{
	public static class NetTreeViewSwitchCommands
	{
		public static int CreateNewNetwork = 1;
		public static int EditCheckedObjects = 2;
		public static int RebuildTree = 3;
		public static int TracingAdd = 4;
	}
}
