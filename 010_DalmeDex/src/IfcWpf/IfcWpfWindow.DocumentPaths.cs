/*
 * Turns clicks on the IFC tree view's check boxes into visibility changes and keeps two path lists
 * stored in the active drawing. A click changes the clicked tree item, or the whole selection when
 * the item is part of it. The change is pushed down to child items and IFC nodes and back up to
 * parents, and the GUIDs of changed nodes are grouped by IFC file path. In modal mode those nodes
 * update the checked-handle list; otherwise the SetNodesVisibility command is run. The virtual
 * catalog mapping and the IFC plan paths are written to and read from named binary records of the
 * document as versioned McStream blocks, with each read mirroring its write field for field.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimControls;
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// The descriptor holds no properties and no per-window state, so one static instance is
        /// shared by all windows.
        /// </summary>
        private static readonly CustomTypeDescriptor m_emptyCustomTypeDescriptor = new CustomTypeDescriptor(new List<CustomPropertyDescriptor>());

        private void FocusTreeView()
        {
            treeView.Focus();
        }

        private void ShowView3DIfImportedByDrop()
        {
            // The 3D view command runs if either drop-import list has at least one entry.
            if (m_importedByDropIfcFolderPaths.Any() || m_importedByDropIfcFilePaths.Any())
            {
                McContext.ExecuteCommand("IfcView3D");
            }
        }

        private void RunCheckBoxClickActions(TviRep tviRep, bool isChecked)
        {
            if (m_aDocRep == null || treeView == null || tviRep == null)
            {
                return;
            }
            // Both fields are reset before the pass, so the GUID map holds only nodes recorded
            // during this click and the flag matches this click.
            m_changeStateNodeGuidsDict.Clear();
            m_changeStateNodeVisibility = isChecked;
            List<TviRep> tviRepsToChange = new List<TviRep>();
            // If the clicked item is part of the selection, the click acts on the whole selection.
            // For example, with items 3 and 5 selected, clicking 5 changes both, while clicking 7
            // changes only 7.
            if (m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(tviRep.Index))
            {
                tviRepsToChange.AddRange(m_aDocRep.SelectedTviRepsWithIndices.Values);
            }
            else
            {
                tviRepsToChange.Add(tviRep);
            }
            foreach (var tviRepToChange in tviRepsToChange)
            {
                if (tviRepToChange.IfcNodeRep != null)
                {
                    SetIfcNodeRepVisibilityStates(tviRepToChange.IfcNodeRep, isChecked);
                }
                tviRepToChange.CheckBoxState = isChecked;
                var tviChilds = GetAllTviRepChilds(tviRepToChange);
                // Only the first child is checked for IsAuxiliary, and it decides for all of them.
                // In that case each child's node is set, its whole node subtree updated, its check
                // state recomputed and its GUID recorded.
                if (tviChilds.Any() && !tviChilds.First().IsAuxiliary)
                {
                    foreach (var tviChild in tviChilds)
                    {
                        if (tviChild.IfcNodeRep != null)
                        {
                            IfcNodeRep ifcNodeRepParent = tviChild.IfcNodeRep;
                            ifcNodeRepParent.Visibility = isChecked;
                            foreach (IfcNodeRep ifcNodeRepChild in ifcNodeRepParent.AllChilds)
                            {
                                SetIfcNodeRepVisibilityStates(ifcNodeRepChild, isChecked);
                            }
                            DetermineCheckBoxState(ifcNodeRepParent);
                            ChangeStateNodeGuidsDictAdd(ifcNodeRepParent);
                        }
                        tviChild.CheckBoxState = isChecked;
                    }
                }
                else
                {
                    // Otherwise there are no real child items to walk, so the node's children are
                    // updated from the node tree alone.
                    if (tviRepToChange.IfcNodeRep != null)
                    {
                        foreach (IfcNodeRep ifcNodeRepChild in tviRepToChange.IfcNodeRep.AllChilds)
                        {
                            SetIfcNodeRepVisibilityStates(ifcNodeRepChild, isChecked);
                        }
                    }
                }
                // Parents are brought in line only after the item and its children have their new
                // state.
                SetStateUp(tviRepToChange);
            }
            if (m_changeStateNodeGuidsDict.Any())
            {
                // In modal mode the change stays local. Each recorded GUID that maps to a known
                // node adds that node's handle on a check, or removes it on an uncheck.
                if (IsModal)
                {
                    foreach (var ChangeStateNode in m_changeStateNodeGuidsDict)
                    {
                        foreach (var nodeGuid in ChangeStateNode.Value)
                        {
                            if (m_aDocRep.GuidsWithIfcNodeReps.ContainsKey(nodeGuid))
                            {
                                var ifcNodeRep = m_aDocRep.GuidsWithIfcNodeReps[nodeGuid];
                                CheckedIfcObjectHandlesModify(ifcNodeRep, isChecked);
                            }
                        }
                    }
                }
                else
                {
                    // Outside modal mode the host command is started only after the GUID map and
                    // m_changeStateNodeVisibility have been filled.
                    McContext.ExecuteCommand("SetNodesVisibility");
                }
            }
        }

        private void RunCheckBoxClickActions(CheckBox checkBox, bool isChecked)
        {
            if (checkBox == null)
            {
                return;
            }
            TreeViewItem tviParent = GetControlTviParent(checkBox);
            // The click is ignored unless the check box sits inside a tree item whose DataContext
            // is a TviRep.
            if (tviParent != null && tviParent.DataContext is TviRep)
            {
                RunCheckBoxClickActions((TviRep)tviParent.DataContext, isChecked);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // IsChecked is nullable, and the indeterminate value null counts as unchecked.
            RunCheckBoxClickActions(checkBox, checkBox.IsChecked == true);
        }

        /// <summary>
        /// Groups node GUIDs under their IFC file's path. Because each path holds a set, a node
        /// recorded twice is kept once; for example, two nodes from one file give one key with two
        /// GUIDs.
        /// </summary>
        private void ChangeStateNodeGuidsDictAdd(IfcNodeRep ifcNodeRep)
        {
            string filePath = GetIfcFileRep(ifcNodeRep).FilePath;
            Guid nodeGuid = ifcNodeRep.Node.Id;
            if (m_changeStateNodeGuidsDict.ContainsKey(filePath))
                m_changeStateNodeGuidsDict[filePath].Add(nodeGuid);
            else
                m_changeStateNodeGuidsDict.Add(filePath, new HashSet<Guid> { nodeGuid });
        }

        private void CheckedIfcObjectHandlesModify(IfcNodeRep ifcNodeRep, bool isAdding)
        {
            if (ifcNodeRep != null)
            {
                long ifcObjectHandle = ifcNodeRep.Node.Handle;
                // A zero handle is skipped, so such nodes never enter or leave the checked-handle
                // list.
                if (ifcObjectHandle != 0)
                {
                    if (isAdding)
                    {
                        m_checkedIfcObjectHandles.Add(ifcObjectHandle);
                    }
                    else
                    {
                        m_checkedIfcObjectHandles.Remove(ifcObjectHandle);
                    }
                }
            }
        }

        private void UpdateTviRepCheckBoxState(IfcNodeRep ifcNodeRep)
        {
            if (ifcNodeRep != null && ifcNodeRep.TviRep != null)
            {
                UpdateTviRepCheckBoxState(ifcNodeRep.TviRep);
            }
        }

        /// <summary>
        /// Copies the node's check state onto its tree item; the node-based overload reaches here
        /// through the node's TviRep.
        /// </summary>
        private void UpdateTviRepCheckBoxState(TviRep tviRep)
        {
            if (tviRep != null && tviRep.IfcNodeRep != null)
            {
                tviRep.CheckBoxState = tviRep.IfcNodeRep.CheckBoxState;
            }
        }

        private void UpdateButtonImportIfcBottomVisibility()
        {
            if (IsModal || m_aDocRep == null || treeView == null || gridImportIfc == null)
            {
                return;
            }
            // The import grid shows only while the document has no tree items; modal windows never
            // change it.
            gridImportIfc.Visibility = m_aDocRep.TviReps.Any() ? Visibility.Collapsed : Visibility.Visible;
        }

        private void WriteVirtualCatalogPathsMappingToActiveDocument()
        {
            if (m_aDocRep == null)
            {
                return;
            }
            McDocument mcDocument = McDocumentsManager.GetDocument(m_aDocRep.Id);
            if (mcDocument == null)
            {
                return;
            }
            WriteVirtualCatalogPathsToDocument(mcDocument, m_aDocRep.VirtualCatalogPathsGet());
        }

        private void ReadVirtualCatalogPathsMappingFromActiveDocument()
        {
            try
            {
                if (m_aDocRep == null)
                {
                    return;
                }
                McDocument mcDocument = McDocumentsManager.GetDocument(m_aDocRep.Id);
                if (mcDocument == null)
                {
                    return;
                }
                // The return value is not checked. Entries read before a failure are applied, and
                // a missing record or zero entries give an empty mapping.
                ReadVirtualCatalogPathsFromDocument(mcDocument, out var result);
                m_aDocRep.VirtualCatalogPathsSet(result ?? new Dictionary<string, List<string>>());
                // Each key is used as a virtual catalog path and each string in its list as a file
                // path. Every IFC file rep whose path matches exactly (ordinal, case-sensitive)
                // gets that catalog path, and a path listed under two keys ends with the one
                // enumerated last.
                foreach (var item in m_aDocRep.VirtualCatalogPathsGet())
                {
                    string virtualCatalogPath = item.Key;
                    foreach (string filePath in item.Value)
                    {
                        foreach (var ifcFileRep in m_aDocRep.IfcFileReps.Values)
                        {
                            if (ifcFileRep.FilePath == filePath)
                            {
                                ifcFileRep.VirtualCatalogPath = virtualCatalogPath;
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
        /// Serializes the map as a version-1 block holding an int count and then, per entry, the
        /// key string and the value list as a string array. The bytes are stored under a fixed
        /// record name. A failed put, a null value list or an exception returns false before
        /// anything is stored.
        /// </summary>
        public bool WriteVirtualCatalogPathsToDocument(McDocument mcDocument, Dictionary<string, List<string>> virtualCatalogPaths)
        {
            try
            {
                if (mcDocument == null)
                {
                    return false;
                }
                byte[] data = null;
                // For a null map no stream is built and data stays null for the write.
                if (virtualCatalogPaths != null)
                {
                    McStream mcStream = new McStream();
                    if (!mcStream.PutVersion(1))
                    {
                        return false;
                    }
                    if (!mcStream.PutInt(virtualCatalogPaths.Count))
                    {
                        return false;
                    }
                    foreach (var item in virtualCatalogPaths)
                    {
                        string filePath = item.Key;
                        if (!mcStream.PutString(filePath))
                        {
                            return false;
                        }
                        if (item.Value == null)
                        {
                            return false;
                        }
                        string[] virtualCatalogPathsArray = item.Value.ToArray();
                        if (!mcStream.PutStringArr(virtualCatalogPathsArray))
                        {
                            return false;
                        }
                    }
                    if (!mcStream.WriteVersionBlockEnd())
                    {
                        return false;
                    }
                    if (!mcStream.GetRawData(out data))
                    {
                        return false;
                    }
                }
                if (!mcDocument.WriteBynaryData("IfcFilePathsToVirtualCatalogPathsMappingStorage", data))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return false;
            }
            return true;
        }

        public bool ReadVirtualCatalogPathsFromDocument(McDocument mcDocument, out Dictionary<string, List<string>> virtualCatalogPaths)
        {
            // The out map starts null and is created only when the first entry is read, so a
            // stored count of zero returns true with a null map.
            virtualCatalogPaths = null;
            try
            {
                if (mcDocument == null)
                {
                    return false;
                }
                byte[] data = mcDocument.ReadBynaryData("IfcFilePathsToVirtualCatalogPathsMappingStorage");
                if (data == null)
                {
                    return false;
                }
                McStream mcStreamFromData = McStream.FromRawData(data);
                if (mcStreamFromData == null)
                {
                    return false;
                }
                Int16 mcStreamVersion = 0, mcStreamSubVersion = 0;
                // Fields are read back in exactly the order WriteVirtualCatalogPathsToDocument put
                // them: block start, count, then key and array per entry, then block end.
                if (!mcStreamFromData.ReadVersionBlockStart(out mcStreamVersion, out mcStreamSubVersion))
                {
                    return false;
                }
                if (!mcStreamFromData.GetInt(out var count))
                {
                    return false;
                }
                // A zero or negative count skips the loop.
                for (int i = 0; i < count; i++)
                {
                    if (!mcStreamFromData.GetString(out string filePath))
                    {
                        return false;
                    }
                    if (filePath == null)
                    {
                        return false;
                    }
                    if (!mcStreamFromData.GetStringArr(out string[] virtualCatalogPathsArray))
                    {
                        return false;
                    }
                    if (virtualCatalogPathsArray == null)
                    {
                        return false;
                    }
                    virtualCatalogPaths ??= new Dictionary<string, List<string>>();
                    // A duplicate key makes Dictionary.Add throw. The exception is caught and
                    // false is returned, with the entries read before it left in the out map.
                    virtualCatalogPaths.Add(filePath, virtualCatalogPathsArray.ToList());
                }
                if (!mcStreamFromData.ReadVersionBlockEnd())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the plan paths as a version-1 block holding one string array, under its own
        /// record name. When the list is null, data stays null for the write.
        /// </summary>
        private bool WriteIfcPlansModelsPathsToActiveDocument()
        {
            try
            {
                if (m_aDocRep == null)
                {
                    return false;
                }
                McDocument mcDocument = McDocumentsManager.GetDocument(m_aDocRep.Id);
                if (mcDocument == null)
                {
                    return false;
                }
                byte[] data = null;
                if (m_aDocRep.IfcPlansPaths != null)
                {
                    McStream mcStream = new McStream();
                    if (!mcStream.PutVersion(1))
                    {
                        return false;
                    }
                    string[] ifcPlansPathsArray = m_aDocRep.IfcPlansPaths.ToArray();
                    if (!mcStream.PutStringArr(ifcPlansPathsArray))
                    {
                        return false;
                    }
                    if (!mcStream.WriteVersionBlockEnd())
                    {
                        return false;
                    }
                    if (!mcStream.GetRawData(out data))
                    {
                        return false;
                    }
                }
                if (!mcDocument.WriteBynaryData("IfcPlansPathsStorage", data))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the plan-path list with the stored array. The list must already exist, because
        /// it is cleared and refilled rather than created.
        /// </summary>
        private bool ReadIfcPlansModelsPathsFromActiveDocument()
        {
            try
            {
                if (m_aDocRep == null)
                {
                    return false;
                }
                McDocument mcDocument = McDocumentsManager.GetDocument(m_aDocRep.Id);
                if (mcDocument == null)
                {
                    return false;
                }
                byte[] data = mcDocument.ReadBynaryData("IfcPlansPathsStorage");
                if (data == null)
                {
                    return false;
                }
                McStream mcStreamFromData = McStream.FromRawData(data);
                if (mcStreamFromData == null)
                {
                    return false;
                }
                Int16 mcStreamVersion = 0, mcStreamSubVersion = 0;
                if (!mcStreamFromData.ReadVersionBlockStart(out mcStreamVersion, out mcStreamSubVersion))
                {
                    return false;
                }
                if (!mcStreamFromData.GetStringArr(out string[] ifcPlansPathsArray))
                {
                    return false;
                }
                if (ifcPlansPathsArray == null)
                {
                    return false;
                }
                if (m_aDocRep.IfcPlansPaths == null)
                {
                    return false;
                }
                // The list is replaced before the block end is checked, so a failing end check
                // returns false with the new paths already in place.
                m_aDocRep.IfcPlansPaths.Clear();
                foreach (string ifcPlanPath in ifcPlansPathsArray)
                {
                    m_aDocRep.IfcPlansPaths.Add(ifcPlanPath);
                }
                if (!mcStreamFromData.ReadVersionBlockEnd())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Bit flags that combine with bitwise OR: each named value is a single bit, and None is
        /// the empty set.
        /// </summary>
        [Flags]
        private enum m_DLGCODE : uint
        {
            None = 0,
            DLGC_WANTARROWS = 1,
            DLGC_WANTTAB = 2,
            DLGC_WANTALLKEYS = 4,
            DLGC_HASSETSEL = 8,
            DLGC_WANTCHARS = 128
        }
    }
}
