using System;
using System.IO;
using Microsoft.Win32;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Xunit;

namespace McKM.Tests
{
	/// <summary>The host stand-in with a new drawing and McKM loaded through the core's loader, as the host program starts it.</summary>
	public abstract class Host : IDisposable
	{
		protected readonly StringWriter Printed = new StringWriter();

		protected Host()
		{
			NativeHost.Stop();
			NativeHost.Start();
			// each test starts as a new user would: no settings that an earlier placement stored
			Registry.CurrentUser.DeleteSubKeyTree(KmUtil.RegGetModulePath(), false);
			Database.Reset();
			McDocumentsManager.CreateDocument();
			NativeHost.Output = Printed;
			NativeHost.Input = new StringReader("");
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(KmMain).Assembly.Location));
		}

		public void Dispose()
		{
			NativeHost.Stop();
		}

		/// <summary>Runs a command by name with the lines that answer its prompts; whether it ran, and what the host printed meanwhile.</summary>
		protected bool Run(string command, out string printed, params string[] answers)
		{
			int start = Printed.GetStringBuilder().Length;
			NativeHost.Input = new StringReader(string.Join("\n", answers) + "\n");
			bool ran = NativeHost.RunCommand(command);
			printed = Printed.ToString().Substring(start);
			return ran;
		}
	}
}
