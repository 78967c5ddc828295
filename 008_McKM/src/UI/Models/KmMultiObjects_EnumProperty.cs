using System;
using System.ComponentModel;
using Pelvira.AplicationServices;

namespace McKM.UI.Models
{
    /// <summary>
    /// One value of an enumerated property of several objects, shown as an option: it reads true
    /// when all the objects have that value (the given fallback when they differ or it can't be
    /// told), and setting it gives the objects that value.
    /// </summary>
    public class KmMultiObjects_EnumProperty
    {
        private readonly KmMultiObjectsProperty m_property;
        private readonly object m_EnumValue;
        private readonly bool m_DifferentValue;
        private readonly TypeConverter m_Converter;

        public KmMultiObjects_EnumProperty(KmMultiObjectsProperty prop, object enumValue, bool bDifferentValue = false, TypeConverter converter = null)
        {
            m_property = prop;
            m_EnumValue = enumValue;
            m_DifferentValue = bDifferentValue;
            m_Converter = converter;
        }

        public bool Value
        {
            get
            {
                try
                {
                    object val = m_property == null || m_property.AreValuesDifferent ? null : m_property.GetValue();
                    if (val != null && m_EnumValue != null)
                    {
                        if (val.GetType() == m_EnumValue.GetType())
                            return m_EnumValue.Equals(val);
                        if (m_Converter != null && m_Converter.CanConvertFrom(val.GetType()))
                            return m_EnumValue.Equals(m_Converter.ConvertFrom(val));
                        if (m_Converter != null && m_Converter.CanConvertTo(val.GetType()))
                            return val.Equals(m_Converter.ConvertTo(m_EnumValue, val.GetType()));
                    }
                }
                catch (Exception exc)
                {
                    McContext.DebugOutputMessage(exc.ToString());
                }
                return m_DifferentValue;
            }
            set
            {
                m_property?.TryToSetValue(m_EnumValue);
            }
        }
    }
}
