/*
 * A single shared IfcButtonState instance, reached through a static read-only property, holds the
 * enabled flag and the displayed image for ten toolbar buttons. Setting any Enabled flag to a new
 * value stores it, raises PropertyChanged for the flag, swaps the paired image between its
 * ImageStore variant and the matching _dis variant, and then raises PropertyChanged for the image.
 * Flags start false and images start as _dis variants, so the initial state already matches "all
 * disabled" without any setter running. Image setters are private, so an image changes only as a
 * side effect of its flag.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Gives every caller the same state object, so enabling a button from any code path updates
    /// whatever is bound to it.
    /// </summary>
    public static class IfcButtonStateProvider
    {
        public static IfcButtonState ButtonState
        {
            get { return m_buttonState; }
        }

        /// <summary>
        /// Created once by the field initializer; with no setter on ButtonState the instance is
        /// never replaced, only mutated through its properties.
        /// </summary>
        private static IfcButtonState m_buttonState = new IfcButtonState();
    }

    public class IfcButtonState : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through Utils.PropertyChangedNotify, which receives a lambda naming the property
        /// rather than a string literal.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool ButtonImportIfcEnabled
        {
            get { return m_buttonImportIfcEnabled; }
            set
            {
                // Guard against repeats: assigning the current value raises no events and leaves
                // the image untouched, so redundant updates cost nothing.
                if (m_buttonImportIfcEnabled != value)
                {
                    // The field is written before notifying, so a handler that reads
                    // ButtonImportIfcEnabled during the event sees the new value.
                    m_buttonImportIfcEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonImportIfcEnabled, PropertyChanged);
                    // For example, true selects OpenFolder and false selects OpenFolder_dis; the
                    // image is reassigned only after the flag is stored.
                    ButtonImportIfcImage = m_buttonImportIfcEnabled ? ImageStore.OpenFolder : ImageStore.OpenFolder_dis;
                    // The image gets its own notification because its private setter raises
                    // nothing by itself.
                    Utils.PropertyChangedNotify(this, () => ButtonImportIfcImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonImportIfcImage
        {
            get { return m_buttonImportIfcImage; }
            // Private and silent: the flag setter above assigns the image and raises the change
            // event for it.
            private set { m_buttonImportIfcImage = value; }
        }

        public bool ButtonUpdateModelEnabled
        {
            get { return m_buttonUpdateModelEnabled; }
            set
            {
                // Same pattern as ButtonImportIfcEnabled: no events fire unless the value actually
                // changes.
                if (m_buttonUpdateModelEnabled != value)
                {
                    m_buttonUpdateModelEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonUpdateModelEnabled, PropertyChanged);
                    // true shows Update, false shows Update_dis.
                    ButtonUpdateModelImage = m_buttonUpdateModelEnabled ? ImageStore.Update : ImageStore.Update_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonUpdateModelImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonUpdateModelImage
        {
            get { return m_buttonUpdateModelImage; }
            private set { m_buttonUpdateModelImage = value; }
        }

        public bool ButtonShowOnDrawingEnabled
        {
            get { return m_buttonShowOnDrawingEnabled; }
            set
            {
                if (m_buttonShowOnDrawingEnabled != value)
                {
                    m_buttonShowOnDrawingEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonShowOnDrawingEnabled, PropertyChanged);
                    // true shows Lens, false shows Lens_dis; the image event follows the flag
                    // event.
                    ButtonShowOnDrawingImage = m_buttonShowOnDrawingEnabled ? ImageStore.Lens : ImageStore.Lens_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonShowOnDrawingImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonShowOnDrawingImage
        {
            get { return m_buttonShowOnDrawingImage; }
            private set { m_buttonShowOnDrawingImage = value; }
        }

        public bool ButtonShowHideInModelEnabled
        {
            get { return m_buttonShowHideInModelEnabled; }
            set
            {
                if (m_buttonShowHideInModelEnabled != value)
                {
                    m_buttonShowHideInModelEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonShowHideInModelEnabled, PropertyChanged);
                    // true shows Eye, false shows Eye_dis.
                    ButtonShowHideInModelImage = m_buttonShowHideInModelEnabled ? ImageStore.Eye : ImageStore.Eye_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonShowHideInModelImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonShowHideInModelImage
        {
            get { return m_buttonShowHideInModelImage; }
            private set { m_buttonShowHideInModelImage = value; }
        }

        public bool ButtonShowHideOnlyThisEnabled
        {
            get { return m_buttonShowHideOnlyThisEnabled; }
            set
            {
                if (m_buttonShowHideOnlyThisEnabled != value)
                {
                    m_buttonShowHideOnlyThisEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonShowHideOnlyThisEnabled, PropertyChanged);
                    // true shows EyeOne, false shows EyeOne_dis.
                    ButtonShowHideOnlyThisImage = m_buttonShowHideOnlyThisEnabled ? ImageStore.EyeOne : ImageStore.EyeOne_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonShowHideOnlyThisImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonShowHideOnlyThisImage
        {
            get { return m_buttonShowHideOnlyThisImage; }
            private set { m_buttonShowHideOnlyThisImage = value; }
        }

        public bool ButtonDeleteEnabled
        {
            get { return m_buttonDeleteEnabled; }
            set
            {
                if (m_buttonDeleteEnabled != value)
                {
                    m_buttonDeleteEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonDeleteEnabled, PropertyChanged);
                    // true shows Delete, false shows Delete_dis.
                    ButtonDeleteImage = m_buttonDeleteEnabled ? ImageStore.Delete : ImageStore.Delete_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonDeleteImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonDeleteImage
        {
            get { return m_buttonDeleteImage; }
            private set { m_buttonDeleteImage = value; }
        }

        public bool ButtonGroupingEnabled
        {
            get { return m_buttonGroupingEnabled; }
            set
            {
                if (m_buttonGroupingEnabled != value)
                {
                    m_buttonGroupingEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonGroupingEnabled, PropertyChanged);
                    // true shows Grouping, false shows Grouping_dis.
                    ButtonGroupingImage = m_buttonGroupingEnabled ? ImageStore.Grouping : ImageStore.Grouping_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonGroupingImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonGroupingImage
        {
            get { return m_buttonGroupingImage; }
            private set { m_buttonGroupingImage = value; }
        }

        public bool ButtonIMExportEnabled
        {
            get { return m_buttonIMExportEnabled; }
            set
            {
                if (m_buttonIMExportEnabled != value)
                {
                    m_buttonIMExportEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonIMExportEnabled, PropertyChanged);
                    // true shows ListExport, false shows ListExport_dis.
                    ButtonIMExportImage = m_buttonIMExportEnabled ? ImageStore.ListExport : ImageStore.ListExport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonIMExportImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonIMExportImage
        {
            get { return m_buttonIMExportImage; }
            private set { m_buttonIMExportImage = value; }
        }

        public bool ButtonIMImportEnabled
        {
            get { return m_buttonIMImportEnabled; }
            set
            {
                if (m_buttonIMImportEnabled != value)
                {
                    m_buttonIMImportEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonIMImportEnabled, PropertyChanged);
                    // true shows ListImport, false shows ListImport_dis.
                    ButtonIMImportImage = m_buttonIMImportEnabled ? ImageStore.ListImport : ImageStore.ListImport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonIMImportImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonIMImportImage
        {
            get { return m_buttonIMImportImage; }
            private set { m_buttonIMImportImage = value; }
        }

        public bool ButtonIfcImportSettingsEnabled
        {
            get { return m_buttonIfcImportSettingsEnabled; }
            set
            {
                if (m_buttonIfcImportSettingsEnabled != value)
                {
                    m_buttonIfcImportSettingsEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonIfcImportSettingsEnabled, PropertyChanged);
                    // true shows Settings, false shows Settings_dis.
                    ButtonIfcImportSettingsImage = m_buttonIfcImportSettingsEnabled ? ImageStore.Settings : ImageStore.Settings_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonIfcImportSettingsImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonIfcImportSettingsImage
        {
            get { return m_buttonIfcImportSettingsImage; }
            private set { m_buttonIfcImportSettingsImage = value; }
        }

        /// <summary>
        /// Each image field starts on its _dis variant to agree with its flag's default of false;
        /// if a flag default changes, the matching initial image must change with it, because the
        /// setter only swaps images when a value changes.
        /// </summary>
        ImageSource m_buttonImportIfcImage = ImageStore.OpenFolder_dis;
        ImageSource m_buttonUpdateModelImage = ImageStore.Update_dis;
        ImageSource m_buttonShowOnDrawingImage = ImageStore.Lens_dis;
        ImageSource m_buttonShowHideInModelImage = ImageStore.Eye_dis;
        ImageSource m_buttonShowHideOnlyThisImage = ImageStore.EyeOne_dis;
        ImageSource m_buttonDeleteImage = ImageStore.Delete_dis;
        ImageSource m_buttonGroupingImage = ImageStore.Grouping_dis;
        ImageSource m_buttonIMExportImage = ImageStore.ListExport_dis;
        ImageSource m_buttonIMImportImage = ImageStore.ListImport_dis;
        ImageSource m_buttonIfcImportSettingsImage = ImageStore.Settings_dis;
        /// <summary>
        /// Defaults of false mean that assigning false to a fresh instance raises no event; only
        /// assigning true triggers the first notification and image swap.
        /// </summary>
        bool m_buttonImportIfcEnabled;
        bool m_buttonUpdateModelEnabled;
        bool m_buttonShowOnDrawingEnabled;
        bool m_buttonShowHideInModelEnabled;
        bool m_buttonShowHideOnlyThisEnabled;
        bool m_buttonDeleteEnabled;
        bool m_buttonGroupingEnabled;
        bool m_buttonIMExportEnabled;
        bool m_buttonIMImportEnabled;
        bool m_buttonIfcImportSettingsEnabled;
    }
}
