/*
 * Handles the contained standard item of compound parametric objects as a grid value. It reads and
 * writes that item through IKmCompoundParametricObject instead of through the named dynamic
 * property, so the base class is used mainly for its cached type metadata and its objects array.
 * The value travels as a Dictionary<int, McParametricObject> that holds the item under key 0.
 * GetValue builds that dictionary from the first object, TryToSetValue expects the same shape
 * back, and IsEmpty tells whether the first object holds an item at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira.Objects;
using Pelvira;
using AplicationServices = Pelvira.AplicationServices;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойство с контентом
    /// </summary>
    public class Multi_IMcDynamocProperties_IKmCompoundParametricObjects_ContentProperty : Multi_IMcDynamicProperties_Objects_Property
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects"></param>
        public Multi_IMcDynamocProperties_IKmCompoundParametricObjects_ContentProperty(IMcDynamicProperties[] objects)
            : base(objects, "prtdtid")
        {
        }
        /// <summary>
        /// Получить значение
        /// </summary>
        public override object GetValue()
        {
            if (m_objects != null)
            {
                if (m_objects.Count() > 0)
                {
                    // Only the first selected object is inspected. If it is not a compound
                    // parametric object, the result is null rather than an empty dictionary.
                    IKmCompoundParametricObject obj = m_objects[0] as IKmCompoundParametricObject;

                    if (obj != null)
                    {
                        // The dictionary stays empty when the object contains no item. It holds
                        // one entry, under key 0, with the item's read-only parametric object when
                        // an item is present.
                        var stdItem = obj.GetContainedStdItemRef();
                        var items = new Dictionary<int, McParametricObject>();
                        if (stdItem != null)
                            items.Add(0, stdItem.GetParametricObject_ro());
                        return items;
                    }
                }
            }

            // A null array, an empty array, or a first object of another type gives null.
            return null;
        }
        /// <summary>
        /// Попытаться установить свойство
        /// </summary>
        /// <param name="valToSet">Устанавливаемое значение</param>
        public override bool TryToSetValue(object valToSet)
        {
            // Any value that is not a Dictionary<int, McParametricObject>, including null, is
            // rejected and logged. No objects are changed in that case.
            Dictionary<int, McParametricObject> ValSet = valToSet as Dictionary<int, McParametricObject>;

            if (ValSet != null)
            {
                if (m_objects != null)
                {
                    if (m_objects.Count() > 0)
                    {
                        if (!String.IsNullOrEmpty(m_strPropSysName))
                        {
                            int nCountSuceedSetted = 0;

                            foreach (IMcDynamicProperties obj in m_objects)
                            {
                                // Objects that are not compound parametric objects are skipped
                                // without a log entry and are not counted, so their presence alone
                                // makes the result false.
                                IKmCompoundParametricObject objCpo = obj as IKmCompoundParametricObject;
                                if (objCpo != null)
                                {
                                    // The item under key 0 is applied to each object. A dictionary
                                    // without key 0 makes every object log a warning, and nothing
                                    // is set.
                                    if (ValSet.ContainsKey(0) && objCpo.SetContainedStdItem(ValSet[0]))
                                    {
                                        nCountSuceedSetted++;
                                    }
                                    else
                                    {
                                        StringBuilder strbMsg = new StringBuilder("Multi_IKmCompoundParametricObjects. Property system name \"");
                                        strbMsg.Append(m_strPropSysName);
                                        strbMsg.Append("\". Warning: cant set new content value.");
                                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                                    }
                                }
                            }

                            // True only when every array entry accepted the item. A partial
                            // success leaves the accepting objects changed and returns false.
                            if (nCountSuceedSetted == m_objects.Count())
                            {
                                return true;
                            }
                        }
                        else
                        {
                            AplicationServices.McContext.DebugOutputMessage("Multi_IKmCompoundParametricObjects. Error: system property name is null or empty.");
                        }
                    }
                    else
                    {
                        StringBuilder strbMsg = new StringBuilder("Multi_IKmCompoundParametricObjects. Property system name \"");
                        strbMsg.Append(m_strPropSysName);
                        strbMsg.Append("\". Error: objects array is empty.");
                        AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                    }
                }
                else
                {
                    StringBuilder strbMsg = new StringBuilder("Multi_IKmCompoundParametricObjects. Property system name \"");
                    strbMsg.Append(m_strPropSysName);
                    strbMsg.Append("\". Error: objects array is null.");
                    AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
                }
            }
            else
            {
                StringBuilder strbMsg = new StringBuilder("Multi_IKmCompoundParametricObjects. Property system name \"");
                strbMsg.Append(m_strPropSysName);
                strbMsg.Append("\". Error: invalid argument type in TryToSetValue().");
                AplicationServices.McContext.DebugOutputMessage(strbMsg.ToString());
            }

            return false;
        }
        /// <summary>
        /// Есть ли в объекте контент
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (m_objects != null)
                {
                    if (m_objects.Count() > 0)
                    {
                        // Like GetValue, only the first object decides. A null array, an empty
                        // array or a first object of another type all count as empty.
                        IKmCompoundParametricObject obj = m_objects[0] as IKmCompoundParametricObject;

                        if (obj != null)
                        {
                            if (obj.GetContainedStdItemRef() != null)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
    }
}
