/*
 * Starts helper executables under Mono in a temporary folder, then checks their effects through
 * the CommandLine class and the files they write. A host process loads TestTool.dll, and TestSend
 * types into its command line. TestLog runs alone, and its HTML log and registry value are read
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace TestTool.Tests
{
	/// <summary>The programs 009 and 013, run as the test driver runs them, beside a host started as the host program.</summary>
	[Collection("host")]
	public class ProgramTests
	{
		private static readonly string Bin = Path.GetDirectoryName(typeof(Test).Assembly.Location);
		private readonly string folder = Path.Combine(Path.GetTempPath(), "TestTool.Tests.programs");

		public ProgramTests()
		{
			Directory.CreateDirectory(folder);
		}

		/// <summary>Starts a program of bin under Mono in the folder, which is also its host's command line.</summary>
		private Process Start(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, program) + "\" " + arguments);
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = folder;
			info.EnvironmentVariables["CADHOST_COMMAND_LINE"] = folder;
			return Process.Start(info);
		}

		private static string WaitFor(string text)
		{
			// Polls every 100 ms up to 300 times, about 30 s, and returns the console text whether
			// or not the text appeared.
			for (int i = 0; i < 300 && !CommandLine.getTextConsole().Contains(text); i++)
				Thread.Sleep(100);
			return CommandLine.getTextConsole();
		}

		[Fact]
		public void TestSendTypesIntoTheCommandLineOfARunningHostWhoseTextIsReadAndCleared()
		{
			// The same variable is set in this process, alongside the one given to each started
			// program.
			Environment.SetEnvironmentVariable("CADHOST_COMMAND_LINE", folder);
			Process host = Start("CadHost.exe", "\"" + Path.Combine(Bin, "TestTool.dll") + "\"");
			try
			{
				// Waits, with the same limit, until a console handle of the host appears.
				for (int i = 0; i < 300 && CommandLine.getHandleConsole(IntPtr.Zero, 1).Count == 0; i++)
					Thread.Sleep(100);
				Assert.Contains("TESTTOOL INITIALIZE", WaitFor("Command: "));
				Start("TestSend.exe", "TESTTOOL{ENTER}").WaitForExit();
				Assert.Contains("T_DELETE_TEMP_FILE - ", WaitFor("T_DELETE_TEMP_FILE - "));
				Assert.Contains("Command: TESTTOOL", CommandLine.readTextConsole());
				// readTextConsole cleared the text it returned.
				Assert.Equal("", CommandLine.getTextConsole());
			}
			finally
			{
				host.StandardInput.Close();
				host.WaitForExit();
				// Once the host has exited, no console handle is expected.
				Assert.Empty(CommandLine.getHandleConsole(IntPtr.Zero, 2));
				Environment.SetEnvironmentVariable("CADHOST_COMMAND_LINE", null);
			}
		}

		[Fact]
		public void TestLogWritesItsHtmlLogByItsKeys()
		{
			Process log = Start("TestLog.exe", "help newlog=log.htm text=gone clear bold color=red text=Hello tag= text=raw \"append=echo hi\"");
			string printed = log.StandardOutput.ReadToEnd();
			log.WaitForExit();
			Assert.Contains("newlog - ", printed);
			Assert.Contains(">>>>> echo hi", printed);
			// text=gone is wiped by clear. bold and color=red style the next paragraph, and an
			// empty tag= writes raw without a paragraph. append runs echo hi and wraps its output
			// in the default style.
			Assert.Equal("<p style=\"color:red;font-weight:bold\">Hello</p>\nraw\n<p style=\"color:#000;font-weight:normal\">hi\n</p>\n", File.ReadAllText(Path.Combine(folder, "log.htm")));
			Assert.Equal("log.htm", Windows.GetRegistryValue("logName"));
		}
	}
}
