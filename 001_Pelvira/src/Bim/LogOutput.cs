using System;
using Pelvira.Engine;

namespace Pelvira.Bim
{
    // The output of Log: the host's messages.
    public static partial class Log
    {
        static bool _Off;

        /// <summary>
        /// Writes a message of the given type to the host's messages (its type before it, but for a
        /// simple one); nothing once the log is off.
        /// </summary>
        public static void Message(String Text, MessageType type)
        {
            if (_Off)
                return;
            NativeHost.WriteMessage(type == MessageType.Simple ? Text : type + ": " + Text);
        }

        /// <summary>
        /// Turns the log off for the rest of the run.
        /// </summary>
        public static void Off()
        {
            _Off = true;
        }
    }
}
