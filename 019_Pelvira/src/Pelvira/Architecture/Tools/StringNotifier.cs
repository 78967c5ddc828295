using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Keeps every message, including null, in order.
    /// </summary>
    class StringNotifier : INotifier
    {
        private List<string> _result = new List<string>();
        public void Notify(string message)
        {
            _result.Add(message);
        }

        /// <summary>
        /// Returns the live list, so later notifications are visible through it.
        /// </summary>
        public ICollection<string> GetResult()
        {
            return _result;
        }

    }
}
