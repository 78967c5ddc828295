/*
 * Abstract base for view models that show one property shared by several selected objects through
 * a KmMultiObjectsProperty model. It reads the name and the read-only, browsable and values-differ
 * flags from that model and falls back to empty or false when there is no model. Derived classes
 * call RaiseOnValueChangedCallback after they have written a value successfully. Update can
 * refresh the model first and then re-notifies all four properties so bound views read them again.
 */
using Pelvira;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Базовый тип для объединённых свойств
    /// </summary>
    public abstract class KmMultiObjectsPropertyBaseViewModel :  ViewModelBase, Interfaces.IMultiObjectsPropertyViewModel
    {
        /// <summary>
        /// The callback takes no arguments, so its receiver has to read any new state from the view
        /// models itself.
        /// </summary>
        public delegate void OnValueChangedCallback();

        #region Конструкторы и поля класса

        /// <summary>
        /// May be null; every getter below checks for this and returns a default instead of
        /// throwing.
        /// </summary>
        protected Models.KmMultiObjectsProperty m_property;
        protected OnValueChangedCallback        m_OnValueChangedCallback;

        /// <summary>Конструктор</summary>
        protected KmMultiObjectsPropertyBaseViewModel(Models.KmMultiObjectsProperty prop) 
            : this(null, prop)
        {
        }

        /// <summary>Конструктор</summary>
        protected KmMultiObjectsPropertyBaseViewModel(OnValueChangedCallback valueChangedCallback, Models.KmMultiObjectsProperty prop)
        {
            // A null callback is allowed; RaiseOnValueChangedCallback then does nothing.
            m_OnValueChangedCallback = valueChangedCallback;
            m_property               = prop;
        }
        #endregion


        #region Свойства
        /// <summary>Наименование свойства</summary>
        public string DisplayName
        {
            get
            {
                if (m_property != null)
                {
                    return m_property.DisplayName;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Имеются ли в выделенных объектах различающиеся значения для данного свойства
        /// </summary>
        public virtual bool AreValuesDifferent
        {
            get
            {
                // Without a model, this property and the two below all report false, so such a
                // view model counts as not browsable and not read-only.
                return m_property != null ? m_property.AreValuesDifferent : false;
            }
        }


        /// <summary>
        /// Доступно ли только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return m_property != null ? m_property.IsReadOnly : false;
            }
        }


        /// <summary>
        /// Отображается ли свойство?
        /// </summary>
        public bool IsBrowsable
        {
            get
            {
                return m_property != null ? m_property.IsBrowsable : false;
            }
        }

        #endregion


        #region Методы

        /// <summary>Выполнить обратный вызов KmMultiObjectsPropertyBaseViewModel.OnValueChangedCallback</summary>
        protected void RaiseOnValueChangedCallback()
        {
            // This guard lets the single-argument constructor be used without a callback.
            if (m_OnValueChangedCallback == null)
            {
                return;
            }

            m_OnValueChangedCallback();
        }


        /// <summary>
        /// Обновить значения свойства при синхронизации
        /// </summary>
        /// <param name="bUpdatePropertyModel">Выполнить обновление модели свойства?</param>
        public virtual void Update(bool bUpdatePropertyModel = false)
        {
            // The model is refreshed before the notifications so that bound views read the new
            // values; with a false argument or no model, only the notifications are raised.
            if (bUpdatePropertyModel && m_property != null)
            {
                m_property.UpdateProperty();
            }

            // These four notifications are raised on every call, whether or not anything changed.
            NotifyPropertyChanged(() => DisplayName);
            NotifyPropertyChanged(() => AreValuesDifferent);
            NotifyPropertyChanged(() => IsReadOnly);
            NotifyPropertyChanged(() => IsBrowsable);
        }


        #endregion
    }
}
