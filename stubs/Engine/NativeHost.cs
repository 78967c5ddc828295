// Stand-in for the native CAD host: its command table and command line. The native host started
// the managed side, loaded the plug-ins through the core's loader and ran the commands that a user
// typed; the host program (stubs/CadHost) and the tests do that through this class. Compiled into
// the core, where the native code was.
using System;
using System.Collections.Generic;
using System.IO;
using Pelvira.Runtime;

namespace Pelvira.Engine
{
	public static partial class NativeHost
	{
		private sealed class Command
		{
			public string Name;
			public CommandFlags Flags;
			public Action Execute;
			public Func<bool> IsEnabled;
		}

		private static readonly List<Command> table = new List<Command>();
		private static readonly Dictionary<string, Command> byName = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Where prompts read the user's answers.</summary>
		public static TextReader Input = Console.In;

		/// <summary>Lines typed ahead by the program (McContext.TestExecuteCommand), read before the user's.</summary>
		private static readonly Queue<string> typedAhead = new Queue<string>();

		/// <summary>The name of the command running, or null.</summary>
		public static string CurrentCommand { get; private set; }

		/// <summary>Where messages and notifications go.</summary>
		public static TextWriter Output = Console.Out;

		/// <summary>Starts the managed side as the native host did: the core processes itself.</summary>
		public static void Start()
		{
			// The mixed-mode core's module initializer ran Module1's static set-up as it loaded. Run
			// before the loader hooks Module1.OnAssemblyLoad: Mono raises AssemblyLoad holding its
			// loader lock, and a first call that waited there for Module1's type initializer, being
			// compiled on another thread that needs the lock, would hang both.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Module1).TypeHandle);
			AssemblyManaging.gpNetLoader.ProcessSelf();
			// The core's gates, as Module1.alternateGates set them (the mapping module's BTGate is in no file).
			Renlelia.Gate.IMGate.Gate = new Renlelia.IMGateImpl();
			typeof(Pelvira.Units.DefaultUnitFormater).GetField("implementation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Pelvira.Units.McUnitFormater());
			// The host then gave scripts their global namespaces.
			JSSubSystem.Init();
			AddCommand("edit", CommandFlags.UsePickSet, EditSelected, null);
		}

		/// <summary>
		/// Loads a plug-in through the core's loader; 0 on success. A model-check tool in it is
		/// loaded into the host's model-check service, as the host's BIM side did.
		/// </summary>
		public static int LoadPlugin(string path)
		{
			System.Reflection.Assembly assembly;
			int result = AssemblyManaging.gpNetLoader.LoadDLL(path, out assembly);
			if (assembly != null)
				NativeModelCheck.Load(assembly);
			return result;
		}

		/// <summary>Terminates the extension applications and forgets the commands.</summary>
		public static void Stop()
		{
			AssemblyManaging.gpNetLoader.Deattach();
			table.Clear();
			byName.Clear();
			typedAhead.Clear();
		}

		/// <summary>Adds a command to the table; the handle is its place in the table.</summary>
		internal static IntPtr AddCommand(string name, CommandFlags flags, Action execute, Func<bool> isEnabled)
		{
			Command command = new Command { Name = name, Flags = flags, Execute = execute, IsEnabled = isEnabled };
			table.Add(command);
			byName[name] = command;
			return new IntPtr(table.Count);
		}

		public static CommandFlags GetFlags(string name)
		{
			return byName[name].Flags;
		}

		/// <summary>
		/// Runs a command by name, as typed: a leading "_" (the global-name prefix) is dropped.
		/// Returns false for a name that is not registered or a command that is not enabled now.
		/// </summary>
		public static bool RunCommand(string name)
		{
			Command command;
			string key = name.Trim().TrimStart('_');
			if (!byName.TryGetValue(key, out command))
			{
				WriteMessage("Unknown command \"" + key + "\".");
				return false;
			}
			if (command.IsEnabled != null && !command.IsEnabled())
			{
				WriteMessage("Command \"" + command.Name + "\" is not available now.");
				return false;
			}
			Pelvira.AplicationServices.GlobalEvents.FireCommandStart(command.Name);
			string outer = CurrentCommand;
			CurrentCommand = command.Name;
			try
			{
				command.Execute();
			}
			catch (Exception e)
			{
				ReportException(command.Name, e);
			}
			CurrentCommand = outer;
			if (outer == null)
			{
				UpdateModified(command.Name);
				TellAppended(command.Name);
			}
			if (terminated == command.Name)
				terminated = null;
			Pelvira.AplicationServices.GlobalEvents.FireCommandEnded(command.Name);
			return true;
		}

		/// <summary>Reports an exception of a command, or of a plug-in's handler in it, as a message; the host goes on.</summary>
		private static void ReportException(string command, Exception e)
		{
			Exception inner = e.InnerException ?? e;
			WriteMessage(command + ": " + inner.GetType().Name + ": " + inner.Message);
		}

		/// <summary>Tells the plug-ins' handlers of an event of the engine (objects appended, a drawing closed); a handler's exception is reported as the command's, and the engine goes on.</summary>
		internal static void Tell(string command, Action tell)
		{
			try
			{
				tell();
			}
			catch (Exception e)
			{
				ReportException(command, e);
			}
		}

		/// <summary>Runs a command with its answers typed ahead of the lines typed before (an unknown command takes none).</summary>
		public static bool RunCommand(string name, IEnumerable<string> answers)
		{
			if (!byName.ContainsKey(name.Trim().TrimStart('_')))
				return RunCommand(name);
			List<string> lines = new List<string>(answers);
			lines.AddRange(typedAhead);
			typedAhead.Clear();
			lines.ForEach(typedAhead.Enqueue);
			return RunCommand(name);
		}

		/// <summary>Shows a prompt and reads the answer; null at the end of input.</summary>
		public static string ReadInput(string prompt)
		{
			Output.Write(prompt);
			Output.Flush();
			if (IsTerminated)
			{
				Output.WriteLine();
				return null;
			}
			waiting = true;
			string line = typedAhead.Count > 0 ? typedAhead.Dequeue() : Input.ReadLine();
			waiting = PromptEnded = false;
			// Esc typed cancels the prompt of a command (as the end of input); at the command prompt it is nothing.
			if (line != null && line.Contains(CommandLineWindow.Escape))
				line = CurrentCommand == null ? "" : null;
			Output.WriteLine(line ?? "");
			return line;
		}

		/// <summary>Types a line ahead: the next prompt or command line reads it.</summary>
		public static void QueueInput(string line)
		{
			typedAhead.Enqueue(line);
		}

		public static void WriteMessage(string message)
		{
			Output.WriteLine(message);
			Output.Flush();
		}
	}
}
