/*
 * Hosts a WPF panel that edits a tree of checking rules for the active drawing document. It runs
 * each enabled rule through McBimAccess.CheckModel and shows the returned reports, with links back
 * to model objects. On document activation, the rule tree and the reports are loaded from two
 * binary records of the document into the shared IfcDocRep; saving or running a check writes them
 * back in the same versioned McStream format. Tree buttons, drag and drop, check boxes and combo
 * boxes change JsRuleQuery objects in place and call Initializer.SetDocumentChangedByCheckIMPanel.
 * The IfcDocRep count of enabled non-folder rules decides whether the start button is enabled, and
 * selections in the report lists become GlobalId lists that the IFC panel selects in the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using DalmeDex.IfcWpf;
using Microsoft.Win32;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Newtonsoft.Json;
using McBimChecking;
using McBimChecking.C3DNetWrapper.CheckReport;
using Pelvira.Bim;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace DalmeDex.CheckIM
{
    public partial class CheckIMWindow : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Win32 message that a window receives when the dialog manager asks which keys the control
        /// wants to process itself; ChildHwndSourceHook answers it.
        /// </summary>
        private readonly int WM_GETDLGCODE = 0x0087;
        private readonly int WM_ERASEBKGND = 0x0014;
        /// <summary>
        /// Window source hosting this control, looked up on the first Loaded; the message hook is
        /// attached to it on Loaded and detached on Unloaded.
        /// </summary>
        private System.Windows.Interop.HwndSource m_hwndSource;
        private System.Windows.Forms.UserControl m_panelWrapper;
        /// <summary>
        /// Last non-null active document seen on activation; it is the target for reading and
        /// writing the rule and report records and for model queries during a check run.
        /// </summary>
        private McDocument m_activeDoc;
        private IfcDocRep m_activeDocRep;
        /// <summary>
        /// List view that most recently got focus; resolve toggles and the F key act on its
        /// selected entries, and ListView_GotFocus clears its selection when another list takes
        /// focus.
        /// </summary>
        private ListView m_lastFocusedListView;
        /// <summary>
        /// Rule just created by ButtonRuleAdd_Click; TextBoxName_Loaded focuses the name box of
        /// exactly this rule once and then resets the field to null.
        /// </summary>
        private JsRuleQuery createdJsRuleQuery;
        /// <summary>
        /// Scroll viewer of the rule tree, captured from the first ScrollChanged event and kept
        /// afterwards; TreeViewItem_SizeChanged reads its vertical scroll bar visibility.
        /// </summary>
        private ScrollViewer m_treeViewScrollViewer;
        /// <summary>
        /// Text control edited last; after a DocumentChanged command ends, keyboard focus is
        /// returned to it.
        /// </summary>
        private Control m_lastKeyboardFocusedControl;
        /// <summary>
        /// True only while GlobalEvents_ActivateDocument rebuilds state for a known document; its
        /// finally block resets it, and IsDocumentActivationInProgress exposes it.
        /// </summary>
        private bool m_isDocumentActivationInProgress;
        /// <summary>
        /// Pointer position, relative to the window, where the left button went down in the tree; a
        /// drag starts only after the pointer moves past the system drag distance from it.
        /// </summary>
        private Point m_startDragPoint;
        /// <summary>
        /// Rule or folder being dragged, or null; TreeView_PreviewMouseMove sets it, and it is
        /// cleared on mouse up or when the pointer leaves the tree.
        /// </summary>
        private JsRuleQuery m_jsRQDragged;
        /// <summary>
        /// Check-type templates keyed by SysName and filled once in the constructor; the type combo
        /// box, its tooltip and the numeric sort of the Output column look types up here.
        /// </summary>
        private Dictionary<string, JsRuleQueryTemplate> m_checkingRulesTemplateMapping = new Dictionary<string, JsRuleQueryTemplate>();
        /// <summary>
        /// Maps the IFC type names shown in the left and right type combo boxes to
        /// IfcCommonTypeName values. The rule's ObjectIfcTypesLeft and ObjectIfcTypesRight store
        /// the keys. The values are matched against loaded IFC file paths when a check runs. The
        /// enumeration order of the keys fixes the order of names in the combo box summary text.
        /// </summary>
        private Dictionary<string, string> m_ifcTypesForComboBoxes = new Dictionary<string, string>()
        {
            { "Project",            IfcCommonTypeName.IfcProject },
            { "Site",               IfcCommonTypeName.IfcSite },
            { "Building",           IfcCommonTypeName.IfcBuilding },
            { "BuildingStorey",     IfcCommonTypeName.IfcStorey },
            { "Space",              IfcCommonTypeName.Space },
            { "Column",             IfcCommonTypeName.Column },
            { "Door",               IfcCommonTypeName.Door },
            { "Roof",               IfcCommonTypeName.Roof },
            { "Slab",               IfcCommonTypeName.Slab },
            { "Stair",              IfcCommonTypeName.Stair },
            { "Wall",               IfcCommonTypeName.Wall },
            { "Window",             IfcCommonTypeName.Window },
        };

        public System.Windows.Forms.UserControl PanelWrapper => m_panelWrapper;

        public IfcDocRep ActiveDocRep
        {
            get => m_activeDocRep;
            set => m_activeDocRep = value;
        }

        public Dictionary<string, JsRuleQueryTemplate> CheckingRulesTemplateMapping => m_checkingRulesTemplateMapping;

        public Dictionary<string, string> IfcTypesForComboBoxes => m_ifcTypesForComboBoxes;

        public bool IsDocumentActivationInProgress => m_isDocumentActivationInProgress;

        public CheckIMWindow(System.Windows.Forms.UserControl panelWrapper)
        {
            InitializeComponent();
            m_panelWrapper = panelWrapper;

            Loaded += CheckIMWindow_Loaded;
            Unloaded += CheckIMWindow_Unloaded;
            // Activation, save and command-end events drive loading, persisting and refocusing for
            // whichever document is active.
            GlobalEvents.ActivateDocument += GlobalEvents_ActivateDocument;
            GlobalEvents.SaveDocument += GlobalEvents_SaveDocument;
            GlobalEvents.CommandEnded += GlobalEvents_CommandEnded;

            McBimAccess access = McDynamicBimAccess.GetAccess();
            if (access != null)
            {
                // Templates arrive as a JSON array and each one is keyed by its SysName. A
                // repeated SysName makes Dictionary.Add throw, and nothing in the constructor
                // catches it. A null deserialization result leaves the mapping empty.
                var jsVersCheckList = JsonConvert.DeserializeObject<List<JsRuleQueryTemplate>>(access.GetIfcCheckingRulesTemplate());
                if (jsVersCheckList != null)
                {
                    foreach (var templateRule in jsVersCheckList)
                    {
                        CheckingRulesTemplateMapping.Add(templateRule.SysName, templateRule);
                    }
                }
            }
        }

        private void GlobalEvents_ActivateDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                if (McDynamicBimAccess.GetAccess() == null)
                {
                    return;
                }

                McDocument activeDoc = McDocument.ActiveDocument;
                if (activeDoc != null && !activeDoc.ID.IsNull)
                {
                    // A null active document, or one with a null ID, leaves m_activeDoc pointing
                    // at the previously active one.
                    m_activeDoc = activeDoc;
                }
                if (Initializer.DocReps.ContainsKey(m_activeDoc.ID))
                {
                    m_isDocumentActivationInProgress = true;
                    IfcDocRep docRepForActiveDoc = Initializer.DocReps[m_activeDoc.ID];
                    ActiveDocRep = docRepForActiveDoc;
                    bool isDocumentActivationFirstTime = false;
                    // On the first activation of a doc rep, RunActivateDocumentActions runs for
                    // it, and further down the enabled-rule counter is built from
                    // CheckIMRulesDict.
                    if (!ActiveDocRep.IsActivated)
                    {
                        isDocumentActivationFirstTime = true;
                        Initializer.IfcPanelInstance.RunActivateDocumentActions(ActiveDocRep.Id);
                    }
                    // Rules and reports are reloaded from the document unless the rep already
                    // holds exactly one top-level folder; in that case the in-memory tree and
                    // reports from an earlier activation are reused untouched.
                    if (ActiveDocRep.CheckIMRules.Count != 1 || ActiveDocRep.CheckIMRules.First().IsFolder == false)
                    {
                        ActiveDocRep.CheckIMRules.Clear();
                        ActiveDocRep.CheckIMRulesDict.Clear();
                        ActiveDocRep.CheckIMReportsDict.Clear();
                        string storageRules = null;
                        // The record is a versioned McStream block holding one JSON string; the
                        // version numbers are read but not compared, and any failed read leaves
                        // the rule list empty.
                        byte[] rawDataRules = activeDoc.ReadBynaryData("IfcCheckModelRulesScriptStorage");
                        if (rawDataRules != null)
                        {
                            McStream mcStreamRules = McStream.FromRawData(rawDataRules);
                            if (mcStreamRules != null)
                            {
                                short nVersionMajorRules = 0;
                                short nVersionMinorRules = 0;
                                string paramsRules;
                                if (mcStreamRules.ReadVersionBlockStart(out nVersionMajorRules, out nVersionMinorRules) &&
                                    mcStreamRules.GetString(out paramsRules) &&
                                    mcStreamRules.ReadVersionBlockEnd())
                                {
                                    storageRules = paramsRules;

                                    if (storageRules != null)
                                    {
                                        var jsRuleRoot = JsonConvert.DeserializeObject<JsRuleRoot>(storageRules);
                                        // A stored root is accepted only if it has exactly one
                                        // top-level folder; AssignRulesParents then registers that
                                        // folder and all its descendants in CheckIMRulesDict and
                                        // links each child to its parent.
                                        if (jsRuleRoot != null && jsRuleRoot.rules != null && jsRuleRoot.rules.Count() == 1 && jsRuleRoot.rules.First().IsFolder)
                                        {
                                            ActiveDocRep.CheckIMRules.Add(jsRuleRoot.rules.First());
                                            AssignRulesParents(jsRuleRoot.rules);
                                        }
                                    }
                                }
                            }
                        }
                        // When no usable stored tree exists, a fresh root folder becomes the
                        // single top-level item, so new folders and rules always have a place to
                        // go.
                        if (!ActiveDocRep.CheckIMRules.Any())
                        {
                            var jsRuleParent = new JsRuleQuery()
                            {
                                Name = "Все правила",
                                IsFolder = true,
                            };
                            ActiveDocRep.CheckIMRules.Add(jsRuleParent);
                            ActiveDocRep.CheckIMRulesDict.Add(jsRuleParent.Guid, jsRuleParent);
                        }

                        string storageReports = null;
                        // Reports are stored as a JSON object that maps each rule Guid to its
                        // JsReport, the same shape WriteReportsToDocument produces.
                        byte[] rawDataReports = activeDoc.ReadBynaryData("IfcCheckModelReportsStorage");
                        if (rawDataReports != null)
                        {
                            McStream mcStreamReports = McStream.FromRawData(rawDataReports);
                            if (mcStreamReports != null)
                            {
                                short nVersionMajorReports = 0;
                                short nVersionMinorReports = 0;
                                string paramsReports;
                                if (mcStreamReports.ReadVersionBlockStart(out nVersionMajorReports, out nVersionMinorReports) &&
                                    mcStreamReports.GetString(out paramsReports) &&
                                    mcStreamReports.ReadVersionBlockEnd())
                                {
                                    storageReports = paramsReports;

                                    //// Вариант работы с отчетом - как с объектным графом.
                                    if (storageReports != null)
                                    {
                                        var reports = JsonConvert.DeserializeObject<Dictionary<Guid, JsReport>>(storageReports);
                                        if (reports != null)
                                        {
                                            foreach (var keyValue in reports)
                                            {
                                                ActiveDocRep.CheckIMReportsDict.Add(keyValue.Key, keyValue.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Setting ItemsSource to null first forces the tree to regenerate its items
                    // even when the same collection instance is assigned again.
                    treeView.ItemsSource = null;
                    // The tree is bound only when the rep holds a single root folder; otherwise
                    // ItemsSource stays null, and later handlers that cast ItemsSource see null.
                    treeView.ItemsSource = ActiveDocRep.CheckIMRules.Count == 1 && ActiveDocRep.CheckIMRules.First().IsFolder ? ActiveDocRep.CheckIMRules : null;

                    // Counting only on the first activation keeps repeat activations from adding
                    // to the counter again; rule add, delete and import keep it up to date in
                    // between.
                    if (isDocumentActivationFirstTime)
                    {
                        foreach (var rule in ActiveDocRep.CheckIMRulesDict.Values)
                        {
                            if (!rule.IsFolder && rule.IsEnabled)
                            {
                                ActiveDocRep.CheckIMNotFolderEnabledRulesCount++;
                            }
                        }
                    }
                    // Start is enabled only when at least one enabled non-folder rule exists; the
                    // other tree buttons become available once a known document is active.
                    CheckIMButtonStateProvider.ButtonState.ButtonStartEnabled = ActiveDocRep.CheckIMNotFolderEnabledRulesCount > 0;
                    CheckIMButtonStateProvider.ButtonState.ButtonFolderAddEnabled = true;
                    CheckIMButtonStateProvider.ButtonState.ButtonRuleAddEnabled = true;
                    CheckIMButtonStateProvider.ButtonState.ButtonImportRulesEnabled = true;
                    CheckIMButtonStateProvider.ButtonState.ButtonExportRulesEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so a broken record does not stop document
                // activation.
                McContext.DebugOutputMessage(ex);
            }
            finally
            {
                m_isDocumentActivationInProgress = false;
            }
        }

        /// <summary>
        /// Persists the current rule tree and reports into the document when it is saved, then
        /// clears the rep's IsDocumentChangedByCheckIMPanel flag.
        /// </summary>
        private void GlobalEvents_SaveDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                WriteRulesToDocument();
                WriteReportsToDocument();
                if (ActiveDocRep != null)
                {
                    ActiveDocRep.IsDocumentChangedByCheckIMPanel = false;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Only the command name DocumentChanged counts, compared case-insensitively, and only once
        /// a text control has been edited. Focus is set through BeginInvoke at Loaded priority, so
        /// it runs after the pending layout work and not inside this event.
        /// </summary>
        private void GlobalEvents_CommandEnded(object sender, StringEventArgs e)
        {
            try
            {
                if (e.Value != null && e.Value.ToLower() == "DocumentChanged".ToLower() && m_lastKeyboardFocusedControl != null)
                {
                    //// Данный код реализует установку фокуса на элемент WPF, когда происходит смена активного дракторного документа с закрытием диалогового окна проверки 'ифц'. 
                    Dispatcher.BeginInvoke(
                    new Action(() => 
                    { 
                        System.Windows.Input.Keyboard.Focus(m_lastKeyboardFocusedControl); 
                    }), 
                    System.Windows.Threading.DispatcherPriority.Loaded);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Hooks the host window's message loop so that ChildHwndSourceHook can claim keyboard
        /// input for this panel; the source is looked up once and kept until Unloaded.
        /// </summary>
        private void CheckIMWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_hwndSource == null)
            {
                m_hwndSource = (HwndSource)PresentationSource.FromVisual(sender as System.Windows.Media.Visual);
            }
            if (m_hwndSource != null)
            {
                m_hwndSource.AddHook(new HwndSourceHook(ChildHwndSourceHook));
            }

            Dispatcher.Invoke(new System.Action(() =>
            {
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Detaching with a new delegate works because delegates over the same method and target
        /// compare equal; the source is then dropped, so the next Loaded looks it up again.
        /// </summary>
        private void CheckIMWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_hwndSource != null)
            {
                m_hwndSource.RemoveHook(new HwndSourceHook(ChildHwndSourceHook));
            }
            m_hwndSource = null;
        }

        /// <summary>
        /// Subset of the Win32 DLGC_* return flags for WM_GETDLGCODE; they are combined with
        /// bitwise OR.
        /// </summary>
        [Flags]
        private enum m_DLGCODE : uint
        {
            None = 0,
            DLGC_WANTARROWS = 0x0001, /* Control wants arrow keys         */
            DLGC_WANTTAB = 0x0002, /* Control wants tab keys           */
            DLGC_WANTALLKEYS = 0x0004, /* Control wants all keys           */
            DLGC_HASSETSEL = 0x0008, /* Understands EM_SETSEL message    */
            DLGC_WANTCHARS = 0x0080, /* Want WM_CHAR messages            */
        }

        /// <summary>
        /// While keyboard focus is inside this panel, WM_GETDLGCODE is answered with the arrows,
        /// all-keys, set-selection and character flags, 0x1 | 0x4 | 0x8 | 0x80 = 0x8D, so the host
        /// dialog does not take keys meant for the WPF controls. Every other message, and this one
        /// without focus inside, returns zero with handled left false, which keeps default
        /// processing.
        /// </summary>
        private IntPtr ChildHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETDLGCODE)
            {
                //// Обработка всего содержимого ЗСК-панели.
                if (IsKeyboardFocusWithin)
                {
                    handled = true;
                    return new IntPtr((uint)(m_DLGCODE.DLGC_WANTARROWS | m_DLGCODE.DLGC_WANTALLKEYS | m_DLGCODE.DLGC_HASSETSEL | m_DLGCODE.DLGC_WANTCHARS));
                }
            }
            return IntPtr.Zero;
        }

        #region Кнопки работы с деревом
        /// <summary>
        /// Adds a new folder: a selected folder receives it as a child, a selected rule passes it
        /// to its own parent, and with no selection it goes under the single root folder of the
        /// bound collection.
        /// </summary>
        private void ButtonFolderAdd_Click(object sender, RoutedEventArgs e)
        {
            var jsRuleQuery = new JsRuleQuery() { IsFolder = true, };

            if (treeView.SelectedItem is JsRuleQuery)
            {
                var jsRSelectedRuleOrFolder = (JsRuleQuery)treeView.SelectedItem;
                var jsRQTarget = jsRSelectedRuleOrFolder.IsFolder ? (JsRuleQuery)treeView.SelectedItem : jsRSelectedRuleOrFolder.Parent;
                if (jsRQTarget != null)
                {
                    InsertRuleOrFolder(jsRuleQuery, jsRQTarget);
                    // Expands the selected item, which is the target itself when a folder was
                    // selected.
                    jsRSelectedRuleOrFolder.IsExpanded = true;
                }
            }
            else if (treeView.ItemsSource is ObservableCollection<JsRuleQuery>)
            {
                var rules = (ObservableCollection<JsRuleQuery>)treeView.ItemsSource;
                if (rules.Count == 1)
                {
                    var jsRQTarget = rules.First();
                    InsertRuleOrFolder(jsRuleQuery, jsRQTarget);
                    jsRQTarget.IsExpanded = true;
                }
            }
            jsRuleQuery.IsSelected = true;

            Initializer.SetDocumentChangedByCheckIMPanel();

            // Edit mode is switched on in a queued dispatcher operation that runs after this
            // handler returns, so the rename box appears for the newly inserted and selected
            // folder.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                jsRuleQuery.IsFolderEditMode = true;
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private void ButtonFolderRename_Click(object sender, RoutedEventArgs e)
        {
            BeginFolderRename();
        }

        /// <summary>
        /// Creates a rule, registers it in CheckIMRulesDict under its Guid, and places it the same
        /// way ButtonFolderAdd_Click places folders: into the selected folder, into the selected
        /// rule's parent, or under the single root.
        /// </summary>
        private void ButtonRuleAdd_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveDocRep == null)
            {
                return;
            }

            var jsRuleQuery = new JsRuleQuery();
            // Kept so that TextBoxName_Loaded can focus this rule's name box once its template
            // loads.
            createdJsRuleQuery = jsRuleQuery;
            if (!ActiveDocRep.CheckIMRulesDict.ContainsKey(jsRuleQuery.Guid))
            {
                ActiveDocRep.CheckIMRulesDict.Add(jsRuleQuery.Guid, jsRuleQuery);
            }

            if (treeView.SelectedItem is JsRuleQuery)
            {
                var jsRQSelectedRuleOrFolder = (JsRuleQuery)treeView.SelectedItem;
                var jsRQTarget = jsRQSelectedRuleOrFolder.IsFolder ? jsRQSelectedRuleOrFolder : jsRQSelectedRuleOrFolder.Parent;
                // A selected top-level rule has no Parent, so InsertRuleOrFolder returns without
                // inserting.
                InsertRuleOrFolder(jsRuleQuery, jsRQTarget);
                jsRQSelectedRuleOrFolder.IsExpanded = true;
            }
            else if (treeView.ItemsSource is ObservableCollection<JsRuleQuery>)
            {
                var rules = (ObservableCollection<JsRuleQuery>)treeView.ItemsSource;
                if (rules.Count == 1)
                {
                    var jsRQTarget = rules.First();
                    InsertRuleOrFolder(jsRuleQuery, jsRQTarget);
                    jsRQTarget.IsExpanded = true;
                }
            }
            jsRuleQuery.IsSelected = true;
            jsRuleQuery.IsRuleEditMode = true;

            // The counter is raised for the new rule without checking its IsEnabled flag, and
            // Start is enabled to match.
            ActiveDocRep.CheckIMNotFolderEnabledRulesCount++;
            CheckIMButtonStateProvider.ButtonState.ButtonStartEnabled = true;

            Initializer.SetDocumentChangedByCheckIMPanel();
        }

        /// <summary>
        /// Removes the selected rule or folder together with its whole subtree; the root folder has
        /// no Parent and so cannot be deleted.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (treeView.SelectedItem is JsRuleQuery)
            {
                var jsRQSelectedRuleOrFolder = (JsRuleQuery)treeView.SelectedItem;
                if (jsRQSelectedRuleOrFolder.Parent != null)
                {
                    var rules = jsRQSelectedRuleOrFolder.Parent.Childs;
                    if (rules != null)
                    {
                        //// Удаление правил из обобщенного графа первого правила (удаляем все правила, которые содержатся в папке).
                        var allChildRules = GetAllRules(new ObservableCollection<JsRuleQuery>() { jsRQSelectedRuleOrFolder });
                        // Each enabled non-folder rule in the subtree, the selected item included,
                        // lowers the counter by one; e.g. deleting a folder that holds three
                        // rules, two of them enabled, subtracts 2.
                        foreach (var rule in allChildRules)
                        {
                            if (!rule.IsFolder && rule.IsEnabled)
                            {
                                ActiveDocRep.CheckIMNotFolderEnabledRulesCount--;
                            }
                        }
                        CheckIMButtonStateProvider.ButtonState.ButtonStartEnabled = ActiveDocRep.CheckIMNotFolderEnabledRulesCount > 0;

                        // The removed item's issue count and status are reset before it leaves the
                        // tree.
                        jsRQSelectedRuleOrFolder.UnresolvedIssuesCount = 0;
                        jsRQSelectedRuleOrFolder.CheckDoneStatus = null;

                        rules.Remove(jsRQSelectedRuleOrFolder);
                        // The item and each of its descendants are removed from CheckIMRulesDict;
                        // their entries in CheckIMReportsDict are not touched here.
                        ActiveDocRep.CheckIMRulesDict.Remove(jsRQSelectedRuleOrFolder.Guid);
                        foreach (var rule in GetAllRules(jsRQSelectedRuleOrFolder.Childs))
                        {
                            ActiveDocRep.CheckIMRulesDict.Remove(rule.Guid);
                        }

                        Initializer.SetDocumentChangedByCheckIMPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole rule tree with the top-level list read from a chosen JSON file; a
        /// read or parse error is logged and leaves the current tree unchanged.
        /// </summary>
        private void ButtonImportRules_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveDocRep == null)
            {
                return;
            }

            //// Сформирование диалога выбора файла импорта.
            OpenFileDialog oFile = new OpenFileDialog
            {
                Title = "Выберите JSON-файл, из которого произойдет импорт правил...",
                FileName = string.Empty,
                DefaultExt = ".ifc",
                Filter = string.Format("JSON files ({0})|*{0}", ".json"),
                Multiselect = false,
            };
            bool? result = oFile.ShowDialog();
            // Cancelling the dialog returns false and ends the import before any file is read.
            if (result == false)
            {
                return;
            }

            ObservableCollection<JsRuleQuery> rulesTree = null;
            try
            {
                rulesTree = JsonConvert.DeserializeObject<ObservableCollection<JsRuleQuery>>(System.IO.File.ReadAllText(oFile.FileName));
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            if (rulesTree == null)
            {
                return;
            }

            // The dictionary is emptied first, so that AssignRulesParents rebuilds it from the
            // imported tree alone, registering every rule and folder at every depth and relinking
            // children to parents.
            ActiveDocRep.CheckIMRulesDict.Clear();

            //// НУР по импорту правил ЗСК.
            AssignRulesParents(rulesTree);
            // Items are moved into the existing CheckIMRules collection, so the doc rep keeps the
            // same collection instance; every imported top-level item is kept, even when there are
            // several or none of them is a folder.
            ActiveDocRep.CheckIMRules.Clear();
            foreach (var importedRule in rulesTree)
            {
                ActiveDocRep.CheckIMRules.Add(importedRule);
            }
            treeView.ItemsSource = null;
            // Rebinding through null forces the tree to regenerate all items for the new content.
            treeView.ItemsSource = ActiveDocRep.CheckIMRules;

            //// Количество активных некомпозитных правил документа.
            ActiveDocRep.CheckIMNotFolderEnabledRulesCount = 0;
            // The counter is recomputed from scratch over the rebuilt dictionary, so it matches
            // the imported enabled flags.
            foreach (var rule in ActiveDocRep.CheckIMRulesDict.Values)
            {
                if (!rule.IsFolder && rule.IsEnabled)
                {
                    ActiveDocRep.CheckIMNotFolderEnabledRulesCount++;
                }
            }

            // Clears the IsSelected flag of any item left selected in the model.
            if (treeView.SelectedItem is JsRuleQuery)
            {
                ((JsRuleQuery)treeView.SelectedItem).IsSelected = false;
            }

            Initializer.SetDocumentChangedByCheckIMPanel();
        }

        /// <summary>
        /// Writes the bound top-level rule list as indented JSON, the same shape
        /// ButtonImportRules_Click reads back.
        /// </summary>
        private void ButtonExportRules_Click(object sender, RoutedEventArgs e)
        {
            //// Сформирование диалога сохранения файла экспорта.
            var saveDialog = new SaveFileDialog
            {
                Title = "Экспорт правил",
                Filter = string.Format("JSON (*{0})|*{0}", ".json"),
            };
            var result = saveDialog.ShowDialog();
            if (result == false)
            {
                return;
            }

            string fileContent = string.Empty;

            // Initializer's export flag is raised only around serialization. The catch swallows
            // errors, so the flag is lowered even when serialization throws, and the file is then
            // written with empty content.
            Initializer.m_isRulesOrReportsExportInProgress = true;
            try
            {
                if (treeView.ItemsSource is ObservableCollection<JsRuleQuery>)
                {
                    fileContent = JsonConvert.SerializeObject((ObservableCollection<JsRuleQuery>)treeView.ItemsSource, Formatting.Indented);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            Initializer.m_isRulesOrReportsExportInProgress = false;

            try
            {
                // Write errors, such as an unwritable path, are only logged.
                System.IO.File.WriteAllText(saveDialog.FileName, fileContent);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Exports only the report values, as an indented JSON array, without the Guid keys that
        /// WriteReportsToDocument stores.
        /// </summary>
        private void ButtonExportReports_Click(object sender, RoutedEventArgs e)
        {
            //// Сформирование диалога сохранения файла экспорта.
            var saveDialog = new SaveFileDialog
            {
                Title = "Экспорт отчетов",
                Filter = string.Format("JSON (*{0})|*{0}", ".json"),
            };
            var result = saveDialog.ShowDialog();
            if (result == false)
            {
                return;
            }

            string fileContent = string.Empty;

            // Same raise, serialize, lower sequence as the rule export; on failure the file
            // receives empty content.
            Initializer.m_isRulesOrReportsExportInProgress = true;
            try
            {
                if (ActiveDocRep.CheckIMReportsDict != null)
                {
                    fileContent = JsonConvert.SerializeObject(ActiveDocRep.CheckIMReportsDict.Values, Formatting.Indented);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            Initializer.m_isRulesOrReportsExportInProgress = false;

            try
            {
                System.IO.File.WriteAllText(saveDialog.FileName, fileContent);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Старт локальной проверки.
        /// </summary>
        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // The run needs an active document, its doc rep and BIM access; without any one of
            // them the click does nothing.
            if (m_activeDoc == null || m_activeDoc.ID.IsNull)
            {
                return;
            }

            if (ActiveDocRep == null)
            {
                return;
            }

            var access = McDynamicBimAccess.GetAccess();
            if (access == null)
            {
                return;
            }

            // The wait cursor is shown during the run; every check runs synchronously on the UI
            // thread.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Old reports are dropped for every rule before checking, so folders and disabled
            // rules end the run without a report.
            listViewReports.ItemsSource = null;
            ActiveDocRep.CheckIMReportsDict.Clear();

            //// Варианты задания сущности, которой определяются проверяемые объекты:
            //// 1) Предварительно загруженные файлы ИФЦ - предпочтительнее по мнению разработчика. Данный вариант позволяет формировать отчет со ссылками на объекты без записи в ИФЦ идентификаторов GlobalId.
            //// 2) Гибридное визуальное представление - модель ИФЦ, образованная из файлов МС-связанных объектов drawingobj (костыль из-за того, что приходится делать проверку для этого случая, а не только для варианта №1, рассчитанного па параметрический ифц).

            var firstLevelRules = (ObservableCollection<JsRuleQuery>)treeView.ItemsSource;
            // Flattened pre-order list of every folder and rule; folders are skipped below, but
            // their children are still in the list.
            var allRules = GetAllRules(firstLevelRules);
            List<string> allLoadedIfcFilesPathes = new List<string>();
            if (allRules.Any())
            {
                // The values under grouping key 5 of the doc rep are taken as the loaded IFC file
                // paths for type matching; without that key the list stays empty and type matching
                // finds nothing.
                int currentIfcFilePathGroupingIndex = 5;
                if (ActiveDocRep.GroupingValues.ContainsKey(currentIfcFilePathGroupingIndex))
                {
                    allLoadedIfcFilesPathes = ActiveDocRep.GroupingValues[currentIfcFilePathGroupingIndex].Values.ToList();
                }
            }

            foreach (var jsRQ in allRules)
            {
                if (!jsRQ.IsFolder)
                {
                    jsRQ.UnresolvedIssuesCount = 0;
                    jsRQ.CheckDoneStatus = null;
                    if (jsRQ.IsEnabled)
                    {
                        // Each rule is sent on its own, wrapped in its own JsRuleRoot.
                        JsRuleRoot jsRuleRoot = new JsRuleRoot();
                        jsRuleRoot.rules.Add(jsRQ);

                        Dictionary<string, HashSet<int>> allObjectIds = new Dictionary<string, HashSet<int>>();
                        HashSet<string> allCurrentObjectIfcTypes = new HashSet<string>();
                        // Explicit object ids are used only when both sides have some; left and
                        // right ids are then merged per file path. E.g. Left {a.ifc: {1, 2}} and
                        // Right {a.ifc: {2, 9}, b.ifc: {4}} give {a.ifc: {1, 2, 9}, b.ifc: {4}}.
                        if (jsRQ.ObjectIdsLeft.Any() && jsRQ.ObjectIdsRight.Any())
                        {
                            Dictionary<string, HashSet<int>> objectIds = null;
                            for (int iObType = 0; iObType < 2; iObType++)
                            {
                                objectIds = iObType == 0 ? jsRQ.ObjectIdsLeft : jsRQ.ObjectIdsRight;
                                if (objectIds != null)
                                {
                                    foreach (var objKey in objectIds.Keys)
                                    {
                                        if (!allObjectIds.ContainsKey(objKey))
                                        {
                                            allObjectIds.Add(objKey, new HashSet<int>());
                                        }
                                        foreach (var idInt32 in objectIds[objKey])
                                        {
                                            allObjectIds[objKey].Add(idInt32);
                                        }
                                    }
                                }
                            }
                        }

                        //// Часть задачи - извлечь все пары модель-идфц.

                        // Варианты:
                        // 1) Указаны индексы - преобразовать в массивы по типам (удалить дубликаты).
                        // 2) Указаны типы - преобразовать в хэш при формировании запроса.

                        // Итоговый вариант:
                        // Формируем в запросе по типу выборку пар - модель-идфц индекс 
                        HashSet<string> _objectIfcTypesLeft = new HashSet<string>();
                        HashSet<string> _objectIfcTypesRight = new HashSet<string>();
                        // Type sets are used only when no ids were merged and both sides name
                        // types. Each type name is mapped through IfcTypesForComboBoxes, and every
                        // loaded file path whose lowercased text contains the mapped value is
                        // collected. Names missing from the mapping are ignored.
                        if (!allObjectIds.Any() && jsRQ.ObjectIfcTypesLeft.Any() && jsRQ.ObjectIfcTypesRight.Any())
                        {
                            for (int iObType = 0; iObType < 2; iObType++)
                            {
                                HashSet<string> resultObTypes = new HashSet<string>();
                                HashSet<string> jsRQObTypes = iObType == 0 ? jsRQ.ObjectIfcTypesLeft : jsRQ.ObjectIfcTypesRight;
                                if (jsRQObTypes != null)
                                {
                                    foreach (var obType in jsRQObTypes)
                                    {
                                        if (IfcTypesForComboBoxes.ContainsKey(obType))
                                        {
                                            string ifcType = IfcTypesForComboBoxes[obType];
                                            foreach (var ifcFilePath in allLoadedIfcFilesPathes)
                                            {
                                                if (ifcFilePath.ToLower().Contains(ifcType))
                                                {
                                                    resultObTypes.Add(ifcFilePath);
                                                    allCurrentObjectIfcTypes.Add(ifcFilePath);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The rule's own type names are copied aside. Its sets are then
                                // refilled with the matched file paths for the duration of the
                                // call, so the serialized rule carries paths instead of names; a
                                // side with no matching path is left empty.
                                HashSet<string> _objectIfcTypes = iObType == 0 ? _objectIfcTypesLeft : _objectIfcTypesRight;
                                foreach (var type in jsRQObTypes)
                                {
                                    _objectIfcTypes.Add(type);
                                }
                                jsRQObTypes.Clear();
                                foreach (var type in resultObTypes)
                                {
                                    jsRQObTypes.Add(type);
                                }
                            }
                        }

                        JsModelRoot queryModel = new JsModelRoot();
                        // Ids take priority over types, and types count only if at least one file
                        // path matched.
                        bool isObjectIdsUsed = allObjectIds.Any();
                        bool isObjectIfcTypesUsed = !isObjectIdsUsed && allCurrentObjectIfcTypes.Any();
                        //// Набор ИФЦ-файлов.
                        List<string> keyPathes = null;
                        // With ids, only the files that have picked objects are queried; otherwise
                        // every IFC path imported into the document is queried.
                        if (isObjectIdsUsed)
                        {
                            keyPathes = allObjectIds.Keys.ToList();
                        }
                        else
                        {
                            keyPathes = access.GetImportedIfcPaths(m_activeDoc.ID);
                        }
                        if (keyPathes != null)
                        {
                            foreach (var keyPath in keyPathes)
                            {
                                // Each queried file carries its path and the hash that access
                                // reports for it. Its IfcIds or IfcTypes list is filled according
                                // to the mode chosen above, and both stay empty when neither mode
                                // applies.
                                JsModelQuery queryItem = new JsModelQuery();
                                queryItem.Filepath = keyPath;
                                queryItem.FileHash = access.GetImportedIfcHash(m_activeDoc.ID, keyPath);
                                if (isObjectIdsUsed)
                                {
                                    if (allObjectIds.ContainsKey(keyPath))
                                    {
                                        queryItem.IfcIds.AddRange(allObjectIds[keyPath]);
                                    }
                                }
                                else if (isObjectIfcTypesUsed)
                                {
                                    // The IfcTypes list receives the matched file paths collected
                                    // above, the same set for every file.
                                    queryItem.IfcTypes.AddRange(allCurrentObjectIfcTypes);
                                }
                                queryModel.models.Add(queryItem);
                            }
                        }

                        string check_model_params = JsonConvert.SerializeObject(queryModel);
                        string check_rule_params = JsonConvert.SerializeObject(jsRuleRoot);
                        // CheckModel takes the model query and the single-rule query as JSON and
                        // returns the report as JSON.
                        string check_report_params = access.CheckModel(check_model_params, check_rule_params);

                        // Puts the saved names back into the rule's type sets, undoing the
                        // temporary replacement; the loop is skipped when nothing was saved, that
                        // is when types were not used.
                        for (int iObType = 0; iObType < 2 && (_objectIfcTypesLeft.Any() || _objectIfcTypesRight.Any()); iObType++)
                        {
                            HashSet<string> _objectIfcTypes = iObType == 0 ? jsRQ.ObjectIfcTypesLeft : jsRQ.ObjectIfcTypesRight;
                            HashSet<string> objectIfcTypes = iObType == 0 ? _objectIfcTypesLeft : _objectIfcTypesRight;
                            _objectIfcTypes.Clear();
                            foreach (var type in objectIfcTypes)
                            {
                                _objectIfcTypes.Add(type);
                            }
                        }

                        // A null report leaves the rule with zero issues and a null status, and no
                        // report is stored for it.
                        var report = JsonConvert.DeserializeObject<JsReport>(check_report_params);
                        if (report != null)
                        {
                            // The parameters are joined into one display string, e.g. A=1 and B=x
                            // give [A]="1", [B]="x". That string and the rule type are copied onto
                            // each check of the report.
                            string paramsText = string.Empty;
                            for (int parInd = 0; parInd < jsRQ.Parameters.Count; parInd++)
                            {
                                var par = jsRQ.Parameters[parInd];
                                string comma = parInd == jsRQ.Parameters.Count - 1 ? string.Empty : ", ";
                                paramsText += $"[{par.Name}]=\"{par.Value}\"{comma}";
                            }
                            foreach (var check in report.Checks)
                            {
                                check.Type = jsRQ.Type;
                                check.Parameters = paramsText;
                            }

                            // The report is keyed by the rule's Guid; ShowReport, the resolve
                            // toggles and sorting use this key to find the rule again.
                            report.Guid = jsRQ.Guid;
                            // The issue count is the number of unresolved entries over all checks,
                            // and the status is true only when that count is zero.
                            jsRQ.UnresolvedIssuesCount += report.Checks.SelectMany(x => x.Entries).Count(x => !x.IsResolved);
                            jsRQ.CheckDoneStatus = jsRQ.UnresolvedIssuesCount == 0;
                            ActiveDocRep.CheckIMReportsDict.Add(report.Guid, report);
                        }
                    }
                }
            }

            // Results are persisted into the document at once, and then the selected item's report
            // is shown if it has one.
            WriteRulesToDocument();
            WriteReportsToDocument();
            if (treeView.SelectedItem is JsRuleQuery)
            {
                ShowReport((JsRuleQuery)treeView.SelectedItem);
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        #endregion

        #region Кнопки выбора объектов в модели
        /// <summary>
        /// Shows the number of left-side objects on the button when its template loads.
        /// </summary>
        private void ButtonSelectFromModelLeft_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                ShowObjectsCountInButton((Button)sender, true);
            }
        }

        private void ButtonSelectFromModelRight_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                ShowObjectsCountInButton((Button)sender, false);
            }
        }

        /// <summary>
        /// Replaces one side's object ids of the button's rule with the objects currently selected
        /// in the drawing. A selected object is kept only if it maps to an IfcNodeRep of the active
        /// rep, belongs to a known IFC file with a path, and has an integer value in node property
        /// 11; kept objects are grouped by file path. E.g. two objects from a.ifc with values 12
        /// and 15 give {a.ifc: {12, 15}}, and the button shows 2. An empty selection clears that
        /// side.
        /// </summary>
        private void ButtonSelectFromModel_Click(object sender, RoutedEventArgs e, bool isLeft)
        {
            if (m_activeDoc != null && ActiveDocRep != null && sender is Button)
            {
                Button btnSender = (Button)sender;

                if (btnSender.DataContext is JsRuleQuery)
                {
                    JsRuleQuery jsRuleQuery = (JsRuleQuery)btnSender.DataContext;
                    Dictionary<string, HashSet<int>> objectIds = isLeft ? jsRuleQuery.ObjectIdsLeft : jsRuleQuery.ObjectIdsRight;
                    objectIds.Clear();

                    List<IfcNodeRep> ifcNodeReps = new List<IfcNodeRep>();
                    foreach (McObjectId id in McObjectManager.SelectionSet.CurrentSelection)
                    {
                        if (ActiveDocRep.McObjectIdWithIfcNodeReps.ContainsKey(id))
                        {
                            ifcNodeReps.Add(ActiveDocRep.McObjectIdWithIfcNodeReps[id]);
                        }
                    }
                    foreach (var ifcNodeRep in ifcNodeReps)
                    {
                        int ifcFileRepKey = ifcNodeRep.IfcFileRepKey;
                        if (ActiveDocRep.IfcFileReps.ContainsKey(ifcFileRepKey))
                        {
                            var ifcFileRep = ActiveDocRep.IfcFileReps[ifcFileRepKey];
                            if (ifcFileRep != null)
                            {
                                string connectFilePath = ifcFileRep.FilePath;
                                if (connectFilePath != null)
                                {
                                    string objectId = ifcNodeRep.GetIfcNodeRepPropertyValue(11);
                                    int objectId32 = 0;
                                    if (!string.IsNullOrWhiteSpace(objectId) && int.TryParse(objectId, out objectId32))
                                    {
                                        if (objectIds.ContainsKey(connectFilePath))
                                        {
                                            objectIds[connectFilePath].Add(objectId32);
                                        }
                                        else
                                        {
                                            objectIds.Add(connectFilePath, new HashSet<int>() { objectId32 });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    ShowObjectsCountInButton(btnSender, isLeft);

                    Initializer.SetDocumentChangedByCheckIMPanel();
                }
            }
        }


        private void ButtonSelectFromModelLeft_Click(object sender, RoutedEventArgs e)
        {
            ButtonSelectFromModel_Click(sender, e, true);
        }

        private void ButtonSelectFromModelRight_Click(object sender, RoutedEventArgs e)
        {
            ButtonSelectFromModel_Click(sender, e, false);
        }
        #endregion

        #region Кнопки отображения отчетных записей о негативе
        /// <summary>
        /// Toggles the resolved state from the clicked entry's check box. If the entry's row is
        /// selected, the new state goes to every selected entry of the last focused list that
        /// differs from it; otherwise it goes to the clicked entry alone. The number of changed
        /// entries then adjusts the owning rule's unresolved count, with a minus sign when
        /// resolving: three selected entries, two of them unresolved, clicked to resolve, lower the
        /// count by 2.
        /// </summary>
        private void CheckBoxResolve_Click(object sender, RoutedEventArgs e)
        {
            if (m_lastFocusedListView != null && sender is CheckBox)
            {
                CheckBox checkBox = (CheckBox)sender;
                if (checkBox.DataContext is JsReportCheckEntry)
                {
                    JsReportCheckEntry jsRCEntry = (JsReportCheckEntry)checkBox.DataContext;
                    bool newState = !jsRCEntry.IsResolved;
                    // The row container must come from the last focused list; a click in a list
                    // that has never had focus does nothing.
                    DependencyObject dependencyObject = m_lastFocusedListView.ItemContainerGenerator.ContainerFromItem(jsRCEntry);
                    if (dependencyObject is ListViewItem)
                    {
                        int issuesCountDelta = 0;

                        ListViewItem lvi = (ListViewItem)dependencyObject;
                        if (lvi.IsSelected)
                        {
                            foreach (var record in m_lastFocusedListView.SelectedItems)
                            {
                                if (record is JsReportCheckEntry)
                                {
                                    JsReportCheckEntry jsReportCheckEntry = (JsReportCheckEntry)record;
                                    if (jsReportCheckEntry.IsResolved != newState)
                                    {
                                        jsReportCheckEntry.IsResolved = newState;
                                        issuesCountDelta++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            jsRCEntry.IsResolved = newState;
                            issuesCountDelta++;
                        }

                        // The owning report is the nearest visual ancestor whose DataContext is a
                        // JsReport, and its Guid leads to the rule in CheckIMRulesDict.
                        DependencyObject report = GetVisualParentWidthDatacontextOfType(lvi, typeof(JsReport));
                        if (report is FrameworkElement && ((FrameworkElement)report).DataContext is JsReport)
                        {
                            JsReport jsReport = (JsReport)((FrameworkElement)report).DataContext;
                            if (ActiveDocRep.CheckIMRulesDict != null && ActiveDocRep.CheckIMRulesDict.ContainsKey(jsReport.Guid))
                            {
                                var jsRuleQuery = ActiveDocRep.CheckIMRulesDict[jsReport.Guid];
                                if (newState == true)
                                {
                                    issuesCountDelta = -issuesCountDelta;
                                }
                                jsRuleQuery.UnresolvedIssuesCount += issuesCountDelta;
                                jsRuleQuery.CheckDoneStatus = jsRuleQuery.UnresolvedIssuesCount == 0;
                            }
                        }

                        Initializer.SetDocumentChangedByCheckIMPanel();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Escape drops the tree selection, and F2 starts renaming the selected folder.
        /// </summary>
        private void CheckIMWindow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    ResetTreeViewSelection();
                    break;
                case Key.F2:
                    BeginFolderRename();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Preselects the template that matches the rule's type. Setting SelectedItem raises
        /// SelectionChanged, which returns early because the template's SysName already equals the
        /// rule's Type, so loading never resets the parameters.
        /// </summary>
        private void ComboBoxCheckType_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = (ComboBox)sender;
                if (comboBox.DataContext is JsRuleQuery)
                {
                    string jsRQType = ((JsRuleQuery)comboBox.DataContext).Type;
                    if (!string.IsNullOrWhiteSpace(jsRQType) && CheckingRulesTemplateMapping.ContainsKey(jsRQType))
                    {
                        comboBox.SelectedItem = CheckingRulesTemplateMapping[jsRQType];
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события выбора нового типа ЗСК.
        /// Требования к обработчику:
        /// 1) Предотвращение задания пустого значения.
        /// 2) Реакция на действия отмены.
        /// </summary>
        private void ComboBoxCheckType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = (ComboBox)sender;
                if (comboBox.SelectedItem is JsRuleQueryTemplate && comboBox.DataContext is JsRuleQuery)
                {
                    JsRuleQueryTemplate templateJsRQ = (JsRuleQueryTemplate)comboBox.SelectedItem;
                    string sysNameJsRQ = templateJsRQ.SysName;

                    JsRuleQuery jsRQ = ((JsRuleQuery)comboBox.DataContext);
                    // Same type: there is nothing to change; this also covers the selection made
                    // in ComboBoxCheckType_Loaded.
                    if (sysNameJsRQ == jsRQ.Type)
                    {
                        return;
                    }
                    // A new type replaces the rule's parameter list with the objects
                    // Utils.CreateObjectCopy returns for the template's parameters. Results that
                    // are not a JsRuleQueryParameter are dropped, and the rule's previous
                    // parameter values are lost.
                    jsRQ.Type = sysNameJsRQ;
                    jsRQ.IsSingleObjectList = templateJsRQ.IsSingleObjectList;
                    jsRQ.Parameters.Clear();
                    foreach (var templateParamJsRQParameter in templateJsRQ.Parameters)
                    {
                        object paramObject = Utils.CreateObjectCopy(templateParamJsRQParameter);
                        if (paramObject is JsRuleQueryParameter)
                        {
                            jsRQ.Parameters.Add((JsRuleQueryParameter)paramObject);
                        }
                    }

                    Initializer.SetDocumentChangedByCheckIMPanel();
                }
            }
        }

        /// <summary>
        /// An unset type gets a fixed message, and a known type gets its template description or a
        /// fallback text; for a type missing from the templates, the tooltip stays as it was.
        /// </summary>
        private void ComboBoxCheckType_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = (ComboBox)sender;
                if (comboBox.DataContext is JsRuleQuery)
                {
                    string jsRQType = ((JsRuleQuery)comboBox.DataContext).Type;
                    if (string.IsNullOrWhiteSpace(jsRQType))
                    {
                        comboBox.ToolTip = "Тип проверки не выбран";
                        return;
                    }
                    else if (m_checkingRulesTemplateMapping.ContainsKey(jsRQType))
                    {
                        string description = m_checkingRulesTemplateMapping[jsRQType].Description;
                        comboBox.ToolTip = string.IsNullOrWhiteSpace(description) ? "Нет описания типа проверки" : description;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the drop-down close handler and sets the summary text once the combo box
        /// appears.
        /// </summary>
        private void ComboBoxIfcType_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox comboBox = (ComboBox)sender;
                comboBox.DropDownClosed += ComboBoxIfcType_DropDownClosed;
                UpdateComboBoxIfcTypeText(comboBox);
            }
        }

        /// <summary>
        /// The selection is undone at once, so the combo box only hosts the type check boxes and
        /// never keeps a selected item.
        /// </summary>
        private void ComboBoxIfcType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            comboBox.SelectedItem = null;
        }

        /// <summary>
        /// Closing the drop-down recomputes the summary text, and the document is marked changed
        /// only when the text differs.
        /// </summary>
        private void ComboBoxIfcType_DropDownClosed(object sender, EventArgs e)
        {
            if (sender is ComboBox && UpdateComboBoxIfcTypeText((ComboBox)sender))
            {
                Initializer.SetDocumentChangedByCheckIMPanel();
            }
        }

        /// <summary>
        /// Sets each type check box from the rule's left or right set, using the display name.
        /// Setting IsChecked raises Checked or Unchecked, and the resulting Add or Remove leaves
        /// the hash set as it was.
        /// </summary>
        private void CheckBoxIfcType_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox checkBox = (CheckBox)sender;
                if (checkBox.DataContext is KeyValuePair<string, string>)
                {
                    JsRuleQuery jsRQ = GetCheckBoxIfcTypeParentRule(checkBox);
                    if (jsRQ != null)
                    {
                        var hashSet = IsCheckBoxIfcTypeLeft(checkBox) ? jsRQ.ObjectIfcTypesLeft : jsRQ.ObjectIfcTypesRight;
                        checkBox.IsChecked = hashSet.Contains(((KeyValuePair<string, string>)checkBox.DataContext).Key);
                    }
                }
            }
        }

        private void CheckBoxIfcType_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxIfcTypeCheckedChanged(sender, e, true);
        }

        private void CheckBoxIfcType_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxIfcTypeCheckedChanged(sender, e, false);
        }

        /// <summary>
        /// Обработчик события выбора/снятия выбранности чекбокса правила в шаблоне дерева ЗСК.
        /// </summary>
        private void CheckBoxIsRuleEnabled_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsRuleEnabledCheckedChanged(sender, e, true);
        }

        /// <summary>
        /// Обработчик события выбора/снятия выбранности чекбокса правила в шаблоне дерева ЗСК.
        /// </summary>
        private void CheckBoxIsRuleEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsRuleEnabledCheckedChanged(sender, e, false);
        }

        /// <summary>
        /// A release whose source is not a ContentPresenter is marked handled, so later handlers
        /// along the route skip it.
        /// </summary>
        private void ComboBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var source = e.Source;
            if ((source is System.Windows.Controls.ContentPresenter) == false)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter inside a drop-down item is marked handled, so later handlers skip it.
        /// </summary>
        private void ComboBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }

        #region Кнопки резинового ограничения срабатывания заголовковых колонок раскрывающего списка

        /// <summary>
        /// Using 30 as both the upper and the lower limit pins the enabled column at exactly 30
        /// wide.
        /// </summary>
        private void ColHeaderIsEnabled_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                int maxWidth = 30;
                LimitColumnHeaderWidthExpanding((GridViewColumnHeader)sender, e, maxWidth);
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, maxWidth);
            }
        }

        /// <summary>
        /// The other columns have only a lower limit: dragging a column below it snaps the width
        /// back to the limit.
        /// </summary>
        private void ColHeaderName_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 120);
            }
        }

        private void ColHeaderLeftObjects_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 120);
            }
        }

        private void ColHeaderRightObjects_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 120);
            }
        }

        private void ColHeaderType_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 120);
            }
        }

        private void ColHeaderParametersList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 400);
            }
        }

        private void ColHeaderDescription_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridViewColumnHeader)
            {
                LimitColumnHeaderWidthReduction((GridViewColumnHeader)sender, e, 200);
            }
        }
        #endregion

        /// <summary>
        /// Shows or hides the report column named after the menu item, according to the item's
        /// checked state after the click.
        /// </summary>
        private void ConxtextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveDocRep == null || ActiveDocRep.RepColView == null)
            {
                return;
            }
            if (sender is MenuItem)
            {
                MenuItem menuItem = (MenuItem)sender;
                if (menuItem.IsChecked)
                {
                    ActiveDocRep.RepColView.ShowColumn(menuItem.Name);
                }
                else
                {
                    ActiveDocRep.RepColView.HideColumn(menuItem.Name);
                }
            }
        }

        /// <summary>
        /// Marked handled so that focusing or selecting an item does not scroll the surrounding
        /// view to bring it into sight.
        /// </summary>
        private void ControlItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e != null && e.Column != null)
            {
                string columnHeader = e.Column.Header.ToString();
                if (columnHeader == "DataType" || columnHeader == "IsValueValid")
                {
                    e.Cancel = true;
                    return;
                }

                DataGridTextColumn dataGridColumn = (DataGridTextColumn)e.Column;
                if (dataGridColumn.Binding != null)
                {
                    Binding columnBinding = (Binding)dataGridColumn.Binding;
                    columnBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    columnBinding.ValidatesOnDataErrors = true;
                    columnBinding.NotifyOnValidationError = true;
                }
            }
        }

        /// <summary>
        /// When the last parameter row loads, all column widths are set to 0, laid out, then set
        /// back to Auto, so the columns shrink to fit the loaded content instead of keeping
        /// earlier, wider sizes.
        /// </summary>
        private void DataGridParameters_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (sender is DataGrid)
            {
                DataGrid dataGrid = (DataGrid)sender;
                if (dataGrid.DataContext is JsRuleQuery)
                {
                    JsRuleQuery jsRQ = (JsRuleQuery)dataGrid.DataContext;
                    if (e.Row.GetIndex() == jsRQ.Parameters.Count - 1)
                    {
                        foreach (var column in dataGrid.Columns)
                        {
                            column.Width = 0;
                        }
                        dataGrid.UpdateLayout();
                        foreach (var column in dataGrid.Columns)
                        {
                            column.Width = DataGridLength.Auto;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entering a cell starts editing at once, and a TextBox editor reports its changes to
        /// TextBox_TextChanged.
        /// </summary>
        private void DataGridCell_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is DataGridCell)
            {
                DataGridCell dataGridCell = (DataGridCell)sender;
                DependencyObject dataGridDep = GetVisualParentOfType(dataGridCell, typeof(DataGrid));
                if (dataGridDep is DataGrid)
                {
                    DataGrid dataGrid = (DataGrid)dataGridDep;
                    dataGrid.BeginEdit(e);
                    if (dataGridCell.Content is TextBox)
                    {
                        ((TextBox)dataGridCell.Content).TextChanged += TextBox_TextChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Enter or Escape moves focus to the grid, which leaves the cell.
        /// </summary>
        private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is DataGridCell)
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    DataGridCell dataGridCell = (DataGridCell)sender;
                    DependencyObject dataGridDep = GetVisualParentOfType(dataGridCell, typeof(DataGrid));
                    if (dataGridDep is DataGrid)
                    {
                        DataGrid dataGrid = (DataGrid)dataGridDep;
                        dataGrid.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Sorts a report's entries by the property that has the clicked header's name. The first
        /// click on a header sorts ascending, and each later click reverses the order; the
        /// direction is tracked per report in SortDirections.
        /// </summary>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is GridViewColumnHeader)
                {
                    GridViewColumnHeader gridViewColumnHeader = (GridViewColumnHeader)sender;
                    if (gridViewColumnHeader.DataContext is JsReport)
                    {
                        JsReport jsReport = (JsReport)gridViewColumnHeader.DataContext;
                        if (jsReport.Check != null && jsReport.Check.Entries != null)
                        {
                            string headerPropertyName = gridViewColumnHeader.Name;
                            bool sortDirection = true;
                            if (jsReport.SortDirections.ContainsKey(headerPropertyName))
                            {
                                sortDirection = !jsReport.SortDirections[headerPropertyName];
                                jsReport.SortDirections[headerPropertyName] = sortDirection;
                            }
                            else
                            {
                                jsReport.SortDirections.Add(headerPropertyName, sortDirection);
                            }

                            // Sorting needs the report's rule and the ResultType of its template;
                            // without them nothing is reordered.
                            if (ActiveDocRep.CheckIMRulesDict.ContainsKey(jsReport.Guid))
                            {
                                var jsRQ = ActiveDocRep.CheckIMRulesDict[jsReport.Guid];
                                string jsRQResultType = null;
                                if (m_checkingRulesTemplateMapping.ContainsKey(jsRQ.Type))
                                {
                                    jsRQResultType = m_checkingRulesTemplateMapping[jsRQ.Type].ResultType;
                                }
                                if (jsRQResultType != null)
                                {
                                    Type jsRCETypeInfo = typeof(JsReportCheckEntry);
                                    if (jsRCETypeInfo != null)
                                    {
                                        var propInfo = jsRCETypeInfo.GetProperty(headerPropertyName);
                                        if (propInfo != null)
                                        {
                                            List<JsReportCheckEntry> newSortCollection = null;
                                            bool numbericTypeSortingIsDone = false;
                                            // The Output column sorts numerically when the
                                            // ResultType contains double or int, ignoring case.
                                            // GetDoubleValue maps null to double.MinValue and
                                            // unparsable text to 0, so e.g. 10, 9 and null sort as
                                            // null, 9, 10, not in the text order 10, 9.
                                            if (headerPropertyName == "Output")
                                            {
                                                string jsRQResultTypeLowerCase = jsRQResultType.ToLower();
                                                if (jsRQResultTypeLowerCase.Contains("double") || jsRQResultTypeLowerCase.Contains("int"))
                                                {
                                                    if (sortDirection)
                                                    {
                                                        newSortCollection = jsReport.Check.Entries.OrderBy(x =>
                                                        {
                                                            var propValue = propInfo.GetValue(x);
                                                            return GetDoubleValue(propValue);
                                                        }).ToList();
                                                    }
                                                    else
                                                    {
                                                        newSortCollection = jsReport.Check.Entries.OrderByDescending(x =>
                                                        {
                                                            var propValue = propInfo.GetValue(x);
                                                            return GetDoubleValue(propValue);
                                                        }).ToList();
                                                    }

                                                    if (newSortCollection != null)
                                                    {
                                                        numbericTypeSortingIsDone = true;
                                                    }
                                                }
                                            }

                                            // Otherwise the values are ordered with the default
                                            // comparer of their runtime type.
                                            if (!numbericTypeSortingIsDone)
                                            {
                                                if (sortDirection)
                                                {
                                                    newSortCollection = jsReport.Check.Entries.OrderBy(x => propInfo.GetValue(x)).ToList();
                                                }
                                                else
                                                {
                                                    newSortCollection = jsReport.Check.Entries.OrderByDescending(x => propInfo.GetValue(x)).ToList();
                                                }
                                            }

                                            if (newSortCollection != null)
                                            {
                                                // The entries are cleared and refilled in sorted
                                                // order, so the bound collection stays the same
                                                // instance and raises change notifications.
                                                jsReport.Check.Entries.Clear();
                                                foreach (var item in newSortCollection)
                                                {
                                                    jsReport.Check.Entries.Add(item);
                                                }

                                                Initializer.SetDocumentChangedByCheckIMPanel();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Registers width and visibility defaults for a report column the first time its header
        /// loads: 150 for LeftObjects, RightObjects and Note, 125 for ResolveDate, and the current
        /// width for any other column. Existing entries are kept, and a column starts visible only
        /// if its width is above zero. A listener on the column then passes each ActualWidth change
        /// on to RepColView.
        /// </summary>
        private void GridViewReportColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            if (ActiveDocRep == null || ActiveDocRep.RepColView == null ||
                ActiveDocRep.RepColView.VisibleWidthDictionary == null || ActiveDocRep.RepColView.HiddenWidthDictionary == null || ActiveDocRep.RepColView.VisibilityDictionary == null)
            {
                return;
            }
            if (sender is GridViewColumnHeader)
            {
                GridViewColumnHeader gridViewColumnHeader = (GridViewColumnHeader)sender;
                if (gridViewColumnHeader.Column != null)
                {
                    double visibleWidth = 0;
                    string name = gridViewColumnHeader.Name;
                    if (name == "LeftObjects" || name == "RightObjects" || name == "Note")
                    {
                        visibleWidth = 150;
                    }
                    else if (name == "ResolveDate")
                    {
                        visibleWidth = 125;
                    }
                    else
                    {
                        visibleWidth = gridViewColumnHeader.Column.ActualWidth;
                    }
                    if (!ActiveDocRep.RepColView.VisibleWidthDictionary.ContainsKey(gridViewColumnHeader.Name))
                    {
                        ActiveDocRep.RepColView.VisibleWidthDictionary.Add(gridViewColumnHeader.Name, visibleWidth);
                    }
                    if (!ActiveDocRep.RepColView.HiddenWidthDictionary.ContainsKey(gridViewColumnHeader.Name))
                    {
                        ActiveDocRep.RepColView.HiddenWidthDictionary.Add(gridViewColumnHeader.Name, 0);
                    }
                    if (!ActiveDocRep.RepColView.VisibilityDictionary.ContainsKey(gridViewColumnHeader.Name))
                    {
                        bool isColumnVisible = visibleWidth > 0;
                        ActiveDocRep.RepColView.VisibilityDictionary.Add(gridViewColumnHeader.Name, isColumnVisible);
                    }
                    ActiveDocRep.RepColView.NotifyWidthChanged();

                    ((System.ComponentModel.INotifyPropertyChanged)gridViewColumnHeader.Column).PropertyChanged += (columnSender, columnEventArgs) =>
                    {
                        if (columnSender is GridViewColumn && columnEventArgs != null && columnEventArgs.PropertyName == "ActualWidth")
                        {
                            ActiveDocRep.RepColView.NotifyWidthChanged();
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Keeps a selection in only one list view at a time by clearing the previously focused
        /// list. The event is marked handled so that outer lists do not become the last focused
        /// list.
        /// </summary>
        private void ListView_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is ListView)
            {
                var listView = (ListView)sender;
                if (m_lastFocusedListView != null && listView != m_lastFocusedListView)
                {
                    m_lastFocusedListView.UnselectAll();
                }
                m_lastFocusedListView = listView;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Escape clears the selection. F sets every selected entry to the opposite of the first
        /// selected entry's resolved state, e.g. if the first is unresolved, all become resolved.
        /// Only key presses that come from a report entry row take effect.
        /// </summary>
        private void ListViewReports_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (sender is ListView)
                {
                    ListView listView = (ListView)sender;
                    listView.SelectedItem = null;
                }
            }
            else if (e.Key == Key.F)
            {
                if (!(e.OriginalSource is ListViewItem && ((ListViewItem)e.OriginalSource).DataContext is JsReportCheckEntry))
                {
                    return;
                }

                if (m_lastFocusedListView != null && m_lastFocusedListView.SelectedItems.Count > 0)
                {
                    bool isResolveNeeded = false;
                    if (m_lastFocusedListView.SelectedItems[0] is JsReportCheckEntry)
                    {
                        isResolveNeeded = !((JsReportCheckEntry)(m_lastFocusedListView.SelectedItems[0])).IsResolved;
                    }

                    foreach (var record in m_lastFocusedListView.SelectedItems)
                    {
                        if (record is JsReportCheckEntry)
                        {
                            ((JsReportCheckEntry)record).IsResolved = isResolveNeeded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the left and right GlobalIds of every entry in every selected report,
        /// duplicates included, and has the IFC panel select them; an empty selection passes an
        /// empty list.
        /// </summary>
        private void ListViewReports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListView)
            {
                List<string> globalIdsInSelectedReports = new List<string>();
                foreach (JsReport report in ((ListView)sender).SelectedItems)
                {
                    foreach (var reportCheck in report.Checks)
                    {
                        foreach (var checkEntry in reportCheck.Entries)
                        {
                            foreach (var leftGlobalId in checkEntry.LeftObjects)
                            {
                                globalIdsInSelectedReports.Add(leftGlobalId);
                            }
                            foreach (var rightGlobalId in checkEntry.RightObjects)
                            {
                                globalIdsInSelectedReports.Add(rightGlobalId);
                            }
                        }
                    }
                }
                Initializer.IfcPanelInstance.SelectInModelByGlobalIds(globalIdsInSelectedReports);
            }
        }

        private void ListViewReportEntries_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (sender is ListView)
                {
                    ListView listView = (ListView)sender;
                    listView.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// The nested entry list would consume the wheel, so the event is marked handled and a copy
        /// is raised on the list's parent, and the outer view scrolls instead.
        /// </summary>
        private void ListViewReportEntries_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;

                if (sender is ListView)
                {
                    ListView listView = (ListView)sender;
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                    eventArg.Source = listView;
                    if (listView.Parent is UIElement)
                    {
                        UIElement leftListViewParent = (UIElement)listView.Parent;
                        leftListViewParent.RaiseEvent(eventArg);
                    }
                }
            }
        }

        /// <summary>
        /// Marked handled so that the bubbling event does not reach
        /// ListViewReports_SelectionChanged, which would replace this entry-level selection with
        /// all objects of the selected reports.
        /// </summary>
        private void ListViewReportEntries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;

            if (sender is ListView)
            {
                List<string> globalIdsInSelectedEntries = new List<string>();
                foreach (JsReportCheckEntry entry in ((ListView)sender).SelectedItems)
                {
                    foreach (var leftGlobalId in entry.LeftObjects)
                    {
                        globalIdsInSelectedEntries.Add(leftGlobalId);
                    }
                    foreach (var rightGlobalId in entry.RightObjects)
                    {
                        globalIdsInSelectedEntries.Add(rightGlobalId);
                    }
                }
                Initializer.IfcPanelInstance.SelectInModelByGlobalIds(globalIdsInSelectedEntries);
            }
        }

        /// <summary>
        /// Each entry-object item is a pair whose key is a GlobalId.
        /// </summary>
        private void ListViewReportEntryObjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;

            if (Initializer.IfcPanelInstance == null)
            {
                return;
            }

            if (sender is ListView)
            {
                List<string> globalIdsInSelectedEntryObjects = new List<string>();
                ListView listView = (ListView)sender;
                if (listView.SelectedItems != null)
                {
                    foreach (KeyValuePair<string, string> entryObject in listView.SelectedItems)
                    {
                        globalIdsInSelectedEntryObjects.Add(entryObject.Key);
                    }
                }
                Initializer.IfcPanelInstance.SelectInModelByGlobalIds(globalIdsInSelectedEntryObjects);
            }
        }

        /// <summary>
        /// A double-click looks up the object by GlobalId in the IFC panel's active doc rep and
        /// shows it on the drawing; a missing node or a zero handle does nothing.
        /// </summary>
        private void ListViewReportEntryObjectsItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Initializer.IfcPanelInstance != null)
            {
                var ifcWpfWindow = Initializer.IfcPanelInstance;
                var ifcDocRep = ifcWpfWindow.GetActiveDocRep();
                if (ifcDocRep != null && sender is ListViewItem)
                {
                    ListViewItem listViewItem = (ListViewItem)sender;
                    if (listViewItem.DataContext is KeyValuePair<string, string>)
                    {
                        string globalId = ((KeyValuePair<string, string>)listViewItem.DataContext).Key;
                        if (!string.IsNullOrWhiteSpace(globalId) && ifcDocRep.GlobalIdsWithIfcNodeReps != null && ifcDocRep.GlobalIdsWithIfcNodeReps.ContainsKey(globalId))
                        {
                            IfcNodeRep ifcNodeRep = ifcDocRep.GlobalIdsWithIfcNodeReps[globalId];
                            if (ifcNodeRep != null && ifcNodeRep.Node != null)
                            {
                                long handle = ifcNodeRep.Node.Handle;
                                if (handle != 0)
                                {
                                    ifcWpfWindow.ShowOnDrawing(handle);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses the overflow part of the toolbar template and removes its main panel margin; a
        /// template part that is not found is left alone.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as System.Windows.Controls.ToolBar;
            System.Windows.FrameworkElement pnl = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (pnl != null)
            {
                pnl.Visibility = Visibility.Collapsed;
            }
            System.Windows.FrameworkElement startElement = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (startElement != null)
            {
                startElement.Margin = new Thickness();
            }
        }

        /// <summary>
        /// Any text edit records the control for later refocusing and marks the document changed.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is Control)
            {
                m_lastKeyboardFocusedControl = (Control)sender;
            }

            Initializer.SetDocumentChangedByCheckIMPanel();
        }

        /// <summary>
        /// Enter commits the typed folder name, and Escape leaves edit mode without it. In both
        /// cases edit mode is already off afterwards, so the lost-focus handler does not commit a
        /// second time.
        /// </summary>
        private void TextBoxFolderEditMode_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox && ((System.Windows.Controls.TextBox)sender).DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRQ = (JsRuleQuery)((System.Windows.Controls.TextBox)sender).DataContext;
                if (e.Key == Key.Enter)
                {
                    jsRQ.Name = ((System.Windows.Controls.TextBox)sender).Text;
                    jsRQ.IsFolderEditMode = false;
                }
                else if (e.Key == Key.Escape)
                {
                    jsRQ.IsFolderEditMode = false;
                }
            }
        }

        /// <summary>
        /// The box becoming visible means edit mode has started: it is filled with the current
        /// name, focused, and its text fully selected.
        /// </summary>
        private void TextBoxFolderEditMode_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)sender;
                if (textBox.Visibility == Visibility.Visible && textBox.DataContext is JsRuleQuery)
                {
                    textBox.Text = ((JsRuleQuery)textBox.DataContext).Name;
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
        }

        private void TextBoxFolderEditMode_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)sender;
                if (textBox.Visibility == Visibility.Visible)
                {
                    textBox.Focus();
                }
            }
        }

        /// <summary>
        /// Focus leaving the box while edit mode is still on commits the name, so clicking
        /// elsewhere keeps the edit.
        /// </summary>
        private void TextBoxFolderEditMode_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox && ((System.Windows.Controls.TextBox)sender).DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRQ = (JsRuleQuery)((System.Windows.Controls.TextBox)sender).DataContext;
                if (jsRQ.IsFolderEditMode)
                {
                    jsRQ.Name = ((System.Windows.Controls.TextBox)sender).Text;
                    jsRQ.IsFolderEditMode = false;
                }
            }
        }

        /// <summary>
        /// Only the name box of the rule just created by ButtonRuleAdd_Click receives focus, and
        /// only once.
        /// </summary>
        private void TextBoxName_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox && ((System.Windows.Controls.TextBox)sender).DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRQ = (JsRuleQuery)((System.Windows.Controls.TextBox)sender).DataContext;
                if (createdJsRuleQuery != null && createdJsRuleQuery == jsRQ)
                {
                    ((System.Windows.Controls.TextBox)sender).Focus();
                    createdJsRuleQuery = null;
                }
            }
        }

        /// <summary>
        /// Value edits reflow the last column of the row so that it fits the new text.
        /// </summary>
        private void TextBoxParameterValue_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                UpdateLastParametersColumnWidth((TextBox)sender);
            }
        }

        private void TextBoxParameterValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                UpdateLastParametersColumnWidth((TextBox)sender);
            }
        }

        /// <summary>
        /// The position is taken relative to the window, the same reference
        /// TreeView_PreviewMouseMove uses.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_startDragPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only after the pointer moves beyond the system drag distance while the
        /// left button is held and a non-root item is selected; the root folder cannot be dragged.
        /// </summary>
        private void TreeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point nextMousePosition = e.GetPosition(null);
                if (Math.Abs(nextMousePosition.X - m_startDragPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(nextMousePosition.Y - m_startDragPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                {
                    if (treeView != null && treeView.SelectedItem is JsRuleQuery)
                    {
                        var jsRQSelectedRuleOrFolder = (JsRuleQuery)treeView.SelectedItem;
                        if (jsRQSelectedRuleOrFolder.Parent != null)
                        {
                            m_jsRQDragged = jsRQSelectedRuleOrFolder;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A release on an empty Grid area of this tree clears the selection. Otherwise a pending
        /// drag is dropped on the folder under the pointer, if that folder is not the dragged item,
        /// not its current parent and not inside it. The item is removed from its old parent, the
        /// old parent's unresolved count is lowered and the target's raised by the item's count,
        /// and InsertRuleOrFolder places it. The drag ends whether or not the drop is accepted.
        /// </summary>
        private void TreeView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.TreeView)
            {
                if (e.OriginalSource is System.Windows.Controls.Grid)
                {
                    var dependencyObj = GetVisualParentOfType((System.Windows.Controls.Grid)e.OriginalSource, typeof(System.Windows.Controls.TreeView));
                    if (dependencyObj != null && dependencyObj == (System.Windows.Controls.TreeView)sender)
                    {
                        ResetTreeViewSelection();
                    }
                }
                else
                {
                    if (m_jsRQDragged != null)
                    {
                        var dependencyObj = GetVisualParentOfType((DependencyObject)e.OriginalSource, typeof(TreeViewItem));
                        if (dependencyObj is TreeViewItem && ((TreeViewItem)dependencyObj).DataContext is JsRuleQuery)
                        {
                            var jsTargetRSelectedRuleOrFolder = (JsRuleQuery)((TreeViewItem)dependencyObj).DataContext;
                            if (jsTargetRSelectedRuleOrFolder.IsFolder && m_jsRQDragged != jsTargetRSelectedRuleOrFolder && m_jsRQDragged.Parent != jsTargetRSelectedRuleOrFolder)
                            {
                                // Refusing the dragged item's own descendants keeps a folder from
                                // being moved into its own subtree.
                                var sourceAllChildrens = GetAllRules(m_jsRQDragged.Childs);
                                if (sourceAllChildrens != null && !sourceAllChildrens.Contains(jsTargetRSelectedRuleOrFolder))
                                {
                                    m_jsRQDragged.Parent.Childs.Remove(m_jsRQDragged);
                                    m_jsRQDragged.Parent.UnresolvedIssuesCount -= m_jsRQDragged.UnresolvedIssuesCount;
                                    InsertRuleOrFolder(m_jsRQDragged, jsTargetRSelectedRuleOrFolder);
                                    jsTargetRSelectedRuleOrFolder.UnresolvedIssuesCount += m_jsRQDragged.UnresolvedIssuesCount;
                                }
                            }
                        }
                        m_jsRQDragged = null;
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the tree cancels any pending drag.
        /// </summary>
        private void TreeView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_jsRQDragged != null)
            {
                m_jsRQDragged = null;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Only the first ScrollViewer that reports a scroll change is kept.
        /// </summary>
        private void TreeView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (m_treeViewScrollViewer != null)
            {
                return;
            }
            if (e != null && e.OriginalSource is System.Windows.Controls.ScrollViewer)
            {
                var scrollViewer = (System.Windows.Controls.ScrollViewer)e.OriginalSource;
                m_treeViewScrollViewer = scrollViewer;
            }
        }

        /// <summary>
        /// Stores on the rule the item container generator of its parent item, or of the tree
        /// itself, so that GetRuleTreeViewItem can later find the rule's container.
        /// </summary>
        private void TreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                TreeViewItem tvi = (TreeViewItem)sender;
                if (tvi.DataContext is JsRuleQuery)
                {
                    JsRuleQuery jsRQ = (JsRuleQuery)tvi.DataContext;
                    var parentDObj = GetTviParent(tvi);
                    if (parentDObj is TreeViewItem)
                    {
                        jsRQ.ItemContainerGenerator = ((TreeViewItem)parentDObj).ItemContainerGenerator;
                    }
                    else if (parentDObj is System.Windows.Controls.TreeView)
                    {
                        jsRQ.ItemContainerGenerator = ((System.Windows.Controls.TreeView)parentDObj).ItemContainerGenerator;
                    }
                }
            }
        }

        /// <summary>
        /// Marked handled so that the bubbling Selected event does not reach ancestor items and
        /// override this one. Delete needs a non-root item, and rename needs a non-root folder that
        /// is not already in edit mode. When the item has no report to show, the report list is
        /// cleared.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (sender is TreeViewItem && ((TreeViewItem)sender).DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRQ = (JsRuleQuery)((TreeViewItem)sender).DataContext;
                CheckIMButtonStateProvider.ButtonState.ButtonDeleteEnabled = jsRQ.Parent != null;
                CheckIMButtonStateProvider.ButtonState.ButtonFolderRenameEnabled = jsRQ.IsFolder && jsRQ.Parent != null && !jsRQ.IsFolderEditMode;

                if (ShowReport(jsRQ))
                {
                    return;
                }
            }
            listViewReports.ItemsSource = null;
        }

        /// <summary>
        /// Width available to the item's content: the tree width minus the item's horizontal
        /// offset, minus the scroll bar width when the bar shows, minus 36; e.g. an item at x 40 in
        /// a 400-wide tree with a 17-wide scroll bar gets 400 - 40 - 17 - 36 = 307.
        /// </summary>
        private void TreeViewItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                var treeViewItem = (TreeViewItem)sender;
                if (treeViewItem.DataContext is JsRuleQuery)
                {
                    var jsRQ = (JsRuleQuery)treeViewItem.DataContext;
                    var relativePos = treeViewItem.TransformToAncestor(treeView).Transform(new Point(0, 0));
                    var actualVScrollBarWidth = 0.0;
                    if (m_treeViewScrollViewer != null)
                    {
                        actualVScrollBarWidth = m_treeViewScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                            ? System.Windows.SystemParameters.VerticalScrollBarWidth
                            : 0;
                    }
                    jsRQ.ActualWidth = treeView.ActualWidth - relativePos.X - actualVScrollBarWidth - 36; // 36 - эвристика для ЗСК-панели.
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first, adds each rule or folder to CheckIMRulesDict unless its Guid
        /// is already there, and sets the Parent of every child; the Parent of the top-level items
        /// is left as it is.
        /// </summary>
        private void AssignRulesParents(ObservableCollection<JsRuleQuery> rules)
        {
            if (ActiveDocRep == null)
            {
                return;
            }

            foreach (var rule in rules)
            {
                if (!ActiveDocRep.CheckIMRulesDict.ContainsKey(rule.Guid))
                {
                    ActiveDocRep.CheckIMRulesDict.Add(rule.Guid, rule);
                }

                foreach (var childRule in rule.Childs)
                {
                    childRule.Parent = rule;
                }
                AssignRulesParents(rule.Childs);
            }
        }

        /// <summary>
        /// Only non-root folders can be renamed.
        /// </summary>
        private void BeginFolderRename()
        {
            if (treeView.SelectedItem is JsRuleQuery && ((JsRuleQuery)treeView.SelectedItem).IsFolder && ((JsRuleQuery)treeView.SelectedItem).Parent != null)
            {
                ((JsRuleQuery)treeView.SelectedItem).IsFolderEditMode = true;
            }
        }

        /// <summary>
        /// Adds or removes the check box's display name in the owning rule's left or right type
        /// set.
        /// </summary>
        private void CheckBoxIfcTypeCheckedChanged(object sender, RoutedEventArgs e, bool isChecked)
        {
            if (sender is CheckBox)
            {
                CheckBox checkBox = (CheckBox)sender;
                if (checkBox.DataContext is KeyValuePair<string, string>)
                {
                    JsRuleQuery jsRQ = GetCheckBoxIfcTypeParentRule(checkBox);
                    if (jsRQ != null)
                    {
                        var hashSet = IsCheckBoxIfcTypeLeft(checkBox) ? jsRQ.ObjectIfcTypesLeft : jsRQ.ObjectIfcTypesRight;
                        string key = ((KeyValuePair<string, string>)checkBox.DataContext).Key;
                        if (isChecked)
                        {
                            hashSet.Add(key);
                        }
                        else
                        {
                            hashSet.Remove(key);
                        }
                    }
                }
            }
        }

        private void CheckBoxIsRuleEnabledCheckedChanged(object sender, RoutedEventArgs e, bool isCheckded)
        {
            if (sender is CheckBox && ((CheckBox)sender).DataContext is JsRuleQuery)
            {
                ((JsRuleQuery)((CheckBox)sender).DataContext).IsEnabled = isCheckded;
            }
        }

        /// <summary>
        /// A width at or above the maximum is reset to the maximum.
        /// </summary>
        private void LimitColumnHeaderWidthExpanding(GridViewColumnHeader gridViewColumnHeader, SizeChangedEventArgs e, int maxWidth)
        {
            if (e.NewSize.Width >= maxWidth)
            {
                e.Handled = true;
                gridViewColumnHeader.Column.Width = maxWidth;
            }
        }

        /// <summary>
        /// A width at or below the minimum is reset to the minimum.
        /// </summary>
        private void LimitColumnHeaderWidthReduction(GridViewColumnHeader gridViewColumnHeader, SizeChangedEventArgs e, int minWidth)
        {
            if (e.NewSize.Width <= minWidth)
            {
                e.Handled = true;
                gridViewColumnHeader.Column.Width = minWidth;
            }
        }

        /// <summary>
        /// Clears the tree selection only when the selected item's container has keyboard focus and
        /// no rename is running, so Escape inside the rename box is left to that box.
        /// </summary>
        private void ResetTreeViewSelection()
        {
            if (treeView != null && treeView.SelectedItem is JsRuleQuery)
            {
                var selectedJsRuleOrFolder = (JsRuleQuery)treeView.SelectedItem;
                if (!selectedJsRuleOrFolder.IsFolderEditMode)
                {
                    TreeViewItem tviCurrent = GetRuleTreeViewItem(selectedJsRuleOrFolder);
                    if (tviCurrent != null && tviCurrent.IsFocused)
                    {
                        Keyboard.ClearFocus();
                        tviCurrent.IsSelected = false;
                        selectedJsRuleOrFolder.IsFolderEditMode = false;
                        listViewReports.ItemsSource = null;
                        CheckIMButtonStateProvider.ButtonState.ButtonDeleteEnabled = false;
                        CheckIMButtonStateProvider.ButtonState.ButtonFolderRenameEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The button shows the total id count of one side, summed over files, e.g. {a.ifc: {1, 2},
        /// b.ifc: {7}} gives 3; it shows nothing when the total is zero.
        /// </summary>
        private void ShowObjectsCountInButton(Button button, bool isLeft)
        {
            if (button == null)
            {
                return;
            }

            if (button.DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRuleQuery = (JsRuleQuery)button.DataContext;
                Dictionary<string, HashSet<int>> objectIds = isLeft ? jsRuleQuery.ObjectIdsLeft : jsRuleQuery.ObjectIdsRight;
                int objectIdsCount = 0;
                foreach (var objectPathKey in objectIds.Keys)
                {
                    objectIdsCount += objectIds[objectPathKey].Count;
                }
                if (objectIdsCount == 0)
                {
                    button.Content = string.Empty;
                }
                else
                {
                    button.Content = objectIdsCount;
                }
            }
        }

        /// <summary>
        /// A folder shows the reports of all rules beneath it, and a rule shows only its own
        /// report. The method returns false when there is nothing to show, so the caller clears the
        /// list.
        /// </summary>
        private bool ShowReport(JsRuleQuery jsRQ)
        {
            bool reportRepresents = false;
            if (jsRQ != null)
            {
                if (jsRQ.IsFolder)
                {
                    var reports = GetAllReports(jsRQ);
                    if (reports.Count > 0)
                    {
                        listViewReports.ItemsSource = reports;
                        reportRepresents = true;
                    }
                }
                else
                {
                    if (ActiveDocRep.CheckIMReportsDict.ContainsKey(jsRQ.Guid))
                    {
                        listViewReports.ItemsSource = new ObservableCollection<JsReport>() { ActiveDocRep.CheckIMReportsDict[jsRQ.Guid] };
                        reportRepresents = true;
                    }
                }
            }
            return reportRepresents;
        }

        public IfcDocRep GetActiveDocRep()
        {
            return ActiveDocRep;
        }

        /// <summary>
        /// Returns the nearest visual ancestor that is a TreeViewItem or the TreeView itself, or
        /// null if there is none.
        /// </summary>
        private DependencyObject GetTviParent(TreeViewItem tvi)
        {
            DependencyObject parentDObj = System.Windows.Media.VisualTreeHelper.GetParent(tvi);
            while (!(parentDObj is TreeViewItem) && !(parentDObj is System.Windows.Controls.TreeView) && parentDObj != null)
            {
                parentDObj = System.Windows.Media.VisualTreeHelper.GetParent(parentDObj);
            }
            return parentDObj;
        }

        /// <summary>
        /// Returns the nearest proper visual ancestor whose runtime type equals the given type
        /// exactly, so derived types do not match; the result is null when there is no such
        /// ancestor or when an argument is null.
        /// </summary>
        private DependencyObject GetVisualParentOfType(DependencyObject dependencyObject, Type type)
        {
            DependencyObject parent = null;
            if (dependencyObject != null && type != null)
            {
                parent = VisualTreeHelper.GetParent(dependencyObject);
                while (parent != null)
                {
                    if (parent.GetType() == type)
                    {
                        break;
                    }
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }
            return parent;
        }

        /// <summary>
        /// Climbs from the parent while the current element is a FrameworkElement with a non-null
        /// DataContext of another type. It stops at the first element whose DataContext has the
        /// given type, at one with a null DataContext, or at a non-FrameworkElement, so callers
        /// must check the DataContext of the result.
        /// </summary>
        private DependencyObject GetVisualParentWidthDatacontextOfType(DependencyObject dependencyObject, Type type)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);
            while (parent is FrameworkElement && ((FrameworkElement)parent).DataContext != null && ((FrameworkElement)parent).DataContext.GetType() != type)
            {
                parent = GetVisualParentWidthDatacontextOfType(parent, type);
            }
            return parent;
        }

        /// <summary>
        /// Получение коллекции всех правил и папок (в любых вложениях папок).
        /// </summary>
        private ObservableCollection<JsRuleQuery> GetAllRules(ObservableCollection<JsRuleQuery> jsRules)
        {
            // Pre-order flattening into a new collection: a tree Root[F1[R1], R2] yields Root, F1,
            // R1, R2, and a null input gives an empty collection.
            ObservableCollection<JsRuleQuery> rules = new ObservableCollection<JsRuleQuery>();
            if (jsRules != null)
            {
                foreach (var jsRule in jsRules)
                {
                    rules.Add(jsRule);
                    foreach (var childRule in GetAllRules(jsRule.Childs))
                    {
                        rules.Add(childRule);
                    }
                }
            }
            return rules;
        }

        /// <summary>
        /// Получение коллекции всех отчетов для проверок (всех их в любых вложениях папок).
        /// </summary>
        private ObservableCollection<JsReport> GetAllReports(JsRuleQuery jsRuleQuery)
        {
            // Includes the item's own report when the item is a rule, then the reports of every
            // rule in its subtree, in pre-order.
            ObservableCollection<JsReport> reports = new ObservableCollection<JsReport>();
            if (!jsRuleQuery.IsFolder && ActiveDocRep.CheckIMReportsDict.ContainsKey(jsRuleQuery.Guid))
            {
                reports.Add(ActiveDocRep.CheckIMReportsDict[jsRuleQuery.Guid]);
            }
            foreach (var childRule in GetAllRules(jsRuleQuery.Childs))
            {
                if (!childRule.IsFolder && ActiveDocRep.CheckIMReportsDict.ContainsKey(childRule.Guid))
                {
                    reports.Add(ActiveDocRep.CheckIMReportsDict[childRule.Guid]);
                }
            }
            return reports;
        }

        /// <summary>
        /// Finds the ComboBoxItem above the check box and returns the combo box that generated that
        /// item, or null.
        /// </summary>
        private ComboBox GetParentComboBox(CheckBox checkBox)
        {
            ComboBox comboBox = null;
            if (checkBox != null)
            {
                DependencyObject dependencyObj = checkBox;
                while (dependencyObj != null)
                {
                    dependencyObj = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObj);
                    if (dependencyObj is ComboBoxItem)
                    {
                        break;
                    }
                }
                if (dependencyObj is ComboBoxItem)
                {
                    var objectFromItemContainer = ItemsControl.ItemsControlFromItemContainer(dependencyObj);
                    if (objectFromItemContainer is ComboBox)
                    {
                        comboBox = (ComboBox)objectFromItemContainer;
                    }
                }
            }
            return comboBox;
        }

        /// <summary>
        /// The owning rule is taken from the nearest ancestor whose DataContext is a JsRuleQuery.
        /// </summary>
        private JsRuleQuery GetCheckBoxIfcTypeParentRule(CheckBox checkBox)
        {
            JsRuleQuery jsRQ = null;
            if (checkBox != null)
            {
                DependencyObject visibleParent = GetVisualParentWidthDatacontextOfType(checkBox, typeof(JsRuleQuery));
                if (visibleParent is FrameworkElement)
                {
                    FrameworkElement frameworkElement = (FrameworkElement)visibleParent;
                    if (frameworkElement.DataContext is JsRuleQuery)
                    {
                        jsRQ = (JsRuleQuery)frameworkElement.DataContext;
                    }
                }
            }
            return jsRQ;
        }

        /// <summary>
        /// double.TryParse writes 0 when parsing fails, so only a null value keeps double.MinValue.
        /// </summary>
        private double GetDoubleValue(object value)
        {
            double outValue = double.MinValue;
            if (value != null)
            {
                double.TryParse(value.ToString(), out outValue);
            }
            return outValue;
        }

        /// <summary>
        /// The container lookup uses the generator stored by TreeViewItem_Loaded; before the item
        /// has loaded, the method returns null.
        /// </summary>
        private TreeViewItem GetRuleTreeViewItem(JsRuleQuery jsRQ)
        {
            TreeViewItem tvi = null;

            if (jsRQ != null && jsRQ.ItemContainerGenerator != null)
            {
                var depObj = jsRQ.ItemContainerGenerator.ContainerFromItem(jsRQ);
                if (depObj is TreeViewItem)
                {
                    tvi = (TreeViewItem)depObj;
                }
            }
            return tvi;
        }

        /// <summary>
        /// Adds a child while keeping folders ahead of rules in the target's list: a folder is
        /// inserted before the first rule, a rule is appended, and when the last child is a folder,
        /// anything is appended. E.g. [F1, R1, R2] plus a new folder F2 gives [F1, F2, R1, R2].
        /// Parent is set only when an insert happened.
        /// </summary>
        private void InsertRuleOrFolder(JsRuleQuery jsRQ, JsRuleQuery jsRQTarget)
        {
            if (jsRQ == null || jsRQTarget == null)
            {
                return;
            }

            if (jsRQTarget.Childs == null)
            {
                return;
            }
            var rules = jsRQTarget.Childs;
            if (rules.Any())
            {
                if (rules.Last().IsFolder)
                {
                    rules.Add(jsRQ);
                }
                else
                {
                    if (jsRQ.IsFolder)
                    {
                        for (int i = 0; i < rules.Count; i++)
                        {
                            if (!rules[i].IsFolder)
                            {
                                rules.Insert(i, jsRQ);
                                break;
                            }
                        }
                    }
                    else
                    {
                        rules.Add(jsRQ);
                    }
                }
            }
            else
            {
                rules.Add(jsRQ);
            }
            jsRQ.Parent = jsRQTarget;
        }

        /// <summary>
        /// The side is chosen by the name of the parent combo box; when no combo box is found, the
        /// left side is assumed.
        /// </summary>
        private bool IsCheckBoxIfcTypeLeft(CheckBox checkBox)
        {
            bool isLeft = true;
            if (checkBox != null)
            {
                ComboBox comboBoxParent = GetParentComboBox(checkBox);
                if (comboBoxParent != null)
                {
                    isLeft = comboBoxParent.Name == "comboBoxIfcTypesLeft";
                }
            }
            return isLeft;
        }

        /// <summary>
        /// Serializes the bound tree, wrapped in a JsRuleRoot, and writes it as a version 1.0
        /// McStream block holding one string, the format GlobalEvents_ActivateDocument reads; when
        /// the tree is unbound, nothing is written.
        /// </summary>
        private void WriteRulesToDocument()
        {
            if (treeView.ItemsSource is ObservableCollection<JsRuleQuery>)
            {
                string json = JsonConvert.SerializeObject(new JsRuleRoot() { rules = (ObservableCollection<JsRuleQuery>)treeView.ItemsSource });
                byte[] rawData = null;
                if (json != null)
                {
                    McStream mcStream = new McStream();
                    if (mcStream.PutVersion(1, 0) && mcStream.PutString(json) && mcStream.WriteVersionBlockEnd() && mcStream.GetRawData(out rawData))
                    {
                        m_activeDoc.WriteBynaryData("IfcCheckModelRulesScriptStorage", rawData);
                    }
                }
            }
        }

        /// <summary>
        /// Writes CheckIMReportsDict as JSON keyed by rule Guid, in the same versioned block
        /// format; the write is skipped without a valid active document.
        /// </summary>
        private void WriteReportsToDocument()
        {
            if (m_activeDoc == null || m_activeDoc.ID.IsNull || ActiveDocRep.CheckIMReportsDict == null)
            {
                return;
            }
            string json = JsonConvert.SerializeObject(ActiveDocRep.CheckIMReportsDict);
            byte[] rawData = null;
            if (json != null)
            {
                McStream mcStream = new McStream();
                if (mcStream.PutVersion(1, 0) && mcStream.PutString(json) && mcStream.WriteVersionBlockEnd() && mcStream.GetRawData(out rawData))
                {
                    m_activeDoc.WriteBynaryData("IfcCheckModelReportsStorage", rawData);
                }
            }
        }

        /// <summary>
        /// Builds the combo box summary from the selected type names in the order the mapping
        /// enumerates its keys, e.g. Wall and Door selected give "Door, Wall". With nothing
        /// selected the summary is the fixed all-types text. Returns whether the text changed.
        /// </summary>
        private bool UpdateComboBoxIfcTypeText(ComboBox comboBox)
        {
            bool isTextChanged = false;
            if (comboBox != null && comboBox.DataContext is JsRuleQuery)
            {
                JsRuleQuery jsRQ = (JsRuleQuery)comboBox.DataContext;
                bool isLeft = comboBox.Name == "comboBoxIfcTypesLeft";
                var hashSet = isLeft ? jsRQ.ObjectIfcTypesLeft : jsRQ.ObjectIfcTypesRight;
                string oldText = isLeft ? jsRQ.ObjectIfcTypesComboBoxLeftText : jsRQ.ObjectIfcTypesComboBoxRightText;
                string newText = string.Empty;

                int hashSetCount = hashSet.Count;
                int hashSetIndex = 0;
                foreach (var ifcType in m_ifcTypesForComboBoxes.Keys)
                {
                    if (hashSet.Contains(ifcType))
                    {
                        // Whether a separator follows a name depends on how many selected names
                        // remain, counted from the size of the set.
                        newText += hashSetIndex < hashSetCount - 1 ? ifcType + ", " : ifcType;
                        hashSetIndex++;
                    }
                }
                newText = string.IsNullOrWhiteSpace(newText) ? "Все" : newText;
                isTextChanged = oldText != newText;

                if (isLeft)
                {
                    jsRQ.ObjectIfcTypesComboBoxLeftText = newText;
                }
                else
                {
                    jsRQ.ObjectIfcTypesComboBoxRightText = newText;
                }
            }
            return isTextChanged;
        }

        /// <summary>
        /// Setting the last column's width to 0 and then to NaN (auto) makes it measure again, so
        /// it grows or shrinks to fit the current content.
        /// </summary>
        private void UpdateLastParametersColumnWidth(TextBox textBox)
        {
            if (textBox != null)
            {
                var dependencyObject = GetVisualParentOfType(textBox, typeof(GridViewRowPresenter));
                if (dependencyObject is GridViewRowPresenter)
                {
                    GridViewRowPresenter gridViewRowPresenter = (GridViewRowPresenter)dependencyObject;
                    if (gridViewRowPresenter.Columns.Any())
                    {
                        GridViewColumn lastGridViewColumn = gridViewRowPresenter.Columns.Last();
                        lastGridViewColumn.Width = 0;
                        lastGridViewColumn.Width = double.NaN;
                    }
                }
            }
        }
    }
}
