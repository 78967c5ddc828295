using System.Collections.Generic;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The edit dialog of reinforcement bars: the insertion options while it is placed, and the
    /// history of the bar sizes used in the project ("rfBar_history": standard, class, diameter).
    /// </summary>
    public class RfBar_EditDialogViewModel : KmInsertionDialogViewModel
    {
        private const string HELP_ID = "MCS_HELP_RF_BAR_DIALOG";
        private const string OPTIONS_ID = "RF_BAR";
        private const string HISTORY_NODE = "rfBar_history";

        private readonly RfBarInstance[] m_objects;
        private bool m_bDisplayOnlyMetaObjectProperties;

        public RfBar_EditDialogViewModel(RfBarInstance instance, bool isInitial)
            : base(isInitial, HELP_ID, OPTIONS_ID)
        {
            m_objects = new RfBarInstance[] { instance };

            ReadPropertiesFromRegistry();
        }

        /// <summary>Only the properties of the bar's reinforcement element are edited (from the project manager).</summary>
        public bool DisplayOnlyMetaObjectProperties
        {
            get { return m_bDisplayOnlyMetaObjectProperties; }
            set
            {
                if (value == m_bDisplayOnlyMetaObjectProperties)
                    return;
                m_bDisplayOnlyMetaObjectProperties = value;
                NotifyPropertyChanged(() => DisplayOnlyMetaObjectProperties);
            }
        }

        /// <summary>Keeps the bar's standard, class and diameter in the project's history (after the dialog's OK).</summary>
        public void AddSelectedStdItemToHistory()
        {
            RfBarInstance bar = m_objects[0];
            KmHistoryNode hist = KmProject.TryGetCurrent()?.GetHistory(HISTORY_NODE);
            if (hist == null || string.IsNullOrEmpty(bar.Standard))
                return;
            hist.AddItemToHistory(new List<string> { bar.Standard, bar.StandardClass, bar.Diameter.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        }

    }
}
