/*
 * A properties-dialog page for editing the finishing rows of one or more objects. SetObjects wraps
 * each object id in an ObjectInfo and merges them with ObjectInfo.CrossObjects into
 * m_garnitureElements, which the grid shows through m_objectsSource. With exactly one object, a
 * second panel lists that object's wall groups and draws its wall segments in McPainter and
 * InObjectPainter; clicking a segment moves it between groups, and PropertyChanged events on
 * m_garnitureElements make the dependent rows recalculate. The host must call SetObjects with at
 * least one object before Load, because InitPainter reads m_objects[0]. Edits reach the objects
 * only through SaveChanges, which runs on BTN_OK and on CALL_CREATEGARNITURE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;

using Pelvira;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira.Services;
using Pelvira.Geometry;
using Pelvira.Painter;
using Pelvira.DatabaseServices;
using Pelvira.WinForms;

using Renlelia.Settings;
using Renlelia.Util;
using Renlelia.WinForms;
using Renlelia.GUI.Controls;


namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Элемент управления для редактирования отделки помещения
	/// </summary>
	internal partial class GarnitureCtrl : UserControl, IMgdDialog
	{
		/// <summary>
		/// The id list passed to SetObjects. Its count decides the mode: more than one disables row
		/// moving and hides the wall panel, and exactly one enables wall groups.
		/// </summary>
		private List<McObjectId> m_objects;
		/// <summary>
		/// One entry for each id whose ObjectInfo.Init succeeded, so it can be shorter than
		/// m_objects. The Dispose override in the designer file disposes and clears these entries.
		/// </summary>
		private List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();
        /// <summary>
        /// The merged rows of all objects and the data source of the grid. It is replaced by a new
        /// CrossObjects result after every row move, and it is disposed in Dispose.
        /// </summary>
        private GarnitureCollection m_garnitureElements;

        // наборы видов для combo
        private List<ComboInfoItem> m_calculateTypes = new List<ComboInfoItem>();

        // painter objects
        private McPainter m_painter;
        /// <summary>
        /// Draws the same segment geometry inside the drawing itself, so a highlight or a recolour
        /// is applied to both painters.
        /// </summary>
        private InObjectPainter m_objectPainter;
        /// <summary>
        /// Taken from the single object's ObjectInfo. It stays null in multi-object mode, which
        /// makes UpdatePainter return early and makes BuildCalculateTypesDataSource collect group
        /// names from the rows instead.
        /// </summary>
        private WallGroupsManager m_wallGroupManager;
        /// <summary>
        /// The painter id currently under the mouse. A default-constructed McObjectId (IsNull)
        /// means nothing is highlighted.
        /// </summary>
        private McObjectId m_idHighLighted;
        /// <summary>
        /// Maps the Guid-based ids given to painter entities back to wall segment indexes. It is
        /// rebuilt only when UpdatePainter runs with regenerate set.
        /// </summary>
        private Dictionary<McObjectId, LoopIndex> m_mapIdToSegment = new Dictionary<McObjectId, LoopIndex>();

        /// <summary>
        /// Set through SetParameter("changed"). It is invoked on a cell change, a row addition or a
        /// row removal, but only while this control holds focus.
        /// </summary>
        private Action OnChangedContent = null;

        /// <summary>
        /// Uses McInitializeComponent so resources follow the application culture.
        /// AutoGenerateColumns is cleared again so the grid shows only the seven designer columns
        /// bound by DataPropertyName.
        /// </summary>
        public GarnitureCtrl()
        {
            Tag = "NoAutoPos"; // ReParentDialog в этом случае положение будет определяться по схеме
            McInitializeComponent();

            dataGridView1.AutoGenerateColumns = false;
        }
           

        #region IMgdDialog Member
        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// Reading Handle makes WinForms create the window handle if it does not exist yet.
        /// </summary>
        public IntPtr GetHandle()
        {
            return this.Handle;
        }

        /// <summary>
        /// Returns false only for a null list. An empty list yields an empty collection and returns
        /// true, but leaves the wall panel unset. The earlier ObjectInfo entries are cleared, not
        /// disposed, before the list is rebuilt.
        /// </summary>
        public bool SetObjects(List<McObjectId> objects)
        {
            m_objects = objects;

            // объекты
            m_objectInfoList.Clear();
            if (m_objects == null)
                return false;

            foreach (var item in m_objects)
            {
                ObjectInfo obj = new ObjectInfo();
                // Ids whose Init fails are skipped silently, so their rows never appear in the
                // grid.
                if (obj.Init(item))
                {
                    m_objectInfoList.Add(obj);
                }

            }
            // общий перечень инф. блоков
            m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            // Rebinding replaces every grid row with the merged collection.
            m_objectsSource.DataSource = m_garnitureElements;


            // Кнопки перемещения записей разрешены, когда только один объект
            if(m_objects.Count > 1)
            {
                // Row moving reorders only the first object's XML, so it is turned off when
                // several objects are edited together.
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
                // строим перечень видов расчета для совместного случая
                BuildCalculateTypesDataSource();
            }
            else if(m_objects.Count == 1)
            {
                // In single-object mode the group list comes from this object. The callback is
                // assigned, not added, so this control replaces any earlier subscriber.
                m_wallGroupManager = m_objectInfoList[0].WallGroups;
                m_wallGroupManager.WallGroupsChanged = WallGroupsChanged;
                // Called directly so the list view and the calculation types are filled without
                // waiting for a change notification.
                WallGroupsChanged(this.m_wallGroupManager, false);
                // строим перечень видов расчета. Список формируется по перечню объектов
                // блока
            }

            return true;

        }
        /// <summary>
        /// Dispatches host commands by event code. It returns true for every code it handles, and
        /// false for unknown codes or a CALL_CREATEGARNITURE whose param1 is not an id list.
        /// </summary>
        public bool OnEvent(int Event, Object param1, Object param2)
        {
            // команда на применение изменений
            if (Event == (int)Events.BTN_OK)
            {
                // пройтись по всем объектам и сохранить данные
                m_objectInfoList.ForEach((obj) =>
                {
                    // Each ObjectInfo writes its own pending changes back to its object.
                    obj.SaveChanges();
                });


                // Сохраняем предпочтительные значения для комбо
                foreach (GarnitureInfo item in m_garnitureElements)
                {
                    // Records every row's element, finishing and calculation combination in the
                    // shared preference source, so later dropdowns can offer them.
                    ObjectInfo.CommonGarnitureSource.Add(item.ElementType, item.Garniture, item.CalculateBy, false);
                }

                return true;
            }

            // команда сброс изменений
            if (Event == (int)Events.BTN_CANCEL)
            {
                // Only the cell being edited is discarded. Nothing here calls SaveChanges, so
                // committed row values are never written to the objects.
                dataGridView1.CancelEdit();

                return true;
            }
            // на вызов помощи
            if(Event == (int)Events.BTN_HELP)
            {
                // Falls back to this control's handle when param2 is not a window.
                IWin32Window w = param2 as IWin32Window;
                if (w == null)
                    w = this;

                McContext.CallHelp("MCS_HELP_GARNITURE", w.Handle);
                return true;
            }

            // вызов опций
            if(Event == (int)Events.CALL_OPTION)
            {
                McParamManager.CallOptions("18048",this.ParentForm);
                return true;
            }

            // команда на refresh
            // используется, например при переключении с другой вкладки формы свойств
            if(Event == (int)Events.BTN_REFRESH)
            {
                // Every row recomputes its derived values before the repaint, so geometry changed
                // on another tab shows up here.
                foreach (GarnitureInfo item in m_garnitureElements)
                {
                    item.RecalculateAndNotify();
                }
                dataGridView1.Refresh();
                return true;
            }

            // Сохранить в реесстре параметры отображения
            if(Event == (int)Events.PALETTE_HIDE)
            {
                // Display settings are saved only in single-object mode, the only mode where the
                // wall panel and its toggle are available.
                if(m_objects.Count == 1)
                {
                    McRegStorage storage = new McRegStorage("renlelia\\garnitureCtl");
                    storage["show_wall_pickup"] = toolStripButton_showWalls.Checked;
                    // Stored as a fraction of the width so it survives resizing; for example, 400
                    // px of 600 px is saved as about 0.667. Load multiplies it back by the width
                    // current at that time.
                    storage["spliterdistance"] = ((double)this.splitContainer1.SplitterDistance)/((double)this.splitContainer1.Size.Width);
                }
                
                return true;
            }

            if(Event == (int)Events.CALL_CREATEGARNITURE)
            {
                // param1 must be a List of opening ids; any other value returns false without
                // touching the rows.
                List<McObjectId> objOpennings = param1 as List<McObjectId>;
                if (objOpennings == null)
                    return false;

                // удаляем все инф блоки проемов
                for (int i = 0; i < m_garnitureElements.Count; i++)
                {
                    // Removes the rows calculated by "aperture" whose first property source has an
                    // "auto" entry. The i-- keeps the index on the element that shifts into slot
                    // i; for example, with matching rows at 2 and 3, row 2 is removed, i returns
                    // to 2, and the former row 3 is checked next.
                    if (m_garnitureElements[i].CalculateBy == "aperture" &&
                        m_garnitureElements[i].props[0].ObjectProperties["auto"] != null)
                    {
                        m_garnitureElements.RemoveAt(i--);
                    }
                }


                // пробегаемся и добавляем
                foreach (McObjectId openingId in objOpennings)
                {
                    // Параметры по объекту
                    var p = openingId.GetObject().Cast<McPropertySource>();
                    // Openings that do not expose McPropertySource are skipped.
                    if (p == null) 
                        continue;

                    // The row created by CreateNew is added to the binding list once filled in.
                    var newObj = ObjectInfo.CreateNew(m_objectInfoList);
                    newObj.CalculateBy = "aperture";
                    newObj.ElementType = RoomDialogResources.GarnitureCtl_WallsAndPartitions;
                    newObj.RealValue = Convert.ToDouble(p.ObjectProperties["rS"]);
                    // BindingSource.Add inserts the prepared row directly; ObjectsSource_AddingNew
                    // is not involved.
                    m_objectsSource.Add(newObj);
                }

                // Unlike normal edits, the generated opening rows are written to the objects at
                // once.
                m_objectInfoList.ForEach((obj) =>
                {
                    obj.SaveChanges();
                });
                return true;
            }

            return false;

        }

        /// <summary>
        /// Only the "changed" key with an Action value is accepted; every other name or value
        /// returns false.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            if (name == "changed")
            {
                if (val != null && val is Action )
                {
                    // The stored Action is the one raised by the row and cell change handlers.
                    this.OnChangedContent = val as Action;
                    return true;
                }
            }
            return false;
        }

        public object GetParameter(string name)
        {
            return null;
        }

        public bool ShowForm(IWin32Window parent)
        {
            return false;
        }

        /// <summary>
        /// Disposing also disposes every ObjectInfo and the merged collection through the Dispose
        /// override in the designer file.
        /// </summary>
        public void Clear()
        {
            Dispose();
        }

        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }


        #endregion

        /// <summary>
        /// Runs after SetObjects. It assigns images, restores the wall panel state, fills the
        /// element dropdown and then creates and draws the painter.
        /// </summary>
        private void GarnitureCtrl_Load(object sender, EventArgs e)
        {
			// инициализация изображений
			ImageList imageList = McContext.GetImageList(true);

			// This renderer replaces the system renderer chosen in the designer for the bottom
			// strip.
			this.m_toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
			this.m_toolStrip1.ImageList = imageList;
            // Both strips share one image list, so the ImageIndex values below refer to
            // McContext.GetImageList(true).
            this.m_wallGroupToolStrip.ImageList = imageList;

			// выравниваем минимальную высоту строки. Без этого неправильно исчезает выделение выбранной строки
			dataGridView1.RowTemplate.MinimumHeight = dataGridView1.RowTemplate.Height;

			this.toolStripButton1.ImageIndex = 2;
			this.toolStripButton2.ImageIndex = 3;
			this.toolStripButton3.ImageIndex = 215;
			this.toolStripButton4.ImageIndex = 214;
            this.toolStripButton_showWalls.ImageIndex = 345;
            this.toolStripSaveAsDefault.ImageIndex = 165;

            this.toolStripButton_NewWallGroup.ImageIndex = 2;
            this.toolStripButton_DeleteGroup.ImageIndex = 3;
            this.toolStripButton_GetFromDrawing.ImageIndex = 163;

            // кнопки и позиции разделителя для окна геро зон
            if (m_objects != null && m_objects.Count > 1)
            {
                // Multi-object mode has no wall groups to show, so the toggle is disabled and the
                // panel is collapsed whatever was saved.
                this.toolStripButton3.Enabled = false;
                this.toolStripButton4.Enabled = false;
                this.toolStripButton_showWalls.Enabled = false;
                splitContainer1.Panel2Collapsed = true;
            }
            else
            {
                bool showWalls = false;
                Renlelia.Settings.McRegStorage storage = new Renlelia.Settings.McRegStorage("renlelia\\garnitureCtl");
                // With no saved settings the panel stays hidden and the splitter defaults to two
                // thirds; for example, a width of 600 gives (int)(600 * 0.666) = 399.
                if (storage.ContainsKey("show_wall_pickup"))
                {
                    showWalls = Convert.ToBoolean(storage["show_wall_pickup"]);
                    // The saved fraction times the current width; for example, 0.667 * 900 rounds
                    // to 600.
                    splitContainer1.SplitterDistance = Convert.ToInt32(Convert.ToDouble(storage["spliterdistance"]) * splitContainer1.Size.Width);
                }
                else
                {
                    splitContainer1.SplitterDistance = (int)(splitContainer1.Size.Width * 0.666);
                }
                this.toolStripButton_showWalls.Checked = showWalls;
                // The panel is visible exactly when the toggle is checked.
                splitContainer1.Panel2Collapsed = !this.toolStripButton_showWalls.Checked;
            }
            
            // Формируем перечень предпочтительных элемнтов
            m_elementTypeSource.DataSource = ObjectInfo.CommonGarnitureSource.GetListTypes();

            // Repeats the fill from SetObjects, so the list and the calculation types match the
            // manager at load time.
            if (m_wallGroupManager != null)
            {
                WallGroupsChanged(this.m_wallGroupManager, false);
                m_wallGroupManager.WallGroupsChanged = WallGroupsChanged;
            }

            // больше строк в ячейке
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;

            // InitPainter reads m_objects[0]. UpdatePainter draws nothing without a wall group
            // manager, so in multi-object mode the painter stays empty.
            InitPainter();
            UpdatePainter(true);
        }

        /// <summary>
        /// Fills the calculation-type dropdown in a fixed order: area, one entry for each wall
        /// group, the three perimeter variants, modifier and opening. Values are the CalculateBy
        /// strings stored in the rows; ComboInfoItem.Value is bound as the value member and
        /// DispValue as the display text.
        /// </summary>
        private void BuildCalculateTypesDataSource()
        {
            // строим перечень видов расчета. Список формируется по перечню объектов
            // блока
            m_calculateTypes.Clear();
            // площадь
            m_calculateTypes.Add(new ComboInfoItem("square", RoomDialogResources.GarnitureCtl_Area));

            // Group names come from the manager when there is one. Otherwise they come from the
            // rows calculated by wall area, and one entry is added for each such row.
            if(m_wallGroupManager != null)
            {
                foreach (var item in m_wallGroupManager.WallGroups)
                {
                    // For a group named G, the display text is the wall-area caption, a colon and
                    // G, and the value is "wall_area:G".
                    var disp = string.Format("{0}:{1}", RoomDialogResources.GarnitureCtl_WallArea, item);
                    var value = string.Format("wall_area:{0}", item);

                    // Для основной группы значение должно быть ровно тем, что выбрано по незнанию
                    // в старых помещениях
                    if(item == RoomDialogResources.GarnitureCtl_MainWallGroup)
                    {
                        // The main group keeps the plain "wall_area" value, so older rows that
                        // hold that value still match an entry.
                        value = "wall_area";
                    }

                    m_calculateTypes.Add(new ComboInfoItem(value, disp));
                }
            }
            else
            {
                foreach (var item in m_garnitureElements)
                {
                    if (item.IsWallArea)
                    {
                        var wallGroupName = item.GetWallGroupName(item.CalculateBy);

                        var disp = string.Format("{0}:{1}", RoomDialogResources.GarnitureCtl_WallArea, wallGroupName);
                        var value = string.Format("wall_area:{0}", wallGroupName);

                        // Для основной группы значение должно быть ровно тем, что выбрано по незнанию
                        // в старых помещениях
                        if (wallGroupName == RoomDialogResources.GarnitureCtl_MainWallGroup)
                        {
                            value = "wall_area";
                        }

                        m_calculateTypes.Add(new ComboInfoItem(value, disp));
                    }
                }
            }

            // Периметр
            m_calculateTypes.Add(new ComboInfoItem("perimeter", RoomDialogResources.GarnitureCtl_Perimeter));
            // периметр без раскрытий
            m_calculateTypes.Add(new ComboInfoItem("perimeter_except_doorways", RoomDialogResources.GarnitureCtl_PerimeterExceptDoorways));
            // периметр только раскрытия
            m_calculateTypes.Add(new ComboInfoItem("perimeter_doorways_only", RoomDialogResources.GarnitureCtl_PerimeterDoorwaysOnly));
            // поправочный (но не пользователем)
            m_calculateTypes.Add(new ComboInfoItem("modificator", RoomDialogResources.GarnitureCtl_Modifier));
            // сумма раскрытий (определяется не пользователем)
            m_calculateTypes.Add(new ComboInfoItem("aperture", RoomDialogResources.GarnitureCtl_Opening));

            // Assigning the list rebinds the dropdown source of columnCalculation.
            m_calculateSource.DataSource = m_calculateTypes;
        }

        /// <summary>
        /// Добавление объектов
        /// </summary>
        private void ObjectsSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            // Rows started from the grid's new-row line get a GarnitureInfo created against all
            // edited objects.
            e.NewObject = ObjectInfo.CreateNew(m_objectInfoList);
        }


        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
        }

        /// <summary>
        /// The finishing dropdown depends on the row's element type and calculation type, so its
        /// list is rebuilt each time a finishing cell starts editing.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // если начинаем редактировать garniture, то формируем источник для комбо
            if (e.ColumnIndex == this.columnGarniture.Index)
            {
                // The binding source's Current is taken as the row being edited.
                GarnitureInfo info = m_objectsSource.Current as GarnitureInfo;
                (dataGridView1.CurrentCell as DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxCell).ListDataSource =
                                        ObjectInfo.CommonGarnitureSource.GetList(info.ElementType, info.TypeCalculateBy);
            }

            // проверка свежедобавленной строки на изменение - устанвока в dirty
            if (dataGridView1.Rows[e.RowIndex].IsNewRow)
            {
                // Marking the new row dirty makes the grid commit it even if the user leaves
                // without typing anything.
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Greys the height, area, thickness and finishing cells whenever the row's flags make them
        /// non-editable. The rules match CellEnter and UpdateCellsInRow. Area is checked with the
        /// inverted IsValueEnabled flag. Any exception is swallowed, so painting continues.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // если это не тот инф блок, то ничего не делаем
            // для выделенной строки такая ситуация возникает всегда, когда происходит обновление ячеек зависящих
            // от этой строки
            if (dataGridView1.Rows[e.RowIndex].Index != e.RowIndex)
                return;

            try
            {
                // Rows without a GarnitureInfo, such as the grid's new-row line, keep their
                // default style.
                GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
                if (info == null)
                    return;

                // только для 4 ячеек
                if (e.ColumnIndex == this.columnHeight.Index)
                {
                    if (info.IsHeightDisabled)
                    {
                        e.CellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == this.columnArea.Index)
                {
                    if (!info.IsValueEnabled)
                    {
                        e.CellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == this.columntThickness.Index)
                {
                    if (info.IsThicknessDisabled)
                    {
                        e.CellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == this.columnGarniture.Index)
                {
                    if (info.IsGarnitureDisabled)
                    {
                        e.CellStyle.BackColor = System.Drawing.SystemColors.ControlLight;
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Empty input is not rejected. The cell's current value is put back into the editor, so
        /// committing leaves the cell unchanged.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // если значение пустое, то подставляем старое значение
            if (Util.IsEmpty(Convert.ToString(e.FormattedValue)))
            {
                // The cell value is cast to string, so this works only for columns bound to string
                // properties.
                string oldVal = (string)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                // подставляем в редактор
                if (dataGridView1.EditingControl != null)
                {
                    IDataGridViewEditingControl editControl = dataGridView1.EditingControl as IDataGridViewEditingControl;
                    if (editControl != null)
                    {
                        // Editors that implement IDataGridViewEditingControl get the value through
                        // EditingControlFormattedValue; any other editor gets it through Text.
                        editControl.EditingControlFormattedValue = oldVal;
                    }
                    else
                    {
                        dataGridView1.EditingControl.Text = oldVal;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a blank row above the current one and moves the current cell to column 0 of the
        /// new row. The pending edit is cancelled first, so the insertion does not commit it.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // вставляем строку перед текущей
            if (dataGridView1.CurrentRow != null)
            {
                dataGridView1.CancelEdit();

                // вставляем перед выделенной
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                // IndexOf returns -1 when the current row is not in the source, for example the
                // grid's new-row line, and nothing is inserted.
                if (index >= 0)
                {
                    m_objectsSource.Insert(index, ObjectInfo.CreateNew(m_objectInfoList));
                    dataGridView1.CurrentCell = dataGridView1[0, index];
                }
            }
        }

        /// <summary>
        /// Removes either the selected rows or, when none are selected, the current row. Each
        /// removal raises RowsRemoved, which reports a change to the host.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // удаляем текущую строку
            // если ничего не выделено, то просто удаляем текущую строку
            // если выделен то удаляем выделенные
            if (dataGridView1.SelectedRows.Count == 0)
            {
                if (dataGridView1.CurrentRow != null)
                {
                    // The pending edit is committed before its row is removed.
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    m_objectsSource.Remove(dataGridView1.CurrentRow.DataBoundItem);
                }
            }
            else
            {
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    m_objectsSource.Remove(row.DataBoundItem);
                }
            }
        }

        /// <summary>
        /// Moves the current row up by reordering its XML node in the first object, then rebuilding
        /// the merged rows from the objects. This relies on sibling order matching row order; for
        /// example, a row at index 3 moves before its previous sibling and the cursor goes to row
        /// 2.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // перемещение выделенной строки вверх
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                // The first row (index 0) has no previous sibling to move before, so nothing
                // happens.
                if (index > 0)
                {
                    // меняем местами строки - но только в первом объекте, т.к. своство удаления и добавления
                    // лишних свойств распространяется только на первый объект
                    XmlNode node = (dataGridView1.CurrentRow.DataBoundItem as GarnitureInfo).props[0].Node;
                    // заменяем на предыдущий узел 
                    node.ParentNode.InsertBefore(node, node.PreviousSibling);

                    // Rebuilding the collection is what makes the new XML order visible in the
                    // grid.
                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index-1];
                }
            }
        }

        /// <summary>
        /// Mirrors the move-up handler. Every row except the last is placed after its next sibling,
        /// and the cursor follows it to index + 1.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // перемещение выделенной строки вниз
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (index < m_objectsSource.Count - 1)
                {
                    // меняем местами строки
                    XmlNode node = (dataGridView1.CurrentRow.DataBoundItem as GarnitureInfo).props[0].Node;
                    // заменяем на следующий узел 
                    node.ParentNode.InsertAfter(node, node.NextSibling);

                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index + 1];
                }
            }
        }

        /// <summary>
        /// Saves the single edited object's finishing set as the default and then raises
        /// PROPERTIES_CHANGE on its entity. With several objects the button does nothing.
        /// </summary>
        private void toolStripSaveAsDefault_Click(object sender, EventArgs e)
        {
            if (m_objectInfoList.Count == 1)
            {
                ObjectInfo.CommonGarnitureSource.SaveDefultGarniture(m_objectInfoList[0].GetGarnitureRoot());

                // вызываем событие refresh для объекта
                McEntity ent = m_objectInfoList[0].source.Cast<McEntity>();
                if (ent != null)
                    ent.OnEvent(McEntity.Events.PROPERTIES_CHANGE, null);
            }
        }

        /// <summary>
        /// Sets ReadOnly on the height, area, thickness and finishing cells from the row's current
        /// flags as the user enters them. The rules are the same as the colouring in
        /// CellFormatting.
        /// </summary>
        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // начинаем редактирование ячейки               
            GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            // The new-row line has no bound item, so its cells keep their current ReadOnly state.
            if (info == null)
                return;

            // только для четырех ячеек
            if (e.ColumnIndex == this.columnHeight.Index)
            {
                if (info.IsHeightDisabled)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
            }
            else if (e.ColumnIndex == this.columnArea.Index)
            {
                if (info.IsValueEnabled)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
            else if (e.ColumnIndex == this.columntThickness.Index)
            {
                if (info.IsThicknessDisabled)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
            }
            else if (e.ColumnIndex == this.columnGarniture.Index)
            {
                if (info.IsGarnitureDisabled)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
            }
        }

        /// <summary>
        /// Bad input keeps the cell in edit mode and no exception is rethrown, so the grid does not
        /// show its default error report.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
            e.ThrowException = false;
        }

        /// <summary>
        /// Reports the change to the host, then lets dependent rows recalculate. Header events (row
        /// -1) are ignored. The focus check means changes made from code while the control is
        /// unfocused are not reported.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            // ячейка редактировалась - включаем признак, что диалог что-то изменил
            if (this.ContainsFocus && this.OnChangedContent != null)
            {
                this.OnChangedContent();
            }


            GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            if (info != null)
            {
                // если изменяем тип расчета, значение, элемент
                // то надо обновить остальные записи
                if (info.IsWallArea)
                {
                    // изменили толщину - наVание группы может остаться таким же, но количество элементов
                    // поэтому надо установить признак изменения других плдощадей
                    if (e.ColumnIndex == this.columntThickness.Index)
                    {
                        // For a wall-area row, a thickness change can alter other groups' areas
                        // even when the group name stays the same, so the whole collection is
                        // notified with a null sender.
                        PropertyChangedEventArgs newEvnt = new PropertyChangedEventArgs("OtherWallAreas");
                        m_garnitureElements.OnPropertyChangedEventHandler(null, newEvnt);
                    }
                    else if (e.ColumnIndex == this.columnElement.Index || e.ColumnIndex == this.columnCalculation.Index)
                        {
                        // изменилось имя группы или вид рассчета -> надо обновить и предыдущую и новую группы
                        PropertyChangedEventArgs newEvnt = new PropertyChangedEventArgs("Openings");
                        // A new element or calculation type can move the row to another group.
                        // "Openings" is sent with the row itself as sender so both the old and the
                        // new group are updated.
                        m_garnitureElements.OnPropertyChangedEventHandler(info, newEvnt);
                    }
                }
                else
                {
                    // Rows that are not wall-area rows recalculate only themselves.
                    info.RecalculateAndNotify();
                }
                // Flags may have changed with the edit, so ReadOnly is reapplied and the whole
                // grid is repainted because other rows may now show different values.
                UpdateCellsInRow(e.RowIndex);
                dataGridView1.Refresh();
            }
        }

        /// <summary>
        /// Applies the four ReadOnly rules used by CellEnter to every dependent cell of one row at
        /// once; area is locked when IsValueEnabled is false.
        /// </summary>
        private void UpdateCellsInRow(int rowIndex)
        {
            DataGridViewRow row = dataGridView1.Rows[rowIndex];
            GarnitureInfo ginfo = row.DataBoundItem as GarnitureInfo;
            if(ginfo != null)
            {
                row.Cells[this.columnGarniture.Index].ReadOnly = ginfo.IsGarnitureDisabled;
                row.Cells[this.columnHeight.Index].ReadOnly = ginfo.IsHeightDisabled;
                row.Cells[this.columntThickness.Index].ReadOnly = ginfo.IsThicknessDisabled;
                row.Cells[this.columnArea.Index].ReadOnly = !ginfo.IsValueEnabled;
            }
        }

        /// <summary>
        /// Добавлена строка
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // ячейка редактировалась - включаем признак, что диалог что-то изменил
            if (this.ContainsFocus && this.OnChangedContent != null)
            {
                // Rows added by code while another control has focus are not reported.
                this.OnChangedContent();
            }
        }

        /// <summary>
        /// Удалена строка
        /// </summary>
        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // ячейка редактировалась - включаем признак, что диалог что-то изменил
            if (this.ContainsFocus && this.OnChangedContent != null)
            {
                // Same focus rule as for added rows, so row moves rebuilt from code are reported
                // only while this control is focused.
                this.OnChangedContent();
            }
        }

        #region Сервисные функции для юнет тестов
        /// <summary>
	    /// Слепить значения формы из структуры
	    /// </summary>
	    public bool SetValues(List<Pelvira.ExValue> vls)
	    {
		    // Always false; the form values cannot be set through this method.
		    return false;
	    }
	    /// <summary>
	    /// Получить значения формы в структуре
	    /// </summary>
	    public List<Pelvira.ExValue> GetValues()
	    {
            // Always null.
            return null;
        }
	    #endregion

        /// <summary>
        /// Shows or hides the wall panel to match the toggle while keeping the splitter where it
        /// was.
        /// </summary>
        private void toolStripButton_showWalls_Click(object sender, EventArgs e)
        {
            // сохраняем позицию разделителя
            int spliterDistance = this.splitContainer1.SplitterDistance;
            // CheckOnClick has already flipped Checked before Click fires, so the new state is
            // read here.
            splitContainer1.Panel2Collapsed = !this.toolStripButton_showWalls.Checked;

            // Устанавливаем позицию разделителя - почему-то когда ставится collapse происходит сдвиг,
            // разделителя верхнее случайное число. Это число для формы GarnitureCtrl отбрасывается,
            // т.к. свойство SplitterDistance не возвращает правильное значение. Для других диалогов нужно
            // отладить.
            this.splitContainer1.SplitterDistance = spliterDistance;

            // обработать первое появление - выставить масштаб
            if(this.toolStripButton_showWalls.Checked)
            {
                // The painter is rebuilt and refitted only when the panel becomes visible.
                UpdatePainter(true);
            }
        }

        private void label_painter_holder_Resize(object sender, EventArgs e)
        {
            // Keeps the painter window aligned with the label it draws in; before InitPainter runs
            // there is nothing to move.
            if (m_painter != null)
                m_painter.SyncPositionBy(this.label_painter_holder.Handle);
        }

        /// <summary>
        /// Reading returns the first selected item's text, or the main group's name when nothing is
        /// selected. Setting selects the item FindItemWithText returns, or the first item when no
        /// match is found; with an empty list nothing is selected.
        /// </summary>
        private string SelectedWallGroup
        {
            get
            {
                if(this.listView_wallGroups.SelectedItems.Count > 0)
                {
                    return listView_wallGroups.SelectedItems[0].Text;
                }
                return RoomDialogResources.GarnitureCtl_MainWallGroup;
            }
            set
            {
                var item = this.listView_wallGroups.FindItemWithText(value);
                if(item != null)
                {
                    item.Selected = true;
                }
                else
                {
                    // выделяем первый элемент списка
                    if(listView_wallGroups.Items.Count > 0)
                    {
                        listView_wallGroups.Items[0].Selected = true;
                    }
                
                }
            }
        }


        #region Painter
        /// <summary>
        /// Creates both painters on the label and the first object and subscribes PainterHandler.
        /// It returns false if McPainter.Init fails, leaving m_painter set but with no handler and
        /// no object painter initialised.
        /// </summary>
        private bool InitPainter()
        {
            this.m_painter = new McPainter();
            this.m_objectPainter = new InObjectPainter();

            if (!this.m_painter.Init(label_painter_holder, OverlayTypes.SYSTEM | OverlayTypes.CUSTOM, DrawingModes.DYNAMIC))
                return false;

            m_objectPainter.Init(m_objects[0]);

            m_painter.PainterHandler += PainterHandler;
            m_painter.SetBkColor(Color.Silver);
            m_painter.Set3DNavMode(true, false);
            m_painter.setLineWidthThresholds(new int[] { 10, 20, 30 });

            return true;
        }

        /// <summary>
        /// Segments of the selected group are drawn yellow and all others dark grey. Callers reach
        /// this only when m_wallGroupManager is set.
        /// </summary>
        private Color GetColorForSegment(LoopIndex index)
        {
            if(m_wallGroupManager.Contains(SelectedWallGroup, index))
                return Color.Yellow;
            else
                return Color.DarkGray;

            
        }

        /// <summary>
        /// Redraws the wall segments in both painters. Returns false without a painter or a
        /// manager. Every entity listed in the map is removed first. With regenerate set, new ids
        /// are created for all segment indexes; otherwise the existing ids are re-added with
        /// recomputed colours. The view is fitted to all entities afterwards.
        /// </summary>
        private bool UpdatePainter(bool regenerate)
        {
            if (m_painter == null)
                return false;

            if (m_wallGroupManager == null)
                return false;

            foreach(var id in m_mapIdToSegment.Keys)
            {
                m_painter.RemoveCustom(id);
                m_objectPainter.RemoveCustom(id);
            }

            // The entities just removed include any highlighted one, so the highlight marker is
            // reset.
            m_idHighLighted = new McObjectId();

            
            // определяем следует ли переcоздавать графические объекты
            if (regenerate)
            {
                // Old ids are dropped with the map, so any id saved earlier no longer resolves.
                m_mapIdToSegment.Clear();

                foreach (LoopIndex index in m_wallGroupManager.GetAllIndexes())
                {
                    // A fresh Guid id identifies this segment in both painters and in
                    // m_mapIdToSegment.
                    McObjectId fakeObjId = new McObjectId(Guid.NewGuid());

                    EntityGeometry sgm;
                    sgm = m_wallGroupManager.GetSegment(index);

                    // Segments with no geometry are skipped; when regenerating they are also left
                    // out of the map and cannot be clicked.
                    if (sgm == null)
                        continue;

                    sgm.Color = GetColorForSegment(index);
                    // Every place that adds a segment sets the same weight, so a redrawn segment
                    // looks the same as a fresh one.
                    sgm.Weight = 50;

                    m_mapIdToSegment.Add(fakeObjId, index);
                    this.m_painter.AddCustom(fakeObjId, sgm);
                    this.m_objectPainter.AddCustom(fakeObjId, sgm);
                    
                }
            }
            else
            {
                foreach(var pair in m_mapIdToSegment)
                {
                    EntityGeometry sgm;
                    sgm = m_wallGroupManager.GetSegment(pair.Value);

                    if (sgm == null)
                        continue;

                    sgm.Color = GetColorForSegment(pair.Value);
                    sgm.Weight = 50;

                    this.m_painter.AddCustom(pair.Key, sgm);
                    this.m_objectPainter.AddCustom(pair.Key, sgm);
                }
            }

            this.m_painter.FitAll();
            this.m_painter.Update(true, true);
            this.m_objectPainter.Update();

            return true;
        }

        /// <summary>
        /// Moves the highlight to id in both painters. A null id only clears it. It returns false,
        /// doing no work, when id is already highlighted; otherwise it returns true. For example,
        /// moving from segment A to empty space unhighlights A, stores a null id and triggers one
        /// update.
        /// </summary>
        private bool HighlightByMouse ( McObjectId id)
        {
            bool isChange = false;

            if (m_idHighLighted == id)
                return false;

            if (!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_objectPainter.Unhighlight(m_idHighLighted);
                m_idHighLighted = new McObjectId();
                isChange = true;
            }

            if (!id.IsNull)
            {
                m_idHighLighted = id;
                isChange = true;

                m_painter.highlightByID(m_idHighLighted);
                m_objectPainter.Highlight(m_idHighLighted);
            }

            if (isChange)
            {
                m_painter.Update();
                m_objectPainter.Update();
            }

            return true;
        }
            #endregion

        #region Обработчик сообщений клика и движения мыши
            private void PainterHandler(Object sender, PainterEventArgs args)
            {
                // Result is set to true on both passes; only the pass after the painter's own
                // processing is acted on.
                args.Result = true;
                if (args.Before)
                    return;

                // 512 - событие движения мыши
                if (512u == args.MsgCode)
                {
                    List<McObjectId> outEnts = new List<McObjectId>();
                    List<McObject> outObjs = new List<McObject>();

                    // Only a single hit counts; no hit or several hits yield a null id, which
                    // clears the highlight.
                    bool rt = m_painter.GetEntitiesByPoint(ref outEnts, ref outObjs, null, true, 5);
                    McObjectId newId = new McObjectId();
                    if (rt && outEnts.Count == 1)
                    {
                        newId = outEnts[0];
                    }

                    HighlightByMouse(newId);
                }
                else
                    // 513 - событие нажатие кнопки мыши
                    if (513u == args.MsgCode)
                    {
                        List<McObjectId> outEnts = new List<McObjectId>();
                        List<McObject> outObjs = new List<McObject>();

                        // A click is acted on only when exactly one entity lies within the pick
                        // distance.
                        bool rt = m_painter.GetEntitiesByPoint(ref outEnts, ref outObjs, null, true, 5);
                        if (rt && outEnts.Count == 1)
                        {
                            // на объект кликнули - добавим его в текущую группу стен
                            McObjectId id = outEnts[0];
                            var index = m_mapIdToSegment[id];
                            var groupName = this.SelectedWallGroup;

                            // When the manager accepts the click, only this segment is removed and
                            // re-added with its new colour in both painters, instead of
                            // regenerating everything.
                            if(m_wallGroupManager.OnSegmentClick(groupName, index))
                            {
                                // регенерация видового экрана.
                                // этого достаточно для перемены цветов
                                m_painter.RemoveCustom(id);
                                m_objectPainter.RemoveCustom(id);
                                // обновляем
                                EntityGeometry sgm = m_wallGroupManager.GetSegment(index);
                                sgm.Color = GetColorForSegment(index);
                                sgm.Weight = 50;
                                this.m_painter.AddCustom(id, sgm);
                                this.m_painter.Update();
                                this.m_objectPainter.AddCustom(id, sgm);
                                this.m_objectPainter.Update();

                                // формируем событие - регенерация рассчетных полей связанных с группами стен
                                PropertyChangedEventArgs newEvnt = new PropertyChangedEventArgs("OtherWallAreas");
                                // The sender is the group name. "OtherWallAreas" updates rows
                                // calculated from wall groups, and "ReAllocateOpenings" updates
                                // the opening rows tied to them.
                                m_garnitureElements.OnPropertyChangedEventHandler(groupName, newEvnt);
                                // формируем событие - регенерация рассчетных полей связанных с проемами. Это из-за
                                // того что после изменения состава элемента с расчетом по стене, может оказаться любая стена
                                // перешла в состав группы -> зависимые значения надо перерассчитать
                                newEvnt = new PropertyChangedEventArgs("ReAllocateOpenings");
                                m_garnitureElements.OnPropertyChangedEventHandler(groupName, newEvnt);


                                dataGridView1.Refresh();
                            }
                            else if( m_wallGroupManager.WallGroups.Count == 1)
                            {
                                // A rejected click while only one group exists shows the message
                                // from the resources.
                                McNotificator.CreateMessage(RoomDialogResources.GarnitureCtl_CreateWallGroup);
                            }
                        }

                    }
            }

        #endregion

        /// <summary>
        /// Clears the highlight when the mouse leaves the preview. Only the dialog painter is
        /// cleared here; the drawing copy keeps its highlight.
        /// </summary>
        private void label_painter_holder_MouseLeave(object sender, EventArgs e)
        {
            if(!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_idHighLighted = new McObjectId();
                m_painter.Update();
            }
        }

        /// <summary>
        /// Highlights the segment under the cursor in the drawing while a point is being picked,
        /// using the object painter's pick distance of 4.
        /// </summary>
        private void JigMouseMoveHandler(object sender, InputEventArgs args)
        {
            McObjectId newId = new McObjectId();
            // Only a single hit counts, as in PainterHandler.
            List<McObjectId> outEnts = m_objectPainter.GetEntitiesByPoint(args.RawPoint, true, 4);
            if (outEnts.Count == 1)
            {
                newId = outEnts[0];
            }

            HighlightByMouse(newId);
        }

        /// <summary>
        /// Hides the dialog and lets the user click segments in the drawing until the point prompt
        /// ends with anything other than OK. Each accepted click recolours only the drawing copy;
        /// the dialog preview and the dependent rows are updated once at the end.
        /// </summary>
        private void toolStripButton_GetFromDrawing_Click(object sender, EventArgs e)
        {
            // прячем диалог
            Pelvira.WinForms.Helpers.HideForm(this);

            // The group is read once, so every pick in this session goes to the group selected
            // when the button was pressed.
            var wallGroupName = this.SelectedWallGroup;
            InputJig jig = new InputJig();
            // Automatic highlighting is turned off because JigMouseMoveHandler highlights only the
            // wall segments.
            jig.AutoHighlight = false;
            jig.MouseMove += this.JigMouseMoveHandler;
            var res = jig.GetPoint();

            while(res.Result == InputResult.ResultCode.OK)
            {
                // на объект кликнули - добавим его в текущую группу стен                        
                List<McObjectId> outEnts = m_objectPainter.GetEntitiesByPoint(res.RawPoint, true, 4);
                if (outEnts.Count == 1)
                {
                    // на объект кликнули - добавим его в текущую группу стен
                    McObjectId id = outEnts[0];
                    var index = m_mapIdToSegment[id];

                    if (m_wallGroupManager.OnSegmentClick(wallGroupName, index))
                    {
                        // регенерация видового экрана.
                        // этого достаточно для перемены цветов
                        m_objectPainter.RemoveCustom(id);
                        
                        // обновляем
                        EntityGeometry sgm = m_wallGroupManager.GetSegment(index);
                        sgm.Color = GetColorForSegment(index);
                        sgm.Weight = 50;
                        this.m_objectPainter.AddCustom(id, sgm);
                        this.m_objectPainter.Update();
                    }
                }

                // Each iteration waits for the next point, so the loop exits only through the
                // prompt's own result.
                res = jig.GetPoint();

            }

            // появляемся после прихода результата
            Pelvira.WinForms.Helpers.ShowForm(this, true);

            // A full regenerate redraws the dialog preview, which was not updated during picking.
            UpdatePainter(true);

            // формируем событие - регенерация рассчетных полей связанных с группами стен
            PropertyChangedEventArgs newEvnt = new PropertyChangedEventArgs("OtherWallAreas");
            m_garnitureElements.OnPropertyChangedEventHandler(wallGroupName, newEvnt);
            // формируем событие - регенерация рассчетных полей связанных с проемами. Это из-за
            // того что после изменения состава элемента с расчетом по стене, может оказаться любая стена
            // перешла в состав группы -> зависимые значения надо перерассчитать
            newEvnt = new PropertyChangedEventArgs("ReAllocateOpenings");
            m_garnitureElements.OnPropertyChangedEventHandler(wallGroupName, newEvnt);


            dataGridView1.Refresh();
        }

        private void toolStripButton_DeleteGroup_Click(object sender, EventArgs e)
        {
            // Removes the selected group, or the main group's name when nothing is selected.
            m_wallGroupManager.Remove(this.SelectedWallGroup);
        }

        /// <summary>
        /// Creates a wall group with the first free default name, adds a row calculated by its wall
        /// area, selects it and opens its label for renaming. For example, if names ending in 1 and
        /// 2 exist, the loop tries 2, then 3, and uses the one ending in 3.
        /// </summary>
        private void toolStripButton_NewWallGroup_Click(object sender, EventArgs e)
        {
            // начинаем редактирование нового элемента

            // имя элемента
            string newResult = RoomDialogResources.GarnitureCtl_NewWallGroup;
            string newElementName = newResult + " 1";
            var item = listView_wallGroups.FindItemWithText(newElementName);
            int index = 2;

            while (item != null)
            {
                newElementName = newResult + " " + index.ToString();
                item = listView_wallGroups.FindItemWithText(newElementName);
                ++index;
            }

            // The group is added to the manager before the row whose CalculateBy references it is
            // created.
            m_wallGroupManager.Add(newElementName);

            var info = ObjectInfo.CreateNew(this.m_objectInfoList);
            info.ElementType = newElementName;
            info.CalculateBy = string.Format("wall_area:{0}", newElementName);
            // The default finishing is looked up by the group name and plain "wall_area".
            info.Garniture = ObjectInfo.CommonGarnitureSource.GetDefGarniture(newElementName, "wall_area");
            m_objectsSource.Add(info);

            this.SelectedWallGroup = newElementName;

            if (listView_wallGroups.SelectedItems.Count > 0)
            {
                // The rename goes through listView1_AfterLabelEdit, which updates the rows that
                // reference the group.
                listView_wallGroups.SelectedItems[0].BeginEdit();
            }
        }

        /// <summary>
        /// Rejects empty names, renaming the main group, and any rename the manager refuses.
        /// Otherwise it rebuilds the calculation types and points rows at the new name; for
        /// example, renaming a group called Group 1 to Hall turns a CalculateBy of "wall_area:Group
        /// 1" into "wall_area:Hall".
        /// </summary>
        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // нельзя создать имя с пустым именем или таким же именем
            if (Util.IsEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            var oldName = listView_wallGroups.Items[e.Item].Text;
            if (oldName == RoomDialogResources.GarnitureCtl_MainWallGroup)
            {
                // The main group's name is fixed because its rows use the plain "wall_area" value.
                e.CancelEdit = true;
                return;
            }

            if (!m_wallGroupManager.Rename(e.Label, oldName))
            {
                e.CancelEdit = true;
                return;
            }

            var newName = e.Label;
            // The dropdown must contain the new value before rows are switched to it.
            this.BuildCalculateTypesDataSource();
            var newCalculateValue = string.Format("wall_area:{0}", newName);

            // Обновление расчетного типа у ин.блоков
            // ссылающихся на данную группу
            foreach (GarnitureInfo info in m_garnitureElements)
            {
                // связанные с группой изменяем
                if(info.IsWallArea)
                {
                    // Rows that name the old group as their element type are renamed as well.
                    if(info.GetWallGroupName(info.CalculateBy) == oldName)
                    {
                        info.CalculateBy = newCalculateValue;
                    }

                    // для рассчетного типа выбран elementType
                    if(info.ElementType == oldName)
                    {
                        info.ElementType = newName;
                    }

                }
            }

            // формируем событие - регенерация рассчетных полей связанных с проемами. Это из-за
            // того что после изменения состава элемента с расчетом по стене, может оказаться любая стена
            // перешла в состав группы -> зависимые значения надо перерассчитать
            PropertyChangedEventArgs newEvnt = new PropertyChangedEventArgs("ReAllocateOpenings");
            m_garnitureElements.OnPropertyChangedEventHandler(newName, newEvnt);
            dataGridView1.Refresh();
        }

        /// <summary>
        /// Moving the selection raises this event once with nothing selected, which is skipped. The
        /// painter is regenerated so the newly selected group is shown yellow.
        /// </summary>
        private void listView_wallGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView_wallGroups.SelectedItems.Count == 0)
                return;
            UpdatePainter(true);
        }

        /// <summary>
        /// Called by the manager after group changes; geometry-only changes are ignored here.
        /// Otherwise the list is refilled and the selection restored by name, falling back to the
        /// first item, and then the calculation types are rebuilt.
        /// </summary>
        private void WallGroupsChanged(WallGroupsManager sender, bool geometry)
        {
            if (!geometry)
            {
                // The selection is read before Clear, which removes it.
                var selected = SelectedWallGroup;

                listView_wallGroups.Items.Clear();
                foreach (var item in m_wallGroupManager.WallGroups)
                {
                    listView_wallGroups.Items.Add(item);
                }
                this.SelectedWallGroup = selected;

                this.BuildCalculateTypesDataSource();
            }

        }

        /// <summary>
        /// Элемент списка видов расчета
        /// </summary>
        private class ComboInfoItem
        {
            /// <summary>
            /// The CalculateBy value stored in a row, such as "square" or "wall_area:G".
            /// </summary>
            private string m_Value;
            /// <summary>
            /// The text shown in the dropdown for that value.
            /// </summary>
            private string m_DispValue;

            public ComboInfoItem(string value, string dispValue)
            {
                m_Value = value;
                m_DispValue = dispValue;
            }

            /// <summary>
            /// Read by name through ListItemValueMember, so this property name must stay Value.
            /// </summary>
            public string Value
            {
                get { return m_Value; }
                set { m_Value = value; }
            }

            /// <summary>
            /// Read by name through ListItemDisplayMember, so this property name must stay
            /// DispValue.
            /// </summary>
            public string DispValue
            {
                get { return m_DispValue; }
                set { m_DispValue = value; }
            }
        }

    }
}
