/*
 * Sends notifications to the Pelvira command-line window through McContext and skips null or empty
 * text. Get creates one shared instance lazily.
 */
using Pelvira.AplicationServices;
using System;

namespace Pelvira.Architecture
{
    internal class CadConsoleNotifier : INotifier
    {
        private static CadConsoleNotifier _Notifier;

        #region INotifier Members

        /// <summary>
        /// Выводит сообщение в окно командной строки Pelvira.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        public void Notify(string message)
        {
            if (!String.IsNullOrEmpty(message))
            {
                McContext.ShowNotification(message);
            }
        }

        #endregion

        public static CadConsoleNotifier Get()
        {
            // Creates the shared instance on the first call and returns that same instance on
            // every later call.
            return _Notifier ?? (_Notifier = new CadConsoleNotifier());
        }
    }
}
