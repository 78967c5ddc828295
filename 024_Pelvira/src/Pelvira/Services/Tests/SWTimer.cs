/*
 * SWTimer.Timers returns one shared indexer that gives the timer for a name, creating and storing
 * it on the first request, so later lookups with the same name get the same instance. The
 * dictionary is static, so separately created StatcIndexerProperty objects share it too.
 */
using System.Collections.Generic;

namespace Pelvira.Services.Tests
{
    public class SWTimer
    {
        private string m_name;
        protected static StatcIndexerProperty m_sigleton = new StatcIndexerProperty();

        public SWTimer(string name)
        {
            m_name = name;
        }

        public static StatcIndexerProperty Timers
        {
            get
            {
                return m_sigleton;
            }
        }

        public class StatcIndexerProperty
        {
            // Fields
            private static Dictionary<string, SWTimer> m_timers = new Dictionary<string, SWTimer>();

            // Methods
            public StatcIndexerProperty()
            {
            }

            public SWTimer this[string name]
            {
                get
                {
                    SWTimer timer = null;
                    // A null name makes the dictionary throw ArgumentNullException.
                    if (!m_timers.TryGetValue(name, out timer))
                    {
                        timer = new SWTimer(name);
                        m_timers.Add(name, timer);
                    }
                    return timer;
                }
            }
        }
    }
}
