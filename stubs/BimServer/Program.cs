// Stand-in for the host's BIM server program (not here): it listens on the port given on its
// command line on this machine, loads the plug-ins named after the port as the host did (a
// model-check tool among them goes to the host's model-check service) and answers its clients
// (Pelvira.Bim.Gate) one at a time, in the messages of Pelvira.Engine.BimServerProtocol. For each
// client it keeps the script and the script's input files (the selections' "filepath") and output
// files ("outfilepath", "outstructurefilepath"); it keeps the files that clients copy to it in its
// working folder under their names, as a server on another machine would (every client is remote
// to it), and gives them back; it checks models through the check tool and gives the template of
// its rules. It has no script engine of its own: asked to execute a script, it says so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Pelvira.BimAccess;
using Pelvira.Engine;

namespace BimServer
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			int port;
			if (args.Length == 0 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: BimServer port [plug-in ...]");
				return 2;
			}
			NativeHost.Start();
			foreach (string path in args.Skip(1))
				NativeHost.LoadPlugin(path);
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("BIM server listening on port " + port);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
					Serve(client.GetStream());
			}
		}

		/// <summary>Answers one client's requests until it says goodbye or goes.</summary>
		private static void Serve(Stream stream)
		{
			List<string> inputs = new List<string>(), outputs = new List<string>();
			string[] request;
			while ((request = BimServerProtocol.Receive(stream)) != null && request[0] != "bye")
			{
				string[] answer;
				try
				{
					answer = Answer(request, inputs, outputs, stream);
				}
				catch (Exception e)
				{
					answer = new[] { "error", e.Message };
				}
				BimServerProtocol.Send(stream, answer);
			}
		}

		private static string[] Answer(string[] request, List<string> inputs, List<string> outputs, Stream stream)
		{
			switch (request[0])
			{
				case "connect":
					return new[] { "ok", "remote" };
				case "script":
					inputs.Clear();
					outputs.Clear();
					foreach (JProperty property in JObject.Parse(request[1]).Descendants().OfType<JProperty>())
					{
						string name = property.Name.ToLowerInvariant();
						if (name == "filepath")
							inputs.Add((string)property.Value);
						else if (name == "outfilepath" || name == "outstructurefilepath")
							outputs.Add((string)property.Value);
					}
					return new[] { "ok" };
				case "files":
					return new[] { "ok", string.Join("\n", inputs.Where(f => !File.Exists(f))), string.Join("\n", outputs.Where(f => !File.Exists(f))) };
				case "map":
					return new[] { "ok" };
				case "same":
					string kept = Path.GetFileName(request[1]);
					return new[] { "ok", File.Exists(kept) && Hash(kept) == request[2] ? "1" : "0" };
				case "put":
					File.WriteAllBytes(Path.GetFileName(request[1]), Convert.FromBase64String(request[2]));
					return new[] { "ok" };
				case "get":
					return new[] { "ok", Convert.ToBase64String(File.ReadAllBytes(Path.GetFileName(request[1]))) };
				case "execute":
					string reason = "The server has no script engine of its own: the script is not executed.";
					BimServerProtocol.Send(stream, "progress", reason);
					return new[] { "error", reason };
				case "check":
					string report = McDynamicBimAccess.GetAccess().CheckModel(request[1], request[2]);
					return report.Length > 0 ? new[] { "ok", report } : new[] { "error", "The model was not checked." };
				case "template":
					string template = McDynamicBimAccess.GetAccess().GetIfcCheckingRulesTemplate();
					return template.Length > 0 ? new[] { "ok", template } : new[] { "error", "The server has no check tool." };
				default:
					return new[] { "error", "Unknown request " + request[0] };
			}
		}

		private static string Hash(string path)
		{
			using (SHA256 sha = SHA256.Create())
				return string.Concat(sha.ComputeHash(File.ReadAllBytes(path)).Select(b => b.ToString("x2")));
		}
	}
}
