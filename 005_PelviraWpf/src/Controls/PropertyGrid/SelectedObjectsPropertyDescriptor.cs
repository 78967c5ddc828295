/*
 * Presents one property shared by several selected objects as a single descriptor, so they can be
 * viewed and edited together. The constructor takes parallel collections: descriptors[i] reads and
 * writes the property on PropertyOwners[i]. Display metadata and PropertyType come from the first
 * descriptor, while the read-only flag and the converter are computed once from the whole list.
 * Reads return the common value, or null when the owners disagree. Writes push one value to every
 * owner when both collections have the same length. The component argument of GetValue and
 * SetValue is not consulted; the stored owners are used instead.
 */
using Pelvira.AplicationServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public class SelectedObjectsPropertyDescriptor : PropertyDescriptor, IDifferentValuesPropertyDescriptor
    {
        private object[] m_PropertyOwners = null;
        private List<PropertyDescriptor> m_descriptors = null;
        private Type m_propertyType = null;
        private string m_sysName = string.Empty;
        private string m_displayName = string.Empty;
        private string m_category = string.Empty;
        private string m_description = string.Empty;
        private TypeConverter m_typeConverter = null;
        private bool m_IsReadOnly = false;


        /// <summary>
        /// With a null or empty descriptor list, DisplayName, Category and Description stay empty
        /// strings and PropertyType stays null.
        /// </summary>
        public SelectedObjectsPropertyDescriptor(string sysName, List<PropertyDescriptor> descriptors, object[] PropertyOwners)
            : base(sysName, null)
        {
            m_PropertyOwners = PropertyOwners;
            m_descriptors = descriptors;
            m_sysName = sysName;

            if (m_descriptors != null && m_descriptors.Count > 0)
            {
                m_displayName = m_descriptors[0].DisplayName;
                m_category = m_descriptors[0].Category;
                m_description = m_descriptors[0].Description;
                m_propertyType = m_descriptors[0].PropertyType;
            }

            // Both values are derived once here from the descriptors present at construction, and
            // the getters below return the stored results.
            m_IsReadOnly = IsPropertyReadOnly();
            m_typeConverter = GetTypeConverter();
        }

        #region Override Properties

        public override String Name
        {
            get
            {
                return m_sysName;
            }
        }

        public override String DisplayName
        {
            get
            {
                return m_displayName;
            }
        }

        public override String Category
        {
            get
            {
                return m_category;
            }
        }

        public override String Description
        {
            get
            {
                return m_description;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return m_propertyType;
            }
        }

        /// <summary>
        /// Falls back to the base descriptor's converter when no descriptor supplied one.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                if (m_typeConverter != null)
                {
                    return m_typeConverter;
                }

                return base.Converter;
            }
        }

        // Should return whether the property is read-only.
        public override bool IsReadOnly
        {
            get
            {
                return m_IsReadOnly;
            }
        }

        /// <summary>
        /// No single component type is reported for the combined owners.
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Override Methods

        // Override GetValue to return the value of the property.
        public override Object GetValue(Object component)
        {
            // Owners holding 5 and 5 yield 5, while 5 and 7 yield null. If the two collections
            // differ in length, the comparison reports no difference and the first owner's value
            // is returned.
            if (m_descriptors != null && m_PropertyOwners != null)
            {
                if (m_descriptors.Count() > 0 && m_PropertyOwners.Count() > 0)
                {
                    if (_IsValuesDifferent())
                    {
                        return null;
                    }

                    var propDesc = m_descriptors[0];
                    if (propDesc != null)
                    {
                        Object val = propDesc.GetValue(m_PropertyOwners[0]);
                        return val;
                    }
                }
            }
            else
            {
                McContext.DebugOutputMessage("Error: nullptr descriptors for property \"" + m_sysName + "\".");
            }

            return null;
        }

        // Override SetValue to store the value of the property.
        public override void SetValue(Object component, Object value)
        {
            if (m_descriptors != null && m_PropertyOwners != null)
            {
                // An owner is updated only if it has a descriptor at the same index; with a length
                // mismatch, no owner is written.
                if (m_descriptors.Count() > 0 &&
                    m_PropertyOwners.Count() == m_descriptors.Count())
                {
                    for (int i = 0; i < m_descriptors.Count; ++i)
                    {
                        m_descriptors[i].SetValue(m_PropertyOwners[i], value);
                    }
                }
            }
            else
            {
                McContext.DebugOutputMessage("Error: nullptr descriptors for property \"" + m_sysName + "\".");
            }
        }

        // Override CanResetValue
        public override Boolean CanResetValue(Object component)
        {
            // Reset is not supported for the combined property, which is why ResetValue has
            // nothing to do.
            return false;
        }

        // Override ResetValue
        public override void ResetValue(Object component)
        {
        }

        // Override ShouldSerializeValue
        public override Boolean ShouldSerializeValue(Object component)
        {
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any single read-only descriptor makes the whole combined property read-only. For
        /// example, three owners where only the second is locked give true.
        /// </summary>
        private bool IsPropertyReadOnly()
        {
            if (m_descriptors != null)
            {
                for (int i = 0; i < m_descriptors.Count; ++i)
                {
                    if (m_descriptors[i].IsReadOnly)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the first non-null converter in list order, or null when none exists.
        /// </summary>
        private TypeConverter GetTypeConverter()
        {
            if (m_descriptors != null)
            {
                for (int i = 0; i < m_descriptors.Count; ++i)
                {
                    if (m_descriptors[i].Converter != null)
                    {
                        return m_descriptors[i].Converter;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Compares every owner's value against the first using Object.Equals, so types without
        /// value equality compare by reference. Returns false for a single owner, for empty or null
        /// collections, and for collections of unequal length.
        /// </summary>
        private bool _IsValuesDifferent()
        {
            if (m_descriptors != null && m_PropertyOwners != null)
            {
                if (m_descriptors.Count() > 0 &&
                    m_PropertyOwners.Count() == m_descriptors.Count())
                {
                    Object val = m_descriptors[0].GetValue(m_PropertyOwners[0]);
                    for (int i = 1; i < m_descriptors.Count; ++i)
                    {
                        Object iVal = m_descriptors[i].GetValue(m_PropertyOwners[i]);

                        if (!Object.Equals(val, iVal))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                McContext.DebugOutputMessage("Error: nullptr descriptors for property \"" + m_sysName + "\".");
            }

            return false;
        }

        /// <summary>
        /// Each call reads every owner's value again rather than caching the result.
        /// </summary>
        public bool IsValuesDifferent()
        {
            return _IsValuesDifferent();
        }

        #endregion
    }
}
