/*
 * Runs the BimConsole and BimServer programs under mono as separate processes, then checks what
 * the console prints and the files it writes. The BimServer class fixture is shared by the whole
 * test class. It picks a free loopback port, starts the server in its own folder with the check
 * tool's dll, and waits until the port accepts connections; after the class it kills the server
 * and deletes the folder. Each test instance gets its own working folder, where the console's JSON
 * inputs are written and its outputs are read back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvira;
using Xunit;

namespace BimChecking.Tests
{
	/// <summary>The BIM server stand-in, started on a free port of this machine in a folder of its own, with the check tool.</summary>
	public sealed class BimServer : IDisposable
	{
		/// <summary>
		/// The port is fixed once the server has started, and the Host key of every console run is
		/// built from it.
		/// </summary>
		public readonly int Port;
		public readonly string Folder = BimConsoleTests.NewFolder();
		private readonly Process server;

		public BimServer()
		{
			// Binding port 0 makes the system choose a free port, which is then read back from the
			// endpoint. The probe is stopped so that the server can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = BimConsoleTests.Start("BimServer.exe", Folder, Port.ToString(), Path.Combine(CheckToolTests.Bin, "McBimChecking.dll"));
			// Start redirects standard output. Reading it asynchronously keeps the pipe drained,
			// although no handler uses the lines.
			server.BeginOutputReadLine();
			// The loop retries a connection every 100 ms. Once tries reaches 300, about 30
			// seconds, the filter no longer matches, and the SocketException fails the fixture.
			for (int tries = 0; ; tries++)
			{
				try
				{
					using (new TcpClient("localhost", Port))
						break;
				}
				catch (SocketException) when (tries < 300)
				{
					Thread.Sleep(100);
				}
			}
		}

		public void Dispose()
		{
			// The process is waited for after it is killed, so it has exited before its folder is
			// deleted.
			server.Kill();
			server.WaitForExit();
			server.Dispose();
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>The BIM console 016, run as a program against the server stand-in.</summary>
	public class BimConsoleTests : IClassFixture<BimServer>, IDisposable
	{
		private readonly BimServer server;
		private readonly string folder = NewFolder();

		public BimConsoleTests(BimServer server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		internal static string NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bimconsole-" + Guid.NewGuid())).FullName;
		}

		internal static Process Start(string program, string folder, params string[] args)
		{
			// The command line runs mono on the program from the test's own bin folder, with the
			// program path and each argument wrapped in quotes.
			ProcessStartInfo info = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(CheckToolTests.Bin, program) }.Concat(args).Select(a => "\"" + a + "\"")))
			{
				WorkingDirectory = folder,
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			return Process.Start(info);
		}

		/// <summary>Runs the console in the test's folder with the keys; gives what it printed.</summary>
		private string Run(params string[] args)
		{
			using (Process console = Start("BimConsole.exe", folder, args))
			{
				// All output is read before WaitForExit, so the console cannot block on a full
				// output pipe while the test waits for it.
				string printed = console.StandardOutput.ReadToEnd();
				console.WaitForExit();
				return printed;
			}
		}

		private string Host
		{
			get { return "/host:localhost:" + server.Port; }
		}

		private string Write(string name, object json)
		{
			File.WriteAllText(Path.Combine(folder, name), JsonConvert.SerializeObject(json));
			// Only the bare name is returned, because the console runs with its working directory
			// set to the test's folder.
			return name;
		}

		[Fact]
		public void NoArgumentsPrintTheKeys()
		{
			string printed = Run();
			Assert.StartsWith("McBimConsole commands:", printed);
			Assert.Contains("/getCheckRules:", printed);
			Assert.Contains("Error: Invalid run parameters.", printed);
		}

		/// <summary>A check task without its report file is no task: the console stops before it connects.</summary>
		[Fact]
		public void ACheckTaskWithoutItsReportKeyStops()
		{
			string printed = Run(Host, "/checkModel:model.json", "/checkRules:rules.json");
			Assert.Contains("Error: No json or check parameters.", printed);
			Assert.DoesNotContain("Connect to server", printed);
		}

		[Fact]
		public void GetCheckRulesWritesTheTemplateOfTheServersCheckTool()
		{
			Assert.Contains("GetCheckRulesTemplate done.", Run(Host, "/getCheckRules:template.json"));
			JArray template = JArray.Parse(File.ReadAllText(Path.Combine(folder, "template.json")));
			Assert.Equal(14, template.Count);
			Assert.Contains(template, rule => (string)rule["SysName"] == "ValueOfNumericAttribute" && rule["Parameters"].Count() == 5);
		}

		[Fact]
		public void CheckModelWritesTheReportOfEachRule()
		{
			IfcModel model = new IfcModel();
			int wall = model.Box("IFCWALL", new double[] { 0, 0, 0 }, new double[] { 10, 1, 3 });
			model.Box("IFCSLAB", new double[] { 0, 0, 3 }, new double[] { 10, 6, 3.2 });
			model.Write(Path.Combine(folder, "model.ifc"));
			string modelJson = Write("model.json", new { models = new[] { new { filepath = Path.Combine(folder, "model.ifc") } } });
			string rules = Write("rules.json", new { rules = new[] { CheckToolTests.Rule("count", "ObjectsCountInGroup", null, null), CheckToolTests.Rule("walls", "ObjectsDuplicate", new[] { "IfcWall" }, null) } });
			string printed = Run(Host, "/checkModel:" + modelJson, "/checkRules:" + rules, "/checkReport:report.json");
			Assert.Contains("CheckModel done.", printed);
			JObject report = JObject.Parse(File.ReadAllText(Path.Combine(folder, "report.json")));
			// The count rule has no types, so it counts both objects of the model and reports no
			// ids on either side.
			Assert.Equal(new[] { "2::" }, CheckToolTests.Entries(report, "count"));
			Assert.Empty(CheckToolTests.Entries(report, "walls"));
		}

		/// <summary>
		/// The script's input that the server lacks is copied to it; the server has no script engine
		/// and says so (its progress goes nowhere without the Windows pipe, and the run goes on).
		/// </summary>
		[Fact]
		public void JsonCopiesTheScriptsInputsAndGivesTheServersAnswer()
		{
			File.WriteAllText(Path.Combine(folder, "input.ifc"), "ISO-10303-21;");
			string script = Write("script.json", new { layers = new[] { new { name = "walls", select = new[] { new { filepath = "input.ifc" } } } }, output = new { outfilepath = "output.ifc" } });
			string printed = Run(Host, "/json:" + script, "/hWritePipe:9");
			Assert.Contains("CopyFileToServer succeded.", printed);
			// The script's input file arrives in the server's own folder, unchanged.
			Assert.Equal("ISO-10303-21;", File.ReadAllText(Path.Combine(server.Folder, "input.ifc")));
			Assert.Contains("Error: The server has no script engine of its own", printed);
			Assert.Contains("ExecuteScript failed.", printed);
			Assert.EndsWith("McBimConsole finished." + Environment.NewLine, printed);
		}

		[Fact]
		public void JsonWithLayersWritesTheSerializedScript()
		{
			string script = Write("script.json", new { layers = new[] { new { name = "walls" } } });
			Run(Host, "/json:" + script, "/layers:layers.bin");
			string serialized;
			// The layers file holds McStream bytes whose string is the script's JSON text, exactly
			// as it was written.
			Assert.True(McStream.FromByteArray(File.ReadAllBytes(Path.Combine(folder, "layers.bin"))).GetString(out serialized));
			Assert.Equal(File.ReadAllText(Path.Combine(folder, script)), serialized);
		}
	}
}
