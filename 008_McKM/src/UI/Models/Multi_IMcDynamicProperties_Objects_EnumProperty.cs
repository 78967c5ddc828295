/*
 * Represents one option of an enumerated property as a yes/no flag for a group of selected objects
 * that share one Multi_IMcDynamicProperties_Objects_Property. Reading Value compares the shared
 * current value with this option's value, using a TypeConverter when the two types differ. When no
 * comparison can be made, it returns a preset flag. Writing Value pushes this option's value to
 * every selected object through the shared property.
 */
using System;
using System.ComponentModel;
using Pelvira;
using AplicationServices = Pelvira.AplicationServices;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойство с типом enum для множественного выделения
    /// </summary>
    public class Multi_IMcDynamicProperties_Objects_EnumProperty
    {
        #region Fields
        /// <summary>
        /// Свойство объекта
        /// </summary>
        private Multi_IMcDynamicProperties_Objects_Property m_property;
        /// <summary>
        /// Неопределенное значение - если произошла ошибка при получении текущего значения
        /// </summary>
        private bool m_DifferentValue;
        /// <summary>
        /// TypeConverter значений свойства
        /// </summary>
        private TypeConverter m_Converter;
        #endregion

        #region Properties
        /// <summary>
        /// Значение
        /// </summary>
        public bool Value
        {
            // Returns the result of the comparison only when all selected objects hold the same
            // non-null value; differing values, a null value, a missing converter or a thrown
            // exception return the bDifferentValue given to the constructor.
            get
            {
                try
                {
                    if (m_property != null)
                    {
                        if (!m_property.IsValuesDifferent)
                        {
                            object val = m_property.GetValue();

                            if ((val != null) && (m_EnumValue != null))
                            {
                                // With identical runtime types, the result is plain equality, so a
                                // matching selection gives true and any other single value gives
                                // false.
                                if (val.GetType() == m_EnumValue.GetType())
                                {
                                    return m_EnumValue.Equals(val);
                                }
                                else
                                {
                                    // With different types, the stored value is converted into the
                                    // option's type where the converter can do that. Otherwise the
                                    // option is converted into the stored value's type. If neither
                                    // direction is supported, the code falls through to the
                                    // fallback flag.
                                    if (m_Converter != null)
                                    {
                                        if (m_Converter.CanConvertFrom(val.GetType()))
                                        {
                                            return m_EnumValue.Equals(m_Converter.ConvertFrom(val));
                                        }
                                        else if (m_Converter.CanConvertTo(val.GetType()))
                                        {
                                            return val.Equals(m_Converter.ConvertTo(m_EnumValue, val.GetType()));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    AplicationServices.McContext.DebugOutputMessage(exc);
                }

                return m_DifferentValue;
            }
            set
            {
                if (m_property != null)
                {
                    // The assigned bool is not read here: setting Value to true or to false writes
                    // this option's value to all objects, and the success result of TryToSetValue
                    // is not used.
                    m_property.TryToSetValue(this.m_EnumValue);
                }
            }
        }
        #endregion
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="enumValue"></param>
        /// <param name="bDifferentValue"></param>
        public Multi_IMcDynamicProperties_Objects_EnumProperty(Multi_IMcDynamicProperties_Objects_Property prop, object enumValue, bool bDifferentValue, TypeConverter converter)
            : this(prop, enumValue, bDifferentValue)
        {
            m_Converter = converter;
        }
        private object m_EnumValue = true;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="enumValue"></param>
        /// <param name="bDifferentValue"></param>
        public Multi_IMcDynamicProperties_Objects_EnumProperty(Multi_IMcDynamicProperties_Objects_Property prop, object enumValue, bool bDifferentValue)
        {
            m_property = prop;
            m_EnumValue = enumValue;
            m_DifferentValue = bDifferentValue;
        }
    }
}
