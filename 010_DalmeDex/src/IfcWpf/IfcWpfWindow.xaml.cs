/*
 * Hosts a WPF tree of the IFC models in the active platform document and keeps it in step with
 * platform events. It runs in one of two modes. The parameterless constructor builds a modal
 * variant that shows only the grouping controls and places itself in its own native child window
 * through Initialize. The other constructor builds a panel variant whose WinForms wrapper decides
 * whether its tab is visible. Document, command, change, preselect and selection handlers update
 * the shown document representation (m_aDocRep) and the tree. While the tab is hidden, they set
 * "need to update" flags on that representation instead. Toolbar handlers run platform commands or
 * open dialogs, and m_isCommand carries the end of a command into the next change-completed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.BimControls;
using Pelvira.Wpf.Controls.PropertyGrid;

using DalmeDex.IfcWpf.ISD;
using DalmeDex.IfcWpf.GD;
using XamlWindow = System.Windows.Window;

using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace DalmeDex.IfcWpf
{
    public partial class IfcWpfWindow : System.Windows.Controls.UserControl,
        IWpfNetBimTreeView, INotifyPropertyChanged, IDisposable
    {
        //-------------------------------------------------
        HwndSource m_hwndSource;
        /// <summary>
        /// Fixed at construction: true only for the parameterless constructor. Modal instances
        /// create their HwndSource in Initialize, while panel instances take it from the visual
        /// tree on Loaded.
        /// </summary>
        bool m_isModal;
        /// <summary>
        /// Passed to Utils.GetTabVisibility to decide whether handlers update the tree now or only
        /// flag the document representation for later. It is never assigned in the modal
        /// constructor.
        /// </summary>
        System.Windows.Forms.UserControl m_panelWrapper;
        /// <summary>
        /// The document representation the tree currently shows. Deactivation and closing the shown
        /// document set it to null, and most handlers return early or skip their work while it is
        /// null.
        /// </summary>
        IfcDocRep m_aDocRep;
        /// <summary>
        /// Set at the end of GlobalEvents_CommandEnded unless the tab is hidden with a filled tree.
        /// GlobalEvents_ChangesCompleted reads it to choose between re-selecting objects in the
        /// model and syncing checkboxes, then resets it in its finally block.
        /// </summary>
        bool m_isCommand;
        /// <summary>
        /// Set by the delete and show-only-this buttons before they start their platform command,
        /// so the resulting selection change can be traced back to the panel.
        /// </summary>
        bool m_isSelectionChangedByPanel;
        bool m_isSelectionChangedByPlatform;

        //-------------------------------------------------
        IfcNodeRep m_propertyGridCurrentIfcNodeRep;
        public McDynamicProperty m_property;
        public Type m_propType;
        public object m_propValue;

        //-------------------------------------------------
        bool m_changeSelectionStarted;
        /// <summary>
        /// The deactivate and activate flags are set by the document handlers and cleared after
        /// each dispatched selection batch. When both are set by the time the batch runs, the batch
        /// first raises m_isDocumentChangedFlag.
        /// </summary>
        bool m_deactivateDocumentFlag;
        bool m_activateDocumentFlag;
        bool m_isDocumentChangedFlag;

        //-------------------------------------------------
        Thread m_modelFilesChangeCheckThread;
        /// <summary>
        /// The scroll viewer taken from the tree view template on Loaded. It stays null if the
        /// template has no part with that name.
        /// </summary>
        ScrollViewer m_scrollViewer;
        bool m_isBlockScrollChanged;
        bool m_isScrollViewerStateApplyingInModal;
        int m_scrollViewerStateApplyingInModalTryCounter;

        //-------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Read-only view of the mode chosen by the constructor. Several buttons and Reload,
        /// Initialize and GetCheckedIfcItems branch on it.
        /// </summary>
        public bool IsModal
        {
            get { return m_isModal; }
        }

        //-------------------------------------------------
        public IfcWpfWindow()
        {
            // Must run first, because every later line touches named elements from the XAML.
            InitializeComponent();

            // Only this constructor sets the modal mode. The panel constructor leaves it false.
            m_isModal = true;

            SetIfcWpfWindowInteraction();

            // Gives the tree area a one-pixel border on its top and left edges only, in the
            // theme's active border brush.
            borderTreeViewAndImportButton.BorderBrush = ThemeProvider.Theme.SystemActiveBorderBrush;
            borderTreeViewAndImportButton.BorderThickness = new Thickness(1, 1, 0, 0);
            borderTreeViewAndImportButton.Margin = new Thickness(0);

            // The modal variant has no property grid: the splitter and grid are collapsed and
            // their row gets zero star height, so the tree takes the full height.
            gridSplitter.Visibility = Visibility.Collapsed;
            borderPropertyGrid.Visibility = Visibility.Collapsed;
            propertyGridRowDef.Height = new GridLength(0, GridUnitType.Star);

            // Every toolbar item except the grouping combo box and the grouping button is
            // collapsed, so the modal variant offers grouping only.
            foreach (FrameworkElement item in toolBar.Items)
            {
                if (item == comboBoxGrouping || item == buttonGrouping)
                {
                    item.Visibility = Visibility.Visible;
                    continue;
                }

                item.Visibility = Visibility.Collapsed;
            }
        }

        //-------------------------------------------------
        public IfcWpfWindow(System.Windows.Forms.UserControl panelWrapper)
        {
            InitializeComponent();

            // Panel mode: the wrapper is kept for the tab-visibility checks in the event handlers.
            m_panelWrapper = panelWrapper;

            SetIfcWpfWindowInteraction();
        }

        //-------------------------------------------------
        public bool Initialize(System.Windows.Forms.IWin32Window owner, int x, int y, int width, int height)
        {
            bool result = false;

            try
            {
                if (IsModal)
                {
                    HwndSourceParameters hwndSourceParameters = new HwndSourceParameters()
                    {
                        ParentWindow = owner.Handle,
                        PositionX = x,
                        PositionY = y,
                        Width = width,
                        Height = height,
                        WindowStyle = 0x50000000
                    };

                    m_hwndSource = new HwndSource(hwndSourceParameters);
                    // Making this control the root visual is what renders the WPF content inside
                    // the native child window.
                    m_hwndSource.RootVisual = this;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }

            return result;
        }

        //-------------------------------------------------
        public IntPtr GetHandle()
        {
            // Returns zero before Initialize or Loaded has found a source, and again after
            // Unloaded has cleared it.
            if (m_hwndSource != null)
            {
                return m_hwndSource.Handle;
            }

            return IntPtr.Zero;
        }

        //-------------------------------------------------
        readonly int WM_GETDLGCODE = 0x87;
        readonly int WM_ERASEBKGND = 0x14;

        /// <summary>
        /// Modal only: rebuilds the tree for whichever document is active right now. It returns
        /// false in panel mode or when there is no active document.
        /// </summary>
        public bool Reload()
        {
            bool result = false;

            if (IsModal) 
            {
                McDocument aDoc = McDocumentsManager.GetActiveDoc();
                if (aDoc != null) 
                {
                    RunActivateDocumentActions(aDoc.ID);
                    result = true;
                }
            }

            return result;
        }

        //-------------------------------------------------
        bool m_isNeedIfcItemsCheck = true;
        /// <summary>
        /// Tracked set of checked object handles. CheckIfcItems reads it to skip the unchecking
        /// pass when asked to check nothing and nothing is checked.
        /// </summary>
        public HashSet<long> m_checkedIfcObjectHandles = new HashSet<long>();

        //-------------------------------------------------
        public bool CheckIfcItems(ICollection<long> handles)
        {
            if (m_aDocRep == null || treeView == null)
            {
                return false;
            }

            if (m_isNeedIfcItemsCheck)
            {
                // Selection is cleared before any checkbox change, on both the non-empty and the
                // empty path.
                treeView.ResetSelection();

                // Non-empty input: every item is unchecked first, then only the given handles are
                // checked. For example, with {5, 9} checked and input {9, 12}, the result is
                // exactly {9, 12}.
                if (handles.Any())
                {
                    if (UncheckTreeViewItems())
                    {
                        ChangeCheckBoxStateByNodeHandle(handles, true);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Empty input with nothing tracked as checked needs no work.
                    if (!m_checkedIfcObjectHandles.Any())
                    {
                        return true;
                    }

                    // Empty input with something checked: unchecking everything is the whole
                    // result.
                    if (!UncheckTreeViewItems())
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Skipped pass right after GetCheckedIfcItems returned items: re-arm so the
                // following call is applied.
                m_isNeedIfcItemsCheck = true;
            }

            return true;
        }

        //-------------------------------------------------
        public ICollection<long> GetCheckedIfcItems()
        {
            // Collects the handles of every node representation, across all IFC file
            // representations, whose Visibility is true. Nodes with a zero handle are left out. It
            // returns null in panel mode, without a document representation, or when enumeration
            // throws, so callers must tell null apart from an empty set.
            HashSet<long> result = null;

            if (IsModal && m_aDocRep != null)
            {
                try
                {
                    result = new HashSet<long>();

                    foreach (var item in m_aDocRep.IfcFileReps)
                    {
                        foreach (var subItem in item.Value.IfcNodeReps)
                        {
                            if (subItem.Visibility && subItem.Node.Handle != 0)
                            {
                                result.Add(subItem.Node.Handle);
                            }
                        }
                    }

                    // Only a non-empty result suppresses the next CheckIfcItems pass; an empty set
                    // leaves the flag armed.
                    if (result.Any())
                    {
                        m_isNeedIfcItemsCheck = false;
                    }
                }
                catch (Exception ex)
                {
                    result = null;
                    ex.DebugOutputMessage();
                }
            }

            return result;
        }

        //-------------------------------------------------
        public void SetCallBack(McNetBimTreeViewCallBack pCallBack)
        {
        }

        //-------------------------------------------------
        public void Dispose()
        {
        }

        //-------------------------------------------------
        private void ifcWpfWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Panel mode has no HwndSource of its own, so it uses the one hosting this visual once
            // the control is in a window.
            if (!IsModal && m_hwndSource == null)
            {
                m_hwndSource = PresentationSource.FromVisual(sender as System.Windows.Media.Visual) as HwndSource;
            }

            if (m_hwndSource != null)
            {
                // Hooking here lets ChildHwndSourceHook see WM_GETDLGCODE and WM_ERASEBKGND for
                // the hosting window. Unloaded removes the hook again.
                m_hwndSource.AddHook(ChildHwndSourceHook);
            }

            if (treeView != null)
            {
                // Looks up the tree view's internal scroll viewer by its template part name to
                // listen for scroll changes. A missing or differently typed part leaves
                // m_scrollViewer unchanged.
                object scrollViewer = treeView.Template.FindName("_tv_scrollviewer_", treeView);
                if (scrollViewer is ScrollViewer)
                {
                    m_scrollViewer = (ScrollViewer)scrollViewer;
                }

                if (m_scrollViewer != null)
                {
                    m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }

            // Invoking an empty action on the control's own dispatcher at Normal priority makes
            // this call wait until that operation is processed. Work already queued ahead of it at
            // that priority or higher therefore runs before Loaded returns.
            this.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Normal);
        }

        //-------------------------------------------------
        private void ifcWpfWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_hwndSource != null)
            {
                // Removes the hook and forgets the source. In panel mode the next Loaded looks the
                // source up again from the visual tree.
                m_hwndSource.RemoveHook(ChildHwndSourceHook);
            }
            m_hwndSource = null;
        }

        //-------------------------------------------------
        private IntPtr ChildHwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETDLGCODE)
            {
                if (this.IsKeyboardFocusWithin)
                {
                    handled = true;
                    return new IntPtr(0x8D);
                }
            }
            else if (msg == WM_ERASEBKGND)
            {
                RunActivateTabActions();
            }

            return IntPtr.Zero;
        }

        //-------------------------------------------------
        private void GlobalEvents_ActivateDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                // Set before rebuilding, so a selection batch dispatched afterwards can see that a
                // document switch took place.
                m_activateDocumentFlag = true;

                // Rebuilds the tree for the newly activated document.
                RunActivateDocumentActions(e.Document.ID);
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_DeactivateDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                // Deactivation drops the shown document without removing its stored
                // representation. The tree is emptied and disabled, and the property grid gets the
                // empty descriptor until another document is activated.
                m_aDocRep = null;
                if (treeView != null)
                {
                    treeView.ItemsSource = null;
                    treeView.IsEnabled = false;
                }
                if (propertyGrid != null)
                {
                    propertyGrid.SelectedObject = m_emptyCustomTypeDescriptor;
                }
                ResetIfcPanelControls();

                // Recorded for the selection batch, which pairs it with the activate flag to
                // detect a document switch.
                m_deactivateDocumentFlag = true;
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_CloseDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                McObjectId docId = e.Document.ID;

                // Only documents that have a stored representation are processed. The document is
                // removed from both the normal and the modal maps before deciding whether the
                // panel itself needs clearing.
                if (!Initializer.DocReps.ContainsKey(docId))
                {
                    return;
                }

                Initializer.DocReps.Remove(docId);
                Initializer.DocRepsModal.Remove(docId);

                // Closing a document other than the one shown leaves the panel untouched.
                if (m_aDocRep != null && m_aDocRep.Id != docId)
                {
                    return;
                }

                // The change-check thread is stopped before the property grid and tree are
                // cleared, so it stops working on the closing document.
                InterruptExistingModelFilesChangeCheckThread();
                ResetPropertyGrid();

                if (treeView != null)
                {
                    treeView.ItemsSource = null;
                }

                if (m_aDocRep != null && m_aDocRep.Id == docId)
                {
                    m_aDocRep = null;
                }

                ResetIfcPanelControls();
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_SaveDocument(object sender, DocumentEventArgs e)
        {
            try
            {
                // On save, the folder mapping and the IFC plan model paths are written into the
                // active document, in that order.
                WriteVirtualCatalogPathsMappingToActiveDocument();
                WriteIfcPlansModelsPathsToActiveDocument();
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        readonly string m_COMMAND_IMPORT_IFC_PLANS = "mc" + Pelvira.BimAccess.CommandNames.ImportIfcPlans;
        readonly string m_COMMAND_PPR = "mcppr";
        /// <summary>
        /// Snapshot of the document's imported IFC paths taken when the import-plans command
        /// starts. GlobalEvents_CommandEnded diffs against it to find the paths the command added.
        /// </summary>
        HashSet<string> m_importedIfcFilePathsForImportIfcPlansCommand = new HashSet<string>();
        /// <summary>
        /// Set when the ppr command starts while the panel tab is visible.
        /// </summary>
        bool m_isSelectionChangedActionsRunnedByPprCommand;

        public List<string> m_importedByDropIfcFolderPaths = new List<string>();
        public List<string> m_importedByDropIfcFilePaths = new List<string>();

        private void GlobalEvents_CommandStart(object sender, StringEventArgs e)
        {
            try
            {
                // Null or blank command names are ignored.
                if (e == null || string.IsNullOrWhiteSpace(e.Value))
                {
                    return;
                }

                string commandName = e.Value.ToLower();

                if (commandName == m_COMMAND_IMPORT_IFC_PLANS)
                {
                    if (m_aDocRep != null)
                    {
                        // The import folder is brought up to date before the paths snapshot is
                        // taken.
                        ActualizeActiveDocRepImportFolder();

                        // Cleared before refilling, so only the paths present at this command
                        // start are kept.
                        m_importedIfcFilePathsForImportIfcPlansCommand.Clear();

                        McBimAccess bimAccess = McDynamicBimAccess.GetAccess();
                        if (bimAccess != null)
                        {
                            List<string> ifcFilePaths = bimAccess.GetImportedIfcPaths(m_aDocRep.Id);
                            if (ifcFilePaths != null)
                            {
                                foreach (string path in ifcFilePaths)
                                {
                                    m_importedIfcFilePathsForImportIfcPlansCommand.Add(path);
                                }
                            }
                        }
                    }
                }
                else if (commandName == m_COMMAND_PPR)
                {
                    if (Utils.GetTabVisibility(m_panelWrapper))
                    {
                        m_isSelectionChangedActionsRunnedByPprCommand = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_CommandEnded(object sender, StringEventArgs e)
        {
            try
            {
                // Handles the end of any command. After import-plans it adds the newly imported
                // plan paths. It then either defers the selection refresh while the tab is hidden,
                // or raises m_isCommand for the change-completed event that follows.
                if (e != null)
                {
                    bool isTabVisible = Utils.GetTabVisibility(m_panelWrapper);

                    if (m_aDocRep != null && treeView != null)
                    {
                        if (e.Value.ToLower() == m_COMMAND_IMPORT_IFC_PLANS)
                        {
                            McBimAccess bimAccess = McDynamicBimAccess.GetAccess();
                            if (bimAccess != null)
                            {
                                List<string> ifcFilePaths = bimAccess.GetImportedIfcPaths(m_aDocRep.Id);
                                // Only a growth in the path count is treated as an import. For
                                // example, with snapshot {a, b} and current {a, b, c}, Except
                                // yields c, which is added to IfcPlansPaths.
                                if (ifcFilePaths != null && m_importedIfcFilePathsForImportIfcPlansCommand.Count < ifcFilePaths.Count)
                                {
                                    foreach (string path in ifcFilePaths.Except(m_importedIfcFilePathsForImportIfcPlansCommand).ToList())
                                    {
                                        m_aDocRep.IfcPlansPaths.Add(path);
                                    }

                                    // A visible tab rebuilds the tree at once; a hidden one marks
                                    // the document representation for a rebuild when it is shown.
                                    if (isTabVisible)
                                    {
                                        UpdateActiveDocTreeView();
                                    }
                                    else
                                    {
                                        m_aDocRep.IsNeedToUpdateTreeView = true;
                                    }
                                }
                            }
                            // The snapshot and the import target folder are reset after every
                            // import-plans command, whether or not anything was added.
                            m_importedIfcFilePathsForImportIfcPlansCommand.Clear();
                            m_importTargetTviRepFolder = null;
                        }

                        // With a filled tree and a hidden tab, the selection is marked stale and
                        // the handler returns before m_isCommand is set. The next change-completed
                        // event then takes its non-command path.
                        if (treeView.Items.Count != 0 && !isTabVisible)
                        {
                            m_aDocRep.IsNeedToUpdateTreeViewSelection = true;

                            return;
                        }
                    }

                    m_isCommand = true;
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_ChangesCompleted(object sender, ChangesEventsArgs e)
        {
            // Applies the object changes the platform reports for the finished operation to the
            // shown document representation. Erased, restored, hidden and shown handles update the
            // tracked sets and node flags. After a command, it re-selects the tree selection in
            // the model; otherwise it syncs checkboxes and refreshes properties. It returns early
            // when there is no BIM access object.
            try
            {
                McBimAccess bimAccess = McDynamicBimAccess.GetAccess();
                if (bimAccess == null)
                {
                    return;
                }

                if (m_aDocRep != null && treeView != null)
                {
                    bool isTabVisible = Utils.GetTabVisibility(m_panelWrapper);

                    // erased
                    ICollection<long> erasedHandles = bimAccess.GetCommandErasedObjects();
                    // restored
                    ICollection<long> restoredHandles = bimAccess.GetCommandRestoredObjects();

                    // Every erased handle is recorded, even one with no node representation. Known
                    // nodes are flagged as erased, and grouping counts are decremented only while
                    // the tab is visible.
                    foreach (long handle in erasedHandles)
                    {
                        m_aDocRep.ErasedObjectHandles.Add(handle);
                        if (m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        {
                            IfcNodeRep ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                            if (ifcNodeRep != null)
                            {
                                ifcNodeRep.Erased = true;
                                if (isTabVisible && ifcNodeRep.TviRep != null)
                                {
                                    UpdateGroupingTreeItemVisibleItemsCount(ifcNodeRep.TviRep, false);
                                }
                            }
                        }
                    }

                    // Restored handles mirror the erase loop: each one leaves the erased set, its
                    // node is unflagged, and the visible grouping count is incremented.
                    foreach (long handle in restoredHandles)
                    {
                        m_aDocRep.ErasedObjectHandles.Remove(handle);
                        if (m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        {
                            IfcNodeRep ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                            if (ifcNodeRep != null)
                            {
                                ifcNodeRep.Erased = false;
                                if (isTabVisible && ifcNodeRep.TviRep != null)
                                {
                                    UpdateGroupingTreeItemVisibleItemsCount(ifcNodeRep.TviRep, true);
                                }
                            }
                        }
                    }

                    // hidden
                    ICollection<long> hiddenHandles = bimAccess.GetCommandHiddenObjects();
                    // shown
                    ICollection<long> shownHandles = bimAccess.GetCommandShownObjects();

                    // Hidden and shown handles always update the tracked hidden set. Checkboxes
                    // follow only when the tab is visible and the change did not come from a
                    // finished command.
                    foreach (long handle in hiddenHandles)
                    {
                        m_aDocRep.HiddenObjectHandles.Add(handle);
                        if (isTabVisible && !m_isCommand && m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        {
                            IfcNodeRep ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                            if (ifcNodeRep.TviRep != null)
                            {
                                ChangeCheckBoxStateByTviRep(ifcNodeRep.TviRep, false);
                            }
                        }
                    }

                    foreach (long handle in shownHandles)
                    {
                        m_aDocRep.HiddenObjectHandles.Remove(handle);
                        if (isTabVisible && !m_isCommand && m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        {
                            IfcNodeRep ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                            if (ifcNodeRep.TviRep != null)
                            {
                                ChangeCheckBoxStateByTviRep(ifcNodeRep.TviRep, true);
                            }
                        }
                    }

                    // After a command, objects selected in the tree are selected again in the
                    // model. These are the selected common items whose node is visible and has a
                    // non-zero handle, so the platform selection matches the panel.
                    if (isTabVisible && m_isCommand && m_aDocRep.SelectedTviRepsWithIndices.Any())
                    {
                        HashSet<long> handles = new HashSet<long>();
                        foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                        {
                            if (tviRep is TviRepCommon && ((TviRepCommon)tviRep).IfcNodeRep != null)
                            {
                                IfcNodeRep repNode = ((TviRepCommon)tviRep).IfcNodeRep;
                                long handle = repNode.Node.Handle;

                                if (handle != 0 && repNode.Visibility)
                                {
                                    handles.Add(handle);
                                }
                            }
                        }

                        if (handles.Count != 0)
                        {
                            bimAccess.SelectObjects(m_aDocRep.Id, handles, true);
                        }
                    }

                    // update properties
                    if (isTabVisible && !m_isCommand)
                    {
                        // The properties are refreshed only when exactly one tree item is selected
                        // and its node Guid is among the nodes the operation changed.
                        ICollection<Guid> changedNodeGuids = bimAccess.GetCommandChangedNodes();
                        if (changedNodeGuids.Count != 0 && m_aDocRep.SelectedTviRepsWithIndices.Count == 1)
                        {
                            TviRep singleTviRep = m_aDocRep.SelectedTviRepsWithIndices.Values.First();
                            if (singleTviRep != null && singleTviRep.IfcNodeRep != null)
                            {
                                IfcNodeRep repNode = singleTviRep.IfcNodeRep;
                                if (changedNodeGuids.ToList().Exists(x => x.Equals(repNode.Node.Id)))
                                {
                                    ShowSelectedIfcObjectProperties();
                                }
                            }
                        }
                    }

                    // A hidden tab defers the tree selection update until the panel is shown
                    // again.
                    if (!isTabVisible)
                    {
                        m_aDocRep.IsNeedToUpdateTreeViewSelection = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
            finally
            {
                // Reset in finally, so one command's flag never leaks into a later change event,
                // even when processing throws.
                m_isCommand = false;
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_CustomEvent(object sender, CustomEventEventArgs e)
        {
            try
            {
                // On a theme change, the theme colors are reloaded and the tree is given the new
                // resources.
                if (e.Event == CustomEventEventArgs.CustomEventEnum.ThemeManagerThemeChanged)
                {
                    if (ThemeProvider.Theme != null)
                    {
                        ThemeProvider.Theme.UpdateThemeColors();
                        if (treeView != null)
                        {
                            treeView.UpdateResources();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        McObjectId m_oldPreselectObjectId = new McObjectId(Guid.Empty);
        McObjectId m_newPreselectObjectId = new McObjectId(Guid.Empty);

        //-------------------------------------------------
        private void GlobalEvents_PreselectObject(object sender, ObjectEventArgs e)
        {
            try
            {
                if (!Utils.GetTabVisibility(m_panelWrapper))
                {
                    return;
                }

                // watch selection of selected tvi in treeview
                m_oldPreselectObjectId = m_newPreselectObjectId;
                m_newPreselectObjectId = e.ObjectId;

                SetTviRepPreselectValue(m_newPreselectObjectId.Handle, true);
                SetTviRepPreselectValue(m_oldPreselectObjectId.Handle, false);
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        private void GlobalEvents_SelectionChanged(object sender, SelChangedEventArgs e)
        {
            try
            {
                // refresh selection while panel is changing after selecting in another tab
                if (!Utils.GetTabVisibility(m_panelWrapper))
                {
                    if (m_aDocRep != null)
                    {
                        m_aDocRep.IsNeedToUpdateTreeViewSelection = true;
                    }
                    return;
                }

                // Coalesces bursts of selection events. The first event queues one Send-priority
                // batch; later events arriving before it runs are dropped. The batch runs with the
                // arguments of the first event and then clears the guard and the document flags.
                if (!m_changeSelectionStarted)
                {
                    m_changeSelectionStarted = true;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (m_deactivateDocumentFlag && m_activateDocumentFlag)
                        {
                            m_isDocumentChangedFlag = true;
                        }

                        RunSelectionChangedActions(e);

                        m_changeSelectionStarted = false;
                        m_deactivateDocumentFlag = false;
                        m_activateDocumentFlag = false;
                    }), DispatcherPriority.Send);
                }
            }
            catch (Exception ex)
            {
                ex.DebugOutputMessage();
            }
        }

        //-------------------------------------------------
        bool m_isGroupingTypeChangedByUser = true;
        double m_lastNotZeroHeight = -1;
        System.Windows.Point m_oldPointTvi = new System.Windows.Point(-1, -1);

        //-------------------------------------------------
        TviRep m_newTviRep;
        TviRep m_oldTviRep;
        TviRep m_newTviRepStoredForTimer;
        TviRep m_oldTviRepStoredForTimer;

        System.Windows.Forms.Timer m_preselect_timer;
        bool m_isMouseMoveInTvi = false;

        //-------------------------------------------------
        bool m_isDeletionEnabled;
        bool m_isUpdateModelEnabled;
        /// <summary>
        /// Cleared by GlobalEvents_CommandEnded after every import-plans command.
        /// </summary>
        public TviRepFolder m_importTargetTviRepFolder;
        public TviRepFolder m_editingTviRepFolder;

        //-------------------------------------------------
        private void buttonImportIfc_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Panel mode only, and only with a shown document and tree. It starts the platform's
            // IfcView3D command.
            if (IsModal)
            {
                return;
            }

            if (m_aDocRep == null || treeView == null)
            {
                return;
            }

            McContext.ExecuteCommand("IfcView3D");
        }

        //-------------------------------------------------
        private void buttonCreateFolder_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Adds a folder either inside the single selected folder, or at the root when nothing
            // is selected. Any other selection, such as several items or one non-folder item,
            // creates nothing.
            if (m_aDocRep == null || treeView == null)
            {
                return;
            }

            TviRepFolder aFolder = null;
            ObservableCollection<TviRep> tviReps = null;

            if (m_aDocRep.SelectedTviRepsWithIndices.Count == 1 && m_aDocRep.SelectedTviRepsWithIndices.Values.First() is TviRepFolder)
            {
                aFolder = (TviRepFolder)m_aDocRep.SelectedTviRepsWithIndices.Values.First();
                tviReps = aFolder.TviReps;
            }
            else if (!m_aDocRep.SelectedTviRepsWithIndices.Any())
            {
                tviReps = m_aDocRep.TviReps;
            }

            if (tviReps != null)
            {
                // Finds the first free name in the target list. For example, if "New folder" and
                // "New folder 1" both exist, count reaches 2 and the name becomes "New folder 2".
                int count = 0;
                string folderName = Properties.Resources.IDS_NEW_FOLDER;
                while (!IsFolderNameUnique(folderName, tviReps))
                {
                    count++;
                    folderName = $"{Properties.Resources.IDS_NEW_FOLDER} {count}";
                }

                TviRepFolder tviRepFolder = CreateFolderTreeItem(folderName);
                // The insert position comes from GetFolderInsertIndex rather than the end of the
                // list.
                tviReps.Insert(GetFolderInsertIndex(tviReps), tviRepFolder);

                // Order matters: the virtual catalog paths are rebuilt from the changed tree
                // before the refresh. The parent is expanded before the new folder is selected,
                // and rename editing starts last on the visible, selected folder.
                UpdateVirtualCatalogPathsByTreeView();

                treeView.RefreshAllItems();
                UpdateButtonImportIfcBottomVisibility();

                if (aFolder != null && !aFolder.IsExpanded)
                {
                    aFolder.IsExpanded = true;
                }
                SelectInTreeByTviRep(tviRepFolder);

                BeginFolderEdit(tviRepFolder);
            }
        }

        //-------------------------------------------------
        private void buttonDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Panel mode only. The selection change the delete command causes is marked as coming
            // from the panel before the command starts.
            if (IsModal)
            {
                return;
            }

            m_isSelectionChangedByPanel = true;
            McContext.ExecuteCommand("DeleteIfcEntity");
        }

        //-------------------------------------------------
        private void buttonShowOnDrawing_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Zooms to the object only when exactly one tree item is selected and its node exists
            // and is not erased.
            if (m_aDocRep == null)
            {
                return;
            }

            if (m_aDocRep.SelectedTviRepsWithIndices.Count == 1)
            {
                TviRep tviRep = m_aDocRep.SelectedTviRepsWithIndices.Values.First();
                if (tviRep != null && tviRep.IfcNodeRep != null)
                {
                    IfcNodeRep ifcNodeRep = tviRep.IfcNodeRep;
                    if (ifcNodeRep != null && !ifcNodeRep.Erased && ifcNodeRep.Node != null)
                    {
                        ShowOnDrawing(ifcNodeRep.Node.Handle);
                    }
                }
            }
        }

        //-------------------------------------------------
        private void buttonShowHideInModel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHideInModel();
        }

        //-------------------------------------------------
        private void buttonShowHideOnlyThis_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsModal)
            {
                return;
            }

            // Like delete: panel mode only, with the panel marked as the source of the coming
            // selection change.
            m_isSelectionChangedByPanel = true;
            McContext.ExecuteCommand("SetNodesVisibilityShowHideOnlyThis");
        }

        //-------------------------------------------------
        private void buttonIfcImportSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both settings dialogs open at the mouse pointer, converted to screen coordinates by
            // this control, and block until closed.
            XamlWindow ifcImportSettingsDialog = new IfcImportSettingsDialog();

            ifcImportSettingsDialog.Left = PointToScreen(Mouse.GetPosition(null)).X;
            ifcImportSettingsDialog.Top = PointToScreen(Mouse.GetPosition(null)).Y;

            ifcImportSettingsDialog.ShowDialog();
        }

        //-------------------------------------------------
        private void buttonGrouping_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_aDocRep == null)
            {
                return;
            }

            // The grouping dialog receives this window, the shown document representation and the
            // grouping combo box.
            XamlWindow groupingDialog = new GroupingDialog(this, m_aDocRep, comboBoxGrouping);

            groupingDialog.Left = PointToScreen(Mouse.GetPosition(null)).X;
            groupingDialog.Top = PointToScreen(Mouse.GetPosition(null)).Y;

            groupingDialog.ShowDialog();
        }

        //-------------------------------------------------
        private void buttonIMImport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            McBimAccess bimAccess = McDynamicBimAccess.GetAccess();

            if (bimAccess == null)
            {
                return;
            }
            else if (m_aDocRep == null)
            {
                return;
            }

            McObjectId docId = m_aDocRep.Id;

            // The tree is rebuilt through the document activation path only when the parameter
            // import reports success.
            if (bimAccess.ImportModelParameters(docId))
            {
                RunActivateDocumentActions(docId);
            }
        }

        //-------------------------------------------------
        private void buttonIMExport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            McBimAccess bimAccess = McDynamicBimAccess.GetAccess();

            if (bimAccess == null)
            {
                return;
            }
            else if (m_aDocRep == null)
            {
                return;
            }

            // Export runs only when the document has at least one imported IFC path.
            if (bimAccess.GetImportedIfcPaths(m_aDocRep.Id).Count == 0)
            {
                return;
            }

            bimAccess.ExportModelParameters(m_aDocRep.Id);
        }

        //-------------------------------------------------
        HashSet<int> m_selectedIfcProjectEntityKeys = new HashSet<int>();

        //-------------------------------------------------
        public Dictionary<string, HashSet<Guid>> m_changeStateNodeGuidsDict = new Dictionary<string, HashSet<Guid>>();
        public bool m_changeStateNodeVisibility = true;

        //-------------------------------------------------
        private void buttonUpdateModel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Starts the platform command named UpdateSelectedChangedIfcModels.
            McContext.ExecuteCommand("UpdateSelectedChangedIfcModels");
        }

        //-------------------------------------------------
        object m_locker = new object();
    }
}
