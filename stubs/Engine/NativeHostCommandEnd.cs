// Stand-in for the host's ending of the running command (McContext.TerminateCommand): the command
// that runs has its prompts cancelled until it returns; a command it starts afterwards runs as
// usual. Compiled into the core.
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
	}
}
