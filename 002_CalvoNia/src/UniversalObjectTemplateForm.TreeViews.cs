/*
 * Keeps the check and expand state of the form's template and object trees in step with two sets
 * of checked nodes, m_hsetCheckedObjectNodes and m_hsetCheckedTemplateNodes, and with the
 * registry, where each folder or object node gets a subkey whose empty-named value holds a record
 * such as "c1;e0". SaveTreeState writes that layout, and TreeViewTemplate_LoadState and
 * LoadTreeState read it back, applying it through RestoreNodeState. MouseDown handlers change
 * checks according to m_TaskMode and then enable a timer. Its Tick handler turns the timer off and
 * refreshes the tab pages, the page for the selected node, the toolbar buttons and the marker
 * tree. Sub-object nodes in EditObjects mode are drawn by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using static Pelvira.DataServices.Connection;
using Pelvira.Geometry;
using Pelvira.Units;
using System.Drawing;

namespace CalvoNia
{
	/// <summary>
	/// Параметры создания объекта.
	/// </summary>
	public partial class UniversalObjectTemplateForm : Form
	{
		/// <summary>
		/// Изменяет состояние состояние дерева в ключе реестра.
		/// </summary>
		/// <param name="keyParent">Ключ реестра.</param>
		/// <param name="NodeParent">Корневой элемент дерева, состояние которого требуется сохранить.</param>
		/// <returns>Возвращает true - выполнение без ошибок, false - при ошибке.</returns>
		private bool SaveTreeState(Microsoft.Win32.RegistryKey keyParent, TreeNode NodeParent)
		{
			// A null key or node ends the walk at this level and returns false; the recursive call
			// below passes the child key without a check, so a child key that could not be
			// obtained ends that branch here.
			if (keyParent == null || NodeParent == null)
			{
				return false;
			}

			// Only folder and object children are written. A folder's subkey is named by its
			// display text and an object's by its Tag as hex, so other kinds of nodes at this
			// level leave nothing in the registry.
			foreach (TreeNode ChildNode in NodeParent.Nodes)
			{
                if (ChildNode.Name.StartsWith(m_MgrDbTemplates.FolderNodeSymbol))
				{
					string sName = ChildNode.Text;
					// Example: a checked but collapsed folder gives "c1;e0", and an unchecked
					// expanded one gives "c0;e1".
					string sRecord = string.Format(McContext.GetCulture(), "c{0};e{1}",
												  ChildNode.Checked ? 1 : 0,
												  ChildNode.IsExpanded ? 1 : 0);
					// The folder's record goes into the value with an empty name. Its children are
					// then saved beneath the same subkey, so the registry nesting follows the
					// folder nesting of the tree.
					Microsoft.Win32.RegistryKey keyChild = Main.RegGetSubKey(keyParent, sName, true);
					Main.RegPutKeyValue(keyChild, "", sRecord);
					// The recursion has to run before the key is closed, because it writes into
					// keyChild.
					SaveTreeState(keyChild, ChildNode);
					Main.RegCloseKey(keyChild);
                }
                else if (ChildNode.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
				{
					// Tag has to be a boxed long here, or the cast throws. Example: Tag 255 gives
					// the subkey name "FF". LoadTreeState formats the name the same way, so the
					// two methods must stay identical for a saved state to be found again.
					string sName = string.Format(McContext.GetCulture(), "{0:X}", (long)ChildNode.Tag);
					string sGlobState = string.Format(McContext.GetCulture(), "c{0};e{1}",
													 ChildNode.Checked ? 1 : 0,
													 ChildNode.IsExpanded ? 1 : 0);
                    Microsoft.Win32.RegistryKey keyChild = Main.RegGetSubKey(keyParent, sName, true);
					Main.RegPutKeyValue(keyChild, "", sGlobState);
					// Sub-objects get no subkey of their own. Each is a value inside the object's
					// key, named by its int Tag in decimal.
					foreach (TreeNode subNode in ChildNode.Nodes)
					{
						// Only checked sub-objects are written, and the old value of an unchecked
						// one is deleted; the loader only ever sets checks from these values and
						// leaves the rest as they are.
						if (subNode.Checked)
						{
							string sSubName = string.Format(McContext.GetCulture(), "{0}", (int)subNode.Tag);
							// Only checked sub-objects reach this branch, so the record is always
							// "c1". Example: a checked sub-object with Tag 3 is stored as value
							// "3" = "c1".
							string sSubState = string.Format(McContext.GetCulture(), "c{0}",
															subNode.Checked ? 1 : 0);
							Main.RegPutKeyValue(keyChild, sSubName, sSubState);
						}
						else if (keyChild != null)
						{
							// The second argument, false, makes DeleteValue ignore a value that
							// was never written, so unchecking a sub-object that was never saved
							// does not throw.
							keyChild.DeleteValue(string.Format(McContext.GetCulture(), "{0}", (int)subNode.Tag), false);
						}
					}
					Main.RegCloseKey(keyChild);
				}
			}
			return true;
		}

		/// <summary>
		/// Загружает состояние дерева, хранящееся в ключе реестра, для управляющих деревьев
		/// </summary>
		/// <returns>Возвращает true, если состояние загружено.</returns>
		private bool TreeViewTemplate_LoadState()
		{
            // State is loaded only in EditTemplates mode. In any other mode the tree keeps its
            // current checks and the method returns false.
            if (m_TaskMode != TaskModes.EditTemplates)
            {
				return false;
			}

			string sTemplateFile = McParamManager.GetStringParam(9);
			// Backslashes are replaced because the registry uses them to separate subkeys.
			// Example: "D:\a\b.x" becomes "D::a:b.x", so the whole template path stays a single
			// key name that is appended after sRegistryKeyTemplateTreeName and ":".
			sTemplateFile = sTemplateFile.Replace('\\', ':');
			string sKeyName = sRegistryKeyTemplateTreeName + ":" + sTemplateFile;
            Microsoft.Win32.RegistryKey keyModule = Main.RegGetModuleKey(true);
            // The key is opened with false, the same flag LoadTreeState passes, while
            // SaveTreeState passes true.
            Microsoft.Win32.RegistryKey keyTreeRoot = Main.RegGetSubKey(keyModule, sKeyName, false);

			// Top-level nodes are looked up by their Tag converted to a string. Deeper levels use
			// folder text or hex object ids instead.
			foreach (TreeNode ChildNode in treeViewTemplate.Nodes)
			{
				string sKeySpec = Util.ObjectToString(ChildNode.Tag);
				Microsoft.Win32.RegistryKey keySpecs = Main.RegGetSubKey(keyTreeRoot, sKeySpec, false);
				if (keySpecs == null)
				{
					// A top-level node with no saved key is checked and expanded together with its
					// whole subtree. A template tree that was never saved therefore starts with
					// everything selected.
					RecursiveExpandNodes(ChildNode, true, m_hsetCheckedTemplateNodes);
					continue;
				}
                object sState = Main.RegGetKeyValue(keySpecs, "");
                if (sState == null)
				{
					// The key is closed here because the continue skips the close at the end of
					// the loop body.
					Main.RegCloseKey(keySpecs);
					RecursiveExpandNodes(ChildNode, true, m_hsetCheckedTemplateNodes);
					continue;
				}
				// A value that is not a string leaves this node's own flags untouched, but its
				// children are still loaded from the key.
				if (sState is System.String)
				{
					RestoreNodeState(ChildNode, Util.ObjectToString(sState), m_hsetCheckedTemplateNodes);
				}
				LoadTreeState(keySpecs, ChildNode, m_hsetCheckedTemplateNodes);
				Main.RegCloseKey(keySpecs);
			}
			// Both keys are closed after every top-level node has been handled, the tree root
			// first and then the module key.
			Main.RegCloseKey(keyTreeRoot);
			Main.RegCloseKey(keyModule);
			return true;
		}
        
        /// <summary>
        /// Загружает состояние дерева.
		/// </summary>
		/// <param name="keyParent">Ключ реестра, откуда следует загружать состояние.</param>
		/// <param name="NodeParent">Корневой элемент дерева, состояние которого требуется восстановить.</param>
        /// <param name="hsetCheckedNodes">Множество объектов, состояния которых надо восстановить.</param>
        /// <returns>Возвращает true - выполнение без ошибок, false - при ошибке.</returns>
		private bool LoadTreeState(Microsoft.Win32.RegistryKey keyParent, TreeNode NodeParent, HashSet<TreeNode> hsetCheckedNodes)
		{
			if (keyParent == null || NodeParent == null || hsetCheckedNodes == null)
			{
				return false;
			}

			// Each child is looked up with the same names SaveTreeState writes. A name that does
			// not match sends the node to the fallback, which checks and expands its whole
			// subtree.
			foreach (TreeNode ChildNode in NodeParent.Nodes)
			{
                if (ChildNode.Name.StartsWith(m_MgrDbTemplates.FolderNodeSymbol))
				{
					string sName = ChildNode.Text;
					Microsoft.Win32.RegistryKey keyChild = Main.RegGetSubKey(keyParent, sName, false);
					if (keyChild == null)
					{
						// With no saved key, every node below this folder becomes checked and
						// expanded and is added to hsetCheckedNodes.
						RecursiveExpandNodes(ChildNode, true, hsetCheckedNodes);
						continue;
					}
                    object sState = Main.RegGetKeyValue(keyChild, "");
                    if (sState == null)
					{
						Main.RegCloseKey(keyChild);
						RecursiveExpandNodes(ChildNode, true, hsetCheckedNodes);
						continue;
					}
					if (sState is System.String)
					{
						RestoreNodeState(ChildNode, Util.ObjectToString(sState), hsetCheckedNodes);
					}
					// Recursion reads the folder's children from this folder's subkey, so the key
					// is closed only after the recursion returns.
					LoadTreeState(keyChild, ChildNode, hsetCheckedNodes);
					Main.RegCloseKey(keyChild);
                }
                else if (ChildNode.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
				{
					// The subkey name is the hex long form of Tag, the same form SaveTreeState
					// uses; a Tag that is not a long throws here.
					string sName = string.Format(McContext.GetCulture(), "{0:X}", (long)ChildNode.Tag);
                    Microsoft.Win32.RegistryKey keyChild = Main.RegGetSubKey(keyParent, sName, false);
					if (keyChild == null)
					{
						RecursiveExpandNodes(ChildNode, true, hsetCheckedNodes);
						continue;
					}
                    object sState = Main.RegGetKeyValue(keyChild, "");
                    if (sState == null)
					{
						Main.RegCloseKey(keyChild);
						RecursiveExpandNodes(ChildNode, true, hsetCheckedNodes);
						continue;
					}
					if (sState is System.String)
					{
						RestoreNodeState(ChildNode, Util.ObjectToString(sState), hsetCheckedNodes);
					}
					// Each sub-object is read from a value named by its decimal int Tag. A string
					// record is split on ';', and only a chunk exactly equal to "c1" has any
					// effect: it sets the check and adds the node to the set.
					foreach (TreeNode subNode in ChildNode.Nodes)
					{
						string sSubName = string.Format(McContext.GetCulture(), "{0}", (int)subNode.Tag);
						object sSubState = Main.RegGetKeyValue(keyChild, sSubName);
						if (sSubState is System.String)
						{
							string sRecord = Util.ObjectToString(sSubState);
							string[] sStates = sRecord.Split(new Char[] { ';' });
							foreach (string sChunk in sStates)
							{
								if (sChunk == "c1")
								{
									subNode.Checked = true;
									hsetCheckedNodes.Add(subNode);
								}
							}
						}
					}
					Main.RegCloseKey(keyChild);
				}
			}
			return true;
		}

		/// <summary>
		/// Применяет сохраненные параметры к указанному графическому узлу дерева.
		/// </summary>
		/// <param name="Node">Графический узел дерева.</param>
		/// <param name="sStateCode">Строка с закодированными параметрами.</param>
        /// <param name="hsetCheckedNodes">Множество отмеченных объектов.</param>
        private bool RestoreNodeState(TreeNode Node, string sStateCode, HashSet<TreeNode> hsetCheckedNodes)
		{
			if (Node == null || sStateCode == null || hsetCheckedNodes == null)
			{
				return false;
			}

			// Chunks are applied left to right and compared exactly. Example: "c1;e0" checks the
			// node, adds it to the set and collapses it. Unknown chunks such as "c2" or " e1" are
			// ignored, and in "c1;c0" the later chunk wins.
			string[] sStates = sStateCode.Split(new Char[] { ';' });
			foreach (string sChunk in sStates)
			{
				// Each branch also tests the current flag, so "c1" does not re-add an already
				// checked node and "c0" does not remove a node that is already unchecked.
				if (sChunk == "c1" && !Node.Checked)
				{
					Node.Checked = true;
					hsetCheckedNodes.Add(Node);
				}
				else if (sChunk == "c0" && Node.Checked)
				{
					Node.Checked = false;
					hsetCheckedNodes.Remove(Node);
				}
				else if (sChunk == "e1" && !Node.IsExpanded)
				{
					Node.Expand();
				}
				else if (sChunk == "e0" && Node.IsExpanded)
				{
					Node.Collapse();
				}
			}
			return true;
		}
        
		/// <summary>
		/// Переключает видимость предварительного просмотра шаблона объекта.
		/// </summary>
		/// <param name="sender">Объект, вызвавший метод.</param>
		/// <param name="e">Параметры события.</param>
        private void toolStripButtonTemplatePreview_Click(object sender, EventArgs e)
        {
			// The preview is only the second panel of the split container, so its visibility lives
			// in Panel2Collapsed alone.
			splitContainerTemplate2View.Panel2Collapsed = !splitContainerTemplate2View.Panel2Collapsed;
        }

		/// <summary>
		/// Переключает видимость предварительного просмотра изображения маркера объекта.
		/// </summary>
		/// <param name="sender">Объект, вызвавший метод.</param>
		/// <param name="e">Параметры события.</param>
		private void toolStripButtonMarkerPreviw_Click(object sender, EventArgs e)
        {
			// Flips the marker preview panel the same way the template preview is toggled.
			splitContainerMarker2View.Panel2Collapsed = !splitContainerMarker2View.Panel2Collapsed;
        }

		/// <summary>
		/// Активизирует страницу свойств параметров, задаваемых динамикой указанного объекта.
		/// </summary>
		/// <param name="Node">Узел дерева.</param>
		/// <returns>Возвращает true, если параметры активизированы, иначе - false.</returns>
		private bool ActivateObjectsPage(TreeNode Node)
		{
			if (Node == null)
			{
				return false;
			}
			// An unchecked node never switches the page, even when a page exists for it.
			if (!Node.Checked)
			{
				return false;
			}

			// -1 means no page key was found, and it stays so for node kinds or tag types not
			// handled below.
			int iPage = -1;
            if (Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
            {
				McDynPropObject2 objDynPropParent = null;
				// A sub-object's parent carries either a live McObjectId or an Int64 id that the
				// template manager resolves. Any other tag type leaves the parent null and the
				// page key at -1.
				System.Type typeParentTag = Node.Parent.Tag.GetType();
				if (typeParentTag == typeof(McObjectId))
				{
					McObjectId idParentObject = (McObjectId)Node.Parent.Tag;
					objDynPropParent = idParentObject.GetObject() as McDynPropObject2;
				}
				else if (typeParentTag == typeof(System.Int64))
				{
                    objDynPropParent = m_MgrDbTemplates.GetTemplateObject((long)Node.Parent.Tag) as McDynPropObject2;
				}
				if (objDynPropParent != null)
				{
					int nChild = (int)Node.Tag;
					// The sub-object's Tag is an index into the parent's ChildrenIds. Example:
					// with 3 children, Tag 3 fails this check and the method returns false.
					if (nChild > -1 && nChild < objDynPropParent.DbEntity.ChildrenIds.Count)
					{
						McObjectId idChildObject = objDynPropParent.DbEntity.ChildrenIds[nChild];
						McDynPropObject2 objDynPropChild = idChildObject.GetObject() as McDynPropObject2;
						if (objDynPropChild != null)
						{
							// The child's default class filter serves as the page key that the tab
							// pages' Tags are matched against.
							iPage = objDynPropChild.GetDefaultClassFilter();
						}
					}
				}
			}
            else if (Node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
			{
				McDynPropObject2 objProp = null;
				System.Type typeTag = Node.Tag.GetType();
				if (typeTag == typeof(McObjectId))
				{
					objProp = ((McObjectId)Node.Tag).GetObject() as McDynPropObject2;
				}
				else if (typeTag == typeof(System.Int64))
				{
                    objProp = m_MgrDbTemplates.GetTemplateObject((long)Node.Tag) as McDynPropObject2;
				}
				if (objProp != null)
				{
					iPage = objProp.GetDefaultClassFilter();
				}
			}
            else if (Node.Name.StartsWith(m_MgrDbTemplates.CategoryNodeSymbol))
			{
				// Category nodes hold the page key directly as an int Tag.
				iPage = (int)Node.Tag;
			}

			if (-1 == iPage)
			{
				return false;
			}

			// Each tab page's Tag is cast to int, so every page has to carry a boxed int. The
			// first page whose Tag equals the key is selected.
			for (int iIdx = 0; iIdx < tabControlObjects.TabPages.Count; iIdx++)
			{
				if (iPage == (int)tabControlObjects.TabPages[iIdx].Tag)
				{
					tabControlObjects.SelectedTab = tabControlObjects.TabPages[iIdx];
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Определяет количество всех объектов и количество отмеченных типовых объектов по категориям в указанном множестве отметок объектов.
        /// </summary>
        /// <param name="hsetCheckedNodes">Множество отметок объектов.</param>
        /// <param name="nTotalCheckedCount">Количество всех объектов в множестве отметок.</param>
        /// <param name="nConCheckedCount">Количество типовых объектов раздела Общестроительные конструкции.</param>
        /// <param name="nEquipCheckedCount">Количество типовых объектов раздела Инженерное оборудование.</param>
        /// <param name="nTraceCheckedCount">Количество типовых объектов раздела Технологические трассы.</param>
        /// <returns>Возвращает true при удачном завершении, иначе - false.</returns>
        private bool GetCheckedNodesInfo(HashSet<TreeNode> hsetCheckedNodes, out int nTotalCheckedCount, out int nConCheckedCount, out int nEquipCheckedCount, out int nTraceCheckedCount)
        {
            // The counters are set to zero before the null check, because out parameters must be
            // assigned on every path; a null set yields all zeros and false.
            nTotalCheckedCount = nConCheckedCount = nEquipCheckedCount = nTraceCheckedCount = 0;
            if (hsetCheckedNodes == null)
            {
                return false;
            }

            foreach (TreeNode node in hsetCheckedNodes)
            {
                // Only object nodes are counted; folders, categories and sub-objects in the set
                // are skipped. The total counts every object node, while each of the three
                // counters rises only for objects whose nearest int-tagged ancestor is 820, 822 or
                // 821. An object under any other tag raises the total alone.
                if (node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                {
                    nTotalCheckedCount++;
                    int nParent = GetParentTagInt32(node);
                    if (820 == nParent)
                    {
                        nConCheckedCount++;
                    }
                    else if (822 == nParent)
                    {
                        nEquipCheckedCount++;
                    }
                    else if (821 == nParent)
                    {
                        nTraceCheckedCount++;
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Walks up the ancestors and returns the first Tag that is a boxed int. Long Tags, as on
        /// object nodes, fail the is-int test and are passed over. It returns 0 for a null node or
        /// when no ancestor has an int Tag.
        /// </summary>
        private int GetParentTagInt32(TreeNode node)
        {
            if (node == null)
            {
                return 0;
            }
            if (node.Parent == null)
            {
                return 0;
            }
            if (node.Parent.Tag is int)
            {
                return (int)node.Parent.Tag;
            }
            return GetParentTagInt32(node.Parent);
        }
       
        /// <summary>
        /// Обновляет состояние кнопок на странице типовых объектов в режиме редактирования типовых объектов.
        /// </summary>
        /// <returns>Возвращает true, если состояние кнопок обновлено, иначе - false.</returns>
        private bool UpdateObjectsTabButtons()
        {
            if (TaskModes.EditObjects != m_TaskMode)
            {
                // Outside EditObjects all three object buttons are turned off and false is
                // returned.
                toolStripButtonObjSaveAsTemplate.Enabled = false;
                toolStripButtonSelectObjectGraphics.Enabled = false;
                toolStripButtonEraseObject.Enabled = false;
                return false;
            }

            int nTotalCheckedCount = 0, nConCheckedCount = 0, nEquipCheckedCount = 0, nTraceCheckedCount = 0;
            GetCheckedNodesInfo(m_hsetCheckedObjectNodes,
                out nTotalCheckedCount, out nConCheckedCount, out nEquipCheckedCount, out nTraceCheckedCount);

            // Save-as-template needs exactly one checked object node, counted over all groups.
            toolStripButtonObjSaveAsTemplate.Enabled = (nTotalCheckedCount == 1);
            // && binds tighter than ||, so the button needs no checked object under 821 and
            // checked objects from exactly one of the 820 and 822 groups. Example: con=2, equip=0
            // enables it; con=1, equip=1 or all zero disables it. Objects under other ancestors do
            // not affect the result.
            toolStripButtonSelectObjectGraphics.Enabled = (0 == nTraceCheckedCount) && (nConCheckedCount > 0 && nEquipCheckedCount == 0 || nConCheckedCount == 0 && nEquipCheckedCount > 0);
            return true;
        }

        /// <summary>
        /// Обновляет состояние кнопок на странице типовых объектов в режиме редактирования шаблонов объектов.
        /// </summary>
        /// <returns>Возвращает true - выполнено успешно, false - недоступно.</returns>
        private bool UpdateTemplatesTabButtons()
        {
            // The template button is enabled only in EditTemplates or CreateTemplate, using the
            // same grouping rule as the object page, applied to the template set.
            if (TaskModes.EditTemplates != m_TaskMode && TaskModes.CreateTemplate != m_TaskMode)
            {
                toolStripButtonSelectTemplateGraphics.Enabled = false;
                return false;
            }

            int nTotalCheckedCount = 0, nConCheckedCount = 0, nEquipCheckedCount = 0, nTraceCheckedCount = 0;
            GetCheckedNodesInfo(m_hsetCheckedTemplateNodes,
                out nTotalCheckedCount, out nConCheckedCount, out nEquipCheckedCount, out nTraceCheckedCount);
            toolStripButtonSelectTemplateGraphics.Enabled = (0 == nTraceCheckedCount) && (nConCheckedCount > 0 && nEquipCheckedCount == 0 || nConCheckedCount == 0 && nEquipCheckedCount > 0);
            return true;
        }
     
        /// <summary>
        /// Выполняет выбор графических элементов типового объекта, определенного текущими установками.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры события типа EventArgs.</param>
        private void toolStripButtonSelectObjectGraphics_Click(object sender, EventArgs e)
        {
            // Both select-graphics buttons share one routine, so their behaviour cannot drift
            // apart.
            OnSelectGraphicsClick();
        }

        /// <summary>
        /// Выполняет выбор графических элементов типового объекта, определенного текущими установками.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры события типа EventArgs.</param>
        private void toolStripButtonSelectTemplateGraphics_Click(object sender, EventArgs e)
        {
            OnSelectGraphicsClick();
        }

        /// <summary>
        /// После таймаута доступа к дереву выполняет обновление дерева категорий объектов и активизирует страницу со связанным типом данных.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры события типа EventArgs.</param>
        private void timerTreeviewObject_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first so each tick refreshes only once. The MouseDown handler
            // enables it again, so clicks made before a tick share a single refresh.
            timerTreeviewObject.Enabled = false;
            // The tab set is rebuilt before ActivateObjectsPage runs, so the page search sees the
            // refreshed pages.
            UpdateObjectsTabSet(true);
			if (treeViewObject.SelectedNode != null)
			{
				if (treeViewObject.SelectedNode.Checked)
				{
					ActivateObjectsPage(treeViewObject.SelectedNode);
				}
			}
			UpdateObjectsTabButtons();
			UpdateMarkerTreeView();
		}

        /// <summary>
        /// После таймаута доступа к дереву выполняет обновление дерева шаблонов объектов и активизирует страницу со связанной категорией данных.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры события типа EventArgs.</param>
        private void timerTreeviewTemplate_Tick(object sender, EventArgs e)
        {
            timerTreeviewTemplate.Enabled = false;
            // In the template modes only the tab set is rebuilt. In EditObjects the object
            // managers are updated and the object tree is refreshed before the tab set is rebuilt,
            // with false instead of true.
            if (TaskModes.EditTemplates == m_TaskMode || TaskModes.CreateTemplate == m_TaskMode)
            {
                UpdateObjectsTabSet(true);
            }
            else if (TaskModes.EditObjects == m_TaskMode)
            {
                McObjectManager.UpdateAll();
                UpdateObjectTreeAfterChangeTemplate();
                UpdateObjectsTabSet(false);
            }
            if (treeViewTemplate.SelectedNode != null)
            {
                if (treeViewTemplate.SelectedNode.Checked)
                {
                    ActivateObjectsPage(treeViewTemplate.SelectedNode);
                }
            }
            UpdateTemplatesTabButtons();
            UpdateMarkerTreeView();
        }

        /// <summary>
        /// Реагирует на MouseDown для дерева типовых объектов.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры типа MouseEventArgs.</param>
        private void treeViewObject_MouseDown(object sender, MouseEventArgs e)
        {
            // Checks in the object tree can be changed only in EditObjects mode.
            if (TaskModes.EditObjects != m_TaskMode)
            {
                return;
            }

			TreeViewHitTestInfo info = treeViewObject.HitTest(e.Location);
			if (info == null)
			{
				return;
			}
			if (info.Node == null)
			{
				return;
			}
			// A click on the label or the image only selects the node. Only a click on the state
			// image changes checks.
			if (info.Location == TreeViewHitTestLocations.Label || info.Location == TreeViewHitTestLocations.Image)
			{
				treeViewObject.SelectedNode = info.Node;
			}
            if (info.Location != TreeViewHitTestLocations.StateImage)
            {
                return;
            }

			treeViewObject.BeginUpdate();
            // The new state is the opposite of the state before the click. RecursiveCheckNodes
            // sets Checked only on descendants; for the clicked node itself it only updates the
            // set.
            RecursiveCheckNodes(info.Node, m_hsetCheckedObjectNodes, !info.Node.Checked);
			treeViewObject.EndUpdate();
            // Starts the delayed refresh in timerTreeviewObject_Tick.
            timerTreeviewObject.Enabled = true;
        }

        /// <summary>
        /// Реагирует на MouseDown для дерева шаблонов объектов.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры типа MouseEventArgs.</param>
        private void treeViewTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            TreeViewHitTestInfo info = treeViewTemplate.HitTest(e.Location);
            if (info == null)
            {
                return;
            }
            if (info.Node == null)
            {
                return;
            }
            // In EditObjects, a click on a sub-object's state image selects the node. That click
            // then returns below without changing any check.
            if (info.Location == TreeViewHitTestLocations.Label 
                || info.Location == TreeViewHitTestLocations.Image
                || (info.Location == TreeViewHitTestLocations.StateImage
                    && TaskModes.EditObjects == m_TaskMode && info.Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol)))
            {
                treeViewTemplate.SelectedNode = info.Node;
            }
            if (info.Location != TreeViewHitTestLocations.StateImage)
            {
                return;
            }
            if (TaskModes.EditObjects == m_TaskMode 
                && info.Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
            {
                return;
            }

            treeViewTemplate.BeginUpdate();
            // In EditTemplates the whole subtree is toggled, and then nodes whose element is not
            // editable are unchecked again, so part of the click may be undone.
            if (TaskModes.EditTemplates == m_TaskMode)
            {
                RecursiveCheckNodes(info.Node, m_hsetCheckedTemplateNodes, !info.Node.Checked);
                UncheckReadOnlyTemplateNodes();
            }
            else if (TaskModes.CreateTemplate == m_TaskMode)
            {
                // In CreateTemplate, object and sub-object nodes are toggled one at a time in the
                // set, with no effect on their children.
                if (info.Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
                {
                    // Разрешен выбор направления
                    if (!info.Node.Checked)
                    {
                        m_hsetCheckedTemplateNodes.Add(info.Node);
                    }
                    else
                    {
                        m_hsetCheckedTemplateNodes.Remove(info.Node);
                    }
                }
                else if (info.Node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                {
                    // Разрешен выбор оборудования
                    if (!info.Node.Checked)
                    {
                        m_hsetCheckedTemplateNodes.Add(info.Node);
                    }
                    else
                    {
                        m_hsetCheckedTemplateNodes.Remove(info.Node);
                    }
                }
                else if ((info.Node.Name.StartsWith(m_MgrDbTemplates.CategoryNodeSymbol) 
                    || info.Node.Name.StartsWith(m_MgrDbTemplates.FolderNodeSymbol))
                    && info.Node.Checked)
                {
                    // Запрещено отмечать категории и группы
                    info.Node.Checked = false;
                }
            }
            else if (TaskModes.EditObjects == m_TaskMode)
            {
                // In EditObjects the set holds at most one template object node, because it is
                // cleared before each add below. FirstOrDefault picks that one node.
                TreeNode oldChecked = null;
                if (m_hsetCheckedTemplateNodes.Count > 0)
                {
                    oldChecked = m_hsetCheckedTemplateNodes.FirstOrDefault();
                }
                if(!info.Node.Checked)
                {
                    // Checking an object node unchecks the previous one and clears the set. It
                    // then calls SaveState on each object set before the new template is applied,
                    // so the states are saved before ApplyTemplate changes anything.
                    if (info.Node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                    {
                        if (oldChecked != null)
                        {
                            oldChecked.Checked = false;
                            oldChecked = null;
                        }
                        m_hsetCheckedTemplateNodes.Clear();
                        foreach (McNetObjectsSet set in m_listObjSet)
                        {
                            set.SaveState();
                        }
                        m_hsetCheckedTemplateNodes.Add(info.Node);
                        ApplyTemplate(info.Node);
                    }
                    else
                    {
                        // Nodes that are not objects are set checked here without entering the
                        // set.
                        info.Node.Checked = true;
                    }
                }
                else if (info.Node == oldChecked)
                {
                    foreach (McNetObjectsSet set in m_listObjSet)
                    {
                        set.SaveState();
                    }
                    m_hsetCheckedTemplateNodes.Clear();
                    CancelTemplate();
                }
            }
            treeViewTemplate.EndUpdate();
            // The timer tick later refreshes the tabs, the page, the buttons and the marker tree.
            timerTreeviewTemplate.Enabled = true;
        }

        /// <summary>
        /// Обрабатывает событие проверки состояния отметки объекта дерева.
        /// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
        /// <param name="e">Параметры события типа TreeViewEventArgs.</param>
        private void treeViewTemplate_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (TaskModes.EditTemplates != m_TaskMode)
            {
                return;
            }
            
            if (e.Node.Checked)
            {
                // Only checks turned on by mouse or keyboard are validated. Checks set from code
                // arrive with another TreeViewAction and pass through, and so does the re-entrant
                // event raised by the uncheck below, since the node is then unchecked.
                if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
                {
                    UserRoleType userRole = (UserRoleType)(-1);
                    if(m_MgrDbTemplates.Connection != null)
                    {
                        userRole = m_MgrDbTemplates.Connection.GetUserRole();
                    }
                    // -1 marks a missing connection. That case and the OFF role both skip the
                    // editability test, so the check stays.
                    if (UserRoleType.OFF == userRole || -1 == (int)userRole)
                    {
                        return;
                    }
                    if (e.Node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                    {
                        Element element = m_MgrDbTemplates.GetNodeElement(e.Node);
                        if (element == null || !element.IsEditable())
                        {
                            // The node is removed from the set as well as unchecked, so the set
                            // and the Checked flags stay in step.
                            m_hsetCheckedTemplateNodes.Remove(e.Node);
                            e.Node.Checked = false;
                            return;
                        }
                    }
                    else if (e.Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
                    {
                        // A sub-object is judged by its parent object's element.
                        Element elementParent = m_MgrDbTemplates.GetNodeElement(e.Node.Parent);
                        if (elementParent == null || !elementParent.IsEditable())
                        {
                            m_hsetCheckedTemplateNodes.Remove(e.Node);
                            e.Node.Checked = false;
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Снимает отметки с узлов, которые определены только для чтения.
        /// </summary>
        /// <returns>Возвращает количество элементов, с которых сняли отметки.</returns>
        private int UncheckReadOnlyTemplateNodes()
        {
            if (TaskModes.EditTemplates != m_TaskMode)
            {
                return 0;
            }

            UserRoleType userRole = (UserRoleType)(-1);
            if (m_MgrDbTemplates.Connection != null)
            {
                userRole = m_MgrDbTemplates.Connection.GetUserRole();
            }
            if (UserRoleType.OFF == userRole || -1 == (int)userRole)
            {
                return 0;
            }
            // Nodes are first collected in a separate set, because m_hsetCheckedTemplateNodes
            // cannot be changed while it is being enumerated.
            HashSet<TreeNode> hsetTemp = new HashSet<TreeNode>();
            foreach (TreeNode node in m_hsetCheckedTemplateNodes)
            {
                if (node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                {
                    Element element = m_MgrDbTemplates.GetNodeElement(node);
                    if (element == null || !element.IsEditable())
                    {
                        hsetTemp.Add(node);
                    }
                }
                else if (node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
                {
                    Element element = m_MgrDbTemplates.GetNodeElement(node.Parent);
                    if (element == null || !element.IsEditable())
                    {
                        hsetTemp.Add(node);
                        // A checked parent of a read-only sub-object is unchecked as well.
                        if (node.Parent.Checked)
                        {
                            hsetTemp.Add(node.Parent);
                        }
                    }
                }

            }
            foreach (TreeNode node in hsetTemp)
            {
                node.Checked = false;
                m_hsetCheckedTemplateNodes.Remove(node);
            }
            // The count is of distinct nodes. Example: two sub-objects under a checked read-only
            // object add the parent several times, but the result is 3.
            return hsetTemp.Count;
        }

		/// <summary>
		/// Отмечает или снимает отметки со всех дочерних элементов.
		/// </summary>
        /// <param name="Node">Узел дерева, у которого следует проверять или снимать отметки.</param>
        /// <param name="hsetCheckedNodes">Множество отмеченных узлов.</param>
		/// <param name="bCheck">Новое состояние отметки.</param>
		/// <returns>Возвращает True, если дочерние узлы обработаны, False - при ошибке.</returns>
        private bool RecursiveCheckNodes(TreeNode Node, HashSet<TreeNode> hsetCheckedNodes, bool bCheck)
		{
			if (Node == null || hsetCheckedNodes == null)
			{
				return false;
			}

			// The starting node is only added to or removed from the set; its Checked flag is left
			// as it is. Every descendant gets both its flag and its set entry changed. Example: a
			// node with two children, each with one child, puts 5 nodes in the set.
			if (bCheck)
			{
                hsetCheckedNodes.Add(Node);
				foreach (TreeNode child in Node.Nodes)
				{
                    hsetCheckedNodes.Add(child);
					child.Checked = true;
					RecursiveCheckNodes(child, hsetCheckedNodes, bCheck);
				}
			}
			else
			{
                hsetCheckedNodes.Remove(Node);
				foreach (TreeNode child in Node.Nodes)
				{
                    hsetCheckedNodes.Remove(child);
					child.Checked = false;
					RecursiveCheckNodes(child, hsetCheckedNodes, bCheck);
				}
			}
			return true;
		}

		/// <summary>
		/// Проверяет или снимает отметки выбора, раскрывает или закрывает указанный узел и все его дочерние элементы.
		/// </summary>
        /// <param name="Node">Проверяемый узел.</param>
		/// <param name="bCheck">True - проверять, False - снимать.</param>
        /// <param name="hsetCheckedNodes">Множество проверенных узлов.</param>
		/// <returns>Возвращает True, если дочерние узлы обработаны, False - при ошибке.</returns>
        private bool RecursiveExpandNodes(TreeNode Node, bool bCheck, HashSet<TreeNode> hsetCheckedNodes)
		{
			if (Node == null || hsetCheckedNodes == null)
			{
				return false;
			}

			// Unlike RecursiveCheckNodes, this method sets the starting node's Checked flag too
			// and expands every node in the subtree. Each child is also handled again as the root
			// of the recursive call, which gives the same result.
			Node.Checked = bCheck;
            if(bCheck)
            {
                hsetCheckedNodes.Add(Node);
            }
            else
            {
                hsetCheckedNodes.Remove(Node);
            }
			Node.Expand();

			foreach (TreeNode child in Node.Nodes)
			{
				child.Expand();
				child.Checked = bCheck;
                if (bCheck)
                {
                    hsetCheckedNodes.Add(child);
                }
                else
                {
                    hsetCheckedNodes.Remove(child);
                }
				RecursiveExpandNodes(child, bCheck, hsetCheckedNodes);
			}
			return true;
		}

		/// <summary>
		/// Впрваляет внешний вид узла дерева режима редактирования типовых объектов.
		/// </summary>
        /// <param name="sender">Объект, вызвавший данный обработчик.</param>
		/// <param name="e">Параметры события.</param>
        private void treeViewTemplate_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// Only sub-object nodes in EditObjects mode are drawn by hand; all other nodes use the
			// default drawing.
			if (m_TaskMode != TaskModes.EditObjects
                || !e.Node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
			{
				e.DrawDefault = true;
				return;
			}
			e.DrawDefault = false;

			// Example: at Level 2, iXInc is 48 and the text starts 80 px right of e.Bounds.X. The
			// vertical lines are at 30 and 46, the horizontal line runs from 46 to 58 and the
			// image sits at 60. No check box is drawn.
			int iXInc = 16 * (e.Node.Level + 1);
			int iXIndent = iXInc + 32;
			SizeF sizeText = e.Graphics.MeasureString(e.Node.Text, treeViewTemplate.Font);
			// Background
			e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
			// Selection
			if (e.Node.IsSelected)
			{
				Rectangle rect = e.Bounds;
				rect.X += iXIndent;
				// The highlight covers only the measured width of the text, not the full row.
				rect.Width = (int)sizeText.Width;
				e.Graphics.FillRectangle(SystemBrushes.Highlight, rect);
			}
			//Lines
			Point rectBegin = e.Bounds.Location;
			rectBegin.X += iXInc;
			Pen penDots = new Pen(SystemBrushes.GrayText);
			penDots.DashStyle = DashStyle.Dot;
			Point sPointL1 = rectBegin;
			sPointL1.X -= 18;
			sPointL1.Y = e.Bounds.Top;
			Point sPointL2 = sPointL1;
			sPointL2.Y = e.Bounds.Bottom;
			e.Graphics.DrawLine(penDots, sPointL1, sPointL2);
			// If the next sibling is also a sub-object, the line runs to the bottom of the row and
			// continues into that row. Otherwise it stops at mid-height and closes the branch.
			bool bNextSiblings = (e.Node.NextNode != null && e.Node.NextNode.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol));
			sPointL1.X += 16;
			sPointL2.X += 16;
			sPointL1.Y = e.Bounds.Top;
			if (bNextSiblings)
			{
				sPointL2.Y = e.Bounds.Bottom;
			}
			else
			{
				sPointL2.Y = sPointL1.Y + e.Bounds.Height / 2;
			}
			e.Graphics.DrawLine(penDots, sPointL1, sPointL2);
			sPointL1.Y = sPointL1.Y + e.Bounds.Height / 2;
			sPointL2.Y = sPointL1.Y;
			sPointL2.X += 12;
			e.Graphics.DrawLine(penDots, sPointL1, sPointL2);
			// Image
			Point pointImg = e.Bounds.Location;
			pointImg.X += iXInc + 12;
            if (treeViewTemplate.ImageList != null)
            {
                // ImageList.Draw gets e.Node.ImageIndex; with no ImageList set, the image is
                // skipped.
                treeViewTemplate.ImageList.Draw(e.Graphics, pointImg, e.Node.ImageIndex);
            }

			// Text
			Brush brush = null;
			if (e.Node.IsSelected)
			{
				brush = SystemBrushes.HighlightText;
			}
			else
			{
				brush = SystemBrushes.ControlText;
			}
			Point pointText = e.Bounds.Location;
			pointText.X += iXIndent;
			e.Graphics.DrawString(e.Node.Text, treeViewTemplate.Font, brush, pointText);
		}

        private void toolStripButtonEditLibrary_Click(object sender, EventArgs e)
        {
            DynPropLibraryForm dlgLibary = new DynPropLibraryForm();
            DialogResult eRes = DialogResult.None;
            // The dialog is shown only when HideModalForm returns true. RestoreModalForm runs
            // either way, and eRes stays None, so nothing is reloaded.
            if (Main.HideModalForm(this))
            {
                eRes = dlgLibary.ShowDialog(this);
            }
            Main.RestoreModalForm(this);
            if (DialogResult.OK == eRes)
            {
                XTool tool = new XTool();
                // After OK, the library XML and the system records are rebuilt and the property
                // tree is reinitialised. The library timer is started again only when the search
                // box holds text.
                Main.XLibrary = tool.InitLibraryXml(Main.LibraryData);
                Main.XRecords = tool.InitSystemRecordsXml();
                InitLibraryPropTree();
                if (this.textBoxFindTemplate.Text.Length > 0)
                {
                    this.timerLibrary.Start();
                }
            }
        }

	}
}
