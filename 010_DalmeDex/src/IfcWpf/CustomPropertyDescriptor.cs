/*
 * Exposes one dynamic property to a standard .NET property grid, copying its name, read-only flag,
 * type and category when constructed. Reads return the dynamic property's own value unless the IFC
 * panel holds a pending edit for this same property object. Writes are not applied here: they are
 * parked on the panel and handed to the SetIfcPropertyValue command.
 */
using Pelvira.AplicationServices;
using Pelvira.ComponentModel;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private Pelvira.McDynamicProperty m_property;
        protected bool m_IsReadOnly;
        protected Type m_propType;
        protected string m_category;
        protected TypeConverter m_converter;

        /// <summary>
        /// The name goes to the base descriptor with no attributes, and the other traits are read
        /// from the dynamic property once, here.
        /// </summary>
        public CustomPropertyDescriptor(Pelvira.McDynamicProperty property) : base(property.Name, null)
        {
            m_property = property;
            m_IsReadOnly = m_property.IsReadOnly;
            m_propType = m_property.PropertyType;
            m_category = m_property.Category;
            // Only boolean properties get McBooleanConverter. For any other type m_converter stays
            // null and Converter falls back to the base converter for the type.
            if (m_propType == typeof(bool))
            {
                m_converter = new McBooleanConverter();
            }
        }

        public override Type ComponentType
        {
            get
            {
                return null;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return m_IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return m_propType;
            }
        }

        public override string Category
        {
            get
            {
                // A null or empty category falls back to the base category.
                if (!string.IsNullOrEmpty(m_category))
                {
                    return m_category;
                }
                return base.Category;
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                if (m_converter != null)
                {
                    return m_converter;
                }
                return base.Converter;
            }
        }

        public override object GetValue(object component)
        {
            // While an edit is pending on the panel, only the descriptor being edited returns the
            // pending value.
            IfcWpfWindow ifcWpfPanel = Initializer.IfcPanelInstance;
            // The match uses reference equality, so any descriptor wrapping this same dynamic
            // property object sees the pending value.
            if (ifcWpfPanel != null && ifcWpfPanel.m_property != null && object.ReferenceEquals(ifcWpfPanel.m_property, m_property))
            {
                return ifcWpfPanel.m_propValue;
            }
            return m_property.GetValue();
        }

        public override void SetValue(object component, object value)
        {
            // With no panel instance the new value is dropped.
            if (Initializer.IfcPanelInstance == null)
            {
                return;
            }
            IfcWpfWindow ifcWpfPanel = Initializer.IfcPanelInstance;
            // The property, its type and the value are stored on the panel before the command
            // runs. From then on, GetValue of this descriptor returns the stored value for as long
            // as the panel still points at this property.
            ifcWpfPanel.m_property = m_property;
            ifcWpfPanel.m_propType = m_propType;
            ifcWpfPanel.m_propValue = value;
            McContext.ExecuteCommand("SetIfcPropertyValue");
        }

        /// <summary>
        /// Reset is never offered, so ResetValue does nothing, and ShouldSerializeValue reports no
        /// value to persist.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
