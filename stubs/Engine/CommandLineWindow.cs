// Stand-in for the host's command-line window: the child window of its main window where the user
// types commands and their answers and where the host prints. Test drivers (TestTool.Windows, 009)
// type keys into it, read its text and clear it. The console host has no windows: its command line
// is a folder named by the setting CADHOST_COMMAND_LINE (by default CadHost in the temporary
// folder), whose file "input" takes the keys typed, read by the host as lines of its input, and
// whose file "text" holds what the host printed since it was last cleared. The host program opens
// it; it stands while the host runs, and while the host waits there for a line its open windows
// (a modeless one) handle their events; once its standard input has ended, the host quits and its
// windows are closed. Compiled into the core.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Pelvira.Engine
{
	public static class CommandLineWindow
	{
		/// <summary>The key Esc typed: its line cancels the prompt.</summary>
		public const string Escape = "\u001b";

		public static string Folder
		{
			get { return Environment.GetEnvironmentVariable("CADHOST_COMMAND_LINE") ?? Path.Combine(Path.GetTempPath(), "CadHost"); }
		}

		private static string InputFile
		{
			get { return Path.Combine(Folder, "input"); }
		}

		private static string TextFile
		{
			get { return Path.Combine(Folder, "text"); }
		}

		/// <summary>Whether a host has its command line open.</summary>
		public static bool IsOpen
		{
			get { return File.Exists(TextFile); }
		}

		/// <summary>Types keys into the command line: {ENTER} ends a line, {ESC} is a line of its own; false when no host has it open.</summary>
		public static bool Type(string keys)
		{
			if (!IsOpen)
				return false;
			string text = Regex.Replace(keys, @"\{ENTER\}", "\n", RegexOptions.IgnoreCase);
			File.AppendAllText(InputFile, Regex.Replace(text, @"\{ESC\}", Escape + "\n", RegexOptions.IgnoreCase));
			return true;
		}

		/// <summary>What the host printed since the text was last cleared.</summary>
		public static string Text
		{
			get { return IsOpen ? File.ReadAllText(TextFile) : ""; }
		}

		public static bool Clear()
		{
			if (!IsOpen)
				return false;
			File.WriteAllText(TextFile, "");
			return true;
		}

		/// <summary>Opens the command line for the host: it reads the lines of console and those typed, whichever come first (the open windows' events run meanwhile), and prints to console and the window's text.</summary>
		public static void Open(TextReader console, TextWriter printed)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(InputFile, "");
			File.WriteAllText(TextFile, "");
			NativeHost.Input = new Reader(console);
			NativeHost.Output = new Writer(printed);
		}

		public static void Close()
		{
			File.Delete(TextFile);
			File.Delete(InputFile);
		}

		private sealed class Reader : TextReader
		{
			private readonly TextReader console;
			private Task<string> consoleLine;
			private long offset;
			private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
			private readonly StringBuilder typed = new StringBuilder();

			public Reader(TextReader console)
			{
				this.console = console;
			}

			public override string ReadLine()
			{
				while (true)
				{
					string line = TypedLine();
					if (line != null)
						return line;
					if (consoleLine == null)
						consoleLine = ReadConsole();
					// the host's windows go on while it waits: a modeless window takes its clicks
					if (System.Windows.Forms.Application.OpenForms.Count > 0)
						System.Windows.Forms.Application.DoEvents();
					// a window that ended the prompt's jig meanwhile ends the prompt as cancelled
					if (NativeHost.PromptEnded)
						return null;
					if (consoleLine.Wait(100))
					{
						line = consoleLine.Result;
						// the next line is read at once: a prompt of a window's handler run meanwhile
						// (a dialog's selection) takes it, and the prompt that waited reads the one after
						if (line != null)
							consoleLine = ReadConsole();
						return line;
					}
				}
			}

			/// <summary>Reads the console's next line; at its end the host quits, and its windows are closed.</summary>
			private Task<string> ReadConsole()
			{
				Task<string> read = Task.Run(() => console.ReadLine());
				read.ContinueWith(t => { if (t.Result == null) CloseWindows(); }, TaskContinuationOptions.LongRunning);
				return read;
			}

			/// <summary>
			/// As a host that quits closes its windows, they are closed on their thread, those that
			/// its commands open meanwhile too (a dialog that a command waits on returns, and the
			/// command with it), until the host has quit and closed its command line.
			/// </summary>
			private static void CloseWindows()
			{
				while (IsOpen)
				{
					try
					{
						foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
							form.BeginInvoke(new Action(() => { if (!form.IsDisposed) form.Close(); }));
					}
					catch (InvalidOperationException)
					{
						// a window opened or closed meanwhile: the next round takes them as they are
					}
					Thread.Sleep(100);
				}
			}

			/// <summary>The next whole line typed into the window, or null.</summary>
			private string TypedLine()
			{
				using (FileStream input = new FileStream(InputFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
				{
					byte[] bytes = new byte[Math.Max(0, input.Length - offset)];
					input.Position = offset;
					int count = input.Read(bytes, 0, bytes.Length);
					offset += count;
					char[] chars = new char[decoder.GetCharCount(bytes, 0, count)];
					typed.Append(chars, 0, decoder.GetChars(bytes, 0, count, chars, 0));
				}
				string text = typed.ToString();
				int end = text.IndexOf('\n');
				if (end < 0)
					return null;
				typed.Remove(0, end + 1);
				return text.Substring(0, end).TrimEnd('\r');
			}
		}

		private sealed class Writer : TextWriter
		{
			private readonly TextWriter console;
			private readonly StringBuilder pending = new StringBuilder();

			public Writer(TextWriter console)
			{
				this.console = console;
			}

			public override Encoding Encoding
			{
				get { return console.Encoding; }
			}

			public override void Write(char value)
			{
				lock (pending)
				{
					console.Write(value);
					pending.Append(value);
				}
			}

			public override void Flush()
			{
				lock (pending)
				{
					console.Flush();
					if (pending.Length > 0 && IsOpen)
						File.AppendAllText(TextFile, pending.ToString());
					pending.Clear();
				}
			}
		}
	}
}
