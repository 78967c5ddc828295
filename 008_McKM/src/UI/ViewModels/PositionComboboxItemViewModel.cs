/*
 * Wraps a meta object for a position combobox. It reads the part position once at construction and
 * the display name through Update_DisplayName; without a meta object, both stay empty.
 */
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    public class PositionComboboxItemViewModel : ViewModelBase
    {
        #region Private 
        private IGenericMetaObj? m_GenericMetaObject;

        /// <summary>
        /// Copied once in the constructor, so later changes to the meta object's position are not
        /// seen here.
        /// </summary>
        private string m_strPartPosition = string.Empty;
        private string m_strDisplayName = string.Empty;
        #endregion Private

        public PositionComboboxItemViewModel(IGenericMetaObj? genericMetaObj)
        {
            m_GenericMetaObject = genericMetaObj;

            if(m_GenericMetaObject != null)
                m_strPartPosition = m_GenericMetaObject.PartPosition;
            // This virtual call runs before any derived constructor body, and its return value is
            // ignored here.
            Update_DisplayName();
        }

        /// <summary>Reads the display name anew; true when it changed.</summary>
        protected virtual bool Update_DisplayName()
        {
            string strInfoName = m_GenericMetaObject?.GetInfoName();
            // An empty info name leaves the display name as it was.
            if (string.IsNullOrEmpty(strInfoName) || strInfoName == m_strDisplayName)
                return false;
            m_strDisplayName = strInfoName;
            return true;
        }

        #region Properties

        public IGenericMetaObj? GenericMetaObject
        {
            get { return m_GenericMetaObject; }
        }

        public virtual string PartPosition
        {
            get { return m_strPartPosition; }
        }

        public virtual string DisplayName
        {
            get { return m_strDisplayName; }
        }

        #endregion
    }
}
