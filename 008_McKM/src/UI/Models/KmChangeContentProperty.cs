/*
 * Presents one named dynamic property, shared by a selection of objects, as a single value that a
 * property grid can show and edit. The base class takes the property's metadata and its shown
 * value from the first object. It checks browsability, read-only state and value differences
 * across all the objects. When it writes a value, it writes to every object and reports success
 * only if all of them accept it. The content classes build on it: one works with a contained
 * standard item reference on compound objects, and the pile and fence classes pair an element id
 * on each object with base-class wrappers for type-dimension and standard properties. The
 * constructor runs UpdateProperty, so the cached metadata reflects the first object as it was then
 * and changes only when UpdateProperty or Update_StandardValues is called again.
 */
namespace McKM.UI.Models
{
    using System;    
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;    
    using System.Linq;

    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.Geometry;
    using Pelvira.Constants;
    using Pelvira.Symbols;
    using Pelvira.DatabaseServices;
    using Pelvira.Objects;

    /// <summary>Свойства для наборки Данных объектов</summary>
    public class KmMultiObjectsProperty
    {
        /// <summary> Наборки </summary>
        protected IMcDynamicProperties[] m_objects;

        /// <summary>
        /// The converter, value type, standard values and display name are cached from the first
        /// object's property by UpdateProperty; they keep these defaults when that property cannot
        /// be found.
        /// </summary>
        private System.ComponentModel.TypeConverter m_TypeConverter = null;        
        private Type m_ValueType = null;
        private ICollection m_StandardValues = null;
        private string m_strDisplayName = string.Empty;
        /// <summary> Имя свойства в базе </summary>
        protected string m_strPropSysName = string.Empty;

        /// <summary> Конструктор </summary>
        /// <remarks> Обязательно В наборке объекты должны быть однотипные,
        ///           объекты должны иметь свойство с именем strPropertySystemName,
        ///           тонкий клиент не поддерживается </remarks>
        public KmMultiObjectsProperty(Pelvira.IMcDynamicProperties[] objects, string strPropertySystemName)
        {
            m_objects = objects;
            m_strPropSysName = strPropertySystemName;
            // Fills the cached metadata at once; otherwise DisplayName, ValueType and Converter
            // would stay empty until UpdateProperty is called explicitly.
            UpdateProperty();
        }

        #region IMcPropertyInfo

        /// <summary>
        /// Looks only at the first object: true when the array is null or empty, the name is empty,
        /// the first entry is null or it has no such property, even if later objects have it.
        /// </summary>
        public bool IsPropertyNull
        {
            get {
                if(GetProperty() == null)
                    return true;
                return false; }
        }

            /// <summary>
            /// Отображаемое имя свойства.
            /// </summary>
            public string DisplayName
        {
            get { return m_strDisplayName; }
        }

        /// <summary>
        /// Системное имя свойства (как настроно в приложении).
        /// </summary>
        public string SystemName
        {
            get { return m_strPropSysName; }
        }

        /// <summary>
        /// Интерфейс описывающий поведение объекта в окне свойств (опционально)
        /// </summary>
        public System.ComponentModel.TypeConverter Converter
        {
            get { return m_TypeConverter; }
        }

        /// <summary>
        /// Тип значения.
        /// </summary>
        public Type ValueType
        {
            get { return m_ValueType; }
        }

        /// <summary>
        /// Стандартные значения.
        /// </summary>
        public ICollection StandardValues
        {
            get { return m_StandardValues; }
        }

        /// <summary>
        /// Признак доступности в окне свойств.
        /// </summary>
        public Boolean IsBrowsable
        {
            get
            {
                // An empty selection or an empty property name counts as not browsable.
                if (m_objects == null)
                    return false;
                if (m_objects.Count() == 0)
                    return false;
                if (string.IsNullOrEmpty(m_strPropSysName))
                    return false;
                // Every non-null object must expose the property and mark it browsable, so one
                // missing or hidden property hides it for the whole selection; null entries are
                // skipped, so an array holding only nulls reports true.
                foreach (IMcDynamicProperties objectToEdit in m_objects)
                {
                    if (objectToEdit == null)
                        continue;
                    McDynamicProperty Prop = objectToEdit.GetProperty(m_strPropSysName);
                    if (Prop == null)
                        return false;
                    if (!Prop.IsBrowsable)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Только чтение.
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                // Unlike IsBrowsable, an empty selection here reports editable, while a missing
                // property on any non-null object makes the whole selection read-only.
                if (m_objects == null)
                    return false;
                if (m_objects.Count() == 0)
                    return false;
                if (string.IsNullOrEmpty(m_strPropSysName))
                    return false;
                foreach (IMcDynamicProperties objectToEdit in m_objects)
                {
                    if (objectToEdit == null) continue;
                    McDynamicProperty Prop = objectToEdit.GetProperty(m_strPropSysName);
                    if (Prop == null)
                        return true;
                    if (Prop.IsReadOnly)
                        return true;
                }
                return false;
            }
        }

        /// <summary> Значения свойств объектов разные </summary>
        public Boolean AreValuesDifferent
        {
            get
            {
                // Any exception thrown while reading values is logged and reported as no
                // difference.
                try
                {
                    if (m_objects == null)
                        return false;
                    if (m_objects.Count() == 0)
                        return false;
                    // A single object has nothing to differ from.
                    if (m_objects.Count() == 1)
                        return false;
                    if (string.IsNullOrEmpty(m_strPropSysName))
                        return false;

                    // The first object is the reference: if it or its property is missing the
                    // answer is false, while a missing entry or property later in the array counts
                    // as a difference.
                    IMcDynamicProperties Item1 = m_objects[0];
                    if (Item1 == null)
                        return false;
                    McDynamicProperty Prop1 = Item1.GetProperty(m_strPropSysName);
                    if (Prop1 == null)
                        return false;
                    object Val1 = Prop1.GetValue();

                    for (var i = 1; i < m_objects.Count(); i++)
                    {
                        IMcDynamicProperties Item2 = m_objects[i];
                        if (Item2 == null)
                            return true;
                        McDynamicProperty Prop2 = Item2.GetProperty(m_strPropSysName);
                        if (Prop2 == null)
                            return true;
                        object Val2 = Prop2.GetValue();
                        // Uses Val1.Equals, so a null first value throws and ends in the catch
                        // with false; for values 5, 5, 7 the loop returns true at index 2.
                        if (!Val1.Equals(Val2))
                            return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Получить значение свойства.
        /// </summary>
        public virtual object GetValue()
        {
            // Returns the first object's value only; AreValuesDifferent tells whether it stands
            // for the whole selection.
            if(m_objects == null)
                return null;
            if(m_objects.Count() == 0)
                return null;
            if(string.IsNullOrEmpty(m_strPropSysName))
                return null;
            IMcDynamicProperties objectToEdit = m_objects[0];
            if(objectToEdit == null)
                return null;
            McDynamicProperty Prop = objectToEdit.GetProperty(m_strPropSysName);
            if (Prop == null)
                return null;
            return Prop.GetValue();
        }

        /// <summary>
        /// Установить значение свойства.
        /// </summary>
        public virtual bool TryToSetValue(object valToSet)
        {
            // определить объект по строке
            if (m_objects == null)
                return false;
            if (m_objects.Count() == 0)
                return false;
            if (string.IsNullOrEmpty(m_strPropSysName))
                return false;
            // Counts objects whose property accepted the value.
            int nCntSuccess = 0;
            foreach (IMcDynamicProperties objectToEdit in m_objects)
            {
                if (objectToEdit == null) continue;
                // получить свойство объекта
                McDynamicProperty Prop = objectToEdit.GetProperty(m_strPropSysName);
                if (Prop != null)
                {
                    // записать выбранное значение свойству
                    if (Prop.SetValue(valToSet))
                        nCntSuccess++;
                }
            }
            // The total compared against includes null entries and objects without the property,
            // so with three objects of which one is null at most two succeed and the result is
            // false; values already written to the others stay written.
            if (nCntSuccess == m_objects.Count())
                return true;
            return false;
        }
        #endregion

        /// <summary> Получить свойство от первого объекта </summary>
        private McDynamicProperty GetProperty()
        {
            // The same first-object lookup backs IsPropertyNull, Update_StandardValues and
            // UpdateProperty.
            if (m_objects == null)
                return null;
            if (m_objects.Count() == 0)
                return null;
            if (string.IsNullOrEmpty(m_strPropSysName))
                return null;
            IMcDynamicProperties objectToEdit = m_objects[0];
            if (objectToEdit == null)
                return null;
            return objectToEdit.GetProperty(m_strPropSysName);
        }

        /// <summary> Обновить m_StandardValues </summary>
        public void Update_StandardValues()
        {
            // Refreshes only the standard values; type, converter and display name keep their
            // cached values, and a missing property leaves the old list in place.
            McDynamicProperty Prop = GetProperty();
            if (Prop != null)
            {
                m_StandardValues = Prop.GetStandardValues();
            }
        }
        
        /// <summary> Обновить описание свойства </summary>
        public void UpdateProperty()
        {
            // When the property is missing, every previously cached value is kept.
            McDynamicProperty Prop = GetProperty();
            if (Prop != null)
            {
                m_ValueType = Prop.PropertyType;
                m_TypeConverter = Prop.Converter;
                m_StandardValues = Prop.GetStandardValues();
                m_strDisplayName = Prop.DisplayName;
            }
            // Falls back to the component-model converter for the value type when the property
            // supplies none, so the grid still has a converter; it stays null only when the value
            // type is unknown too.
            if (m_TypeConverter == null && m_ValueType != null)
            {
                m_TypeConverter = TypeDescriptor.GetConverter(m_ValueType);
            }
        }
    }

    /// <summary>Cвойство Контент для наборки ParametricObjects</summary>
    public class KmMultiObjects_ContentProperty : KmMultiObjectsProperty
    {
        /// <summary> Конструктор </summary>
        public KmMultiObjects_ContentProperty(Pelvira.IMcDynamicProperties[] objects) : base(objects, "prtdtid")
        {
        }

        /// <summary> Контент не установлен </summary>
        public Boolean IsEmpty
        {
            get
            {
                // Looks only at the first object; a first entry that is not a compound parametric
                // object, or holds no item reference, counts as empty.
                if (m_objects == null)
                    return true;
                if (m_objects.Count() == 0)
                    return true;
                IKmCompoundParametricObject Compound = m_objects[0] as IKmCompoundParametricObject;
                if (Compound == null)
                    return true;
                if (Compound.GetContainedStdItemRef() == null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Получить значение свойства.
        /// </summary>
        public override object GetValue()
        {
            // проверки наборки
            if (m_objects == null)
                return null;
            if (m_objects.Count() == 0)
                return null;
            // The value is the first object's contained standard item reference, not the dynamic
            // property named in the base constructor.
            IKmCompoundParametricObject Compound = m_objects[0] as IKmCompoundParametricObject;
            if (Compound == null)
                return null;
            return Compound.GetContainedStdItemRef();
        }

        /// <summary>
        /// Установить значение свойства.
        /// </summary>
        public override bool TryToSetValue(object valToSet)
        {
            // Only a McParametricObjectRef is accepted; null or any other type returns false
            // before anything is written.
            McParametricObjectRef StdItem = valToSet as McParametricObjectRef;
            if (StdItem == null)
                return false;
            // определить объект по строке
            if (m_objects == null)
                return false;
            if (m_objects.Count() == 0)
                return false;
            // The system name is still required although the write itself goes through the
            // compound interface.
            if (string.IsNullOrEmpty(m_strPropSysName))
                return false;
            int nCntSuccess = 0;
            foreach (IMcDynamicProperties objectToEdit in m_objects)
            {
                // Entries that are null or not compound objects are skipped but still count in the
                // total, so any such entry makes the result false.
                IKmCompoundParametricObject Compound = objectToEdit as IKmCompoundParametricObject;
                if (Compound != null)
                {
                    if (Compound.SetContainedStdItemRef(StdItem))
                        nCntSuccess++;
                }
            }
            if (nCntSuccess == m_objects.Count())
                return true;
            return false;
        }
    }

    /// <summary>Cвойство Контент для Свайного поля</summary>
    public class KmPiles_ContentProperty
    {
        /// <summary>
        /// The pile objects, plus a base wrapper over the same array for their "pe_DTP" property.
        /// </summary>
        private Pelvira.IMcDynamicProperties[] m_Piles;
        private KmMultiObjectsProperty m_TypeDimProperty;

        /// <summary> Конструктор </summary>
        public KmPiles_ContentProperty(Pelvira.IMcDynamicProperties[] piles)
        {
            m_Piles = piles;
            m_TypeDimProperty = new KmMultiObjectsProperty(piles, "pe_DTP");
        }

        public Boolean AreValuesDifferent
        {
            get
            {
                // nID holds the first pile's id and bFirstPile marks that it was taken, so an id
                // of zero is not mistaken for "not yet set".
                long nID = 0;
                Boolean bFirstPile = false;
                // Entries that are not pile instances take no part in the id comparison; the
                // type-dimension wrapper is checked only when all pile ids match.
                foreach (IMcDynamicProperties Obj in m_Piles)
                {
                    if (Obj != null)
                    {
                        var pile = Obj as KmPileInst;
                        if (pile != null)
                        {
                            var curId = pile.ElementID;
                            if (!bFirstPile)
                            {
                                nID = curId;
                                bFirstPile = true;
                            }
                            else
                            {
                                if (curId != nID)
                                    return true;
                            }
                        }
                    }
                }
                if (m_TypeDimProperty != null && m_TypeDimProperty.AreValuesDifferent)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Takes the id from the first entry only and the type-dimension from the wrapper, which
        /// also reads the first object; returns false with id 0 if that entry is not a pile
        /// instance, and strTypeDim becomes null when the value is not a string.
        /// </summary>
        public bool GetValue(out long pileID, out string strTypeDim) 
        {
            pileID = 0;
            strTypeDim = string.Empty;

            if (m_Piles == null || m_Piles.Count() == 0)
                return false;
            var piles = m_Piles[0] as KmPileInst;
            if (piles == null)
                return false;
            pileID = piles.ElementID;

            if (m_TypeDimProperty == null)
                return false;
            strTypeDim = m_TypeDimProperty.GetValue() as string;

            return true;
        }

        /// <summary>
        /// Assigns the id to each pile instance, then writes the type-dimension; the result
        /// reflects only that second write, the id changes are not undone if it fails, and with no
        /// wrapper the result is true.
        /// </summary>
        public bool TryToSetValue(long pileID, string strTypeDim) 
        {
            foreach (IMcDynamicProperties Obj in m_Piles)
            {
                if (Obj != null)
                {
                    var pile = Obj as KmPileInst;
                    if (pile != null)
                    {
                        pile.SetUid(pileID, true);
                    }
                }
            }

            if (m_TypeDimProperty != null)
                return m_TypeDimProperty.TryToSetValue(strTypeDim);

            return true;
        }
    }

    /// <summary>Cвойство Контент для Ограждения</summary>
    public class KmFence_ContentProperty 
    {
        private Pelvira.IMcDynamicProperties[] m_Fences;
        /// <summary>
        /// Selects the content slot; property names carry it as a suffix, so index 2 gives
        /// "fe_SD_2" and "fe_DTP_2".
        /// </summary>
        private int m_ContentIndex;
        private KmMultiObjectsProperty m_StandardProperty;
        private KmMultiObjectsProperty m_TypeDimProperty;

        /// <summary> Конструктор </summary>
        public KmFence_ContentProperty(Pelvira.IMcDynamicProperties[] fences, int contentIndex)
        {
            m_Fences = fences;
            m_ContentIndex = contentIndex;
            m_StandardProperty = new KmMultiObjectsProperty(fences, "fe_SD_" + contentIndex.ToString());
            m_TypeDimProperty = new KmMultiObjectsProperty(fences, "fe_DTP_" + contentIndex.ToString());
        }

        /// <summary>
        /// Compares the element uid at the content slot across fence instances, then the
        /// type-dimension wrapper; the standard property is not part of the check.
        /// </summary>
        public Boolean AreValuesDifferent
        {
            get
            {
                long nID = 0;
                Boolean bFirstPile = false;
                foreach (IMcDynamicProperties Obj in m_Fences)
                {
                    if (Obj != null)
                    {
                        var pile = Obj as KmFenceInst;
                        if (pile != null)
                        {
                            if (!bFirstPile)
                            {
                                nID = pile.GetElementUidByIndex(m_ContentIndex);
                                bFirstPile = true;
                            }
                            else
                            {
                                if (nID != pile.GetElementUidByIndex(m_ContentIndex))
                                    return true;
                            }
                        }
                    }
                }
                if (m_TypeDimProperty != null && m_TypeDimProperty.AreValuesDifferent)
                    return true;
                return false;
            }
        }

        /// <summary> Выбранный стандарт </summary>
        public string strSelectedStandard
        {
            // Returns the first object's standard value, or null when that value is not a string.
            get
            {
                if (m_StandardProperty != null)
                    return m_StandardProperty.GetValue() as string;
                return string.Empty;
            }
        }
        /// <summary> Выбранный ТИП-ОБОЗНАЧЕНИЕ </summary>
        public string strSelectedTypeDim
        {
            get
            {
                if (m_TypeDimProperty != null)
                    return m_TypeDimProperty.GetValue() as string;
                return string.Empty;
            }
        }
        /// <summary> Получить значение свойства </summary>
        public bool GetValue(out long elementUID, out string strTypeDim, out string strParamCode)
        {
            elementUID = 0;
            strTypeDim = string.Empty;
            strParamCode = string.Empty;

            if (m_Fences == null || m_Fences.Count() == 0)
                return false;
            Boolean bFoundFence = false;
            // Takes the uid from the first fence instance, skipping nulls and other types, unlike
            // the pile version which looks only at the first entry.
            foreach (IMcDynamicProperties Obj in m_Fences)
            {
                if (Obj != null)
                {
                    var fence = Obj as KmFenceInst;
                    if (fence != null)
                    {
                        elementUID = fence.GetElementUidByIndex(m_ContentIndex);
                        bFoundFence = true;
                        break;
                    }
                }
            }
            if (!bFoundFence)
                return false;

            if (m_TypeDimProperty == null)
                return false;
            strTypeDim = m_TypeDimProperty.GetValue() as string;
            // When no cached element exists for the uid, the method still returns true with an
            // empty parameter code.
            McParametricObject Prt = KmMain.ParametricCache.GetCopy(elementUID);
            if (Prt != null)
            {
                // записать новый типоразмер в экземпляр объекта
                ExValue typDim = new ExValue("Designation", strTypeDim);
                // Applies the selected type-dimension as "Designation"; if the change is refused
                // the parameter code stays empty but the result is still true.
                if (Prt.Change(typDim, false))
                {
                    // используем метод синхронизации свойств параметрического объекта (конструктивных параметров)
                    // и таблицы его опорных параметров
                    Prt.DbEntity.Update();
                    // получить коды параметров
                    strParamCode = (string)Prt.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                    // PrmCodes may hold several ';'-separated entries, and the one starting with
                    // "0:" is kept, so "0:12;1:7" gives "0:12"; if none starts that way
                    // FirstOrDefault yields null.
                    string[] arr = strParamCode.Split(';');
                    if (arr.Count() > 1)
                    {
                        try
                        {
                            strParamCode = arr.FirstOrDefault(str => str.StartsWith("0:"));
                        }
                        catch
                        {
                        }
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary> Установить значение свойства </summary>
        public bool TryToSetValue(long elementUID, string strParamCode)
        {
            // A non-empty parameter code first stores that code in the cached element's "PrmCodes"
            // and then reads its standard name and "Designation" value; an empty code leaves both
            // as empty strings, which are then written to the fences.
            string strTypeDimColumnName = "Designation";
            string strStdStr = string.Empty;
            string strTypeDim = string.Empty;

            if (!string.IsNullOrEmpty(strParamCode))
            {
                McParametricObject NewRef = KmMain.ParametricCache.GetCopy(elementUID);
                if (NewRef != null)
                {
                    strStdStr = NewRef.CommonName;
                    // Установка поля PrmCode
                    NewRef.DbEntity.ObjectProperties["PrmCodes"] = strParamCode;
                    // Uses a case-sensitive name match and searches public values before protected
                    // ones, taking the value only if it is a string.
                    ExValue Exv = NewRef.Public.FirstOrDefault(x => string.Compare(x.Name, strTypeDimColumnName) == 0);
                    if (Exv == null)
                        Exv = NewRef.Protected.FirstOrDefault(x => string.Compare(x.Name, strTypeDimColumnName) == 0);
                    if (Exv != null && Exv.ValueType == Pelvira.Services.ValTps.STR)
                        strTypeDim = Exv.AsString;
                }
            }
            if (m_StandardProperty == null)
                return false;
            // The standard is written before the type-dimension; a failure here stops before the
            // second write, and values already set are not undone.
            if (!m_StandardProperty.TryToSetValue(strStdStr))
                return false;
            if (m_TypeDimProperty == null)
                return false;
            return m_TypeDimProperty.TryToSetValue(strTypeDim);
        }
    }
}
