/*
 * Discards every message it receives. Get creates one shared instance lazily.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	internal class DebugOutputNotifier : INotifier
	{
        private static DebugOutputNotifier _Notifier;

		#region INotifier Members

		public void Notify(string message)
		{}

		#endregion

		public static DebugOutputNotifier Get()
		{
            return _Notifier ?? (_Notifier = new DebugOutputNotifier());
		}
	}
}
