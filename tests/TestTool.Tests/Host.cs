using System;
using System.IO;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Xunit;

namespace TestTool.Tests
{
	/// <summary>The host stand-in with a new drawing and 018 loaded through the core's loader, as the host program starts it.</summary>
	public abstract class Host : IDisposable
	{
		protected readonly StringWriter Printed = new StringWriter();

		protected Host()
		{
			NativeHost.Stop();
			NativeHost.Start();
			Database.Reset();
			McDocumentsManager.CreateDocument();
			NativeHost.Output = Printed;
			NativeHost.Input = new StringReader("");
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(Test).Assembly.Location));
			// The host then reads the line that the plug-in typed on its start.
			Assert.Equal("register prj_snapshot", NativeHost.ReadInput("Command: "));
		}

		public void Dispose()
		{
			NativeHost.Stop();
		}

		/// <summary>Runs a command by name with the lines that answer its prompts; what the host printed meanwhile.</summary>
		protected string Run(string command, params string[] answers)
		{
			int start = Printed.GetStringBuilder().Length;
			NativeHost.Input = new StringReader(string.Join("\n", answers) + "\n");
			NativeHost.RunCommand(command);
			return Printed.ToString().Substring(start);
		}
	}
}
