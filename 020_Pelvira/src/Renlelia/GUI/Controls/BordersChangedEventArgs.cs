/*
 * Event data carrying the border configuration from before a change; the value is set once, in the
 * constructor.
 */
using System;

namespace Renlelia.GUI.Controls
{
    public sealed class BordersChangedEventArgs : EventArgs
    {
        public Border PreviousConfiguration { get; private set; }

        public BordersChangedEventArgs(Border previousConfiguration)
        {
            PreviousConfiguration = previousConfiguration;
        }
    }
}
