/*
 * Exposes one named dynamic property across a group of selected objects as a single value for a
 * property grid. The constructor caches the value type, converter and standard values from the
 * first object's property, and GetZeroProp reads them. Reads come only from the first object,
 * while IsValuesDifferent tells whether that single value is representative of the selection.
 * Writes go to every object and report success only when all of them accept the value. Most
 * problems, such as a null array, an empty name or missing properties, are written to the debug
 * output instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Pelvira;
using AplicationServices = Pelvira.AplicationServices;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойство группового выделения объектов, реализующих интерфейс IMcDynamicProperties
    /// </summary>
    public class Multi_IMcDynamicProperties_Objects_Property
    {
        /// <summary>
        /// Массив объектов которыеsда отвечают за проперти грида
        /// </summary>
        protected IMcDynamicProperties[] m_objects;
        /// <summary>
        /// Строка содержащая внутреннее имя свойства
        /// </summary>
        protected string m_strPropSysName = String.Empty;
        /// <summary>
        /// TypeConverter значений свойства
        /// </summary>
        private TypeConverter m_TypeConverter;
        /// <summary>
        /// Тип значений свойства
        /// </summary>
        private Type m_ValueType;
        /// <summary>
        /// Стандатные значения
        /// </summary>
        private ICollection m_StandardValues;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects">Массив объектов</param>
        /// <param name="strPropertySystemName">Внутреннее имя свойства</param>
        public Multi_IMcDynamicProperties_Objects_Property(IMcDynamicProperties[] objects, string strPropertySystemName)
        {
            // The objects and the name must be stored before GetZeroProp runs, because that method
            // reads both fields.
            m_objects = objects;

            m_strPropSysName = strPropertySystemName;

            McDynamicProperty prop = GetZeroProp();

            // If the first object or its property is missing, the type, converter and standard
            // values stay null, and later reads of these properties return null.
            if (prop != null)
            {
                m_ValueType = prop.PropertyType;
                m_TypeConverter = prop.Converter;
                m_StandardValues = prop.GetStandardValues();
            }

            // Falls back to the standard converter for the value type when the dynamic property
            // supplies none, so that callers such as the enum option can still convert values.
            // With no known type, the converter stays null.
            if (m_TypeConverter == null && m_ValueType != null)
            {
                m_TypeConverter = TypeDescriptor.GetConverter(m_ValueType);
            }
        }


        /// <summary>
        /// TypeConverter значений свойства
        /// </summary>
        public TypeConverter Converter
        {
            get
            {
                return m_TypeConverter;
            }
        }
        /// <summary>
        /// Тип значений свойства
        /// </summary>
        public Type ValueType
        {
            get
            {
                return m_ValueType;
            }
        }
        /// <summary>
        /// "Есть ли свойство только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Returns true as soon as any object reports its property as read-only, so a
                // single locked object makes the whole multi-selection read-only. Null objects and
                // missing properties are logged and skipped rather than counted either way.
                if (m_objects != null)
                {
                    if (m_objects.Count() > 0)
                    {
                        if (!String.IsNullOrEmpty(m_strPropSysName))
                        {
                            foreach (IMcDynamicProperties obj in m_objects)
                            {
                                if (obj != null)
                                {
                                    McDynamicProperty prop = obj.GetProperty(m_strPropSysName);

                                    if (prop != null)
                                    {
                                        if (prop.IsReadOnly)
                                        {
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                        strbMsg.Append(m_strPropSysName);
                                        strbMsg.Append("\". Error: property is null.");
                                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                    }
                                }
                                else
                                {
                                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                    strbMsg.Append(m_strPropSysName);
                                    strbMsg.Append("\". Error: object is null.");
                                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                }
                            }
                        }
                        else
                        {
                            AplicationServices.McContext.DebugOutputMessage("MultiKmObjectInstances. Error: system property name is null or empty.");
                        }
                    }
                    else
                    {
                        StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                        strbMsg.Append(m_strPropSysName);
                        strbMsg.Append("\". Error: objects array is empty.");
                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                    }
                }
                else
                {
                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                    strbMsg.Append(m_strPropSysName);
                    strbMsg.Append("\". Error: objects array is null.");
                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                }

                // Reached when no object was read-only, and also on every error path, so a null or
                // empty array reports the property as editable.
                return false;
            }
        }
        /// <summary>
        /// Есть ли отличие значений свойства в переданных объектах
        /// </summary>
        public bool IsValuesDifferent
        {
            get
            {
                try
                {
                    if (m_objects != null)
                    {
                        if (m_objects.Count() > 0)
                        {
                            // A single selected object can never disagree with itself, so no
                            // values are read.
                            if (m_objects.Count() == 1)
                            {
                                return false;
                            }

                            // Each later object is compared against the first with object.Equals,
                            // which compares boxed values by value. For example, lengths 100.0,
                            // 100.0 and 120.0 return true when index 2 is reached. Equal values
                            // across all objects fall through to false.
                            if (!String.IsNullOrEmpty(m_strPropSysName))
                            {
                                if (m_objects[0] != null)
                                {
                                    McDynamicProperty prop = m_objects[0].GetProperty(m_strPropSysName);

                                    if (prop != null)
                                    {
                                        object FirstVal = prop.GetValue();

                                        for (int i = 1; i < m_objects.Count(); i++)
                                        {
                                            if (m_objects[i] != null)
                                            {
                                                McDynamicProperty prop_i = m_objects[i].GetProperty(m_strPropSysName);

                                                if (prop_i != null)
                                                {
                                                    object Val_i = prop_i.GetValue();

                                                    if (!Equals(FirstVal, Val_i))
                                                    {
                                                        return true;
                                                    }
                                                }
                                                else
                                                {
                                                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                                    strbMsg.Append(m_strPropSysName);
                                                    strbMsg.Append("\". Error: cant find property.");
                                                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                                    // A later object that lacks the property is counted
                                                    // as a difference, so the grid does not show the
                                                    // first object's value as shared by all.
                                                    return true;
                                                }
                                            }
                                            else
                                            {
                                                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                                strbMsg.Append(m_strPropSysName);
                                                strbMsg.Append("\". Error: null object in array.");
                                                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                                // A null entry after the first is treated the same
                                                // way: the selection is reported as different.
                                                return true;
                                            }
                                        }

                                        return false;
                                    }
                                    else
                                    {
                                        // Problems with the first object or its property end in
                                        // false ("not different") after logging, unlike the same
                                        // problems in later objects.
                                        StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                        strbMsg.Append(m_strPropSysName);
                                        strbMsg.Append("\". Error: cant find property.");
                                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                    }
                                }
                                else
                                {
                                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                    strbMsg.Append(m_strPropSysName);
                                    strbMsg.Append("\". Error: object is null.");
                                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                }
                            }
                            else
                            {
                                AplicationServices.McContext.DebugOutputMessage("MultiKmObjectInstances. Error: system property name is null or empty.");
                            }
                        }
                        else
                        {
                            StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                            strbMsg.Append(m_strPropSysName);
                            strbMsg.Append("\". Error: objects array is empty.");
                            AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                        }
                    }
                    else
                    {
                        StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                        strbMsg.Append(m_strPropSysName);
                        strbMsg.Append("\". Error: objects array is null.");
                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                    }
                }
                catch (Exception exc)
                {
                    AplicationServices.McContext.DebugOutputMessage(exc);
                }

                return false;
            }
        }
        /// <summary>
        /// Стандартный набор значений
        /// </summary>
        public ICollection StandardValues
        {
            get
            {
                return m_StandardValues;
            }
        }
        /// <summary>
        /// Получить значение
        /// </summary>
        public virtual object GetValue()
        {
            // Returns the first object's value only, regardless of the other objects. Callers
            // check IsValuesDifferent to know whether this value stands for the whole selection.
            // Derived classes override this method to reshape the value for display.
            if (m_objects != null)
            {
                if (m_objects.Count() > 0)
                {
                    if (!String.IsNullOrEmpty(m_strPropSysName))
                    {
                        if (m_objects[0] != null)
                        {
                            McDynamicProperty prop = m_objects[0].GetProperty(m_strPropSysName);

                            if (prop != null)
                            {
                                return prop.GetValue();
                            }
                            else
                            {
                                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                strbMsg.Append(m_strPropSysName);
                                strbMsg.Append("\". Error: cant find property.");
                                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                            }
                        }
                        else
                        {
                            StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                            strbMsg.Append(m_strPropSysName);
                            strbMsg.Append("\". Error: object is null.");
                            AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                        }
                    }
                    else
                    {
                        AplicationServices.McContext.DebugOutputMessage("MultiKmObjectInstances. Error: system property name is null or empty.");
                    }
                }
                else
                {
                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                    strbMsg.Append(m_strPropSysName);
                    strbMsg.Append("\". Error: objects array is empty.");
                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                }
            }
            else
            {
                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                strbMsg.Append(m_strPropSysName);
                strbMsg.Append("\". Error: objects array is null.");
                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
            }

            // Null is returned for every failure case after it has been logged.
            return null;
        }
        /// <summary>
        /// Попытаться установить свойство
        /// </summary>
        /// <param name="valToSet">Устанавливаемое значение</param>
        public virtual bool TryToSetValue(object valToSet)
        {
            if (m_objects != null)
            {
                if (m_objects.Count() > 0)
                {
                    if (!String.IsNullOrEmpty(m_strPropSysName))
                    {
                        // Counts the objects that accepted the value. The loop does not stop at a
                        // failure, so the remaining objects are still written.
                        int nCountSuceedSetted = 0;

                        foreach (IMcDynamicProperties obj in m_objects)
                        {
                            if (obj != null)
                            {
                                McDynamicProperty prop = obj.GetProperty(m_strPropSysName);

                                if (prop != null)
                                {
                                    // The outcome depends on the dynamic property's SetValue. A
                                    // rejected value is logged with its text, or with the word
                                    // null.
                                    if (prop.SetValue(valToSet))
                                    {
                                        nCountSuceedSetted++;
                                    }
                                    else
                                    {
                                        StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                        strbMsg.Append(m_strPropSysName);
                                        strbMsg.Append("\". Warning: cant set value \"");

                                        if (valToSet != null)
                                        {
                                            strbMsg.Append(valToSet.ToString());
                                        }
                                        else
                                        {
                                            strbMsg.Append("null");
                                        }

                                        strbMsg.Append("\".");
                                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                    }
                                }
                                else
                                {
                                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                    strbMsg.Append(m_strPropSysName);
                                    strbMsg.Append("\". Error: property is null.");
                                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                }
                            }
                            else
                            {
                                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                                strbMsg.Append(m_strPropSysName);
                                strbMsg.Append("\". Error: object is null.");
                                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                            }
                        }

                        // True only when every array entry succeeded. Null entries and missing
                        // properties also lower the count. For example, with three objects of
                        // which two accept the value, the result is false even though those two
                        // objects have already been changed.
                        if (nCountSuceedSetted == m_objects.Count())
                        {
                            return true;
                        }
                    }
                    else
                    {
                        AplicationServices.McContext.DebugOutputMessage("MultiKmObjectInstances. Error: system property name is null or empty.");
                    }
                }
                else
                {
                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                    strbMsg.Append(m_strPropSysName);
                    strbMsg.Append("\". Error: objects array is empty.");
                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                }
            }
            else
            {
                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                strbMsg.Append(m_strPropSysName);
                strbMsg.Append("\". Error: objects array is null.");
                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
            }

            return false;
        }
        /// <summary>
        /// Получить свойство объекта с индексом 0
        /// </summary>
        private McDynamicProperty GetZeroProp()
        {
            // Shared by the constructor and Update_StandardValues to read metadata from the object
            // at index 0. The checks run in the order array, count, name, then element, and each
            // failure is logged before null is returned.
            if (m_objects != null)
            {
                if (m_objects.Count() > 0)
                {
                    if (!String.IsNullOrEmpty(m_strPropSysName))
                    {
                        if (m_objects[0] != null)
                        {
                            return m_objects[0].GetProperty(m_strPropSysName);
                        }
                        else
                        {
                            StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                            strbMsg.Append(m_strPropSysName);
                            strbMsg.Append("\". Error: object is null.");
                            AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                        }
                    }
                    else
                    {
                        AplicationServices.McContext.DebugOutputMessage("MultiKmObjectInstances. Error: system property name is null or empty.");
                    }
                }
                else
                {
                    StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                    strbMsg.Append(m_strPropSysName);
                    strbMsg.Append("\". Error: objects array is empty.");
                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                }
            }
            else
            {
                StringBuilder strbMsg = new StringBuilder("MultiKmObjectInstances. Property system name \"");
                strbMsg.Append(m_strPropSysName);
                strbMsg.Append("\". Error: objects array is null.");
                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
            }

            return null;
        }
        /// <summary>
        /// Обновить стандартный набор значений
        /// </summary>
        public void Update_StandardValues()
        {
            // Re-reads only the standard values from the first object, for lists that change after
            // construction. The cached type and converter are not refreshed. If the property
            // cannot be found, the previous list is kept.
            McDynamicProperty prop = GetZeroProp();

            if (prop != null)
            {
                m_StandardValues = prop.GetStandardValues();
            }
        }
    }
}
