/*
 * A notifier whose Notify discards every message. Get hands out one lazily created shared
 * instance.
 */
namespace Pelvira.Architecture.Tools
{
    class DebugOutputNotifier : INotifier
    {
        private static DebugOutputNotifier _Notifier;
        public void Notify(string message)
        {
        }
        public static DebugOutputNotifier Get()
        {
            return _Notifier ?? (_Notifier = new DebugOutputNotifier());
        }
    }
}
