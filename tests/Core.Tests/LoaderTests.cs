/*
 * Loads this test assembly as a plug-in through NativeHost, then checks that its
 * IExtensionApplication is set up once and that its commands run by name. The commands can be
 * marked with attributes or registered in Initialize. Run points NativeHost's input and output at
 * in-memory text, so typed lines answer ReadInput and shown notifications come back as a string.
 * The static fields Initialized and Enabled carry state between tests. The "host" collection keeps
 * xUnit from running these tests in parallel with other host tests.
 */
using System.IO;
using Pelvira.AplicationServices;
using Pelvira.Engine;
using Pelvira.Runtime;
using Xunit;

namespace Core.Tests
{
	/// <summary>An extension application of this test assembly, loaded as a plug-in.</summary>
	public class SampleApplication : IExtensionApplication
	{
		/// <summary>
		/// Static and never reset, so it counts every Initialize call made during the test run.
		/// </summary>
		public static int Initialized;

		public void Initialize()
		{
			Initialized++;
			// The availability lambda reads Enabled each time the command is run, so the second
			// test can flip it between runs.
			McContext.RegisterCommand("sample_registered", () => McContext.ShowNotification("registered ran"), () => SampleCommands.Enabled, CommandFlags.Modal);
		}

		public void Terminate()
		{
		}
	}

	[ContainsCommands]
	public class SampleCommands
	{
		public static bool Enabled;
		/// <summary>
		/// The first test expects "instance run 2" after two runs under different spellings, so
		/// both runs reach one SampleCommands object.
		/// </summary>
		private int runs;

		[CommandMethod("sample_static", CommandFlags.Session)]
		public static void Static()
		{
			// Reads the next typed line, so "world\n" yields "hello world".
			string answer = NativeHost.ReadInput("Name: ");
			McContext.ShowNotification("hello " + answer);
		}

		[CommandMethod("sample_instance")]
		public void Instance()
		{
			runs++;
			McContext.ShowNotification("instance run " + runs);
		}
	}

	[Collection("host")]
	public class LoaderTests
	{
		/// <summary>Runs the typed lines through the host stand-in, returning what it printed.</summary>
		internal static string Run(string typed, params string[] commands)
		{
			StringWriter output = new StringWriter();
			NativeHost.Output = output;
			NativeHost.Input = new StringReader(typed);
			foreach (string command in commands)
			{
				NativeHost.RunCommand(command);
			}
			return output.ToString();
		}

		private static void LoadSelf()
		{
			NativeHost.Start();
			// LoadPlugin must return 0, and the first test calls this twice.
			Assert.Equal(0, NativeHost.LoadPlugin(typeof(LoaderTests).Assembly.Location));
		}

		[Fact]
		public void PluginIsInitialisedOnceAndItsCommandsRunByName()
		{
			LoadSelf();
			LoadSelf();
			Assert.Equal(1, SampleApplication.Initialized);
			Assert.Equal(CommandFlags.Session, NativeHost.GetFlags("sample_static"));
			string printed = Run("world\n", "sample_static", "_SAMPLE_INSTANCE", "sample_instance");
			Assert.Contains("hello world", printed);
			Assert.Contains("instance run 2", printed);
		}

		[Fact]
		public void UnknownAndDisabledCommandsAreReported()
		{
			LoadSelf();
			SampleCommands.Enabled = false;
			string printed = Run("", "no_such_command", "sample_registered");
			Assert.Contains("Unknown command \"no_such_command\"", printed);
			Assert.Contains("not available", printed);
			SampleCommands.Enabled = true;
			Assert.Contains("registered ran", Run("", "sample_registered"));
		}
	}
}
