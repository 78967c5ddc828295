/*
 * View model for a plate's alignment setting shared by several selected objects, typed as
 * KmObject.KmAlignmentType. The getter accepts either an enum value or its string form from the
 * model and turns the string form into the enum. It returns kUndef when the values differ, when
 * there is no model, and when the value is neither an enum nor a non-empty string. The setter
 * passes the enum straight to the model, and Update adds a Value notification to the base refresh.
 */
using System.Linq.Expressions;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Тип, представляющий комбинированное свойство с типом значения KmAlignmentType для плит
    /// </summary>
    public class KmPlate_Alignment_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
    {
        #region Конструкторы и поля класса

        /// <summary>Конструктор</summary>
        public KmPlate_Alignment_PropertyViewModel(Models.KmMultiObjectsProperty prop) :base(prop)
        {
        }
        #endregion


        #region Свойства


        /// <summary>
        /// Значение свойства
        /// </summary>
        public KmObject.KmAlignmentType Value
        {
            get
            {
                if (m_property != null)
                {
                    if (m_property.AreValuesDifferent)
                    {
                        // kUndef is used both as the marker for mixed values and as the fallback
                        // for values that cannot be read.
                        return KmObject.KmAlignmentType.kUndef;
                    }
                    
                    object objVal = m_property.GetValue();
                    // The model may hold the enum itself or its text; for example, a string value
                    // is turned into the enum by StringToAlignType.
                    if (objVal is KmObject.KmAlignmentType)
                    {
                        return (KmObject.KmAlignmentType)objVal;
                    }
                    else if (objVal is string)
                    {
                        var strTypeName = objVal as string;
                        // A null or empty string falls through to the kUndef return below.
                        if (!string.IsNullOrEmpty(strTypeName))
                        {
                            return KmObject.StringToAlignType(strTypeName);
                        }
                    }

                }
                return KmObject.KmAlignmentType.kUndef;                
            }
            set
            {
                if (m_property != null)
                {
                    // No conversion is done here; the enum is boxed and handed to the model, and
                    // kUndef is passed on like any other value.
                    if (m_property.TryToSetValue(value))
                    {
                        RaiseOnValueChangedCallback();
                    }
                }

                // Notified whether or not the model accepted the value, so the view always shows
                // what the model holds.
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => AreValuesDifferent);
            }
        }
        #endregion


        #region Методы
        

        /// <summary>
        /// Обновить значения свойства при синхронизации
        /// </summary>
        /// <param name="bUpdatePropertyModel">Выполнить обновление модели свойства?</param>
        public override void Update(bool bUpdatePropertyModel = false)
        {
            base.Update(bUpdatePropertyModel);            
            NotifyPropertyChanged(() => Value);
        }
        #endregion
    }
    
}
