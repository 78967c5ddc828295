/*
 * Runs the dialog's lifecycle and toolbar events in three task modes: creating a template, editing
 * templates and editing drawing objects. Load starts an undo record, sets up icons and timers,
 * fills the object, template, marker and library trees and then calls OnStartTask. FormClosed
 * calls OnStopTask, which writes or discards the session's changes according to DialogResult, then
 * frees image lists, painters and object sets, and undoes the undo record unless the result is OK.
 * The methods share m_TaskMode, m_listInputObjects, m_listTemplateObjects, m_MgrDbTemplates and
 * the sets of checked tree nodes. Order matters in Load: InitDbTemplateTree can replace
 * m_listInputObjects, so the window handle is handed to the objects only after all trees are
 * built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DataServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Constants;
using Pelvira.AplicationServices;
using McObjectManager = Pelvira.DatabaseServices.McObjectManager;

using McUnits;

using Renlelia;
using Renlelia.GUI.Controls.McsPropertyGrid;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace CalvoNia
{
	public partial class UniversalObjectTemplateForm: Form
	{
		#region === Обработка состояний
		/// <summary>
		/// Commits or rolls back the session by DialogResult and mode, then drops per-session data;
		/// FormClosed calls it while the lists and trees still hold their contents.
		/// </summary>
		private void OnStopTask()
		{
			// The template tree state is saved in EditTemplates mode whatever the dialog result
			// is.
			if (TaskModes.EditTemplates == m_TaskMode) {
				TreeViewTemplate_SaveState();
			}

			if (DialogResult == DialogResult.OK) {
				if (TaskModes.CreateTemplate == m_TaskMode || TaskModes.EditTemplates == m_TaskMode) {
					// Each template object is written back to its database element only when it
					// changed after the element's stored time. Null entries and templates with no
					// element are skipped.
					List<McEntity> TemplateObjects = m_MgrDbTemplates.TemplateObjects;
					foreach (McDynPropObject2 entity in TemplateObjects) {
						if (null == entity) {
							continue;
						}
						Element elem = m_MgrDbTemplates.GetTemplateElement(entity.TemplateUId);
						if (null == elem) {
							continue;
						}
						System.DateTime elementTime = m_MgrDbTemplates.GetTemplateCreationTime(entity.TemplateUId);
						// Compare is above zero only when the object is strictly newer. For
						// example, an object modified at 10:05 against an element time of 10:00 is
						// saved, while equal times are not.
						if (DateTime.Compare(entity.LastModifyTime, elementTime) > 0)	// Запись выполняется только при необходимости!
							entity.Save2Element(m_MgrDbTemplates.Connection, elem, false);
					}
				}

				if (TaskModes.EditObjects == m_TaskMode) {
					// For every edited object, the template is registered as last used and stale
					// marker objects are erased. The object's sub-objects are then rebuilt and its
					// ID is queued in Main.Objects4RebuildMarkers.
					foreach (McDynPropObject2 obj in m_listInputObjects) {
						obj.RegSaveTemplateAsLast();
                        
						// Удаление физических абонентов/спускных ответвлений более не существующих у объекта.
						Dictionary<long, McObjectId> idmap = null;
						if (m_mapInputObjMarkers.TryGetValue(obj.ID, out idmap)) {
							foreach (KeyValuePair<long, McObjectId> kvp in idmap) {
								// m_mapInputObjMarkers holds, per object ID, the marker keys and
								// drawing IDs recorded earlier. Ids that are null are kept, and
								// only keys missing from obj.Markers now are erased. For example,
								// if keys 1 and 2 were recorded and Markers now holds only 1, the
								// id stored under 2 is erased.
								if (false == kvp.Value.IsNull && false == obj.Markers.ContainsKey(kvp.Key)) {
									McObjectManager.Erase(kvp.Value);
								}
							}
						}

						obj.RebuildSubObjects();
						Main.Objects4RebuildMarkers.Add(obj.ID);
					}
					// Runs once, after all edited objects have been processed.
					McObjectManager.UpdateAll();	// Без этого иногда бывает сбой опосля.
				}
			} else if (TaskModes.CreateTemplate == m_TaskMode) {
				// Отмена создания - удаление записей созданных шаблонов.
				List<McEntity> createdObjects = m_MgrDbTemplates.TemplateObjects;
				// On cancel in CreateTemplate mode, the database element of each created template
				// is deleted and Update is called on it. Null objects and missing elements are
				// skipped.
				foreach (McDynPropObject2 entity in createdObjects) {
					if (null == entity) {
						continue;
					}
					Element elem = m_MgrDbTemplates.GetTemplateElement(entity.TemplateUId);
					if (null == elem) {
						continue;
					}
					elem.Delete();
					elem.Update();
					elem = null;
				}
			}

			// Virtual sub-objects are cleared for every mode and result.
			ClearVirtualSubObjects();
			if (TaskModes.CreateTemplate == m_TaskMode) {
				// In this mode InitDbTemplateTree put the single loaded template object into
				// m_listInputObjects. When exactly one object is there it is removed from the
				// container, and the list is cleared in any case.
				if (1 == m_listInputObjects.Count) {
					McObjectManager.RemoveFromContainer(m_listInputObjects[0].ID);
				}
				m_listInputObjects.Clear();
			}
			m_mapInputObjMarkers.Clear();
			// The marker map and the temporary child ids are reset in every mode, so the next
			// session starts empty.
			Main.NetSwitcher.ActiveManager.MgrPhys.RemoveAllChildrenTempIds();

			if (TaskModes.EditObjects == m_TaskMode) {
				// Link information is released only in EditObjects mode, the only mode whose
				// edited objects live in the drawing.
				Main.NetSwitcher.ActiveManager.MgrScheme.adUnInitLinksInformation();
			}
		}

		/// <summary>
		/// Очистка виртуальных подобъектов нижней панели.
		/// </summary>
		private void ClearVirtualSubObjects()
		{
			// An empty list returns at once.
			if (0 == m_listVirtualSubObjects.Count) {
				return;
			}
			foreach (McDynPropObject2 obj in m_listVirtualSubObjects) {
				// Only objects whose entity has no document are removed from the container. The
				// list is still cleared for all of them.
				if (obj.DbEntity.DocumentID.IsNull) {
					McObjectManager.RemoveFromContainer(obj.ID);
				}
			}
			m_listVirtualSubObjects.Clear();
		}
		#endregion

		#region === Обработка событий.
		private void UniversalObjectTemplateForm_Load(object sender, EventArgs e)
		{
			// If the task is invalid, no setup runs. FormClosed makes the same check and skips its
			// cleanup too.
			if (false == IsValidTask()) {
				return;
			}
			splitContainerProp.Panel2MinSize = 270; // Для свойств.
			// The flag stays false during the whole setup below and is set true only after
			// OnStartTask, so node checking done while the trees are filled runs with simulation
			// off.
			m_bEnableSimulateCheckAfterSelect = false;	// Отключение симуляции.

			// Recording starts before any change. FormClosed undoes this record unless the result
			// is OK, and then stops it.
			m_Undo.Start(); // Запись в UNDO;
			// Resets the result so that only the OK, Cancel or options handlers decide what
			// OnStopTask and FormClosed see.
			DialogResult = DialogResult.None;

			// Иконки.
			//
			InitIcons();

			timerTreeviewObject.Enabled = false;
			timerTreeviewTemplate.Enabled = false;
			// Both tree timers start stopped, with a 100 ms interval.
			timerTreeviewObject.Interval = 100;
			timerTreeviewTemplate.Interval = 100;

			// InitObjectTree fills nodes only in EditObjects mode. InitDbTemplateTree rebuilds the
			// template list and, in template modes, the input list, so it must run before the
			// handle update and OnStartTask.
			InitObjectTree();
			InitDbTemplateTree();
            InitDbMarkerTree();
			InitLibraryPropTree();

			// Every input object and its direct children get this form's handle. FormClosed sets
			// them back to IntPtr.Zero.
			UpdateObjectsHandle(m_listInputObjects, this.Handle);
			OnStartTask();

			m_bEnableSimulateCheckAfterSelect = true;	// Включение симуляции.
		}

		private void onPreLoad(object sender, EventArgs e)
		{
			// Each tab is selected in turn before its painter is set up, and the Templates tab is
			// left selected at the end.
			tabControlTemplatesMarkers.SelectedTab = tabPageTemplates;	// Для инициализации Painterа
			InitPainterTemplate();

			tabControlTemplatesMarkers.SelectedTab = tabPageMarkers;
			InitPainterLabel();

			tabControlTemplatesMarkers.SelectedTab = tabPageTemplates;

			// Если первый запуск и нет настроек - сворачиваем все панели
			if (m_bFirstRun) {
				// On a first run with no saved layout, all three side panels start collapsed.
				splitContainerProp.Panel2Collapsed = true;
				splitContainerTemplate2View.Panel2Collapsed = true;
				splitContainerMarker2View.Panel2Collapsed = true;
			}
		}

		private void onPostLoad(object sender, EventArgs e)
		{
			// Кнопки переключения панелей шаблонов и маркеров...
			//
			if (splitContainerProp.Panel2Collapsed && toolStripButtonLibrary.Checked) {
				// Each toggle button left checked over a collapsed panel is unchecked. An expanded
				// panel with an unchecked button is left as it is.
				toolStripButtonLibrary.CheckState = CheckState.Unchecked;
				toolStripButtonLibrary.Checked = false;
			}

			if (splitContainerTemplate2View.Panel2Collapsed && toolStripButtonTemplatePreview.Checked) {
				toolStripButtonTemplatePreview.CheckState = CheckState.Unchecked;
				toolStripButtonTemplatePreview.Checked = false;
			}

			if (splitContainerMarker2View.Panel2Collapsed && toolStripButtonMarkerPreview.Checked) {
				toolStripButtonMarkerPreview.CheckState = CheckState.Unchecked;
				toolStripButtonMarkerPreview.Checked = false;
			}
		}

		/// <summary>
		/// Изменить хэндл в объектах.
		/// </summary>
		private bool UpdateObjectsHandle(ICollection<McDynPropObject2> objects, IntPtr handle)
		{
			// A null collection returns false. Any other collection, even an empty one, returns
			// true.
			if (null == objects) {
				return false;
			}
			foreach (McDynPropObject2 obj in objects) {
				UpdateObjectHandle(obj, handle);
			}
			return true;
		}

		/// <summary>
		/// Изменить хэндл в объектах (у подобъектов элемента тоже).
		/// </summary>
		private bool UpdateObjectHandle(McDynPropObject2 obj, IntPtr handle)
		{
			if (null == obj) {
				return false;
			}

			// The handle is set on the object and on each direct child in ChildrenIds that
			// resolves to McDynPropObject2. Deeper descendants and children of other types are not
			// touched.
			obj.Handle = handle;
			foreach (McObjectId id in obj.DbEntity.ChildrenIds) {
				McDynPropObject2 _obj = id.GetObject() as McDynPropObject2;
				if (null != _obj) {
					_obj.Handle = handle;
				}
			}
			return true;
		}
		#endregion

		#region === доступные

		/// <summary>
		/// Иконки.
		/// </summary>
		private void InitIcons()
		{
			// Главная иконка окна.
			Icon = McContext.MainIcon;
			// Заполнение ImageList для стенд2тулбаров.
			toolStripBottom.ImageList = McContext.CommonImageList;
			// These numbers are positions in McContext.CommonImageList, assigned just above.
			// Buttons that share a picture use the same index, such as 584 for both erase buttons.
			this.toolStripButtonHelp.ImageIndex = 0;
			this.toolStripButtonOptions.ImageIndex = 72;
			this.toolStripButtonLibrary.ImageIndex = 343;

			toolStripFind.ImageList = McContext.CommonImageList;
			this.toolStripButtonBackResult.ImageIndex = 258;
			this.toolStripButtonNextResult.ImageIndex = 259;
			this.toolStripButtonEditLibrary.ImageIndex = 101;

			toolStripTemplateTop.ImageList = McContext.CommonImageList;
			this.toolStripButtonNewTemplate.ImageIndex = 2;
			this.toolStripButtonEraseTemplate.ImageIndex = 584;
			this.toolStripButtonSelectTemplateGraphics.ImageIndex = 163;
			this.toolStripButtonTemplatePreview.ImageIndex = 24;

			toolStripObjectTop.ImageList = McContext.CommonImageList;
			this.toolStripButtonObjSaveAsTemplate.ImageIndex = 165;
			this.toolStripButtonSelectObjectGraphics.ImageIndex = 163;
			this.toolStripButtonEraseObject.ImageIndex = 584;

			toolStripMarkerTop.ImageList = McContext.CommonImageList;
			this.toolStripButtonMarkerPreview.ImageIndex = 24;

			propertyGridConnector.ImageList = McContext.CommonImageList;
			propertyGridTrace.ImageList = McContext.CommonImageList;
			propertyGridEquipment.ImageList = McContext.CommonImageList;

			treeViewLibrary.ImageList = McContext.CommonImageList;
			treeViewTemplate.ImageList = McContext.CommonImageList;
			treeViewObject.ImageList = McContext.CommonImageList;
			treeViewMarker.ImageList = McContext.CommonImageList;
		}

		private void UniversalObjectTemplateForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (false == IsValidTask()) {
				return;
			}

			// OnStopTask runs first, while the lists, trees and painters still exist and the undo
			// record is still open.
			OnStopTask();

			// Ресурсы.
			//
			Icon = null;
			toolStripBottom.ImageList = null;
			toolStripFind.ImageList = null;
			toolStripTemplateTop.ImageList = null;
			propertyGridConnector.ImageList = null;
			propertyGridTrace.ImageList = null;
			propertyGridEquipment.ImageList = null;

			treeViewLibrary.Nodes.Clear();
			treeViewTemplate.Nodes.Clear();
			treeViewObject.Nodes.Clear();
			treeViewMarker.Nodes.Clear();

			treeViewLibrary.ImageList = null;
			treeViewTemplate.ImageList = null;
			treeViewObject.ImageList = null;
			treeViewMarker.ImageList = null;

            // Painters are emptied and redrawn before their references are dropped.
            if (null != m_painterTemplate) {
                m_painterTemplate.RemoveAll();
                m_painterTemplate.Update();
            }
            if (null != m_painterMarker) {
                m_painterMarker.RemoveAll();
                m_painterMarker.Update();
            }

            m_painterTemplate = null;
			m_painterMarker = null;

			// Each object set is disposed, null entries are skipped, and then the set and tab-page
			// lists are emptied.
			foreach (McNetObjectsSet set in m_listObjSet) {
				if (null != set) {
					set.Dispose();
				}
			}
			m_listObjSet.Clear();
			m_listObjTabPages.Clear();

			UpdateObjectsHandle(m_listInputObjects, IntPtr.Zero);

			// Any result other than OK, including closing from the options check, rolls back
			// everything recorded since m_Undo.Start in Load.
			if (DialogResult != DialogResult.OK) {
				m_Undo.Undo(); // Отработка UNDO.
			}

			m_Undo.Stop(); // Запись UNDO.
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			// The result is set before Close, because FormClosed and OnStopTask read it.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void UniversalObjectTemplateForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// The event is marked handled, and the same topic choice as the Help button is used.
			hlpevent.Handled = true;
			toolStripButtonHelp_Click(null, null);
		}

		/// <summary>
		/// Вызов справки по диалогу.
		/// </summary>
		private void toolStripButtonHelp_Click(object sender, EventArgs e)
		{
			// The help topic depends on the task mode. Any mode not listed falls to the last
			// branch.
			if (TaskModes.CreateTemplate == m_TaskMode) {
				McContext.CallHelp("MCS_HELP_ENGINEER_NETS_CREATE_TEMPLATE", IntPtr.Zero);
			} else if (TaskModes.EditObjects == m_TaskMode) {
				McContext.CallHelp("MCS_HELP_ENGINEER_NETS_EDIT_OBJECTS", IntPtr.Zero);
			} else if (TaskModes.EditTemplates == m_TaskMode) {
				McContext.CallHelp("MCS_HELP_ENGINEER_NETS_EDIT_TEMPLATES", IntPtr.Zero);
			} else {
				McContext.CallHelp(string.Empty, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Вызов диалога настроек.
		/// </summary>
		private void toolStripButtonOptions_Click(object sender, EventArgs e)
		{
			// The library path and time are captured before the options dialog. If either of them
			// differs afterwards, the dialog is cancelled and closed, and FormClosed then undoes
			// the session. For example, the same path with a newer time still closes it.
			DateTime oldLibDataTime = Main.LibraryData.Time;
			string oldLibDataPath = Main.LibraryData.PathDb;
			McParamManager.CallOptions("32000", this);
			// После OPTIONS проверить изменилась ли библиотека?! Если да, то закроем диалог с соотв. флагом.
			if (oldLibDataPath.CompareTo(Main.LibraryData.PathDb) != 0 || oldLibDataTime.CompareTo(Main.LibraryData.Time) != 0) {
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
			return;
		}

		/// <summary>
		/// Сохранение объекта в шаблон с выбором имени.
		/// </summary>
		private void toolStripButtonSaveAsTemplate_Click(object sender, EventArgs e)
		{
			// Одиночное сохранение как-никак!
			//
			List<McDynPropObject2> objects = GetCheckedObjects();
			// Only exactly one checked object is saved. A null list, no objects or several objects
			// all return silently.
			if (null == objects) {
				return;
			}
			if (1 != objects.Count) {
				return;
			}
			McDynPropObject2 obj = objects[0];
			if (null == obj) {
				return;
			}

			// The object's default class filter picks the type name and database folder shown in
			// the path prompt. A null element ends the method with nothing changed.
			int nDefaultFilter = obj.GetDefaultClassFilter();
			string typeName = McDynPropObject2.GetObjectLocalName(nDefaultFilter);
			string columnName = McDynPropObject2.GetDbFolder4Template(nDefaultFilter);
			Element elem = m_MgrDbTemplates.AskTemplatePath(null, typeName, columnName);
			if (null == elem) {
				return;
			}
			// The chosen element's data type is forced to the object's filter, so the element is
			// filed under the object's class.
			if (nDefaultFilter != elem.DataType) {
				elem.DataType = nDefaultFilter;
				elem.Update();
			}

			// Any earlier template binding is cleared before saving, and the object takes the
			// chosen element's name as its custom name.
			if (0 != obj.TemplateUId) {
				obj.TemplateUId = 0;
				obj.TemplateName = string.Empty;
			}
			obj.CustomName = elem.Name;

			// On success the manager is reset and the template tree reloaded. The checked set then
			// holds only the new template's node, found by the object's TemplateUId after the
			// save, which is selected and previewed before the property grid is refreshed.
			if (obj.Save2Element(m_MgrDbTemplates.Connection, elem, true)) {
				m_MgrDbTemplates.Uninit();
				InitDbTemplateTree();

				m_hsetCheckedTemplateNodes.Clear();
				TreeNode node = m_MgrDbTemplates.GetTemplateNode(obj.TemplateUId);
				if (null != node) {
					node.Checked = true;
					m_hsetCheckedTemplateNodes.Add(node);
					treeViewTemplate.SelectedNode = node;
					treeViewTemplate.Update();
					UpdatePainterTemplatePicture(node);
				}
				m_ObjSetActive.UpdateObjectPropGrid();
			}
			else {
				// On failure a message is shown and the trees are left as they were.
				MessageBox.Show(Properties.Resources.IDS_TEMPLATE_SAVING_FAILED);
			}
		}

		/// <summary>
		/// Отвязка шаблона/объекта.
		/// </summary>
		private void CancelTemplate()
		{
			// Unbinding works only in EditObjects mode.
			if (TaskModes.EditObjects != m_TaskMode) {
				return;
			}
			List<McDynPropObject2> objects = GetCheckedObjects();
			foreach (McDynPropObject2 obj in objects) {
				// Each checked object loses its template id and name, its template graphics for
				// connector and equipment kinds, its custom and system properties, its taken data
				// and its child objects.
				obj.TemplateUId = 0;
				obj.TemplateName = string.Empty;
				if (obj is McConnectorObj2) {
					(obj as McConnectorObj2).TemplateGraphics = new List<EntityGeometry>();
				} else if (obj is McEquipmentObj2) {
					(obj as McEquipmentObj2).TemplateGraphics = new List<EntityGeometry>();
				}
				obj.RemoveCustomProperties();
				obj.RemoveSystemProperties();
				obj.ClearTakeData();
				obj.EraseChildrenDynPropObjects();
			}
			// A null node clears the template preview.
			UpdatePainterTemplatePicture(null);
		}

		private void OnSelectGraphicsClick()
		{
			// Проверка наличия графики в скрипте при выборах из диалога.
			//
			bool bResult = false;
			bool bGraphicsInScript = false;
			// SelectGraphics runs only if the form could be hidden. The form is restored in either
			// case.
			if (Main.HideModalForm(this)) {
				bResult = SelectGraphics(out bGraphicsInScript);
			}
			Main.RestoreModalForm(this);
			// After a successful pick, EditObjects refreshes the object tree texts. Other modes
			// refresh the template tree and preview the selected template, or its parent when a
			// sub-object node (name starting with SubObjectNodeSymbol) is selected. Object tabs
			// are rebuilt in all modes.
			if (bResult) {
				if (TaskModes.EditObjects == m_TaskMode) {
					UpdateObjectTreeAfterChangeTemplate();

				} else {
					UpdateDbTemplateTreeAfterChangeTemplate();
					if (null != treeViewTemplate.SelectedNode) {
						if (true == treeViewTemplate.SelectedNode.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol)) {
							UpdatePainterTemplatePicture(treeViewTemplate.SelectedNode.Parent);
						} else {
							UpdatePainterTemplatePicture(treeViewTemplate.SelectedNode);
						}
					}
				}
				UpdateObjectsTabSet(true);
			}
		}

		/// <summary>
		/// Переключение панели свойств выбранных объектов.
		/// </summary>
		private void toolStripButtonLibrary_Click(object sender, EventArgs e)
		{
			// Panel1 of splitContainerTemplate2Prop is fixed for the duration of the toggle, so
			// the resize keeps its first panel's size. The previous setting is then restored.
			FixedPanel fp1 = splitContainerTemplate2Prop.FixedPanel;
			bool bChanged = !(FixedPanel.Panel1 == fp1);
			if (bChanged) {
				splitContainerTemplate2Prop.FixedPanel = FixedPanel.Panel1;
			}

			splitContainerProp.Panel2Collapsed = !splitContainerProp.Panel2Collapsed;

			if (bChanged) {
				splitContainerTemplate2Prop.FixedPanel = fp1; // Восстановление фиксированной панели.
			}

			// Если нет настроек, задаются в процентном отношении от текущего размера окна слияния свойств объекта и библиотеки.
			if (!splitContainerProp.Panel2Collapsed) {
				// A first panel shrunk to its minimum size means no saved layout, so the splitter
				// goes to two thirds of the client width. For example, 1000 × 2 / 3 = 666 in
				// integer arithmetic.
				if (splitContainerProp.Panel1.Bounds.Width == splitContainerProp.Panel1MinSize) {
					splitContainerProp.SplitterDistance = (ClientSize.Width * 2) / 3;
				}
			}
		}

		/// <summary>
		///	Удаление выбранных свойств из объектов.
		/// </summary>
		private void toolStripButtonEraseSelectedProp_Click(object sender, EventArgs e)
		{
			// With no active object set nothing happens.
			if (null == m_ObjSetActive) {
				return;
			}

			int nCounter = 0;
			foreach (McDynPropObject2 obj in m_ObjSetActive.Objects) {
				// The grid's selected property is erased from every object in the active set. The
				// grid is refreshed only if at least one object reports success.
				if (obj.OperateDynProperty(m_ObjSetActive.m_propertyGridObject.GetSelectedProperty(), McDynPropObject2.McPropOperation.op_eraseSel)) {
					++nCounter;
				}
			}
			if (nCounter > 0) {
				m_ObjSetActive.UpdateObjectPropGrid();
			}

		}

		private void propertyGrid_RowImageClick(object sender, ImageIndexEventArgs e)
		{
			if (null == m_ObjSetActive) {
				return;
			}

			McDynPropObject2.McPropOperation mcPropOperation = McDynPropObject2.McPropOperation.op_undefined;
			// The clicked row image decides the operation. None becomes a double relation, Double
			// becomes no relation and Taker switches the value taker off. Any other depend type is
			// ignored.
			McDynPropertyImpl2.DependTypes mcDependType = McDynPropertyImpl2.GetDepend4ImageIndex(e.Index);
			if (McDynPropertyImpl2.DependTypes.None == mcDependType) {
				mcPropOperation = McDynPropObject2.McPropOperation.op_setRelationDouble;

			} else if (McDynPropertyImpl2.DependTypes.Double == mcDependType) {
				mcPropOperation = McDynPropObject2.McPropOperation.op_setRelationNone;

			} else if (McDynPropertyImpl2.DependTypes.Taker == mcDependType) {
				mcPropOperation = McDynPropObject2.McPropOperation.op_offValueTaker;
			} else {
				return;
			}

			int nCounter = 0;
			foreach (McDynPropObject2 obj in m_ObjSetActive.Objects) {
				System.ComponentModel.PropertyDescriptor curProp = m_ObjSetActive.m_propertyGridObject.GetSelectedProperty();
				// For the taker case, an object that refuses the operation falls back to
				// OffTakerProperty on the same property. Either success counts.
				if (obj.OperateDynProperty(curProp, mcPropOperation)) {
					++nCounter;

				} else if (McDynPropObject2.McPropOperation.op_offValueTaker == mcPropOperation) {
					McDynamicProperty dynProp = obj.GetProperty(curProp);
					if (obj.OffTakerProperty(dynProp as McDynPropertyImpl2)) {
						++nCounter;
					}
				}
			}
			if (nCounter > 0) {
				// Switching a taker off rebuilds the whole grid, while relation changes only
				// redraw it.
				if (McDynPropObject2.McPropOperation.op_offValueTaker == mcPropOperation) {
					m_ObjSetActive.UpdateObjectPropGrid();
				} else {
					m_ObjSetActive.m_propertyGridObject.Update();
				}
			}

		}

		#endregion

		#region === Tree объектов.
		protected void InitObjectTree()
		{
			// The tree and its checked set are cleared in every valid mode, but nodes are added
			// only in EditObjects mode.
			if (false == IsValidTask()) {
				return;
			}

			treeViewObject.Nodes.Clear();
			m_hsetCheckedObjectNodes.Clear();

			// Будем задавать только для режима редактора объектов.
			if (TaskModes.EditObjects != m_TaskMode) {
				return;
			}
			// Заполнение категорий.
			//
			HashSet<int> hsetFilters = new HashSet<int>();
			TreeNode nodeConnectors = null;
			TreeNode nodeTraces = null;
			TreeNode nodeEquipment = null;
			// The first pass creates one checked category node per distinct filter among 820, 821
			// and 822. A filter outside these three is recorded and skipped, so its objects get no
			// node. For example, two connectors and a trace yield nodes for 820 and 821.
			foreach (McDynPropObject2 obj in m_listInputObjects) {
				int nDefaultFilter = obj.GetDefaultClassFilter();
				if (!hsetFilters.Contains(nDefaultFilter)) {
					hsetFilters.Add(nDefaultFilter);
					TreeNode node = new TreeNode();
					if (820 == nDefaultFilter) {
						nodeConnectors = node;
						node.Text = Properties.Resources.IDS_CONNECTORS;
					} else if (821 == nDefaultFilter) {
						nodeTraces = node;
						node.Text = Properties.Resources.IDS_TRACES;
					} else if (822 == nDefaultFilter) {
						nodeEquipment = node;
						node.Text = Properties.Resources.IDS_EQUIPMENT;
					} else {
						continue;
					}
					node.Tag = nDefaultFilter;
					node.SelectedImageIndex = node.ImageIndex = McDynPropObject2.GetObjectImageIndex(nDefaultFilter);
					node.Name = m_MgrDbTemplates.CategoryNodeSymbol + nDefaultFilter.ToString(McContext.GetCulture());
					node.Checked = true;
					m_hsetCheckedObjectNodes.Add(node);
					treeViewObject.Nodes.Add(node);
				}
			}
			// Объекты.
			//
			foreach (McDynPropObject2 obj in m_listInputObjects) {
				int defFilter = obj.GetDefaultClassFilter();
				TreeNode parentNode = null;
				if (820 == defFilter) {
					parentNode = nodeConnectors;
				} else if (821 == defFilter) {
					parentNode = nodeTraces;
				} else if (822 == defFilter) {
					parentNode = nodeEquipment;
				}
				if (null !=  parentNode) {
					TreeNode node = new TreeNode();
					node.Tag = obj.ID;
					node.Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(obj.GetProperty("Name").GetValue()), Util.ObjectToString(obj.CustomId));
					node.SelectedImageIndex = node.ImageIndex = McDynPropObject2.GetObjectImageIndex(defFilter);
					node.Name = m_MgrDbTemplates.ObjectNodeSymbol + defFilter.ToString(McContext.GetCulture());
					node.Checked = true;
					m_hsetCheckedObjectNodes.Add(node);
					parentNode.Nodes.Add(node);
					// Подобъекты.
					if (0 < obj.DbEntity.ChildrenIds.Count) {
						// Child nodes keep their index in ChildrenIds as Tag and in Name, even
						// when some children do not resolve. UpdateObjectTreeAfterChangeTemplate
						// relies on that index.
						for (int i = 0; i < obj.DbEntity.ChildrenIds.Count; ++i) {
							McObjectId idChild = obj.DbEntity.ChildrenIds[i];
							McDynPropObject2 objChild = idChild.GetObject() as McDynPropObject2;
							if (null != objChild) {
								int defFilterChild = objChild.GetDefaultClassFilter();
								TreeNode nodeChild = new TreeNode();
								nodeChild.Tag = i;
								nodeChild.Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(objChild.GetProperty("Name").GetValue()), Util.ObjectToString(objChild.CustomId));
								nodeChild.SelectedImageIndex = nodeChild.ImageIndex = McDynPropObject2.GetObjectImageIndex(defFilterChild);
								nodeChild.Name = m_MgrDbTemplates.SubObjectNodeSymbol + i.ToString(McContext.GetCulture());
								nodeChild.Checked = true;
								m_hsetCheckedObjectNodes.Add(nodeChild);
								node.Nodes.Add(nodeChild);
							}
						}
					}
				}
			}
			// The tree is sorted before expanding, so each node's position follows its text.
			treeViewObject.Sort();
			treeViewObject.ExpandAll();
		}


		/// <summary>
		/// Обновление дерева после смены шаблона.
		/// </summary>
		internal void UpdateObjectTreeAfterChangeTemplate()
		{
			if (false == IsValidTask()) {
				return;
			}

			if (TaskModes.EditObjects != m_TaskMode) {
				return;
			}
			// Nothing is done outside EditObjects mode, on an empty tree or with no checked nodes.
			if (0 == treeViewObject.Nodes.Count || 0 == m_hsetCheckedObjectNodes.Count) {
				return;
			}

			List<TreeNode> listParentTreeNodes = new List<TreeNode>();
			List<TreeNode> listChildTreeNodes = new List<TreeNode>();
			// Checked nodes are split by name prefix into object and sub-object nodes. Category
			// nodes match neither prefix and are ignored.
			foreach (TreeNode node in m_hsetCheckedObjectNodes) {
				if (true == node.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol)) {
					listChildTreeNodes.Add(node);
				} else if (true == node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol)) {
					listParentTreeNodes.Add(node);
				}
			}
			if (0 == listParentTreeNodes.Count && 0 == listChildTreeNodes.Count) {
				return;
			}

			treeViewObject.BeginUpdate();
			foreach (TreeNode node in listParentTreeNodes) {
				if (0 < node.Nodes.Count) {
					for (int i = 0; i < node.Nodes.Count; ++i) {
						// Children of a checked object node are handled through their parent, so
						// they are dropped from the separate child list.
						listChildTreeNodes.Remove(node.Nodes[i]);
					}
				}

				McObjectId id = (McObjectId)node.Tag;
				McDynPropObject2 objParent = id.GetObject() as McDynPropObject2;
				if (null != objParent) {
					node.Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(objParent.GetProperty("Name").GetValue()), Util.ObjectToString(objParent.CustomId));
					// When the child count still matches the node count, child texts are updated
					// in place by index. Otherwise the children are removed from the checked set
					// and rebuilt, all checked. For example, 3 ids and 3 nodes update in place,
					// while 3 ids and 2 nodes rebuild.
					if (objParent.DbEntity.ChildrenIds.Count == node.Nodes.Count) {
						for (int i = 0; i < objParent.DbEntity.ChildrenIds.Count; ++i) {
							McObjectId idChild = objParent.DbEntity.ChildrenIds[i];
							McDynPropObject2 objChild = idChild.GetObject() as McDynPropObject2;
							if (null != objChild) {
								node.Nodes[i].Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(objChild.GetProperty("Name").GetValue()), Util.ObjectToString(objChild.CustomId));
							}
						}
					} else {
						for (int i = 0; i < node.Nodes.Count; ++i) {
							m_hsetCheckedObjectNodes.Remove(node.Nodes[i]);
						}
						node.Nodes.Clear();	// Заново...
						for (int i = 0; i < objParent.DbEntity.ChildrenIds.Count; ++i) {
							McObjectId idChild = objParent.DbEntity.ChildrenIds[i];
							McDynPropObject2 objChild = idChild.GetObject() as McDynPropObject2;
							if (null != objChild) {
								int defFilterChild = objChild.GetDefaultClassFilter();
								TreeNode nodeChild = new TreeNode();
								nodeChild.Tag = i;
								nodeChild.Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(objChild.GetProperty("Name").GetValue()), Util.ObjectToString(objChild.CustomId));
								nodeChild.SelectedImageIndex = nodeChild.ImageIndex = McDynPropObject2.GetObjectImageIndex(defFilterChild);
								nodeChild.Name = m_MgrDbTemplates.SubObjectNodeSymbol + i.ToString(McContext.GetCulture());
								nodeChild.Checked = true;
								m_hsetCheckedObjectNodes.Add(nodeChild);
								node.Nodes.Add(nodeChild);
							}
						}
					}
				}
			}
			// Checked sub-objects whose parent was not checked get their text from the child at
			// their Tag index. An index outside ChildrenIds is skipped.
			if (0 < listChildTreeNodes.Count) {
				foreach (TreeNode node in listChildTreeNodes) {
					McDynPropObject2 objParent = ((McObjectId)node.Parent.Tag).GetObject() as McDynPropObject2;
					if (null != objParent) {
						int nNum = (int)node.Tag;
						if (-1 < nNum && nNum < objParent.DbEntity.ChildrenIds.Count) {
							McObjectId idChild = objParent.DbEntity.ChildrenIds[nNum];
							McDynPropObject2 objChild = idChild.GetObject() as McDynPropObject2;
							if (null != objChild) {
								node.Text = string.Format(McContext.GetCulture(), "{0}.{1}", Util.ObjectToString(objChild.GetProperty("Name").GetValue()), Util.ObjectToString(objChild.CustomId));
							}
						}
					}
				}
			}
			// Paired with BeginUpdate above. Every early return happens before BeginUpdate.
			treeViewObject.EndUpdate();
		}


		#endregion

		#region === Tree библиотек шаблонов.
		protected void InitDbTemplateTree()
		{
			if (false == IsValidTask()) {
				return;
			}

			// The tree and its checked set are cleared, then the manager fills the tree with the
			// types listed in m_hsetDbTemplateTypes.
			treeViewTemplate.Nodes.Clear();
			m_hsetCheckedTemplateNodes.Clear();

			m_MgrDbTemplates.Init(treeViewTemplate, m_hsetDbTemplateTypes);

			if (TaskModes.CreateTemplate == m_TaskMode) {
				// CreateTemplate mode needs at least one entry in m_listTemplateObjects. The first
				// entry's element is reloaded, the old object is removed from the container, and
				// the reloaded object replaces both lists.
				Element elem = m_MgrDbTemplates.Connection.GetElement(m_listTemplateObjects[0].TemplateUId);
				McDynPropObject2 objNew = m_MgrDbTemplates.LoadElement(elem, -1, null) as McDynPropObject2;
				if (null == objNew) {
					// A failed load returns before sorting, leaving both lists as they were.
					return;
				}
				McObjectManager.RemoveFromContainer(m_listTemplateObjects[0].ID);
				m_listTemplateObjects.Clear();
				m_listTemplateObjects.Add(objNew);

				// В этом режиме (создание) - загружаем шаблон для свойств.
				m_listInputObjects.Clear();
				m_listInputObjects.Add(objNew);

			} else {
				m_listTemplateObjects.Clear();
				if (TaskModes.EditTemplates == m_TaskMode) {
					m_listInputObjects.Clear();	// В режиме работы с шаблонами - подгружается из свежих шаблонов.
				}
				// Other modes rebuild the template list from the database with root entities only,
				// those whose ParentId is null. In EditTemplates mode the input list is refilled
				// with the same objects.
				List<McEntity> lstEntities = m_MgrDbTemplates.LoadFromDatabase();
				if (null != lstEntities) {
					foreach (McDynPropObject2 obj in lstEntities) {
						if (null != obj) {
                            if (obj.DbEntity.ParentId.IsNull) {
							    m_listTemplateObjects.Add(obj);
							    if (TaskModes.EditTemplates == m_TaskMode) {
								    m_listInputObjects.Add(obj);	// В режиме работы с шаблонами - подгружается из свежих шаблонов.
							    }
                            }
						}
					}
				}
			}
			treeViewTemplate.Sort();
			treeViewTemplate.ExpandAll();
		}

		#endregion
	}
}
