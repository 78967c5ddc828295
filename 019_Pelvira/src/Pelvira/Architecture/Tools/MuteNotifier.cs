/*
 * A notifier that drops every message. One shared instance is created on the first Get call.
 */
namespace Pelvira.Architecture.Tools
{
    class MuteNotifier : INotifier
    {
        private static MuteNotifier _Notifier;

        public void Notify(string message)
        {
        }

        public static MuteNotifier Get()
        {

            return _Notifier ?? (_Notifier = new MuteNotifier());
        }

    }
}
