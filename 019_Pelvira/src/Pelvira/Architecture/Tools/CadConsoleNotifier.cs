/*
 * Forwards messages to McContext.ShowNotification. One shared instance is created lazily by Get
 * and reused.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Tools
{
    class CadConsoleNotifier : INotifier
    {
        private static CadConsoleNotifier _Notifier;

        public void Notify(string message)
        {
            // Null and empty messages are dropped without reaching the notification area.
            if (!string.IsNullOrEmpty(message))
            {
                McContext.ShowNotification(message);
            }
        }

        public static CadConsoleNotifier Get()
        {

            return _Notifier ?? ( _Notifier = new CadConsoleNotifier());
        }
    }
}
