/*
 * Keeps an IFC model tree, a property grid and the drawing in step: it shows one selected node's
 * properties, toggles and isolates node visibility, removes nodes, folders or whole IFC files,
 * mirrors selection both ways and rebuilds the tree from the platform. Every method works on the
 * shared active-document state in m_aDocRep: selected tree items by index, selected object ids,
 * lookup maps by handle and by global id, loaded IFC files and folder paths. Most methods fetch
 * McDynamicBimAccess on each call and stop quietly when it or m_aDocRep is null. Removal runs from
 * RemoveSelectedNodes through RemoveIfcFilesByTviRepFolder down to
 * RemoveIfcFileFromActiveDocumentByKey, which also clears the file's entries from the lookup maps.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using Pelvira;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Pelvira.DatabaseServices;
using Pelvira.BimAccess;
using Pelvira.BimControls;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Wpf.Controls;

namespace DalmeDex.IfcWpf
{
    public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView
    {
        /// <summary>
        /// Puts the properties of exactly one IFC node into the grid and otherwise shows the empty
        /// descriptor. When both an object and a tree item are selected, they must point at the
        /// same handle. The node is then taken from the object selection by handle, or from the
        /// tree item when no object is selected.
        /// </summary>
        private void ShowSelectedIfcObjectProperties()
        {
            // While modal, the grid is left exactly as it is, not even reset.
            if (IsModal)
                return;

            if (m_aDocRep == null)
                return;

            var countM_SelectedMcObjectIds = m_aDocRep.SelectedMcObjectIds.Count();
            var countM_SelectedTviReps = m_aDocRep.SelectedTviRepsWithIndices.Count;
            // An empty selection on both sides clears the grid.
            if ((countM_SelectedMcObjectIds == 0) && (countM_SelectedTviReps == 0))
            {
                ResetPropertyGrid();
                return;
            }

            // Any multi-selection on either side clears the grid, so the grid never shows a merged
            // view of several nodes.
            if ((countM_SelectedMcObjectIds > 1) || (countM_SelectedTviReps > 1))
            {
                ResetPropertyGrid();
                return;
            }

            // Both sides have one entry, so they must agree. For example, a tree item with handle
            // 42 and a selected object with handle 57 clear the grid.
            if ((countM_SelectedMcObjectIds == 1) && (countM_SelectedTviReps == 1))
            {
                var tviRep = m_aDocRep.SelectedTviRepsWithIndices.Values.First();
                // If the tree item or its node is null, this agreement check is skipped and the
                // object-side lookup below decides.
                if (tviRep != null)
                {
                    if (tviRep.IfcNodeRep != null)
                    {
                        var handle = tviRep.IfcNodeRep.Node.Handle;
                        // A node with handle 0 can't be matched to any selected object, so the
                        // grid is cleared.
                        if (handle == 0)
                        {
                            ResetPropertyGrid();
                            return;
                        }
                        if (handle != m_aDocRep.SelectedMcObjectIds.First().Key.Handle)
                        {
                            ResetPropertyGrid();
                            return;
                        }

                    }
                }                   
            }

            IfcNodeRep ifcNodeRep = null;

            // The object selection takes priority. The tree item is consulted only when no object
            // is selected. An object whose handle is not in HandlesWithIfcNodeReps leaves
            // ifcNodeRep null, which ends in a reset.
            if (countM_SelectedMcObjectIds > 0)
            {
                if (countM_SelectedMcObjectIds == 1)
                {
                    var mcObjectId = m_aDocRep.SelectedMcObjectIds.First().Key;
                    var handle = mcObjectId.Handle;
                    if (m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                    {
                        ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                    }
                }
            }
            else if (countM_SelectedTviReps == 1)
            {
                var tviRep = m_aDocRep.SelectedTviRepsWithIndices.Values.First();

                // Only TviRepCommon items carry a node usable here. Other item kinds fall through
                // to a reset.
                if (tviRep is TviRepCommon && (((TviRepCommon)tviRep).IfcNodeRep != null))
                {
                    ifcNodeRep = ((TviRepCommon)tviRep).IfcNodeRep;
                }
            }
            
            if (ifcNodeRep != null)
            {
                // Re-selecting the node already shown returns early, so the grid is not reassigned
                // and keeps its current state.
                if ((m_propertyGridCurrentIfcNodeRep != null) && (ifcNodeRep == m_propertyGridCurrentIfcNodeRep))
                {
                    return;
                }

                // A node without a CustomTypeDescriptor has nothing to show, so it is treated like
                // no selection.
                if (ifcNodeRep.CustomTypeDescriptor != null)
                {
                    propertyGrid.SelectedObject = ifcNodeRep.CustomTypeDescriptor;
                    m_propertyGridCurrentIfcNodeRep = ifcNodeRep;
                    return;
                }

                ResetPropertyGrid();
            }
            else
            {
                ResetPropertyGrid();
            }
        }
        /// <summary>
        /// Forgets the cached current node, so the next ShowSelectedIfcObjectProperties call
        /// assigns the grid again even for the same node. The empty descriptor is assigned only
        /// when the grid holds something else, which avoids a redundant assignment.
        /// </summary>
        private void ResetPropertyGrid()
        {
            m_propertyGridCurrentIfcNodeRep = null;
            if ((propertyGrid != null) &&
                (propertyGrid.SelectedObject != m_emptyCustomTypeDescriptor))
            {
                propertyGrid.SelectedObject = m_emptyCustomTypeDescriptor;
            }
        }

        /// <summary>
        /// Finds the platform document by m_aDocRep.Id, asks bim access for the bounds of the IFC
        /// object with this handle, and makes its active view show those bounds. A zero handle, a
        /// null object id, a missing document or view, or a null bound all leave the view
        /// unchanged.
        /// </summary>
        public void ShowOnDrawing(long handle) // Zoom существ. плана на выбранный эл.
        {
            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            if (m_aDocRep == null)
                return;

            var aDocument = McDocumentsManager.GetDocument(m_aDocRep.Id);
            if (aDocument == null)
                return;

            var curView = aDocument.ActiveView;
            if (curView == null)
                return;

            if (handle != 0)
            {
                var mcObjectId = McObjectId.FromHandle(handle);
                if (!mcObjectId.IsNull)
                {
                    var ifcObjectBound = bimAccess.GetIfcObjectBound(m_aDocRep.Id, handle);
                    if (ifcObjectBound != null)
                        curView.MakeBoundVisible(ifcObjectBound);
                }
            }
        }

        /// <summary>
        /// Toggles visibility for the selection through RunCheckBoxClickActions.
        /// IsAllSelectedItemsStatesTrue returning null means the selection has no usable combined
        /// state, and nothing happens.
        /// </summary>
        private void ShowHideInModel()
        {
            if (m_aDocRep == null || !m_aDocRep.SelectedTviRepsWithIndices.Any())
                return;

            var isAllSelectedItemsStatesTrueNullable = IsAllSelectedItemsStatesTrue();
            if (isAllSelectedItemsStatesTrueNullable == null)
                return;

            foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
            {
                // The combined state is inverted: true leads to false, and false or mixed leads to
                // true. Only the first selected item is passed.
                RunCheckBoxClickActions(tviRep, !(bool)isAllSelectedItemsStatesTrueNullable);
                return; // Биты - одно выделение - одна команда
            }
        }

        /// <summary>
        /// Isolates the selection: selected non-project items and all their descendants get one
        /// state and every other non-project item gets the opposite state, both in the tree check
        /// boxes and in the model.
        /// </summary>
        public void ShowHideOnlyThis()
        {
            if (m_aDocRep == null || !m_aDocRep.SelectedTviRepsWithIndices.Any())
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;


            var isAllSelectedItemsStatesTrueNullable = IsAllSelectedItemsStatesTrue();
            if (isAllSelectedItemsStatesTrueNullable == null)
                return;

            // Collects indices of the selected items plus every descendant, so isolating a parent
            // also covers its subtree. Project nodes are skipped.
            var selectedTviRepIndices = new HashSet<int>();
            foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
            {
                if (!tviRep.IsProjectNode)
                {
                    selectedTviRepIndices.Add(tviRep.Index);
                    foreach (var tviRepChild in GetAllTviRepChilds(tviRep))
                    {
                        selectedTviRepIndices.Add(tviRepChild.Index);
                    }
                }
            }
            // True until an item outside the selection is found shown in the model.
            var isAllOtherItemsStatesFalse = true;
            var otherTviRepIndices = new HashSet<int>();
            // otherTviRepIndices receives every non-project index, selected ones included. The
            // selected loop further down runs later and overwrites their state, so the order of
            // the two loops matters.
            foreach (var tviRepIndex in m_aDocRep.TviRepsWithIndices.Keys)
            {
                var tviRep = m_aDocRep.TviRepsWithIndices[tviRepIndex];

                if (!tviRep.IsProjectNode)
                {
                    otherTviRepIndices.Add(tviRepIndex);

                    // The scan for a visible outside item stops checking once one is found. Only
                    // TviRepCommon items whose node reports Visibility count.
                    if (isAllOtherItemsStatesFalse && !selectedTviRepIndices.Contains(tviRepIndex))
                    {
                        if (tviRep is TviRepCommon && (tviRep.IfcNodeRep != null) && tviRep.IfcNodeRep.Visibility)
                        {
                            isAllOtherItemsStatesFalse = false;
                        } 
                    }
                }
            }

            // Cast is safe here because the null case returned earlier.
            var choiseBool = (bool)isAllSelectedItemsStatesTrueNullable;

            // isAllItemsStatesTrue is the state given to the selection. It stays true unless the
            // selection is all true and everything else is already false, i.e. the selection is
            // already isolated. In that case the selection gets false and all other items get
            // true.
            var isAllItemsStatesTrue = true;
            if (choiseBool && isAllOtherItemsStatesFalse)
                isAllItemsStatesTrue = !isAllItemsStatesTrue;

            // Every non-project item first gets the opposite of the selection's state.
            foreach (var tviRepIndex in otherTviRepIndices)
            {
                if (m_aDocRep.TviRepsWithIndices.ContainsKey(tviRepIndex))
                {
                    var tviRep = m_aDocRep.TviRepsWithIndices[tviRepIndex];
                    if (tviRep is TviRepCommon)
                        ChangeCheckBoxStateByTviRep(tviRep, !isAllItemsStatesTrue);
                }
            }
            // Selected items and their descendants are set last, overriding the value they got in
            // the loop above.
            foreach (var tviRepIndex in selectedTviRepIndices)
            {
                if (m_aDocRep.TviRepsWithIndices.ContainsKey(tviRepIndex))
                {
                    var tviRep = m_aDocRep.TviRepsWithIndices[tviRepIndex];
                    if (tviRep is TviRepCommon)
                        ChangeCheckBoxStateByTviRep(tviRep, isAllItemsStatesTrue);
                }
            }


            // Nodes are grouped per IFC file key so SetNodesVisibility is called once per file and
            // group. The second map holds nodes whose Visibility currently equals
            // isAllItemsStatesTrue. The first map holds the rest.
            var visibilityBoolsWithNodeIdsWithIfcFileRepIndices = new Dictionary<int, HashSet<Guid>>();
            var visibilityFalsesWithNodeIdsWithIfcFileRepIndices = new Dictionary<int, HashSet<Guid>>();

            foreach (var pair1 in m_aDocRep.IfcFileReps)
            {
                var ifcFileRepKey = pair1.Key;

                foreach (var ifcNodeRep in pair1.Value.IfcNodeReps)
                {
                    // Project nodes are excluded from model visibility changes, just as they were
                    // excluded from the check-box changes.
                    if (!IsProjectIfcNodeRep(ifcNodeRep))
                    {
                        if (ifcNodeRep.Visibility == isAllItemsStatesTrue)
                        {
                            if (visibilityFalsesWithNodeIdsWithIfcFileRepIndices.ContainsKey(ifcFileRepKey))
                            {
                                visibilityFalsesWithNodeIdsWithIfcFileRepIndices[ifcFileRepKey].Add(ifcNodeRep.Node.Id);
                            }
                            else
                            {
                                visibilityFalsesWithNodeIdsWithIfcFileRepIndices.Add(ifcFileRepKey, new HashSet<Guid> { ifcNodeRep.Node.Id });
                            }                           
                        }
                        else
                        {
                            if (visibilityBoolsWithNodeIdsWithIfcFileRepIndices.ContainsKey(ifcFileRepKey))
                            {
                                visibilityBoolsWithNodeIdsWithIfcFileRepIndices[ifcFileRepKey].Add(ifcNodeRep.Node.Id);
                            }
                            else
                            {
                                visibilityBoolsWithNodeIdsWithIfcFileRepIndices.Add(ifcFileRepKey, new HashSet<Guid> { ifcNodeRep.Node.Id });
                            }
                        }
                    }
                }
            }

            foreach (var pair in visibilityBoolsWithNodeIdsWithIfcFileRepIndices)
            {
                // Nodes whose Visibility differs from isAllItemsStatesTrue are sent the opposite
                // value. Nodes whose Visibility matches it are sent isAllItemsStatesTrue in the
                // next loop.
                bimAccess.SetNodesVisibility(m_aDocRep.Id, m_aDocRep.IfcFileReps[pair.Key].FilePath, pair.Value.ToArray(), !isAllItemsStatesTrue);
            }
            foreach (var pair in visibilityFalsesWithNodeIdsWithIfcFileRepIndices)
            {
                bimAccess.SetNodesVisibility(m_aDocRep.Id, m_aDocRep.IfcFileReps[pair.Key].FilePath, pair.Value.ToArray(), isAllItemsStatesTrue);
            }
        }


        /// <summary>
        /// Drops one loaded IFC file from the active document's state. With
        /// isNeedToRemoveByBimAccess true, the platform is asked to remove the file first, and a
        /// refusal leaves all local state untouched. With false, only the local cleanup runs. An
        /// unknown key does nothing.
        /// </summary>
        private void RemoveIfcFileFromActiveDocumentByKey(int ifcFileRepKey, bool isNeedToRemoveByBimAccess)
        {
            if (m_aDocRep == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            if (m_aDocRep.IfcFileReps.ContainsKey(ifcFileRepKey))
            {
                var ifcFileRep = m_aDocRep.IfcFileReps[ifcFileRepKey];

                var isRemoved = true;
                if (isNeedToRemoveByBimAccess)
                {
                    // The hash script update runs only after the platform reports a successful
                    // removal.
                    isRemoved = bimAccess.RemoveIFC(ifcFileRep.FilePath);
                    if (isRemoved)
                        UpdateActiveDocHashScript();
                }

                if (isRemoved)
                {
                    // Each node's handle and global id entries are removed, so later lookups by
                    // handle or global id no longer resolve to nodes of the removed file.
                    foreach (var ifcNodeRep in ifcFileRep.IfcNodeReps)
                    {
                        var ifcLongId = ifcNodeRep.Node.Handle;
                        if (m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(ifcLongId))
                        {
                            m_aDocRep.HandlesWithIfcNodeReps.Remove(ifcLongId);
                        }

                        var ifcGlobalId = GetIfcNodeRepGlobalId(ifcNodeRep);
                        if (!string.IsNullOrEmpty(ifcGlobalId) && m_aDocRep.GlobalIdsWithIfcNodeReps.ContainsKey(ifcGlobalId))
                        {
                            m_aDocRep.GlobalIdsWithIfcNodeReps.Remove(ifcGlobalId);
                        }
                    }

                    // IsNeedUpdateModalDocRep is set only when the key was actually present. It
                    // becomes true when the file's path is not in IfcPlansPaths. This check must
                    // come before that path is removed from IfcPlansPaths.
                    if (m_aDocRep.IfcFileReps.Remove(ifcFileRepKey))
                        m_aDocRep.IsNeedUpdateModalDocRep = !m_aDocRep.IfcPlansPaths.Contains(ifcFileRep.FilePath);

                    m_aDocRep.IfcPlansPaths.Remove(ifcFileRep.FilePath);
                }
            }
        }

        /// <summary>
        /// Sorts the selection into three groups. Project nodes remove their whole IFC file,
        /// folders remove every file beneath them, and other nodes erase their drawing objects and
        /// those of all descendants. The panel buttons, property grid and folder paths are
        /// refreshed afterwards.
        /// </summary>
        public void RemoveSelectedNodes()
        {
            if (m_aDocRep == null || !m_aDocRep.SelectedTviRepsWithIndices.Any() || treeView == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            var tviRepFolders = new List<TviRepFolder>();
            var tviRepsSelectedForIfcFileRepRemove = new List<TviRep>();
            var tviRepsMarkedAsVisibleToUpdateButton = new List<TviRep>();
            var nodeIdsForRemoval = new List<long>();
            foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
            {
                if (tviRep.IsProjectNode)
                {
                    tviRepsSelectedForIfcFileRepRemove.Add(tviRep);
                }
                else if (tviRep is TviRepFolder)
                {
                    tviRepFolders.Add((TviRepFolder)tviRep);
                }
                else if (tviRep.IfcNodeRep != null)
                {
                    var ifcNodeRep = tviRep.IfcNodeRep;
                    // Only nodes with a positive handle have drawing objects to erase. A node
                    // without one that is visible in the tree is queued so its grouping count can
                    // be lowered.
                    if (ifcNodeRep.Node.Handle > 0)
                    {
                        nodeIdsForRemoval.Add(ifcNodeRep.Node.Handle);
                    }
                    else
                    {
                        if (ifcNodeRep.TviRep != null && ifcNodeRep.TviRep.Visibility)
                        {
                            tviRepsMarkedAsVisibleToUpdateButton.Add(ifcNodeRep.TviRep);
                        }
                    }

                    // Descendants are handled the same way as the node itself. A child of a
                    // selected node that is also selected is gathered twice.
                    foreach (var childIfcNode in ifcNodeRep.AllChilds)
                    {
                        if (childIfcNode.Node.Handle > 0)
                        {
                            nodeIdsForRemoval.Add(childIfcNode.Node.Handle);
                        }
                        else
                        {
                            if (childIfcNode.TviRep != null && childIfcNode.TviRep.Visibility)
                            {
                                tviRepsMarkedAsVisibleToUpdateButton.Add(childIfcNode.TviRep);
                            }
                        }
                    }
                }
            }

            // Folders are processed before individual project nodes.
            foreach (var tviRepFolder in tviRepFolders)
            {
                RemoveIfcFilesByTviRepFolder(tviRepFolder);                
            }

            foreach (var tviRepForIfcFileRepRemove in tviRepsSelectedForIfcFileRepRemove)
            {
                if (tviRepForIfcFileRepRemove.IfcNodeRep != null)
                {
                    var ifcFileRepKey = tviRepForIfcFileRepRemove.IfcNodeRep.IfcFileRepKey;
                    // The file is removed from the platform as well as from local state, then the
                    // project item is detached from the root list when it has no parent, or from
                    // its parent folder. An item under any other kind of parent stays in the tree.
                    RemoveIfcFileFromActiveDocumentByKey(ifcFileRepKey, isNeedToRemoveByBimAccess: true);

                    var tviRepParent = GetTviRepParent(tviRepForIfcFileRepRemove);
                    if (tviRepParent == null)
                    {
                        m_aDocRep.TviReps.Remove(tviRepForIfcFileRepRemove);
                    }
                    else if (tviRepParent is TviRepFolder)
                    {
                        tviRepParent.TviReps.Remove(tviRepForIfcFileRepRemove);
                    }
                }
            }

            foreach (var visibleMarkedTviRep in tviRepsMarkedAsVisibleToUpdateButton)
            {
                // Each queued item is counted as no longer visible in its grouping item.
                UpdateGroupingTreeItemVisibleItemsCount(visibleMarkedTviRep, visibility: false);
            }
            

            if (nodeIdsForRemoval.Count > 0)
            {
                // Handles are passed to EraseObjects sorted from highest to lowest.
                nodeIdsForRemoval = nodeIdsForRemoval.OrderByDescending(x => x).ToList();
                bimAccess.EraseObjects(m_aDocRep.Id, nodeIdsForRemoval);
            }


            // In folder view the virtual catalog paths are rebuilt from the tree that remains
            // after removal.
            if (m_aDocRep.IsShowFolders)
                UpdateVirtualCatalogPathsByTreeView();

            UpdateButtonImportIfcBottomVisibility();
            // The export button is enabled only while the platform still reports imported IFC
            // paths for this document.
            IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled = bimAccess.GetImportedIfcPaths(m_aDocRep.Id).Count() > 0;

            ResetPropertyGrid();

            // Once no IFC files remain, the model-file change check thread is interrupted.
            if (!m_aDocRep.IfcFileReps.Any())
            {
                InterruptExistingModelFilesChangeCheckThread();
            }
        }

        /// <summary>
        /// Removes every IFC file listed in the folder and in all folders returned by
        /// GetAllFolderChilds, then detaches the folder from its parent or from the root list and
        /// refreshes the tree. It returns early when the selection is empty.
        /// </summary>
        private void RemoveIfcFilesByTviRepFolder(TviRepFolder tviRepFolder)
        {
            if (m_aDocRep == null || !m_aDocRep.SelectedTviRepsWithIndices.Any())
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            var allFolderChilds = GetAllFolderChilds(tviRepFolder);


            foreach (var aFolder in allFolderChilds)
            {
                var ifcFileRepIndices = aFolder.IfcFileRepIndices;

                // RemoveIfcFileFromActiveDocumentByKey changes IfcFileReps and the lookup maps but
                // not the folder's IfcFileRepIndices, so this loop does not alter the collection
                // it walks.
                foreach (var index in ifcFileRepIndices)
                {
                    RemoveIfcFileFromActiveDocumentByKey(index, isNeedToRemoveByBimAccess: true);
                }
            }

            var tviRepParent = GetTviRepParent(tviRepFolder);
            if (tviRepParent == null)
            {
                m_aDocRep.TviReps.Remove(tviRepFolder);
            }
            else
            {
                tviRepParent.TviReps.Remove(tviRepFolder);
            }

            treeView.RefreshAllItems();

            UpdateButtonImportIfcBottomVisibility();
            // Same rule as in RemoveSelectedNodes: export stays enabled only while imported paths
            // remain.
            IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled = bimAccess.GetImportedIfcPaths(m_aDocRep.Id).Any();
        }

        /// <summary>
        /// Removes the file index from every folder ancestor returned by GetAllTviRepParents.
        /// Non-folder ancestors are skipped.
        /// </summary>
        private void RemoveIfcFileRepIndexFromParentFolders(TviRepFolder tviRepFolder, int ifcFileRepIndex)
        {
            var allParents = GetAllTviRepParents(tviRepFolder);
            foreach (var tviRepParent in allParents)
            {
                if (tviRepParent is TviRepFolder)
                {
                    ((TviRepFolder)tviRepParent).IfcFileRepIndices.Remove(ifcFileRepIndex);
                }
            }
        }
       
        /// <summary>
        /// Puts the panel into its idle state. All eight button flags are switched off, grouping
        /// goes back to the first entry and is disabled, and the import grid is collapsed.
        /// </summary>
        private void ResetIfcPanelControls()
        {
            IfcButtonStateProvider.ButtonState.ButtonImportIfcEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonShowOnDrawingEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonShowHideInModelEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonShowHideOnlyThisEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonGroupingEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonIMImportEnabled = false;
            IfcButtonStateProvider.ButtonState.ButtonIfcImportSettingsEnabled = false;


            if (comboBoxGrouping != null)
            {
                // SelectedIndex is set only when the combo box has items, since index 0 would not
                // exist otherwise.
                if (comboBoxGrouping.Items.Count > 0)
                    comboBoxGrouping.SelectedIndex = 0;

                comboBoxGrouping.IsEnabled = false;
            }

            if (gridImportIfc != null)
                gridImportIfc.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Recomputes the list of nearest visible collapsed parents for the selected objects. Old
        /// marks are cleared first so no stale parent stays flagged. With no selected objects the
        /// list ends up empty.
        /// </summary>
        public void UpdateNearVisibleNotExpandedTviParents()
        {
            if (m_aDocRep == null)
                return;

            ResetNearVisibleNotExpandedTviRepParents();

            if (!m_aDocRep.SelectedMcObjectIds.Any())
                return;

            foreach (var mcObjectId in m_aDocRep.SelectedMcObjectIds.Keys)
            {
                var tviParent = GetNearVisibleNotExpandedTviParent(mcObjectId);
                if (tviParent != null)
                {
                    // A parent is both recorded in the list and flagged, so
                    // ResetNearVisibleNotExpandedTviRepParents can later clear exactly these
                    // flags.
                    m_aDocRep.NearVisibleNotExpandedParents.Add(tviParent);
                    tviParent.IsNearVisibleNotExpandedTviParent = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the virtual catalog path map from scratch. Folders for which GetAllFolderChilds
        /// returns a single entry get an empty file list. Every file with a virtual catalog path is
        /// appended under that path. For example, two files both under "A/B" produce one "A/B"
        /// entry listing both paths.
        /// </summary>
        private void UpdateVirtualCatalogPathsByTreeView()
        {
            if (m_aDocRep == null)
                return;

            m_aDocRep.VirtualCatalogPathsClear();

            foreach (var tviRepFolder in GetAllFolders())
            {
                if (GetAllFolderChilds(tviRepFolder).Count == 1)
                {
                    m_aDocRep.VirtualCatalogPathsAdd(GetFolderFullPath(tviRepFolder), new List<string>());
                }
            }

            foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
            {
                if (ifcFileRep.VirtualCatalogPath != null)
                {
                    var ifcFilePath = ifcFileRep.FilePath;
                    var virtualCatalogPath = ifcFileRep.VirtualCatalogPath;

                    // A file whose path equals a folder already added is appended to that folder's
                    // list instead of creating a second key.
                    if (m_aDocRep.VirtualCatalogPathsContainsKey(virtualCatalogPath))
                    {
                        m_aDocRep.VirtualCatalogPathsGetValue(virtualCatalogPath).Add(ifcFilePath);
                    }
                    else
                    {
                        m_aDocRep.VirtualCatalogPathsAdd(virtualCatalogPath, new List<string> { ifcFilePath });
                    }

                }
            }
        }

        /// <summary>
        /// Clears the flag on every recorded parent and then empties the list, so the flags and the
        /// list stay in step.
        /// </summary>
        public void ResetNearVisibleNotExpandedTviRepParents()
        {
            if (m_aDocRep == null)
                return;

            foreach (var tviRepParent in m_aDocRep.NearVisibleNotExpandedParents)
            {
                tviRepParent.IsNearVisibleNotExpandedTviParent = false;
            }
            m_aDocRep.NearVisibleNotExpandedParents.Clear();
        }

        /// <summary>
        /// Mirrors the platform's object selection into the tree. First, tree items whose object is
        /// no longer selected are deselected. Then the items of all selected objects are selected.
        /// Tree items without a handle or not of type TviRepCommon keep their selection.
        /// </summary>
        public void SelectInTreeByMcObjectId()
        {
            if (m_aDocRep == null || treeView == null)
                return;


            var tviRepIndicesForSelectionRemoval = new HashSet<int>();
            foreach (var pair in m_aDocRep.SelectedTviRepsWithIndices)
            {
                var tviRepIndex = pair.Key;
                var tviRep = pair.Value;

                if (tviRep is TviRepCommon && tviRep.IfcNodeRep != null && (tviRep.IfcNodeRep.Node.Handle != 0))
                {
                    var mcObjectId = McObjectId.FromHandle(tviRep.IfcNodeRep.Node.Handle);
                    if (!mcObjectId.IsNull)
                    {
                        if (!m_aDocRep.SelectedMcObjectIds.ContainsKey(mcObjectId))
                        {
                            // Indices are collected and removed after the loop, because the
                            // dictionary being enumerated can't be changed inside it.
                            tviRepIndicesForSelectionRemoval.Add(tviRepIndex);
                            tviRep.IsSelected = false;
                        }
                    }
                }
            }
            foreach (var tviRepIndexForSelectionRemoval in tviRepIndicesForSelectionRemoval)
            {
                m_aDocRep.SelectedTviRepsWithIndices.Remove(tviRepIndexForSelectionRemoval);
            }


            if (m_aDocRep.SelectedMcObjectIds.Any())
            {
                foreach (var mcObjectId in m_aDocRep.SelectedMcObjectIds.Keys)
                {
                    // Selected objects without an entry in McObjectIdWithIfcNodeReps, or whose
                    // node has no tree item, are ignored.
                    if (m_aDocRep.McObjectIdWithIfcNodeReps.ContainsKey(mcObjectId))
                    {
                        var ifcNodeRep = m_aDocRep.McObjectIdWithIfcNodeReps[mcObjectId];

                        if (ifcNodeRep != null && ifcNodeRep.TviRep != null)
                        {
                            var tviRep = ifcNodeRep.TviRep;
                            if (tviRep != null)
                            {
                                // The flag is raised before IsSelected changes, and it stays set
                                // until the end of the method.
                                m_isSelectionChangedByPlatform = true;

                                if (!m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(tviRep.Index))
                                {
                                    m_aDocRep.SelectedTviRepsWithIndices.Add(tviRep.Index, tviRep);
                                }

                                // The Control-key state is switched on before each item is
                                // selected. It is switched off once after the loop, even when no
                                // item was selected.
                                treeView.EmulateControlKeyPress(true);
                                tviRep.IsSelected = true;                           
                            }
                        }
                    }
                }
            }
            treeView.EmulateControlKeyPress(false);

            m_isSelectionChangedByPlatform = false;
        }
        /// <summary>
        /// Adds one item to the stored selection and selects it, raising
        /// m_isSelectionChangedByPlatform only around that change.
        /// </summary>
        private void SelectInTreeByTviRep(TviRep tviRep)
        {
            if (m_aDocRep == null || treeView == null || tviRep == null)
                return;

            m_isSelectionChangedByPlatform = true;

            if (!m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(tviRep.Index))
            {
                m_aDocRep.SelectedTviRepsWithIndices.Add(tviRep.Index, tviRep);
            }

            tviRep.IsSelected = true;

            m_isSelectionChangedByPlatform = false;
        }
        /// <summary>
        /// Sends the handles of the stored object selection to the platform. An empty selection
        /// still results in a call, with an empty list.
        /// </summary>
        private void SelectInModelByMcObjectId()
        {
            if (m_aDocRep == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            var handles = new List<long>();
            foreach (var pair in m_aDocRep.SelectedMcObjectIds)
            {
                handles.Add(pair.Key.Handle);
            }

            bimAccess.SelectObjects(m_aDocRep.Id, handles, true);
        }
        /// <summary>
        /// Sends the tree selection to the model. Only TviRepCommon items whose node is not erased
        /// and has a positive handle contribute.
        /// </summary>
        private void SelectInModelByTreeViewSelection()
        {
            if (m_aDocRep == null || treeView == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            var handles = new List<long>();
            foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
            {
                if (tviRep is TviRepCommon)
                {
                    TviRepCommon tviRepCommon = (TviRepCommon)tviRep;
                    if (tviRepCommon.IfcNodeRep != null)
                    {
                        var ifcNodeRep = tviRepCommon.IfcNodeRep;
                        if (!ifcNodeRep.Erased)
                        {
                            var handle = ifcNodeRep.Node.Handle;
                            if (handle > 0)
                            {
                                handles.Add(handle);
                            }
                        }
                    }
                }
            }

            /*
             * выбор новой модели без ac-шных объектов
             */
            var mcObjectIds = McObjectManager.SelectionSet.CurrentSelection; 
            // The call is skipped only when the platform selection is empty and the tree gives no
            // handles. If the platform still has objects selected, an empty handle list is sent. A
            // null selection set also proceeds.
            if (mcObjectIds != null && (!mcObjectIds.Any()) && (!handles.Any())) // IFC -> lighting: выбор TreeView bilder -> Elektrical lighting fixture -> выбор заливки -> (WPF IfcWpfWindow SelectionChanged -> SelectInModelByTreeViewMcObjectIdItem -> StepUnit -> выбор объекта Стартовый план -> cs m_curDoc_BeginRegen -> SelectInModelByMcObjectId
            {
                return;
            }

            // m_isSelectionChangedByPanel is raised before selecting and is not cleared in this
            // method.
            m_isSelectionChangedByPanel = true;
            bimAccess.SelectObjects(m_aDocRep.Id, handles, true);
        }

        /// <summary>
        /// Selects in the model the nodes with the given IFC global ids. Unknown ids, erased nodes
        /// and nodes without a positive handle are skipped. SelectObjects is still called when
        /// nothing matched.
        /// </summary>
        public void SelectInModelByGlobalIds(List<string> globalIds)
        {
            if (m_aDocRep == null || treeView == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;


            var handles = new List<long>();
            foreach (var globalId in globalIds)
            {
                if (m_aDocRep.GlobalIdsWithIfcNodeReps.ContainsKey(globalId))
                {
                    var ifcNodeRep = m_aDocRep.GlobalIdsWithIfcNodeReps[globalId];
                    if (ifcNodeRep != null && !ifcNodeRep.Erased)
                    {
                        var handle = ifcNodeRep.Node.Handle;
                        if (handle > 0)
                        {
                            handles.Add(handle);
                        }
                    }
                }
            }

            bimAccess.SelectObjects(m_aDocRep.Id, handles, true);
        }

        /// <summary>
        /// Moves the highlight to the project entities of the IFC files that own the selected tree
        /// items. m_selectedIfcProjectEntityKeys remembers which files were highlighted, so the
        /// previous highlight can be removed first.
        /// </summary>
        private void HighlightIfcProjectEntities()
        {
            if (m_aDocRep == null || treeView == null)
                return;

            // Unselect
            foreach (var ifcFileRepKey in m_selectedIfcProjectEntityKeys)
            {
                // Keys of files removed since the last call are skipped.
                if (m_aDocRep.IfcFileReps.ContainsKey(ifcFileRepKey))
                {
                    var mcDbEntity = m_aDocRep.IfcFileReps[ifcFileRepKey].IfcProjectMcDbEntity;
                    if (mcDbEntity != null)
                    {
                        mcDbEntity.Highlight(false);
                    }
                }
            }
            m_selectedIfcProjectEntityKeys.Clear();

            // With an empty selection the method ends here, so all highlights stay off.
            if (m_aDocRep.SelectedTviRepsWithIndices.Any())
            {
                foreach (var tviRep in m_aDocRep.SelectedTviRepsWithIndices.Values)
                {
                    if (tviRep is TviRepCommon && (((TviRepCommon)tviRep).IfcNodeRep != null))
                    {
                        var ifcNodeRep = ((TviRepCommon)tviRep).IfcNodeRep;
                        if (ifcNodeRep != null)
                        {
                            m_selectedIfcProjectEntityKeys.Add(ifcNodeRep.IfcFileRepKey);
                        }
                    }
                }

                foreach (var ifcFileRepKey in m_selectedIfcProjectEntityKeys)
                {
                    if (m_aDocRep.IfcFileReps.ContainsKey(ifcFileRepKey))
                    {
                        var mcDbEntity = m_aDocRep.IfcFileReps[ifcFileRepKey].IfcProjectMcDbEntity;
                        if (mcDbEntity != null)
                        {
                            mcDbEntity.Highlight(true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the tree from the platform's list of imported IFC paths, keeping existing
        /// IfcFileRep objects for known paths. Expanded state is kept across treeView.Reset and
        /// restored for every index still present afterwards. At the end, the stored object
        /// selection is reapplied to the model.
        /// </summary>
        public void UpdateActiveDocTreeView()
        {
            if (m_aDocRep == null || treeView == null)
                return;

            var bimAccess = McDynamicBimAccess.GetAccess();
            if (bimAccess == null)
                return;

            // The import target folder is expanded before the snapshot, so it is restored as
            // expanded.
            if (m_importTargetTviRepFolder != null)
                m_importTargetTviRepFolder.IsExpanded = true;


            var expandedTviReps = new List<int>();
            foreach (var pair in m_aDocRep.TviRepsWithIndices)
            {
                if (pair.Value.IsExpanded)
                {
                    expandedTviReps.Add(pair.Key);
                }
            }

            treeView.Reset();

            foreach (var path in bimAccess.GetImportedIfcPaths(m_aDocRep.Id))
            {
                // A path already loaded keeps its IfcFileRep and only recomputes check-box states.
                // FirstOrDefault can't return an empty pair here, because Exists has just
                // confirmed a match.
                var isOldIfcFileRep = m_aDocRep.IfcFileReps.Values.ToList().Exists(x => x.FilePath == path);

                if (isOldIfcFileRep)
                {
                    var ifcFileRepsFirstOrDefault = m_aDocRep.IfcFileReps.FirstOrDefault(x => x.Value.FilePath == path);
                    foreach (var ifcNodeRep in ifcFileRepsFirstOrDefault.Value.IfcNodeReps)
                    {
                        DetermineCheckBoxState(ifcNodeRep);
                    }
                }
                else
                {
                    string virtualCatalogPath = null;
                    // Only paths listed in IfcPlansPaths receive a virtual catalog path. Other new
                    // files are created with a null path.
                    if (m_aDocRep.IfcPlansPaths.Contains(path))
                    {
                        virtualCatalogPath = CreateVirtualCatalogPath(null, path);
                        AddVirtualCatalogPathAndIfcFilePathToActiveDocRep(virtualCatalogPath, path);
                    }
                    var ifcNodes = bimAccess.GetIfcNodes(m_aDocRep.Id, path);
                    var ifcFileRep = new IfcFileRep(bimAccess, this, m_aDocRep, path, ifcNodes, virtualCatalogPath);
                }
            }

            // After the tree is rebuilt, check-box states are computed again for every file,
            // including the ones just created.
            ShowIfcInTreeView(null);

            // determine items visibility by reseted treeview
            foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
            {
                foreach (var ifcNodeRep in ifcFileRep.IfcNodeReps)
                {
                    DetermineCheckBoxState(ifcNodeRep);
                }
            }

            // An index is restored only if it still exists in TviRepsWithIndices after the
            // rebuild.
            foreach (var expandedTviRepIndex in expandedTviReps)
            {
                if (m_aDocRep.TviRepsWithIndices.ContainsKey(expandedTviRepIndex))
                {
                    m_aDocRep.TviRepsWithIndices[expandedTviRepIndex].IsExpanded = true;
                }
            }

            SelectInModelByMcObjectId();
        }
    }
}
