using System;
using System.Globalization;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// An entry of the grid dialog's content history: a grid standard and type, from the project's
    /// history, or the temporary entry that shows the dialog's current standard and type.
    /// </summary>
    public class RfGridContent_ViewModel : ViewModelBase
    {
        private readonly RfGrid_EditDialogViewModel m_dialog;

        public RfGridContent_ViewModel(string standard, string type)
        {
            Standard = standard;
            Type = type;
        }

        /// <summary>The temporary entry: the dialog's current standard and type.</summary>
        public RfGridContent_ViewModel(RfGrid_EditDialogViewModel dialog)
        {
            m_dialog = dialog;
            UpdateValues();
        }

        public string Standard { get; private set; }

        public string Type { get; private set; }

        /// <summary>The entry shows the dialog's current values and is not in the project's history.</summary>
        public bool IsTemp
        {
            get { return m_dialog != null; }
        }

        /// <summary>The standard and type, as the history list shows them.</summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(Type) ? Standard : Standard + " " + Type; }
        }

        /// <summary>Reads the dialog's current standard and type again (temporary entry).</summary>
        public void UpdateValues()
        {
            if (m_dialog == null)
                return;
            Standard = Convert.ToString(m_dialog.GridStandardProperty_VM?.Value, CultureInfo.CurrentCulture);
            Type = Convert.ToString(m_dialog.GridTypeProperty_VM?.Value, CultureInfo.CurrentCulture);
            NotifyPropertyChanged(nameof(Standard));
            NotifyPropertyChanged(nameof(Type));
            NotifyPropertyChanged(nameof(DisplayName));
        }
    }
}
