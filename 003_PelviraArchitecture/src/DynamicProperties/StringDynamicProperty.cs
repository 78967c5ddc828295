using System;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary>
    /// Holds a string value in memory; writes succeed only when the value changes and the owner can
    /// be modified.
    /// </summary>
    internal abstract class StringDynamicProperty : TypedDynamicProperty<McEntity>
    {
        protected String _Value;
        
        protected StringDynamicProperty(McEntity owner, String name, String displayName, String description, String category, String defaultValue)
            : base(owner, name, displayName, description, category)
        {
            _Value = defaultValue;
        }

        public override Boolean IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(String);
            }
        }

        public override Object GetValue()
        {
            return GetValueBase();
        }

        /// <summary>The value as the property holds it; subclasses may read it from elsewhere.</summary>
        protected virtual String GetValueBase()
        {
            return _Value;
        }

        /// <summary>Null and non-string input return false without reaching SetValueBase.</summary>
        public override Boolean SetValue(Object value)
        {
            String stringValue = value as String;
            return stringValue != null && SetValueBase(stringValue);
        }

        /// <summary>
        /// Stores a new value; subclasses check it first. An unchanged value returns false without
        /// calling TryModify, so no modification is started for a no-op.
        /// </summary>
        protected virtual Boolean SetValueBase(String stringValue)
        {
            if (_Value != stringValue)
            {
                if (!Owner.TryModify())
                {
                    return false;
                }
                // Assigned only after TryModify succeeds, so a refused modification leaves the old
                // value.
                _Value = stringValue;
                return true;
            }

            return false;
        }
    }
}
