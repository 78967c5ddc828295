/*
 * A marking dialog: the user picks drawing objects, picks markers from a folder tree and applies
 * them in one of three modes. In single-marker mode one marker goes at a fixed position. In
 * single-pattern mode one placement pattern from the combo box is used. In per-type mode the
 * selected objects are split by type and each type gets its own pattern. The constructor walks the
 * marker folder hierarchy and builds the tree and a parallel list of markers. Every lookup from a
 * tree node back to a marker relies on that list and the tree having the same shape. The OK
 * handler reads the shared selection, position, pattern and check state, runs the chosen mode and
 * closes the dialog on success. A nested resource manager localizes the controls using the host
 * culture.
 */
namespace Renlelia.McsObjectsMarking
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class McsMarkingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Ids of the objects to mark. It is null until a selection is made, and both select
		/// handlers reset it to null before asking again. Null and empty are both treated as no
		/// selection.
		/// </summary>
		private Pelvira.McObjectId[] _selectedObjectsIds;

		/// <summary>
		/// Filled by the customize button by grouping the selected objects by type. In per-type
		/// mode, entry i pairs with entry i of _patternsTypesObjects.
		/// </summary>
		private List<ObjCategory> _selectedObjCategories;

		/// <summary>
		/// The default RightUp matches the designer setting radioButtonRightUp.Checked, so the
		/// stored position and the UI agree before any click.
		/// </summary>
		private MarkingSimpleRule _position = MarkingSimpleRule.RightUp;

		/// <summary>
		/// Folders that directly hold at least one marker, in depth-first order. Folder i is tree
		/// root node i.
		/// </summary>
		List<Pelvira.DataServices.Folder> _allFolders;
		/// <summary>
		/// _allMarkers[i][j] is the marker shown as tree node Nodes[i].Nodes[j]. GetMarkerFromTree
		/// depends on this shape, so the tree must never be sorted or edited on its own.
		/// </summary>
		List<List<Pelvira.DataServices.Element>> _allMarkers;

		McsMarkingService _markingService;

		/// <summary>
		/// Changed only by the AfterCheck handler.
		/// </summary>
		int _checkedMarkersCount = 0;

		public McsMarkingDialog()
		{
			// Must run first, because the following lines set images on the tool strip and fill
			// the tree, and those controls are created here.
			McInitializeComponent();

			Pelvira.DataServices.Connection connection = new Pelvira.DataServices.Connection();

			_allFolders = null;
			_allFolders = new List<Pelvira.DataServices.Folder>();

			Pelvira.DataServices.Folder root = connection.GetRoot();
			_markingService = new McsMarkingService();
			// Items[0] and Items[1] are the help and parameter buttons, in the order the designer
			// code adds them.
			toolStrip_AdditionalButtons.Items[0].Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[0];
			toolStrip_AdditionalButtons.Items[1].Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[72];

			// The root itself is never added; only its descendants that hold marker elements are.
			AddFoldersToFoldersList(connection, root, ref _allFolders, Pelvira.DataServices.DbDataTypes.Markers);

			// создание дерева со ссылками на все маркеры

			_allMarkers = InitializeTreeAndMarkers(connection, _allFolders);
			
			// создание паттернов

			PatternsInitialization();

			// заполнение комбобокса паттернами

			AddPatternsToComboBox(_patternsAll, _checkedMarkersCount, _selectedObjectsIds);
		}

		#region Initializing

		/// <summary>
		/// The order of adds sets the combo box order, and OK indexes _patternsAll by
		/// comboBoxPattern.SelectedIndex, so the list and the combo box must stay in the same
		/// order. With these five patterns, index 4 (the last) is selected first.
		/// </summary>
		void PatternsInitialization()
		{
			_patternsAll = new List<IMcsMarkerPlacingPattern>();

			_patternsAll.Add(new McsContourPlacer());
			_patternsAll.Add(new McsLinePlacer());
			_patternsAll.Add(new McsSimpleLinePlacer());
			_patternsAll.Add(new McsRoundPlacer());
			_patternsAll.Add(new McsSimpleRoundPlacer());
		}

		/// <summary>
		/// For each folder i it copies that folder's markers into markers[i] and adds one root node
		/// with one child per marker. For example, folders [A(2 markers), B(1)] give markers
		/// [[a0,a1],[b0]] and the tree A{a0,a1}, B{b0}.
		/// </summary>
		List<List<Pelvira.DataServices.Element>> InitializeTreeAndMarkers(Pelvira.DataServices.Connection connection, List<Pelvira.DataServices.Folder> folders)
		{
			List<List<Pelvira.DataServices.Element>> markers = new List<List<Pelvira.DataServices.Element>>();
			for (int i = 0; i < folders.Count; i++)
			{
				TreeNode folderNode = new TreeNode(folders[i].Name);   //дерево категорий маркеров (folder)
				ICollection<Pelvira.DataServices.Element> filteredMarkers = Renlelia.McsObjectsMarking.McsDbElementProvider.GetMarkersFromFolderAsElements(connection, folders[i]);
				markers.Add(new List<Pelvira.DataServices.Element>(filteredMarkers));

				for (int assosiatedIndex = 0; assosiatedIndex < filteredMarkers.Count; assosiatedIndex++)
				{
					folderNode.Nodes.Add(markers[markers.Count - 1][assosiatedIndex].Name);   // добавляем в TreeNode ссылки на маркеры
					// Every marker node starts unchecked, so its Tag stays null until the first
					// AfterCheck.
					folderNode.Nodes[folderNode.Nodes.Count - 1].Checked = false;

				}
				treeViewMarkingType.Nodes.Add(folderNode); //добавление в дерево папок
			}
			return markers;
		}

		/// <summary>
		/// Recursive pre-order walk. A subfolder is added only if it directly holds elements of
		/// dataType. The walk still descends into empty subfolders, so markers nested deeper are
		/// found. A null folder ends that branch.
		/// </summary>
		void AddFoldersToFoldersList(Pelvira.DataServices.Connection conection, Pelvira.DataServices.Folder folder, ref List<Pelvira.DataServices.Folder> folderContainer, int dataType)
		{
			if (folder == null)
				return;

			foreach (Pelvira.DataServices.Folder subFolder in folder.SubFolders)
			{
				// check the number of elements of required dataType in subFolder to avoid empty sections creation at algorithm combobox

				ICollection<Pelvira.DataServices.Element> elements = McsDbElementProvider.GetElementsFromFolder(conection, subFolder, dataType);
				if (elements != null && elements.Count > 0)
				{
					folderContainer.Add(subFolder);
				}

				AddFoldersToFoldersList(conection, subFolder, ref folderContainer, dataType);
			}
		}

		#endregion

		#region Marking

		/// <summary>
		/// Single-marker mode. Only a level-1 node is a marker; a folder node or no selection just
		/// shows a message and leaves the dialog open. The marker is applied with the current
		/// _position and the exclude check box state.
		/// </summary>
		void MarkingWithNoPatterns()
		{
			if (treeViewMarkingType.SelectedNode != null)
			{
				if (treeViewMarkingType.SelectedNode.Level == 1)
				{
					// выбрали маркер

					Pelvira.DataServices.Element selectedMarker = GetMarkerFromTree(_allMarkers, treeViewMarkingType.SelectedNode);
					McsMarkingService placer = new McsMarkingService();
					_markingService.MarkObjects(_selectedObjectsIds, McsDbElementProvider.ElementToEntity(selectedMarker), _position, false, true, checkBoxExclude.Checked, Renlelia.Properties.Resources.MarkingSelectedObjects);
					Close();
				}
				else
				{
					MessageBox.Show(Renlelia.Properties.Resources.FirstSelectMarker);
				}
			}
			else
			{
				MessageBox.Show(Renlelia.Properties.Resources.FirstSelectMarker);
			}
		}

		/// <summary>
		/// Finds the marker by the parent's index (the folder) and the node's own index (the marker
		/// within it). Folder nodes (level 0) return null, which callers treat as no marker.
		/// </summary>
		Pelvira.DataServices.Element GetMarkerFromTree(List<List<Pelvira.DataServices.Element>> markers, TreeNode node)
		{
			if (node.Level == 1)
				return markers[node.Parent.Index][node.Index];

			return null;
		}

		/// <summary>
		/// Only child checks count; a checked folder adds nothing by itself, but its cascade checks
		/// its children. The result is ordered by folder, then by marker within the folder.
		/// </summary>
		List<Pelvira.DataServices.Element> GetCheckedMarkersFromTree(List<List<Pelvira.DataServices.Element>> markers)
		{
			List<Pelvira.DataServices.Element> selectedMarkers = new List<Pelvira.DataServices.Element>();

			for (int i = 0; i < treeViewMarkingType.Nodes.Count; i++) // идем по родителям
			{
				for (int j = 0; j < treeViewMarkingType.Nodes[i].Nodes.Count; j++)
				{
					if (treeViewMarkingType.Nodes[i].Nodes[j].Checked)
					{
						Pelvira.DataServices.Element marker = GetMarkerFromTree(markers, treeViewMarkingType.Nodes[i].Nodes[j]);

						if (marker != null)
						{
							selectedMarkers.Add(marker);
						}
					}
				}
			}

			return selectedMarkers;
		}

		/// <summary>
		/// The thumbnail is rendered at the picture box's current size, and pure magenta pixels are
		/// made transparent. A null element leaves the previous image in place.
		/// </summary>
		void DrawMarker(Pelvira.DataServices.Element drawElem)
		{
			if (drawElem != null)
			{
				System.Drawing.Bitmap imgMark = drawElem.GetThumbnailImage(pictureBoxMarkDraw.Width, pictureBoxMarkDraw.Height);
				imgMark.MakeTransparent(Color.FromArgb(255, 0, 255));
				pictureBoxMarkDraw.Image = imgMark;
			}
		}

		/// <summary>
		/// Used by OK. The customize button repeats the same two checks inline.
		/// </summary>
		bool CheckForSelectedObjects()
		{
			if (_selectedObjectsIds == null)
			{
				MessageBox.Show(Renlelia.Properties.Resources.FirstSelectObjects);
				return false;
			}

			if (_selectedObjectsIds.Length == 0)
			{
				MessageBox.Show(Renlelia.Properties.Resources.FirstSelectObjects);
				return false;
			}

			return true;
		}

		/// <summary>
		/// The position buttons sit in two containers (groupBoxPossition and panel2). WinForms only
		/// keeps radio buttons exclusive within one container, so each handler clears all 13 and
		/// then sets its own.
		/// </summary>
		void UncheckAllRadioBtnsPos()
		{
			radioButtonLeftDown.Checked = false;
			radioButtonRightDown.Checked = false;
			radioButtonLeft.Checked = false;
			radioButtonDown.Checked = false;
			radioButtonRight.Checked = false;
			radioButtonUp.Checked = false;
			radioButtonLeftUp.Checked = false;
			radioButtonRightUp.Checked = false;
			radioButtonLeftDownOut.Checked = false;
			radioButtonRightDownOut.Checked = false;
			radioButtonLeftUpOut.Checked = false;
			radioButtonRightUpOut.Checked = false;
			radioButtonCenter.Checked = false;
		}

		/// <summary>
		/// Returns false and leaves the combo box untouched when there are no patterns. Otherwise
		/// it refills the box with pattern names and selects the last one.
		/// </summary>
		bool AddPatternsToComboBox(List<IMcsMarkerPlacingPattern> patternsAll, int markersCount, Pelvira.McObjectId[] objIds)
		{
			if (patternsAll.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < comboBoxPattern.Items.Count; i++)
			{
				comboBoxPattern.Items.RemoveAt(0);
			}

			for (int i = 0; i < patternsAll.Count; i++)
			{
				comboBoxPattern.Items.Add(patternsAll[i].Name);
			}

			if (patternsAll.Count > 0)
			{
				comboBoxPattern.SelectedIndex = comboBoxPattern.Items.Count - 1;
			}
			else
			{
				comboBoxPattern.Text = Renlelia.Properties.Resources.NoPatternsDefined;
			}

			return true;
		}

		#endregion

		#region Handlers

		#region Radio buttons

		/// <summary>
		/// Like every position handler below, it is wired to Click, not CheckedChanged, in the
		/// designer code. It clears all position buttons, checks its own and stores the matching
		/// rule in _position.
		/// </summary>
		private void radioButtonLeftUp_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonLeftUp.Checked = true;
			_position = MarkingSimpleRule.LeftUp;
		}

		private void radioButtonLeftDown_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonLeftDown.Checked = true;
			_position = MarkingSimpleRule.LeftDown;
		}

		private void radioButtonRightDown_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonRightDown.Checked = true;
			_position = MarkingSimpleRule.RightDown;
		}

		private void radioButtonRightUp_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonRightUp.Checked = true;
			_position = MarkingSimpleRule.RightUp;
		}

		private void radioButtonCenter_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonCenter.Checked = true;
			_position = MarkingSimpleRule.Center;
		}

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonLeftUpOut.Checked = true;
			_position = MarkingSimpleRule.LeftUpOutside;
		}

		private void radioButton7_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonLeft.Checked = true;
			_position = MarkingSimpleRule.LeftOutside;
		}

		private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonLeftDownOut.Checked = true;
			_position = MarkingSimpleRule.LeftDownOutside;
		}

		private void radioButton5_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonUp.Checked = true;
			_position = MarkingSimpleRule.UpOutside;
		}

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonRightUpOut.Checked = true;
			_position = MarkingSimpleRule.RightUpOutside;
		}

		private void radioButton6_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonDown.Checked = true;
			_position = MarkingSimpleRule.DownOutside;
		}

		private void radioButton4_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonRightDownOut.Checked = true;
			_position = MarkingSimpleRule.RightDownOutside;
		}

		private void radioButton8_CheckedChanged(object sender, System.EventArgs e)
		{
			UncheckAllRadioBtnsPos();
			radioButtonRight.Checked = true;
			_position = MarkingSimpleRule.RightOutside;
		}

		#endregion

		/// <summary>
		/// Any per-type patterns were built for the previous selection, so they are dropped along
		/// with it.
		/// </summary>
		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			_selectedObjectsIds = null;
			_patternsTypesObjects = null;

			Pelvira.DatabaseServices.McSelectionSet selSet = new Pelvira.DatabaseServices.McSelectionSet();
			selSet.ShowModalForm(this);
			_selectedObjectsIds = selSet.GetObjects().ToArray();
			labelSelectedObjects.Text = Renlelia.Properties.Resources.YouHaveSelected + Convert.ToString(_selectedObjectsIds.Length) + Renlelia.Properties.Resources.Objs;
		}

		/// <summary>
		/// The dialog is hidden so the user can pick in the drawing, and shown again once picking
		/// returns.
		/// </summary>
		private void buttonSelectFromDrawing_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			_selectedObjectsIds = null;
			_patternsTypesObjects = null;
			_selectedObjectsIds = Pelvira.DatabaseServices.McObjectManager.SelectObjects(Renlelia.Properties.Resources.SelectObj);
			labelSelectedObjects.Text = Renlelia.Properties.Resources.YouHaveSelected + Convert.ToString(_selectedObjectsIds.Length) + Renlelia.Properties.Resources.Objs;
			this.Show();
		}

		/// <summary>
		/// The marking modes are tested in turn. A successful mode closes the dialog; a failed
		/// check shows a message and keeps it open. The mode radio buttons share one container, so
		/// only one branch can run.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			if (!CheckForSelectedObjects())
				return;

			if (radioButtonDefault.Checked)
			{
				MarkingWithNoPatterns();
				return;
			}

			if (radioButtonPattern.Checked)
			{
				if (_patternsAll != null)
				{
					if (_patternsAll.Count > 0)
					{
						// Guards the indexing into _patternsAll. This relies on the combo box
						// order matching the list.
						if (comboBoxPattern.SelectedIndex > -1 && comboBoxPattern.SelectedIndex < _patternsAll.Count)
						{
							List<Pelvira.DataServices.Element> markers = GetCheckedMarkersFromTree(_allMarkers);
							if (markers.Count == 0)
							{
								MessageBox.Show(Renlelia.Properties.Resources.FirstSelectMarker);
								return;
							}

							Renlelia.McsObjectsMarking.IMcsMarkingService applier = new Renlelia.McsObjectsMarking.McsMarkingService();

							// One pattern is applied to associations between all selected objects
							// and all checked markers.
							IMcsMarkingService.MarkObjectsWithPattern(_patternsAll[comboBoxPattern.SelectedIndex], applier, McsDbElementProvider.MakeObjMarkersAssociations(_selectedObjectsIds, markers, true, Renlelia.Properties.Resources.MarkingSelectedObjects), true, Renlelia.Properties.Resources.MarkingSelectedObjects);
							Close();
						}
						else
						{
							MessageBox.Show(Renlelia.Properties.Resources.UnknownError);
						}
					}
					else
					{
						MessageBox.Show(Renlelia.Properties.Resources.NoPatternsSelected);
					}
				}
				else
				{
					MessageBox.Show(Renlelia.Properties.Resources.NoPatternsSelected);
				}
			}

			// маркировка по типам объектов

			if (radioButtonPatterns.Checked)
			{
				// Per-type mode needs patterns chosen through the customize dialog; the select and
				// customize handlers reset them to null.
				if (_patternsTypesObjects != null)
				{
					// Pattern i is applied to category i, so the two lists must have equal length.
					if (_patternsTypesObjects.Count == _selectedObjCategories.Count)
					{
						List<Pelvira.DataServices.Element> markers = GetCheckedMarkersFromTree(_allMarkers);
						if (markers.Count == 0)
						{
							MessageBox.Show(Renlelia.Properties.Resources.FirstSelectMarker);
							return;
						}

						// A null pattern means a category left without one, and it is skipped. If
						// every entry is null, nothing is marked and the dialog stays open. For
						// example, [p, null, null] marks one category and closes, while [null,
						// null, null] makes nullPatternsCount 3 equal the count of 3 and shows the
						// message.
						int nullPatternsCount = 0;

						for (int i = 0; i < _patternsTypesObjects.Count; i++)
						{
							if (_patternsTypesObjects[i] != null)
							{
								Renlelia.McsObjectsMarking.IMcsMarkingService applier = new Renlelia.McsObjectsMarking.McsMarkingService();
								IMcsMarkingService.MarkObjectsWithPattern(_patternsTypesObjects[i], applier, McsDbElementProvider.MakeObjMarkersAssociations(_selectedObjCategories[i].ObjectsIds.ToArray(), markers, true, Renlelia.Properties.Resources.MarkingSelectedObjsOfType + _selectedObjCategories[i].TypeDescription), true, Renlelia.Properties.Resources.MarkingSelectedObjsOfType + _selectedObjCategories[i].TypeDescription);
							}
							else
							{
								nullPatternsCount++;
							}
						}
						if (nullPatternsCount == _patternsTypesObjects.Count)
						{
							MessageBox.Show(Renlelia.Properties.Resources.NoPatternsSelected);
							return;
						}
						Close();
					}
					else
					{
						MessageBox.Show(Renlelia.Properties.Resources.NoPatternsSelected);
					}
				}
				else
				{
					MessageBox.Show(Renlelia.Properties.Resources.NoPatternsSelected);
				}
			}
		}

		/// <summary>
		/// Resizing changes the picture box size, so the thumbnail is rendered again at the new
		/// size.
		/// </summary>
		void McsMarkingDialog_ResizeEnd(object sender, System.EventArgs e)
		{
			if (treeViewMarkingType.SelectedNode != null && treeViewMarkingType.SelectedNode.Level == 1)
			{
				DrawMarker(GetMarkerFromTree(_allMarkers, treeViewMarkingType.SelectedNode));
			}
		}

		/// <summary>
		/// Moving the splitter resizes the picture box in the same way, so the thumbnail is
		/// redrawn.
		/// </summary>
		void splitContainer1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			if (treeViewMarkingType.SelectedNode != null && treeViewMarkingType.SelectedNode.Level == 1)
			{
				DrawMarker(GetMarkerFromTree(_allMarkers, treeViewMarkingType.SelectedNode));
			}
		}

		private void radioButtonSelectFromDialog_CheckedChanged(object sender, System.EventArgs e)
		{
			buttonSelect.Enabled = true;
			buttonSelectFromDrawing.Enabled = false;
		}

		private void radioButtonSelectFromDrawing_CheckedChanged(object sender, System.EventArgs e)
		{
			buttonSelect.Enabled = false;
			buttonSelectFromDrawing.Enabled = true;
		}

		/// <summary>
		/// Clicking a folder yields a null marker, so the preview keeps its last image.
		/// </summary>
		private void treeViewMarkingType_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{

			if (e.Node != null)
			{
				TreeNode node = e.Node;
				DrawMarker(GetMarkerFromTree(_allMarkers, node));
			}
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void toolStripButton_Help_Click(object sender, EventArgs e)
		{
			Pelvira.AplicationServices.McContext.CallHelp("", Pelvira.AplicationServices.McContext.MainWindowHandle);
		}

		private void toolStripButton_SetParam_Click(object sender, EventArgs e)
		{
			Pelvira.AplicationServices.McParamManager.CallOptions("", this);
		}

		/// <summary>
		/// Categories are rebuilt from the current selection each time, and earlier per-type
		/// patterns are cleared because they matched the old categories. The form is passed to the
		/// child dialog along with the categories and all patterns.
		/// </summary>
		private void buttonCustomize_Click(object sender, EventArgs e)
		{
			if (_selectedObjectsIds == null)
			{
				MessageBox.Show(Renlelia.Properties.Resources.FirstSelectObjects);
				return;
			}

			if (_selectedObjectsIds.Length == 0)
			{
				MessageBox.Show(Renlelia.Properties.Resources.FirstSelectObjects);
				return;
			}

			_selectedObjCategories = null;
			_selectedObjCategories = Renlelia.McsObjectsMarking.IMcsMarkingService.CategorizeObjectsIdsByType(_selectedObjectsIds);
			_patternsTypesObjects = null;

			CustomizeMarkingDialog customizeDlg = new CustomizeMarkingDialog(_selectedObjCategories, _patternsAll, this);

			customizeDlg.ShowDialog(this);
		}

		private void checkBoxStandartMarking_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonDefault.Checked)
			{
				buttonCustomize.Enabled = false;
			}
			else
			{
				buttonCustomize.Enabled = true;
			}
		}

		/// <summary>
		/// Checking a folder by mouse or keyboard checks each unchecked child, and each of those raises AfterCheck
		/// again. Every child therefore updates the counter and its own Tag through this same
		/// handler. The counter includes folder nodes, so it is not a count of markers alone.
		/// </summary>
		private void treeViewMarkingType_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Checked)
			{
				_checkedMarkersCount++;
			}
			else
			{
				_checkedMarkersCount--;
			}

			if (e.Node.Checked) // если это категория, то все дочерние - True
			{
				// TreeViewAction.Unknown marks a check set from code. So a folder checked by the
				// user cascades to its children, but one restored by the method-change handler
				// does not. Unchecking a folder cascades in both cases.
				if (e.Node.Level == 0 && e.Action != TreeViewAction.Unknown)
				{
					for (int k = 0; k < e.Node.Nodes.Count; k++)
					{
						if (!e.Node.Nodes[k].Checked)
						{
							e.Node.Nodes[k].Checked = true;
							// Each child's own AfterCheck also sets its Tag; this assignment gives
							// the same value.
							e.Node.Nodes[k].Tag = true;
						}
					}
				}
				e.Node.Tag = true;
			}
			else
			{
				// Unchecking a folder clears every checked child, and each child then raises
				// AfterCheck itself.
				if (e.Node.Level == 0)
				{
					for (int k = 0; k < e.Node.Nodes.Count; k++)
					{
						if (e.Node.Nodes[k].Checked)
						{
							e.Node.Nodes[k].Checked = false;
							e.Node.Nodes[k].Tag = false;
						}
					}
				}
				e.Node.Tag = false;
			}

		}

		/// <summary>
		/// Shared by all three mode buttons. It runs for the button losing its check and for the
		/// one gaining it, so it runs twice per switch and reads all three states each time. Only
		/// single-marker mode hides the tree checkboxes and enables the exclude option.
		/// </summary>
		private void radioButtonMarkingMethod_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonPatterns.Checked)
			{
				buttonCustomize.Enabled = true;
				treeViewMarkingType.CheckBoxes = true;
				checkBoxExclude.Enabled = false;
			}
			else
			{
				buttonCustomize.Enabled = false;
			}

			if (radioButtonPattern.Checked)
			{
				treeViewMarkingType.CheckBoxes = true;
				comboBoxPattern.Enabled = true;
				checkBoxExclude.Enabled = false;
			}
			else
			{
				comboBoxPattern.Enabled = false;
			}

			if (radioButtonDefault.Checked)
			{
				treeViewMarkingType.CheckBoxes = false;
				checkBoxExclude.Enabled = true;
			}
			else
			{
				// Restoring Checked on a folder raises AfterCheck, which changes
				// _checkedMarkersCount again.
				for (int i = 0; i < treeViewMarkingType.Nodes.Count; i++)
				{
					// A null Tag means the node was never checked, so it is skipped.
					if (treeViewMarkingType.Nodes[i].Tag != null)
						if (treeViewMarkingType.Nodes[i].Tag.Equals(true))
						{
							treeViewMarkingType.Nodes[i].Checked = true;
						}

					for (int j = 0; j < treeViewMarkingType.Nodes[i].Nodes.Count; j++)
					{
						if (treeViewMarkingType.Nodes[i].Nodes[j].Tag != null)
							if (treeViewMarkingType.Nodes[i].Nodes[j].Tag.Equals(true))
							{
								treeViewMarkingType.Nodes[i].Nodes[j].Checked = true;
							}
					}
				}
			}
		}

		#endregion

		#region Designer Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds designer-managed components; base.Dispose disposes the child
			// controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(McsMarkingDialog));
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.checkBoxExclude = new System.Windows.Forms.CheckBox();
			this.radioButtonDefault = new System.Windows.Forms.RadioButton();
			this.comboBoxPattern = new System.Windows.Forms.ComboBox();
			this.radioButtonPatterns = new System.Windows.Forms.RadioButton();
			this.radioButtonPattern = new System.Windows.Forms.RadioButton();
			this.buttonCustomize = new System.Windows.Forms.Button();
			this.groupBoxPossition = new System.Windows.Forms.GroupBox();
			this.radioButtonRight = new System.Windows.Forms.RadioButton();
			this.radioButtonLeft = new System.Windows.Forms.RadioButton();
			this.radioButtonDown = new System.Windows.Forms.RadioButton();
			this.radioButtonUp = new System.Windows.Forms.RadioButton();
			this.radioButtonRightDownOut = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftDownOut = new System.Windows.Forms.RadioButton();
			this.radioButtonRightUpOut = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftUpOut = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButtonCenter = new System.Windows.Forms.RadioButton();
			this.radioButtonRightDown = new System.Windows.Forms.RadioButton();
			this.radioButtonRightUp = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftDown = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftUp = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pictureBoxMarkDraw = new System.Windows.Forms.PictureBox();
			this.groupBoxMarkDraw = new System.Windows.Forms.GroupBox();
			this.treeViewMarkingType = new System.Windows.Forms.TreeView();
			this.radioButtonSelectFromDialog = new System.Windows.Forms.RadioButton();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.labelSelectedObjects = new System.Windows.Forms.Label();
			this.buttonSelectFromDrawing = new System.Windows.Forms.Button();
			this.radioButtonSelectFromDrawing = new System.Windows.Forms.RadioButton();
			this.buttonOk = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.toolStrip_AdditionalButtons = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButton_Help = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_SetParam = new System.Windows.Forms.ToolStripButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.groupBoxPossition.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkDraw)).BeginInit();
			this.groupBoxMarkDraw.SuspendLayout();
			this.toolStrip_AdditionalButtons.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.splitContainer1);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.checkBoxExclude);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonDefault);
			this.splitContainer1.Panel1.Controls.Add(this.comboBoxPattern);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonPatterns);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonPattern);
			this.splitContainer1.Panel1.Controls.Add(this.buttonCustomize);
			this.splitContainer1.Panel1.Controls.Add(this.groupBoxPossition);
			this.splitContainer1.Panel1.Controls.Add(this.groupBox2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.groupBoxMarkDraw);
			this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
			// 
			// checkBoxExclude
			// 
			resources.ApplyResources(this.checkBoxExclude, "checkBoxExclude");
			this.checkBoxExclude.Name = "checkBoxExclude";
			this.checkBoxExclude.UseVisualStyleBackColor = true;
			// 
			// radioButtonDefault
			// 
			resources.ApplyResources(this.radioButtonDefault, "radioButtonDefault");
			this.radioButtonDefault.Checked = true;
			this.radioButtonDefault.Name = "radioButtonDefault";
			this.radioButtonDefault.TabStop = true;
			this.radioButtonDefault.UseVisualStyleBackColor = true;
			this.radioButtonDefault.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// comboBoxPattern
			// 
			resources.ApplyResources(this.comboBoxPattern, "comboBoxPattern");
			this.comboBoxPattern.FormattingEnabled = true;
			this.comboBoxPattern.Name = "comboBoxPattern";
			// 
			// radioButtonPatterns
			// 
			resources.ApplyResources(this.radioButtonPatterns, "radioButtonPatterns");
			this.radioButtonPatterns.Name = "radioButtonPatterns";
			this.radioButtonPatterns.TabStop = true;
			this.radioButtonPatterns.UseVisualStyleBackColor = true;
			this.radioButtonPatterns.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// radioButtonPattern
			// 
			resources.ApplyResources(this.radioButtonPattern, "radioButtonPattern");
			this.radioButtonPattern.Name = "radioButtonPattern";
			this.radioButtonPattern.TabStop = true;
			this.radioButtonPattern.UseVisualStyleBackColor = true;
			this.radioButtonPattern.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// buttonCustomize
			// 
			resources.ApplyResources(this.buttonCustomize, "buttonCustomize");
			this.buttonCustomize.Name = "buttonCustomize";
			this.buttonCustomize.UseVisualStyleBackColor = true;
			this.buttonCustomize.Click += new System.EventHandler(this.buttonCustomize_Click);
			// 
			// groupBoxPossition
			// 
			resources.ApplyResources(this.groupBoxPossition, "groupBoxPossition");
			this.groupBoxPossition.Controls.Add(this.radioButtonRight);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeft);
			this.groupBoxPossition.Controls.Add(this.radioButtonDown);
			this.groupBoxPossition.Controls.Add(this.radioButtonUp);
			this.groupBoxPossition.Controls.Add(this.radioButtonRightDownOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeftDownOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonRightUpOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeftUpOut);
			this.groupBoxPossition.Controls.Add(this.panel2);
			this.groupBoxPossition.Name = "groupBoxPossition";
			this.groupBoxPossition.TabStop = false;
			// 
			// radioButtonRight
			// 
			resources.ApplyResources(this.radioButtonRight, "radioButtonRight");
			this.radioButtonRight.Name = "radioButtonRight";
			this.radioButtonRight.UseVisualStyleBackColor = true;
			this.radioButtonRight.Click += new System.EventHandler(this.radioButton8_CheckedChanged);
			// 
			// radioButtonLeft
			// 
			resources.ApplyResources(this.radioButtonLeft, "radioButtonLeft");
			this.radioButtonLeft.Name = "radioButtonLeft";
			this.radioButtonLeft.UseVisualStyleBackColor = true;
			this.radioButtonLeft.Click += new System.EventHandler(this.radioButton7_CheckedChanged);
			// 
			// radioButtonDown
			// 
			resources.ApplyResources(this.radioButtonDown, "radioButtonDown");
			this.radioButtonDown.Name = "radioButtonDown";
			this.radioButtonDown.UseVisualStyleBackColor = true;
			this.radioButtonDown.Click += new System.EventHandler(this.radioButton6_CheckedChanged);
			// 
			// radioButtonUp
			// 
			resources.ApplyResources(this.radioButtonUp, "radioButtonUp");
			this.radioButtonUp.Name = "radioButtonUp";
			this.radioButtonUp.UseVisualStyleBackColor = true;
			this.radioButtonUp.Click += new System.EventHandler(this.radioButton5_CheckedChanged);
			// 
			// radioButtonRightDownOut
			// 
			resources.ApplyResources(this.radioButtonRightDownOut, "radioButtonRightDownOut");
			this.radioButtonRightDownOut.Name = "radioButtonRightDownOut";
			this.radioButtonRightDownOut.UseVisualStyleBackColor = true;
			this.radioButtonRightDownOut.Click += new System.EventHandler(this.radioButton4_CheckedChanged);
			// 
			// radioButtonLeftDownOut
			// 
			resources.ApplyResources(this.radioButtonLeftDownOut, "radioButtonLeftDownOut");
			this.radioButtonLeftDownOut.Name = "radioButtonLeftDownOut";
			this.radioButtonLeftDownOut.UseVisualStyleBackColor = true;
			this.radioButtonLeftDownOut.Click += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// radioButtonRightUpOut
			// 
			resources.ApplyResources(this.radioButtonRightUpOut, "radioButtonRightUpOut");
			this.radioButtonRightUpOut.Name = "radioButtonRightUpOut";
			this.radioButtonRightUpOut.UseVisualStyleBackColor = true;
			this.radioButtonRightUpOut.Click += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButtonLeftUpOut
			// 
			resources.ApplyResources(this.radioButtonLeftUpOut, "radioButtonLeftUpOut");
			this.radioButtonLeftUpOut.Name = "radioButtonLeftUpOut";
			this.radioButtonLeftUpOut.UseVisualStyleBackColor = true;
			this.radioButtonLeftUpOut.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.radioButtonCenter);
			this.panel2.Controls.Add(this.radioButtonRightDown);
			this.panel2.Controls.Add(this.radioButtonRightUp);
			this.panel2.Controls.Add(this.radioButtonLeftDown);
			this.panel2.Controls.Add(this.radioButtonLeftUp);
			this.panel2.Name = "panel2";
			// 
			// radioButtonCenter
			// 
			resources.ApplyResources(this.radioButtonCenter, "radioButtonCenter");
			this.radioButtonCenter.Name = "radioButtonCenter";
			this.radioButtonCenter.UseVisualStyleBackColor = true;
			this.radioButtonCenter.Click += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
			// 
			// radioButtonRightDown
			// 
			resources.ApplyResources(this.radioButtonRightDown, "radioButtonRightDown");
			this.radioButtonRightDown.Name = "radioButtonRightDown";
			this.radioButtonRightDown.UseVisualStyleBackColor = true;
			this.radioButtonRightDown.Click += new System.EventHandler(this.radioButtonRightDown_CheckedChanged);
			// 
			// radioButtonRightUp
			// 
			resources.ApplyResources(this.radioButtonRightUp, "radioButtonRightUp");
			this.radioButtonRightUp.Checked = true;
			this.radioButtonRightUp.Name = "radioButtonRightUp";
			this.radioButtonRightUp.TabStop = true;
			this.radioButtonRightUp.UseVisualStyleBackColor = true;
			this.radioButtonRightUp.Click += new System.EventHandler(this.radioButtonRightUp_CheckedChanged);
			// 
			// radioButtonLeftDown
			// 
			resources.ApplyResources(this.radioButtonLeftDown, "radioButtonLeftDown");
			this.radioButtonLeftDown.Name = "radioButtonLeftDown";
			this.radioButtonLeftDown.UseVisualStyleBackColor = true;
			this.radioButtonLeftDown.Click += new System.EventHandler(this.radioButtonLeftDown_CheckedChanged);
			// 
			// radioButtonLeftUp
			// 
			resources.ApplyResources(this.radioButtonLeftUp, "radioButtonLeftUp");
			this.radioButtonLeftUp.Name = "radioButtonLeftUp";
			this.radioButtonLeftUp.UseVisualStyleBackColor = true;
			this.radioButtonLeftUp.Click += new System.EventHandler(this.radioButtonLeftUp_CheckedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.pictureBoxMarkDraw);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// pictureBoxMarkDraw
			// 
			resources.ApplyResources(this.pictureBoxMarkDraw, "pictureBoxMarkDraw");
			this.pictureBoxMarkDraw.BackColor = System.Drawing.Color.White;
			this.pictureBoxMarkDraw.ErrorImage = null;
			this.pictureBoxMarkDraw.InitialImage = null;
			this.pictureBoxMarkDraw.Name = "pictureBoxMarkDraw";
			this.pictureBoxMarkDraw.TabStop = false;
			// 
			// groupBoxMarkDraw
			// 
			resources.ApplyResources(this.groupBoxMarkDraw, "groupBoxMarkDraw");
			this.groupBoxMarkDraw.Controls.Add(this.treeViewMarkingType);
			this.groupBoxMarkDraw.Name = "groupBoxMarkDraw";
			this.groupBoxMarkDraw.TabStop = false;
			// 
			// treeViewMarkingType
			// 
			resources.ApplyResources(this.treeViewMarkingType, "treeViewMarkingType");
			this.treeViewMarkingType.Name = "treeViewMarkingType";
			this.treeViewMarkingType.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMarkingType_AfterCheck);
			this.treeViewMarkingType.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewMarkingType_NodeMouseClick);
			// 
			// radioButtonSelectFromDialog
			// 
			resources.ApplyResources(this.radioButtonSelectFromDialog, "radioButtonSelectFromDialog");
			this.radioButtonSelectFromDialog.Checked = true;
			this.radioButtonSelectFromDialog.Name = "radioButtonSelectFromDialog";
			this.radioButtonSelectFromDialog.TabStop = true;
			this.radioButtonSelectFromDialog.UseVisualStyleBackColor = true;
			this.radioButtonSelectFromDialog.CheckedChanged += new System.EventHandler(this.radioButtonSelectFromDialog_CheckedChanged);
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// labelSelectedObjects
			// 
			resources.ApplyResources(this.labelSelectedObjects, "labelSelectedObjects");
			this.labelSelectedObjects.Name = "labelSelectedObjects";
			// 
			// buttonSelectFromDrawing
			// 
			resources.ApplyResources(this.buttonSelectFromDrawing, "buttonSelectFromDrawing");
			this.buttonSelectFromDrawing.Name = "buttonSelectFromDrawing";
			this.buttonSelectFromDrawing.UseVisualStyleBackColor = true;
			this.buttonSelectFromDrawing.Click += new System.EventHandler(this.buttonSelectFromDrawing_Click);
			// 
			// radioButtonSelectFromDrawing
			// 
			resources.ApplyResources(this.radioButtonSelectFromDrawing, "radioButtonSelectFromDrawing");
			this.radioButtonSelectFromDrawing.Name = "radioButtonSelectFromDrawing";
			this.radioButtonSelectFromDrawing.UseVisualStyleBackColor = true;
			this.radioButtonSelectFromDrawing.CheckedChanged += new System.EventHandler(this.radioButtonSelectFromDrawing_CheckedChanged);
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// button_Cancel
			// 
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// toolStrip_AdditionalButtons
			// 
			resources.ApplyResources(this.toolStrip_AdditionalButtons, "toolStrip_AdditionalButtons");
			this.toolStrip_AdditionalButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Help,
            this.toolStripButton_SetParam});
			this.toolStrip_AdditionalButtons.Location = new System.Drawing.Point(9, 541);
			this.toolStrip_AdditionalButtons.Name = "toolStrip_AdditionalButtons";
			// 
			// toolStripButton_Help
			// 
			this.toolStripButton_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Help, "toolStripButton_Help");
			this.toolStripButton_Help.Name = "toolStripButton_Help";
			this.toolStripButton_Help.Click += new System.EventHandler(this.toolStripButton_Help_Click);
			// 
			// toolStripButton_SetParam
			// 
			this.toolStripButton_SetParam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_SetParam, "toolStripButton_SetParam");
			this.toolStripButton_SetParam.Name = "toolStripButton_SetParam";
			this.toolStripButton_SetParam.Click += new System.EventHandler(this.toolStripButton_SetParam_Click);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.radioButtonSelectFromDialog, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelSelectedObjects, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonSelect, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonSelectFromDrawing, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.radioButtonSelectFromDrawing, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// McsMarkingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip_AdditionalButtons);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.splitContainer2);
			this.Name = "McsMarkingDialog";
			this.ShowInTaskbar = false;
			this.ResizeEnd += new System.EventHandler(this.McsMarkingDialog_ResizeEnd);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.groupBoxPossition.ResumeLayout(false);
			this.groupBoxPossition.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkDraw)).EndInit();
			this.groupBoxMarkDraw.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private SplitContainer splitContainer2;
		private SplitContainer splitContainer1;
		private GroupBox groupBoxMarkDraw;
		private GroupBox groupBox2;
		private Button buttonOk;
		private PictureBox pictureBoxMarkDraw;
		private TreeView treeViewMarkingType;
		private RadioButton radioButtonSelectFromDrawing;
		private Button buttonSelectFromDrawing;
		private RadioButton radioButtonSelectFromDialog;
		private Button buttonSelect;
		private Label labelSelectedObjects;
		private GroupBox groupBoxPossition;
		private Panel panel2;
		private RadioButton radioButtonCenter;
		private RadioButton radioButtonRightDown;
		private RadioButton radioButtonRightUp;
		private RadioButton radioButtonLeftDown;
		private RadioButton radioButtonLeftUp;
		private Button button_Cancel;
		private Renlelia.GUI.Controls.McToolStrip toolStrip_AdditionalButtons;
		private ToolStripButton toolStripButton_Help;
		private ToolStripButton toolStripButton_SetParam;
		private Button buttonCustomize;
		/// <summary>
		/// All placement patterns, filled by PatternsInitialization; its order defines the combo
		/// box indices.
		/// </summary>
		public List<IMcsMarkerPlacingPattern> _patternsAll;
		/// <summary>
		/// Per-type patterns, one per entry of _selectedObjCategories. It is public and is read
		/// only by OK here.
		/// </summary>
		public List<IMcsMarkerPlacingPattern> _patternsTypesObjects;
		private RadioButton radioButtonLeftUpOut;
		private RadioButton radioButtonRightUpOut;
		private RadioButton radioButtonRightDownOut;
		private RadioButton radioButtonLeftDownOut;
		private RadioButton radioButtonRight;
		private RadioButton radioButtonLeft;
		private RadioButton radioButtonDown;
		private RadioButton radioButtonUp;
		private ComboBox comboBoxPattern;
		private RadioButton radioButtonPatterns;
		private RadioButton radioButtonPattern;
		private RadioButton radioButtonDefault;
		private CheckBox checkBoxExclude;
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;

		#endregion

		#region MultiCAD Designer Code

		/// <summary>
		/// The same layout as InitializeComponent, but it loads resources through McCompResMan so
		/// text and layout follow the host culture. The constructor calls this one.
		/// </summary>
		void McInitializeComponent()
		{
			McsMarkingDialog.McCompResMan resources = new McCompResMan(typeof(McsMarkingDialog));
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.checkBoxExclude = new System.Windows.Forms.CheckBox();
			this.radioButtonDefault = new System.Windows.Forms.RadioButton();
			this.comboBoxPattern = new System.Windows.Forms.ComboBox();
			this.radioButtonPatterns = new System.Windows.Forms.RadioButton();
			this.radioButtonPattern = new System.Windows.Forms.RadioButton();
			this.buttonCustomize = new System.Windows.Forms.Button();
			this.groupBoxPossition = new System.Windows.Forms.GroupBox();
			this.radioButtonRight = new System.Windows.Forms.RadioButton();
			this.radioButtonLeft = new System.Windows.Forms.RadioButton();
			this.radioButtonDown = new System.Windows.Forms.RadioButton();
			this.radioButtonUp = new System.Windows.Forms.RadioButton();
			this.radioButtonRightDownOut = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftDownOut = new System.Windows.Forms.RadioButton();
			this.radioButtonRightUpOut = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftUpOut = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButtonCenter = new System.Windows.Forms.RadioButton();
			this.radioButtonRightDown = new System.Windows.Forms.RadioButton();
			this.radioButtonRightUp = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftDown = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftUp = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pictureBoxMarkDraw = new System.Windows.Forms.PictureBox();
			this.groupBoxMarkDraw = new System.Windows.Forms.GroupBox();
			this.treeViewMarkingType = new System.Windows.Forms.TreeView();
			this.radioButtonSelectFromDialog = new System.Windows.Forms.RadioButton();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.labelSelectedObjects = new System.Windows.Forms.Label();
			this.buttonSelectFromDrawing = new System.Windows.Forms.Button();
			this.radioButtonSelectFromDrawing = new System.Windows.Forms.RadioButton();
			this.buttonOk = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.toolStrip_AdditionalButtons = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButton_Help = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_SetParam = new System.Windows.Forms.ToolStripButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.groupBoxPossition.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkDraw)).BeginInit();
			this.groupBoxMarkDraw.SuspendLayout();
			this.toolStrip_AdditionalButtons.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.splitContainer1);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.checkBoxExclude);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonDefault);
			this.splitContainer1.Panel1.Controls.Add(this.comboBoxPattern);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonPatterns);
			this.splitContainer1.Panel1.Controls.Add(this.radioButtonPattern);
			this.splitContainer1.Panel1.Controls.Add(this.buttonCustomize);
			this.splitContainer1.Panel1.Controls.Add(this.groupBoxPossition);
			this.splitContainer1.Panel1.Controls.Add(this.groupBox2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.groupBoxMarkDraw);
			this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
			// 
			// checkBoxExclude
			// 
			resources.ApplyResources(this.checkBoxExclude, "checkBoxExclude");
			this.checkBoxExclude.Name = "checkBoxExclude";
			this.checkBoxExclude.UseVisualStyleBackColor = true;
			// 
			// radioButtonDefault
			// 
			resources.ApplyResources(this.radioButtonDefault, "radioButtonDefault");
			this.radioButtonDefault.Checked = true;
			this.radioButtonDefault.Name = "radioButtonDefault";
			this.radioButtonDefault.TabStop = true;
			this.radioButtonDefault.UseVisualStyleBackColor = true;
			this.radioButtonDefault.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// comboBoxPattern
			// 
			resources.ApplyResources(this.comboBoxPattern, "comboBoxPattern");
			this.comboBoxPattern.FormattingEnabled = true;
			this.comboBoxPattern.Name = "comboBoxPattern";
			// 
			// radioButtonPatterns
			// 
			resources.ApplyResources(this.radioButtonPatterns, "radioButtonPatterns");
			this.radioButtonPatterns.Name = "radioButtonPatterns";
			this.radioButtonPatterns.TabStop = true;
			this.radioButtonPatterns.UseVisualStyleBackColor = true;
			this.radioButtonPatterns.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// radioButtonPattern
			// 
			resources.ApplyResources(this.radioButtonPattern, "radioButtonPattern");
			this.radioButtonPattern.Name = "radioButtonPattern";
			this.radioButtonPattern.TabStop = true;
			this.radioButtonPattern.UseVisualStyleBackColor = true;
			this.radioButtonPattern.CheckedChanged += new System.EventHandler(this.radioButtonMarkingMethod_CheckedChanged);
			// 
			// buttonCustomize
			// 
			resources.ApplyResources(this.buttonCustomize, "buttonCustomize");
			this.buttonCustomize.Name = "buttonCustomize";
			this.buttonCustomize.UseVisualStyleBackColor = true;
			this.buttonCustomize.Click += new System.EventHandler(this.buttonCustomize_Click);
			// 
			// groupBoxPossition
			// 
			resources.ApplyResources(this.groupBoxPossition, "groupBoxPossition");
			this.groupBoxPossition.Controls.Add(this.radioButtonRight);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeft);
			this.groupBoxPossition.Controls.Add(this.radioButtonDown);
			this.groupBoxPossition.Controls.Add(this.radioButtonUp);
			this.groupBoxPossition.Controls.Add(this.radioButtonRightDownOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeftDownOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonRightUpOut);
			this.groupBoxPossition.Controls.Add(this.radioButtonLeftUpOut);
			this.groupBoxPossition.Controls.Add(this.panel2);
			this.groupBoxPossition.Name = "groupBoxPossition";
			this.groupBoxPossition.TabStop = false;
			// 
			// radioButtonRight
			// 
			resources.ApplyResources(this.radioButtonRight, "radioButtonRight");
			this.radioButtonRight.Name = "radioButtonRight";
			this.radioButtonRight.UseVisualStyleBackColor = true;
			this.radioButtonRight.Click += new System.EventHandler(this.radioButton8_CheckedChanged);
			// 
			// radioButtonLeft
			// 
			resources.ApplyResources(this.radioButtonLeft, "radioButtonLeft");
			this.radioButtonLeft.Name = "radioButtonLeft";
			this.radioButtonLeft.UseVisualStyleBackColor = true;
			this.radioButtonLeft.Click += new System.EventHandler(this.radioButton7_CheckedChanged);
			// 
			// radioButtonDown
			// 
			resources.ApplyResources(this.radioButtonDown, "radioButtonDown");
			this.radioButtonDown.Name = "radioButtonDown";
			this.radioButtonDown.UseVisualStyleBackColor = true;
			this.radioButtonDown.Click += new System.EventHandler(this.radioButton6_CheckedChanged);
			// 
			// radioButtonUp
			// 
			resources.ApplyResources(this.radioButtonUp, "radioButtonUp");
			this.radioButtonUp.Name = "radioButtonUp";
			this.radioButtonUp.UseVisualStyleBackColor = true;
			this.radioButtonUp.Click += new System.EventHandler(this.radioButton5_CheckedChanged);
			// 
			// radioButtonRightDownOut
			// 
			resources.ApplyResources(this.radioButtonRightDownOut, "radioButtonRightDownOut");
			this.radioButtonRightDownOut.Name = "radioButtonRightDownOut";
			this.radioButtonRightDownOut.UseVisualStyleBackColor = true;
			this.radioButtonRightDownOut.Click += new System.EventHandler(this.radioButton4_CheckedChanged);
			// 
			// radioButtonLeftDownOut
			// 
			resources.ApplyResources(this.radioButtonLeftDownOut, "radioButtonLeftDownOut");
			this.radioButtonLeftDownOut.Name = "radioButtonLeftDownOut";
			this.radioButtonLeftDownOut.UseVisualStyleBackColor = true;
			this.radioButtonLeftDownOut.Click += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// radioButtonRightUpOut
			// 
			resources.ApplyResources(this.radioButtonRightUpOut, "radioButtonRightUpOut");
			this.radioButtonRightUpOut.Name = "radioButtonRightUpOut";
			this.radioButtonRightUpOut.UseVisualStyleBackColor = true;
			this.radioButtonRightUpOut.Click += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButtonLeftUpOut
			// 
			resources.ApplyResources(this.radioButtonLeftUpOut, "radioButtonLeftUpOut");
			this.radioButtonLeftUpOut.Name = "radioButtonLeftUpOut";
			this.radioButtonLeftUpOut.UseVisualStyleBackColor = true;
			this.radioButtonLeftUpOut.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.radioButtonCenter);
			this.panel2.Controls.Add(this.radioButtonRightDown);
			this.panel2.Controls.Add(this.radioButtonRightUp);
			this.panel2.Controls.Add(this.radioButtonLeftDown);
			this.panel2.Controls.Add(this.radioButtonLeftUp);
			this.panel2.Name = "panel2";
			// 
			// radioButtonCenter
			// 
			resources.ApplyResources(this.radioButtonCenter, "radioButtonCenter");
			this.radioButtonCenter.Name = "radioButtonCenter";
			this.radioButtonCenter.UseVisualStyleBackColor = true;
			this.radioButtonCenter.Click += new System.EventHandler(this.radioButtonCenter_CheckedChanged);
			// 
			// radioButtonRightDown
			// 
			resources.ApplyResources(this.radioButtonRightDown, "radioButtonRightDown");
			this.radioButtonRightDown.Name = "radioButtonRightDown";
			this.radioButtonRightDown.UseVisualStyleBackColor = true;
			this.radioButtonRightDown.Click += new System.EventHandler(this.radioButtonRightDown_CheckedChanged);
			// 
			// radioButtonRightUp
			// 
			resources.ApplyResources(this.radioButtonRightUp, "radioButtonRightUp");
			this.radioButtonRightUp.Checked = true;
			this.radioButtonRightUp.Name = "radioButtonRightUp";
			this.radioButtonRightUp.TabStop = true;
			this.radioButtonRightUp.UseVisualStyleBackColor = true;
			this.radioButtonRightUp.Click += new System.EventHandler(this.radioButtonRightUp_CheckedChanged);
			// 
			// radioButtonLeftDown
			// 
			resources.ApplyResources(this.radioButtonLeftDown, "radioButtonLeftDown");
			this.radioButtonLeftDown.Name = "radioButtonLeftDown";
			this.radioButtonLeftDown.UseVisualStyleBackColor = true;
			this.radioButtonLeftDown.Click += new System.EventHandler(this.radioButtonLeftDown_CheckedChanged);
			// 
			// radioButtonLeftUp
			// 
			resources.ApplyResources(this.radioButtonLeftUp, "radioButtonLeftUp");
			this.radioButtonLeftUp.Name = "radioButtonLeftUp";
			this.radioButtonLeftUp.UseVisualStyleBackColor = true;
			this.radioButtonLeftUp.Click += new System.EventHandler(this.radioButtonLeftUp_CheckedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.pictureBoxMarkDraw);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// pictureBoxMarkDraw
			// 
			resources.ApplyResources(this.pictureBoxMarkDraw, "pictureBoxMarkDraw");
			this.pictureBoxMarkDraw.BackColor = System.Drawing.Color.White;
			this.pictureBoxMarkDraw.ErrorImage = null;
			this.pictureBoxMarkDraw.InitialImage = null;
			this.pictureBoxMarkDraw.Name = "pictureBoxMarkDraw";
			this.pictureBoxMarkDraw.TabStop = false;
			// 
			// groupBoxMarkDraw
			// 
			resources.ApplyResources(this.groupBoxMarkDraw, "groupBoxMarkDraw");
			this.groupBoxMarkDraw.Controls.Add(this.treeViewMarkingType);
			this.groupBoxMarkDraw.Name = "groupBoxMarkDraw";
			this.groupBoxMarkDraw.TabStop = false;
			// 
			// treeViewMarkingType
			// 
			resources.ApplyResources(this.treeViewMarkingType, "treeViewMarkingType");
			this.treeViewMarkingType.Name = "treeViewMarkingType";
			this.treeViewMarkingType.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMarkingType_AfterCheck);
			this.treeViewMarkingType.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewMarkingType_NodeMouseClick);
			// 
			// radioButtonSelectFromDialog
			// 
			resources.ApplyResources(this.radioButtonSelectFromDialog, "radioButtonSelectFromDialog");
			this.radioButtonSelectFromDialog.Checked = true;
			this.radioButtonSelectFromDialog.Name = "radioButtonSelectFromDialog";
			this.radioButtonSelectFromDialog.TabStop = true;
			this.radioButtonSelectFromDialog.UseVisualStyleBackColor = true;
			this.radioButtonSelectFromDialog.CheckedChanged += new System.EventHandler(this.radioButtonSelectFromDialog_CheckedChanged);
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// labelSelectedObjects
			// 
			resources.ApplyResources(this.labelSelectedObjects, "labelSelectedObjects");
			this.labelSelectedObjects.Name = "labelSelectedObjects";
			// 
			// buttonSelectFromDrawing
			// 
			resources.ApplyResources(this.buttonSelectFromDrawing, "buttonSelectFromDrawing");
			this.buttonSelectFromDrawing.Name = "buttonSelectFromDrawing";
			this.buttonSelectFromDrawing.UseVisualStyleBackColor = true;
			this.buttonSelectFromDrawing.Click += new System.EventHandler(this.buttonSelectFromDrawing_Click);
			// 
			// radioButtonSelectFromDrawing
			// 
			resources.ApplyResources(this.radioButtonSelectFromDrawing, "radioButtonSelectFromDrawing");
			this.radioButtonSelectFromDrawing.Name = "radioButtonSelectFromDrawing";
			this.radioButtonSelectFromDrawing.UseVisualStyleBackColor = true;
			this.radioButtonSelectFromDrawing.CheckedChanged += new System.EventHandler(this.radioButtonSelectFromDrawing_CheckedChanged);
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// button_Cancel
			// 
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// toolStrip_AdditionalButtons
			// 
			resources.ApplyResources(this.toolStrip_AdditionalButtons, "toolStrip_AdditionalButtons");
			this.toolStrip_AdditionalButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Help,
            this.toolStripButton_SetParam});
			this.toolStrip_AdditionalButtons.Location = new System.Drawing.Point(9, 541);
			this.toolStrip_AdditionalButtons.Name = "toolStrip_AdditionalButtons";
			// 
			// toolStripButton_Help
			// 
			this.toolStripButton_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Help, "toolStripButton_Help");
			this.toolStripButton_Help.Name = "toolStripButton_Help";
			this.toolStripButton_Help.Click += new System.EventHandler(this.toolStripButton_Help_Click);
			// 
			// toolStripButton_SetParam
			// 
			this.toolStripButton_SetParam.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_SetParam, "toolStripButton_SetParam");
			this.toolStripButton_SetParam.Name = "toolStripButton_SetParam";
			this.toolStripButton_SetParam.Click += new System.EventHandler(this.toolStripButton_SetParam_Click);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.radioButtonSelectFromDialog, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelSelectedObjects, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonSelect, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonSelectFromDrawing, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.radioButtonSelectFromDrawing, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// McsMarkingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip_AdditionalButtons);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.splitContainer2);
			this.Name = "McsMarkingDialog";
			this.ShowInTaskbar = false;
			this.ResizeEnd += new System.EventHandler(this.McsMarkingDialog_ResizeEnd);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.groupBoxPossition.ResumeLayout(false);
			this.groupBoxPossition.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMarkDraw)).EndInit();
			this.groupBoxMarkDraw.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// A resource manager that resolves entries in the culture returned by
		/// McContext.GetCulture. When that lookup throws, it falls back to the default lookup.
		/// </summary>
		private class McCompResMan : System.ComponentModel.ComponentResourceManager
		{
			private System.Globalization.CultureInfo Culture
			{
				get
				{
					return Pelvira.AplicationServices.McContext.GetCulture();
				}
			}
			public McCompResMan(Type t)
				: base(t)
			{ }
			/// <summary>
			/// Any exception in the culture-specific lookup is swallowed, and the lookup is retried
			/// with the thread's current UI culture.
			/// </summary>
			public override object GetObject(string name)
			{
				try
				{
					return base.GetObject(name, Culture);
				}
				catch
				{ }
				return base.GetObject(name);
			}
			/// <summary>
			/// This method hides the non-virtual base GetStream rather than overriding it, so the
			/// fallback applies only to calls made through McCompResMan.
			/// </summary>
			public System.IO.UnmanagedMemoryStream GetStream(string name)
			{
				try
				{
					return base.GetStream(name, Culture);
				}
				catch
				{ }
				return base.GetStream(name);
			}
			public override string GetString(string name)
			{
				try
				{
					return base.GetString(name, Culture);
				}
				catch
				{ }
				return base.GetString(name);
			}
			/// <summary>
			/// The culture argument is ignored in favor of the host culture, with the invariant
			/// culture tried next. If both fail, the error is swallowed and the control keeps the
			/// properties set in code.
			/// </summary>
			public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
			{
				try
				{
					base.ApplyResources(value, objectName, Culture);
				}
				catch
				{
					try
					{
						base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch
					{ }
				}
			}
		}
	}
}
