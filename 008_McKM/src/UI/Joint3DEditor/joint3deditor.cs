
/*
 * Hosts a single-instance WPF window that edits joint components, with a template library panel
 * and a script editor panel that can be shown or hidden. Static EditJoints either retargets the
 * open window or creates and shows a new one; OnLoaded records that window as EditorInstance and
 * subscribes to service and document events, and OnUnloaded reverses both steps. Document change
 * and undo/redo notifications are coalesced into one queued dispatcher call each, which refreshes
 * the view model and then restores the keyboard focus captured when a service operation began. The
 * script editor shows a popup of completions for the identifier typed before a dot, or on
 * Ctrl+Space, and the popup is driven from the keyboard and the mouse.
 */
using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

using Pelvira.Wpf;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.AttachedProperties;

using Monitor = System.Threading.Monitor;

using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Взаимодействие с Joint3DEditor.xaml
    /// </summary>
    public partial class Joint3DEditor : McWindow
    {

        #region Внутренние переменные и константы

        /// <summary>
        /// The one open editor, set in OnLoaded and cleared in OnUnloaded; EditJoints reuses it
        /// instead of opening a second window.
        /// </summary>
        private static Joint3DEditor EditorInstance = null;

        private const int CalculateExpressionTimeout = 750;

        /// <summary>
        /// Focus state captured in Joint3DService_OperationBegin and consumed, then reset, by
        /// DocumentChangesCompleted; at most one of _focusedElement and _focusedPropertyName is
        /// kept for a given operation.
        /// </summary>
        private bool _needRestoreFocus;
        private IInputElement _focusedElement;
        private string _focusedPropertyName;
        /// <summary>
        /// True while a DocumentChangesCompleted call is queued on the dispatcher; the three
        /// pending sets are the very instances passed to that call, so merging into them changes
        /// what it receives.
        /// </summary>
        private bool _documentChangesCompletedPending;
        private HashSet<McObjectId> _pendingAppendedObjectIds;
        private HashSet<McObjectId> _pendingChangedObjectIds;
        private HashSet<McObjectId> _pendingErasedObjectIds;
        /// <summary>
        /// True while an undo/redo refresh is queued, so repeated Undo/Redo events before it runs
        /// add no further calls.
        /// </summary>
        private bool _undoRedoPending;
        /// <summary>
        /// Set only during OnLoadFromRegistryStorage so the visibility callbacks update the view
        /// model but leave the window width alone.
        /// </summary>
        private bool _loadingFromRegistryStorage;

        #endregion

        #region Конструктор класса
        public Joint3DEditor()
        {
            InitializeComponent();
        }

        #endregion


        #region Видимость библиотеки шаблонов

        /// <summary>
        /// Default false; every change runs TemplateLibraryIsVisibleChanged, which copies the value
        /// to the view model and resizes the window.
        /// </summary>
        public static readonly DependencyProperty TemplateLibraryIsVisibleProperty = DependencyProperty.Register(nameof(TemplateLibraryIsVisible), typeof(bool), typeof(Joint3DEditor), new FrameworkPropertyMetadata(false, TemplateLibraryIsVisibleChanged));

        public bool TemplateLibraryIsVisible
        {
            get => (bool)GetValue(TemplateLibraryIsVisibleProperty);
            set => SetValue(TemplateLibraryIsVisibleProperty, value);
        }

        /// <summary>
        /// Widens or narrows the window by the panel's column plus its separator, so the other
        /// columns keep their width. On show it adds the columns' OriginWidth values, since hidden
        /// columns have no useful ActualWidth; on hide it subtracts their current ActualWidth.
        /// Example: a 600 wide window with a 200 column and a 5 separator becomes 805 when shown.
        /// </summary>
        private static void TemplateLibraryIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as Joint3DEditor;

            if (editor == null)
            {
                return;
            }

            var isVisible = (bool)e.NewValue;

            var vm = editor.DataContext as Joint3DEditorViewModel;

            if (vm != null)
            {
                vm.TemplateLibraryIsVisible = isVisible;
            }

            // The view model is updated first, so restored settings still reach it even though the
            // resize below is skipped.
            if (editor._loadingFromRegistryStorage)
            {
                return;
            }

            if (isVisible)
            {
                var widthIncrease = editor.TemplateLibraryColumnDefinition.OriginWidth.Value + editor.TemplateLibrarySeparatorColumnDefinition.OriginWidth.Value;
                editor.Width += widthIncrease;
            }
            else
            {
                var widthDecrease = editor.TemplateLibraryColumnDefinition.ActualWidth + editor.TemplateLibrarySeparatorColumnDefinition.ActualWidth;
                editor.Width -= widthDecrease;
            }
        }

        #endregion

        #region Видимость редактора скриптов

        /// <summary>
        /// Default false; each change runs ScriptEditorIsVisibleChanged, which works the same way
        /// as the template library callback.
        /// </summary>
        public static readonly DependencyProperty ScriptEditorIsVisibleProperty = DependencyProperty.Register(nameof(ScriptEditorIsVisible), typeof(bool), typeof(Joint3DEditor), new FrameworkPropertyMetadata(false, ScriptEditorIsVisibleChanged));

        public bool ScriptEditorIsVisible
        {
            get => (bool)GetValue(ScriptEditorIsVisibleProperty);
            set => SetValue(ScriptEditorIsVisibleProperty, value);
        }

        /// <summary>
        /// Same steps as TemplateLibraryIsVisibleChanged, applied to the script editor column and
        /// its separator.
        /// </summary>
        private static void ScriptEditorIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as Joint3DEditor;

            if (editor == null)
            {
                return;
            }

            var isVisible = (bool)e.NewValue;

            var vm = editor.DataContext as Joint3DEditorViewModel;

            if (vm != null)
            {
                vm.ScriptEditorIsVisible = isVisible;
            }

            if (editor._loadingFromRegistryStorage)
            {
                return;
            }

            if (isVisible)
            {
                var widthIncrease = editor.ScriptEditorColumnDefinition.OriginWidth.Value + editor.ScriptEditorSeparatorColumnDefinition.OriginWidth.Value;
                editor.Width += widthIncrease;
            }
            else
            {
                var widthDecrease = editor.ScriptEditorColumnDefinition.ActualWidth + editor.ScriptEditorSeparatorColumnDefinition.ActualWidth;
                editor.Width -= widthDecrease;
            }
        }

        #endregion

        #region Параметры окна оболочки

        /// <summary>
        /// Window size and location are persisted by the base window; panel visibility is kept
        /// separately through the registry storage handlers below.
        /// </summary>
        protected override WindowPersistedParameters PersistedParameters => WindowPersistedParameters.SizeAndLocation;

        #endregion

        #region Работа со свойством присоединенного текста RichTextBox

        /// <summary>
        /// Attached property that lets a binding set a RichTextBox's content as plain text; a
        /// change replaces the whole document.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Joint3DEditor), new PropertyMetadata(TextPropertyChanged));

        static readonly Regex ComponentIdentifierRegEx = new Regex(@"(?(_)(_*\w+)|([^\d\W]\w*))\.*", RegexOptions.Compiled);

        /// <summary>
        /// Ignores targets that are not a RichTextBox; a null value clears the document instead of
        /// leaving old text in place.
        /// </summary>
        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rtb = d as RichTextBox;

            if (rtb == null)
                return;

            var str = e.NewValue as string;

            if (str == null)
                str = string.Empty;

            var doc = rtb.Document;
            new TextRange(doc.ContentStart, doc.ContentEnd).Text = str;
        }

        /// <summary>
        /// Reads the whole document of the box as plain text; a null box gives null.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(RichTextBox))]
        public static string GetText(RichTextBox rtb)
        {
            if (rtb == null)
                return null;

            var doc = rtb.Document;
            return new TextRange(doc.ContentStart, doc.ContentEnd).Text;
        }
        /// <summary>
        /// Overwrites the whole document with text; a null box is ignored.
        /// </summary>
        public static void SetText(RichTextBox rtb, string text)
        {
            if (rtb == null)
                return;

            var doc = rtb.Document;
            new TextRange(doc.ContentStart, doc.ContentEnd).Text = text;
        }

        #endregion

        #region Методы вызова редактора

        /// <summary>
        /// Редактирование несвязанного узла
        /// </summary>
        /// <param name="jointId">Идентефикатор узла</param>
        public static Joint3DEditor EditJoint(McObjectId jointId)
        {
            // Wraps the single id in a list, so it follows every rule of EditJoints.
            return EditJoints(new List<McObjectId>() { jointId });
        }

        /// <summary>
        /// Редактирование одного или нескольких несвязанных узлов
        /// </summary>
        /// <param name="jointIds">Идентефикаторы данных узлов</param>
        public static Joint3DEditor EditJoints(ICollection<McObjectId> jointIds)
        {
            // Null or empty input opens nothing and returns null.
            if (jointIds == null || jointIds.Count == 0)
            {
                return null;
            }

            // With an editor already open, only its view model is retargeted and the same window
            // is returned; no new subscriptions are made.
            if (EditorInstance != null)
            {
                var vm = EditorInstance.DataContext as Joint3DEditorViewModel;

                if (vm != null)
                {
                    vm.SetJointsForEdit(jointIds);
                }

                return EditorInstance;
            }

            // The view model is built from the ids before the window exists. EditorInstance is not
            // set here but in OnLoaded, once the window has loaded.
            var editor = new Joint3DEditor()
            {
                DataContext = new Joint3DEditorViewModel(jointIds),
                ShowInTaskbar = false,
                ShowActivated = true
            };

            editor.RemoveMaxMinButtons();
            // Owned by the main application window, with no taskbar entry and no min/max buttons.
            editor.SetWin32Owner(McContext.MainWindowHandle);

            editor.Loaded += editor.OnLoaded;
            editor.Unloaded += editor.OnUnloaded;

            editor.Show();

            return editor;
        }

        #endregion

        #region Подписка на события загрузки библиотеки и состояния окна и восстановление элементов управления

        /// <summary>
        /// Only the first window to load becomes EditorInstance and subscribes to events; a later
        /// window that loads while one is recorded returns at once and receives no notifications.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (EditorInstance != null)
            {
                return;
            }
            else
            {
                EditorInstance = this;
            }


            (DataContext as Joint3DEditorViewModel).TemplateLibrary.BeginLoading(Dispatcher);

            // These handlers must be removed in OnUnloaded; the static events would otherwise keep
            // the closed window reachable and keep calling it.
            Joint3DService.OperationBegin += Joint3DService_OperationBegin;
            Joint3DService.OperationEnd += Joint3DService_OperationEnd;

            GlobalEvents.ChangesCompleted += GlobalEvents_ChangesCompleted;
            GlobalEvents.Redo += GlobalEvents_UndoRedo;
            GlobalEvents.Undo += GlobalEvents_UndoRedo;
        }

        /// <summary>
        /// Only the recorded instance unsubscribes and clears highlights, which mirrors the guard
        /// in OnLoaded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (EditorInstance != this)
            {
                return;
            }

            McObjectManager.UnhighlightAll();

            Joint3DService.OperationBegin -= Joint3DService_OperationBegin;
            Joint3DService.OperationEnd -= Joint3DService_OperationEnd;

            GlobalEvents.ChangesCompleted -= GlobalEvents_ChangesCompleted;
            GlobalEvents.Redo -= GlobalEvents_UndoRedo;
            GlobalEvents.Undo -= GlobalEvents_UndoRedo;

            EditorInstance = null;
        }

        /// <summary>
        /// Values are written as bool and read back in OnLoadFromRegistryStorage as strings.
        /// </summary>
        private void OnSaveToRegistryStorage(object sender, RegistryStorageOperationEventArgs e)
        {
            e.Storage[nameof(TemplateLibraryIsVisible)] = TemplateLibraryIsVisible;
            e.Storage[nameof(ScriptEditorIsVisible)] = ScriptEditorIsVisible;
        }

        /// <summary>
        /// An entry that is missing, not a string or not parseable as a bool leaves the current
        /// value unchanged. The flag is reset in finally so that a throw while applying values
        /// cannot leave width updates turned off.
        /// </summary>
        private void OnLoadFromRegistryStorage(object sender, RegistryStorageOperationEventArgs e)
        {
            _loadingFromRegistryStorage = true;

            try
            {
                if (e.Storage.ContainsKey(nameof(TemplateLibraryIsVisible)))
                {
                    var isVisible = false;

                    if (bool.TryParse(e.Storage[nameof(TemplateLibraryIsVisible)] as string, out isVisible))
                    {
                        TemplateLibraryIsVisible = isVisible;
                    }
                }

                if (e.Storage.ContainsKey(nameof(ScriptEditorIsVisible)))
                {
                    var isVisible = false;

                    if (bool.TryParse(e.Storage[nameof(ScriptEditorIsVisible)] as string, out isVisible))
                    {
                        ScriptEditorIsVisible = isVisible;
                    }
                }
            }
            finally
            {
                _loadingFromRegistryStorage = false;
            }
        }

        /// <summary>
        /// Runs before a joint service operation and records focus for DocumentChangesCompleted to
        /// restore afterwards.
        /// </summary>
        private void Joint3DService_OperationBegin(Joint3DServiceOperation operation)
        {
            _needRestoreFocus = IsKeyboardFocusWithin;

            _focusedElement = Keyboard.FocusedElement;

            // When focus sits inside a property list editor, the property name is kept instead of
            // the element, so focus can later go back to whichever list item carries that name
            // after the list is refreshed.
            if (_focusedElement != null)
            {
                var mcPropertyItemEditor = ((DependencyObject)_focusedElement).FindVisualParent<McPropertyListBoxItemEditor>();

                if (mcPropertyItemEditor != null)
                {
                    var propertyItemViewModel = mcPropertyItemEditor.DataContext as IPropertyItemViewModel;

                    if (propertyItemViewModel != null)
                    {
                        _focusedPropertyName = propertyItemViewModel.Name;
                        _focusedElement = null;
                    }
                }
            }

            // Looks up the enum member named by the operation and hides the window when that
            // member carries HideWindowAttribute; members without the attribute leave the window
            // visible.
            var fieldInfos = typeof(Joint3DServiceOperation).GetMember(operation.ToString());

            if (fieldInfos != null && fieldInfos.Length > 0)
            {
                var attrs = fieldInfos[0].GetCustomAttributes(typeof(HideWindowAttribute), true);

                if (attrs != null && attrs.Length > 0)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Shows a window hidden by OperationBegin whether or not the operation succeeded.
        /// </summary>
        private void Joint3DService_OperationEnd(Joint3DServiceOperation operation, bool operationSucceeded)
        {
            if (!IsVisible)
            {
                Show();
            }

            // A successful MakeTemplate adds a template, so the library is reloaded to list it.
            if (operation == Joint3DServiceOperation.MakeTemplate & operationSucceeded)
            {
                (DataContext as Joint3DEditorViewModel).TemplateLibrary.BeginLoading(Dispatcher);
            }
        }

        /// <summary>
        /// Notifications are coalesced. While a DocumentChangesCompleted call is still queued,
        /// the id sets of later notifications are merged into the queued call.
        /// </summary>
        private void GlobalEvents_ChangesCompleted(object sender, ChangesEventsArgs e)
        {
            // Sorts the notified ids into three sets. Erased ids are kept only when
            // IdHostTopDoc.IsNull, while appended and changed ids need it to be non-null. An id
            // that is both appended and changed goes only into the appended set.
            try
            {
                var erasedObjectIds = new HashSet<McObjectId>();

                foreach (var objectId in e.getErased())
                {
                    if (objectId.IdHostTopDoc.IsNull && !erasedObjectIds.Contains(objectId))
                    {
                        erasedObjectIds.Add(objectId);
                    }
                }

                var appendedObjectIds = new HashSet<McObjectId>();

                foreach (var objectId in e.getAppended())
                {
                    if (!objectId.IdHostTopDoc.IsNull && !appendedObjectIds.Contains(objectId))
                    {
                        appendedObjectIds.Add(objectId);
                    }
                }

                var changedObjectIds = new HashSet<McObjectId>();

                foreach (var objectId in e.getChanged())
                {
                    if (!objectId.IdHostTopDoc.IsNull && !appendedObjectIds.Contains(objectId) && !changedObjectIds.Contains(objectId))
                    {
                        changedObjectIds.Add(objectId);
                    }
                }

                // A call is already queued: this notification's ids are merged into the sets that
                // call will receive, and nothing new is queued.
                if (_documentChangesCompletedPending)
                {
                    _pendingAppendedObjectIds.UnionWith(appendedObjectIds);
                    _pendingChangedObjectIds.UnionWith(changedObjectIds);
                    _pendingErasedObjectIds.UnionWith(erasedObjectIds);
                    return;
                }

                var dispOp = Dispatcher.BeginInvoke(new Action<HashSet<McObjectId>, HashSet<McObjectId>, HashSet<McObjectId>>(DocumentChangesCompleted), appendedObjectIds, changedObjectIds, erasedObjectIds);

                // The flag is set only while the queued call has not yet run, so a call that
                // already completed cannot leave later notifications merging into sets nobody
                // reads.
                if (dispOp != null && dispOp.Status == DispatcherOperationStatus.Pending)
                {
                    _pendingAppendedObjectIds = appendedObjectIds;
                    _pendingChangedObjectIds = changedObjectIds;
                    _pendingErasedObjectIds = erasedObjectIds;
                    _documentChangesCompletedPending = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to debug output and not rethrown, so a failure here does
                // not propagate out of the global event.
                McContext.DebugOutputMessage(ex);
            }
        }

        private void DocumentChangesCompleted(HashSet<McObjectId> appendedObjectIds, HashSet<McObjectId> changedObjectIds, HashSet<McObjectId> erasedObjectIds)
        {
            // Cleared before the update, so notifications raised during it queue a fresh call
            // rather than merging into sets already being consumed.
            _documentChangesCompletedPending = false;

            var vm = DataContext as Joint3DEditorViewModel;

            if (vm == null)
            {
                return;
            }

            vm.DocumentChangesCompleted(appendedObjectIds, changedObjectIds, erasedObjectIds);

            // Focus is restored in order: the window, then the exact element, then a property list
            // item by name; each piece of saved state is cleared once used.
            if (_needRestoreFocus)
            {
                Focus();
                _needRestoreFocus = false;
            }

            if (_focusedElement != null)
            {
                Keyboard.Focus(_focusedElement);
                _focusedElement = null;
            }

            if (_focusedPropertyName != null)
            {
                var listBox = StructureItemContent.FindVisualChild<McPropertyListBox>();

                if (listBox != null)
                {
                    // Forces layout so the refreshed list has generated its item containers before
                    // they are searched by property name.
                    listBox.UpdateLayout();

                    var item = listBox.FindVisualChild<McPropertyListBoxItem>(item0 =>
                    {
                        var ipvm = item0.DataContext as IPropertyItemViewModel;
                        return (ipvm != null && _focusedPropertyName == ipvm.Name);
                    });

                    if (item != null)
                    {
                        item.Focus();
                        Keyboard.Focus(item);
                    }
                }

                _focusedPropertyName = null;
            }
        }

        /// <summary>Обработчик события Redo и Undo глобального обработчика событий</summary>
        private void GlobalEvents_UndoRedo(object sender, EventArgs e)
        {
            if (_undoRedoPending)
            {
                return;
            }

            Action action = () =>
            {
                // Reset first, so an undo or redo raised during the refresh queues another one.
                _undoRedoPending = false;

                var vm = DataContext as Joint3DEditorViewModel;

                if (vm == null)
                {
                    return;
                }

                vm.JointStructure.Update();
                vm.ScriptEditor.Update();
            };

            var dispOp = Dispatcher.BeginInvoke(action);

            if (dispOp != null && dispOp.Status == DispatcherOperationStatus.Pending)
            {
                _undoRedoPending = true;
            }
        }

        #endregion


        #region Обработчики событий команды изменения квалификаторов поддеревьев

        /// <summary>Фильтр команды ChangeQualifierRoutedCommand</summary>
        private void ChangeQualifierRoutedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var item = e.OriginalSource as McTreeViewItem;

            if (item == null)
            {
                var origObj = e.OriginalSource as DependencyObject;

                if (origObj != null)
                {
                    item = origObj.FindVisualParent<McTreeViewItem>();
                }
            }

            if (item != null)
            {
                e.CanExecute = item.DataContext is Joint3DComponentViewModel;
            }

            e.Handled = true;
        }

        /// <summary>Обработчик события выполнения команды ChangeQualifierRoutedCommand</summary>
        private void ChangeQualifierRoutedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.OriginalSource as McTreeViewItem;

            if (item == null)
            {
                var origObj = e.OriginalSource as DependencyObject;

                if (origObj != null)
                {
                    item = origObj.FindVisualParent<McTreeViewItem>();
                }
            }

            if (item != null)
            {
                item.BeginEdit();
            }

            e.Handled = true;
        }

        /// <summary>Обработчик события Opening редактора внутреннего представления TreeView</summary>
        private void TreeViewItemEditor_Opening(object sender, InPlaceEditorOpeningEventArgs e)
        {
            e.CanOpen = false;

            var container = ((McTreeViewItemEditor)sender).ItemContainer;

            if (container == null)
            {
                return;
            }

            var item = container.GetItem();

            if (!(item is Joint3DComponentViewModel))
            {
                return;
            }

            if (JointStructureTree.IsKeyboardFocusWithin)
            {
                e.CanOpen = true;
            }
        }

        /// <summary>Обработчик события Opened редактора внутреннего представления TreeView</summary>
        private void TreeViewItemEditor_Opened(object sender, EventArgs e)
        {
            var textBox = ((McTreeViewItemEditor)sender).ActualContent as TextBox;

            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>Обработчик события Closing редактора внутреннего представления TreeView</summary>
        private void TreeViewItemEditor_Closing(object sender, InPlaceEditorClosingEventArgs e)
        {
            var itemEditor = (McTreeViewItemEditor)sender;

            if (!itemEditor.NeedCommitChanges)
            {
                return;
            }

            var textBox = itemEditor.ActualContent as TextBox;

            if (textBox == null)
            {
                return;
            }

            var text = textBox.Text;

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var item = itemEditor.ItemContainer.GetItem() as Joint3DComponentViewModel;

            if (item == null)
            {
                return;
            }

            if (item.Qualifier == text)
            {
                return;
            }

            // Walks the Parent chain up to the enclosing joint, whose JointId the service call
            // needs.
            Joint3DStructureItemViewModel parent = item;

            while (!(parent is Joint3DViewModel) && parent != null)
            {
                parent = parent.Parent as Joint3DStructureItemViewModel;
            }

            if (parent == null)
            {
                return;
            }

            Joint3DService.SetComponentQualifier((parent as Joint3DViewModel).JointId, item.Qualifier, text);
        }

        #endregion

        #region Переключение видимости библиотеки элементов и скриптов

        private void ToggleTemplateLibrary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TemplateLibraryIsVisible = !TemplateLibraryIsVisible;
        }

        private void ToggleScriptEditor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ScriptEditorIsVisible = !ScriptEditorIsVisible;
        }

        #endregion

        #region Реализация работы интеллектуального выбора элементов в редакторе скриптов

        /// <summary>
        /// Win32 call that returns the caret position in client coordinates of the window that owns
        /// the caret; the assistant popup is placed from it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetCaretPos(out System.Drawing.Point oint);

        /// <summary>
        /// Only the last change is inspected, and only insertions open the assistant; deletions
        /// never do.
        /// </summary>
        private void ScriptEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textChanges = e.Changes;

            if (textChanges.Count != 0)
            {
                var change = textChanges.Last();

                if (change.AddedLength > 0)
                {
                    TryShowScriptEditorContextAssistant(false);
                }
            }
        }

        /// <summary>
        /// Works only with an empty selection. Reads the text of the run before the caret; if it
        /// ends with a dot, the letters and digits right before the dot form the qualifier.
        /// Example: "x = Plate1." has length 11, the backward scan stops at the space at index 3,
        /// so prevIdx is 4 and Substring(4, 6) gives "Plate1". When no letter or digit comes before
        /// the dot the qualifier is empty and nothing opens. Without a dot, only a forced call
        /// (Ctrl+Space) goes on, with an empty qualifier.
        /// </summary>
        private void TryShowScriptEditorContextAssistant(bool bForced)
        {
            var vm = DataContext as Joint3DEditorViewModel;

            if (vm == null)
            {
                return;
            }

            var selection = ScriptEditor.Selection;

            if (!selection.IsEmpty)
            {
                return;
            }

            string qualifier = null;

            var lineText = selection.Start.GetTextInRun(LogicalDirection.Backward);

            if (!string.IsNullOrEmpty(lineText) && lineText.EndsWith("."))
            {
                var startIdx = lineText.Length;
                var prevIdx = startIdx - 1;

                for (var i = startIdx - 2; i >= 0; i--)
                {
                    if (!char.IsLetterOrDigit(lineText, i))
                    {
                        break;
                    }

                    prevIdx = i;
                }

                qualifier = lineText.Substring(prevIdx, startIdx - prevIdx - 1);

                if (string.IsNullOrEmpty(qualifier))
                {
                    return;
                }
            }
            else if (bForced)
            {
                qualifier = string.Empty;
            }

            // The popup opens only when the qualifier yields at least one item, with the first
            // item preselected.
            if (qualifier != null)
            {
                var contextAssistant = vm.ScriptEditor.ContextAssistant;

                contextAssistant.SetActiveQualifier(qualifier);

                if (contextAssistant.Items.Count > 0)
                {
                    System.Drawing.Point location;
                    GetCaretPos(out location);

                    var converter = new LengthConverter();

                    // Turns the point font size into device-independent units, so a 12pt font
                    // gives a rectangle 16 high; with Bottom placement the popup appears below the
                    // caret line.
                    double fontHeight = (double)converter.ConvertFromString(ScriptEditor.FontSize + "pt");
                    
                    ScriptEditorContextAssistant.PlacementRectangle = new Rect(location.X, location.Y, 10, fontHeight);                    

                    ScriptEditorContextAssistant.Placement = PlacementMode.Bottom;
                    // StaysOpen false lets a click outside the popup close it.
                    ScriptEditorContextAssistant.StaysOpen = false;
                    ScriptEditorContextAssistantList.SelectedIndex = 0;
                    ScriptEditorContextAssistant.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// With the popup closed, only Ctrl+Space is handled, and it opens the assistant in forced
        /// mode. With it open, Down and Up move the selection with wrap-around, Escape closes,
        /// Enter inserts the selected item, and these four keys are marked handled so the editor
        /// ignores them.
        /// </summary>
        private void ScriptEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!ScriptEditorContextAssistant.IsOpen)
            {
               if (e.Key == Key.Space)
               {
                  if(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                  {
                        TryShowScriptEditorContextAssistant(true);
                        e.Handled = true;
                  }
               }

               return;
            }

            switch (e.Key)
            {
                case Key.Down:
                    {
                        var index = ScriptEditorContextAssistantList.SelectedIndex;

                        if (index < 0)
                        {
                            index = 0;
                        }
                        else
                        {
                            // Moving past the last item wraps to the first: with 3 items and index
                            // 2 selected, Down gives 3, which becomes 0.
                            index++;
                        }

                        if (index >= ScriptEditorContextAssistantList.Items.Count)
                        {
                            index = 0;
                        }

                        ScriptEditorContextAssistantList.SelectedIndex = index;
                        ScriptEditorContextAssistantList.ScrollIntoView(ScriptEditorContextAssistantList.SelectedItem);
                    }
                    break;

                case Key.Up:
                    {
                        var index = ScriptEditorContextAssistantList.SelectedIndex;

                        if (index < 0)
                        {
                            index = 0;
                        }
                        else
                        {
                            // Moving above the first item wraps to the last: with 3 items and
                            // index 0 selected, Up gives -1, which becomes 2.
                            index--;
                        }

                        if (index < 0)
                        {
                            index = ScriptEditorContextAssistantList.Items.Count - 1;
                        }

                        ScriptEditorContextAssistantList.SelectedIndex = index;

                        ScriptEditorContextAssistantList.ScrollIntoView(ScriptEditorContextAssistantList.SelectedItem);
                    }
                    break;

                case Key.Escape:
                    ScriptEditorContextAssistant.IsOpen = false;
                    break;

                case Key.Enter:
                    AcceptAssistance();
                    break;

                // Any other key closes the popup and returns without setting Handled, so the key
                // still reaches the script editor as typed input.
                default:
                    ScriptEditorContextAssistant.IsOpen = false;
                    return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Inserts the selected item's text at the caret, moves the caret to its end, and closes
        /// the popup; when nothing is selected it only closes.
        /// </summary>
        private void AcceptAssistance()
        {
            var item = ScriptEditorContextAssistantList.SelectedItem as ScriptEditorItemViewModel;

            if (item != null)
            {
                var selection = ScriptEditor.Selection;
                selection.Text = item.TextToInsert;
                selection.Select(selection.End, selection.End);
            }

            ScriptEditorContextAssistant.IsOpen = false;
        }

        /// <summary>
        /// Left press selects the item under the pointer; MouseUp on a selected item then inserts
        /// it, so a single click accepts.
        /// </summary>
        private void ScriptEditorAssistantListItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var d = sender as DependencyObject;

            if (d != null)
            {
                var lvItem = d.FindVisualParent<ListBoxItem>();

                if (lvItem != null)
                {
                    lvItem.IsSelected = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Accepts only when the item under the pointer is selected, which means a press that
        /// started elsewhere and ends here still accepts only if MouseMove selected it.
        /// </summary>
        private void ScriptEditorAssistantListItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var d = sender as DependencyObject;

            if (d != null)
            {
                var lvItem = d.FindVisualParent<ListBoxItem>();

                if (lvItem != null && lvItem.IsSelected)
                {
                    AcceptAssistance();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// While the left button is held, the item under the pointer becomes selected, so dragging
        /// across the list and releasing picks the item released on.
        /// </summary>
        private void ScriptEditorAssistantListItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var d = sender as DependencyObject;

                if (d != null)
                {
                    var lvItem = d.FindVisualParent<ListBoxItem>();

                    if (lvItem != null)
                    {
                        lvItem.IsSelected = true;
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion
    }
}
