/*
 * Builds and keeps in step the form's template tree, property-library tree and property grid. The
 * template tree holds checked object nodes, whose Tag is a long template id, and sub-object nodes,
 * whose Tag is an int index into the parent template's ChildrenIds; the erase and refresh paths
 * rely on that index matching. The library tree is filled recursively from Main.XLibrary. A
 * library search is debounced through timerLibrary and stepped through with back/next buttons.
 * Library items are dragged as text and dropped onto the grid, which adds each property to every
 * object in the active object set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Security;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Renlelia.GUI.Controls.McsPropertyGrid;
using Pelvira;
using CalvoNia.Properties;

namespace CalvoNia
{
	public partial class UniversalObjectTemplateForm : Form
	{
		/// <summary>
		/// Re-reads display names for checked template nodes after templates change. When the child
		/// count has changed, it rebuilds the children of checked object nodes instead. It does
		/// nothing in EditObjects mode or when nothing is checked.
		/// </summary>
		internal void UpdateDbTemplateTreeAfterChangeTemplate()
		{
			if (!this.IsValidTask())
			{
				return;
			}
			if (this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.EditObjects)
			{
				return;
			}
			if (this.treeViewTemplate.Nodes.Count == 0 || this.m_hsetCheckedTemplateNodes.Count == 0)
			{
				return;
			}
			List<TreeNode> objectNodes = new List<TreeNode>();
			List<TreeNode> subObjectNodes = new List<TreeNode>();
			// Sorts checked nodes by name prefix; sub-object symbols are tested first, and nodes
			// matching neither prefix are ignored.
			foreach (TreeNode checkedNode in this.m_hsetCheckedTemplateNodes)
			{
				if (checkedNode.Name.StartsWith(this.m_MgrDbTemplates.SubObjectNodeSymbol))
				{
					subObjectNodes.Add(checkedNode);
				}
				else
				{
					if (checkedNode.Name.StartsWith(this.m_MgrDbTemplates.ObjectNodeSymbol))
					{
						objectNodes.Add(checkedNode);
					}
				}
			}
			if (objectNodes.Count == 0 && subObjectNodes.Count == 0)
			{
				return;
			}
			this.treeViewTemplate.BeginUpdate();
			foreach (TreeNode objectNode in objectNodes)
			{
				if (objectNode.Nodes.Count > 0)
				{
					// Children of a checked object node are handled with their parent below;
					// removing them here stops a second pass over nodes that the rebuild branch
					// may discard.
					for (int i = 0; i < objectNode.Nodes.Count; i++)
					{
						subObjectNodes.Remove(objectNode.Nodes[i]);
					}
				}
				McDynPropObject2 mcDynPropObject = this.m_MgrDbTemplates.GetTemplateObject((long)objectNode.Tag) as McDynPropObject2;
				if (mcDynPropObject != null)
				{
					// Same count: children are renamed in place by position. A different count:
					// the node list no longer matches ChildrenIds, so the children are dropped
					// from the checked set and rebuilt.
					if (mcDynPropObject.DbEntity.ChildrenIds.Count == objectNode.Nodes.Count)
					{
						for (int j = 0; j < mcDynPropObject.DbEntity.ChildrenIds.Count; j++)
						{
							McDynPropObject2 mcDynPropObject2 = mcDynPropObject.DbEntity.ChildrenIds[j].GetObject() as McDynPropObject2;
							if (mcDynPropObject2 != null)
							{
								objectNode.Nodes[j].Text = Pelvira.Util.ObjectToString(mcDynPropObject2.GetProperty("Name").GetValue());
							}
						}
					}
					else
					{
						for (int k = 0; k < objectNode.Nodes.Count; k++)
						{
							this.m_hsetCheckedTemplateNodes.Remove(objectNode.Nodes[k]);
						}
						objectNode.Nodes.Clear();
						for (int l = 0; l < mcDynPropObject.DbEntity.ChildrenIds.Count; l++)
						{
							McObjectId mcObjectId = mcDynPropObject.DbEntity.ChildrenIds[l];
							McDynPropObject2 mcDynPropObject3 = mcObjectId.GetObject() as McDynPropObject2;
							if (mcDynPropObject3 != null)
							{
								int defaultClassFilter = mcDynPropObject3.GetDefaultClassFilter();
								TreeNode treeNode = new TreeNode();
								treeNode.Text = Pelvira.Util.ObjectToString(mcDynPropObject3.GetProperty("Name").GetValue());
								// The Tag and the name suffix use the ChildrenIds index l even
								// when a child is skipped as null, so a node's Tag always
								// addresses its own entry in ChildrenIds.
								treeNode.Tag = l;
								treeNode.Name = this.m_MgrDbTemplates.SubObjectNodeSymbol + l.ToString(McContext.GetCulture());
								treeNode.SelectedImageIndex = (treeNode.ImageIndex = McDynPropObject2.GetObjectImageIndex(defaultClassFilter));
								// Rebuilt children start checked and are added to the checked set,
								// keeping the set and the check boxes in agreement.
								treeNode.Checked = true;
								objectNode.Nodes.Add(treeNode);
								this.m_hsetCheckedTemplateNodes.Add(treeNode);
							}
						}
					}
				}
			}
			if (subObjectNodes.Count > 0)
			{
				foreach (TreeNode subObjectNode in subObjectNodes)
				{
					// A sub-object node's parent is an object node whose Tag is the long template
					// id.
					McDynPropObject2 mcDynPropObject4 = this.m_MgrDbTemplates.GetTemplateObject((long)subObjectNode.Parent.Tag) as McDynPropObject2;
					if (mcDynPropObject4 != null)
					{
						int childIndex = (int)subObjectNode.Tag;
						// The range check guards against stale indexes once the parent's
						// ChildrenIds have shrunk; out-of-range nodes keep their old text.
						if (childIndex > -1 && childIndex < mcDynPropObject4.DbEntity.ChildrenIds.Count)
						{
							McObjectId mcObjectId2 = mcDynPropObject4.DbEntity.ChildrenIds[childIndex];
							McDynPropObject2 mcDynPropObject5 = mcObjectId2.GetObject() as McDynPropObject2;
							if (mcDynPropObject5 != null)
							{
								subObjectNode.Text = Pelvira.Util.ObjectToString(mcDynPropObject5.GetProperty("Name").GetValue());
							}
						}
					}
				}
			}
			this.treeViewTemplate.EndUpdate();
		}
		/// <summary>
		/// Rebuilds the library tree from the virtual root's subnodes. It resets m_nTotalPropCount,
		/// which InitLibraryTreeNode increments once per property leaf, then shows and returns that
		/// count.
		/// </summary>
		protected int InitLibraryPropTree()
		{
			this.m_nTotalPropCount = 0;
			this.treeViewLibrary.BeginUpdate();
			if (this.treeViewLibrary.SelectedNode != null)
			{
				// Clears the selection before the nodes are removed.
				this.treeViewLibrary.SelectedNode = null;
			}
			this.treeViewLibrary.Nodes.Clear();
			if (Main.XLibrary != null && Main.XLibrary.VirtualRoot != null)
			{
				foreach (McXLibNode current in Main.XLibrary.VirtualRoot.SubNodes)
				{
					this.InitLibraryTreeNode(current, null);
				}
			}
			this.treeViewLibrary.ExpandAll();
			this.treeViewLibrary.EndUpdate();
			this.labelFoundResult.Text = this.m_nTotalPropCount.ToString(McContext.GetCulture());
			this.labelFoundResult.Update();
			return this.m_nTotalPropCount;
		}
		/// <summary>
		/// Adds one library node under topTreeNode, or at the tree's top level when that is null.
		/// "group" and "table" elements recurse into their subnodes. Any other element counts as
		/// one property and gets an image chosen from its ctrlType attribute. An unlisted ctrlType
		/// keeps image 0. It returns false only for a null libNode.
		/// </summary>
		protected bool InitLibraryTreeNode(McXLibNode libNode, TreeNode topTreeNode)
		{
			if (libNode == null)
			{
				return false;
			}
			TreeNode treeNode = new TreeNode(libNode.DisplayName);
			treeNode.Tag = libNode.tag;
			treeNode.ImageIndex = 0;
			if (libNode.xNode.Name == "group")
			{
				treeNode.ImageIndex = 207;
				if (libNode.SubNodes != null)
				{
					foreach (McXLibNode current in libNode.SubNodes)
					{
						this.InitLibraryTreeNode(current, treeNode);
					}
				}
			}
			else
			{
				if (libNode.xNode.Name == "table")
				{
					treeNode.ImageIndex = 661;
					if (libNode.SubNodes != null)
					{
						foreach (McXLibNode current2 in libNode.SubNodes)
						{
							this.InitLibraryTreeNode(current2, treeNode);
						}
					}
				}
				else
				{
					this.m_nTotalPropCount++;
					string attributeValue = XTool.GetAttributeValue(libNode.xNode, "ctrlType");
					string attributeValue2 = XTool.GetAttributeValue(libNode.xNode, "fixed");
					if (attributeValue == "EditBox")
					{
						treeNode.ImageIndex = 322;
					}
					else
					{
						if (attributeValue == "CheckBox")
						{
							treeNode.ImageIndex = 321;
						}
						else
						{
							if (attributeValue == "ComboBox")
							{
								// The "fixed" attribute is compared case-insensitively, so "True"
								// and "TRUE" both select the first image.
								if (attributeValue2.ToLower() == "true")
								{
									treeNode.ImageIndex = 320;
								}
								else
								{
									treeNode.ImageIndex = 346;
								}
							}
							else
							{
								if (attributeValue == "SystemComboBox")
								{
									treeNode.ImageIndex = 320;
								}
								else
								{
									if (attributeValue == "StaticBox")
									{
										treeNode.ImageIndex = 347;
									}
								}
							}
						}
					}
				}
			}
			// The selected image mirrors the normal image so the icon does not change when the
			// node is selected.
			treeNode.SelectedImageIndex = treeNode.ImageIndex;
			if (topTreeNode == null)
			{
				this.treeViewLibrary.Nodes.Add(treeNode);
			}
			else
			{
				topTreeNode.Nodes.Add(treeNode);
			}
			return true;
		}
		/// <summary>
		/// Starts a copy drag only when the selection turns into at least one library node.
		/// LibNodes2Text serializes the nodes into text, which propertyGridObject_DragDrop later
		/// parses.
		/// </summary>
		private void treeViewLibrary_ItemDrag(object sender, ItemDragEventArgs e)
		{
			List<McXLibNode> selectedLibNodeList = this.GetSelectedLibNodeList();
			if (Main.XLibrary != null && selectedLibNodeList != null)
			{
				string text = string.Empty;
				int nodeCount = McXPropLibrary.LibNodes2Text(selectedLibNodeList, ref text);
				if (nodeCount > 0)
				{
					this.treeViewLibrary.DoDragDrop(text, DragDropEffects.Copy);
				}
			}
		}
		/// <summary>
		/// Turns the library tree's selection into a list of library nodes. The selected nodes are
		/// extended with their leaf descendants. Duplicates are dropped by the Tag id, and "group"
		/// elements are skipped. It returns null rather than an empty list when nothing qualifies.
		/// </summary>
		private List<McXLibNode> GetSelectedLibNodeList()
		{
			List<TreeNode> selectedNodes = this.treeViewLibrary.SelectedNodes;
			if (Main.XLibrary == null || selectedNodes.Count == 0)
			{
				return null;
			}
			List<TreeNode> descendantNodes = new List<TreeNode>();
			for (int i = 0; i < selectedNodes.Count; i++)
			{
				List<TreeNode> childrenNodesRecursive = this.GetChildrenNodesRecursive(selectedNodes[i]);
				descendantNodes.AddRange(childrenNodesRecursive);
			}
			if (descendantNodes.Count > 0)
			{
				// This appends to the list object returned by the tree's SelectedNodes property.
				selectedNodes.AddRange(descendantNodes);
			}
			HashSet<long> hashSet = new HashSet<long>();
			List<McXLibNode> libNodes = null;
			for (int j = 0; j < selectedNodes.Count; j++)
			{
				TreeNode treeNode = selectedNodes[j];
				// The Tag holds the library node id that InitLibraryTreeNode copied from
				// libNode.tag.
				long nodeId = (long)treeNode.Tag;
				if (!hashSet.Contains(nodeId))
				{
					hashSet.Add(nodeId);
					McXLibNode libraryNode = Main.XLibrary.GetLibraryNode(nodeId);
					if (libraryNode != null && libraryNode.xNode != null && !(libraryNode.xNode.Name == "group"))
					{
						if (libNodes == null)
						{
							libNodes = new List<McXLibNode>();
						}
						libNodes.Add(libraryNode);
					}
				}
			}
			return libNodes;
		}
		/// <summary>
		/// Returns only leaves: a node with no children returns itself, and a node with children
		/// returns the leaves beneath it. Example: A with children B (a leaf) and C (whose child is
		/// D) yields [B, D].
		/// </summary>
		private List<TreeNode> GetChildrenNodesRecursive(TreeNode nodeTop)
		{
			List<TreeNode> list = new List<TreeNode>();
			if (nodeTop == null)
			{
				return list;
			}
			foreach (TreeNode treeNode in nodeTop.Nodes)
			{
				List<TreeNode> childrenNodesRecursive = this.GetChildrenNodesRecursive(treeNode);
				if (childrenNodesRecursive.Count > 0)
				{
					list.AddRange(childrenNodesRecursive);
				}
				else
				{
					list.Add(treeNode);
				}
			}
			if (nodeTop.Nodes.Count == 0)
			{
				list.Add(nodeTop);
			}
			return list;
		}
		/// <summary>
		/// Accepts the drag only if ReadDragData finds drag text in the event data; anything else
		/// shows the no-drop cursor.
		/// </summary>
		private void propertyGridObject_DragEnter(object sender, DragEventArgs e)
		{
			string text = McXPropLibrary.ReadDragData(e);
			if (text != null)
			{
				e.Effect = DragDropEffects.All;
				return;
			}
			e.Effect = DragDropEffects.None;
		}
		/// <summary>
		/// Parses the dropped text back into one library node whose SubNodes are the dragged
		/// properties. Each property is built into a dynamic property separately for every object
		/// in the active set. The grid is refreshed once at the end.
		/// </summary>
		private void propertyGridObject_DragDrop(object sender, DragEventArgs e)
		{
			if (this.m_ObjSetActive == null)
			{
				return;
			}
			string text = McXPropLibrary.ReadDragData(e);
			if (Main.XLibrary == null || text == null)
			{
				return;
			}
			McXLibNode mcXLibNode = McXPropLibrary.Text2LibNodes(text);
			if (mcXLibNode == null)
			{
				return;
			}
			for (int i = 0; i < mcXLibNode.SubNodes.Count; i++)
			{
				foreach (McDynPropObject2 current in this.m_ObjSetActive.Objects)
				{
					McXLibNode mcXLibNode2 = mcXLibNode.SubNodes[i];
					McDynPropertyImpl2 mcDynPropertyImpl = XTool.MakeDynProperty(mcXLibNode2, current);
					// OnSetNewPropertyValue runs only when AddProperty reports that the property
					// was added.
					if (current.AddProperty(mcDynPropertyImpl, mcXLibNode2.tag))
					{
						current.OnSetNewPropertyValue(mcDynPropertyImpl);
					}
				}
			}
			this.m_ObjSetActive.UpdateObjectPropGrid();
		}
		/// <summary>
		/// The click and mouse-up handlers both open the active set's context menu for the property
		/// under the cursor on a right button, so either event can trigger it.
		/// </summary>
		private void propertyGrid_PropertyMouseClick(PropertyMouseClickEventArgs e)
		{
			if (this.m_ObjSetActive == null)
			{
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				this.m_ObjSetActive.OnContextMenu(e.Descriptor);
			}
		}
		private void propertyGrid_PropertyMouseUp(PropertyMouseUpEventArgs e)
		{
			if (this.m_ObjSetActive == null)
			{
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				this.m_ObjSetActive.OnContextMenu(e.Descriptor);
			}
		}
		/// <summary>
		/// Reacts only to a real selection. A click on a node's label or image, with simulated
		/// checking enabled, turns into an exclusive check. It then shows the picture of the owning
		/// object node and, in EditTemplates mode, enables erase for object and sub-object nodes.
		/// </summary>
		private void treeViewTemplate_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!e.Node.IsSelected)
			{
				return;
			}
			Point client = this.treeViewTemplate.PointToClient(Cursor.Position);
			TreeViewHitTestInfo treeViewHitTestInfo = this.treeViewTemplate.HitTest(client);
			// The hit test uses the current cursor position, so selection by keyboard or code (no
			// label or image under the cursor) skips the simulated check.
			if (this.m_bEnableSimulateCheckAfterSelect && treeViewHitTestInfo != null && treeViewHitTestInfo.Node != null && (treeViewHitTestInfo.Location == TreeViewHitTestLocations.Label || treeViewHitTestInfo.Location == TreeViewHitTestLocations.Image))
			{
				foreach (TreeNode current in this.m_hsetCheckedTemplateNodes)
				{
					current.Checked = false;
				}
				// Every other checked node is unchecked so that only the clicked node stays in the
				// checked set.
				this.m_hsetCheckedTemplateNodes.Clear();
				int left = treeViewHitTestInfo.Node.Bounds.Left;
				int top = treeViewHitTestInfo.Node.Bounds.Top;
				// A left click is synthesized at 24 pixels left of and 8 pixels below the node's
				// bounds corner and fed to the MouseDown handler before the node is checked
				// directly.
				this.treeViewTemplate_MouseDown(this.treeViewTemplate, new MouseEventArgs(MouseButtons.Left, 1, left - 24, top + 8, 0));
				treeViewHitTestInfo.Node.Checked = true;
				this.m_hsetCheckedTemplateNodes.Add(treeViewHitTestInfo.Node);
				this.UncheckReadOnlyTemplateNodes();
			}
			// A sub-object node shows its parent object's picture.
			if (e.Node.Name.StartsWith(this.m_MgrDbTemplates.SubObjectNodeSymbol))
			{
				this.UpdatePainterTemplatePicture(e.Node.Parent);
			}
			else
			{
				this.UpdatePainterTemplatePicture(e.Node);
			}
			// The erase button is only switched in EditTemplates mode; in other modes its state is
			// left unchanged.
			if (this.m_TaskMode != UniversalObjectTemplateForm.TaskModes.EditTemplates)
			{
				return;
			}
			if (e.Node.Name.StartsWith(this.m_MgrDbTemplates.ObjectNodeSymbol) || e.Node.Name.StartsWith(this.m_MgrDbTemplates.SubObjectNodeSymbol))
			{
				this.toolStripButtonEraseTemplate.Enabled = true;
				return;
			}
			this.toolStripButtonEraseTemplate.Enabled = false;
		}
		/// <summary>
		/// Mirrors the template-tree handler for the object tree. Erase is enabled only for a
		/// selected sub-object node and is disabled when the node is deselected.
		/// </summary>
		private void treeViewObject_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!e.Node.IsSelected)
			{
				this.toolStripButtonEraseObject.Enabled = false;
				return;
			}
			Point client = this.treeViewObject.PointToClient(Cursor.Position);
			TreeViewHitTestInfo treeViewHitTestInfo = this.treeViewObject.HitTest(client);
			if (this.m_bEnableSimulateCheckAfterSelect && treeViewHitTestInfo != null && treeViewHitTestInfo.Node != null && (treeViewHitTestInfo.Location == TreeViewHitTestLocations.Label || treeViewHitTestInfo.Location == TreeViewHitTestLocations.Image))
			{
				foreach (TreeNode current in this.m_hsetCheckedObjectNodes)
				{
					current.Checked = false;
				}
				this.m_hsetCheckedObjectNodes.Clear();
				int left = treeViewHitTestInfo.Node.Bounds.Left;
				int top = treeViewHitTestInfo.Node.Bounds.Top;
				this.treeViewObject_MouseDown(this.treeViewTemplate, new MouseEventArgs(MouseButtons.Left, 1, left - 24, top + 8, 0));
				treeViewHitTestInfo.Node.Checked = true;
			}
			if (e.Node.Name.StartsWith(this.m_MgrDbTemplates.SubObjectNodeSymbol))
			{
				this.toolStripButtonEraseObject.Enabled = true;
				return;
			}
			this.toolStripButtonEraseObject.Enabled = false;
		}
		/// <summary>
		/// Creates a new template of the data type found above the selected node. It asks for the
		/// storage element, saves a new object into it, reloads it through the template manager,
		/// then checks, selects and registers the new tree node.
		/// </summary>
		private void toolStripButtonNewTemplate_Click(object sender, EventArgs e)
		{
			if (this.treeViewTemplate.SelectedNode == null)
			{
				return;
			}
			int dataType = -1;
			TreeNode parent;
			// Walks up from the selected node to the first node whose Tag is an int and which is
			// not a sub-object node (sub-object Tags are also ints, being child indexes). Example:
			// sub-object → object (long Tag) → type node (int Tag) stops at the type node. If
			// nothing matches, dataType stays -1.
			for (parent = this.treeViewTemplate.SelectedNode; parent != null; parent = parent.Parent)
			{
				if (parent.Tag is int && !parent.Name.StartsWith(this.m_MgrDbTemplates.SubObjectNodeSymbol))
				{
					break;
				}
			}
			if (parent != null && parent.Tag is int)
			{
				dataType = (int)parent.Tag;
			}
			string typeLocalName = McDynPropObject2.GetObjectLocalName(dataType);
			string dbFolder4Template = McDynPropObject2.GetDbFolder4Template(dataType);
			Element mcDataFile = this.m_MgrDbTemplates.AskTemplatePath(this, typeLocalName, dbFolder4Template);
			if (mcDataFile == null)
			{
				return;
			}
			McDynPropObject2 mcDynPropObject = McDynPropObject2.CreateObject4DataType(dataType);
			if (mcDynPropObject == null)
			{
				return;
			}
			// The element's data type is stored before saving, and CustomName is copied from the
			// element's name.
			mcDataFile.DataType = dataType;
			mcDataFile.Update();
			mcDynPropObject.CustomName = mcDataFile.Name;
			mcDynPropObject.Save2Element(this.m_MgrDbTemplates.Connection, mcDataFile, true);
			mcDynPropObject = null;
			// Builds the folder path to pass to LoadElement: the template root's name first, then
			// each folder from the element up to a root, each inserted at index 1. Example: root R
			// holding B holding C, with the element in C: [R] → [R, C] → [R, B, C].
			List<string> list = new List<string>();
			Folder root = this.m_MgrDbTemplates.Connection.GetRoot();
			Folder root2 = this.m_MgrDbTemplates.Connection.GetRoot(dbFolder4Template);
			list.Add(root2.Name);
			int iD = root2.ID;
			int iD2 = root.ID;
			int folderID = mcDataFile.FolderID;
			// The walk stops at either the template root or the connection root.
			while (folderID != iD && folderID != iD2)
			{
				Folder folder = this.m_MgrDbTemplates.Connection.GetFolder(folderID);
				list.Insert(1, folder.Name);
				folderID = folder.ParentID;
			}
			mcDynPropObject = (this.m_MgrDbTemplates.LoadElement(mcDataFile, -1, list) as McDynPropObject2);
			if (mcDynPropObject == null)
			{
				return;
			}
			this.UpdateObjectHandle(mcDynPropObject, base.Handle);
			// The loaded object always goes into the template list; it is also an input object
			// only when the form edits or creates templates.
			this.m_listTemplateObjects.Add(mcDynPropObject);
			if (this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.EditTemplates || this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.CreateTemplate)
			{
				this.m_listInputObjects.Add(mcDynPropObject);
			}
			TreeNode templateNode = this.m_MgrDbTemplates.GetTemplateNode(mcDynPropObject.TemplateUId);
			// A missing tree node skips the selection and registration steps, but the tree is
			// still sorted.
			if (templateNode != null)
			{
				foreach (TreeNode treeNode in this.m_hsetCheckedTemplateNodes)
				{
					treeNode.Checked = false;
				}
				this.m_hsetCheckedTemplateNodes.Clear();
				templateNode.EnsureVisible();
				templateNode.Checked = true;
				this.m_hsetCheckedTemplateNodes.Add(templateNode);
				this.treeViewTemplate.SelectedNode = templateNode;
				DbTypeTemplates dbTypeTemplates = null;
				if (Main.mapDbTemplates.TryGetValue(mcDynPropObject.GetDefaultClassFilter(), out dbTypeTemplates))
				{
					Main.AddDatabaseTemplate(dbTypeTemplates, mcDataFile, mcDynPropObject.GetDefaultClassFilter());
				}
				this.UpdatePainterTemplatePicture(templateNode);
				this.timerTreeviewTemplate.Start();
			}
			this.treeViewTemplate.Sort();
			this.treeViewTemplate.Update();
		}
		/// <summary>
		/// Erases the selected node. A long Tag erases the whole template through the template
		/// manager. An int Tag removes one child object from its parent template. The tree node is
		/// then removed, the selection moves, and sibling indexes are renumbered.
		/// </summary>
		private void toolStripButtonEraseTemplate_Click(object sender, EventArgs e)
		{
			if (this.treeViewTemplate.SelectedNode == null)
			{
				return;
			}
			if (this.treeViewTemplate.SelectedNode.Tag is long)
			{
				long templateId = (long)this.treeViewTemplate.SelectedNode.Tag;
				McDynPropObject2 mcDynPropObject = this.m_MgrDbTemplates.GetTemplateObject(templateId) as McDynPropObject2;
				if (mcDynPropObject == null)
				{
					return;
				}
				// Nothing is removed from the tree or lists if the manager reports that the erase
				// failed.
				if (!this.m_MgrDbTemplates.EraseTemplate(templateId))
				{
					return;
				}
				if (this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.EditTemplates || this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.CreateTemplate)
				{
					this.m_listInputObjects.Remove(mcDynPropObject);
				}
				Main.RemoveDatabaseTemplate(templateId, mcDynPropObject.GetDefaultClassFilter());
			}
			else
			{
				if (this.treeViewTemplate.SelectedNode.Tag is int)
				{
					if (this.treeViewTemplate.SelectedNode.Parent == null || !(this.treeViewTemplate.SelectedNode.Parent.Tag is long))
					{
						return;
					}
					long parentTemplateId = (long)this.treeViewTemplate.SelectedNode.Parent.Tag;
					McDynPropObject2 mcDynPropObject2 = this.m_MgrDbTemplates.GetTemplateObject(parentTemplateId) as McDynPropObject2;
					if (mcDynPropObject2 == null)
					{
						return;
					}
					int childIndex = (int)this.treeViewTemplate.SelectedNode.Tag;
					List<McObjectId> childrenIds = mcDynPropObject2.DbEntity.ChildrenIds;
					if (childIndex < 0 || childIndex >= childrenIds.Count)
					{
						return;
					}
					McObjectId mcObjectId = childrenIds[childIndex];
					McDynPropObject2 mcDynPropObject3 = mcObjectId.GetObject() as McDynPropObject2;
					if (mcDynPropObject3 == null)
					{
						return;
					}
					Main.NetSwitcher.ActiveManager.MgrPhys.RemoveChildTempId(mcDynPropObject3.ObjNetId);
					// A child that belongs to a document is erased through the object manager;
					// otherwise it is only removed from its container. Its entity is erased in
					// both cases, and the parent is then marked modified.
					if (!mcDynPropObject3.DbEntity.DocumentID.IsNull)
					{
						McObjectManager.Erase(mcObjectId);
					}
					else
					{
						McObjectManager.RemoveFromContainer(mcObjectId);
					}
					mcDynPropObject3.DbEntity.Erase();
					mcDynPropObject2.TryModify();
				}
				else
				{
					return;
				}
			}
			// The new selection is chosen before the node is removed: the previous sibling for a
			// template, otherwise the parent; for a sub-object, always the parent.
			TreeNode selectedNode = this.treeViewTemplate.SelectedNode;
			if (this.treeViewTemplate.SelectedNode.Tag is long)
			{
				if (selectedNode.PrevNode != null)
				{
					this.treeViewTemplate.SelectedNode = selectedNode.PrevNode;
				}
				else
				{
					this.treeViewTemplate.SelectedNode = selectedNode.Parent;
				}
			}
			else
			{
				if (this.treeViewTemplate.SelectedNode.Tag is int)
				{
					this.treeViewTemplate.SelectedNode = selectedNode.Parent;
				}
			}
			if (selectedNode.Checked)
			{
				this.m_hsetCheckedTemplateNodes.Remove(selectedNode);
			}
			selectedNode.Remove();
			selectedNode = null;
			this.treeViewTemplate.Update();
			// Once a template node is selected, its children are renumbered from 0 and renamed
			// from each name's first character plus the new index, so Tags match the shortened
			// ChildrenIds again. Example: after erasing child 1 of 0, 1, 2, the remaining 0 and 2
			// become 0 and 1.
			if (this.treeViewTemplate.SelectedNode.Tag is long)
			{
				int newIndex = 0;
				foreach (TreeNode treeNode in this.treeViewTemplate.SelectedNode.Nodes)
				{
					treeNode.Tag = newIndex;
					treeNode.Name = string.Concat(new object[]
					{
						treeNode.Name[0],
						newIndex.ToString(McContext.GetCulture())
					});
					newIndex++;
				}
			}
			this.UpdateObjectsTabSet(true);
		}
		/// <summary>
		/// The search runs on timerLibrary's tick, not on each keystroke.
		/// </summary>
		private void textBoxFindTemplate_TextChanged(object sender, EventArgs e)
		{
			this.timerLibrary.Enabled = true;
		}
		/// <summary>
		/// Moves to the previous found result and wraps to the last one. Example: with 3 results at
		/// index 0, it goes to index 2.
		/// </summary>
		private void toolStripButtonBackResult_Click(object sender, EventArgs e)
		{
			if (this.m_listFoundPropTemplates.Count == 0)
			{
				return;
			}
			this.m_idxSelFoundPropTemplate--;
			if (this.m_idxSelFoundPropTemplate < 0)
			{
				this.m_idxSelFoundPropTemplate = this.m_listFoundPropTemplates.Count - 1;
			}
			this.OnTemplateResultButton();
		}
		/// <summary>
		/// Moves to the next found result and wraps to the first one after the last.
		/// </summary>
		private void toolStripButtonNextResult_Click(object sender, EventArgs e)
		{
			if (this.m_listFoundPropTemplates.Count == 0)
			{
				return;
			}
			this.m_idxSelFoundPropTemplate++;
			if (this.m_idxSelFoundPropTemplate >= this.m_listFoundPropTemplates.Count)
			{
				this.m_idxSelFoundPropTemplate = 0;
			}
			this.OnTemplateResultButton();
		}
		/// <summary>
		/// Selects and reveals the current result. The label shows its 1-based position against the
		/// total, such as "2 &lt;IDS_FROM&gt; 5".
		/// </summary>
		private void OnTemplateResultButton()
		{
			this.treeViewLibrary.SelectedNodes.Clear();
			if (this.m_idxSelFoundPropTemplate >= 0 && this.m_idxSelFoundPropTemplate < this.m_listFoundPropTemplates.Count)
			{
				this.treeViewLibrary.SelectedNode = this.m_listFoundPropTemplates[this.m_idxSelFoundPropTemplate];
				this.m_listFoundPropTemplates[this.m_idxSelFoundPropTemplate].EnsureVisible();
			}
			this.treeViewLibrary.Update();
			this.labelFoundResult.Text = (this.m_idxSelFoundPropTemplate + 1).ToString(McContext.GetCulture()) + " " + Resources.IDS_FROM + " " + this.m_listFoundPropTemplates.Count.ToString(McContext.GetCulture());
		}
		private void timerLibrary_Tick(object sender, EventArgs e)
		{
			// The timer is disabled first so each text change leads to at most one search.
			this.timerLibrary.Enabled = false;
			this.HighlightTreeViewItems(this.treeViewLibrary, this.textBoxFindTemplate.Text);
		}
		/// <summary>
		/// Searches the tree with the lower-cased text and stores its FoundNodes as the result
		/// list. It selects the first match and updates the label and navigation buttons. No match
		/// turns the label red with "0 &lt;IDS_FROM&gt; 0" and sets the index to -1. Empty text
		/// clears the search instead. It returns the match count.
		/// </summary>
		private int HighlightTreeViewItems(McTreeViewEx treeView, string sSelText)
		{
			if (treeView == null)
			{
				return 0;
			}
			if (sSelText == string.Empty)
			{
				// Empty text repaints at once, because no search follows.
				this.UnhighlightTreeViewItems(treeView, true);
				return 0;
			}
			this.UnhighlightTreeViewItems(treeView, false);
			treeView.FindNodes(sSelText.ToLowerInvariant());
			this.m_listFoundPropTemplates = treeView.FoundNodes;
			if (this.m_listFoundPropTemplates.Count > 0)
			{
				this.m_idxSelFoundPropTemplate = 0;
				treeView.SelectedNode = this.m_listFoundPropTemplates[0];
				this.m_listFoundPropTemplates[0].EnsureVisible();
				this.labelFoundResult.Text = "1 " + Resources.IDS_FROM + " " + this.m_listFoundPropTemplates.Count.ToString(McContext.GetCulture());
				this.labelFoundResult.BackColor = this.BackColor;
				this.toolStripButtonBackResult.Enabled = true;
				this.toolStripButtonNextResult.Enabled = true;
			}
			else
			{
				this.labelFoundResult.Text = "0 " + Resources.IDS_FROM + " 0";
				this.labelFoundResult.BackColor = Color.Red;
				this.m_idxSelFoundPropTemplate = -1;
				treeView.SelectedNodes = null;
			}
			this.labelFoundResult.Update();
			treeView.Update();
			return this.m_listFoundPropTemplates.Count;
		}
		/// <summary>
		/// Resets the search state: found and selected nodes, the result index, the result list,
		/// and a label showing the total property count. With bUpdateNow it repaints at once. It
		/// returns the tree's top-level node count.
		/// </summary>
		private int UnhighlightTreeViewItems(McTreeViewEx treeView, bool bUpdateNow)
		{
			if (treeView == null)
			{
				return 0;
			}
			treeView.FoundNodes = null;
			treeView.SelectedNodes = null;
			this.labelFoundResult.Text = this.m_nTotalPropCount.ToString(McContext.GetCulture());
			this.labelFoundResult.BackColor = this.BackColor;
			this.toolStripButtonBackResult.Enabled = false;
			this.toolStripButtonNextResult.Enabled = false;
			this.m_idxSelFoundPropTemplate = -1;
			this.m_listFoundPropTemplates.Clear();
			if (bUpdateNow)
			{
				treeView.Update();
				this.labelFoundResult.Update();
			}
			return treeView.Nodes.Count;
		}
	}
}
