/*
 * General view model for a property shared by several selected objects. When all selected objects
 * agree, Value returns the model's value; otherwise it returns the placeholder given to the
 * constructor. Writing Value passes the input to the model, converted by the model's TypeConverter
 * when its type does not match, and calls the change callback if the model accepts it.
 * StandardValues is filled from the model the first time it is read and refilled by
 * Update_StandardValues. During that refill a flag makes Value read as null and ignore writes.
 * Update runs the base refresh, then the refill, then the notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Pelvira;
using Pelvira.AplicationServices;

namespace McKM.UI.ViewModels
{

    /// <summary>
    /// Универсальный тип для представления комбинированных свойств на основе KmMultiObjectsProperty
    /// </summary>
    public class KmMultiObjectsPropertyViewModel : KmMultiObjectsPropertyBaseViewModel
    {

        #region Конструкторы и поля класса

        /// <summary>
        /// True only while Update_StandardValues runs; a write to Value that arrives during that
        /// time is dropped, not stored.
        /// </summary>
        private bool                        m_IsStandardValuesBeingUpdated = false;
        /// <summary>
        /// Shown in place of a real value when the selected objects disagree or there is no model.
        /// </summary>
        private object                      m_DifferentValue;
        /// <summary>
        /// Stays null until StandardValues is first read or Update_StandardValues runs.
        /// </summary>
        private ObservableRangeCollection<object>  m_StandardValues = null;


        /// <summary>Конструктор</summary>
        public KmMultiObjectsPropertyViewModel(Models.KmMultiObjectsProperty prop, object diffrentValue) 
            : this(prop, null, diffrentValue)
        {
        }


        /// <summary>Конструктор</summary>
        public KmMultiObjectsPropertyViewModel(Models.KmMultiObjectsProperty prop, OnValueChangedCallback onValChangedCallback, object diffrentValue)
            :base(onValChangedCallback, prop)
        {
            m_DifferentValue = diffrentValue;
        }
        #endregion


        #region Свойства

        /// <summary>Обновляется ли в данный момент список стандартных значений</summary>
        public bool IsStandardValuesBeingUpdated
        {
            get { return m_IsStandardValuesBeingUpdated; }
            // Changing this flag raises no notification, so bound views are not told that Value
            // reads as null while it is set.
            protected set
            {
                if (value != m_IsStandardValuesBeingUpdated)
                {
                    m_IsStandardValuesBeingUpdated = value;
                }
            }
        }


        /// <summary>
        /// Значение свойства
        /// </summary>
        public object Value
        {
            get
            {
                if (IsStandardValuesBeingUpdated)
                {
                    //в процессе обновления списка стандартных свойств
                    return null;
                }

                // With no model this falls through to the placeholder, the same as when the values
                // differ.
                if (m_property != null && m_property.AreValuesDifferent == false)
                {
                    return m_property.GetValue();
                }
                return m_DifferentValue;
            }
            set
            {
                if (IsStandardValuesBeingUpdated)
                {
                    //в процессе обновления списка стандартных свойств
                    return;
                }

                bool bSetPropertyValue = false;
                if (m_property != null)
                {
                    System.ComponentModel.TypeConverter converter = m_property.Converter;
                    if (converter != null)
                    {
                        try
                        {
                            // A value of exactly the model's type is passed through as it is;
                            // anything else, including null, goes through ConvertFrom. For
                            // example, a string typed into a text box for a numeric property is
                            // converted first.
                            if (value != null && m_property.ValueType == value.GetType())
                            {
                                bSetPropertyValue = m_property.TryToSetValue(value);
                            }
                            else
                            {
                                object objVal = converter.ConvertFrom(value);
                                bSetPropertyValue = m_property.TryToSetValue(objVal);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // If conversion or the set throws, bSetPropertyValue stays false, so
                            // the callback is skipped; the notifications below still make bound
                            // views read Value back from the model.
                            McContext.DebugOutputMessage(ex);
                        }
                    }
                    else
                    {
                        // Without a converter the raw input goes to the model, which decides
                        // through TryToSetValue whether to accept it.
                        bSetPropertyValue = m_property.TryToSetValue(value);
                    }
                }

                if (bSetPropertyValue)
                {
                    RaiseOnValueChangedCallback();
                }
                
                // Raised even when the set failed, so a rejected entry is replaced on screen by
                // what the model actually holds.
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => AreValuesDifferent);
            }
        }


        /// <summary>Список стандартных значений объектов</summary>
        public ObservableRangeCollection<object> StandardValues
        {
            get
            {
                // The list is copied from the model only once here; later changes to the model's
                // list reach this collection only through Update_StandardValues.
                if (m_StandardValues == null)
                {
                    m_StandardValues = new ObservableRangeCollection<object>();

                    if(m_property!=null && m_property.StandardValues != null)
                    {
                        // The items are gathered first and added in a single AddRange call.
                        List<object> standardValuesList = new List<object>();
                        foreach (var item in m_property.StandardValues)
                        {
                            standardValuesList.Add(item);
                        }
                        m_StandardValues.AddRange(standardValuesList);
                    }
                }
                return m_StandardValues;
            }
        }

        #endregion



        #region Методы
        /// <summary>
        /// Обновить список стандартных значений, которые можно принять в качестве
        /// значения для выделенных объектов.
        /// </summary>
        public void Update_StandardValues()
        {
            if(m_property == null)
            {
                return;
            }

            try
            {
                // The flag is set before the model changes its list, so reads and writes of Value
                // during the refill are neutralised.
                IsStandardValuesBeingUpdated = true;

                m_property.Update_StandardValues();
                
                // An existing collection is reused, not replaced, so views already bound to the
                // instance returned by StandardValues keep it.
                if (m_StandardValues == null)
                {
                    m_StandardValues = new ObservableRangeCollection<object>();
                }

                List<object> standardValuesList = new List<object>();
                // If the model has no list, an empty list is passed on, which clears the
                // collection.
                if (m_property.StandardValues != null)
                {
                    foreach (var item in m_property.StandardValues)
                    {
                        standardValuesList.Add(item);
                    }
                }
                m_StandardValues.ReplaceRange(standardValuesList);
            }
            catch
            { }
            finally
            {
                // This runs even when the refill throws, so Value cannot stay stuck returning
                // null.
                IsStandardValuesBeingUpdated = false;
            }
        }

        /// <summary>
        /// Обновить значения свойства при синхронизации
        /// </summary>
        /// <param name="bUpdatePropertyModel">Выполнить обновление модели свойства?</param>
        public override void Update(bool bUpdatePropertyModel = false)
        {
            // Value is notified last, after Update_StandardValues has cleared the flag, so bound
            // views read the real value and not null.
            base.Update(bUpdatePropertyModel);
            Update_StandardValues();

            NotifyPropertyChanged(() =>StandardValues);
            NotifyPropertyChanged(() => Value);            
        }
        #endregion

    }
}
