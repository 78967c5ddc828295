/*
 * Keeps the IFC tree panel of the active document in step with the host drawing. On activation it
 * picks or creates the document's representation (a copy in DocRepsModal for modal windows), hooks
 * tree events, syncs the grouping combo and buttons, and then defers FinalizeDocumentActivation,
 * which fills the tree and builds the hash script. A background thread re-checks that hash script
 * every two minutes while the tab is visible and flags changed files, which drives the Update
 * Model button. UpdateSelectedChangedIfcModels reimports the selected changed files in place and
 * rebuilds the hash script as the new baseline. Most methods share m_aDocRep, treeView and
 * m_modelFilesChangeCheckThread, and change checks run under m_locker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using MessageBox = System.Windows.MessageBox;
using DalmeDex.IfcWpf.Hashing;
using Newtonsoft.Json;
using Pelvira.BimControls;
using DalmeDex.IfcWpf.GD;
using WF = System.Windows.Forms;
using DalmeDex;


namespace DalmeDex.IfcWpf
{
    public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView
    {

        #region Методы - общее

        /// <summary>
        /// Builds a JSON list of path/hash pairs for the imported IFC files of the active document
        /// and stores it as HashScript. UpdateActiveDocIfcModelsModifyState later hands that script
        /// back to the access layer to compare. Example: with imported A, B and plan path P, the
        /// script holds A and B with their current hashes. On an exception it only logs, and the
        /// previous script stays.
        /// </summary>
        private void UpdateActiveDocHashScript()
        {
            try
            {
                var access = McDynamicBimAccess.GetAccess();
                if (access == null)
                    return;
                if (m_aDocRep == null)
                    return;
                var ifcPaths = access.GetImportedIfcPaths(m_aDocRep.Id);
                var hashLines = new HashItemRoot
                {
                    HashItems = new List<HashItem>()
                };
                // Plan paths are left out, so they can never be flagged as changed later.
                foreach (var ifcPath in ifcPaths)
                    if (!m_aDocRep.IfcPlansPaths.Contains(ifcPath))
                        hashLines.HashItems.Add(new HashItem()
                        {
                            FilePath = ifcPath,
                            FileHash = access.GetImportedIfcHash(m_aDocRep.Id, ifcPath)
                        });
                var jsonScript = Newtonsoft.Json.JsonConvert.SerializeObject(hashLines,
                    Newtonsoft.Json.Formatting.Indented);
                // The new script replaces the whole previous one, so it becomes the baseline for
                // every later check.
                m_aDocRep.HashScript = jsonScript;
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
        }

        /// <summary>
        /// Asks the access layer to check the stored hashes and sets IsFileChanged on each file
        /// rep. It then decides whether the Update Model button is enabled. It is called from the
        /// background watcher inside m_locker, so the walk over the tree selection is marshalled to
        /// the tree's dispatcher.
        /// </summary>
        private void UpdateActiveDocIfcModelsModifyState()
        {
            try
            {
                var access = McDynamicBimAccess.GetAccess();
                if (access == null)
                    return;
                if (m_aDocRep == null)
                    return;
                // With no script there is nothing to compare against; FinalizeDocumentActivation
                // and UpdateSelectedChangedIfcModels are what produce it.
                if (string.IsNullOrWhiteSpace(m_aDocRep.HashScript))
                    return;
                // The checked result is read back in the same HashItemRoot shape, with CheckDone
                // and CheckResult set per item.
                var hashLines =
                    JsonConvert.DeserializeObject<HashItemRoot>(access.CheckIfcHashs(m_aDocRep.HashScript));
                var currentModifiedModelsPaths = new HashSet<string>();
                // A path counts as modified only when its check ran and failed; unchecked items
                // and plan paths are treated as unchanged.
                foreach (var hashLine in hashLines.HashItems)
                    if (!m_aDocRep.IfcPlansPaths.Contains(hashLine.FilePath))
                        if (hashLine.CheckDone && !hashLine.CheckResult)
                            currentModifiedModelsPaths.Add(hashLine.FilePath);
                // The field is re-checked between steps because this runs on the watcher thread
                // while the UI thread can reassign it.
                if (m_aDocRep == null)
                    return;
                // Every file rep is reassigned, so a file whose hash matches again returns to
                // unchanged.
                foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
                    ifcFileRep.IsFileChanged = currentModifiedModelsPaths.Contains(ifcFileRep.FilePath);

                if (m_aDocRep == null)
                    return;
                if (m_aDocRep.SelectedTviRepsWithIndices == null)
                    return;
                if (treeView == null)
                    return;
                var isButtonUpdateModelEnabled = true;
                var selectedTviRepsWithIndices = m_aDocRep.SelectedTviRepsWithIndices;
                // If more nodes are selected than there are modified paths, at least one selected
                // node cannot be a changed file. Example: 3 selected and 2 modified disables the
                // button, and an empty selection disables it too.
                if (selectedTviRepsWithIndices.Count == 0 || selectedTviRepsWithIndices.Count > currentModifiedModelsPaths.Count)
                    isButtonUpdateModelEnabled = false;
                else if (m_aDocRep != null && treeView != null && treeView.Dispatcher != null)
                    treeView.Dispatcher.Invoke(() =>
                    {
                        // Invoke is synchronous, so the flag is final before it is written to the
                        // button state below. Each return leaves only this lambda, ending the walk
                        // at the first failing node.
                        if (m_aDocRep != null)
                            if (m_aDocRep.SelectedTviRepsWithIndices != null)
                                if (treeView != null)
                                    if (treeView.Dispatcher != null)
                                        foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                                        {
                                            // Any selected node that is not a project node
                                            // disables the button.
                                            if (!tviRep.IsProjectNode)
                                            {
                                                isButtonUpdateModelEnabled = false;
                                                return;
                                            }

                                            var ifcFileRep = (IfcFileRep)null;
                                            if (tviRep.IfcNodeRep != null)
                                                ifcFileRep = GetIfcFileRep(tviRep.IfcNodeRep);
                                            // A project node whose file rep cannot be resolved
                                            // does not disable the button; only a resolved file
                                            // that is unchanged does.
                                            if (ifcFileRep != null && !ifcFileRep.IsFileChanged)
                                            {
                                                isButtonUpdateModelEnabled = false;
                                                return;
                                            }
                                        }
                    });

                IfcButtonStateProvider.ButtonState.ButtonUpdateModelEnabled = isButtonUpdateModelEnabled;
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
        }

        /// <summary>
        /// Reimports each selected changed project file and puts its new tree item at the old
        /// position in the same collection. The watcher is stopped first so no hash check runs
        /// during the update. The finally block restarts it on every path out, including the early
        /// returns.
        /// </summary>
        public void UpdateSelectedChangedIfcModels()
        {
            try
            {
                var access = McDynamicBimAccess.GetAccess();
                if (access == null)
                    return;
                if (m_aDocRep == null)
                    return;
                if (m_aDocRep.SelectedTviRepsWithIndices == null)
                    return;
                InterruptExistingModelFilesChangeCheckThread();
                var selectedIfcFileReps =
                    new Dictionary<string, KeyValuePair<ObservableCollection<TviRep>, int>>();
                var selectedIfcFileVirtualCatalogPaths = new Dictionary<string, string>();
                // Every selected node must be a changed project file. All nodes are checked before
                // any file is removed, so a failing node ends the update with nothing removed, and
                // the watcher is still restarted.
                foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    var checkedIfcFileRep = tviRep.IsProjectNode && tviRep.IfcNodeRep != null
                        ? GetIfcFileRep(tviRep.IfcNodeRep)
                        : null;
                    if (checkedIfcFileRep == null || !checkedIfcFileRep.IsFileChanged)
                        return;
                }

                // The second pass records, for each file path, the owning collection and the
                // node's index, then removes the file from the document. The positions are taken
                // before removal and are used for the reinsert below.
                foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    if (!tviRep.IsProjectNode)
                        return;
                    var ifcFileRep = (IfcFileRep)null;
                    if (tviRep.IfcNodeRep != null)
                        ifcFileRep = GetIfcFileRep(tviRep.IfcNodeRep);
                    if (ifcFileRep == null || !ifcFileRep.IsFileChanged)
                        return;
                    ObservableCollection<TviRep> observableCollection = null;
                    // Root items live in the document's TviReps, and nested ones in their parent's
                    // TviReps.
                    if (tviRep.Parent == null)
                        observableCollection = m_aDocRep.TviReps;
                    else if (tviRep.Parent != null)
                        observableCollection = tviRep.Parent.TviReps;
                    if (observableCollection == null)
                        return;
                    // Two selected nodes resolving to the same file path make Add throw. The catch
                    // then logs it after the files already handled in this loop were removed.
                    selectedIfcFileReps.Add(ifcFileRep.FilePath,
                        new KeyValuePair<ObservableCollection<TviRep>, int>(observableCollection,
                            observableCollection.IndexOf(tviRep)));
                    selectedIfcFileVirtualCatalogPaths.Add(ifcFileRep.FilePath, ifcFileRep.VirtualCatalogPath);
                    RemoveIfcFileFromActiveDocumentByKey(ifcFileRep.Index, true);
                }

                foreach (var selectedIfcFileRep in selectedIfcFileReps)
                {
                    var ifcPath = selectedIfcFileRep.Key;
                    var tviRepCollection = selectedIfcFileRep.Value.Key;
                    var tviRepCollectionIndex = selectedIfcFileRep.Value.Value;
                    var ifcFileVirtualCatalogPath = selectedIfcFileVirtualCatalogPaths[ifcPath];
                    // A failed import skips that file, and the loop goes on with the remaining
                    // files before the tree is refreshed.
                    var isImported = access.ImportIFC(ifcPath, false);
                    if (!isImported)
                        continue;
                    // The node list is read again after the import, and a new file rep is built
                    // from it, keeping the old virtual catalog path.
                    var ifcNodes = access.GetIfcNodes(m_aDocRep.Id, ifcPath);
                    var ifcFileToTreeViewAdding =
                        new IfcFileRep(access, this, m_aDocRep, ifcPath, ifcNodes, ifcFileVirtualCatalogPath);
                    // Removing and inserting at the same index keeps the new item in its siblings'
                    // order.
                    tviRepCollection.RemoveAt(tviRepCollectionIndex);
                    tviRepCollection.Insert(tviRepCollectionIndex,
                        CreateTviRep(ifcFileToTreeViewAdding.IfcNodeReps.First()));
                    ProcessTviRepChilds(tviRepCollection[tviRepCollectionIndex]);
                }

                // After the tree is refreshed and the selection cleared, the hash script is
                // rebuilt so the next background check compares against the reimported files.
                treeView.RefreshAllItems();
                treeView.ResetSelection();
                UpdateActiveDocHashScript();

            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            finally
            {
                StartNewModelFilesChangeCheckThread();
            }
        }

        /// <summary>
        /// Interrupts any running watcher and starts a new thread that sleeps two minutes, then
        /// runs a change check, in a loop. The thread ends when the panel wrapper is gone, the IFC
        /// tab is hidden, the document has no file reps, or a check throws. Each of these exits
        /// clears the field, so RunActivateTabActions can start a fresh watcher. The old thread
        /// reference is overwritten without waiting for that thread to finish.
        /// </summary>
        private void StartNewModelFilesChangeCheckThread()
        {
            if (m_modelFilesChangeCheckThread != null)
            {
                try
                {
                    m_modelFilesChangeCheckThread.Interrupt();
                }
                catch (Exception e)
                {
                    McContext.DebugOutputMessage(e);
                }
            }

            m_modelFilesChangeCheckThread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // 120000 ms is two minutes. An Interrupt during this sleep raises
                        // ThreadInterruptedException, which the outer catch handles.
                        Thread.Sleep(120000);
                        var isIfcTabVisible = false;
                        if (m_panelWrapper == null)
                        {
                            m_modelFilesChangeCheckThread = null;
                            return;
                        }

                        // Tab visibility is read on the wrapper's own thread through a synchronous
                        // Invoke, so the flag is set before it is tested.
                        m_panelWrapper.Invoke(new Action(() =>
                        {
                            isIfcTabVisible = Utils.GetTabVisibility(m_panelWrapper);
                        }));

                        // A hidden tab ends the loop; RunActivateTabActions starts a new watcher
                        // when the tab shows again and the field is null.
                        if (!isIfcTabVisible)
                            break;

                        // Holding m_locker keeps one change check at a time across watcher
                        // threads.
                        lock (m_locker)
                        {
                            if (m_aDocRep == null || !m_aDocRep.IfcFileReps.Any())
                            {
                                m_modelFilesChangeCheckThread = null;
                                return;
                            }

                            try
                            {
                                UpdateActiveDocIfcModelsModifyState();
                            }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                                m_modelFilesChangeCheckThread = null;
                                return;
                            }
                        }
                    }

                    // Reached only through the hidden-tab break.
                    m_modelFilesChangeCheckThread = null;
                }
                catch (ThreadInterruptedException)
                {
                    m_modelFilesChangeCheckThread = null;
                }
                catch (Exception e)
                {
                    // Other exceptions are only logged, and the field keeps its value.
                    McContext.DebugOutputMessage(e);
                }
            });
            m_modelFilesChangeCheckThread.Start();
        }

        /// <summary>
        /// Interrupts the current watcher and clears the field at once. The field is cleared even
        /// when Interrupt throws, so later starts do not depend on that thread's own cleanup.
        /// </summary>
        private void InterruptExistingModelFilesChangeCheckThread()
        {
            if (m_modelFilesChangeCheckThread == null)
                return;
            try
            {
                m_modelFilesChangeCheckThread.Interrupt();
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }

            m_modelFilesChangeCheckThread = null;
        }

        /// <summary>
        /// Maps the host's current selection to IFC node reps. When the result differs from the
        /// stored SelectedMcObjectIds, it replaces them, selects the matching tree items, updates
        /// the near parents and shows the properties.
        /// </summary>
        private void UpdateTreeViewSelection()
        {
            if (m_aDocRep == null)
                return;
            if (!m_aDocRep.TviReps.Any())
                return;

            if (treeView == null)
                return;
            var mcObjectIdsWithIfcNodeReps = new Dictionary<McObjectId, IfcNodeRep>();
            var mcObjectIds = McObjectManager.SelectionSet.CurrentSelection;
            // Only selected objects that belong to an IFC node are kept.
            if (mcObjectIds != null)
                foreach (var mcObjectId in mcObjectIds)
                    if (m_aDocRep.McObjectIdWithIfcNodeReps.ContainsKey(mcObjectId))
                        mcObjectIdsWithIfcNodeReps.Add(mcObjectId, m_aDocRep.McObjectIdWithIfcNodeReps[mcObjectId]);
            // A selection of only non-IFC objects, when nothing IFC was selected before, leaves
            // the tree as it is. Example: picking a plain drawing object from an empty IFC
            // selection returns here.
            if (!mcObjectIdsWithIfcNodeReps.Any() && mcObjectIds != null && mcObjectIds.Any() &&
                !m_aDocRep.SelectedMcObjectIds.Any())
                return;
            var selectedMcObjectIds = m_aDocRep.SelectedMcObjectIds;
            // SequenceEqual compares the pairs in enumeration order, so the same objects in a
            // different order count as a change.
            if (mcObjectIdsWithIfcNodeReps == null || selectedMcObjectIds == null || mcObjectIdsWithIfcNodeReps
                .SequenceEqual<KeyValuePair<McObjectId, IfcNodeRep>>(selectedMcObjectIds))
                return;
            m_aDocRep.SelectedMcObjectIds.Clear();
            foreach (var keyValuePair in mcObjectIdsWithIfcNodeReps)
                m_aDocRep.SelectedMcObjectIds.Add(keyValuePair.Key, keyValuePair.Value);
            SelectInTreeByMcObjectId();
            UpdateNearVisibleNotExpandedTviParents();
            ShowSelectedIfcObjectProperties();
        }

        /// <summary>
        /// Propagates a child's visibility change up through its ancestors. A group ancestor is
        /// updated through ChangeChildTviRepVisibility. For other ancestors, the child's Visibility
        /// is set, and then either the ancestor's own visibility is taken from IsVisibleItemsExist
        /// or only its expander is shown or hidden. The climb stops at the root or at the first
        /// ancestor whose Visibility did not change.
        /// </summary>
        public void UpdateGroupingTreeItemVisibleItemsCount(TviRep tviRep, bool visibility)
        {
            if (tviRep == null)
                return;
            var tviRep1 = tviRep.Parent;
            var flag = false;
            while (!flag)
            {
                if (tviRep1 == null)
                    break;
                var visibility1 = tviRep1.Visibility;
                if (tviRep1 is TviRepGroup)
                {
                    ((TviRepGroup)tviRep1).ChangeChildTviRepVisibility(tviRep, visibility);
                }
                else
                {
                    tviRep.Visibility = visibility;
                    if (tviRep1.IfcNodeRep != null)
                    {
                        var ifcNodeRep = tviRep1.IfcNodeRep;
                        var flag1 = tviRep1.IsVisibleItemsExist();
                        // A non-project node with handle 0 takes its visibility from whether any
                        // child is still visible; other nodes keep theirs and only toggle the
                        // expander.
                        if (!ifcNodeRep.IsProjectNode && ifcNodeRep.Node.Handle == 0L)
                        {
                            tviRep1.Visibility = flag1;
                        }
                        else
                        {
                            ItemContainerGenerator itemContainerGenerator = null;
                            // Top-level containers come from the tree's generator and nested ones
                            // from the parent's. ContainerFromItem gives null for an item with no
                            // generated container, and then nothing is changed.
                            if (tviRep1.Parent == null)
                                itemContainerGenerator = treeView.ItemContainerGenerator;
                            else if (tviRep1.Parent.ItemContainerGenerator != null)
                                itemContainerGenerator = tviRep1.Parent.ItemContainerGenerator;
                            if (itemContainerGenerator != null)
                            {
                                var treeViewItem =
                                    (TreeViewItem)itemContainerGenerator.ContainerFromItem(tviRep1);
                                if (treeViewItem != null)
                                {
                                    // "Expander" is looked up by name in the item's template; if
                                    // the template has no such part, the lookup gives null and
                                    // nothing changes.
                                    var toggleButton =
                                        (ToggleButton)treeViewItem.Template.FindName("Expander", treeViewItem);
                                    if (toggleButton != null)
                                        toggleButton.Visibility =
                                            flag1 ? Visibility.Visible : Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }

                // Example: hiding the last visible child of a handle-0 node turns that node false,
                // so its own parent is processed next with false. If the ancestor's Visibility is
                // unchanged, the ancestors above it are unaffected.
                flag = tviRep1.Visibility == visibility1;
                if (flag)
                    break;
                visibility = tviRep1.Visibility;
                tviRep = tviRep1;
                tviRep1 = tviRep1.Parent;
            }
        }

        /// <summary>
        /// Stores the combo index as GroupingMode and rebuilds GroupingPattern from a list of
        /// grouping keys. Modes 1 to 3 use fixed lists, mode 4 uses the user pattern's keys, and
        /// any other index, including 0 and -1, uses the default list. A key found in
        /// RegularGroupingTypesDictionary takes that element; any other key is looked up in
        /// UserGroupingPattern.
        /// </summary>
        private void UpdateGroupingPattern()
        {
            if (m_aDocRep == null)
                return;
            var intList = new List<int>();
            m_aDocRep.GroupingMode = comboBoxGrouping.SelectedIndex;
            switch (m_aDocRep.GroupingMode)
            {
                case 1:
                    intList.AddRange(new List<int>() { 5, 8, 6 });
                    break;
                case 2:
                    intList.AddRange(new List<int>() { 4, 5, 6 });
                    break;
                case 3:
                    intList.AddRange(new List<int>() { 7, 5, 6 });
                    break;
                case 4:
                    foreach (var userGrouping in m_aDocRep.UserGroupingPattern)
                        intList.Add(userGrouping.Key);
                    break;
                default:
                    intList.AddRange(new List<int>() { 1, 2, 3, 4, 5, 6 });
                    break;
            }

            m_aDocRep.GroupingPattern.Clear();
            foreach (var index in intList)
                if (GdGlobals.RegularGroupingTypesDictionary.ContainsKey(index))
                {
                    m_aDocRep.GroupingPattern.Add(new KeyValuePair<int, GroupingElement>(index,
                        GdGlobals.RegularGroupingTypesDictionary[index]));
                }
                else
                {
                    // Find returns a default pair (key 0, null value) when nothing matches, which
                    // the check rejects, so unknown keys are dropped.
                    var keyValuePair = m_aDocRep.UserGroupingPattern.Find(x => x.Key == index);
                    if (keyValuePair.Key > 0 && keyValuePair.Value != null)
                        m_aDocRep.GroupingPattern.Add(new KeyValuePair<int, GroupingElement>(keyValuePair.Key,
                            keyValuePair.Value));
                }
        }
        #endregion


        #region Методы - события - общее
        /// <summary>
        /// Chooses the representation for documentId, hooks the tree events, syncs grouping and
        /// buttons, and then queues FinalizeDocumentActivation on the dispatcher. A modal window
        /// works on a copy kept in DocRepsModal, and the panel works on the shared entry in
        /// DocReps.
        /// </summary>
        public void RunActivateDocumentActions(McObjectId documentId)
        {
            try
            {
                var access = McDynamicBimAccess.GetAccess();
                if (access == null)
                    return;
                // For a modal window, the copy is taken from the main representation. If that
                // representation is already activated, the copy is replaced when
                // IsNeedUpdateModalDocRep is set, or created when missing. If it is not activated,
                // it is finalised first with isFinalizedByModal set, which skips showing the tree,
                // and then copied.
                if (IsModal && Initializer.DocReps.ContainsKey(documentId))
                {
                    m_aDocRep = Initializer.DocReps[documentId];
                    if (m_aDocRep != null)
                    {
                        if (m_aDocRep.IsActivated)
                        {
                            if (m_aDocRep.IsNeedUpdateModalDocRep)
                            {
                                Initializer.DocRepsModal.Remove(documentId);
                                Initializer.DocRepsModal.Add(documentId, new IfcDocRep(m_aDocRep));
                            }
                            else if (!Initializer.DocRepsModal.ContainsKey(documentId))
                            {
                                Initializer.DocRepsModal.Add(documentId, new IfcDocRep(m_aDocRep));
                            }
                        }
                        else
                        {
                            FinalizeDocumentActivation(true);
                            var ifcDocRep = new IfcDocRep(m_aDocRep);
                            if (!Initializer.DocRepsModal.ContainsKey(documentId))
                                Initializer.DocRepsModal.Add(documentId, ifcDocRep);
                        }
                    }
                }

                // Cleared so that a modal window without a copy ends with null and returns below.
                m_aDocRep = null;
                if (IsModal)
                {
                    if (Initializer.DocRepsModal.ContainsKey(documentId))
                        m_aDocRep = Initializer.DocRepsModal[documentId];
                }
                else
                {
                    // The panel creates the representation on the first activation of a document.
                    if (!Initializer.DocReps.ContainsKey(documentId))
                        Initializer.DocReps.Add(documentId, new IfcDocRep(documentId));
                    if (Initializer.DocReps.ContainsKey(documentId))
                        m_aDocRep = Initializer.DocReps[documentId];
                }

                if (m_aDocRep == null)
                    return;
                if (treeView == null)
                    return;
                treeView.SetActiveDocRep(m_aDocRep);
                treeView.SelectedItemsChanged += TreeView_SelectedItemsChanged;
                treeView.Drop += TreeView_Drop;
                treeView.ContextMenuOpening += TreeView_ContextMenuOpening;
                // Scroll changes stay blocked until the deferred action below clears the flag.
                m_isBlockScrollChanged = true;
                if (treeView.ContextMenu != null)
                    treeView.ContextMenu.UpdateLayout();
                // A negative mode is turned into 0. If the combo already shows 0, assigning the
                // same index raises no SelectionChanged, so the pattern is built directly here.
                if (m_aDocRep.GroupingMode < 0)
                {
                    m_aDocRep.GroupingMode = 0;
                    if (comboBoxGrouping.SelectedIndex != m_aDocRep.GroupingMode)
                        comboBoxGrouping.SelectedIndex = m_aDocRep.GroupingMode;
                    else
                        UpdateGroupingPattern();
                }

                if (comboBoxGrouping.SelectedIndex != m_aDocRep.GroupingMode)
                {
                    // Marks the following index change as made by code, not by the user.
                    m_isGroupingTypeChangedByUser = false;
                    comboBoxGrouping.SelectedIndex = m_aDocRep.GroupingMode;
                }

                IfcButtonStateProvider.ButtonState.ButtonImportIfcEnabled = true;
                IfcButtonStateProvider.ButtonState.ButtonIMImportEnabled = true;
                // Export is enabled only when the document has at least one imported IFC file.
                IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled =
                    access.GetImportedIfcPaths(m_aDocRep.Id).Any();
                UpdateButtonImportIfcBottomVisibility();
                comboBoxGrouping.IsEnabled = true;
                IfcButtonStateProvider.ButtonState.ButtonGroupingEnabled = true;
                IfcButtonStateProvider.ButtonState.ButtonIfcImportSettingsEnabled = true;
                // Send priority is the dispatcher's highest. Finalizing runs only when the IFC
                // tab, a modal window, or the BCF or CheckIM panel tab is visible.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Utils.GetTabVisibility(m_panelWrapper) || IsModal
                                                              || (Initializer.BcfPanelInstance != null &&
                                                                  Initializer.BcfPanelInstance.PanelWrapper != null &&
                                                                  Utils.GetTabVisibility(
                                                                      Initializer.BcfPanelInstance.PanelWrapper))
                                                              || (Initializer.CheckIMPanelInstance != null &&
                                                                  Initializer.CheckIMPanelInstance.PanelWrapper !=
                                                                  null &&
                                                                  Utils.GetTabVisibility(Initializer
                                                                      .CheckIMPanelInstance.PanelWrapper)))
                        FinalizeDocumentActivation(false);
                    m_isBlockScrollChanged = false;
                }), DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
        }

        /// <summary>
        /// Builds file reps from the imported paths if there are none yet, reads the plan paths and
        /// the virtual catalog mapping, and fills the tree. It then syncs the selection (panel) or
        /// collects visible handles (modal), builds a missing hash script, starts the watcher,
        /// restores the scroll state and marks the representation activated. With
        /// isFinalizedByModal set, the tree display and the selection sync are skipped.
        /// </summary>
        private void FinalizeDocumentActivation(bool isFinalizedByModal)
        {
            var access = McDynamicBimAccess.GetAccess();
            if (access == null)
                return;
            if (m_aDocRep == null)
                return;
            // File reps of a modal representation are bound to this window, and the others to the
            // shared panel instance.
            var ifcWpfWindow = m_aDocRep.IsModal ? this : Initializer.IfcPanelInstance;
            var importedIfcPaths = access.GetImportedIfcPaths(m_aDocRep.Id);
            if (!IsModal)
                ReadIfcPlansModelsPathsFromActiveDocument();
            if (!m_aDocRep.IfcFileReps.Any())
            {
                foreach (var ifcPath in importedIfcPaths)
                {
                    // A non-modal representation loads every imported path, including plan paths;
                    // a modal one skips plan paths. The constructed rep is not stored in a local
                    // here.
                    if (!m_aDocRep.IsModal || !m_aDocRep.IfcPlansPaths.Contains(ifcPath))
                    {
                        var ifcNodes = access.GetIfcNodes(m_aDocRep.Id, ifcPath);
                        new IfcFileRep(access, ifcWpfWindow, m_aDocRep, ifcPath, ifcNodes, null);
                    }
                }

                // The catalog mapping is read after the file reps exist.
                ReadVirtualCatalogPathsMappingFromActiveDocument();
                if (!isFinalizedByModal)
                    ShowIfcInTreeView(null);
            }

            if (m_aDocRep.IsModal)
            {
                // A modal tree is filled once when empty; after that, the non-zero handles of
                // visible node reps are added to m_checkedIfcObjectHandles.
                if (treeView.Items.Count == 0)
                    ShowIfcInTreeView(null);
                foreach (var keyValuePair in m_aDocRep.HandlesWithIfcNodeReps)
                {
                    var key = keyValuePair.Key;
                    if (key != 0L)
                    {
                        var ifcNodeRep = keyValuePair.Value;
                        if (ifcNodeRep != null && ifcNodeRep.Visibility)
                            m_checkedIfcObjectHandles.Add(key);
                    }
                }
            }
            else if (!isFinalizedByModal && m_aDocRep.IsNeedToUpdateTreeViewSelection)
            {
                // The flag is cleared first so the deferred sync runs once. The stored selection
                // is then rebuilt from the host's selection, keeping only IFC objects, before the
                // tree is updated.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (m_aDocRep == null)
                        return;
                    m_aDocRep.IsNeedToUpdateTreeViewSelection = false;
                    var mcObjectIds = McObjectManager.SelectionSet.CurrentSelection;
                    if (mcObjectIds != null)
                    {
                        m_aDocRep.SelectedMcObjectIds.Clear();
                        foreach (var mcObjectId in mcObjectIds)
                            if (!m_aDocRep.SelectedMcObjectIds.ContainsKey(mcObjectId) &&
                                m_aDocRep.McObjectIdWithIfcNodeReps.ContainsKey(mcObjectId))
                                m_aDocRep.SelectedMcObjectIds.Add(mcObjectId,
                                    m_aDocRep.McObjectIdWithIfcNodeReps[mcObjectId]);
                    }

                    UpdateActiveDocTreeView();
                }), DispatcherPriority.Send);
            }

            // The script is built only when missing, so reactivation keeps the old baseline and
            // still detects files changed while the document was inactive.
            if (string.IsNullOrWhiteSpace(m_aDocRep.HashScript))
                UpdateActiveDocHashScript();
            // The watcher starts only under the same conditions it needs to keep running: a
            // visible tab and at least one file rep.
            if (m_panelWrapper != null && Utils.GetTabVisibility(m_panelWrapper) &&
                m_aDocRep.IfcFileReps.Any())
                StartNewModelFilesChangeCheckThread();
            ApplyActiveDocScrollViewerState();
            ShowSelectedIfcObjectProperties();
            // Set last; RunActivateDocumentActions reads it to decide whether a modal copy first
            // needs finalizing.
            m_aDocRep.IsActivated = true;
        }

        /// <summary>
        /// Runs the deferred work when the IFC tab becomes visible: activation if the document was
        /// not shown, a tree rebuild, a selection sync, and a watcher start if none is running.
        /// Each flag is cleared before its update, so an update that throws is not retried on the
        /// next tab activation.
        /// </summary>
        private void RunActivateTabActions()
        {
            try
            {
                if (m_aDocRep == null)
                    return;
                if (!Utils.GetTabVisibility(m_panelWrapper))
                    return;
                if (!m_aDocRep.IsShowed)
                    RunActivateDocumentActions(m_aDocRep.Id);
                if (m_aDocRep.IsNeedToUpdateTreeView)
                {
                    m_aDocRep.IsNeedToUpdateTreeView = false;
                    UpdateActiveDocTreeView();
                }

                if (m_aDocRep.IsNeedToUpdateTreeViewSelection)
                {
                    m_aDocRep.IsNeedToUpdateTreeViewSelection = false;
                    UpdateTreeViewSelection();
                }

                if (m_modelFilesChangeCheckThread == null && m_aDocRep.IfcFileReps.Any())
                    StartNewModelFilesChangeCheckThread();
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Handles a host selection change. One event is skipped after a PprCommand sets the flag.
        /// Otherwise the tree selection is synced, and three flags, checked in order, decide how
        /// the parents are updated. The document-change flag comes first and also clears the panel
        /// flag.
        /// </summary>
        private void RunSelectionChangedActions(SelChangedEventArgs e)
        {
            try
            {
                if (m_isSelectionChangedActionsRunnedByPprCommand)
                {
                    // Only the next event is skipped, because the flag is consumed here.
                    m_isSelectionChangedActionsRunnedByPprCommand = false;
                }
                else
                {
                    if (m_aDocRep == null)
                        return;
                    if (!m_aDocRep.TviReps.Any())
                        return;
                    if (treeView == null)
                        return;
                    UpdateTreeViewSelection();
                    // When no IFC object is selected in the host, a selected tree node tied to an
                    // existing drawing object (non-zero handle whose id is not null) no longer
                    // matches. The parents are reset and the tree selection is cleared at the
                    // first such node.
                    if (!m_aDocRep.SelectedMcObjectIds.Any())
                        foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                            if (tviRep.IfcNodeRep != null)
                            {
                                var handle = tviRep.IfcNodeRep.Node.Handle;
                                if (handle != 0L && !McObjectId.FromHandle(handle).IsNull)
                                {
                                    ResetNearVisibleNotExpandedTviRepParents();
                                    treeView.ResetSelection();
                                    break;
                                }
                            }

                    if (m_isDocumentChangedFlag)
                    {
                        m_isDocumentChangedFlag = false;
                        m_isSelectionChangedByPanel = false;
                    }
                    else if (m_isSelectionChangedByPanel)
                    {
                        m_isSelectionChangedByPanel = false;
                    }
                    else if (m_aDocRep.SelectedMcObjectIds.Any())
                    {
                        // With an IFC selection, the near parents of the selected items are
                        // brought into view; with none, they are reset and the tree selection
                        // cleared.
                        UpdateNearVisibleNotExpandedTviParents();
                    }
                    else
                    {
                        ResetNearVisibleNotExpandedTviRepParents();
                        treeView.ResetSelection();
                    }
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        #endregion
    }
}
