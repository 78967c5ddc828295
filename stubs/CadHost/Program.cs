// Stand-in for the native CAD host program: it starts the core as the host did, loads each
// plug-in named on its command line through the core's loader, then runs the commands typed on
// standard input or typed into its command-line window (a command's prompts read the lines after
// it) until the standard input ends. Like the host, it opens a new drawing to work in, and builds
// its project side bar once the plug-ins have started.
using System;
using Pelvira.Engine;

namespace CadHost
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			CommandLineWindow.Open(Console.In, Console.Out);
			NativeHost.Start();
			Pelvira.DatabaseServices.McDocumentsManager.CreateDocument();
			foreach (string path in args)
			{
				NativeHost.LoadPlugin(path);
			}
			NativeHost.BuildProjectBar();
			string line;
			while ((line = NativeHost.ReadInput("Command: ")) != null)
			{
				if (line.Trim().Length > 0)
				{
					NativeHost.RunCommand(line);
				}
			}
			NativeHost.Stop();
			CommandLineWindow.Close();
			return 0;
		}
	}
}
