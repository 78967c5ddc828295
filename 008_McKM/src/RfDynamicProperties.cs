using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Units;

namespace McKM
{
    /// <summary>
    /// Динамическое свойство расширенного объекта (RfObject и т.п.).
    /// Класс отвечает за доступ к значению свойства объекта.
    /// </summary>
    public abstract class RfDynamicProperty : McDynamicProperty, IOverridableMcProperty
    {
        private readonly string m_name;
        private readonly string m_category;
        private string          m_displayName;
        private MeasureCategory m_unitCategory = MeasureCategory.Undefined;
        private Name            m_unitName = Pelvira.Units.Name.None;
        private ExAttributesProperties m_extAttributes = ExAttributesProperties.visibleInDclAndPsObject;
        private bool m_isReadOnly = false;
        private bool m_isBrowsable = true;
        private StandardValueTypeEnum m_standardValueType = StandardValueTypeEnum.None;

        protected RfPropertiesListeners m_listeners;

        protected bool m_isOverrided = false;
        protected Action m_clearOverridedAction = null;

        public override string Name { get { return m_name; } }
        public override string DisplayName { get { return m_displayName; } }
        public override string Category { get { return m_category; } }
        public override MeasureCategory UnitCategory {get {return m_unitCategory;}}
        public override Name UnitName {get {return m_unitName;}}
        public override bool IsBrowsable { get { return m_isBrowsable; } }
        
        // Independent from Read/Write.Type info
        public bool CanBeOverriden { get { return m_clearOverridedAction != null; } }

        // Returned value
        public bool IsOverrided { get { return m_isOverrided; } }

        /// <summary>
        /// Returns true whenever the licence check fails, whatever SetReadOnly set, so every setter
        /// that tests IsReadOnly refuses edits without a licence.
        /// </summary>
        public override bool IsReadOnly 
        { get 
            {
                //Если нет лицензии -  свойства недоступны
                if (!KmMain.IsRfLicensed(false))
                    return true;

                return m_isReadOnly; 
            } 
        }

        public override ExAttributesProperties ExtendedAtributes 
        { 
            get 
            {
                // A hidden property keeps its other attribute flags but loses
                // visibleInDclAndPsObject, so SetBrowsable(false) hides it even if that flag was
                // set explicitly.
                if (IsBrowsable)
                    return m_extAttributes;
                else
                    return m_extAttributes & (~ExAttributesProperties.visibleInDclAndPsObject);
            } 
        }

       /// <summary>
       /// Создать динамическое свойство
       /// </summary>
       /// <param name="name">Имя свойство - основной ключ - чувствительное к регистру</param>
       /// <param name="displayName">Имя свойства, отображаемое пользователю</param>
       /// <param name="category">Категория свойства</param>
        public RfDynamicProperty(string name, string displayName, string category)
        {
            m_name          = name;
            m_displayName   = displayName;
            m_category      = category;
        }

        /// <summary>
        /// Зарегистрировать слушателей (с учетом иерархии) - здание, заградительное сооружений и т.п.
        /// </summary>
        public void SetPropertiesListeners(RfPropertiesListeners listeners)
        {
            m_listeners = listeners;
        }

        /// <summary>
        /// Установить отображаемое имя свойства
        /// </summary>
        /// <param name="value"></param>
        public void SetDisplayName(string value)
        {
            m_displayName = value;
        }

        /// <summary>
        /// Установить расширенные атрибуты
        /// </summary>
        /// <param name="extAttributes"></param>
        public RfDynamicProperty SetExtendedAtributes(ExAttributesProperties extAttributes)
        {
            m_extAttributes = extAttributes;
            return this;
        }

        /// <summary>
        /// Добавить расширенный атрибут к свойству
        /// </summary>
        public RfDynamicProperty AddExtendedAttribute(ExAttributesProperties attribute)
        {
            // Attributes are bit flags: OR adds one without touching the others, and adding the
            // same flag twice has no further effect.
            m_extAttributes = m_extAttributes | attribute;
            return this;
        }

        /// <summary>
        /// Убрать расширенный атрибут
        /// </summary>
        public void RemoveExtendedAttribute(ExAttributesProperties attribute)
        {
            // Clearing a flag that is not set leaves the value unchanged.
            m_extAttributes = m_extAttributes & ~attribute;
        }

        /// <summary>
        /// Установить категорию единиц измерения
        /// </summary>
        /// <param name="category">категория единиц измерения</param>
        public void SetUnitCategory(MeasureCategory category)
        {
            m_unitCategory = category;
        }

        /// <summary>
        /// Определяет, может ли свойство редактироваться в диалоговых окнах
        /// </summary>
        /// <param name="isReadOnly">true - свойство является только для чтения</param>
        public RfDynamicProperty SetReadOnly(bool isReadOnly)
        {
            m_isReadOnly = isReadOnly;
            return this;
        }

        /// <summary>
        /// Определяет отображается ли свойство в окнах "Свойства объекта"  и "Свойства документа" 
        /// </summary>
        /// <param name="isBrowsable">отображается ли свойство в окнах</param>
        public RfDynamicProperty SetBrowsable(bool isBrowsable)
        {
            m_isBrowsable = isBrowsable;
            return this;
        }

        /// <summary>
        /// Установить вид стандартного значения (nonStandard - не стандартное значение)
        /// Перечень стандартных значений: non-standard, standard, standardAndEditable.
        /// </summary>
        /// <param name="value">вид стандартного значения</param>
        public void SetStandardValueType(StandardValueTypeEnum value)
        {
            m_standardValueType = value;
        }

        /// <summary>
        /// Получить вид стандартного значения (nonStandard - не стандартное значение)
        /// </summary>
        /// <returns>вид стандартного значения</returns>
        public override StandardValueTypeEnum GetStandardValueType()
        {
            return m_standardValueType;
        }

        /// <summary>
        /// Задать значение слушателям
        /// </summary>
        /// <param name="val"></param>
        protected void SetValueToListeners(object val)
        {
            // Properties with no registered listeners simply skip propagation.
            if (m_listeners == null)
                return;

            // Listeners are matched by the case-sensitive property name, so a dependent object
            // must expose a property of exactly the same name to receive the value.
            m_listeners.SetValue(m_name, val);
        }

        /// <summary>
        /// Setup action to clear overrided value
        /// </summary>
        /// <param name="clearOverridedAction">Action to be called to clear overrided value</param>
        /// <param name="isOverrided">Overrided value is set</param>
        public bool SetPropertyOverridable(Action clearOverridedAction, bool isOverrided)
        {
            // A null action is rejected and the previous override state is kept, so CanBeOverriden
            // stays as it was.
            if (clearOverridedAction == null)
                return false;

            m_clearOverridedAction = clearOverridedAction;
            m_isOverrided = isOverrided;
            return true;
        }

        /// <summary>
        /// Call action to clear overrided value
        /// </summary>
        public void ClearOverridedValue()
        {
            // CanBeOverriden already means the action is non-null, so the second check never
            // changes the outcome.
            if (!CanBeOverriden)
                return;
            if (m_clearOverridedAction != null)
                m_clearOverridedAction();
        }
    }

    #region RF types

    /// <summary>
    /// Целочисленное свойство объекта
    /// </summary>
    public class RfIntProperty : RfTypedProperty<int>
    {
        /// <summary>
        /// Целочисленное свойство объекта
        /// </summary>
        public RfIntProperty(string name, string displayName, string category, Func<int> getValueAction, Func<int, bool> setValueAction = null)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            //Для единообразного отображения во всех диалоговых окнах как значений, так и единиц измерения
            //с редактируемыми свойствами, которые просто являются числовыми. В противном случае в диалоге будут редактируемы сами числа
            //(И все методы обработки для таких свойтв будут вызваны), но единица измерения редактировать нельзя                
            SetUnitCategory((MeasureCategory)(-1));
        }
    }

    /// <summary>
    /// Вещественное свойство объекта
    /// </summary>
    public class RfDoubleProperty : RfTypedProperty<double>
    {
        /// <summary>
        /// Вещественное свойство объекта
        /// </summary>
        public RfDoubleProperty(string name, string displayName, string category, Func<double> getValueAction, Func<double, bool> setValueAction = null)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            //При простом double'е бывает непонятно, что это - просто число или единица измерения длины
            
        }
    }

    /// <summary>
    /// Логическое свойство объекта
    /// </summary>
    public class RfBoolProperty : RfTypedProperty<bool>
    {
        /// <summary>
        /// Логическое свойство объекта
        /// </summary>
        public RfBoolProperty(string name, string displayName, string category, Func<bool> getValueAction, Func<bool, bool> setValueAction)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            //Для единообразного отображения во всех диалоговых окнах как значений, так и единиц измерения
            //с редактируемыми свойствами, которые просто являются булевыми. В противном случае в диалоге будут редактируемы сами числа
            //(И все методы обработки для таких свойтв будут вызваны), но единица измерения редактировать нельзя                
            SetUnitCategory((MeasureCategory)(-1));
        }
    }

    //Штриховка
    public class RfHatchProperty : RfStringProperty
    {
        /// <summary>
        /// The value is handled as a string but reported to the panel as Hatch, so the panel can
        /// offer a hatch editor.
        /// </summary>
        public override Type PropertyType { get { return typeof(Hatch); } }
        public RfHatchProperty(string name, string displayName, string category, Func<string> getValueAction, Func<string, bool> setValueAction)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
        }
    }

    /// <summary>
    /// Строковое свойство объекта
    /// </summary>
    public class RfStringProperty : RfTypedProperty<string>
    {
        /// <summary>
        /// Строковое свойство объекта
        /// </summary>
        public RfStringProperty(string name, string displayName, string category, Func<string> getValueAction, Func<string, bool> setValueAction = null)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            //Для единообразного отображения во всех диалоговых окнах как значений, так и единиц измерения
            //с редактируемыми свойствами, которые просто являются числовыми. В противном случае в диалоге будут редактируемы сами числа
            //(И все методы обработки для таких свойтв будут вызваны), но единица измерения редактировать нельзя
            SetUnitCategory((MeasureCategory)(-1));
        }

        /// <summary>
        /// Установить значение свойства
        /// </summary>
        public override bool SetValue(object val)
        {
            // Read-only, including the unlicensed case, and a missing setter both refuse the
            // change without calling anything.
            if (IsReadOnly || m_setValueAction == null)
                return false;

            if (val == null) 
                return false;

            // Any object is accepted and converted with ToString, so a number typed into the panel
            // arrives as its text form.
            var strVal = val.ToString();
            var result = m_setValueAction(strVal);
            // Listeners are updated only after the owner accepts the value, and they receive the
            // original object rather than the converted string.
            if (result)
                SetValueToListeners(val);

            return result;
        }
    }

    #endregion RF types
    
    /// <summary>
    /// Свойство - множество взаимоисключающих значений, которое не может быть редактировано
    /// Реализация моментального словаря "значение-локализованная строка"
    /// </summary>
    /// <typeparam name="TPropertyType">Тип свойства: int, double, string, etc</typeparam>
    public class RfExclusiveLocalizedCollectionProperty<TPropertyType> : RfTypedProperty<TPropertyType>
    {
        /// <summary>
        /// Maps each internal value to the text shown in the pick list; the panel sees only the
        /// strings.
        /// </summary>
        private readonly IDictionary<TPropertyType, string> m_dicLocalizedValues;

        /// <summary>
        /// Reported as string because the panel works with localized text, not with TPropertyType.
        /// </summary>
        public override Type PropertyType { get { return typeof(string); } }

        public RfExclusiveLocalizedCollectionProperty(string name, string displayName, string category, IDictionary<TPropertyType, string> localizedValues, Func<TPropertyType> getValueAction, Func<TPropertyType, bool> setValueAction)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            // A dictionary passed in is kept by reference, so the caller and this property share
            // later changes, including the Clear in SetValuesDictionary.
            if (localizedValues == null)
                m_dicLocalizedValues = new Dictionary<TPropertyType, string>();
            else
                m_dicLocalizedValues = localizedValues;

            //Задание стандартного значения
            SetStandardValueType(StandardValueTypeEnum.Exclusive);
        }

        /// <summary>
        /// Задание соотвествия значения перечня и локализованной строки
        /// </summary>
        /// <param name="localizedValues"></param>
        public void SetValuesDictionary(IDictionary<TPropertyType, string> localizedValues)
        {
            // A null argument keeps the current mapping; an empty dictionary clears it.
            if (localizedValues == null)
                return;

            m_dicLocalizedValues.Clear();
            foreach (var kvp in localizedValues)
                m_dicLocalizedValues[kvp.Key] = kvp.Value;
        }

        /// <summary>
        /// Получить локализованное строковое значение по значению перечня
        /// </summary>
        /// <returns>локализованное строковое значение</returns>
        public override object GetValue()
        {
            if (m_getValueAction == null)
                return null;

            var internalVal = m_getValueAction();
            string localizedValue;
            // An internal value with no localized text gives null, so the panel shows an empty
            // value rather than the raw one.
            if (!m_dicLocalizedValues.TryGetValue(internalVal, out localizedValue))
                return null;

            return localizedValue;
        }

        /// <summary>
        /// Установить значение из локализованной строки 
        /// </summary>
        /// <param name="val">локализованное строковое значение</param>
        public override bool SetValue(object val)
        {
            // This setter does not check IsReadOnly, so it does not itself enforce the licence
            // check.
            if (m_setValueAction == null)
                return false;

            if (val == null)
                return false;

            // Without any mapping no string can match, so the call fails early.
            if (m_dicLocalizedValues.Count == 0)
                return false;

            var strVal = val.ToString();

            KeyValuePair<TPropertyType, string> newValue;
            try
            {
                // Matching is exact and case-sensitive; if two keys share a display text, the
                // first one enumerated wins. First throws when nothing matches, and that exception
                // is turned into a false result.
                newValue = m_dicLocalizedValues.First(kvp => strVal.Equals(kvp.Value));
            }
            catch
            {
                //Не найдено
                return false;
            }

            // The owner receives the key, while listeners get the localized string, which their
            // own properties must map back.
            var result = m_setValueAction(newValue.Key);
            if (result)
                SetValueToListeners(val);

            return result;
        }

        /// <summary>
        /// Получить список допустимых локализованных строковых значений свойства
        /// </summary>
        /// <returns>список локализованных строковых значений свойства</returns>
        public override ICollection GetStandardValues()
        {
            // Returns a copy, so changes to the list shown in the panel do not affect the mapping.
            return m_dicLocalizedValues.Values.ToList();
        }
    }

    /// <summary>
    /// Свойство - множество взаимоисключающих значений, которое не может быть редактировано
    /// </summary>
    /// <typeparam name="TPropertyType">Тип свойства: int, double, string, etc</typeparam>
    public class RfExclusiveCollectionProperty<TPropertyType> : RfTypedProperty<TPropertyType>
    {
        readonly List<TPropertyType> m_listValues;

        /// <summary>A property whose list of values is given later (SetValuesList).</summary>
        public RfExclusiveCollectionProperty(string name, string displayName, string category, Func<TPropertyType> getValueAction, Func<TPropertyType, bool> setValueAction)
            : this(name, displayName, category, null, getValueAction, setValueAction)
        {
        }

        public RfExclusiveCollectionProperty(string name, string displayName, string category, ICollection<TPropertyType> values, Func<TPropertyType> getValueAction, Func<TPropertyType, bool> setValueAction)
            : base(name, displayName, category, getValueAction, setValueAction)
        {
            // The values are copied, so later changes to the caller's collection do not affect
            // this list.
            m_listValues = new List<TPropertyType>();
            if (values != null)
                m_listValues.AddRange(values);
            // standardAndEditable lets the user pick from the list or type a value that is not in
            // it.
            SetStandardValueType(StandardValueTypeEnum.NonExclusive);
        }

        /// <summary>
        /// Задание списка допустимых значений
        /// </summary>
        /// <param name="values"></param>
        public void SetValuesList(IEnumerable<TPropertyType> values)
        {
            // A null argument keeps the current list; an empty sequence clears it.
            if (values == null)
                return;

            m_listValues.Clear();
            m_listValues.AddRange(values);
        }

        /// <summary>
        /// Получить значение
        /// </summary>
        /// <returns>значение свойства</returns>
        public override object GetValue()
        {
            if (m_getValueAction == null)
                return null;

            return m_getValueAction();
        }

        /// <summary>
        /// Получить список допустимых строковых значений свойства
        /// </summary>
        /// <returns>список строковых значений свойства</returns>
        public override ICollection GetStandardValues()
        {
            //Если нестандартное значение, то не возвращаем список допустимых значений
            if (GetStandardValueType() == StandardValueTypeEnum.None)
                return null;

            // Returns the internal list itself, not a copy.
            return m_listValues;
        }
    }

    /// <summary>
    /// Обертка на базе стандартного MC-свойства
    /// </summary>
    public class RfMcPropertyRef : RfTypedProperty<int>
    {
        //Право вызова set/get с последующей записью (при необходимости)
        public readonly McProperty m_originProp;

        /// <summary>
        /// The reported type follows the wrapped property, so the panel edits it as that type
        /// rather than as int.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                if (m_originProp != null)
                    return m_originProp.PropertyType;

                return base.PropertyType;
            }
        }

        /// <summary>
        /// Passing null getter and setter leaves the base typed accessors unused; every access goes
        /// through m_originProp instead.
        /// </summary>
        public RfMcPropertyRef(string name, string category, McProperty originProp)
            : base(name, "", category, null, null)
        {
            // With a null origin the object is still created, and its getters and setters then
            // return null or false.
            if (originProp == null)
            {
                KmUtil.DbgErrMsg("originProp is null");
                return;
            }
            m_originProp = originProp;
            SetUnitCategory(originProp.UnitCategory);
            SetDisplayName(originProp.DisplayName);
            SetReadOnly(originProp.IsReadOnly);
            var listVal = m_originProp.GetStandardStringValues();
            // A non-empty string list switches to index-to-text mapping in GetValue and SetValue.
            if (listVal != null && listVal.Count > 0)
                SetStandardValueType(StandardValueTypeEnum.Exclusive);
        }
 
        public override ICollection GetStandardValues()
        {
            if (m_originProp == null)
                return null;

            return m_originProp.GetStandardStringValues();
        }

        public override object GetValue()
        {
            if (m_originProp == null)
                return null;

            object result = m_originProp.GetValue();

            // The origin stores an index; it is turned into its display string. If the conversion
            // fails or the index is out of range, the raw value is returned instead.
            if (GetStandardValueType() == StandardValueTypeEnum.Exclusive)
            {
                try
                {
                    var nIndexVal = Convert.ToInt32(result);
                    return m_originProp.GetStandardStringValues()[nIndexVal];
                }
                catch
                {}
            }
            return result;
        }

        public override bool SetValue(object val)
        {
            if (m_originProp == null)
                return false;

            if (val == null)
                return false;

            if (GetStandardValueType() == StandardValueTypeEnum.Exclusive)
            {
                var standValues = m_originProp.GetStandardStringValues();
                // Refuses the change rather than indexing an empty list.
                if (standValues.Count == 0)
                    return false;

                //По индексу или по значению
                string stdvalue;
                // An int is treated as an index into the list; any other value is treated as
                // display text and passed on unchecked.
                if (val is int nVal)
                    stdvalue = standValues[RfExtensions.Clamp(nVal, 0, standValues.Count - 1)];
                else
                    stdvalue = val.ToString();

                // The origin's own result is not checked, so listeners are told and true is
                // returned even if the origin ignored the value.
                m_originProp.SetValue(stdvalue);
                SetValueToListeners(val);
            }
            else
            {
                m_originProp.SetValue(val);
                SetValueToListeners(val);
            }
            return true;
        }
    }
}
