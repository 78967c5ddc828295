/*
 * Tracks the largest key inserted through TryAddOverrided alongside the int-to-string dictionary;
 * the tracked maximum starts at 0, so empty or all-negative contents report 0.
 */
using System.Collections.Generic;

namespace DalmeDex.IfcWpf
{
    public class DictionaryWithMaxKey : Dictionary<int, string>
    {
        private int m_maxKey = 0;

        public bool TryAddOverrided(int key, string value)
        {
            bool bAdded = false;
            if (!ContainsKey(key))
            {
                Add(key, value);
                if (m_maxKey < key) { m_maxKey = key; }
                bAdded = true;
            }
            return bAdded;
        }

        public int GetMaxKey() { return m_maxKey; }
    }
}
