/*
 * Shows and edits the garniture rows of one or more selected objects in a grid, and in
 * single-object mode also edits wall groups with a 3D preview. SetObjects wraps each id in an
 * ObjectInfo and merges them with ObjectInfo.CrossObjects into a GarnitureCollection, which is
 * bound to the grid through m_objectsSource. The host dialog drives the control through OnEvent
 * codes. Apply saves every ObjectInfo, Show recalculates rows, and the support event adds opening
 * rows. With exactly one object, the WallGroupsManager of the first ObjectInfo feeds the group
 * list, the calculation combo and two painters, and segment clicks in the painter or the drawing
 * notify the collection so wall-area rows recompute. SetObjects must run before Load, because Load
 * reads m_objects and InitPainter uses its first id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Painter;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.WinForms;
using Renlelia.GUI.Controls;
using Renlelia.Settings;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Implements IMgdDialog so a host can embed it. The host passes the objects through
    /// SetObjects, its button and lifecycle events through OnEvent, and a change callback through
    /// SetParameter("changed").
    /// </summary>
    internal class GarnitureCtrl : UserControl, IMgdDialog
    {
        /// <summary>
        /// Event codes the host passes to OnEvent. Each of the seven constants has a branch there,
        /// and any other code makes OnEvent return false.
        /// </summary>
        private const int EV_SHOW = 4;
        private const int EV_HELP = 5;
        private const int EV_APPLY = 7;
        private const int EV_ESCAPE = 8;
        private const int EV_CALLOPTIONS = 11;
        private const int EV_FORM_CHILD_ONSTOP = 13;
        private const int EV_ON_SUPPORT = 100;

        /// <summary>
        /// Ids given to SetObjects. A count of one enables wall groups, row reordering and the
        /// painter; a larger count puts the control into grouped mode.
        /// </summary>
        private List<McObjectId> m_objects;
        /// <summary>
        /// Rows shown in the grid. They are rebuilt from the objects' XML by CrossObjects after
        /// every reorder, so references to old rows do not survive a move up or down.
        /// </summary>
        private GarnitureCollection m_garnitureElements;
        /// <summary>
        /// One ObjectInfo for each id whose Init succeeded, so it can be shorter than m_objects.
        /// </summary>
        private List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();
        /// <summary>
        /// Items of the calculation column combo, each pairing a CalculateBy value with its display
        /// text. BuildCalculateTypesDataSource refills it.
        /// </summary>
        private List<ComboInfoItem> m_calculateTypes = new List<ComboInfoItem>();
        /// <summary>
        /// Preview painter hosted inside label_painter_holder.
        /// </summary>
        private McPainter m_painter;
        /// <summary>
        /// Overlay on the object in the drawing. It receives the same custom ids and geometries as
        /// m_painter, so the two views stay in step.
        /// </summary>
        private InObjectPainter m_objectPainter;
        /// <summary>
        /// Set only when SetObjects receives exactly one object; null otherwise, which makes
        /// UpdatePainter a no-op.
        /// </summary>
        private WallGroupsManager m_wallGroupManager;
        /// <summary>
        /// Segment id currently highlighted under the cursor. A new, empty McObjectId (IsNull)
        /// means nothing is highlighted.
        /// </summary>
        private McObjectId m_idHighLighted;
        // Map Ids on selements to elements
        private Dictionary<McObjectId, LoopIndex> m_mapIdToSegment = new Dictionary<McObjectId, LoopIndex>();

        /// <summary>
        /// Host callback registered through SetParameter. Grid edits invoke it only while the
        /// control has focus.
        /// </summary>
        private System.Action OnChangedContent;

        public GarnitureCtrl()
        {
            Tag = "NoAutoPos";
            McInitializeComponent();
            // Only the designer columns, bound by DataPropertyName, are shown; properties of
            // GarnitureInfo do not become extra columns.
            dataGridView1.AutoGenerateColumns = false;
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// Gives the host the native window handle of this control.
        /// </summary>
        public IntPtr GetHandle()
        { return Handle; }

        /// <summary>
        /// Задание вывода свойств объектов
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        public bool SetObjects(List<McObjectId> objects)
        {
            // Stored before the null check, so a later call with null also clears the previous
            // list.
            m_objects = objects;

            // Cleared first so that repeated calls do not accumulate ObjectInfo entries from
            // earlier selections.
            m_objectInfoList.Clear();
            if (m_objects == null) return false;

            foreach (McObjectId id in m_objects)
            {
                ObjectInfo info = new ObjectInfo();
                // Ids whose Init fails are dropped without notice; the rows then come only from
                // the objects that initialised.
                if (info.Init(id))
                {
                    m_objectInfoList.Add(info);
                }
            }

            // Rebinding the binding source replaces the grid contents in one step.
            m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            m_objectsSource.DataSource = m_garnitureElements;

            // In grouped mode the order buttons are disabled and the calculation combo is built
            // without a wall-group manager, from the wall-area rows that already exist.
            if (m_objects.Count > 1)
            {
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
                BuildCalculateTypesDataSource();
            }
            else if (m_objects.Count == 1)
            {
                // The handler is assigned rather than added, so it replaces any earlier
                // subscriber. It is then called once directly to fill the group list and the combo
                // before any change arrives.
                m_wallGroupManager = m_objectInfoList[0].WallGroups;
                m_wallGroupManager.WallGroupsChanged = new WallGroupsManager.WallGroupChangedEvent(WallGroupsChanged);
                WallGroupsChanged(m_wallGroupManager, false);
            }

            // Returns true even when no id initialised and the grid is empty; only a null list
            // gives false.
            return true;
        }

        /// <summary>
        /// Обработка сообщения от диалога
        /// </summary>
        /// <param name="Event"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <returns></returns>
        public bool OnEvent(int Event, object param1, object param2)
        {
            // Apply saves each object first and then records every row's element type, garniture
            // and calculation in the shared CommonGarnitureSource, so later CellBeginEdit lists
            // can offer them.
            if (Event == EV_APPLY)  // Кнопка Ok или Записать
            {
                // Сохранить сохраняемые пэтам значения
                foreach (ObjectInfo info in m_objectInfoList)
                { info.SaveChanges(); }

                foreach (GarnitureInfo info in m_garnitureElements)
                { ObjectInfo.CommonGarnitureSource.Add(info.ElementType, info.Garniture, info.CalculateBy, false); }

                return true;
            }
            else if (Event == EV_ESCAPE) // Кнопка Cancel
            {
                // Cancel only discards the cell edit in progress; changes already committed to the
                // rows are not rolled back here.
                dataGridView1.CancelEdit();

                return true;
            }
            else if (Event == EV_HELP) // Кнопка Help
            {
                // Help is parented to the window passed in param2 when there is one; otherwise it
                // is parented to this control.
                IWin32Window wnd = param2 as IWin32Window;
                if (wnd == null)
                    wnd = this;
                McContext.CallHelp("MCS_HELP_GARNITURE", wnd.Handle);

                return true;
            }
            else if (Event == EV_CALLOPTIONS)
            {
                // Opens the application options page with the parent form as owner.
                McParamManager.CallOptions("18048", this.ParentForm);
                return true;
            }
            else if(Event == EV_SHOW)
            {
                // Every row is recomputed before the grid repaints, so the values shown on display
                // match the objects' current state.
                foreach (GarnitureInfo info in m_garnitureElements)
                { info.RecalculateAndNotify(); }
                dataGridView1.Refresh();
                return true;
            }
            else if (Event == EV_FORM_CHILD_ONSTOP)
            {
                // Only single-object mode stores layout, matching Load, which reads it only in
                // that mode. The splitter is saved as a fraction of the width: 400 px of a 600 px
                // container stores 0.666…, which Load multiplies back by the width it finds then.
                if (m_objects.Count == 1)
                {
                    McRegStorage storage = new McRegStorage(@"renlelia\garnitureCtl");
                    storage["show_wall_pickup"] = toolStripButton_showWalls.Checked;
                    storage["spliterdistance"] = (double)splitContainer1.SplitterDistance / (double)splitContainer1.Size.Width;
                }
                return true;
            }
            // OnSupport call
            else if (Event == EV_ON_SUPPORT)
            {
                // param1 must be a List<McObjectId>; anything else makes the event report false
                // without touching the rows.
                List<McObjectId> addedObjects = param1 as List<McObjectId>;
                if (addedObjects == null)
                    return false;

                // Cleanup older selements
                for (int i = 0; i < m_garnitureElements.Count; ++i)
                {
                    // Removes the opening rows that were created automatically, identified by an
                    // "auto" property on their first property source. The index steps back after
                    // RemoveAt so the row that slides into slot i is also checked: with two auto
                    // rows, i=0 removes the first, i becomes -1, then 0, and the second is removed
                    // too.
                    if (m_garnitureElements[i].CalculateBy == "aperture"
                        && ((McPropertySource)m_garnitureElements[i].props[0]).ObjectProperties["auto"] != null)
                    {
                        m_garnitureElements.RemoveAt(i);
                        i--;
                    }
                }
                // Add all
                foreach (McObjectId id in addedObjects)
                {
                    // Ids whose object is not an McPropertySource are skipped. Each remaining one
                    // becomes an opening row whose value is its "rS" property converted to double.
                    McPropertySource source = id.GetObject().Cast<McPropertySource>();
                    if (source != null)
                    {
                        GarnitureInfo newInfo = ObjectInfo.CreateNew(m_objectInfoList);
                        newInfo.CalculateBy = "aperture";
                        newInfo.ElementType = RoomDialogResources.GarnitureCtl_WallsAndPartitions;
                        newInfo.RealValue = Convert.ToDouble(source.ObjectProperties["rS"]);
                        // Added through the binding source so the grid shows the row immediately.
                        m_objectsSource.Add(newInfo);
                    }
                }

                // Сохранить сохраняемые параметры
                foreach (ObjectInfo info in m_objectInfoList)
                { info.SaveChanges(); }

                // The objects are saved right after the rows are rebuilt, without waiting for
                // Apply.
                return true;
            }
            // Unknown event codes are reported as unhandled.
            return false;
        }

        public bool SetParameter(string name, object val)
        {
            // Only the "changed" name with an Action value is accepted; every other name or value
            // returns false and leaves the callback as it was.
            if (name == "changed" && val != null && val is System.Action)
            {
                OnChangedContent = (System.Action)val;
                return true;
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

        public void Clear()
        {
            // Disposes the control itself, so the instance cannot be used after Clear.
            this.Dispose();
        }

        /// <summary>
        /// Создание сущности под курсором
        /// </summary>
        /// <param name="typeEntity"></param>
        /// <returns></returns>
        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        private void GarnitureCtrl_Load(object sender, EventArgs e)
        {
            // Uses the system look for the tool strip, without the line the default renderer
            // draws.
            m_toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();

            m_toolStrip1.ImageList = McContext.CommonImageList;
            m_wallGroupToolStrip.ImageList = McContext.CommonImageList;

            //Force dataGridView to recalc height in all rows
            dataGridView1.RowTemplate.MinimumHeight = dataGridView1.RowTemplate.Height;

            // Icons are indices into McContext.CommonImageList, which both tool strips were just
            // given.
            toolStripButton1.ImageIndex = (int)CommonCommandImages.Insert;
            toolStripButton2.ImageIndex = (int)CommonCommandImages.Delete;
            toolStripButton3.ImageIndex = (int)CommonCommandImages.MoveUp;
            toolStripButton4.ImageIndex = (int)CommonCommandImages.MoveDown;
            toolStripButton_showWalls.ImageIndex = (int)CommonCommandImages.Wall;
            toolStripSaveAsDefault.ImageIndex = (int)CommonCommandImages.Save;

            toolStripButton_NewWallGroup.ImageIndex = (int)CommonCommandImages.Insert;
            toolStripButton_DeleteGroup.ImageIndex = (int)CommonCommandImages.Delete;
            toolStripButton_GetFromDrawing.ImageIndex = (int)CommonCommandImages.GetParam;

            // Не разрешаем редактирование порядка для группированных элементов
            if (m_objects != null && m_objects.Count > 1)
            {
                // Grouped mode hides the wall panel and disables the wall toggle as well as
                // reordering, because wall groups exist only for a single object.
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;

                toolStripButton_showWalls.Enabled = false;
                splitContainer1.Panel2Collapsed = true;
            }
            else
            {
                // Загрузка настроек из реестра
                bool wallPickup = false;
                // show_wall_pickup and spliterdistance are written together in
                // EV_FORM_CHILD_ONSTOP, so the splitter fraction is read only when the toggle key
                // exists.
                McRegStorage storage = new McRegStorage(@"renlelia\garnitureCtl");
                if (storage.ContainsKey("show_wall_pickup"))
                {
                    wallPickup = Convert.ToBoolean(storage["show_wall_pickup"]);
                    splitContainer1.SplitterDistance = Convert.ToInt32(Convert.ToDouble(storage["spliterdistance"]) * splitContainer1.Size.Width);
                }
                else
                {
                    // The default puts two thirds of the width on the grid: a 900 px container
                    // gives 599, from 599.4 truncated.
                    splitContainer1.SplitterDistance = (int)(splitContainer1.Size.Width * 0.666);
                }

                toolStripButton_showWalls.Checked = wallPickup;
                // The wall panel is visible exactly when the toggle is checked.
                splitContainer1.Panel2Collapsed = !toolStripButton_showWalls.Checked;
            }

            // Element type choices come from the shared source, which Apply extends with the types
            // used in rows.
            m_elementTypeSource.DataSource = ObjectInfo.CommonGarnitureSource.GetListTypes();

            // Refills the group list and combo now that the handles exist. The handler is assigned
            // again rather than added, so WallGroupsChanged is not called twice per change.
            if(m_wallGroupManager != null)
            {
                WallGroupsChanged(m_wallGroupManager, false);
                m_wallGroupManager.WallGroupsChanged = new WallGroupsManager.WallGroupChangedEvent(WallGroupsChanged);
            }

            // Rows grow to fit wrapped multiline text in the element, garniture and calculation
            // columns.
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            // InitPainter reads m_objects[0], so it needs SetObjects to have run. UpdatePainter
            // does nothing without a wall-group manager, leaving the preview empty in grouped
            // mode.
            InitPainter();
            UpdatePainter(true);
        }

        /// <summary>
        /// Builds the calculation choices in a fixed order: area, one wall-area entry per group,
        /// the three perimeter variants, modifier, then opening.
        /// </summary>
        private void BuildCalculateTypesDataSource()
        {
            m_calculateTypes.Clear();

            // Each entry pairs the value stored in CalculateBy with the text shown in the combo.
            m_calculateTypes.Add(new ComboInfoItem("square", RoomDialogResources.GarnitureCtl_Area));

            // With a manager, there is one entry per group in the manager's order. A group named
            // "North" gets value "wall_area:North" and display text "<wall area>:North".
            if (m_wallGroupManager != null)
            {
                List<string> wallGroups = m_wallGroupManager.WallGroups;
                foreach (string group in wallGroups)
                {
                    string dispValue = string.Format("{0}:{1}",
                        RoomDialogResources.GarnitureCtl_WallArea, group);
                    string value = string.Format("wall_area:{0}", group);
                    if (group == RoomDialogResources.GarnitureCtl_MainWallGroup)
                    {
                        // The main group is stored as plain "wall_area", not with a suffix, so
                        // rows that use it keep the default value.
                        value = "wall_area"; // switch to default
                    }
                    m_calculateTypes.Add(new ComboInfoItem(value, dispValue));
                }
            }
            else
            {
                // Explore selements
                foreach (GarnitureInfo info in m_garnitureElements)
                {
                    // Without a manager, groups are taken from the rows: there is one entry per
                    // wall-area row, named after the group in its CalculateBy.
                    if (info.IsWallArea)
                    {
                        string groupName = info.GetWallGroupName(info.CalculateBy);
                        string dispValue = string.Format("{0}:{1}", RoomDialogResources.GarnitureCtl_WallArea, groupName);
                        string value = string.Format("wall_area:{0}", groupName);
                        if (groupName == RoomDialogResources.GarnitureCtl_MainWallGroup)
                        {
                            value = "wall_area"; // switch to default
                        }
                        m_calculateTypes.Add(new ComboInfoItem(value, dispValue));
                    }
                }
            }

            m_calculateTypes.Add(new ComboInfoItem("perimeter", RoomDialogResources.GarnitureCtl_Perimeter));
            m_calculateTypes.Add(new ComboInfoItem("perimeter_except_doorways", RoomDialogResources.GarnitureCtl_PerimeterExceptDoorways));
            m_calculateTypes.Add(new ComboInfoItem("perimeter_doorways_only", RoomDialogResources.GarnitureCtl_PerimeterDoorwaysOnly));
            m_calculateTypes.Add(new ComboInfoItem("modificator", RoomDialogResources.GarnitureCtl_Modifier));
            m_calculateTypes.Add(new ComboInfoItem("aperture", RoomDialogResources.GarnitureCtl_Opening));

            // Assigned last so the combo binds to the finished list.
            m_calculateSource.DataSource = m_calculateTypes;
        }

        // Список групп меняется
        private void WallGroupsChanged(WallGroupsManager sender, bool geometry)
        {
            // Geometry-only changes leave the list and combo alone; only changes to the set of
            // groups rebuild them.
            if (!geometry)
            {
                // The selection is remembered by name and restored after the refill. If that name
                // is gone, the setter selects the first group.
                string old = SelectedWallGroup;

                listView_wallGroups.Items.Clear();
                foreach (string groupName in m_wallGroupManager.WallGroups)
                {
                    listView_wallGroups.Items.Add(groupName);
                }
                SelectedWallGroup = old;

                // The combo must be rebuilt because each group has its own wall-area entry.
                BuildCalculateTypesDataSource();
            }
        }

        /// <summary>
        /// Обработка добавления нового элемента пользователем через элемент управления
        /// </summary>        
        private void ObjectsSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            // Rows that the user adds through the grid's new-row line are created by
            // ObjectInfo.CreateNew across all objects, the same way the insert button creates
            // them.
            e.NewObject = ObjectInfo.CreateNew(m_objectInfoList);
        }

        /// <summary>
        /// Проверка корректности заполнения строки после ее редактирования
        /// </summary>        
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            GarnitureInfo info = null;
            try
            {
                // The index lookup is guarded; if it throws, info stays null and the row is
                // accepted without validation.
                info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            }
            catch (Exception)
            { }

            if (info != null)
            {
                // An invalid row keeps the focus (Cancel) and shows an error text until the user
                // fills it in.
                if (!info.IsValid)
                {
                    dataGridView1.Rows[e.RowIndex].ErrorText = "Значение не может быть пустым";
                    e.Cancel = true;
                }
                else
                {
                    // A valid row clears any earlier error text.
                    dataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Формирование списка достипных элементовв для столбца с гарнитурой
        /// </summary>        
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            GarnitureInfo info;
            DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxCell cell;

            // The garniture list depends on the row's element type and calculation, so it is
            // rebuilt every time an edit of that column begins.
            if (e.ColumnIndex == this.columnGarniture.Index)
            {
                info = m_objectsSource.Current as GarnitureInfo;
                cell = dataGridView1.CurrentCell as DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxCell;

                cell.ListDataSource = ObjectInfo.CommonGarnitureSource.GetList(info.ElementType, info.TypeCalculateBy);
            }

            // On the grid's new-row line the cell is marked dirty at once, so the grid treats the
            // row as being edited and commits it to the binding source.
            bool isNewRow = dataGridView1.Rows[e.RowIndex].IsNewRow ;
            if (isNewRow)
            {
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Обработка изменения режима отображения являчейки
        /// </summary>        
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Formatting is skipped when the row object reports a different Index than the event
            // asks for.
            if (dataGridView1.Rows[e.RowIndex].Index != e.RowIndex)
            {
                return;
            }
            try
            {
                GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
                if (info == null)
                    return;

                // Greys the cells whose field the row disables. The flags are the same ones
                // CellEnter and UpdateCellsInRow use for ReadOnly; note that the area column uses
                // IsValueEnabled with the opposite sense.
                if (e.ColumnIndex == columnHeight.Index)
                {
                    if (info.IsHeightDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columnArea.Index)
                {
                    if (!info.IsValueEnabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columntThickness.Index)
                {
                    if (info.IsThicknessDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columnGarniture.Index)
                {
                    if (info.IsGarnitureDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Проверка корректности ввода. Не позволяет оставить пустые значения в гарнитуре, высоте и пластности
        /// </summary>        
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // An emptied cell is not rejected. Instead the editor is reset to the cell's stored
            // value, so the commit keeps the old value: clearing a height of "2.7" puts "2.7"
            // back.
            if (Util.IsEmpty(Convert.ToString(e.FormattedValue)))
            {
                string originalValue = (string)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                if (dataGridView1.EditingControl != null)
                {
                    // Uses the editing-control interface when the editor implements it; otherwise
                    // the editor's Text is set directly.
                    IDataGridViewEditingControl ctrl = dataGridView1.EditingControl as IDataGridViewEditingControl;
                    if (ctrl != null)
                    {
                        ctrl.EditingControlFormattedValue = originalValue;
                    }
                    else
                    {
                        dataGridView1.EditingControl.Text = originalValue;
                    }
                }
            }
        }

        /// <summary>
        /// Вставка строки перед выделенной
        /// </summary>        
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The pending edit is cancelled first so that a half-typed value is not committed
            // while rows shift.
            if (dataGridView1.CurrentRow != null)
            {
                dataGridView1.CancelEdit();
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (index >= 0)
                {
                    // Inserting at the current row's index places the new row above it, and the
                    // selection moves to column 0 of the new row, which now has that index.
                    m_objectsSource.Insert(index, ObjectInfo.CreateNew(m_objectInfoList));
                    dataGridView1.CurrentCell = dataGridView1[0, index];
                }
            }
        }

        /// <summary>
        /// Удаление строки
        /// </summary>        
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // SelectedRows counts only rows selected as whole rows. When there are none, the
            // current row is removed after committing its edit.
            if (dataGridView1.SelectedRows.Count == 0)
            {
                if (dataGridView1.CurrentRow != null)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    m_objectsSource.Remove(dataGridView1.CurrentRow.DataBoundItem);
                }
                return;
            }

            // Each fully selected row's item is removed from the binding source.
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                m_objectsSource.Remove(row.DataBoundItem);
            }
        }

        /// <summary>
        /// Смещение строки вверх
        /// </summary>        
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // The new-row line cannot be moved. The edit is committed before the move so it is
            // written to the row that is about to be rebuilt.
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);

                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                // Order comes from the XML, so the row's first property node is moved before its
                // previous sibling and the rows are rebuilt by CrossObjects. Moving from index 3
                // leaves the selection on index 2.
                if (index > 0)
                {
                    GarnitureInfo info = (GarnitureInfo)dataGridView1.CurrentRow.DataBoundItem;
                    XmlNode node = info.props[0].Node;
                    node.ParentNode.InsertBefore(node, node.PreviousSibling);

                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index - 1];
                }
            }
        }

        /// <summary>
        /// Смещение строки вниз
        /// </summary>        
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);

                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                // The mirror of moving up: the node is placed after its next sibling. A row
                // already last, at Count - 1, is not moved.
                if (index < m_objectsSource.Count - 1)
                {
                    GarnitureInfo info = (GarnitureInfo)dataGridView1.CurrentRow.DataBoundItem;
                    XmlNode node = info.props[0].Node;
                    node.ParentNode.InsertAfter(node, node.NextSibling);

                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index + 1];
                }
            }
        }

        /// <summary>
        /// Сохранить текущюю гарнитуру, как гарнитуру по умолчанию для новых объектов
        /// </summary>        
        private void toolStripSaveAsDefault_Click(object sender, EventArgs e)
        {
            // Works only with exactly one object. That object's garniture root XML becomes the
            // default for new objects.
            if (m_objectInfoList.Count == 1)
            {
                XmlNode node = m_objectInfoList[0].GetGarnitureRoot();
                ObjectInfo.CommonGarnitureSource.SaveDefultGarniture(node);

                // A Custom event is sent to the entity so that it refreshes its displayed data
                // after the new default is saved.
                McEntity ent = ((McObject)m_objectInfoList[0].source).Cast<McEntity>();
                if (ent != null)
                {
                    // Обновление данных в элементе управления
                    ent.OnEvent(McEntity.Events.Custom, null);
                }
            }
        }

        /// <summary>
        /// Обработка входа в ячейку - блокировка нередактируемых ячеек
        /// </summary>        
        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // ReadOnly is set on each cell entry because the same column can be editable in one
            // row and locked in another, depending on the row's flags.
            GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            if (info == null)
            {
                return;
            }

            if (e.ColumnIndex == columnHeight.Index)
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
            else if (e.ColumnIndex == columnArea.Index)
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
            else if (e.ColumnIndex == columntThickness.Index)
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
            else if (e.ColumnIndex == columnGarniture.Index)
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
        /// Игнорирование ошибок привязки
        /// </summary>        
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Conversion errors from binding are ignored: the bad edit is dropped and no exception
            // dialog is shown.
            e.Cancel = true;
            e.ThrowException = false;
        }

        /// <summary>
        /// Обновление свойств после редактирования значения - заодно происходит перерасчет элемента
        /// </summary>        
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A header change (row index -1) has no bound row.
            if (e.RowIndex < 0)
                return;

            // The host is told about the change only when the control has focus, so rebinding or
            // programmatic updates do not mark the dialog as changed.
            if (ContainsFocus && OnChangedContent != null )
            {
                OnChangedContent();
            }

            GarnitureInfo info = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            if (info != null)
            {
                // Wall-area rows affect other rows. A thickness change raises "OtherWallAreas"
                // with no sender; an element or calculation change raises "Openings" with this row
                // as sender. Any other row recalculates only itself.
                if (info.IsWallArea)
                {
                    if (e.ColumnIndex == this.columntThickness.Index) // изменили общую площадь
                    {
                        PropertyChangedEventArgs ea = new PropertyChangedEventArgs("OtherWallAreas");
                        m_garnitureElements.OnPropertyChangedEventHandler(null, ea);
                    }
                    else if (e.ColumnIndex == this.columnElement.Index ||
                             e.ColumnIndex == this.columnCalculation.Index) // изменили общую площадь
                    {
                        PropertyChangedEventArgs ea = new PropertyChangedEventArgs("Openings");
                        m_garnitureElements.OnPropertyChangedEventHandler(info, ea);
                    }

                }
                else
                {
                    info.RecalculateAndNotify();
                }

                // An edit can change which fields of the row are editable, so the ReadOnly flags
                // are reapplied; then the whole grid repaints because other rows may have changed.
                UpdateCellsInRow(e.RowIndex);
                dataGridView1.Refresh();
            }
        }

        /// <summary>
        /// Applies to every flagged cell of the row the same ReadOnly rules that CellEnter applies
        /// to a single cell.
        /// </summary>
        private void UpdateCellsInRow(int rowIndex)
        {
            DataGridViewRow row = dataGridView1.Rows[rowIndex];
            GarnitureInfo info = row.DataBoundItem as GarnitureInfo;

            if (info != null)
            {
                DataGridViewCell garnCell = row.Cells[this.columnGarniture.Index];
                garnCell.ReadOnly = info.IsGarnitureDisabled;

                DataGridViewCell heightCell = row.Cells[this.columnHeight.Index];
                heightCell.ReadOnly = info.IsHeightDisabled;

                DataGridViewCell thickCell = row.Cells[this.columntThickness.Index];
                thickCell.ReadOnly = info.IsThicknessDisabled;

                DataGridViewCell valueCell = row.Cells[this.columnArea.Index];
                valueCell.ReadOnly = !info.IsValueEnabled;
            }
        }

        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Added and removed rows notify the host under the same focus rule as value changes.
            if (ContainsFocus && OnChangedContent != null)
            {
                OnChangedContent();
            }
        }

        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (ContainsFocus && OnChangedContent != null)
            {
                OnChangedContent();
            }
        }

        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }

        public List<ExValue> GetValues()
        {
            return null;
        }

        private void toolStripButton_showWalls_Click(object sender, EventArgs e)
        {
            // Collapsing or expanding the panel can move the splitter, so its position is saved
            // first and restored after.
            int old = splitContainer1.SplitterDistance;
            splitContainer1.Panel2Collapsed = !toolStripButton_showWalls.Checked;
            splitContainer1.SplitterDistance = old;

            // The preview is regenerated only when the panel becomes visible.
            if (toolStripButton_showWalls.Checked)
                UpdatePainter(true);
        }

        private void label_painter_holder_Resize(object sender, EventArgs e)
        {
            // Keeps the native painter window aligned with its holder label when the layout
            // changes.
            if (m_painter != null)
                m_painter.SyncPositionBy(label_painter_holder.Handle);
        }

        /// <summary>
        /// The getter returns the first selected group, or the main group name when nothing is
        /// selected, so callers always receive a group name.
        /// </summary>
        private string SelectedWallGroup
        {
            get
            {
                if (listView_wallGroups.SelectedItems.Count > 0)
                {
                    return listView_wallGroups.SelectedItems[0].Text;
                }
                return RoomDialogResources.GarnitureCtl_MainWallGroup;
            }
            set
            {
                // ListView.FindItemWithText matches the first item whose text begins with the
                // given value. When nothing matches, the first group is selected, and an empty
                // list selects nothing.
                ListViewItem item = listView_wallGroups.FindItemWithText(value);
                if (item != null)
                {
                    item.Selected = true;
                }
                else
                {
                    if (listView_wallGroups.Items.Count > 0)
                        listView_wallGroups.Items[0].Selected = true;
                }
            }
        }

        private bool InitPainter()
        {
            m_painter = new McPainter();
            m_objectPainter = new InObjectPainter();

            // The holder label becomes the painter's host window, with both overlay and main
            // layers in wireframe mode. If this fails, the object painter is not initialised.
            if (!m_painter.Init(label_painter_holder, OverlayTypes.Overlay | OverlayTypes.Main, DrawingModes.Wireframe))
            {
                return false;
            }

            // The in-drawing overlay is tied to the first selected object.
            m_objectPainter.Init(m_objects[0]);

            // Mouse messages from the preview reach PainterHandler.
            m_painter.PainterHandler += PainterHandler;
            m_painter.SetBkColor(Color.Silver);
            m_painter.Set3DNavMode(true, false);
            m_painter.setLineWidthThresholds(new int[] { 10, 20, 30 });

            return true;
        }

        private Color GetColorForSegment(LoopIndex index)
        {
            // Segments in the currently selected group are drawn yellow; all others are dark grey.
            if (m_wallGroupManager.Contains(SelectedWallGroup, index))
            {
                return Color.Yellow;
            }
            return Color.DarkGray;
        }

        private bool UpdatePainter(bool regenerate)
        {
            // Needs both the preview painter and the wall-group manager; otherwise it reports
            // false and draws nothing.
            if (m_painter == null)
                return false;

            if (m_wallGroupManager == null)
                return false;

            // Remove all custom objects from roate form
            foreach (McObjectId id in m_mapIdToSegment.Keys)
            {
                // Every custom geometry this control added is removed from both painters before
                // redrawing.
                m_painter.RemoveCustom(id);
                m_objectPainter.RemoveCustom(id);
            }

            // Reset highlight
            m_idHighLighted = new McObjectId();

            // Draw objects
            if (regenerate)
            {
                // Regeneration gives each segment a fresh Guid-based id and records it in
                // m_mapIdToSegment, so clicks can be translated back to segments. Segments with no
                // geometry are skipped and get no id.
                foreach (LoopIndex ind in m_wallGroupManager.GetAllIndexes())
                {
                    McObjectId id = new McObjectId(Guid.NewGuid());
                    EntityGeometry geom = m_wallGroupManager.GetSegment(ind);
                    if (geom == null)
                        continue;

                    // Set color
                    {
                        geom.Color = GetColorForSegment(ind);
                        geom.Weight = 50;
                    }

                    // Store indexes map
                    m_mapIdToSegment.Add(id, ind);
                    m_painter.AddCustom(id, geom);
                    m_objectPainter.AddCustom(id, geom);
                }
            }
            else
            {
                // Without regeneration, the ids already recorded in the map are reused and only
                // the colours are recomputed.
                foreach (KeyValuePair<McObjectId, LoopIndex> pair in m_mapIdToSegment)
                {
                    EntityGeometry geom = m_wallGroupManager.GetSegment(pair.Value);
                    if (geom == null)
                        continue;

                    // Set color
                    {
                        geom.Color = GetColorForSegment(pair.Value);
                        geom.Weight = 50;
                    }

                    m_painter.AddCustom(pair.Key, geom);
                    m_objectPainter.AddCustom(pair.Key, geom);
                }
            }

            // Zooms to show all segments before repainting.
            m_painter.FitAll();
            m_painter.Update(true, true);
            m_objectPainter.Update();

            return true;
        }

        private bool HighlightByMouse(McObjectId id)
        {
            bool update = false;
            // Returns false without redrawing when the same id is requested again, so repeated
            // mouse moves over one segment cost nothing.
            if (m_idHighLighted == id)
            {
                return false;
            }

            // The old highlight is cleared in both painters. Moving from a segment to empty space
            // therefore clears it and sets nothing new, with one repaint.
            if (!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_objectPainter.Unhighlight(m_idHighLighted);
                update = true;
                m_idHighLighted = new McObjectId();
            }

            if (!id.IsNull)
            {
                m_idHighLighted = id;
                update = true;
                m_painter.highlightByID(m_idHighLighted);
                m_objectPainter.Highlight(m_idHighLighted);
            }

            // Both painters repaint once, and only when the highlight changed.
            if (update)
            {
                m_painter.Update();
                m_objectPainter.Update();
            }

            return true;
        }

        // Обработка сообщений Открытого роуза
        private void PainterHandler(object sender, PainterEventArgs args)
        {
            // The message is always reported as handled. The pre-processing phase is ignored, so
            // picking happens after the painter has processed the message.
            args.Result = true;
            if (args.Before)
                return;

            if (PainterConstants.WM_MOUSEMOVE == args.MsgCode)
            {
                List<McObjectId> ids = new List<McObjectId>();
                List<McObject> source = new List<McObject>();

                // Picks within a 5-unit tolerance. Only an unambiguous hit of exactly one entity
                // highlights it; zero hits or several clear the highlight.
                bool valid = m_painter.GetEntitiesByPoint(ref ids, ref source, null, true, 5);

                McObjectId id = new McObjectId();
                if (valid && ids.Count == 1)
                {
                    id = ids[0];
                }

                HighlightByMouse(id);
            }
            else if (PainterConstants.WM_LBUTTONDOWN == args.MsgCode)
            {
                List<McObjectId> ids = new List<McObjectId>();
                List<McObject> source = new List<McObject>();

                bool valid = m_painter.GetEntitiesByPoint(ref ids, ref source, null, true, 5);

                // A click toggles the picked segment in the selected group only if OnSegmentClick
                // reports a change. The segment's geometry is then re-added with its new colour to
                // both painters under the same id.
                if (valid && ids.Count == 1)
                {
                    McObjectId id = ids[0];
                    LoopIndex segment = m_mapIdToSegment[id];
                    string group = SelectedWallGroup;
                    if (m_wallGroupManager.OnSegmentClick(group, segment))
                    {
                        m_painter.RemoveCustom(id);
                        m_objectPainter.RemoveCustom(id);

                        EntityGeometry geom = m_wallGroupManager.GetSegment(segment);

                        // Set color
                        geom.Color = GetColorForSegment(segment);
                        geom.Weight = 50;

                        m_painter.AddCustom(id, geom);
                        m_painter.Update();

                        m_objectPainter.AddCustom(id, geom);
                        m_objectPainter.Update();

                        // Update garniture elements
                        PropertyChangedEventArgs ea = new PropertyChangedEventArgs("OtherWallAreas");
                        // Both notifications carry the group name, so the wall-area and opening
                        // rows of that group recompute before the grid repaints.
                        m_garnitureElements.OnPropertyChangedEventHandler(group, ea);
                        ea = new PropertyChangedEventArgs("ReAllocateOpenings");
                        m_garnitureElements.OnPropertyChangedEventHandler(group, ea);

                        dataGridView1.Refresh();
                    }
                    else if (m_wallGroupManager.WallGroups.Count == 1)
                    {
                        // A click that changes nothing while only one group exists tells the user
                        // to create a wall group.
                        McNotificator.CreateMessage(RoomDialogResources.GarnitureCtl_CreateWallGroup);
                    }
                }
            }
        }

        // При уходе курсора с указателя - нужно сбросить подсветку
        private void label_painter_holder_MouseLeave(object sender, EventArgs e)
        {
            // Clears the preview's highlight when the cursor leaves the holder.
            if (!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_idHighLighted = new McObjectId();
                m_painter.Update();
            }
        }

        // Обработка движения курсора
        private void JigMouseMoveHandler(object sender, InputEventArgs args)
        {
            McObjectId id = new McObjectId();

            // During picking in the drawing, hit-testing uses the object overlay with a 4-unit
            // tolerance at the raw cursor point.
            List<McObjectId> ids = m_objectPainter.GetEntitiesByPoint(args.RawPoint, true, 4);
            if (ids.Count == 1)
            {
                id = ids[0];
            }

            HighlightByMouse(id);
        }

        // Выбор стен курсором
        private void toolStripButton_GetFromDrawing_Click(object sender, EventArgs e)
        {
            // The control is hidden while points are picked in the drawing and shown again when
            // picking ends.
            Helpers.HideForm(this);

            InputJig jig = new InputJig();
            jig.AutoHighlight = false;
            jig.MouseMove = JigMouseMoveHandler;
            InputResult jigResult = jig.GetPoint();

            // The group is read once, so every pick in this session goes to the group that was
            // selected when the button was pressed.
            string group = SelectedWallGroup;

            // Picking repeats until GetPoint returns anything other than Normal. During the loop
            // only the drawing overlay is recoloured; the preview and the rows are updated once
            // afterwards. Picking three walls and then ending gives three OnSegmentClick calls and
            // one pair of notifications.
            while (jigResult.Result == InputResult.ResultCode.Normal)
            {
                List<McObjectId> ids = m_objectPainter.GetEntitiesByPoint(jigResult.RawPoint, true, 4);
                if (ids.Count == 1)
                {
                    McObjectId id = ids[0];
                    LoopIndex segment = m_mapIdToSegment[id];
                    if (m_wallGroupManager.OnSegmentClick(group, segment))
                    {
                        m_objectPainter.RemoveCustom(id);

                        EntityGeometry geom = m_wallGroupManager.GetSegment(segment);

                        // Set color
                        geom.Color = GetColorForSegment(segment);
                        geom.Weight = 50;

                        m_objectPainter.AddCustom(id, geom);
                        m_objectPainter.Update();

                    }
                }

                jigResult = jig.GetPoint();
            }

            Helpers.ShowForm(this, true);

            UpdatePainter(true);

            // Update garniture elements
            {
                PropertyChangedEventArgs ea = new PropertyChangedEventArgs("OtherWallAreas");
                m_garnitureElements.OnPropertyChangedEventHandler(group, ea);
                ea = new PropertyChangedEventArgs("ReAllocateOpenings");
                m_garnitureElements.OnPropertyChangedEventHandler(group, ea);
            }

            dataGridView1.Refresh();
        }

        private void toolStripButton_DeleteGroup_Click(object sender, EventArgs e)
        {
            // Only the manager is told. The list view and combo change only if the manager calls
            // WallGroupsChanged back.
            m_wallGroupManager.Remove(SelectedWallGroup);
        }

        private void toolStripButton_NewWallGroup_Click(object sender, EventArgs e)
        {
            // Finds the first free name of the form "<prefix> N". If "<prefix> 1" and "<prefix> 2"
            // exist, the loop tries 2 (taken), then 3 (free), and the result is "<prefix> 3".
            string prefix = RoomDialogResources.GarnitureCtl_NewWallGroup;
            string name = prefix + " 1";

            ListViewItem found = listView_wallGroups.FindItemWithText(name);
            int marker = 2;
            while (found != null)
            {
                name = prefix + " " + marker.ToString();
                found = listView_wallGroups.FindItemWithText(name);
                marker++;
            }

            m_wallGroupManager.Add(name);

            // Each new group gets its own wall-area row, with the group name as element type and
            // the default garniture for that name.
            GarnitureInfo newInfo = ObjectInfo.CreateNew(m_objectInfoList);
            newInfo.ElementType = name;
            newInfo.CalculateBy = string.Format("wall_area:{0}", name);
            newInfo.Garniture = ObjectInfo.CommonGarnitureSource.GetDefGarniture(name, "wall_area");
            m_objectsSource.Add(newInfo);

            // Selects the new group if the manager's callback has already listed it, then opens
            // its label for renaming straight away.
            SelectedWallGroup = name;

            if (listView_wallGroups.SelectedItems.Count > 0)
            {
                listView_wallGroups.SelectedItems[0].BeginEdit();
            }
        }

        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // An empty new name cancels the edit.
            if (Util.IsEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            string old = listView_wallGroups.Items[e.Item].Text;
            // The main group cannot be renamed, because its rows are stored as plain "wall_area"
            // rather than by name.
            if (old == RoomDialogResources.GarnitureCtl_MainWallGroup)
            {
                e.CancelEdit = true;
                return;
            }

            // The manager takes the new name first and the old name second; if it refuses, the
            // list label is reverted.
            if (!m_wallGroupManager.Rename(e.Label, old))
            {
                e.CancelEdit = true;
                return;
            }

            // Update garniture items
            {
                string name = e.Label;
                // The combo is rebuilt before rows are reassigned, so the new "wall_area:<name>"
                // value already exists in the list when CalculateBy is set.
                BuildCalculateTypesDataSource();

                string newValue = string.Format("wall_area:{0}", name);

                // Only wall-area rows are renamed. Rows calculated by the old group get the new
                // value, and rows whose element type equals the old name take the new name.
                foreach (GarnitureInfo info in m_garnitureElements)
                {
                    if (info.IsWallArea)
                    {
                        if (info.GetWallGroupName(info.CalculateBy) == old)
                        {
                            info.CalculateBy = newValue;
                        }

                        if (info.ElementType == old)
                        {
                            info.ElementType = name;
                        }
                    }
                }

                PropertyChangedEventArgs ea = new PropertyChangedEventArgs("ReAllocateOpenings");
                m_garnitureElements.OnPropertyChangedEventHandler(name, ea);

                dataGridView1.Refresh();
            }
        }

        private void listView_wallGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selection change also fires when an item is deselected and nothing is selected; in
            // that case nothing is redrawn.
            if (listView_wallGroups.SelectedItems.Count == 0)
                return;

            // Recolours all segments for the newly selected group.
            UpdatePainter(true);
        }

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // The shared McContext.CommonImageList is detached from both tool strips during
                // disposal.
                m_toolStrip1.ImageList = null;
                m_wallGroupToolStrip.ImageList = null;

                // Each ObjectInfo and the row collection are disposed only on explicit disposal,
                // not during finalisation.
                foreach (ObjectInfo info in m_objectInfoList)
                { info.Dispose(); }

                m_objectInfoList.Clear();

                if (m_garnitureElements != null)
                {
                    m_garnitureElements.Dispose();
                    m_garnitureElements = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private McToolStrip m_toolStrip1;
        private BindingSource m_objectsSource;
        private BindingSource m_elementTypeSource;
        private BindingSource m_calculateSource;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private DataGridViewNoEnter dataGridView1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripSaveAsDefault;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButton_showWalls;
        private SplitContainer splitContainer1;
        private Label label_painter_holder;
        private McToolStrip m_wallGroupToolStrip;
        private ToolStripButton toolStripButton_DeleteGroup;
        private ToolStripButton toolStripButton_GetFromDrawing;
        private ToolStripButton toolStripButton_NewWallGroup;
        private ListView listView_wallGroups;
        private ColumnHeader columnHeader1;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnElement;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnGarniture;
        private DataGridViewTextBoxColumn columnHeight;
        private DataGridViewTextBoxColumn columntThickness;
        private DataGridViewTextBoxColumn columnArea;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnCalculation;
        private DataGridViewTextBoxColumn columnDescription;

        /// <summary>
        /// Builds the layout. Resources are read through McCompResMan so they follow the
        /// application culture. The grid columns bind by name to the GarnitureInfo properties
        /// ElementType, Garniture, Height, Thickness, FormatedValue, CalculateBy and Description.
        /// The calculation column is a drop-down list whose value and display members are
        /// ComboInfoItem.Value and DispValue, and the area column is read-only until CellEnter
        /// changes it.
        /// </summary>
        private void McInitializeComponent()
        {
            this.components = new Container();
            McCompResMan resources = new McCompResMan(typeof(GarnitureCtrl));
            DataGridViewCellStyle elementCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle garnitureCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle calculationCellStyle = new DataGridViewCellStyle();
            this.splitContainer1 = new SplitContainer();
            this.dataGridView1 = new DataGridViewNoEnter();
            this.columnElement = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_elementTypeSource = new BindingSource(this.components);
            this.columnGarniture = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.columnHeight = new DataGridViewTextBoxColumn();
            this.columntThickness = new DataGridViewTextBoxColumn();
            this.columnArea = new DataGridViewTextBoxColumn();
            this.columnCalculation = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_calculateSource = new BindingSource(this.components);
            this.columnDescription = new DataGridViewTextBoxColumn();
            this.m_objectsSource = new BindingSource(this.components);
            this.listView_wallGroups = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.m_wallGroupToolStrip = new McToolStrip();
            this.toolStripButton_NewWallGroup = new ToolStripButton();
            this.toolStripButton_DeleteGroup = new ToolStripButton();
            this.toolStripButton_GetFromDrawing = new ToolStripButton();
            this.label_painter_holder = new Label();
            this.BottomToolStripPanel = new ToolStripPanel();
            this.TopToolStripPanel = new ToolStripPanel();
            this.RightToolStripPanel = new ToolStripPanel();
            this.LeftToolStripPanel = new ToolStripPanel();
            this.ContentPanel = new ToolStripContentPanel();
            this.m_toolStrip1 = new McToolStrip();
            this.toolStripButton1 = new ToolStripButton();
            this.toolStripButton2 = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButton3 = new ToolStripButton();
            this.toolStripButton4 = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripSaveAsDefault = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripButton_showWalls = new ToolStripButton();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.m_elementTypeSource)).BeginInit();
            ((ISupportInitialize)(this.m_calculateSource)).BeginInit();
            ((ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.m_wallGroupToolStrip.SuspendLayout();
            this.m_toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.listView_wallGroups);
            this.splitContainer1.Panel2.Controls.Add(this.m_wallGroupToolStrip);
            this.splitContainer1.Panel2.Controls.Add(this.label_painter_holder);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.columnElement,
                this.columnGarniture,
                this.columnHeight,
                this.columntThickness,
                this.columnArea,
                this.columnCalculation,
                this.columnDescription});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 30;
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowValidating += new DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            // 
            // columnElement
            // 
            this.columnElement.DataPropertyName = "ElementType";
            elementCellStyle.WrapMode = DataGridViewTriState.True;
            this.columnElement.DefaultCellStyle = elementCellStyle;
            this.columnElement.DropDownListMinimumWidth = 100;
            this.columnElement.FillWeight = 130F;
            resources.ApplyResources(this.columnElement, "columnElement");
            this.columnElement.ListDataSource = this.m_elementTypeSource;
            this.columnElement.Name = "columnElement";
            // 
            // m_elementTypeSource
            // 
            this.m_elementTypeSource.AllowNew = true;
            // 
            // columnGarniture
            // 
            this.columnGarniture.DataPropertyName = "Garniture";
            garnitureCellStyle.WrapMode = DataGridViewTriState.True;
            this.columnGarniture.DefaultCellStyle = garnitureCellStyle;
            this.columnGarniture.DropDownListMinimumWidth = 150;
            this.columnGarniture.FillWeight = 150F;
            resources.ApplyResources(this.columnGarniture, "columnGarniture");
            this.columnGarniture.Name = "columnGarniture";
            // 
            // columnHeight
            // 
            this.columnHeight.DataPropertyName = "Height";
            resources.ApplyResources(this.columnHeight, "columnHeight");
            this.columnHeight.Name = "columnHeight";
            // 
            // columntThickness
            // 
            this.columntThickness.DataPropertyName = "Thickness";
            resources.ApplyResources(this.columntThickness, "columntThickness");
            this.columntThickness.Name = "columntThickness";
            // 
            // columnArea
            // 
            this.columnArea.DataPropertyName = "FormatedValue";
            resources.ApplyResources(this.columnArea, "columnArea");
            this.columnArea.Name = "columnArea";
            this.columnArea.ReadOnly = true;
            // 
            // columnCalculation
            // 
            this.columnCalculation.DataPropertyName = "CalculateBy";
            calculationCellStyle.WrapMode = DataGridViewTriState.True;
            this.columnCalculation.DefaultCellStyle = calculationCellStyle;
            this.columnCalculation.DropDownListMinimumWidth = 100;
            this.columnCalculation.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.columnCalculation, "columnCalculation");
            this.columnCalculation.ListDataSource = this.m_calculateSource;
            this.columnCalculation.ListItemDisplayMember = "DispValue";
            this.columnCalculation.ListItemValueMember = "Value";
            this.columnCalculation.Name = "columnCalculation";
            // 
            // m_calculateSource
            // 
            this.m_calculateSource.AllowNew = false;
            // 
            // columnDescription
            // 
            this.columnDescription.DataPropertyName = "Description";
            resources.ApplyResources(this.columnDescription, "columnDescription");
            this.columnDescription.Name = "columnDescription";
            // 
            // m_objectsSource
            // 
            this.m_objectsSource.AddingNew += new AddingNewEventHandler(this.ObjectsSource_AddingNew);
            // 
            // listView_wallGroups
            // 
            resources.ApplyResources(this.listView_wallGroups, "listView_wallGroups");
            this.listView_wallGroups.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1});
            this.listView_wallGroups.FullRowSelect = true;
            this.listView_wallGroups.HeaderStyle = ColumnHeaderStyle.None;
            this.listView_wallGroups.HideSelection = false;
            this.listView_wallGroups.LabelEdit = true;
            this.listView_wallGroups.MultiSelect = false;
            this.listView_wallGroups.Name = "listView_wallGroups";
            this.listView_wallGroups.UseCompatibleStateImageBehavior = false;
            this.listView_wallGroups.View = View.Details;
            this.listView_wallGroups.AfterLabelEdit += new LabelEditEventHandler(this.listView1_AfterLabelEdit);
            this.listView_wallGroups.SelectedIndexChanged += new EventHandler(this.listView_wallGroups_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // m_wallGroupToolStrip
            // 
            resources.ApplyResources(this.m_wallGroupToolStrip, "m_wallGroupToolStrip");
            this.m_wallGroupToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.m_wallGroupToolStrip.Items.AddRange(new ToolStripItem[] {
                this.toolStripButton_NewWallGroup,
                this.toolStripButton_DeleteGroup,
                this.toolStripButton_GetFromDrawing});
            this.m_wallGroupToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_wallGroupToolStrip.Location = new Point(226, 3);
            this.m_wallGroupToolStrip.Name = "m_wallGroupToolStrip";
            // 
            // toolStripButton_NewWallGroup
            // 
            this.toolStripButton_NewWallGroup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_NewWallGroup, "toolStripButton_NewWallGroup");
            this.toolStripButton_NewWallGroup.Name = "toolStripButton_NewWallGroup";
            this.toolStripButton_NewWallGroup.Click += new EventHandler(this.toolStripButton_NewWallGroup_Click);
            // 
            // toolStripButton_DeleteGroup
            // 
            this.toolStripButton_DeleteGroup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_DeleteGroup, "toolStripButton_DeleteGroup");
            this.toolStripButton_DeleteGroup.Name = "toolStripButton_DeleteGroup";
            this.toolStripButton_DeleteGroup.Click += new EventHandler(this.toolStripButton_DeleteGroup_Click);
            // 
            // toolStripButton_GetFromDrawing
            // 
            this.toolStripButton_GetFromDrawing.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_GetFromDrawing, "toolStripButton_GetFromDrawing");
            this.toolStripButton_GetFromDrawing.Name = "toolStripButton_GetFromDrawing";
            this.toolStripButton_GetFromDrawing.Click += new EventHandler(this.toolStripButton_GetFromDrawing_Click);
            // 
            // label_painter_holder
            // 
            resources.ApplyResources(this.label_painter_holder, "label_painter_holder");
            this.label_painter_holder.BorderStyle = BorderStyle.FixedSingle;
            this.label_painter_holder.Name = "label_painter_holder";
            this.label_painter_holder.MouseLeave += new EventHandler(this.label_painter_holder_MouseLeave);
            this.label_painter_holder.Resize += new EventHandler(this.label_painter_holder_Resize);
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // m_toolStrip1
            // 
            this.m_toolStrip1.BackColor = Color.Transparent;
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.m_toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripButton1,
                this.toolStripButton2,
                this.toolStripSeparator1,
                this.toolStripButton3,
                this.toolStripButton4,
                this.toolStripSeparator2,
                this.toolStripSaveAsDefault,
                this.toolStripSeparator3,
                this.toolStripButton_showWalls});
            this.m_toolStrip1.Location = new Point(0, 260);
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSaveAsDefault
            // 
            this.toolStripSaveAsDefault.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripSaveAsDefault, "toolStripSaveAsDefault");
            this.toolStripSaveAsDefault.Name = "toolStripSaveAsDefault";
            this.toolStripSaveAsDefault.Click += new EventHandler(this.toolStripSaveAsDefault_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_showWalls
            // 
            this.toolStripButton_showWalls.CheckOnClick = true;
            this.toolStripButton_showWalls.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_showWalls, "toolStripButton_showWalls");
            this.toolStripButton_showWalls.Name = "toolStripButton_showWalls";
            this.toolStripButton_showWalls.Click += new EventHandler(this.toolStripButton_showWalls_Click);
            // 
            // GarnitureCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "GarnitureCtrl";
            this.Load += new EventHandler(this.GarnitureCtrl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.m_elementTypeSource)).EndInit();
            ((ISupportInitialize)(this.m_calculateSource)).EndInit();
            ((ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.m_wallGroupToolStrip.ResumeLayout(false);
            this.m_wallGroupToolStrip.PerformLayout();
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Элемент списка способов расчета
        /// </summary>
        private class ComboInfoItem
        {
            /// <summary>
            /// Stored in the row's CalculateBy when chosen; the combo's ListItemValueMember is
            /// Value.
            /// </summary>
            private string m_Value;
            /// <summary>
            /// Text shown in the combo; ListItemDisplayMember is DispValue.
            /// </summary>
            private string m_DispValue;

            public ComboInfoItem(string value, string dispValue)
            {
                m_Value = value;
                m_DispValue = dispValue;
            }

            public string Value
            {
                get { return m_Value; }
                set { m_Value = value; }
            }

            public string DispValue
            {
                get { return m_DispValue; }
                set { m_DispValue = value; }
            }
        }

        /// <summary>
        /// Менеджер ресурсов с учетом культуры приложения
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            /// <summary>
            /// Read from McContext on every call, so each lookup uses the application culture at
            /// that moment.
            /// </summary>
            private CultureInfo Culture
            {
                get { return McContext.GetCulture(); }
            }

            public McCompResMan(Type t)
                : base(t)
            {
            }

            public override object GetObject(string name)
            {
                // Tries the application culture first. If the lookup throws, it falls back to the
                // base lookup without an explicit culture.
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch
                {
                }
                return base.GetObject(name);
            }

            /// <summary>
            /// Declared with new rather than override, so only calls made through an McCompResMan
            /// reference use this fallback.
            /// </summary>
            public new UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch
                {
                }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch
                {
                }
                return base.GetString(name);
            }

            /// <summary>
            /// The culture argument is ignored: the application culture is tried first, then the
            /// invariant culture. If both throw, the designer values stay in place. The
            /// two-argument ApplyResources calls in McInitializeComponent reach this method through
            /// the base class.
            /// </summary>
            public override void ApplyResources(object value, string objectName, CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
