/*
 * Adapts a getter delegate and an optional setter delegate to RfDynamicProperty with a fixed value
 * type. GetValue calls the getter, and SetValue checks the type, calls the setter and notifies
 * listeners only when the setter reports success.
 */
using System;
using System.Linq.Expressions;

namespace McKM
{
    // Set/Get Value in specified type
    public class RfTypedProperty<TPropertyType> : RfDynamicProperty
    {
        protected Func<TPropertyType> m_getValueAction;
        protected Func<TPropertyType, bool> m_setValueAction;

        public override Type PropertyType { get { return typeof(TPropertyType); } }

        public RfTypedProperty(
            string name,
            string displayName,
            string category,
            Func<TPropertyType> getValueAction,
            Func<TPropertyType, bool> setValueAction) :
            base(name, displayName, category)
        {
            m_getValueAction = getValueAction;
            m_setValueAction = setValueAction;

            // Without a setter the property is marked read-only, so SetValue always returns false.
            if (setValueAction == null)
            {
                SetReadOnly(true);
            }
        }

        public override object GetValue()
        {
            if (m_getValueAction == null)
            {
                return null;
            }

            return m_getValueAction();
        }

        public override bool SetValue(object val)
        {
            if (IsReadOnly || m_setValueAction == null)
            {
                return false;
            }

            // A null value fails this test even for reference types, so null is never passed to
            // the setter.
            if (!(val is TPropertyType))
            {
                return false;
            }

            TPropertyType objValue = (TPropertyType)val;

            bool bRes = m_setValueAction(objValue);

            // Listeners are told only after a successful set, and they receive the original
            // object.
            if (bRes)
            {
                SetValueToListeners(val);
            }

            return bRes;
        }
    }
}
