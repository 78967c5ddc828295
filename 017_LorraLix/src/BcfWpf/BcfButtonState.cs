/*
 * Holds the enabled flags and matching icons for seven toolbar buttons so WPF bindings can grey
 * them out and re-enable them. A flag's setter is the only way to change its icon: on a real
 * change it raises PropertyChanged for the flag, swaps the icon between the ImageStore normal and
 * _dis variant, then raises PropertyChanged for the icon. All flags start false and all icons
 * start as the _dis images, so the initial state is consistent before any setter runs. Assigning
 * the value a flag already holds raises nothing.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;
using LorraLix;

namespace BcfWpf
{
    public class BcfButtonState : INotifyPropertyChanged
    {
        #region Event

        /// <summary>
        /// Every flag setter passes this event to Utils.PropertyChangedNotify, together with a
        /// lambda selecting the changed property; the image properties are announced only through
        /// those setters.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event

        #region Members

        private bool m_buttonImportBcfEnabled;
        private bool m_buttonCreateBcfEnabled;
        private bool m_buttonExportBcfEnabled;
        private bool m_buttonViewEditEnabled;
        private bool m_buttonAddCommentEnabled;
        private bool m_buttonDeleteEnabled;
        private bool m_buttonSaveEnabled;
        /// <summary>
        /// The initial icons are the disabled variants because every flag starts false; changing
        /// one of these without changing the matching flag default would show an icon that
        /// disagrees with the button state.
        /// </summary>
        private ImageSource m_buttonImportBcfImage = ImageStore.OpenFile_dis;
        private ImageSource m_buttonCreateBcfImage = ImageStore.Create_dis;
        private ImageSource m_buttonExportBcfImage = ImageStore.ListExport_dis;
        private ImageSource m_buttonViewEditImage = ImageStore.ViewEdit_dis;
        private ImageSource m_buttonAddCommentImage = ImageStore.Comment_dis;
        private ImageSource m_buttonDeleteImage = ImageStore.Delete_dis;
        private ImageSource m_buttonSaveImage = ImageStore.Save_dis;

        #endregion Members

        #region Properties

        public bool ButtonImportBcfEnabled
        {
            get { return m_buttonImportBcfEnabled; }
            set
            {
                // The equality guard means a repeated assignment raises no events, so bindings
                // refresh only on a real change; setting true twice raises two notifications the
                // first time and none the second.
                if (m_buttonImportBcfEnabled != value)
                {
                    m_buttonImportBcfEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonImportBcfEnabled, PropertyChanged);
                    // The icon goes through the private setter, which raises nothing itself, so
                    // the explicit notification on the next line is what refreshes the bound
                    // image; true picks ImageStore.OpenFile and false picks OpenFile_dis.
                    ButtonImportBcfImage = (m_buttonImportBcfEnabled) ? ImageStore.OpenFile : ImageStore.OpenFile_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonImportBcfImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonImportBcfImage
        {
            get { return m_buttonImportBcfImage; }
            // Private, so the icon can only follow ButtonImportBcfEnabled, and outside code cannot
            // set an image that contradicts the flag.
            private set { m_buttonImportBcfImage = value; }
        }

        public bool ButtonCreateBcfEnabled
        {
            get { return m_buttonCreateBcfEnabled; }
            set
            {
                if (m_buttonCreateBcfEnabled != value)
                {
                    m_buttonCreateBcfEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonCreateBcfEnabled, PropertyChanged);
                    // The flag is stored and announced first, so when the flag notification fires
                    // the icon still holds its old image; it is swapped and announced only
                    // afterwards.
                    ButtonCreateBcfImage = (m_buttonCreateBcfEnabled) ? ImageStore.Create : ImageStore.Create_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonCreateBcfImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonCreateBcfImage
        {
            get { return m_buttonCreateBcfImage; }
            private set { m_buttonCreateBcfImage = value; }
        }

        public bool ButtonExportBcfEnabled
        {
            get { return m_buttonExportBcfEnabled; }
            set
            {
                if (m_buttonExportBcfEnabled != value)
                {
                    m_buttonExportBcfEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonExportBcfEnabled, PropertyChanged);
                    // Export uses the ListExport pair; ImageStore converts each image once and
                    // caches it, so toggling this flag repeatedly does not convert bitmaps again.
                    ButtonExportBcfImage = (m_buttonExportBcfEnabled) ? ImageStore.ListExport : ImageStore.ListExport_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonExportBcfImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonExportBcfImage
        {
            get { return m_buttonExportBcfImage; }
            private set { m_buttonExportBcfImage = value; }
        }

        public bool ButtonViewEditEnabled
        {
            get { return m_buttonViewEditEnabled; }
            set
            {
                if (m_buttonViewEditEnabled != value)
                {
                    m_buttonViewEditEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonViewEditEnabled, PropertyChanged);
                    ButtonViewEditImage = (m_buttonViewEditEnabled) ? ImageStore.ViewEdit : ImageStore.ViewEdit_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonViewEditImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonViewEditImage
        {
            get { return m_buttonViewEditImage; }
            private set { m_buttonViewEditImage = value; }
        }

        public bool ButtonAddCommentEnabled
        {
            get { return m_buttonAddCommentEnabled; }
            set
            {
                if (m_buttonAddCommentEnabled != value)
                {
                    m_buttonAddCommentEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonAddCommentEnabled, PropertyChanged);
                    ButtonAddCommentImage = (m_buttonAddCommentEnabled) ? ImageStore.Comment : ImageStore.Comment_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonAddCommentImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonAddCommentImage
        {
            get { return m_buttonAddCommentImage; }
            private set { m_buttonAddCommentImage = value; }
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
                    // Delete keeps the same order as the other six setters: store, notify the
                    // flag, swap the icon, notify the icon.
                    ButtonDeleteImage = (m_buttonDeleteEnabled) ? ImageStore.Delete : ImageStore.Delete_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonDeleteImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonDeleteImage
        {
            get { return m_buttonDeleteImage; }
            private set { m_buttonDeleteImage = value; }
        }

        public bool ButtonSaveEnabled
        {
            get { return m_buttonSaveEnabled; }
            set
            {
                if (m_buttonSaveEnabled != value)
                {
                    m_buttonSaveEnabled = value;
                    Utils.PropertyChangedNotify(this, () => ButtonSaveEnabled, PropertyChanged);
                    ButtonSaveImage = (m_buttonSaveEnabled) ? ImageStore.Save : ImageStore.Save_dis;
                    Utils.PropertyChangedNotify(this, () => ButtonSaveImage, PropertyChanged);
                }
            }
        }

        public ImageSource ButtonSaveImage
        {
            get { return m_buttonSaveImage; }
            private set { m_buttonSaveImage = value; }
        }

        #endregion Properties
    }
}
