/*
 * Passes each command-line argument, in order, to Test.Send.
 */
using System.Threading;
using TestTool;

namespace TestSend
{
	class Program
	{
		static void Main(string[] args)
		{
			foreach (string msg in args)
			{
				Test.Send(msg);
				// Waits one second after every message, including the last.
				Thread.Sleep(1000);
			}
		}
	}
}
