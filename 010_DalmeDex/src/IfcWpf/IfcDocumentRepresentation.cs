/*
 * Keeps the per-document state of an IFC tree panel: the document's object id, its multiselect
 * tree view, grouping settings, file representations keyed by number, lookups from handles, GUIDs
 * and global ids to node representations, and sets of erased and hidden handles. One constructor
 * creates a non-modal instance; the copy constructor builds a modal instance from an existing one.
 * The modal copy shares the source's grouping and catalog-path dictionaries and gets new file
 * representations. Changes to virtual catalog paths go through methods that raise
 * IsNeedUpdateModalDocRep. Creating a modal copy clears that flag on the panel's active document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelvira.BimAccess;
using mapi;
using MapiHoopsDBConv;
using System.Windows.Controls;
using MapiError;
using Pelvira;
using System.Windows;
using System.Windows.Input;
using Pelvira.DatabaseServices;
using DalmeDex.IfcWpf.GD;
using MapiApp;

namespace DalmeDex.IfcWpf {
    public class IfcDocumentRepresentation {
        private Pelvira.McObjectId m_id;
        public Pelvira.McObjectId Id {
            get { return m_id; }
        }

        /// <summary>
        /// Guarded setters like this one compare before they assign, but the end state is the same
        /// as a plain assignment.
        /// </summary>
        private string m_hashScript;
        public string HashScript { 
            get { return m_hashScript; } 
            set { if (m_hashScript == null || m_hashScript != value) { m_hashScript = value; } } 
        }
        

        /// <summary>
        /// Set only by the copy constructor, so it is true just for modal copies.
        /// </summary>
        private bool m_isModal;
        public bool IsModal {
            get { return m_isModal; }
        }

        private bool m_isShowed;
        public bool IsShowed {
            get { return m_isShowed; }
            set { if (m_isShowed != value) { m_isShowed = value; } }
        }

        private bool m_isActivated;
        public bool IsActivated {
            get { return m_isActivated; }
            set { if (m_isActivated != value) { m_isActivated = value; } }
        }

        private bool m_isNeedUpdateModalDocRep;
        public bool IsNeedUpdateModalDocRep {
            get { return m_isNeedUpdateModalDocRep; } 
            set { if (m_isNeedUpdateModalDocRep != value) { m_isNeedUpdateModalDocRep = value; } } 
        }

        /// <summary>
        /// Starts at -1 and keeps that value until GroupingMode is assigned.
        /// </summary>
        private int m_groupingMode = -1;
        

        public int GroupingMode {
            get { return m_groupingMode; }
            set { if (m_groupingMode != value) { m_groupingMode = value; } }
        }

        private List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>> m_groupingPattern = new List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>>();
        public List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>> GroupingPattern {
            get { return m_groupingPattern; } 
            // The pattern is compared pair by pair, in order. If the incoming list has the same
            // content, the stored list is kept, so later edits to the caller's list do not reach
            // this object.
            set { if (m_groupingPattern == null || !m_groupingPattern.SequenceEqual(value)) { m_groupingPattern = value; } }
        }
        

        private List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>> m_userGroupingPattern = new List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>>();
        public List<KeyValuePair<int, DalmeDex.IfcWpf.GD.GroupingElement>> UserGroupingPattern {
            get { return m_userGroupingPattern; } 
            set { if (m_userGroupingPattern == null || !m_userGroupingPattern.SequenceEqual(value)) { m_userGroupingPattern = value; } }
        }

        private TreeViewMultiselect m_treeView;
        public TreeViewMultiselect TreeView {
            get { return m_treeView; }
            // The tree view is replaced only when Equals reports a different control. The
            // constructors always create one, so it is never null after construction.
            set { if (m_treeView == null || !m_treeView.Equals(value)) { m_treeView = value; } }
        }

        private TreeViewItem m_lastExpandedTreeViewItem;
        public TreeViewItem LastExpandedTreeViewItem {
            get { return m_lastExpandedTreeViewItem; }
            set { if (m_lastExpandedTreeViewItem == null || !m_lastExpandedTreeViewItem.Equals(value)) { m_lastExpandedTreeViewItem = value; } }
        }
        
        /// <summary>
        /// A SortedDictionary enumerates in ascending key order. Both the copy constructor and any
        /// other consumer therefore walk the files in key order.
        /// </summary>
        private SortedDictionary<int, IfcFileRepresentation> m_ifcFileReps = new SortedDictionary<int, IfcFileRepresentation>();
        public SortedDictionary<int, IfcFileRepresentation> IfcFileReps {
            get { return m_ifcFileReps; } 
        }

        private HashSet<long> m_erasedObjectHandles = new HashSet<long>();
        public HashSet<long> ErasedObjectHandles {
            get { return m_erasedObjectHandles; }
            // The sets are compared by content, in any order. An equal set leaves the current
            // instance in place.
            set { if (!m_erasedObjectHandles.SetEquals(value)) { m_erasedObjectHandles = value; } }
        }

        private HashSet<long> m_hiddenObjectHandles = new HashSet<long>();
        public HashSet<long> HiddenObjectHandles {
            get { return m_hiddenObjectHandles; }
            set { if (!m_hiddenObjectHandles.SetEquals(value)) { m_hiddenObjectHandles = value; } }
        }

        

        /// <summary>
        /// These three maps index node representations by handle, by Guid and by global id string.
        /// The setters compare entries in enumeration order, which is key order plus value
        /// reference.
        /// </summary>
        private Dictionary<long, IfcNodeRepresentation> m_handlesWithIfcNodeReps = new Dictionary<long, IfcNodeRepresentation>();
        public Dictionary<long, IfcNodeRepresentation> HandlesWithIfcNodeReps {
            get { return m_handlesWithIfcNodeReps; }
            set { if (m_handlesWithIfcNodeReps == null || !m_handlesWithIfcNodeReps.SequenceEqual(value)) { m_handlesWithIfcNodeReps = value; } }
        }
        
        private Dictionary<Guid, IfcNodeRepresentation> m_guidsWithIfcNodeReps = new Dictionary<Guid, IfcNodeRepresentation>();
        public Dictionary<Guid, IfcNodeRepresentation> GuidsWithIfcNodeReps {
            get { return m_guidsWithIfcNodeReps; }
            set { if (m_guidsWithIfcNodeReps == null || !m_guidsWithIfcNodeReps.SequenceEqual(value)) { m_guidsWithIfcNodeReps = value; } }
        }
        
        private Dictionary<String, IfcNodeRepresentation> m_globalIdsWithIfcNodeReps = new Dictionary<String, IfcNodeRepresentation>();
        public Dictionary<String, IfcNodeRepresentation> GlobalIdsWithIfcNodeReps {
            get { return m_globalIdsWithIfcNodeReps; }
            set { if (m_globalIdsWithIfcNodeReps == null || !m_globalIdsWithIfcNodeReps.SequenceEqual(value)) { m_globalIdsWithIfcNodeReps = value; } }
        }
        

        private int m_ifcFileRepCounter;
        public int IfcFileRepCounter {
            get { return m_ifcFileRepCounter; }
            set { if (m_ifcFileRepCounter != value) { m_ifcFileRepCounter = value; } }
        }

        /// <summary>
        /// Private and reached only through the VirtualCatalogPaths methods, so every mutation
        /// through them can raise IsNeedUpdateModalDocRep.
        /// </summary>
        private Dictionary<string, List<string>> m_virtualCatalogPaths = new Dictionary<string, List<string>>();

        private bool m_isShowFolders;
        public bool IsShowFolders {
            get { return m_isShowFolders; }
            set { if (m_isShowFolders != value) { m_isShowFolders = value; } }
        }

        /// <summary>
        /// Copies the entries of the shared regular grouping dictionary. Adding or removing keys
        /// here leaves the global dictionary untouched.
        /// </summary>
        private Dictionary<int, DalmeDex.IfcWpf.GD.GroupingElement> m_groupingTypes = new Dictionary<int, DalmeDex.IfcWpf.GD.GroupingElement>(GdGlobals.RegularGroupingTypesDictionary);

        public Dictionary<int, DalmeDex.IfcWpf.GD.GroupingElement> GroupingTypes {
            get { return m_groupingTypes; }
            set { if (m_groupingTypes == null || !m_groupingTypes.SequenceEqual(value)) { m_groupingTypes = value; } }
        }

        private Dictionary<int, DictionaryWithMaxKey> m_groupingValues = new Dictionary<int, DictionaryWithMaxKey>();
        public Dictionary<int, DictionaryWithMaxKey> GroupingValues {
            get { return m_groupingValues; }
            set { if (m_groupingValues == null || !m_groupingValues.SequenceEqual(value)) { m_groupingValues = value; } }
        }

        private bool m_isNeedToUpdateTreeView;
        public bool IsNeedToUpdateTreeView {
            get { return m_isNeedToUpdateTreeView; }
            set { if (m_isNeedToUpdateTreeView != value) { m_isNeedToUpdateTreeView = value; } }
        }

        private bool m_isNeedToUpdateTreeViewSelection;
        public bool IsNeedToUpdateTreeViewSelection {
            get { return m_isNeedToUpdateTreeViewSelection; }
            set { if (m_isNeedToUpdateTreeViewSelection != value) { m_isNeedToUpdateTreeViewSelection = value; } }
        }

        /// <summary>
        /// Starts as an empty array rather than null. The setter stores any value, null included,
        /// without comparing it first.
        /// </summary>
        private McObjectId[] m_selectedMcObjectIds = new McObjectId[0];
        public McObjectId[] SelectedMcObjectIds { 
            get { return m_selectedMcObjectIds; } 
            set { m_selectedMcObjectIds = value; }  
        }

        private Dictionary<int, Pelvira.BimAccess.IfcCommonType> m_groupingValuesIfcCommonTypes = new Dictionary<int, Pelvira.BimAccess.IfcCommonType>();
        public Dictionary<int, Pelvira.BimAccess.IfcCommonType> GroupingValuesIfcCommonTypes {
            get { return m_groupingValuesIfcCommonTypes; }
            set { if (m_groupingValuesIfcCommonTypes == null || !m_groupingValuesIfcCommonTypes.SequenceEqual(value)) { m_groupingValuesIfcCommonTypes = value; } }
        }

        /// <summary>
        /// Compared with SequenceEqual, which for a HashSet depends on enumeration order. Two sets
        /// with the same items can therefore count as different.
        /// </summary>
        private HashSet<TreeViewItem> m_nearVisibleNotExpandedParents = new HashSet<TreeViewItem>();
        public HashSet<TreeViewItem> NearVisibleNotExpandedParents {
            get { return m_nearVisibleNotExpandedParents; }
            set { if (m_nearVisibleNotExpandedParents == null || !m_nearVisibleNotExpandedParents.SequenceEqual(value)) { m_nearVisibleNotExpandedParents = value; } }
        }

        /// <summary>
        /// Builds a non-modal document state. Collections start empty, except the grouping types,
        /// which begin as a copy of the regular set.
        /// </summary>
        public IfcDocumentRepresentation(Pelvira.McObjectId id) {
            m_id = id;
            m_treeView = new TreeViewMultiselect(false);
        }

        /// <summary>
        /// Builds a modal copy of another document state. The grouping types, grouping values,
        /// common types and catalog paths are the same dictionary instances as the source's, so
        /// edits through either object show in both. The node maps, handle sets, selection and
        /// counters are not copied and keep their field defaults.
        /// </summary>
        public IfcDocumentRepresentation(IfcDocumentRepresentation ifcDocRep) {
            m_id = ifcDocRep.Id;
            m_isModal = true;
            m_treeView = new TreeViewMultiselect(m_isModal);
            m_virtualCatalogPaths = ifcDocRep.VirtualCatalogPathsGet();
            m_groupingTypes = ifcDocRep.GroupingTypes;
            m_groupingValues = ifcDocRep.GroupingValues;
            m_groupingValuesIfcCommonTypes = ifcDocRep.GroupingValuesIfcCommonTypes;

            // Each source file representation is rebuilt through the IfcFileRepresentation
            // constructor, which receives the new document and the source entry. The original keys
            // are kept, so the copy has the same order and numbering.
            m_ifcFileReps = new SortedDictionary<int, IfcFileRepresentation>();
            foreach (KeyValuePair<int, IfcFileRepresentation> ifcFileRepPair in ifcDocRep.IfcFileReps) {
                m_ifcFileReps.Add(ifcFileRepPair.Key, new IfcFileRepresentation(this, ifcFileRepPair.Value));
            }

            // After a modal copy is made, the panel's active document is marked as no longer
            // needing a modal update. The panel may not exist yet, so both null checks skip this
            // step safely when it is missing.
            if (Initializer.IfcPanelInstance != null) {
                IfcDocumentRepresentation ifcDocRepCur = Initializer.IfcPanelInstance.GetActiveDocRep();
                if (ifcDocRepCur != null) { ifcDocRepCur.IsNeedUpdateModalDocRep = false; }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers that mutate it directly bypass the
        /// update flag.
        /// </summary>
        public Dictionary<string, List<string>> VirtualCatalogPathsGet() {
            return m_virtualCatalogPaths;
        }

        public void VirtualCatalogPathsSet(Dictionary<string, List<string>> virtualCatalogPaths) {
            // Catalog paths compare pair by pair, so their values match only if they are the same
            // List instances. A new dictionary with the same keys but new lists is therefore
            // stored and raises the flag.
            if (m_virtualCatalogPaths == null || !m_virtualCatalogPaths.SequenceEqual(virtualCatalogPaths)) {
                m_virtualCatalogPaths = virtualCatalogPaths;
                IsNeedUpdateModalDocRep = true;
            }
        }

        /// <summary>
        /// For a missing key this returns a new empty list, not null, and storing into that list
        /// changes nothing here. For a present key it returns the stored list itself.
        /// </summary>
        public List<string> VirtualCatalogPathsGetValue(string key) {
            List<string> value = new List<string>();
            if (m_virtualCatalogPaths.ContainsKey(key)) { value = m_virtualCatalogPaths[key]; }
            return value;
        }

        public void VirtualCatalogPathsAdd(string key, List<string> value) {
            // Dictionary.Add throws ArgumentException on a duplicate key, so callers check
            // VirtualCatalogPathsContainsKey first. The flag is raised only when the add succeeds.
            m_virtualCatalogPaths.Add(key, value);
            IsNeedUpdateModalDocRep = true;
        }

        public bool VirtualCatalogPathsContainsKey(string key) {
            return m_virtualCatalogPaths.ContainsKey(key);
        }

        public void VirtualCatalogPathsClear() {
            // The flag is raised even when the dictionary was already empty.
            m_virtualCatalogPaths.Clear();
            IsNeedUpdateModalDocRep = true;
        }
    }
}
