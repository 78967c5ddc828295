/*
 * Carries a part parameter's system name, an optional display name and a value, with equality and
 * hashing based on the system name only.
 */
using System.ComponentModel;

namespace McKM
{
    public class KmJoint3dPartParamInfo
    {
        private string _systemName;
        private string _displayName;
        private object _value;

        public KmJoint3dPartParamInfo()
        { }

        public KmJoint3dPartParamInfo(string systemName, object value)
        {
            SystemName = systemName;
            Value = value;
        }

        public KmJoint3dPartParamInfo(string systemName, string displayName, object value)
        {
            SystemName = systemName;
            DisplayName = displayName;
            Value = value;
        }

        public string SystemName
        {
            get
            {
                return _systemName;
            }
            set
            {
                _systemName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                // A null or empty display name falls back to SystemName; for example, new
                // KmJoint3dPartParamInfo("L", 10) shows "L".
                if (string.IsNullOrEmpty(_displayName))
                {
                    return SystemName;
                }
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            { 
                _value = value;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as KmJoint3dPartParamInfo;
            // Value and display name are ignored, so two infos named "L" with values 10 and 20
            // compare equal and a HashSet keeps only the first.
            return other != null && object.Equals(SystemName, other.SystemName);
        }

        public override int GetHashCode()
        {
            // A null system name hashes to 0, matching Equals, which treats two null names as
            // equal.
            return SystemName?.GetHashCode() ?? 0;
        }
    }
}
