/*
 * Builds and maintains the window's IFC model tree and keeps tree check boxes, node visibility and
 * model highlighting in step. ImportIfc creates an IfcFileRep for each newly imported file.
 * ShowIfcInTreeView turns the document's IfcFileReps into TviRep items in one of three ways: one
 * item per file built through ProcessTviRepChilds, one item per node of a non-grouping type, or
 * grouping items built by CreateGrouping from the document's GroupingPattern. Check-box state
 * flows both ways: changes by node handle set node visibility and refresh the nearest ancestors
 * that have tree items, while DetermineCheckBoxState derives a three-state value (true, false, or
 * null for mixed) from children. Import by drop only records paths and runs a command, and
 * ImportIfc also passes on BCF files found beside each newly imported IFC file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalmeDex.IfcWpf.GD;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using Pelvira.BimControls;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Логика взаимодействия для IfcWpfWindow.xaml
    /// </summary>
    public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView
    {
        #region Methods

        #region Tree Tool
        /// <summary>
        /// Fills tviRepCollection with the start nodes that no grouping level claimed, followed by
        /// one grouping item per top-level GroupTemplate. The first level splits the start nodes by
        /// the indices GetGroupingIndices returns, and each later level splits the node lists of
        /// the previous level's templates into nested templates. Example: nodes n1, n2, n3 and
        /// levels A, B. A maps n1 and n2 to 7 and n3 to nothing, and B maps n1 to 2 and n2 to 3.
        /// The result is item n3, then group 7 holding nested groups 2 {n1} and 3 {n2}.
        /// </summary>
        private void CreateGrouping(List<IfcNodeRep> startChildNodeReps, ObservableCollection<TviRep> tviRepCollection)
        {
            // конструктор - второй шаг (непосредственное заполнение группирующих элементов)
            if (m_aDocRep == null || tviRepCollection == null)
                return;

            // allGroupTemplates holds only the top-level templates; lastGroupTemplates holds the
            // deepest level built so far, which the next pattern entry subdivides.
            List<GroupTemplate> allGroupTemplates = new List<GroupTemplate>();
            List<GroupTemplate> lastGroupTemplates = new List<GroupTemplate>();

            for (int k = 0; k < m_aDocRep.GroupingPattern.Count; k++)
            {
                var groupingElement = m_aDocRep.GroupingPattern[k];
                // A pattern entry that carries a PropertyValue gets group type 5 whatever its key,
                // but the key itself is still what is tested against NonGroupingTypes below.
                int groupType = groupingElement.Key;
                if (groupingElement.Value.PropertyValue != null)
                    groupType = 5;

                // This first-level branch runs while no top-level template exists. A leading entry
                // whose key is a non-grouping type therefore creates nothing, and the next entry
                // is again treated as the first level.
                if (allGroupTemplates.Count == 0)
                {
                    Dictionary<int, List<IfcNodeRep>> indicesByType = new Dictionary<int, List<IfcNodeRep>>();

                    for (int j = 0; j < startChildNodeReps.Count; j++)
                    {
                        var startChildNodeRep = startChildNodeReps[j];
                        // A node may get several indices and is then added to each matching group;
                        // with no indices it stays in the start list.
                        var indices = GetGroupingIndices(groupingElement, startChildNodeRep);
                        foreach (int index in indices)
                        {
                            if (!GdGlobals.NonGroupingTypes.ContainsKey(m_aDocRep.GroupingPattern[k].Key))
                            {
                                if (!indicesByType.ContainsKey(index))
                                    indicesByType.Add(index, new List<IfcNodeRep>() { startChildNodeRep });
                                else
                                    indicesByType[index].Add(startChildNodeRep);
                                // Nulling the slot marks the node as moved into a group, so the
                                // loop near the end adds only unclaimed start nodes as direct
                                // items. The caller's list is changed in place.
                                startChildNodeReps[j] = null; // зануление - инструмент типа GetValuesAndClear
                            }
                        }
                    }

                    foreach (KeyValuePair<int, List<IfcNodeRep>> pair in indicesByType)
                    {
                        GroupTemplate groupTemplate = new GroupTemplate(groupType, pair.Key, pair.Value);
                        allGroupTemplates.Add(groupTemplate);
                        lastGroupTemplates.Add(groupTemplate);
                    }
                }
                else
                {
                    // Collects the templates this level creates under all parents; they become the
                    // level to subdivide next.
                    List<GroupTemplate> newAllLastGroupTemplates = new List<GroupTemplate>();

                    foreach (var lastGroupTemplate in lastGroupTemplates)
                    {
                        Dictionary<int, List<IfcNodeRep>> indicesByName = new Dictionary<int, List<IfcNodeRep>>();

                        for (int i = 0; i < lastGroupTemplate.IfcNodeReps.Count; i++)
                        {
                            var ifcNodeRep = lastGroupTemplate.IfcNodeReps[i];

                            var indices = GetGroupingIndices(groupingElement, ifcNodeRep);
                            foreach (int index in indices)
                            {
                                if (!GdGlobals.NonGroupingTypes.ContainsKey(m_aDocRep.GroupingPattern[k].Key))
                                {
                                    if (!indicesByName.ContainsKey(index))
                                        indicesByName.Add(index, new List<IfcNodeRep>() { ifcNodeRep });
                                    else
                                        indicesByName[index].Add(ifcNodeRep);
                                    // The node leaves its parent template's own list once placed
                                    // in a nested template, so the parent directly keeps only the
                                    // nodes this level did not group.
                                    lastGroupTemplate.IfcNodeReps[i] = null; // зануление - инструмент типа GetValuesAndClear
                                }
                            }
                        }

                        foreach (var pair in indicesByName)
                        {
                            var newGroupTemplate = new GroupTemplate(groupType, pair.Key, pair.Value);
                            lastGroupTemplate.NestedGroupTemplates.Add(newGroupTemplate);
                            newAllLastGroupTemplates.Add(newGroupTemplate);
                        }
                    }

                    // If this level grouped nothing, the previous level stays the one to
                    // subdivide, so a later entry can still refine it. If only some templates were
                    // split, the unsplit ones drop out of lastGroupTemplates and later entries no
                    // longer touch them.
                    if (newAllLastGroupTemplates.Count != 0)
                        lastGroupTemplates = newAllLastGroupTemplates;
                }
            }

            // Whether the first pattern entry is a non-grouping type is passed to
            // GetGroupingTreeItem for every group; with an empty pattern it stays false.
            bool isNonGrouping = false;
            if (m_aDocRep.GroupingPattern.Count != 0)
            {
                var firstGroupingElement = m_aDocRep.GroupingPattern[0];
                int firstGroupingId = firstGroupingElement.Key;
                isNonGrouping = GdGlobals.NonGroupingTypes.ContainsKey(firstGroupingId);
            }

            // Ungrouped start nodes are added before the grouping items, so they come first in the
            // collection.
            foreach (var childNode in startChildNodeReps)
            {
                if (childNode == null)
                    continue;

                var newChild = CreateTviRep(childNode);
                tviRepCollection.Add(newChild);
            }

            foreach (var newGroup in allGroupTemplates)
            {
                var groupItemChild = GetGroupingTreeItem(m_aDocRep,
                    newGroup,
                    isNonGrouping);
                // A template for which GetGroupingTreeItem returns null gets no item.
                if (groupItemChild != null)
                    tviRepCollection.Add(groupItemChild);
            }
        }
        /// <summary>
        /// The flag handed to SetVisibilityState is true only for a checked state; both unchecked
        /// and the mixed null state set it to false. The file path comes from GetIfcFileRep for the
        /// node behind the item.
        /// </summary>
        private void ChangeCheckBoxStateByTviRep(TviRep tviRep, bool? checkBoxState)
        {
            if (treeView == null || tviRep == null || tviRep.IfcNodeRep == null)
                return;

            IfcNodeRep ifcNodeRep = tviRep.IfcNodeRep;

            m_changeStateNodeVisibility = false;
            if (checkBoxState == true)
                m_changeStateNodeVisibility = true;

            SetVisibilityState(GetIfcFileRep(ifcNodeRep).FilePath, tviRep);
        }
        /// <summary>
        /// Applies a visibility state to the nodes with the given model handles. Nodes that already
        /// have a tree item go through the same actions as a click on their check box. Nodes
        /// without a built item only update the checked-handle record. Their nearest ancestor that
        /// has an item is collected in a set, so an ancestor shared by many handles is refreshed
        /// once after all handles are applied.
        /// </summary>
        private void ChangeCheckBoxStateByNodeHandle(ICollection<long> handles, bool checkBoxState)
        {
            try
            {

                var toChangeTviReps = new HashSet<IfcNodeRep>();
                foreach (var handle in handles)
                {
                    // Handle 0 and a missing document map are skipped per handle, so one bad entry
                    // does not stop the rest.
                    if (handle == 0 || m_aDocRep == null || m_aDocRep.IfcFileReps == null || m_aDocRep.HandlesWithIfcNodeReps == null)
                        continue;

                    if (!m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        continue;

                    var ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handle];
                    // A node whose own Handle is 0 is left unchanged even if the map holds it.
                    if (ifcNodeRep == null || ifcNodeRep.Node.Handle == 0)
                        continue;

                    // Both values are set before any refresh, so the later DetermineCheckBoxState
                    // on the ancestors sees the new visibility.
                    ifcNodeRep.Visibility = checkBoxState;
                    ifcNodeRep.CheckBoxState = checkBoxState;

                    var tviRep = ifcNodeRep.TviRep;
                    if (tviRep == null)
                    {
                        CheckedIfcObjectHandlesModify(ifcNodeRep, checkBoxState);
                        TreeViewItem treeViewItemParent = null;
                        // Goes up through ParentIndex until it finds a node whose tree item has
                        // been built, or until it reaches the project at index 0 or a node whose
                        // file or parent is not there.
                        while (treeViewItemParent == null)
                        {
                            if (m_aDocRep.IfcFileReps.ContainsKey(ifcNodeRep.IfcFileRepKey))
                            {
                                var ifcFileRep = m_aDocRep.IfcFileReps[ifcNodeRep.IfcFileRepKey];
                                if (ifcFileRep == null)
                                    break;

                                var parentIndex = ifcNodeRep.ParentIndex;
                                // Index 0 is the project node; the walk stops there without
                                // collecting an ancestor, so nothing is refreshed for this handle.
                                if (parentIndex == 0) // Project
                                    break;

                                var ifcNodeReps = ifcFileRep.IfcNodeReps;
                                // A parent index outside the file's node list ends the walk. A
                                // parent without an item becomes the current node, and the loop
                                // climbs again from it.
                                if (ifcNodeReps != null && parentIndex > 0 && parentIndex < ifcNodeReps.Count)
                                {
                                    ifcNodeRep = ifcNodeReps[parentIndex];
                                    if (ifcNodeRep != null && ifcNodeRep.TviRep != null)
                                    {
                                        toChangeTviReps.Add(ifcNodeRep);
                                        break;
                                    }
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    else
                    {
                        RunCheckBoxClickActions(tviRep, checkBoxState);
                    }
                }

                // For each collected ancestor, its state is recomputed from its children's
                // visibility and copied to the tree item, then SetStateUp carries the change to
                // the items above.
                foreach (var ifcNodReps in toChangeTviReps)
                {
                    if (ifcNodReps.TviRep != null)
                    {
                        DetermineCheckBoxState(ifcNodReps);
                        UpdateTviRepCheckBoxState(ifcNodReps);
                        SetStateUp(ifcNodReps.TviRep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole batch: handles after the failing one are not
                // applied, and the error is only logged.
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Moves the model highlight from m_oldTviRep to m_newTviRep, at once for a delay of zero
        /// or less, otherwise after preselectDelay milliseconds.
        /// </summary>
        private void PreselectObjectInModel(int preselectDelay)
        {
            if (IsModal) // в случае, если окно модальное и не способно сменить текущее выделенное значение - чтобы не сработал код в нижележащих алгоритмах
                return;

            if (preselectDelay <= 0)
            {
                this.SetModelHighlightByTviRep(m_newTviRep, true);
                this.SetModelHighlightByTviRep(m_oldTviRep, false);
                return;
            }

            // иначе:
            // m_preselect_timer может быть несколько вызовов, (например, когда сначала выбран один физический объект, затем соседний)
            // для реализации в этом случае адекватной задержки лучше при каждом изменении HighlightedTviRep останавливать предыдущий таймер,
            //  устанавливать значение на предыдущий объект
            //  и запускать новый таймер, который будет:
            //  - ждать заданное время, а затем выделять данный новый объект и не выделять данный старый объект
            // однако, в задачу также входит сохранить возможность взаимодействия с данным старым объектом
            // тогда на время текущего таймера в выделяемый объект будет сохранятся старый - чтобы во время межтаймерного
            // промежутка к нему можно было обращаться (это будет переприсваено при запуске нового таймера)
            SetModelHighlightByTviRep(m_oldTviRepStoredForTimer, false);
            // The old item stored for the previous timer was cleared just above. The new pair goes
            // into fields that the tick handler reads when it fires, so a later call before the
            // tick replaces the pair that timer applies.
            m_newTviRepStoredForTimer = m_newTviRep;
            m_oldTviRepStoredForTimer = m_oldTviRep;
            // A Windows Forms timer raises Tick on the UI thread's message loop. A new timer is
            // created on each call and stops itself in its first tick, so it acts once.
            m_preselect_timer = new System.Windows.Forms.Timer();
            m_preselect_timer.Interval = preselectDelay; // milliseconds  
            m_preselect_timer.Tick += (source, e) => // выполнение с помощью делегата
            {
                m_preselect_timer.Stop();
                this.SetModelHighlightByTviRep(m_newTviRepStoredForTimer, true);
                this.SetModelHighlightByTviRep(m_oldTviRepStoredForTimer, false);
            };
            m_preselect_timer.Start();
        }

        /// <summary>
        /// Определяет значение состояния флажка (отмеченный / не отмеченный / неопределенный) по состоянию видимости дочерних узлов IFC-модели
        /// </summary>
        /// <param name="childNodeReps">Список дочерних узлов IFC-модели</param>
        /// <returns>Значение состояния флажка (отмеченный / не отмеченный / неопределенный)</returns>
        public bool? DetermineCheckBoxStateByNodeChilds(List<IfcNodeRep> childNodeReps)
        {
            List<IfcNodeRep> childNodes = new List<IfcNodeRep>();
            foreach (IfcNodeRep node in childNodeReps)
            {
                if (node != null)
                {
                    childNodes.Add(node);
                }
            }


            bool? isVisibleAlparent = null;
            if (childNodes.Count != 0)
            {
                bool? isVisibleToCheck = childNodes[0].Visibility;
                foreach (IfcNodeRep node in childNodes)
                {
                    // A null first value fails this test on the very first node, so the result is
                    // null without comparing the rest.
                    if (isVisibleToCheck != null && node.Visibility == isVisibleToCheck)
                        continue;

                    isVisibleAlparent = null;
                    return isVisibleAlparent;
                }

                isVisibleAlparent = isVisibleToCheck;
            }

            return isVisibleAlparent;
        }

        /// <summary>
        /// Определяет значение состояния флажка (отмеченный / не отмеченный / неопределенный) узла IFC-модели по состоянию видимости его и его дочерних узлов
        /// </summary>
        /// <param name="ifcNodeRep">Узел IFC-модели</param>
        public void DetermineCheckBoxState(IfcNodeRep ifcNodeRep)
        {
            if (ifcNodeRep == null)
                return;

            // AllChilds is read without a null check, so it must be non-null here.
            var childNodes = ifcNodeRep.AllChilds;
            var visibility = ifcNodeRep.Visibility;
            var childrenAmount = childNodes.Count;
            if (childrenAmount > 0)
            {
                var isVisibleToCheck = childNodes[0].Visibility;
                if (childrenAmount > 1)
                {
                    {
                        for (int i = 1; i < childrenAmount; i++)
                        {
                            if (childNodes[i].Visibility != isVisibleToCheck)
                            {
                                ifcNodeRep.CheckBoxState = null;
                                return;
                            }
                        }
                    }
                }

                if (visibility == isVisibleToCheck)
                {
                    ifcNodeRep.CheckBoxState = visibility;
                    return;
                }
                    
                if (ifcNodeRep.Node.Handle == 0)
                {
                    ifcNodeRep.CheckBoxState = isVisibleToCheck;
                    return;
                }

                 ifcNodeRep.CheckBoxState = null;
                return;
            }


            ifcNodeRep.CheckBoxState = visibility;
        }

        /// <summary>
        /// Sets the item's check box from its children's check boxes. Group items and common items
        /// whose node has Handle 0 have no visibility of their own and use their current check box
        /// as the reference; other items use their node's Visibility.
        /// </summary>
        public void DetermineCheckBoxState(TviRep tviRep)
        {
            if (tviRep == null)
                return;
                
            var isTargetTviRep = tviRep is TviRepGroup || (tviRep is TviRepCommon && tviRep.IfcNodeRep != null && tviRep.IfcNodeRep.Node.Handle == 0);
            
            bool? resultState = null;
            bool? visibilityCheckBoxState = null;
            
            if (isTargetTviRep)
            {
                visibilityCheckBoxState = tviRep.CheckBoxState;
            }
            else if (tviRep.IfcNodeRep != null)
            {
                visibilityCheckBoxState = tviRep.IfcNodeRep.Visibility;
            }
            
            // All children must share one CheckBoxState, else the result is null at once; an item
            // without children compares against its own reference value.
            bool? isVisibleAlparent = false;
            var childrenAmount = tviRep.TviReps.Count;
            if (childrenAmount > 0)
            {
                isVisibleAlparent = tviRep.TviReps[0].CheckBoxState;
                if (childrenAmount > 1)
                {
                    for (int i = 1; i < childrenAmount; i++)
                    {
                        var vis = tviRep.TviReps[i].CheckBoxState;
                        if (!(vis == isVisibleAlparent))
                        {
                            tviRep.CheckBoxState = resultState;
                            return;
                        }
                    }
                }
            }
            else
            {
                isVisibleAlparent = visibilityCheckBoxState; 
            }

            // Items without their own visibility take the children's value whenever it is not
            // null; other items keep a value only when it agrees with their own visibility.
            // Example: a node item with Visibility true and all children false gets null, while a
            // group item with the same children gets false.
            if (isTargetTviRep)
            {
                if (isVisibleAlparent != null)
                {
                    resultState = isVisibleAlparent;    
                }
            }
            else
            {
                if (visibilityCheckBoxState == isVisibleAlparent)
                {
                    resultState = visibilityCheckBoxState;
                }
            }

            tviRep.CheckBoxState = resultState;
        }

        /// <summary>
        /// Rebuilds an item's children when IsNeedToProcess allows it, then refreshes the check box
        /// of the item and of all its ancestors.
        /// </summary>
        private void ProcessTviRepChilds(TviRep tviRep)
        {
            if (m_aDocRep == null)
                return;

            if (IsNeedToProcess(tviRep))
            {
                // Old children are dropped before CreateGrouping adds the new ones, so the
                // collection is not doubled.
                tviRep.TviReps.Clear();

                IfcNodeRep ifcNodeRep = tviRep.IfcNodeRep;
                UpdateTviRepCheckBoxState(ifcNodeRep);
            
                var startChildNodeReps = GetValidChildList(ifcNodeRep); // внутренний пересчет StartChildNodeReps
                CreateGrouping(startChildNodeReps, tviRep.TviReps);
            }
            
            // The item comes first, so its own state is settled before its parents read it through
            // their children.
            List<TviRep> allParents = new List<TviRep>();
            allParents.Add(tviRep);
            allParents.AddRange(GetAllTviRepParents(tviRep));
            foreach (var parent in allParents)
            {
                DetermineCheckBoxState(parent);
            }
        }

        /// <summary>
        /// Returns null without a document. Otherwise it returns true only when at least one item
        /// is selected and every selected item is checked. The flag named allFalse records that a
        /// checked item has been seen, and allTrue that an unchecked one has; a null state or a mix
        /// resets both and ends the scan. Example: [true, true] gives true; [true, false], [null]
        /// or an empty selection give false.
        /// </summary>
        private bool? IsAllSelectedItemsStatesTrue()
        {
            if (m_aDocRep == null)
                return null;

            bool allFalse = false;
            bool allTrue = false;

            foreach (var selInd in m_aDocRep.SelectedTviRepsWithIndices.Values)
            {
                bool? isChecked = selInd.CheckBoxState;
                if (isChecked == null)
                {
                    allFalse = false;
                    allTrue = true;
                    break;
                }

                if (isChecked == true)
                {
                    if (allTrue)
                    {
                        allFalse = false;
                        allTrue = false;
                        break;
                    }
                    allFalse = true;
                }

                if (isChecked == false)
                {
                    if (allFalse)
                    {
                        allFalse = false;
                        allTrue = false;
                        break;
                    }
                    allTrue = true;
                }
            }

            return allFalse;
        }

        /// <summary>
        /// Reads the node's property value under key 5 as a group type and reports whether it is
        /// one of NonGroupingTypes. The node must not be null, and without a document the answer is
        /// false.
        /// </summary>
        public bool IsNonGroupingIfcNodeRep(IfcNodeRep ifcNodeRep)
        {
            bool isNonGrouping = false;
            if (m_aDocRep != null && ifcNodeRep.PropertiesValues.ContainsKey(5))
            {
                int groupType = ifcNodeRep.PropertiesValues[5];
                if (GdGlobals.NonGroupingTypes.ContainsKey(groupType))
                {
                    isNonGrouping = true;
                }
            }
            return isNonGrouping;
        }

        /// <summary>
        /// Node index 0 is taken as the project node, matching the parent index 0 check in
        /// ChangeCheckBoxStateByNodeHandle.
        /// </summary>
        private bool IsProjectIfcNodeRep(IfcNodeRep ifcNodeRep)
        {
            bool isProject = false;
            if (ifcNodeRep.NodeIndex == 0)
            {
                isProject = true;
            }
            return isProject;
        }

        /// <summary>
        /// Проверяет, что имя добавляемой папки удовлетворяет критерию уникальности
        /// </summary>
        /// <param name="treeVieItemFolderName">Имя добавляемой папки</param>
        /// <param name="tviRepCollection">Текущие элементы TreeView</param>
        private bool IsFolderNameUnique(String treeVieItemFolderName, ObservableCollection<TviRep> tviRepCollection)
        {
            bool res = false;
            if (tviRepCollection != null)
            {
                if (tviRepCollection.Count == 0)
                {
                    res = true;
                }
                else
                {
                    for (int i = 0; i < tviRepCollection.Count; i++)
                    {
                        TviRep tviRepItem = tviRepCollection[i];
                        if (
                                (
                                    tviRepItem is TviRepFolder
                                    &&
                                    ((TviRepFolder)tviRepItem).Name == treeVieItemFolderName
                                )
                            )
                            break;
                        else
                        {
                            if (i == tviRepCollection.Count - 1)
                            {
                                res = true;
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Looks through every item GetAllTviRepChilds returns for each top-level item. It reports
        /// whether any of them belongs to the file by matching the node's IfcFileRepKey to the
        /// file's Index.
        /// </summary>
        private bool IsTviRepCollectionContainsIfcFileRepNode(ObservableCollection<TviRep> tviRepCollection, IfcFileRep ifcFileRep)
        {
            bool isContains = false;
            if (tviRepCollection != null)
            {
                foreach (var tviRep in tviRepCollection)
                {
                    if (isContains)
                        break;

                    foreach (var tviRepItem in GetAllTviRepChilds(tviRep))
                    {
                        if (tviRepItem.IfcNodeRep != null && tviRepItem.IfcNodeRep.IfcFileRepKey == ifcFileRep.Index)
                        {
                            isContains = true;
                            break;
                        }
                    }
                }
            }
            return isContains;
        }

        /// <summary>
        /// Imports the given IFC files that are not yet in the document, registers each new file
        /// and shows them under m_importTargetTviRepFolder. New files are found by comparing the
        /// document's imported paths before and after the import calls, not by ImportIFC's return
        /// value. BCF files found beside each successfully imported file are passed to the BCF
        /// panel at the end.
        /// </summary>
        public void ImportIfc(ICollection<string> ifcFilePaths, string folderPath = null)
        {
            if (ifcFilePaths == null || !ifcFilePaths.Any())
                return;

            var access = McDynamicBimAccess.GetAccess();
            if (access == null)
                return;

            if (m_aDocRep == null)
                return;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // The model-file change check is stopped while the document's file set changes and is
            // started again below only if the document then has any files.
            InterruptExistingModelFilesChangeCheckThread();

            List<string> importedIfcPathsBeforeCurrentImport = access.GetImportedIfcPaths(m_aDocRep.Id);
            List<string> bcfFilesToImport = new List<string>();
            foreach (var ifcFilePath in ifcFilePaths)
            {
                if (!importedIfcPathsBeforeCurrentImport.Contains(ifcFilePath))
                {
                     // The file's folder is searched only after a successful import.
                     // Directory.GetFiles looks at that folder alone, not its subfolders, and the
                     // lower-casing makes the extension test case-insensitive.
                     if (access.ImportIFC(ifcFilePath, false))
                     {
                        var ifcFolderPath = Path.GetDirectoryName(ifcFilePath);
                        if (!string.IsNullOrEmpty(ifcFolderPath))
                        {
                            var filePaths = Directory.GetFiles(ifcFolderPath);
                            foreach (var filePath in filePaths)
                            {
                                var extension = Path.GetExtension(filePath);
                                if (!string.IsNullOrEmpty(extension))
                                {
                                    extension = extension.ToLower();
                                    if (extension == ".bcf" || extension == ".bcfzip")
                                    {
                                        // A BCF file beside several imported IFC files from the
                                        // same folder is queued once.
                                        if (!bcfFilesToImport.Contains(filePath))
                                            bcfFilesToImport.Add(filePath);
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    // A path already in the document is not imported again; the user is notified
                    // instead.
                    McContext.ShowNotification($"{Properties.Resources.IDS_IFC_FILE_ALREADY_IMPORTED} ({ifcFilePath})");
                }
            }
            

            var importedIfcPathsAfterCurrentImport = access.GetImportedIfcPaths(m_aDocRep.Id);
            // Only a growth in the imported list counts as an import; if nothing new arrived,
            // ButtonIMExportEnabled is set false.
            if (importedIfcPathsAfterCurrentImport.Count > importedIfcPathsBeforeCurrentImport.Count)
            {
                IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled = true;

                bool newIfcFileIsLoaded = false;
                foreach (var importedIfcPathAfterCurrentImport in importedIfcPathsAfterCurrentImport)
                {
                    if (!importedIfcPathsBeforeCurrentImport.Contains(importedIfcPathAfterCurrentImport))
                    {
                        // Each new path gets a virtual catalog path built from folderPath, an
                        // IfcFileRep created with the document and this window, and an entry
                        // pairing the two paths in the active document rep.
                        var virtualCatalogPath = CreateVirtualCatalogPath(folderPath, importedIfcPathAfterCurrentImport);

                        var newIfcNodesForCurrentImportedFile = access.GetIfcNodes(m_aDocRep.Id, importedIfcPathAfterCurrentImport);
                        var newIfcFileRep = new IfcFileRep(access, this, m_aDocRep, importedIfcPathAfterCurrentImport, newIfcNodesForCurrentImportedFile, virtualCatalogPath);
                        AddVirtualCatalogPathAndIfcFilePathToActiveDocRep(virtualCatalogPath, importedIfcPathAfterCurrentImport);

                        newIfcFileIsLoaded = true;
                    }
                }

                if (newIfcFileIsLoaded)
                {
                    // The tree is refreshed only when a new file was loaded, and the import target
                    // folder is expanded so the new items are visible.
                    UpdateActiveDocHashScript();
                    ShowIfcInTreeView(m_importTargetTviRepFolder);
                    if (m_importTargetTviRepFolder != null && !m_importTargetTviRepFolder.IsExpanded)
                    {
                        m_importTargetTviRepFolder.IsExpanded = true;
                    }
                }
            }
            else
            {
                IfcButtonStateProvider.ButtonState.ButtonIMExportEnabled = false;
            }

            if (m_aDocRep.IfcFileReps.Any())
            {
                StartNewModelFilesChangeCheckThread();
            }

            // Queued BCF files are dropped when no BCF panel exists.
            if (Initializer.BcfPanelInstance != null)
            {
                foreach (var bcfFile in bcfFilesToImport)
                {
                    Initializer.BcfPanelInstance.BcfPanApi_ImportBcf(bcfFile);
                }
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }


        /// <summary>
        /// Загружает Ifc по перетаскиванию
        /// </summary>
        private void ImportIfcByDrop(DragEventArgs e)
        {
            if (IsModal)
            {
                return;
            }
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    var dropedAFobjPaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                    foreach (var path in dropedAFobjPaths)
                    {
                        // Each path has its own try block, so an unreadable path is logged and the
                        // others are still taken.
                        try
                        {
                            var fileAttr = File.GetAttributes(path);
                            if (fileAttr.HasFlag(FileAttributes.Directory))
                                m_importedByDropIfcFolderPaths.Add(path);
                            else
                            {
                                // A file is taken only when its extension is .ifc in any letter
                                // case, while every dropped folder is taken.
                                var ext = Path.GetExtension(path).ToLower();
                                if (ext == ".ifc")
                                {
                                    m_importedByDropIfcFilePaths.Add(path);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            McContext.DebugOutputMessage(ex);
                        }
                    }
                }
                // The command is queued with BeginInvoke, so it runs after the drop handler
                // returns. The pending lists are not cleared here, so the check also counts paths
                // left from earlier drops.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (m_importedByDropIfcFolderPaths.Any() || m_importedByDropIfcFilePaths.Any())
                    {
                        McContext.ExecuteCommand("IfcView3D");
                    }
                }));
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }


        /// <summary>
        /// Fills the tree from the document's file reps in one of three ways, chosen by the first
        /// GroupingPattern entry. A non-grouping type gives per-node items, any other type gives
        /// grouping items built by CreateGrouping, and an empty pattern gives one item per file.
        /// tviRepFolder receives files without their own catalog path. Ends by refreshing the tree
        /// and marking the document as shown.
        /// </summary>
        public void ShowIfcInTreeView(TviRepFolder tviRepFolder = null)
        {
            if ((m_aDocRep == null) || (treeView == null))
            {
                return;
            }

            // With folders shown, the folder skeleton is built first from the document's virtual
            // catalog paths, so files can be placed into it.
            if (m_aDocRep.IsShowFolders)
                CreateEmptyFolderStructure(m_aDocRep.VirtualCatalogPathsGet().Keys.ToList());

            var documentGroupingPattern = m_aDocRep.GroupingPattern;
            if (documentGroupingPattern.Any())
            {
                var id = documentGroupingPattern.First();
                int groupType = id.Key;
                if (GdGlobals.NonGroupingTypes.ContainsKey(groupType))
                {
                    foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values.ToList())
                    {
                        // Files already present in the root collection or any folder under it are
                        // skipped, so a repeated call adds only new files.
                        var tviReps = m_aDocRep.IsShowFolders ? AddIfcFileToFolderStructure(ifcFileRep, tviRepFolder) : m_aDocRep.TviReps; 
                        if (tviReps != null && !IsIfcFileRepAlreadyShowInTviRepCollection(m_aDocRep.TviReps, ifcFileRep))
                        {
                            if (ifcFileRep.NodeIndicesByType.ContainsKey(groupType))
                            {
                                // One item is created per node of that type. Only for group type 1
                                // are the children built here, through ProcessTviRepChilds.
                                foreach (var triGroup in ifcFileRep.NodeIndicesByType[groupType])
                                {
                                    var newIfcGroupItemRep = CreateTviRep(ifcFileRep.IfcNodeReps[triGroup]);

                                    if (groupType == 1)
                                    {
                                        ProcessTviRepChilds(newIfcGroupItemRep);
                                    }

                                    tviReps.Add(newIfcGroupItemRep);
                                }
                            }
                        }

                    }
                }
                else
                {
                    if (m_aDocRep.IsShowFolders)
                    {
                        // Files are gathered by their virtual catalog path, so the grouping for
                        // one folder spans all of its files.
                        Dictionary<string, List<IfcFileRep>> parentFolderPathAndIfcFileReps = new Dictionary<string, List<IfcFileRep>>();
                        foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
                        {
                            // A file with no catalog path of its own takes the target folder's
                            // full path, or the empty root path when there is no target folder.
                            // The chosen path is written back to the file rep.
                            string parentVirtualCatalogPath = string.Empty;
                            if (!string.IsNullOrWhiteSpace(ifcFileRep.VirtualCatalogPath))
                            {
                                parentVirtualCatalogPath = ifcFileRep.VirtualCatalogPath;
                            }
                            else if (tviRepFolder != null)
                            {
                                parentVirtualCatalogPath = GetFolderFullPath(tviRepFolder);
                            }
                            ifcFileRep.VirtualCatalogPath = parentVirtualCatalogPath;

                            if (parentFolderPathAndIfcFileReps.ContainsKey(parentVirtualCatalogPath))
                            {
                                parentFolderPathAndIfcFileReps[parentVirtualCatalogPath].Add(ifcFileRep);

                            }
                            else
                            {
                                parentFolderPathAndIfcFileReps.Add(parentVirtualCatalogPath, new List<IfcFileRep>() { ifcFileRep });
                            }
                        }

                        foreach (var pair in parentFolderPathAndIfcFileReps)
                        {
                            var parentVirtualCatalogPath = pair.Key;
                            var ifcFileReps = pair.Value;
                            TviRepFolder tviRepFolderParent = null;
                            ObservableCollection<TviRep> tviReps = null;
                            // The receiving collection is the target folder when the path matches
                            // it, the root collection for an empty path, and otherwise the first
                            // folder whose IfcFileRepIndices contains one of this path's files.
                            if (tviRepFolder != null && parentVirtualCatalogPath == GetFolderFullPath(tviRepFolder))
                            {
                                tviRepFolderParent = tviRepFolder;
                                tviReps = tviRepFolderParent.TviReps;
                            }
                            else if (string.IsNullOrWhiteSpace(parentVirtualCatalogPath))
                            {
                                tviReps = m_aDocRep.TviReps;

                            }
                            else
                            {
                                var foldersWithHierarchy = GetAllFolders();
                                foreach (var ifcFileRep in ifcFileReps) // 1 файл = 1 объект
                                {
                                    tviRepFolderParent = foldersWithHierarchy
                                        .Find(x => x.IfcFileRepIndices.Contains(ifcFileRep.Index));
                                    if (tviRepFolderParent != null)
                                        break;
                                }

                                if (tviRepFolderParent != null)
                                    tviReps = tviRepFolderParent.TviReps;
                            }

                            // Non-folder items are removed so the grouping items are rebuilt from
                            // scratch, while subfolders stay in place.
                            if (tviReps != null)
                            {
                                List<TviRep> remained = new List<TviRep>();
                                foreach (var tviRep in tviReps)
                                {
                                    if (!(tviRep is TviRepFolder))
                                    {
                                        remained.Add(tviRep);
                                    }
                                }
                                foreach (var relatTviRep in remained)
                                {
                                    tviReps.Remove(relatTviRep);
                                }
                            }

                            // Grouping start nodes of all files on this path are pooled, so one
                            // group can hold nodes from several files.
                            List<IfcNodeRep> allGroupingIfcNodeReps = new List<IfcNodeRep>();
                            foreach (var ifcFileRep in ifcFileReps) // 1 файл = 1 объект
                            {
                                var startChildNodeReps = new List<IfcNodeRep>();
                                foreach (var groupingIndex in ifcFileRep.GroupingNodeIndices)
                                {
                                    startChildNodeReps.Add(ifcFileRep.IfcNodeReps[groupingIndex]);
                                }
                                allGroupingIfcNodeReps.AddRange(startChildNodeReps);

                                // AddIfcFileToFolderStructure runs for every file, but its
                                // returned collection is used only when no receiving collection
                                // was found above.
                                var tviRepCollection = AddIfcFileToFolderStructure(ifcFileRep, tviRepFolderParent);
                                if (tviReps == null)
                                {
                                    tviReps = tviRepCollection;
                                }
                            }
                            CreateGrouping(allGroupingIfcNodeReps, tviReps);
                        }
                    }
                    else
                    {
                        // Without folders, the tree view is reset and the grouping start nodes of
                        // all files are pooled into one CreateGrouping call on the root
                        // collection.
                        treeView.Reset();
                        List<IfcNodeRep> allGroupingIfcNodeReps = new List<IfcNodeRep>();
                        foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
                        {
                            var startChildNodeReps = new List<IfcNodeRep>();
                            foreach (var groupingIndex in ifcFileRep.GroupingNodeIndices)
                            {
                                startChildNodeReps.Add(ifcFileRep.IfcNodeReps[groupingIndex]);
                            }
                            allGroupingIfcNodeReps.AddRange(startChildNodeReps);
                        }
                        CreateGrouping(allGroupingIfcNodeReps, m_aDocRep.TviReps);
                    }
                }
            }
            else
            {
                // With no grouping pattern, each file that has nodes and is not yet found among
                // the root items and their children gets one item built from its first node, with
                // its children built at once.
                foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
                {
                    if (ifcFileRep.IfcNodeReps.Any() && ifcFileRep.IfcNodeReps.Any())
                    { 
                        var tviReps = m_aDocRep.IsShowFolders ? AddIfcFileToFolderStructure(ifcFileRep, tviRepFolder) : m_aDocRep.TviReps;
                        if (tviReps != null && !IsTviRepCollectionContainsIfcFileRepNode(m_aDocRep.TviReps, ifcFileRep))
                        {
                            var newChild = CreateTviRep(ifcFileRep.IfcNodeReps.First());
                            ProcessTviRepChilds(newChild);
                            tviReps.Add(newChild);
                        }
                    }
                }
            }

            treeView.RefreshAllItems();
            UpdateButtonImportIfcBottomVisibility();
            m_aDocRep.IsShowed = true;
        }


        /// <summary>
        /// Reports whether any item of the file is already shown. It checks the collection's items
        /// and their children first, then every folder reached from its top-level folders through
        /// GetAllFolderChilds. The collection must not be null, since the second check iterates it
        /// directly.
        /// </summary>
        private bool IsIfcFileRepAlreadyShowInTviRepCollection(ObservableCollection<TviRep> tviRepCollection, IfcFileRep ifcFileRep)
        {
            bool isAlreadyShow = false;
            if (IsTviRepCollectionContainsIfcFileRepNode(tviRepCollection, ifcFileRep))
            {
                isAlreadyShow = true;
            }
            else
            {
                List<TviRepFolder> folders = new List<TviRepFolder>();
                foreach (var tviRep in tviRepCollection)
                {
                    if (tviRep is TviRepFolder)
                    {
                        folders.AddRange(GetAllFolderChilds((TviRepFolder)tviRep));
                    }
                }
                foreach (var folder in folders)
                {
                    if (IsTviRepCollectionContainsIfcFileRepNode(folder.TviReps, ifcFileRep))
                    {
                        isAlreadyShow = true;
                        break;
                    }
                }
            }

            return isAlreadyShow;
        } 
        #endregion

        #endregion
    }
}
