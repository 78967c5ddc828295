/*
 * Wraps a multi-object property model so that WPF bindings can read its display name and state
 * flags, with fallbacks when no model is supplied. Subclasses call RaiseOnValueChangedCallback to
 * tell the owner that a value was edited. Update can first refresh the model, then raises change
 * notifications for the four bound properties so bindings re-read current values.
 */
using Pelvira.Wpf.ViewModels;
using McKM.UI.Models;
using System.Linq.Expressions;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Base class for properties of object in a list.
    /// </summary>
    public abstract class KmDlgPropertyBaseViewModel : ViewModelBase
    {
        public delegate void OnValueChangedCallback();

        protected KmMultiObjectsProperty m_property;

        protected OnValueChangedCallback m_OnValueChangedCallback;
          
        /// <summary>
        /// Constructor
        /// </summary>
        protected KmDlgPropertyBaseViewModel(KmMultiObjectsProperty prop) :
                this(null, prop)
        { }


        /// <summary>
        /// The callback may be null; the one-argument constructor passes null, and
        /// RaiseOnValueChangedCallback then does nothing.
        /// </summary>
        protected KmDlgPropertyBaseViewModel(OnValueChangedCallback valueChangedCallback, 
                        KmMultiObjectsProperty prop)
        {
            m_OnValueChangedCallback = valueChangedCallback;
            m_property = prop;
        }

        #region Binding parameters


        /// <summary>
        /// Name display
        /// </summary>
        public string DisplayName
        {
            get 
            { 
                // Without a model, each bound property falls back to a neutral value: an empty
                // name and false for every flag.
                if(m_property != null)
                    return m_property.DisplayName;
                return string.Empty;
            }
        }

        /// <summary>
        /// Flag that values are different
        /// </summary>
        public virtual bool AreValuesDifferent
        {
            get 
            {
                if (m_property != null)
                    return m_property.AreValuesDifferent;
                return false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                if (m_property != null)
                    return m_property.IsReadOnly;
                return false;
            }
        }

        public bool IsBrowsable
        {
            get
            {
                if (m_property != null)
                    return m_property.IsBrowsable;
                return false;
            }
        }
        #endregion


        #region Underline processors
        /// <summary>
        /// Raise action onvaluechanged
        /// </summary>
        protected void RaiseOnValueChangedCallback()
        {
            // This guard keeps instances built without a callback from throwing a null reference
            // when subclasses report a change.
            if (m_OnValueChangedCallback == null)
                return;
            m_OnValueChangedCallback();
        }

        #endregion

        public virtual void Update(bool bUpdatePropertyModel = false)
        {
            // The model is refreshed first so that the notifications below make bindings re-read
            // updated values rather than stale ones.
            if(bUpdatePropertyModel == true && m_property != null)
            {
                m_property.UpdateProperty();
            }
            NotifyPropertyChanged(() => DisplayName);
            NotifyPropertyChanged(() => AreValuesDifferent);
            NotifyPropertyChanged(() => IsReadOnly);
            NotifyPropertyChanged(() => IsBrowsable);
        }
    }
}
