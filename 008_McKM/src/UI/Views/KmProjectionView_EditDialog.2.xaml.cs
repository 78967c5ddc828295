/*
 * Hosts a projection-parameter editing dialog bound to a supplied view model and owned by a native
 * parent window handle. It restores the base font size from the registry on construction and
 * stores it again when the window has closed. When the dialog is closed other than through OK, it
 * asks whether to keep unsaved changes and may cancel the close; unless cancelled, it writes view
 * state to the project. Tree handlers move highlight and selection into the view model and clear
 * property overrides for an object row.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Pelvira;
using Pelvira.Wpf;
using Pelvira.Wpf.AttachedProperties;
using McKM.UI.NewInterface;
using Pelvira.Wpf.Extensions;
using McKM.UI.Controls;
using McKM.UI.ViewModels;
using Pelvira.DatabaseServices;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using MessageBox = System.Windows.MessageBox;
using Grid = System.Windows.Controls.Grid;
using ListBox = System.Windows.Controls.ListBox;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Interop;
using McKM.UI;
using McKM.UI.NewInterface;

namespace McKM.UI.Views {
  /// <summary>
  /// Окно редактирования параметров проекции
  /// </summary>
  public partial class KmProjectionView_EditDialog : KMWindow {      

    /// <summary>
    /// Set once in the constructor and also used as DataContext; every handler below works on this
    /// instance.
    /// </summary>
    KmProjectionView_DialogViewModel m_ViewModel;
    /// <summary>
    /// Конструктор.
    /// </summary>
    public KmProjectionView_EditDialog(IntPtr parentHandle, KmProjectionView_DialogViewModel dialogVM) {
      InitializeComponent();

      m_ViewModel = dialogVM;
      DataContext = m_ViewModel;

      // If the registry read fails, BaseFontSize keeps its default value.
      LoadSettingsFromRegistry();

      var helper = new WindowInteropHelper(this);
      // Sets the Win32 owner to a handle that comes from outside WPF, so the dialog is attached to
      // that parent window.
      helper.Owner = parentHandle;


      Loaded += McWindow.CommonWindow_Loaded;
      ContentRendered += OnContentRendered;
      Closing += OnDialogClosing;
      Closed += OnDialogClosed;
    }

    protected override McWindow.wmHostKeepFocus HostKeepFocusMessage {
      get { return McWindow.wmHostKeepFocus.KeepFocus; }
    }

    protected override WindowPersistedParameters PersistedParameters {
      get { return WindowPersistedParameters.Size | WindowPersistedParameters.Location | WindowPersistedParameters.WindowState |
        WindowPersistedParameters.None; }
    }

    private void LoadSettingsFromRegistry() {
      double fontSizeVal;
      if (KmDialogsUtils.ReadBaseFontSizeFromRegistry(out fontSizeVal))
        SetValue(FontSizeAssist.BaseFontSizeProperty, fontSizeVal);
    }

    /// <summary>
    /// Если есть не сохраненные данные, спрашиваем, действительно ли закрывать документ
    /// </summary>
    private void OnDialogClosing(object sender, CancelEventArgs e) {
      bool cancelClosing = false;

      //Если это окно открыто не на "Ввод", а на "Редактирование", "Вид -> Параметры проекции"
      if (!this.IsClosedOnEnter) {
        //Если есть несохраненные изменения
        if (m_ViewModel.StateManager.TotalStatesCount > 1 && m_ViewModel.StateManager.CurrentStateIndex != 1) {
          // Reached when the state manager holds more than one state and the current index is not
          // 1, which counts as unsaved changes; the default answer is Cancel.
          var res = MessageBox.Show(McKM.Resources.Strings.SaveChangesQuestion, McKM.Resources.Strings.ProjectedView,
            MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
          if (res == MessageBoxResult.Cancel)
            cancelClosing = true;
          if (res == MessageBoxResult.Yes) {
            // Yes applies the edited settings to the view; No discards them, but the close still
            // goes ahead.
            m_ViewModel.ViewInstance.SetProjSettings(m_ViewModel.ProjSettings);
          }

          // The close is cancelled only from this branch; in every other case e.Cancel is left as
          // it arrived.
          e.Cancel = cancelClosing;

        }
      }

      if (!cancelClosing) {
        //Запись состояния вида и настроек
        var vm = DataContext as KmProjectionView_DialogViewModel;
        // Runs for an OK close and for Yes or No answers; it is skipped only when the user
        // cancels.
        vm.WriteStateToProject();

      }
    }


    private void OnDialogClosed(object sender, EventArgs e) {
      // Saves the current size so that LoadSettingsFromRegistry can restore it the next time the
      // dialog opens.
      KmDialogsUtils.WriteBaseFontSizeInRegistry((double)this.GetValue(FontSizeAssist.BaseFontSizeProperty));
    }

    /// <summary>
    /// Событие вызывается после загрузки и прорисовки содержимого окна
    /// </summary>
    private void OnContentRendered(object sender, EventArgs e) {
      Focus();
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e) {
      // Set before the close starts, so OnDialogClosing skips the unsaved-changes prompt.
      IsClosedOnEnter = true;
      // When the window was opened with ShowDialog, setting DialogResult closes it and returns
      // true to the caller; a modeless window is closed directly.
      if (ComponentDispatcher.IsThreadModal) {
        DialogResult = true;
      } else
        Close();
    }

    #region Дерево объектов

    /// <summary>
    /// На изменения выделенного элемента дерева объектов, веделяем соответсвующий элемент в модели
    /// </summary>
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      if (e.OldValue != null) {
        var oldNode = e.OldValue as KmProjectionView_DialogViewModel.TreeNodeBase;
        oldNode?.Highlight(false, false);
      }
      if (e.NewValue != null) {
        var newNode = e.NewValue as KmProjectionView_DialogViewModel.TreeNodeBase;
        newNode?.Highlight(true, false);
        // Changed only when the new item is non-null; an item that is not a TreeNodeBase makes
        // SelectedNode null.
        m_ViewModel.SelectedNode = newNode;
      }
    }

    /// <summary>
    /// Обработка нажатия на кнопку сброса переопределений в дереве объектов
    /// </summary>
    private void ResetOverrideTreeButton_Click(object sender, RoutedEventArgs e) {
      var button = sender as Button;
      if (button == null)
        return;

      // The button takes the tree row's item as its DataContext; only ObjectViewModel rows are
      // reset, and other rows are ignored.
      var nodeObj = button.DataContext as KmProjectionView_DialogViewModel.ObjectViewModel;
      if (nodeObj != null) {
        m_ViewModel.ClearPropertiesOverride(nodeObj);
      }
    }


    #endregion


  }

}
