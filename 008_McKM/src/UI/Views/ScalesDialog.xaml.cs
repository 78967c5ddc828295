/*
 * Code-behind of the scales dialog: it binds the given view model, attaches the window to a native
 * owner handle, and keeps the base font size in the registry, reading it on construction and
 * writing it back on close.
 */
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using Pelvira.Wpf.AttachedProperties;
using McKM.UI.NewInterface;
using System;
using System.Windows;
using System.Windows.Interop;
using McKM.UI.NewInterface;

namespace McKM.UI.Views
{
    /// <summary>
    /// Окно диалога установки масштабов.
    /// </summary>
    public partial class ScalesDialog : KMWindow
    {
        ScalesDialogViewModel m_ViewModel;

        public ScalesDialog(IntPtr parentHandle, ScalesDialogViewModel dialogViewModel)
        {
            InitializeComponent();
            m_ViewModel = dialogViewModel;
            DataContext = m_ViewModel;

            // If nothing is read, the base font size property keeps its default.
            LoadSettingsFromRegistry();

            // WindowInteropHelper takes the owner as a native handle, so the parent need not be a
            // WPF window.
            new WindowInteropHelper(this).Owner = parentHandle;
            Loaded += CommonWindow_Loaded;
            ContentRendered += OnContentRendered;
            Closed += ScalesDialog_Closed;
        }

        protected override wmHostKeepFocus HostKeepFocusMessage => wmHostKeepFocus.KeepFocus;

        protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters => Pelvira.Wpf.Extensions.WindowPersistedParameters.Location | Pelvira.Wpf.Extensions.WindowPersistedParameters.Size;

        private void LoadSettingsFromRegistry()
        {
            double fontSize;
            if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out fontSize))
                SetValue(FontSizeAssist.BaseFontSizeProperty, fontSize);
        }

        private void ScalesDialog_Closed(object sender, EventArgs e)
        {
            KmDialogsUtils.WriteBaseFontSizeInRegistry((double)GetValue(FontSizeAssist.BaseFontSizeProperty));
        }

        /// <summary>
        /// Focusing after rendering sends keyboard input to the dialog.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e) { Focus(); }


        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            IsClosedOnEnter = true;
            // DialogResult may only be set on a window shown with ShowDialog, so a non-modal
            // dialog is closed directly instead.
            if (ComponentDispatcher.IsThreadModal) DialogResult = true;
            else Close();
        }
    }
}
