/*
 * A WPF dialog for editing a projected view's properties, bound to a dialog view model that holds
 * the property tree and a state manager of edits. The constructor sets the data context and the
 * stored base font size, and makes the native parent window its owner. On closing, a dialog not
 * closed by OK asks Yes/No/Cancel if there are edits. Unless the close is cancelled, the view
 * model's state is written back to the project. Tree selection drives node highlighting and the
 * view model's selected node, and reset buttons in tree rows clear overrides through the view
 * model.
 */
using MapiClasses;
using McKM.UI.Controls;
using McKM.UI.Extensions;
using McKM.UI.ViewModels;
using Pelvira.Wpf.AttachedProperties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace McKM.UI.Views
{
    using McKM.Resources;
    using Pelvira.Wpf.AttachedProperties;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Pelvira;
    using Pelvira.DatabaseServices.StandardObjects;
    using Pelvira.Geometry;
    using Pelvira.Runtime;
    using System.Reflection.PortableExecutable;
    using Pelvira.Wpf.Extensions;
    using System.ComponentModel;

    /// <summary>
    /// Диалог показа свойств проекционного вида
    /// </summary>
    public partial class KmProjectionView_EditDialog : KMWindow
    {
        private KmProjectionView_DialogViewModel m_ViewModel;

        /// <summary>
        /// Set only when the user answers Yes to the save question on a close that did not go
        /// through OK; callers read it through SaveChangesOnEsc.
        /// </summary>
        private bool m_SaveChangesOnEsc;

        /// <summary> Stores the flag to call the 'save' dialog. </summary>
        private bool m_CallSaveChangesMessageBox = true;

        public KmProjectionView_EditDialog(IntPtr parentHandle, KmProjectionView_DialogViewModel dialogVM)
        {
            InitializeComponent();

            m_ViewModel = dialogVM;
            DataContext = m_ViewModel;

            // Runs after InitializeComponent so the stored base font size overrides the XAML value
            // before the window is first laid out.
            LoadSettingsFromRegistry();

            // Assigning the owner through the native handle keeps the dialog tied to a parent
            // window that is not a WPF Window.
            new WindowInteropHelper(this).Owner = parentHandle;

            Loaded += CommonWindow_Loaded;
            ContentRendered += OnContentRendered;
            Closing += OnDialogClosing;
            Closed += OnDialogClosed;
        }

        /// <summary> Stores the dialog result on ESC </summary>
        public bool SaveChangesOnEsc
        {
            get { return m_SaveChangesOnEsc; }
        }

        /// <summary>
        /// When false, OnDialogClosing skips both the save question and the write back to the
        /// project.
        /// </summary>
        public bool CallSaveChangesMessageBox
        {
            get { return m_CallSaveChangesMessageBox; }
            set { m_CallSaveChangesMessageBox = value; }
        }

        protected override wmHostKeepFocus HostKeepFocusMessage => wmHostKeepFocus.WM_USER_SETDLGFOCUS;

        protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.Size 
            | WindowPersistedParameters.Position | WindowPersistedParameters.Maximized;

        #region Методы, переопределенные в обработчиках событий

        private void LoadSettingsFromRegistry()
        {
            double valueFontSize;
            // The value is applied only when the read reports success, so without a stored value
            // the window keeps the base font size set in XAML.
            var baseFontSizeFromReg = KmDialogsUtils.ReadBaseFontSizeFromRegistry(out valueFontSize);
            if (baseFontSizeFromReg)
                this.SetValue(FontSizeAssist.BaseFontSizeProperty, valueFontSize);
        }

        /// <summary>
        /// The question appears only when the state manager holds more than one state and the
        /// current index is not 0, so a dialog with no edits closes silently.
        /// </summary>
        private void OnDialogClosing(object sender, CancelEventArgs e)
        {
            if (CallSaveChangesMessageBox)
            {
                bool isCanceled = false;
                if (!IsClosedOnEnter)
                {
                    if (m_ViewModel.StateManager.TotalStatesCount > 1 && m_ViewModel.StateManager.CurrentStateIndex != 0)
                    {
                        MessageBoxResult messageResult = MessageBox.Show(Strings.SaveChangesQuestion,
                            Strings.ProjectedView, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                        // Cancel, which is also the default button, keeps the dialog open and
                        // skips the project write below. Yes records the choice, and No just lets
                        // the close go ahead.
                        if (MessageBoxResult.Cancel == messageResult)
                            isCanceled = true;
                        if (MessageBoxResult.Yes == messageResult)
                            m_SaveChangesOnEsc = true;
                        e.Cancel = isCanceled;
                    }
                }
                // Runs for both Yes and No and for OK, and is skipped only when the close was
                // cancelled.
                if (!isCanceled)
                    (DataContext as KmProjectionView_DialogViewModel).WriteStateToProject();
            }
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            // Saves the current base font size on close, so LoadSettingsFromRegistry restores it
            // the next time a dialog is built.
            KmDialogsUtils.WriteBaseFontSizeInRegistry((double)this.GetValue(FontSizeAssist.BaseFontSizeProperty));
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            Focus();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Set first so OnDialogClosing treats this close as confirmed and shows no save
            // question.
            IsClosedOnEnter = true;

            //https://stackoverflow.com/a/6313467
            if(System.Windows.Interop.ComponentDispatcher.IsThreadModal)
                this.DialogResult = true;
            else
                this.Close();
        }

        /// <summary>
        /// Вызывается при выборе элемента дерева свойств
        /// Показывает описание выбранного свойства проекционного вида
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Clears the highlight on the node that lost selection before highlighting the new
            // one, so at most one node stays highlighted.
            if (e.OldValue != null)
            {
                var treeNodeBase = e.OldValue as KmProjectionView_DialogViewModel.TreeNodeBase;
                if (treeNodeBase != null)
                    treeNodeBase.Highlight(false, false);
            }
            if (e.NewValue != null)
            {
                var treeNodeBase = e.NewValue as KmProjectionView_DialogViewModel.TreeNodeBase;
                if (treeNodeBase != null)
                    treeNodeBase.Highlight(true, false);

                // Receives null when the new item is not a TreeNodeBase.
                m_ViewModel.SelectedNode = treeNodeBase;
            }
        }

        /// <summary>
        /// Нажатие на кнопку сброса переопределенного значения для линии категории или свойства фильтра
        /// </summary>
        private void ResetOverrideTreeButton_Click(object sender, RoutedEventArgs e)
        {
            var resetButton = sender as Button;
            if (resetButton == null)
                return;

            // The button's DataContext is the tree row's node, so the reset applies to the row
            // whose button was pressed.
            var treeNodeBase = resetButton.DataContext as KmProjectionView_DialogViewModel.TreeNodeBase;
            if (treeNodeBase != null)
                m_ViewModel.ClearPropertiesOverride(treeNodeBase);
        }

        #endregion
    }
}
