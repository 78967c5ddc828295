// Stand-in for the host's ending of the running command (McContext.TerminateCommand): the command
// that runs has its prompts cancelled until it returns; a command it starts afterwards runs as
// usual. For the updating of the objects that a command changed and left so: the engine updates
// them when the command returns. And for the ending of a jig's input (InputJig.Terminate, as a
// dialog that closes ends the prompt that it kept open): the prompt that waits for its line then
// ends as cancelled. Compiled into the core.
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public static partial class NativeHost
	{
		/// <summary>The command whose prompts are cancelled, or null.</summary>
		private static string terminated;

		internal static void TerminateCommand()
		{
			terminated = CurrentCommand;
		}

		private static bool IsTerminated
		{
			get { return terminated != null && terminated == CurrentCommand; }
		}

		/// <summary>Whether a prompt waits for its line, and whether its jig ended it meanwhile (a prompt of a command: the command line's is never ended).</summary>
		private static bool waiting;
		internal static bool PromptEnded { get; private set; }

		internal static void EndPrompt()
		{
			PromptEnded = waiting && CurrentCommand != null;
		}

		/// <summary>Updates the objects of the open documents that the command left changed; a handler's exception is the command's.</summary>
		private static void UpdateModified(string command)
		{
			foreach (Drawing drawing in Database.Documents.ToArray())
			{
				foreach (DrawingObject obj in new List<DrawingObject>(drawing.Objects))
				{
					Pelvira.DatabaseServices.McEntity entity = obj.Managed as Pelvira.DatabaseServices.McEntity;
					if (!obj.Erased && entity != null && entity.DbEntity.IsModified)
						Tell(command, () => entity.DbEntity.Update());
				}
			}
		}
	}
}
