/*
 * Maps IFC node representations on the active document representation (m_aDocRep) to global ids
 * and drawing handles, and builds the tree-view items and virtual folder structure that show them.
 * It also pushes checkbox and visibility state down to descendants and up to ancestors, and
 * applies coordination-issue viewpoints to model visibility and selection. Almost every method
 * reads m_aDocRep and returns early or gives an empty result when it is null. Folder renaming is a
 * two-step protocol: BeginFolderEdit stores the folder in m_editingTviRepFolder, and EndFolderEdit
 * commits or discards the edit. ActualizeActiveDocRepImportFolder sets m_importTargetTviRepFolder,
 * which CreateVirtualCatalogPath later uses as the path prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using BcfElementClasses;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.BimControls;
using Pelvira.BimAccess;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using DalmeDex.Properties;
using DalmeDex.IfcWpf.GD;

namespace DalmeDex.IfcWpf
{
	public partial class IfcWpfWindow : UserControl, IWpfNetBimTreeView, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Builds the children to show under a node. With no grouping pattern, it returns the
		/// direct children unchanged. With a pattern, a non-grouping child is kept only if its
		/// property 5 matches a pattern key; otherwise it is replaced by its own valid descendants.
		/// Any other child is kept, followed by its valid descendants. Example: pattern key 3,
		/// child A non-grouping with property 5 = 3 is kept and not descended into; child B
		/// non-grouping without property 5 is dropped and B's valid children take its place.
		/// </summary>
		private List<IfcNodeRep> GetValidChildList(IfcNodeRep ifcNodeRep)
		{
			List<IfcNodeRep> list = new List<IfcNodeRep>();
			if (m_aDocRep != null)
			{
				if (m_aDocRep.GroupingPattern.Any())
				{
					using (List<IfcNodeRep>.Enumerator enumerator = ifcNodeRep.Childs.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							IfcNodeRep node = enumerator.Current;
							if (IsNonGroupingIfcNodeRep(node))
							{
								bool inPattern = false;
								if (node.PropertiesValues.ContainsKey(5))
								{
									int childTypeIndex = node.PropertiesValues[5];
									// Only the pattern keys are compared; the GroupingElement
									// values play no part here.
									inPattern = m_aDocRep.GroupingPattern.Exists((KeyValuePair<int, GroupingElement> x) => x.Key == childTypeIndex);
								}
								if (inPattern)
								{
									list.Add(node);
								}
								else
								{
									list.AddRange(GetValidChildList(node));
								}
							}
							else
							{
								list.Add(node);
								list.AddRange(GetValidChildList(node));
							}
						}
						return list;
					}
				}
				// Without a pattern there is no recursion: only the first level is returned.
				list.AddRange(ifcNodeRep.Childs);
			}
			return list;
		}

		public IfcDocRep GetActiveDocRep()
		{
			return m_aDocRep;
		}

		/// <summary>
		/// Resolves the id in two steps. The node's value at property key 12 is an index, and
		/// GroupingValues[12] maps that index to the id string. Example: PropertiesValues[12] = 7
		/// returns GroupingValues[12][7]. If any key is missing along the way, the result is null.
		/// </summary>
		public string GetIfcNodeRepGlobalId(IfcNodeRep ifcNodeRep)
		{
			string result = null;
			if (m_aDocRep != null)
			{
				int ifCProductGroupingPatternKey = 12;
				if (ifCProductGroupingPatternKey > 0 && ifcNodeRep.PropertiesValues.ContainsKey(ifCProductGroupingPatternKey) && m_aDocRep.GroupingValues.ContainsKey(ifCProductGroupingPatternKey) && m_aDocRep.GroupingValues[ifCProductGroupingPatternKey].ContainsKey(ifcNodeRep.PropertiesValues[ifCProductGroupingPatternKey]))
				{
					result = m_aDocRep.GroupingValues[ifCProductGroupingPatternKey][ifcNodeRep.PropertiesValues[ifCProductGroupingPatternKey]];
				}
			}
			return result;
		}

		/// <summary>
		/// Covers every node of every file in the active document and skips nodes without an id.
		/// There is no duplicate check here, so Dictionary.Add throws ArgumentException if two
		/// nodes resolve to the same id.
		/// </summary>
		public Dictionary<string, IfcNodeRep> GetAllIfcNodeRepGlobalIds()
		{
			Dictionary<string, IfcNodeRep> dictionary = new Dictionary<string, IfcNodeRep>();
			IfcDocRep aDocRep = GetActiveDocRep();
			if (aDocRep != null && aDocRep.IfcFileReps != null && aDocRep.IfcFileReps.Values != null)
			{
				foreach (IfcFileRep value in aDocRep.IfcFileReps.Values)
				{
					if (value.IfcNodeReps != null)
					{
						foreach (IfcNodeRep ifcNodeRep in value.IfcNodeReps)
						{
							string ifcNodeRepGlobalId = GetIfcNodeRepGlobalId(ifcNodeRep);
							if (!string.IsNullOrEmpty(ifcNodeRepGlobalId))
							{
								dictionary.Add(ifcNodeRepGlobalId, ifcNodeRep);
							}
						}
					}
				}
				return dictionary;
			}
			return dictionary;
		}

		/// <summary>
		/// Maps drawing objects to nodes through their handles. Handles unknown to the document and
		/// nodes without an id are skipped. When two objects resolve to the same id, the first one
		/// is kept.
		/// </summary>
		public Dictionary<string, IfcNodeRep> GetIfcNodeRepGlobalIds(List<McObjectId> mcObjectIds)
		{
			Dictionary<string, IfcNodeRep> dictionary = new Dictionary<string, IfcNodeRep>();
			if (mcObjectIds.Count != 0)
			{
				IfcDocRep aDocRep = GetActiveDocRep();
				if (aDocRep != null && aDocRep.HandlesWithIfcNodeReps != null && aDocRep.HandlesWithIfcNodeReps.Count != 0)
				{
					foreach (McObjectId mcObjectId in mcObjectIds)
					{
						if (aDocRep.HandlesWithIfcNodeReps.ContainsKey(mcObjectId.Handle))
						{
							IfcNodeRep ifcNodeRep = aDocRep.HandlesWithIfcNodeReps[mcObjectId.Handle];
							string ifcNodeRepGlobalId = GetIfcNodeRepGlobalId(ifcNodeRep);
							if (!string.IsNullOrEmpty(ifcNodeRepGlobalId) && !dictionary.ContainsKey(ifcNodeRepGlobalId))
							{
								dictionary.Add(ifcNodeRepGlobalId, ifcNodeRep);
							}
						}
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Reads the prebuilt GlobalIdsWithIfcNodeReps map instead of deriving ids with
		/// GetIfcNodeRepGlobalId, and returns null when the id is not listed.
		/// </summary>
		public IfcNodeRep GetIfcNodeRepByGlobalId(string ifcGlobalId)
		{
			IfcNodeRep result = null;
			if (m_aDocRep != null && m_aDocRep.GlobalIdsWithIfcNodeReps != null && m_aDocRep.GlobalIdsWithIfcNodeReps.ContainsKey(ifcGlobalId))
			{
				result = m_aDocRep.GlobalIdsWithIfcNodeReps[ifcGlobalId];
			}
			return result;
		}

		private Visibility GetControlVisibilityByBool(bool boolValue)
		{
			Visibility result = Visibility.Collapsed;
			if (boolValue)
			{
				result = Visibility.Visible;
			}
			return result;
		}

		/// <summary>
		/// Returns an empty string, never null, for a missing folder or name, so path building can
		/// always concatenate.
		/// </summary>
		private string GetFolderText(TviRepFolder tviRepFolder)
		{
			string result = string.Empty;
			if (tviRepFolder != null && tviRepFolder.Name != null)
			{
				string name = tviRepFolder.Name;
				if (!string.IsNullOrEmpty(name))
				{
					result += name;
				}
			}
			return result;
		}

		/// <summary>
		/// Climbs Parent links while they are folders, adding each name in front with a backslash.
		/// Example: Root &gt; Sub &gt; Leaf gives "Root\Sub\Leaf". The climb stops at the first
		/// parent that is not a TviRepFolder.
		/// </summary>
		private string GetFolderFullPath(TviRepFolder tviRepFolder)
		{
			string path = GetFolderText(tviRepFolder);
			for (TviRepFolder treeVieItemFolderParent = tviRepFolder.Parent as TviRepFolder; treeVieItemFolderParent != null; treeVieItemFolderParent = (treeVieItemFolderParent.Parent as TviRepFolder))
			{
				path = string.Format("{0}\\{1}", GetFolderText(treeVieItemFolderParent), path);
			}
			return path;
		}

		/// <summary>
		/// The total step count is the sum of GroupingNodeIndices over all files.
		/// </summary>
		public int GetTreeViewProgressReporterStepsCountByGroupingNodeReps(ICollection<IfcFileRep> ifcFileReps)
		{
			int steps = 0;
			foreach (IfcFileRep ifcFileRep in ifcFileReps)
			{
				steps += ifcFileRep.GroupingNodeIndices.Count;
			}
			return steps;
		}

		/// <summary>
		/// Counts the nodes of the given key in all files; a file without that key adds 0.
		/// </summary>
		public int GetTreeViewProgressReporterStepsCountByGroupingPatternKey(ICollection<IfcFileRep> ifcFileReps, int groupingPatternKey)
		{
			int steps = 0;
			foreach (IfcFileRep ifcFileRep in ifcFileReps)
			{
				if (ifcFileRep.NodeIndicesByType.ContainsKey(groupingPatternKey))
				{
					steps += ifcFileRep.NodeIndicesByType[groupingPatternKey].Count;
				}
			}
			return steps;
		}

		/// <summary>
		/// Counts the folders at the start of the collection and stops at the first non-folder.
		/// Inserting at this index keeps folders ahead of other items. Example: [Folder, Folder,
		/// Node, Folder] gives 2.
		/// </summary>
		private int GetFolderInsertIndex(ObservableCollection<TviRep> tviRepCollection)
		{
			int folderCount = 0;
			foreach (TviRep tviRep in tviRepCollection)
			{
				if (!(tviRep is TviRepFolder))
				{
					break;
				}
				folderCount++;
			}
			return folderCount;
		}

		private void SetIfcWpfWindowInteraction()
		{
			base.Loaded += ifcWpfWindow_Loaded;
			base.Unloaded += ifcWpfWindow_Unloaded;
			base.KeyDown += IfcWpfWindow_KeyDown;
			// Modal windows get only the control events. Application-wide GlobalEvents handlers
			// are attached only for the non-modal window.
			if (!IsModal)
			{
				GlobalEvents.CommandStart += GlobalEvents_CommandStart;
				GlobalEvents.CommandEnded += GlobalEvents_CommandEnded;
				GlobalEvents.ChangesCompleted += GlobalEvents_ChangesCompleted;
				GlobalEvents.CustomEvent += GlobalEvents_CustomEvent;
				GlobalEvents.PreselectObject += GlobalEvents_PreselectObject;
				GlobalEvents.SelectionChanged += GlobalEvents_SelectionChanged;
				GlobalEvents.ActivateDocument += GlobalEvents_ActivateDocument;
				GlobalEvents.DeactivateDocument += GlobalEvents_DeactivateDocument;
				GlobalEvents.CloseDocument += GlobalEvents_CloseDocument;
				GlobalEvents.SaveDocument += GlobalEvents_SaveDocument;
			}
		}

		/// <summary>
		/// Applies m_changeStateNodeVisibility to the node, records it, copies it to all
		/// descendants, and then recomputes the ancestors. Descendants are updated first so the
		/// ancestors' states are derived from children that are already changed.
		/// </summary>
		private void SetVisibilityState(string ifcFilePath, TviRep tviRep)
		{
			if (tviRep == null || tviRep.IfcNodeRep == null)
			{
				return;
			}
			IfcNodeRep ifcNodeRep = tviRep.IfcNodeRep;
			ifcNodeRep.Visibility = m_changeStateNodeVisibility;
			ifcNodeRep.CheckBoxState = new bool?(m_changeStateNodeVisibility);
			UpdateTviRepCheckBoxState(ifcNodeRep);
			ChangeStateNodeGuidsDictAdd(ifcNodeRep);
			SetStateDown(ifcNodeRep);
			SetStateUp(tviRep);
		}

		/// <summary>
		/// Copies the node's Visibility and CheckBoxState to every entry of AllChilds. Each entry's
		/// tree item is updated and the entry is recorded through ChangeStateNodeGuidsDictAdd.
		/// </summary>
		private void SetStateDown(IfcNodeRep nodeRep)
		{
			if (nodeRep == null)
			{
				return;
			}
			foreach (IfcNodeRep ifcNodeRep in nodeRep.AllChilds)
			{
				ifcNodeRep.Visibility = nodeRep.Visibility;
				ifcNodeRep.CheckBoxState = nodeRep.CheckBoxState;
				UpdateTviRepCheckBoxState(ifcNodeRep);
				ChangeStateNodeGuidsDictAdd(ifcNodeRep);
			}
		}

		/// <summary>
		/// Walks tree-item parents up to the root. Each parent's checkbox is recomputed by
		/// DetermineCheckBoxState and mirrored to its node when it has one. Folders and groups
		/// without a node still get their own state updated.
		/// </summary>
		private void SetStateUp(TviRep tviRep)
		{
			if (tviRep == null)
			{
				return;
			}
			TviRep tviRep2 = tviRep;
			TviRep tviRepParent = GetTviRepParent(tviRep2);
			while (tviRepParent != null)
			{
				DetermineCheckBoxState(tviRepParent);
				if (tviRepParent.IfcNodeRep != null)
				{
					tviRepParent.IfcNodeRep.CheckBoxState = tviRepParent.CheckBoxState;
				}
				tviRep2 = tviRepParent;
				tviRepParent = GetTviRepParent(tviRep2);
			}
		}

		/// <summary>
		/// Sets a single node's flags and records it. Unlike SetVisibilityState, nothing is
		/// propagated and no tree item is refreshed.
		/// </summary>
		private void SetIfcNodeRepVisibilityStates(IfcNodeRep ifcNodeRep, bool state)
		{
			if (ifcNodeRep == null)
			{
				return;
			}
			ifcNodeRep.Visibility = state;
			ifcNodeRep.CheckBoxState = new bool?(state);
			ChangeStateNodeGuidsDictAdd(ifcNodeRep);
		}

		/// <summary>
		/// Flags the tree item that belongs to a drawing handle. Unknown handles and nodes without
		/// a tree item are ignored.
		/// </summary>
		private void SetTviRepPreselectValue(long handler, bool preselectValue)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			if (m_aDocRep.HandlesWithIfcNodeReps.ContainsKey(handler))
			{
				IfcNodeRep ifcNodeRep = m_aDocRep.HandlesWithIfcNodeReps[handler];
				if (ifcNodeRep != null && ifcNodeRep.TviRep != null)
				{
					ifcNodeRep.TviRep.IsPreselected = preselectValue;
				}
			}
		}

		private void SetModelHighlightByTviRep(TviRep tviRep, bool highlightState)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			// Highlighting is skipped entirely when more than 1000 handles are mapped.
			if (m_aDocRep.HandlesWithIfcNodeReps.Count > 1000)
			{
				return;
			}
			// Only common items that are not selected in the tree qualify. Objects already in
			// SelectedMcObjectIds are skipped as well, so this never changes the highlight of
			// selected objects.
			if (tviRep is TviRepCommon && !m_aDocRep.SelectedTviRepsWithIndices.ContainsKey(tviRep.Index))
			{
				IfcNodeRep ifcNodeRep = tviRep.IfcNodeRep;
				if (ifcNodeRep != null && !ifcNodeRep.Erased)
				{
					long handle = ifcNodeRep.Node.Handle;
					if (handle > 0L)
					{
						McObjectId mcObjectByHandle = McObjectId.FromHandle(handle);
						if (!mcObjectByHandle.IsNull && !m_aDocRep.SelectedMcObjectIds.ContainsKey(mcObjectByHandle))
						{
							McObject mcObject = mcObjectByHandle.GetObject();
							if (mcObject != null)
							{
								McDbEntity mcDbEntity = mcObject.Cast<McDbEntity>();
								if (mcDbEntity != null)
								{
									// Clearing first turns a false request into an unhighlight,
									// and a true request then starts from a cleared state.
									mcDbEntity.Highlight(false);
									if (highlightState)
									{
										mcDbEntity.Highlight(highlightState);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Import goes into a folder only when exactly one tree item is selected and that item is a
		/// folder. Otherwise the target is null and imports get no folder prefix in
		/// CreateVirtualCatalogPath.
		/// </summary>
		public void ActualizeActiveDocRepImportFolder()
		{
			m_importTargetTviRepFolder = null;
			if (m_aDocRep != null && m_aDocRep.SelectedTviRepsWithIndices.Count == 1 && m_aDocRep.SelectedTviRepsWithIndices.Values.First() is TviRepFolder)
			{
				m_importTargetTviRepFolder = (TviRepFolder)(object)m_aDocRep.SelectedTviRepsWithIndices.Values.First();
			}
		}

		private void AddVirtualCatalogPathAndIfcFilePathToActiveDocRep(string virtualCatalogPath, string iIfcFilePath)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			// A known path gets the file appended to its list, and a new path gets a one-item
			// list. A repeated file path is appended again.
			if (m_aDocRep.VirtualCatalogPathsContainsKey(virtualCatalogPath))
			{
				m_aDocRep.VirtualCatalogPathsGetValue(virtualCatalogPath).Add(iIfcFilePath);
				return;
			}
			m_aDocRep.VirtualCatalogPathsGet().Add(virtualCatalogPath, new List<string>
			{
				iIfcFilePath
			});
		}

		/// <summary>
		/// Applies a coordination-issue viewpoint. Listed components get the listedVisible visibility and
		/// all other nodes get the opposite, except spaces, space boundaries and openings under
		/// view setup hints. Selected components are forced visible and then selected in the
		/// drawing.
		/// </summary>
		public void ApplyBcfSceneToModelObjects(CustomViewpoint viewpoint)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			if (treeView == null)
			{
				return;
			}
			if (viewpoint == null)
			{
				return;
			}
			McBimAccess access = McDynamicBimAccess.GetAccess();
			if (access == null)
			{
				return;
			}
			try
			{
				// hashSet holds matched nodes and hashSet2 their ids, for Components and
				// SelectedComponents alike, so a selected component also counts as listed.
				// hashSet3 and hashSet4 hold the selected nodes and their handles.
				HashSet<IfcNodeRep> hashSet = new HashSet<IfcNodeRep>();
				HashSet<string> hashSet2 = new HashSet<string>();
				List<ObservableCollection<CustomComponent>> list = new List<ObservableCollection<CustomComponent>>();
				list.Add(viewpoint.Components);
				list.Add(viewpoint.SelectedComponents);
				HashSet<IfcNodeRep> hashSet3 = new HashSet<IfcNodeRep>();
				HashSet<long> hashSet4 = new HashSet<long>();
				foreach (ObservableCollection<CustomComponent> components in list)
				{
					foreach (CustomComponent component in components)
					{
						string ifcGuid = component.IfcGuid;
						IfcNodeRep ifcNodeRepByGlobalId = GetIfcNodeRepByGlobalId(ifcGuid);
						if (ifcNodeRepByGlobalId != null)
						{
							hashSet.Add(ifcNodeRepByGlobalId);
							hashSet2.Add(ifcGuid);
							if (Utils.ConvertStringToBool(component.Selected))
							{
								long handle = ifcNodeRepByGlobalId.Node.Handle;
								// A handle of 0 cannot be selected in the drawing, so such a node
								// is neither forced visible nor selected.
								if (handle != 0L)
								{
									hashSet3.Add(ifcNodeRepByGlobalId);
									hashSet4.Add(handle);
								}
							}
						}
					}
				}
				// listedVisible depends on the version. A null version or "1.0" gives true. For
				// "2.0" it comes from the first component's Visible string, staying false when
				// there are no components or the string does not parse. Any other version uses the
				// inverse of DefaultVisibility and is the only case that enables hints. Example:
				// DefaultVisibility = true hides listed components and shows the rest.
				bool listedVisible = false;
				bool useHints = false;
				if (viewpoint.BcfVerison == null || viewpoint.BcfVerison == "1.0")
				{
					listedVisible = true;
				}
				else if (viewpoint.BcfVerison == "2.0")
				{
					if (viewpoint.Components.Count != 0)
					{
						CustomComponent customComponent = viewpoint.Components[0];
						bool visible;
						if (customComponent.Visible != null && bool.TryParse(customComponent.Visible, out visible))
						{
							listedVisible = visible;
						}
					}
					else
					{
						listedVisible = false;
					}
				}
				else
				{
					bool? defaultVisibility = viewpoint.DefaultVisibility;
					if (defaultVisibility != null)
					{
						listedVisible = !viewpoint.DefaultVisibility.Value;
					}
					if (viewpoint.ViewSetupHints != null)
					{
						useHints = true;
					}
				}
				// Node ids grouped by file path for the batch that gets listedVisible;
				// SetNodesVisibility works per file.
				Dictionary<string, HashSet<Guid>> dictionary = new Dictionary<string, HashSet<Guid>>();
				foreach (IfcNodeRep ifcNodeRep in hashSet)
				{
					if (m_aDocRep.IfcFileReps.ContainsKey(ifcNodeRep.IfcFileRepKey))
					{
						string filePath = m_aDocRep.IfcFileReps[ifcNodeRep.IfcFileRepKey].FilePath;
						if (dictionary.ContainsKey(filePath))
						{
							dictionary[filePath].Add(ifcNodeRep.Node.Id);
						}
						else
						{
							dictionary.Add(filePath, new HashSet<Guid>
							{
								ifcNodeRep.Node.Id
							});
						}
						ifcNodeRep.Visibility = listedVisible;
					}
				}
				// Node ids grouped by file path for the batch that gets !listedVisible. It
				// receives nodes that are not listed.
				Dictionary<string, HashSet<Guid>> dictionary2 = new Dictionary<string, HashSet<Guid>>();
				foreach (KeyValuePair<string, IfcNodeRep> keyValuePair in m_aDocRep.GlobalIdsWithIfcNodeReps)
				{
					string key = keyValuePair.Key;
					if (!hashSet2.Contains(key))
					{
						IfcNodeRep value = keyValuePair.Value;
						bool isSpace = false;
						bool isSpaceBoundary = false;
						bool isOpening = false;
						// Values 13, 14 and 15 of property 5 set isSpace, isSpaceBoundary and
						// isOpening.
						if (value.PropertiesValues.ContainsKey(5))
						{
							int item = value.PropertiesValues[5];
							if (item == 13)
							{
								isSpace = true;
							}
							else if (item == 14)
							{
								isSpaceBoundary = true;
							}
							else if (item == 15)
							{
								isOpening = true;
							}
						}
						if (m_aDocRep.IfcFileReps.ContainsKey(value.IfcFileRepKey))
						{
							Guid id = value.Node.Id;
							string filePath2 = m_aDocRep.IfcFileReps[value.IfcFileRepKey].FilePath;
							Dictionary<string, HashSet<Guid>> dictionary3 = dictionary2;
							// With hints, these nodes take the hint's value. The id is moved into
							// the listedVisible batch when the hint equals listedVisible, so the
							// batch and the node flag always agree. Example: listedVisible = false
							// and SpacesVisible = true leave the space in dictionary2, which sets
							// true.
							if (useHints && (isSpace || isSpaceBoundary || isOpening))
							{
								if (isSpace)
								{
									if (viewpoint.ViewSetupHints.SpacesVisible == listedVisible)
									{
										dictionary3 = dictionary;
									}
									value.Visibility = viewpoint.ViewSetupHints.SpacesVisible;
								}
								else if (isSpaceBoundary)
								{
									if (viewpoint.ViewSetupHints.SpaceBoundariesVisible == listedVisible)
									{
										dictionary3 = dictionary;
									}
									value.Visibility = viewpoint.ViewSetupHints.SpaceBoundariesVisible;
								}
								else if (isOpening)
								{
									if (viewpoint.ViewSetupHints.OpeningsVisible == listedVisible)
									{
										dictionary3 = dictionary;
									}
									value.Visibility = viewpoint.ViewSetupHints.OpeningsVisible;
								}
							}
							else
							{
								value.Visibility = !listedVisible;
							}
							if (dictionary3.ContainsKey(filePath2))
							{
								dictionary3[filePath2].Add(id);
							}
							else
							{
								dictionary3.Add(filePath2, new HashSet<Guid>
								{
									id
								});
							}
						}
					}
				}
				Dictionary<string, HashSet<Guid>> dictionary4 = null;
				// Selected nodes join whichever batch sets visibility to true: dictionary when
				// listed nodes are shown, otherwise dictionary2. This branch always assigns a
				// batch, so dictionary4 is never null.
				if (listedVisible)
				{
					dictionary4 = dictionary;
				}
				else
				{
					dictionary4 = dictionary2;
				}
				if (dictionary4 != null)
				{
					foreach (IfcNodeRep ifcNodeRep2 in hashSet3)
					{
						if (m_aDocRep.IfcFileReps.ContainsKey(ifcNodeRep2.IfcFileRepKey))
						{
							string filePath3 = m_aDocRep.IfcFileReps[ifcNodeRep2.IfcFileRepKey].FilePath;
							if (dictionary4.ContainsKey(filePath3))
							{
								dictionary4[filePath3].Add(ifcNodeRep2.Node.Id);
							}
							else
							{
								dictionary4.Add(filePath3, new HashSet<Guid>
								{
									ifcNodeRep2.Node.Id
								});
							}
							ifcNodeRep2.Visibility = true;
						}
					}
				}
				// The listed batch is applied before the unlisted one. When listedVisible is
				// false, a selected node sits in both batches, is hidden first and then shown, so
				// it ends up visible.
				foreach (KeyValuePair<string, HashSet<Guid>> keyValuePair2 in dictionary)
				{
					access.SetNodesVisibility(m_aDocRep.Id, keyValuePair2.Key, keyValuePair2.Value, listedVisible);
				}
				foreach (KeyValuePair<string, HashSet<Guid>> keyValuePair3 in dictionary2)
				{
					access.SetNodesVisibility(m_aDocRep.Id, keyValuePair3.Key, keyValuePair3.Value, !listedVisible);
				}
				// Selects the handles of the components marked Selected in the drawing.
				access.SelectObjects(m_aDocRep.Id, hashSet4, true);
			}
			catch (Exception ex)
			{
				// Failures are only logged; visibility changes already sent stay in effect.
				McContext.DebugOutputMessage(ex);
			}
			finally
			{
				// Runs even after an exception so the tree is refreshed. The early returns before
				// the try block skip this.
				m_aDocRep.IsNeedToUpdateTreeView = true;
				m_aDocRep.IsNeedToUpdateTreeViewSelection = true;
			}
		}

		private void ApplyActiveDocScrollViewerState()
		{
			if (m_aDocRep == null)
			{
				return;
			}
			if (m_scrollViewer == null)
			{
				return;
			}
			// The offset is captured now, so a later change to the stored value does not affect
			// the scroll queued below.
			double scrollViewerVerticalOffset = m_aDocRep.ScrollViewerVerticalOffset;
			if (IsModal)
			{
				// Background priority runs the scroll after pending layout. In modal mode the
				// apply flag is set around it, and the counter is reset.
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					if (m_aDocRep != null && m_scrollViewer != null)
					{
						m_scrollViewerStateApplyingInModalTryCounter = 0;
						m_isScrollViewerStateApplyingInModal = true;
						m_aDocRep.ScrollViewerVerticalOffset = scrollViewerVerticalOffset;
						m_scrollViewer.ScrollToVerticalOffset(scrollViewerVerticalOffset);
					}
				}), DispatcherPriority.Background);
				// ContextIdle runs after Background work, so the flag stays set until the queued
				// scroll has run.
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					m_isScrollViewerStateApplyingInModal = false;
				}), DispatcherPriority.ContextIdle);
				return;
			}
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				if (m_scrollViewer != null)
				{
					m_scrollViewer.ScrollToVerticalOffset(scrollViewerVerticalOffset);
				}
			}), DispatcherPriority.Background);
		}

		/// <summary>
		/// Returns null without a document. The child TviRepCommon with a null node is added when
		/// the node has children and either no grouping pattern exists or the node is non-grouping.
		/// It makes the item expandable while only this entry is in its list.
		/// </summary>
		public TviRep CreateTviRep(IfcNodeRep nodeRep)
		{
			TviRep tviRep = null;
			if (m_aDocRep != null)
			{
				tviRep = new TviRepCommon(nodeRep);
				if (nodeRep.Childs.Count != 0 && (m_aDocRep.GroupingPattern.Count == 0 || (m_aDocRep.GroupingPattern.Count != 0 && IsNonGroupingIfcNodeRep(nodeRep))))
				{
					tviRep.TviReps.Add(new TviRepCommon(null));
				}
			}
			return tviRep;
		}

		/// <summary>
		/// Returns null when the grouping lookup tables needed by TviRepGroup are missing.
		/// </summary>
		public TviRepGroup CreateTviRepGroup(int propertyIndex, int valueIndex)
		{
			if (m_aDocRep == null || m_aDocRep.GroupingValuesIfcCommonTypes == null || m_aDocRep.GroupingValues == null)
			{
				return null;
			}
			return new TviRepGroup(m_aDocRep, propertyIndex, valueIndex);
		}

		/// <summary>
		/// The default index of -1 creates a folder with no file attached.
		/// </summary>
		private TviRepFolder CreateFolderTreeItem(string text, int ifcFileRepIndex = -1)
		{
			TviRepFolder result = new TviRepFolder
			{
				Name = text
			};
			if (ifcFileRepIndex > -1)
			{
				result.IfcFileRepIndices.Add(ifcFileRepIndex);
			}
			return result;
		}

		/// <summary>
		/// Each path restarts at the root. At every level, a folder of the same name is reused, or
		/// a new one is inserted after the existing folders. Example: "A\B" with A present creates
		/// only B under A. An empty segment such as in "A\\B" produces a folder named by the empty
		/// string. Nothing is built unless folders are shown.
		/// </summary>
		private void CreateEmptyFolderStructure(List<string> paths)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			if (!m_aDocRep.IsShowFolders)
			{
				return;
			}
			ObservableCollection<TviRep> observableCollection = null;
			foreach (string path in paths)
			{
				observableCollection = m_aDocRep.TviReps;
				if (!string.IsNullOrWhiteSpace(path))
				{
					string[] array = path.Split(new[] { '\\' }, StringSplitOptions.None);
					for (int i = 0; i < array.Length; i++)
					{
						string folderName = array[i];
						bool found = false;
						if (observableCollection != null)
						{
							foreach (TviRep tviRep in observableCollection)
							{
								if (tviRep is TviRepFolder)
								{
									string name = ((TviRepFolder)(object)tviRep).Name;
									if (name != null && name == folderName)
									{
										observableCollection = tviRep.TviReps;
										found = true;
										break;
									}
								}
							}
						}
						if (!found)
						{
							TviRepFolder tviRepFolder = CreateFolderTreeItem(folderName, -1);
							observableCollection.Insert(GetFolderInsertIndex(observableCollection), tviRepFolder);
							observableCollection = tviRepFolder.TviReps;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false only when the handle set is null. It returns true even when there was
		/// nothing to uncheck. The set is copied before ChangeCheckBoxStateByNodeHandle receives
		/// it.
		/// </summary>
		private bool UncheckTreeViewItems()
		{
			if (m_checkedIfcObjectHandles == null)
			{
				return false;
			}
			if (m_checkedIfcObjectHandles.Any())
			{
				HashSet<long> handles = new HashSet<long>(m_checkedIfcObjectHandles);
				ChangeCheckBoxStateByNodeHandle(handles, false);
			}
			return true;
		}

		/// <summary>
		/// Returns the collection that should hold the file's items, or null when folders are
		/// hidden. The fast path uses the given folder if its full path equals the file's
		/// VirtualCatalogPath.
		/// </summary>
		private ObservableCollection<TviRep> AddIfcFileToFolderStructure(IfcFileRep ifcFileRep, TviRepFolder tviRepFolder)
		{
			ObservableCollection<TviRep> result = null;
			if (m_aDocRep == null)
			{
				return result;
			}
			if (treeView == null)
			{
				return result;
			}
			if (!m_aDocRep.IsShowFolders)
			{
				return result;
			}
			if (tviRepFolder != null && ifcFileRep.VirtualCatalogPath == GetFolderFullPath(tviRepFolder))
			{
				result = tviRepFolder.TviReps;
				tviRepFolder.IfcFileRepIndices.Add(ifcFileRep.Index);
				// The file index is recorded on this folder and then removed from its ancestors
				// through RemoveIfcFileRepIndexFromParentFolders.
				RemoveIfcFileRepIndexFromParentFolders(tviRepFolder, ifcFileRep.Index);
			}
			else
			{
				result = m_aDocRep.TviReps;
				string virtualCatalogPath = ifcFileRep.VirtualCatalogPath;
				if (!string.IsNullOrWhiteSpace(virtualCatalogPath))
				{
					string[] array = virtualCatalogPath.Split(new[] { '\\' }, StringSplitOptions.None);
					// Descends from the root segment by segment. A segment with no matching folder
					// leaves the current collection unchanged, and the next segment is searched in
					// that same collection.
					for (int i = 0; i < array.Length; i++)
					{
						TviRepFolder tviRepFolder2 = null;
						string folderName = array[i];
						if (result != null)
						{
							foreach (TviRep tviRep in result)
							{
								if (tviRep is TviRepFolder)
								{
									string name = ((TviRepFolder)tviRep).Name;
									if (name != null && name == folderName)
									{
										tviRepFolder2 = (TviRepFolder)tviRep;
										result = tviRep.TviReps;
										break;
									}
								}
							}
						}
						// If the last segment matched a folder, the file is registered there.
						// Otherwise the result falls back to the root. Example: "A\B" with both
						// present returns B's items; with B missing, it returns the root
						// collection.
						if (i == array.Length - 1)
						{
							if (tviRepFolder2 != null)
							{
								tviRepFolder2.IfcFileRepIndices.Add(ifcFileRep.Index);
								RemoveIfcFileRepIndexFromParentFolders(tviRepFolder2, ifcFileRep.Index);
							}
							else
							{
								result = m_aDocRep.TviReps;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only one folder is edited at a time, so an edit already in progress is ended without
		/// saving. The edit text starts from the current name.
		/// </summary>
		private void BeginFolderEdit(TviRepFolder tviRepFolder)
		{
			if (m_editingTviRepFolder != null)
			{
				EndFolderEdit(false);
				m_editingTviRepFolder = null;
			}
			if (tviRepFolder != null)
			{
				tviRepFolder.FolderEditText = tviRepFolder.Name;
				tviRepFolder.FolderEditTextBoxVisibility = true;
				m_editingTviRepFolder = tviRepFolder;
			}
		}

		/// <summary>
		/// When saving, the new name must be unique among the siblings: the root items or the
		/// parent's items. A rejected changed name shows a notification, and an unchanged name
		/// shows none. The text box is hidden and the edit is cleared in every case. With no
		/// document, the edit state is left as it is.
		/// </summary>
		private void EndFolderEdit(bool isSaving)
		{
			if (m_aDocRep == null)
			{
				return;
			}
			if (m_editingTviRepFolder != null)
			{
				string name = m_editingTviRepFolder.Name;
				string folderEditText = m_editingTviRepFolder.FolderEditText;
				if (isSaving)
				{
					bool nameAccepted = false;
					ObservableCollection<TviRep> tviRepCollection = null;
					if (m_editingTviRepFolder.Parent == null)
					{
						tviRepCollection = m_aDocRep.TviReps;
					}
					else if (m_editingTviRepFolder.Parent != null)
					{
						tviRepCollection = m_editingTviRepFolder.Parent.TviReps;
					}
					if (tviRepCollection != null)
					{
						if (IsFolderNameUnique(folderEditText, tviRepCollection))
						{
							nameAccepted = true;
						}
						else if (folderEditText != name)
						{
							McContext.ShowNotification(DalmeDex.Properties.Resources.IDS_ENTERED_NAME_WAS_NOT_SAVED_BECAUSE_IS_NOT_UNIQUE);
						}
					}
					// Renaming changes the full path of this folder and every child folder. Each
					// file index held by those folders therefore gets its VirtualCatalogPath
					// rebuilt, and UpdateVirtualCatalogPathsByTreeView runs afterwards.
					if (nameAccepted)
					{
						m_editingTviRepFolder.Name = folderEditText;
						using (List<TviRepFolder>.Enumerator enumerator = GetAllFolderChilds(m_editingTviRepFolder).GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								TviRepFolder folder = enumerator.Current;
								if (folder.IfcFileRepIndices.Any<int>())
								{
									string virtualCatalogPath = GetFolderFullPath(folder);
									foreach (int fileRepIndex in folder.IfcFileRepIndices)
									{
										if (m_aDocRep.IfcFileReps.ContainsKey(fileRepIndex))
										{
											IfcFileRep ifcFileRep = m_aDocRep.IfcFileReps[fileRepIndex];
											if (ifcFileRep != null)
											{
												ifcFileRep.VirtualCatalogPath = virtualCatalogPath;
											}
										}
									}
								}
							}
						}
						UpdateVirtualCatalogPathsByTreeView();
					}
				}
				m_editingTviRepFolder.FolderEditTextBoxVisibility = false;
				m_editingTviRepFolder = null;
			}
		}

		/// <summary>
		/// The result is the import target folder path plus a relative path. The relative path is
		/// the last segment of folderPath followed by the rest of the file's directory, and it is
		/// used only when the directory begins with folderPath. Example: folderPath "D:\M\Site" and
		/// file "D:\M\Site\B1\x.ifc" give "Site\B1", and target folder "Proj" gives "Proj\Site\B1".
		/// </summary>
		private string CreateVirtualCatalogPath(string folderPath, string ifcFilePath)
		{
			string str = string.Empty;
			if (m_importTargetTviRepFolder != null)
			{
				str = GetFolderFullPath(m_importTargetTviRepFolder);
			}
			string relativePath = string.Empty;
			if (!string.IsNullOrWhiteSpace(folderPath))
			{
				string[] array = folderPath.Split(new[] { '\\' }, StringSplitOptions.None);
				int segmentCount = array.Length;
				if (segmentCount > 0)
				{
					string directoryName = Path.GetDirectoryName(ifcFilePath);
					int position = directoryName.IndexOf(folderPath);
					if (position == 0)
					{
						string lastSegment = array[segmentCount - 1];
						string value = directoryName.Remove(position, folderPath.Length);
						relativePath = lastSegment + value;
					}
				}
			}
			// The backslash is added only when both parts are non-empty. If one part is empty, the
			// other is returned as it is.
			string arg = (!string.IsNullOrWhiteSpace(str) && !string.IsNullOrWhiteSpace(relativePath)) ? "\\" : string.Empty;
			return str + arg + relativePath;
		}
	}
}
