/*
 * Holds the per-document state behind the IFC panel's tree view: grouping settings, tree items,
 * the loaded IFC file representations, lookup tables from handles, object ids, Guids and global
 * ids to node representations, virtual catalog paths and CheckIM rules and reports. Most setters
 * store the caller's collection by reference, and only when its contents differ from the current
 * one. The copy constructor builds a modal copy that shares the grouping and catalog collections
 * with its source and gets its own file map without plan files. Changes to virtual catalog paths
 * raise IsNeedUpdateModalDocRep. Building a modal copy clears that flag on the panel's active
 * document representation.
 */
using Pelvira;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Pelvira.BimAccess;
using DalmeDex.IfcWpf.GD;
using System.Windows;
using DalmeDex.CheckIM;
using McBimChecking;
using McBimChecking.C3DNetWrapper.CheckReport;


namespace DalmeDex.IfcWpf
{
	/*
	 * Описывает TreeView в IfcPanel и имеет список IfcFileRep
	 */
	public class IfcDocRep
	{
		private McObjectId m_id;
		private string m_hashScript;
		/// <summary>
		/// Only the copy constructor sets this to true, and only when its argument is not null.
		/// </summary>
		private bool m_isModal;
		private bool m_isShowed = false;
		private bool m_isActivated = false;
		/// <summary>
		/// Acts as a dirty flag. The VirtualCatalogPaths Set, Add and Clear methods set it, and the
		/// copy constructor clears it on the active representation.
		/// </summary>
		private bool m_isNeedUpdateModalDocRep;
		/// <summary>
		/// Stays -1 until GroupingMode is assigned.
		/// </summary>
		private int m_groupingMode = -1;
		private List<KeyValuePair<int, GroupingElement>> m_groupingPattern = new List<KeyValuePair<int, GroupingElement>>();
		private List<KeyValuePair<int, GroupingElement>> m_userGroupingPattern = new List<KeyValuePair<int, GroupingElement>>();
		private ObservableCollection<TviRep> m_tviReps = new ObservableCollection<TviRep>();
		private Dictionary<int, TviRep> m_tviRepsWithIndices = new Dictionary<int, TviRep>();
		private Dictionary<int, TviRep> m_selectedTviRepsWithIndices = new Dictionary<int, TviRep>();
		private TreeViewItem m_lastExpandedTreeViewItem;
		/// <summary>
		/// Enumerates in ascending key order, so file representations are visited by key. The copy
		/// constructor keeps the source keys.
		/// </summary>
		private SortedDictionary<int, IfcFileRep> m_ifcFileReps = new SortedDictionary<int, IfcFileRep>();
		private HashSet<long> m_erasedObjectHandles = new HashSet<long>();
		private HashSet<long> m_hiddenObjectHandles = new HashSet<long>();
		private Dictionary<long, IfcNodeRep> m_handlesWithIfcNodeReps = new Dictionary<long, IfcNodeRep>();
		private Dictionary<McObjectId, IfcNodeRep> m_mcObjectIdWithIfcNodeReps = new Dictionary<McObjectId, IfcNodeRep>();
		private Dictionary<Guid, IfcNodeRep> m_guidsWithIfcNodeReps = new Dictionary<Guid, IfcNodeRep>();
		private Dictionary<string, IfcNodeRep> m_globalIdsWithIfcNodeReps = new Dictionary<string, IfcNodeRep>();
		private Dictionary<string, List<string>> m_virtualCatalogPaths = new Dictionary<string, List<string>>();
		private int m_ifcFileRepCounter;
		private bool m_isShowFolders;
		/// <summary>
		/// The Dictionary copy constructor copies the global entries, so edits to this instance's
		/// map leave GdGlobals untouched.
		/// </summary>
		private Dictionary<int, GroupingElement> m_groupingTypes = new Dictionary<int, GroupingElement>(GdGlobals.RegularGroupingTypesDictionary);
		private Dictionary<int, DictionaryWithMaxKey> m_groupingValues = new Dictionary<int, DictionaryWithMaxKey>();
		private bool m_isNeedToUpdateTreeView;
		private bool m_isNeedToUpdateTreeViewSelection;
		private Dictionary<McObjectId, IfcNodeRep> m_selectedMcObjectIds = new Dictionary<McObjectId, IfcNodeRep>();
		private double m_scrollViewerVerticalOffset;
		private Dictionary<int, IfcCommonType> m_groupingValuesIfcCommonTypes = new Dictionary<int, IfcCommonType>();
		private HashSet<TviRep> m_nearVisibleNotExpandedParents = new HashSet<TviRep>();
		private HashSet<string> m_ifcPlansPaths = new HashSet<string>();

		// CheckIM
		private ObservableCollection<JsRuleQuery> m_checkIMRules = new ObservableCollection<JsRuleQuery>();
		/// <summary>
		/// Rules are held twice, as an observable list for binding and by Guid for lookup. This
		/// class does nothing to keep the two in step.
		/// </summary>
		private Dictionary<Guid, JsRuleQuery> m_checkIMRulesDict = new Dictionary<Guid, JsRuleQuery>();
		private int m_checkIMNotFolderEnabledRulesCount;
		private Dictionary<Guid, JsReport> m_checkIMReportsDict = new Dictionary<Guid, JsReport>();
		private bool m_isDocumentChangedByCheckIMPanel;
		private ReportColumnsView m_repColView = new ReportColumnsView();

		/// <summary>
		/// Sets only the id. Every other field keeps its initializer, so collections start empty
		/// and the grouping mode is -1.
		/// </summary>
		public IfcDocRep(McObjectId id)
		{
			m_id = id;
		}
		// используется только для создания модального ifcDocRep
		public IfcDocRep(IfcDocRep ifcDocRep)
		{
			// With a null source the object keeps its initializers: the id stays default and
			// IsModal stays false.
			if (ifcDocRep == null)
			{
				return;
			}

			m_id = ifcDocRep.Id;
			m_isModal = true;
			// These five assignments share the source's collection instances, so in-place edits on
			// either object are seen by both. If the source later replaces a collection through a
			// setter, this copy still holds the old instance.
			m_virtualCatalogPaths = ifcDocRep.VirtualCatalogPathsGet();
			m_ifcPlansPaths = ifcDocRep.IfcPlansPaths;
			m_groupingTypes = ifcDocRep.GroupingTypes;
			m_groupingValues = ifcDocRep.GroupingValues;
			m_groupingValuesIfcCommonTypes = ifcDocRep.GroupingValuesIfcCommonTypes;
			// Builds a new file map rather than sharing the source's. Each kept entry wraps the
			// source file representation in a new IfcFileRep owned by this object. Example: source
			// keys 1, 2 and 3, where file 2's path is in IfcPlansPaths, give a copy with keys 1
			// and 3.
			m_ifcFileReps = new SortedDictionary<int, IfcFileRep>();
			foreach (var item in ifcDocRep.IfcFileReps)
			{
				if (!ifcDocRep.IfcPlansPaths.Contains(item.Value.FilePath))
					m_ifcFileReps.Add(item.Key, new IfcFileRep(this, item.Value));
			}

			// The rep fetched here is the panel's active one, not the copy under construction.
			// Clearing its flag marks the modal state as rebuilt.
			if (Initializer.IfcPanelInstance != null)
			{
				var modalRep = Initializer.IfcPanelInstance.GetActiveDocRep();
				if(modalRep != null)
					modalRep.IsNeedUpdateModalDocRep = false;
			}
		}
		//------------------------------------------------------------------
		public McObjectId Id
		{
			get { return m_id; }
		}
		public string HashScript
		{
			get { return m_hashScript; }
			// Like the other guarded setters, the check only avoids re-assigning an equal value.
			// No event or other side effect follows either way.
			set { if (m_hashScript == null || m_hashScript != value) { m_hashScript = value; } }
		}
		//------------------------------------------------------------------
		public bool IsModal
		{
			get { return m_isModal; }
		}
		public bool IsShowed
		{
			get { return m_isShowed; }
			set { if (m_isShowed != value) { m_isShowed = value; } }
		}
		public bool IsActivated
		{
			get { return m_isActivated; }
			set { if (m_isActivated != value) { m_isActivated = value; } }
		}
		public bool IsNeedUpdateModalDocRep
		{
			get { return m_isNeedUpdateModalDocRep; }
			set { if (m_isNeedUpdateModalDocRep != value) { m_isNeedUpdateModalDocRep = value; } }
		}
		//------------------------------------------------------------------
		public int GroupingMode
		{
			get { return m_groupingMode; }
			set { if (m_groupingMode != value) { m_groupingMode = value; } }
		}
		public List<KeyValuePair<int, GroupingElement>> GroupingPattern
		{
			get { return m_groupingPattern; }
			// SequenceEqual compares pairs in order, so the same pairs in another order count as a
			// change. A null value makes SequenceEqual throw. A differing list is stored by
			// reference, not copied.
			set { if (m_groupingPattern == null || !m_groupingPattern.SequenceEqual(value)) { m_groupingPattern = value; } }
		}
		public List<KeyValuePair<int, GroupingElement>> UserGroupingPattern
		{
			get { return m_userGroupingPattern; }
			set { if (m_userGroupingPattern == null || !m_userGroupingPattern.SequenceEqual(value)) { m_userGroupingPattern = value; } }
		}
		public ObservableCollection<TviRep> TviReps
		{
			get { return m_tviReps; }
		}
		public Dictionary<int, TviRep> TviRepsWithIndices
		{
			get { return m_tviRepsWithIndices; }
		}
		public Dictionary<int, TviRep> SelectedTviRepsWithIndices
		{
			get { return m_selectedTviRepsWithIndices; }
		}
		public TreeViewItem LastExpandedTreeViewItem
		{
			get { return m_lastExpandedTreeViewItem; }
			set { if (m_lastExpandedTreeViewItem == null || !m_lastExpandedTreeViewItem.Equals(value)) { m_lastExpandedTreeViewItem = value; } }
		}
		public SortedDictionary<int, IfcFileRep> IfcFileReps
		{
			get { return m_ifcFileReps; }
		}
		public HashSet<long> ErasedObjectHandles
		{
			get { return m_erasedObjectHandles; }
			// SetEquals ignores order, so the set instance is replaced only when its members
			// differ. A null value throws.
			set { if (!m_erasedObjectHandles.SetEquals(value)) { m_erasedObjectHandles = value; } }
		}
		public HashSet<long> HiddenObjectHandles
		{
			get { return m_hiddenObjectHandles; }
			set { if (!m_hiddenObjectHandles.SetEquals(value)) { m_hiddenObjectHandles = value; } }
		}
		public Dictionary<long, IfcNodeRep> HandlesWithIfcNodeReps
		{
			get { return m_handlesWithIfcNodeReps; }
			// Dictionaries are compared pair by pair in enumeration order. A map with equal
			// content but a different enumeration order replaces the current one.
			set { if (m_handlesWithIfcNodeReps == null || !m_handlesWithIfcNodeReps.SequenceEqual(value)) { m_handlesWithIfcNodeReps = value; } }
		}
		public Dictionary<McObjectId, IfcNodeRep> McObjectIdWithIfcNodeReps
		{
			get { return m_mcObjectIdWithIfcNodeReps; }
			set { if (m_mcObjectIdWithIfcNodeReps == null || !m_mcObjectIdWithIfcNodeReps.SequenceEqual(value)) { m_mcObjectIdWithIfcNodeReps = value; } }
		}
		public Dictionary<Guid, IfcNodeRep> GuidsWithIfcNodeReps
		{
			get { return m_guidsWithIfcNodeReps; }
			set { if (m_guidsWithIfcNodeReps == null || !m_guidsWithIfcNodeReps.SequenceEqual(value)) { m_guidsWithIfcNodeReps = value; } }
		}
		public Dictionary<string, IfcNodeRep> GlobalIdsWithIfcNodeReps
		{
			get { return m_globalIdsWithIfcNodeReps; }
			set { if (m_globalIdsWithIfcNodeReps == null || !m_globalIdsWithIfcNodeReps.SequenceEqual(value)) { m_globalIdsWithIfcNodeReps = value; } }
		}
		/// <summary>
		/// Returns the live dictionary, so changes made through it do not raise
		/// IsNeedUpdateModalDocRep.
		/// </summary>
		public Dictionary<string, List<string>> VirtualCatalogPathsGet()
		{
			return m_virtualCatalogPaths;
		}
		public void VirtualCatalogPathsSet(Dictionary<string, List<string>> virtualCatalogPaths)
		{
			// Only a differing dictionary is stored and raises the flag. Passing an equal one
			// leaves both the instance and the flag unchanged.
			if (m_virtualCatalogPaths == null || !m_virtualCatalogPaths.SequenceEqual(virtualCatalogPaths))
			{
				m_virtualCatalogPaths = virtualCatalogPaths;
				IsNeedUpdateModalDocRep = true;
			}
		}
		/// <summary>
		/// A missing key yields a fresh empty list that is not stored, so adding to it has no
		/// effect on the catalog. A present key yields the stored list itself.
		/// </summary>
		public List<string> VirtualCatalogPathsGetValue(string key)
		{
			var result = new List<string>();
			if (m_virtualCatalogPaths.ContainsKey(key))
			{
				result = m_virtualCatalogPaths[key];
			}
			return result;
		}
		public void VirtualCatalogPathsAdd(string key, List<string> value)
		{
			// Dictionary.Add throws on a duplicate key. Use VirtualCatalogPathsContainsKey first
			// when a key may already exist.
			m_virtualCatalogPaths.Add(key, value);
			IsNeedUpdateModalDocRep = true;
		}
		public bool VirtualCatalogPathsContainsKey(string key)
		{
			return m_virtualCatalogPaths.ContainsKey(key);
		}
		public void VirtualCatalogPathsClear()
		{
			// The flag is raised even when the dictionary was already empty.
			m_virtualCatalogPaths.Clear();
			IsNeedUpdateModalDocRep = true;
		}
		public int IfcFileRepCounter
		{
			get { return m_ifcFileRepCounter; }
			set { if (m_ifcFileRepCounter != value) { m_ifcFileRepCounter = value; } }
		}
		public bool IsShowFolders
		{
			get { return m_isShowFolders; }
			set { if (m_isShowFolders != value) { m_isShowFolders = value; } }
		}
		public Dictionary<int, GroupingElement> GroupingTypes
		{
			get { return m_groupingTypes; }
			// Replacing the map here does not reach modal copies made earlier, which keep the
			// instance they captured.
			set { if (m_groupingTypes == null || !m_groupingTypes.SequenceEqual(value)) { m_groupingTypes = value; } }
		}
		public Dictionary<int, DictionaryWithMaxKey> GroupingValues
		{
			get { return m_groupingValues; }
			set { if (m_groupingValues == null || !m_groupingValues.SequenceEqual(value)) { m_groupingValues = value; } }
		}
		public bool IsNeedToUpdateTreeView
		{
			get { return m_isNeedToUpdateTreeView; }
			set { if (m_isNeedToUpdateTreeView != value) { m_isNeedToUpdateTreeView = value; } }
		}
		public bool IsNeedToUpdateTreeViewSelection
		{
			get { return m_isNeedToUpdateTreeViewSelection; }
			set { if (m_isNeedToUpdateTreeViewSelection != value) { m_isNeedToUpdateTreeViewSelection = value; } }
		}
		public Dictionary<McObjectId, IfcNodeRep> SelectedMcObjectIds
		{
			get { return m_selectedMcObjectIds; }
		}
		public double ScrollViewerVerticalOffset
		{
			get { return m_scrollViewerVerticalOffset; }
			// Unlike most setters, this one assigns without comparing.
			set { m_scrollViewerVerticalOffset = value; }
		}
		public Dictionary<int, IfcCommonType> GroupingValuesIfcCommonTypes
		{
			get { return m_groupingValuesIfcCommonTypes; }
			set { if (m_groupingValuesIfcCommonTypes == null || !m_groupingValuesIfcCommonTypes.SequenceEqual(value)) { m_groupingValuesIfcCommonTypes = value; } }
		}
		public HashSet<TviRep> NearVisibleNotExpandedParents
		{
			get { return m_nearVisibleNotExpandedParents; }
			// HashSet enumeration order decides the SequenceEqual result, so equal sets can still
			// count as different and be replaced.
			set { if (m_nearVisibleNotExpandedParents == null || !m_nearVisibleNotExpandedParents.SequenceEqual(value)) { m_nearVisibleNotExpandedParents = value; } }
		}
		public HashSet<string> IfcPlansPaths
		{
			// Read-only reference shared with modal copies. The copy constructor uses it to
			// exclude plan files from the copy's file map.
			get { return m_ifcPlansPaths; }
		}
//------------------------------------------------------------------

// CheckIM

		public ObservableCollection<JsRuleQuery> CheckIMRules
		{
			get { return m_checkIMRules; }
		}
		public Dictionary<Guid, JsRuleQuery> CheckIMRulesDict
		{
			get { return m_checkIMRulesDict; }
		}
		public int CheckIMNotFolderEnabledRulesCount
		{
			get { return m_checkIMNotFolderEnabledRulesCount; }
			// Only stores the count. Nothing here derives it from CheckIMRules.
			set { if (m_checkIMNotFolderEnabledRulesCount != value) { m_checkIMNotFolderEnabledRulesCount = value; } }
		}
		public Dictionary<Guid, JsReport> CheckIMReportsDict
		{
			get { return m_checkIMReportsDict; }
		}
		public bool IsDocumentChangedByCheckIMPanel
		{
			get { return m_isDocumentChangedByCheckIMPanel; }
			set { if (m_isDocumentChangedByCheckIMPanel != value) { m_isDocumentChangedByCheckIMPanel = value; } }
		}
		public ReportColumnsView RepColView
		{
			// Created per instance and not passed on by the copy constructor. A modal copy starts
			// with a new ReportColumnsView and empty CheckIM rule and report collections.
			get { return m_repColView; }
		}

	}


}
