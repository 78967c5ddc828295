using Microsoft.Win32;

namespace Renlelia.Settings
{
    /// <summary>
    /// Named values of one registry key (path under the hive): read, test and written by name.
    /// The key is created on the first write.
    /// </summary>
    public class RegStorage
    {
        private readonly string _path;
        private readonly RegistryHive _hive;

        public RegStorage(string path, RegistryHive hive)
        {
            _path = path;
            _hive = hive;
        }

        /// <summary>
        /// The stored value, or null when there is none; setting null removes it.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                TryGetValue(name, out value);
                return value;
            }
            set
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
                using (RegistryKey key = baseKey.CreateSubKey(_path))
                {
                    if (value == null)
                        key.DeleteValue(name, false);
                    else
                        key.SetValue(name, value);
                }
            }
        }

        public bool ContainsKey(string name)
        {
            object value;
            return TryGetValue(name, out value);
        }

        public bool TryGetValue(string name, out object value)
        {
            value = null;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (RegistryKey key = baseKey.OpenSubKey(_path))
            {
                if (key != null)
                    value = key.GetValue(name);
            }
            return value != null;
        }
    }
}
