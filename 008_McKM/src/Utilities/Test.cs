/*
 * Registers the stdebug command with the host; its handler does nothing.
 */
using Pelvira.Runtime;

namespace McKM.Utilities
{
    internal class Test
    {
        [CommandMethod("stdebug", CommandFlags.NoCheck | CommandFlags.NoPrefix | CommandFlags.Redraw)]
        public void Debug()
        {
        }
    }
}
