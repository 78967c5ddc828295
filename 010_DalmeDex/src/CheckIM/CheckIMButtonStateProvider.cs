/*
 * Holds one shared set of toolbar button states that the UI can bind to, where each button has an
 * enabled flag and an icon that follows it. The static provider creates a single
 * CheckIMButtonState and hands that same instance to every caller, so all readers and writers
 * share one state. Setting an Enabled property to a new value stores it, raises PropertyChanged
 * for the flag, switches the icon between its normal and disabled image from ImageStore, and then
 * raises PropertyChanged for the icon. Image setters are private, so icons change only through
 * their flags.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;

namespace DalmeDex.CheckIM
{
    /// <summary>
    /// Class provides the button state for the UI
    /// </summary>
    public static class CheckIMButtonStateProvider
    {
        /// <summary>
        /// Provides the member
        /// </summary>
        public static CheckIMButtonState ButtonState
        {
            // Each read returns the same object, so a change made through one caller is seen by
            // every binding on this instance.
            get { return m_buttonState; }
        }
        /// <summary>
        /// A static field initializer runs once for the type, so one instance exists for the life
        /// of the application domain.
        /// </summary>
        private static CheckIMButtonState m_buttonState = new CheckIMButtonState();
    }

    /// <summary>
    /// Class for binders
    /// </summary>
    public class CheckIMButtonState : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Properties in notify fashion
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ButtonFolderAddEnabled property
        /// </summary>
        public bool ButtonFolderAddEnabled
        {
            get { return m_buttonFolderAddEnabled; }
            set
            {
                // Assigning the current value again returns early, so no events are raised and the
                // icon is not reassigned.
                if (m_buttonFolderAddEnabled != value)
                {
                    m_buttonFolderAddEnabled = value;
                    // The flag is announced before the icon is swapped, so a handler that reads
                    // ButtonFolderAddImage during this event still sees the old image.
                    Utils.PropertyChangedNotify(this, () => ButtonFolderAddEnabled, PropertyChanged);
                    // Example: going from false to true sets the icon to FolderAdd and raises a
                    // second event for it, while true back to false sets FolderAdd_dis.
                    ButtonFolderAddImage = m_buttonFolderAddEnabled ? ImageStore.FolderAdd : ImageStore.FolderAdd_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonFolderAddImage, PropertyChanged);
                }
            }
        }
        /// <summary>
        /// Starts false, which matches the disabled icon that m_buttonFolderAddImage starts with.
        /// </summary>
        private bool m_buttonFolderAddEnabled;

        /// <summary>
        /// ButtonFolderAddImage property
        /// </summary>
        public ImageSource ButtonFolderAddImage
        {
            get { return m_buttonFolderAddImage; }
            // This setter raises no event of its own, because the Enabled setter raises it right
            // after the assignment.
            private set
            {
                m_buttonFolderAddImage = value;
            }
        }
        /// <summary>
        /// The disabled image is the starting icon so that it agrees with the false default of the
        /// flag before any setter runs.
        /// </summary>
        private ImageSource m_buttonFolderAddImage = ImageStore.FolderAdd_dis;

        /// <summary>
        /// ButtonFolderRenameEnabled property
        /// </summary>
        public bool ButtonFolderRenameEnabled
        {
            get { return m_buttonFolderRenameEnabled; }
            set
            {
                // The same guard-store-notify-swap-notify order as the folder add button applies
                // here and in every Enabled setter below.
                if (m_buttonFolderRenameEnabled != value)
                {
                    m_buttonFolderRenameEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonFolderRenameEnabled, PropertyChanged);
                    // The icon becomes FolderRename only while renaming is enabled, and
                    // FolderRename_dis otherwise.
                    ButtonFolderRenameImage = m_buttonFolderRenameEnabled ? ImageStore.FolderRename : ImageStore.FolderRename_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonFolderRenameImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonFolderRenameEnabled;

        /// <summary>
        /// ButtonFolderRenameImage property
        /// </summary>
        public ImageSource ButtonFolderRenameImage
        {
            get { return m_buttonFolderRenameImage; }
            private set
            {
                m_buttonFolderRenameImage = value;
            }
        }
        /// <summary>
        /// Starts disabled to match m_buttonFolderRenameEnabled being false by default.
        /// </summary>
        private ImageSource m_buttonFolderRenameImage = ImageStore.FolderRename_dis;

        /// <summary>
        /// ButtonRuleAddEnabled property
        /// </summary>
        public bool ButtonRuleAddEnabled
        {
            get { return m_buttonRuleAddEnabled; }
            set
            {
                if (m_buttonRuleAddEnabled != value)
                {
                    m_buttonRuleAddEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonRuleAddEnabled, PropertyChanged);
                    // The icon becomes RuleAdd when enabled and RuleAdd_dis when disabled.
                    ButtonRuleAddImage = m_buttonRuleAddEnabled ? ImageStore.RuleAdd : ImageStore.RuleAdd_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonRuleAddImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonRuleAddEnabled;

        /// <summary>
        /// ButtonRuleAddImage property
        /// </summary>
        public ImageSource ButtonRuleAddImage
        {
            get { return m_buttonRuleAddImage; }
            private set
            {
                m_buttonRuleAddImage = value;
            }
        }
        /// <summary>
        /// Starts disabled in line with the false default of m_buttonRuleAddEnabled.
        /// </summary>
        private ImageSource m_buttonRuleAddImage = ImageStore.RuleAdd_dis;

        /// <summary>
        /// ButtonDeleteEnabled property
        /// </summary>
        public bool ButtonDeleteEnabled
        {
            get { return m_buttonDeleteEnabled; }
            set
            {
                if (m_buttonDeleteEnabled != value)
                {
                    m_buttonDeleteEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonDeleteEnabled, PropertyChanged);
                    // The icon becomes Delete when enabled and Delete_dis when disabled.
                    ButtonDeleteImage = m_buttonDeleteEnabled ? ImageStore.Delete : ImageStore.Delete_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonDeleteImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonDeleteEnabled;

        /// <summary>
        /// ButtonDeleteImage property
        /// </summary>
        public ImageSource ButtonDeleteImage
        {
            get { return m_buttonDeleteImage; }
            private set
            {
                m_buttonDeleteImage = value;
            }
        }
        /// <summary>
        /// Starts disabled, since m_buttonDeleteEnabled defaults to false.
        /// </summary>
        private ImageSource m_buttonDeleteImage = ImageStore.Delete_dis;

        /// <summary>
        /// ButtonImportRulesEnabled property
        /// </summary>
        public bool ButtonImportRulesEnabled
        {
            get { return m_buttonImportRulesEnabled; }
            set
            {
                if (m_buttonImportRulesEnabled != value)
                {
                    m_buttonImportRulesEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonImportRulesEnabled, PropertyChanged);
                    // The import button uses the ListImport pair of images.
                    ButtonImportRulesImage = m_buttonImportRulesEnabled ? ImageStore.ListImport : ImageStore.ListImport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonImportRulesImage, PropertyChanged);

                }
            }
        }
        private bool m_buttonImportRulesEnabled;

        /// <summary>
        /// ButtonImportRulesImage property
        /// </summary>
        public ImageSource ButtonImportRulesImage
        {
            get { return m_buttonImportRulesImage; }
            private set
            {
                m_buttonImportRulesImage = value;
            }
        }
        /// <summary>
        /// Starts disabled to match the false default of m_buttonImportRulesEnabled.
        /// </summary>
        private ImageSource m_buttonImportRulesImage = ImageStore.ListImport_dis;

        /// <summary>
        /// ButtonExportRulesEnabled property
        /// </summary>
        public bool ButtonExportRulesEnabled
        {
            get { return m_buttonExportRulesEnabled; }
            set
            {
                if (m_buttonExportRulesEnabled != value)
                {
                    m_buttonExportRulesEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonExportRulesEnabled, PropertyChanged);
                    // Rule export uses the ListExport pair, which ButtonExportReportsEnabled also
                    // uses, so both buttons show the same icons and differ only in their flags.
                    ButtonExportRulesImage = m_buttonExportRulesEnabled ? ImageStore.ListExport : ImageStore.ListExport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonExportRulesImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonExportRulesEnabled;

        /// <summary>
        /// ButtonExportRulesImage property
        /// </summary>
        public ImageSource ButtonExportRulesImage
        {
            // Reads m_buttonIMExportImage, the backing field of this property.
            get { return m_buttonIMExportImage; }
            private set
            {
                m_buttonIMExportImage = value;
            }
        }
        /// <summary>
        /// Starts disabled, matching the false default of m_buttonExportRulesEnabled.
        /// </summary>
        private ImageSource m_buttonIMExportImage = ImageStore.ListExport_dis;

        /// <summary>
        /// ButtonStartEnabled property
        /// </summary>
        public bool ButtonStartEnabled
        {
            get { return m_buttonStartEnabled; }
            set
            {
                if (m_buttonStartEnabled != value)
                {
                    m_buttonStartEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonStartEnabled, PropertyChanged);
                    // The icon becomes Start when enabled and Start_dis when disabled.
                    ButtonStartImage = m_buttonStartEnabled ? ImageStore.Start : ImageStore.Start_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonStartImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonStartEnabled;

        /// <summary>
        /// ButtonStartImage property
        /// </summary>
        public ImageSource ButtonStartImage
        {
            get { return m_buttonStartImage; }
            private set
            {
                m_buttonStartImage = value;
            }
        }
        /// <summary>
        /// Starts disabled, in line with the false default of m_buttonStartEnabled.
        /// </summary>
        private ImageSource m_buttonStartImage = ImageStore.Start_dis;

        /// <summary>
        /// ButtonExportReportsEnabled property
        /// </summary>
        public bool ButtonExportReportsEnabled
        {
            get { return m_buttonExportReportsEnabled; }
            set
            {
                if (m_buttonExportReportsEnabled != value)
                {
                    m_buttonExportReportsEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonExportReportsEnabled, PropertyChanged);
                    // Report export shows the same ListExport images as rule export, but it keeps
                    // its own backing field, so the two icons change separately.
                    ButtonExportReportsImage = m_buttonExportReportsEnabled ? ImageStore.ListExport : ImageStore.ListExport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonExportReportsImage, PropertyChanged);
                }
            }
        }
        private bool m_buttonExportReportsEnabled;

        /// <summary>
        /// ButtonExportReportsImage property
        /// </summary>
        public ImageSource ButtonExportReportsImage
        {
            get { return m_buttonExportReportsImage; }
            private set
            {
                m_buttonExportReportsImage = value;
            }
        }
        /// <summary>
        /// Starts disabled like every other icon here, so every flag begins false with its disabled
        /// image.
        /// </summary>
        private ImageSource m_buttonExportReportsImage = ImageStore.ListExport_dis;

        #endregion
    }
}
