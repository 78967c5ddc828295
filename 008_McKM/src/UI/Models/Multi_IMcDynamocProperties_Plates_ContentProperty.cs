/*
 * Builds and applies the content of selected plates from two underlying dynamic properties: the
 * designation standard "plateStdStandard" and the type size "plateTypeDim". GetValue turns the
 * first plate's standard and type size into a copy of the matching parametric object from the
 * parametric cache. The copy is returned in a dictionary under key 0, the same shape the
 * compound-object content property uses. TryToSetValue writes the standard and the type size back,
 * and decides whether the type size may be written from the initial-edit flag given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Objects;
using Pelvira;
using AplicationServices = Pelvira.AplicationServices;

namespace McKM.UI.Models
{
    /// <summary>
    /// Свойство содержимого коллекций выделенных пластин
    /// </summary>
    public class Multi_IMcDynamocProperties_Plates_ContentProperty
    {
        /// <summary>
        /// Массив объектов
        /// </summary>
        private IMcDynamicProperties[] m_objects;
        /// <summary>
        /// Проперти стандартов обозначений
        /// </summary>
        private Multi_IMcDynamicProperties_Objects_Property m_propStandard;
        /// <summary>
        /// Проперти параметра типоразмера пластин
        /// </summary>
        private Multi_IMcDynamicProperties_Objects_Property m_propTypeDim;
        /// <summary>
        /// Первый заход на редактироание
        /// </summary>
        private bool m_bInitialEdit;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="bInitialEdit"></param>
        public Multi_IMcDynamocProperties_Plates_ContentProperty(IMcDynamicProperties[] objects, bool bInitialEdit)
        {
            m_objects = objects;

            // The two inner properties are created only for a non-empty selection. When they are
            // null, GetValue returns an empty dictionary, TryToSetValue returns false, and IsEmpty
            // returns true.
            if (m_objects.Count() > 0)
            {
                m_propStandard = new Multi_IMcDynamicProperties_Objects_Property(m_objects, "plateStdStandard");
                m_propTypeDim = new Multi_IMcDynamicProperties_Objects_Property(m_objects, "plateTypeDim");
            }

            m_bInitialEdit = bInitialEdit;
        }
        /// <summary>
        /// Получить значение
        /// </summary>
        public object GetValue()
        {
            Dictionary<int, McParametricObject> objects = new Dictionary<int, McParametricObject>();

            if ((m_propStandard != null) && (m_propTypeDim != null))
            {
                // Reads the first plate's standard only; mixed standards across the selection are
                // not checked here.
                string strStandard = m_propStandard.GetValue() as string;

                if (!String.IsNullOrEmpty(strStandard))
                {
                    // Lists the cached elements of the plate section, selected by
                    // KmPlateInstance.TechFilterIndex. Each element is matched to the standard by
                    // its description text.
                    Dictionary<long, KmDbElementInfo> dictElements = KmMain.ParametricCache.GetElements4Section(KmPlateInstance.TechFilterIndex, false);

                    if (dictElements != null)
                    {
                        foreach (KeyValuePair<long, KmDbElementInfo> v in dictElements)
                        {
                            // String.Compare with two arguments is case-sensitive, so the
                            // description must match the standard text exactly, including letter
                            // case.
                            if (String.Compare(v.Value.Description, strStandard) == 0)
                            {
                                //Получить копию объекта из кеша
                                McParametricObject obj = KmMain.ParametricCache.GetCopy(v.Key);

                                // If no copy can be obtained for the matching element, the search
                                // ends and the empty dictionary is returned.
                                if (obj == null)
                                    break;

                                string strTypeDim = m_propTypeDim.GetValue() as string;

                                // The copy is passed the type size as its Designation value, so
                                // the returned object reflects the plate's size as well as its
                                // standard. With an empty type size, the copy keeps the cache's
                                // values.
                                if (!String.IsNullOrEmpty(strTypeDim))
                                {
                                    //Упаковать в Change значения обозначений и типоразмеров и все параметры скопом будут изменены
                                    obj.Change(new ExValue("Designation", strTypeDim), false);
                                }

                                //Заполнить коллекцию
                                objects.Add(0, obj);
                                // Only the first matching element is used, so the dictionary never
                                // holds more than the one entry under key 0.
                                break;
                            }
                        }
                    }
                }
            }

            // The result is never null; every failure returns an empty dictionary.
            return objects;
        }
        /// <summary>
        /// Попытаться установить свойство
        /// </summary>
        public bool TryToSetValue(string strStandard, string strTypeDim, bool bSetTypeDim)
        {
            if ((strStandard != null) && (strTypeDim != null) && (m_propStandard != null) && (m_propTypeDim != null))
            {
                bool bStandardIsDiff = false;

                //Проверка, стандарты обозначений неодинаковы
                if (m_propStandard.IsValuesDifferent)
                {
                    bStandardIsDiff = true;
                }
                else
                {
                    string strFirstStandard = m_propStandard.GetValue() as string;

                    if (String.Compare(strFirstStandard, strStandard) != 0)
                    {
                        bStandardIsDiff = true;
                    }
                }

                // A write that is skipped counts as successful, so an unchanged standard does not
                // spoil the result.
                bool bSucessStandard = true;
                if (bStandardIsDiff)
                {
                    bSucessStandard = m_propStandard.TryToSetValue(strStandard);
                }

                //Проверка установки типоразмера
                //Типоразмер не трогаем, если его не требуется устанавливать,
                //это не первоначальный заход на редактирование и стандарт изменился
                bool bSucessTypeDim = true;

                // The type size is skipped only when bSetTypeDim is false, this is not the initial
                // edit, and the standard is changing. For example, in a later edit that switches
                // the standard from one value to another with bSetTypeDim false, only the standard
                // is written and each plate keeps its current type size.
                if (bSetTypeDim || m_bInitialEdit || (!m_bInitialEdit && !bStandardIsDiff))
                {
                    bSucessTypeDim = m_propTypeDim.TryToSetValue(strTypeDim);
                }

                // Fails if either attempted write failed on any plate. A write that already
                // reached some plates is not undone.
                return bSucessStandard && bSucessTypeDim;
            }
            else
            {
                AplicationServices.McContext.DebugOutputMessage("MultiKmPlates. Error: cant set content. Standard\\TypeDim value or property is null.");
            }

            return false;
        }
        /// <summary>
        /// Есть ли отличие контента у пластин
        /// </summary>
        public bool IsValuesDifferent
        {
            get
            {
                if ((m_propStandard != null) && (m_propTypeDim != null))
                {
                    // The content counts as different when either the standard or the type size
                    // differs among the selected plates.
                    return (m_propStandard.IsValuesDifferent || m_propTypeDim.IsValuesDifferent);
                }

                return false;
            }
        }
        /// <summary>
        /// Есть ли текст
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (m_propStandard != null)
                {
                    // Only the first plate's standard is checked; the type size has no effect on
                    // whether the content counts as empty.
                    string strStandard = m_propStandard.GetValue() as string;

                    if (!String.IsNullOrEmpty(strStandard))
                        return false;
                }
                return true;
            }
        }
    }
}
