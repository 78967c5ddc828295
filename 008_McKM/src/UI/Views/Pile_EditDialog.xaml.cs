/*
 * Code-behind for a dialog window owned by a native parent window and bound to a
 * Pile_EditDialogViewModel. The constructor applies a stored base font size, sets the native
 * owner, assigns the view model and hooks the load, close and render handlers. While the window is
 * open, mouse presses and Enter, Escape or Space keys close the view model's filter popup before
 * the dialog reacts to them. On close, the view model saves its properties and the current base
 * font size is written back. Disposal clears the DataContext at most once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;
using Pelvira.Runtime;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.AttachedProperties;
using McKM.UI.NewInterface;
using Pelvira.Wpf;
using System.Windows.Interop;
using McKM.UI.NewInterface;

namespace McKM.UI.Views
{
    public partial class Pile_EditDialog : KMWindow, IDisposable
    {
        #region Fields

        /// <summary>
        /// Guards Dispose(bool) so its cleanup runs only on the first call.
        /// </summary>
        private bool m_bDisposed = false;

        protected override McWindow.wmHostKeepFocus HostKeepFocusMessage => McWindow.wmHostKeepFocus.Ignore;
        protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.Size | WindowPersistedParameters.Location | WindowPersistedParameters.FontSize | WindowPersistedParameters.FontFamily;

        #endregion

        #region Запуск диалогового окна модально во владельском потоке AutoCad

        public Pile_EditDialog(IntPtr parentHandle, Pile_EditDialogViewModel vm)
		{
            InitializeComponent();

            // Runs before the view model is assigned; if nothing is read, the base font size keeps
            // its default.
            LoadSettingsFromRegistry();
            var helper = new WindowInteropHelper(this);
            // Setting the owner to the native handle keeps this WPF window tied to the host
            // window.
            helper.Owner = parentHandle;

            DataContext = vm;

            Loaded += McWindow.CommonWindow_Loaded;

            // filter options popup hacked here to prevent misbehavior
            PreviewMouseDown += Pile_EditDialog_PreviewMouseDown;

            // Persists settings on every close, whether it came from OK, DialogResult or another
            // path.
            Closed += OnDialog_Closed;
            ContentRendered += OnContentRendered; 
        }

        #endregion

        #region Filter options popup hack

        private void Pile_EditDialog_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reacts only to presses whose source lies in this dialog's own visual tree, and then
            // closes any open popup of the selected filter element.
            if (e.OriginalSource is DependencyObject dep && dep.FindVisualParent<Pile_EditDialog>() != null)
            {
                if (DataContext is not Pile_EditDialogViewModel vm)
                    return;
                if (vm.SelectedStdPartInFilter is dbElementViewModel elemVM && elemVM.ShowPopup)
                    elemVM.ShowPopup = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // if Enter, Escape or Space is pressed and filter popup is open then close popup and eat the input event leaving dialog open
            if ((e.Key == Key.Escape || e.Key == Key.Enter || e.Key == Key.Space) && DataContext is Pile_EditDialogViewModel vm)
                if (vm.SelectedStdPartInFilter is dbElementViewModel elemVM)
                {
                    if (elemVM.ShowPopup)
                    {
                        elemVM.ShowPopup = false;
                        e.Handled = true;
                    }
                }

            // A key eaten above never reaches the base window's key handling, so the dialog stays
            // open.
            if (!e.Handled)
                base.OnPreviewKeyDown(e);
        } 

        #endregion

        #region LoadSettings

        private void LoadSettingsFromRegistry()
        {
            if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out double baseFontSize))
                SetValue(FontSizeAssist.BaseFontSizeProperty, baseFontSize);
        }

        #endregion

        #region WriteSettings

        private void OnDialog_Closed(object sender, EventArgs e)
        {
            if (DataContext is Pile_EditDialogViewModel vm)
                vm.WritePropertiesToRegistry();
            // Runs even when the DataContext is no longer the view model, so the font size is
            // saved in every case; the cast needs the property to hold a double.
            KmDialogsUtils.WriteBaseFontSizeInRegistry((double)GetValue(FontSizeAssist.BaseFontSizeProperty));
        } 

        #endregion

        #region OnContentRendered

        /// <summary>
        /// Gives the window keyboard focus once its content has first been drawn.
        /// </summary>
        private void OnContentRendered(object? sender, EventArgs e)
           => Focus();

        #endregion

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			IsClosedOnEnter = true;

			// Setting DialogResult is valid only while the window runs as a modal dialog and
			// closes it as well; a window opened without ShowDialog is closed directly instead.
			if (ComponentDispatcher.IsThreadModal == true)
				DialogResult = true;
			else
				Close();
		}

		#region Implement IDisposable

		/// <summary>
		/// The finalizer passes false, so the DataContext, a thread-bound WPF property, is never
		/// touched from the finalizer thread.
		/// </summary>
		~Pile_EditDialog() => Dispose(false);

		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose, the finalizer has nothing left to do.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The cleanup runs once; the DataContext is cleared only when called from Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
					DataContext = null;
				m_bDisposed = true;
			}
		}

		#endregion
	}
}
