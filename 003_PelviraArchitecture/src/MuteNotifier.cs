using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Просто даже не говорит.
    /// </summary>
    /// <example><code>
    /// INotifier notifier = new MuteNotifier();
    /// </code></example>
    internal class MuteNotifier : INotifier
    {
        /// <summary>
        /// A single lazily created instance, with no locking.
        /// </summary>
        private static MuteNotifier _Notifier;

        #region INotifier Members
        /// <summary>
        /// Обрабатывает сообщение: игнорирует его.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        public void Notify(string message)
        {
        }
        #endregion

        public static MuteNotifier Get()
        {
            // Not thread-safe: two threads calling this at the same moment could each create an
            // instance.
            return _Notifier ?? (_Notifier = new MuteNotifier());
        }
    }
}
