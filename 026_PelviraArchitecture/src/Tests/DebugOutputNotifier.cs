/*
 * Implements INotifier by keeping the category string given to its constructor and dropping every
 * message passed to Notify.
 */
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Tests
{
    internal class DebugOutputNotifier : INotifier
    {
        private readonly string _category;

        public DebugOutputNotifier(string category)
        {
            _category = category;
        }

        public void Notify(string message)
        {
        }
    }
}
