/*
 * Buffers every message, including null, instead of passing it on. The buffered messages are
 * replayed to the wrapped notifier only when asked.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
    class CollectingNotifier : INotifier
    {
        private readonly INotifier _targetNotifier;
        private readonly List<string> _messages = new List<string>();

        public CollectingNotifier(INotifier targetNotifier)
        {
            _targetNotifier = targetNotifier;
        }
        public void Notify(string message)
        {
            _messages.Add(message);
        }

        /// <summary>
        /// Replays the messages in the order they arrived but keeps them. Calling this twice
        /// without ResetCollectedMessages sends each message twice.
        /// </summary>
        public void NotifyTargetAboutCollectedNotifications()
        {
            foreach (var s in _messages)
            {
                _targetNotifier.Notify(s);
            }
        }

        public void ResetCollectedMessages()
        {
            _messages.Clear();
        }
    }
}
