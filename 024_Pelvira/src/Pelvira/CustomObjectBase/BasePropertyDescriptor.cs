/*
 * Base for property descriptors that describe a value by name and declared type rather than by a
 * real member of a component. The constructor fixes the name, the attributes and the value type,
 * and the overrides report that type and take the read-only state from the attributes. They also
 * turn off reset and serialization, and subclasses supply the value access.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows.Interop;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Reflection.Emit;
namespace Pelvira.CustomObjectBase
{
    public abstract class BasePropertyDescriptor : PropertyDescriptor
    {
        private Type m_type;
        #region Constructors
        public BasePropertyDescriptor(string name, Type valueType, Attribute[] attrs)
            : base(name, attrs)
        {
            m_type = valueType;
        }
        #endregion
        #region Overridden PropertyDescriptor methods
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(BasePropertyDescriptor);
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // True only when the attributes given to the constructor include a ReadOnly(true)
                // attribute; without one the property is editable.
                return Attributes.Contains(ReadOnlyAttribute.Yes);
            }
        }

        public override Type PropertyType
        {
            get
            {
                return m_type;
            }
        }

        public override void ResetValue(object component)
        {
            // Do nothing
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
        #endregion
    }
}
