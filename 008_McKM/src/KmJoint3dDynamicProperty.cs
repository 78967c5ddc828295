/*
 * Dynamic properties for 3D joint objects: an abstract base holds the names, category, flags and
 * owner, and a generic subclass holds the value. A non-container property stores nothing itself
 * and forwards reads and writes to its owner by system name, while a container property keeps its
 * own value. An optional table of standard values maps each value to display text; the property's
 * type then becomes string and SetValue accepts that text. Changes made through a property notify
 * the owner's TryModify with the flags given at construction.
 */
using System.Collections;
using System.Collections.Generic;
using Pelvira;

namespace McKM
{
    internal abstract class KmJoint3dDynamicProperty : McDynamicProperty
    {
		// private fields
		
        private readonly bool _isContainer;
        private readonly string _category;
        private readonly string _systemName;
        /// <summary>
        /// The display name is the only text that can change after construction, through
        /// SetDisplyName.
        /// </summary>
        private string _displyName;
        /// <summary>
        /// Browsable and read-only stay false until SetBrowsable and SetReadOnly are called.
        /// </summary>
        private bool _bBrowsable;
        private bool _bReadOnly;
        private ExAttributesProperties _exAttributes;
        protected readonly IKmJoint3dDynamicPropertySource _owner;
        private KmJoint3dUpdateFlags _updateFlags = KmJoint3dUpdateFlags.None;

        protected KmJoint3dDynamicProperty(IKmJoint3dDynamicPropertySource owner, bool isContainer, string systemName, string displayName, string category, KmJoint3dUpdateFlags updateFlags)
        {
            _owner = owner;
            _isContainer = isContainer;
            _systemName = systemName;
            _displyName = displayName;
            _category = category;
            _updateFlags = updateFlags;
        }

		
		// public properties

        public bool IsContainer
        {
            get { return _isContainer; }
        }
		
        public override string Category
        {
            get { return _category; }
        }

        public override string DisplayName
        {
            get { return _displyName; }
        }

        public override string Name
        {
            get { return _systemName; }
        }

        public override bool IsBrowsable
        {
            get { return _bBrowsable; }
        }

        public override bool IsReadOnly
        {
            get { return _bReadOnly; }
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get { return _exAttributes; }
        }


		// public helpers
        
        public static bool ConvertValue<T>(object srcValue, out T dstValue)
        {
            dstValue = default(T);

            if (typeof(T) == typeof(string))
                dstValue = (T) (object) Util.ObjectToString(srcValue);
            else
            {
                if (srcValue is string && (typeof(T) == typeof(double) || typeof(T) == typeof(float)))
                {
                    double value;
                    if (!Util.ToDoubleEx((string)srcValue, out value))
                        return false;

                    if (typeof(T) == typeof(float))
                        dstValue = (T)(object)(float)value;
                    else
                        dstValue = (T)(object)value;
                }
                else
                {
                    object srcTypeValue = System.Convert.ChangeType(srcValue, typeof(T));
                    if (srcTypeValue != null)
                        dstValue = (T) srcTypeValue;
                }
            }

            return true;
        }
		
		public bool SetDisplyName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            // Returns true only when the name actually changes, and the owner is notified before
            // the write.
            if (_displyName != name)
            {
                TryModify();
                _displyName = name;
                return true;
            }
            return false;
        }

        /// <summary>
        /// These setters change metadata without notifying the owner.
        /// </summary>
        public void SetBrowsable(bool browsable)
        {
            _bBrowsable = browsable;
        }

        public void SetReadOnly(bool readOnly)
        {
            _bReadOnly = readOnly;
        }

        public void SetExtendedAtributes(ExAttributesProperties attributes)
        {
            _exAttributes = attributes;
        }

        /// <summary>
        /// Uses the update flags given at construction; a null owner means no notification.
        /// </summary>
        protected void TryModify()
        {
            if (_owner != null)
                _owner.TryModify(_updateFlags);
        }
    }

    internal class KmJoint3dDynamicProperty<T> : KmJoint3dDynamicProperty
    {
        private T _value;
        /// <summary>
        /// Maps values to display text, with the inverse below serving SetValue. Display strings
        /// must be distinct, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<T, string> _stdValues;
        private Dictionary<string, T> _stdValuesInverted;

        public KmJoint3dDynamicProperty(IKmJoint3dDynamicPropertySource owner, bool isContainer, string systemName, string displayName, string category, T value, Dictionary<T, string> stdValues, KmJoint3dUpdateFlags updateFlags)
            : base(owner, isContainer, systemName, displayName, category, updateFlags)
        {
            _value = value;
            _stdValues = stdValues;
            if (_stdValues != null)
            {
                _stdValuesInverted = new Dictionary<string, T>();
                foreach (var kvp in _stdValues)
                    _stdValuesInverted.Add(kvp.Value, kvp.Key);
            }
        }

        public override System.Type PropertyType
        {
            // With standard values, the property reports string rather than T.
            get { return (_stdValues != null) ? typeof(string) : typeof(T); }
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override ICollection GetStandardValues()
        {
            return _stdValues?.Values;
        }

        public override StandardValueTypeEnum GetStandardValueType()
        {
            return (_stdValues == null)
                ? StandardValueTypeEnum.None
                : StandardValueTypeEnum.Exclusive;
        }

        public override object GetValue()
        {
            if (_stdValues != null)
            {
                T value;
                // A non-container property reads from its owner; a result that is not of type T is
                // returned as is, without mapping.
                if (!IsContainer)
                {
                    object objValue = null;
                    _owner?.GetPropertyValue(Name, out objValue);
                    if (!(objValue is T))
                        return objValue;

                    value = (T)objValue;
                }
                else
                    value = _value;
				
				string textValue;
				// A known value returns its display text; otherwise the value's ToString is
				// returned, or null for a null value.
				if (_stdValues.TryGetValue(value, out textValue))
					return textValue;
                return (value != null) ? value.ToString() : null;
            }
            else
            {
                if (IsContainer)
                    return _value;

                object objValue = null;
                _owner?.GetPropertyValue(Name, out objValue);
                return objValue;
            }
        }

        public override bool SetValue(object value)
        {
            // Incoming display text is mapped back to T, and unknown text is rejected. Values that
            // are not strings pass through unchanged.
            if (_stdValuesInverted != null && value is string)
            {
                T val;
                if (!_stdValuesInverted.TryGetValue((string)value, out val))
                    return false;

                value = val;
            }
            // A non-container property forwards the write and returns the owner's result.
            if (!IsContainer)
                return (_owner != null) && _owner.SetPropertyValue(Name, value);

            // A container stores only a value of type T that differs from the current one,
            // notifying the owner first. It returns false for an equal value or a value of the
            // wrong type.
            if (!_value.Equals(value) && value is T)
            {
                TryModify();
                _value = (T)value;
                return true;
            }
            return false;
        }
    }
}
