using System;
using System.Collections.Generic;
using NiL.JS.Core;
using NiL.JS.Core.TypeProxing;

namespace Renlelia
{
    /// <summary>
    /// The console of renlelia and its scripts: the lines written to it (by renlelia's code, or by
    /// scripts with console.log), kept until a reader clears them, and the loggers told of each.
    /// </summary>
    public static class Console
    {
        static readonly List<string> lines = new List<string>();
        static event EventHandler added;
        static ConsoleLogger logger;

        public static void WriteLine(object value)
        {
            lines.Add(Convert.ToString(value));
            EventHandler handlers = added;
            if (handlers != null)
                handlers(logger, EventArgs.Empty);
        }

        /// <summary>A reader of the console; the first one made gives scripts their console object.</summary>
        public sealed class ConsoleLogger
        {
            public ConsoleLogger()
            {
                if (logger == null)
                {
                    logger = this;
                    Context.GlobalContext.DefineVariable("console").Assign(TypeProxy.Proxy(this));
                }
            }

            /// <summary>Raised, with the console's logger as the sender, after a line was written.</summary>
            public event EventHandler Added
            {
                add { added += value; }
                remove { added -= value; }
            }

            /// <summary>The lines written and not yet cleared.</summary>
            public List<string> Lines
            {
                get { return lines; }
            }

            /// <summary>Writes a line of the values, separated by spaces (a script's console.log).</summary>
            public void log(params object[] values)
            {
                WriteLine(string.Join(" ", values));
            }
        }
    }
}
