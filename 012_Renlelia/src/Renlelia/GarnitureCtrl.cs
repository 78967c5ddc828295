/*
 * Edits the garniture rows of one or more drawing objects in a bound grid. When exactly one object
 * is given, it also lets the user sort that object's wall segments into named wall groups in a 3D
 * preview. SetObjects wraps each id in an ObjectInfo and merges their rows with
 * ObjectInfo.CrossObjects into m_garnitureElements, which the grid shows through m_objectsSource.
 * InitPainter, run from the Load handler, reads m_objects[0], so SetObjects has to be called
 * before the control loads. The host then drives it through OnEvent codes, while grid handlers
 * recalculate rows and call OnChangedContent. Wall-group edits from the list, preview clicks or a
 * drawing pick go through m_wallGroupManager, recolour segments, and raise property changes on
 * m_garnitureElements so wall areas and openings are recomputed.
 */
using System;
using Pelvira.WinForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Painter;
using Pelvira.Services;
using Renlelia.GUI.Controls;

namespace Renlelia
{
    /// <summary>
    /// Implements IMgdDialog so a host can embed it by window handle and talk to it through
    /// SetObjects, OnEvent and SetParameter; several other interface members here just return a
    /// fixed value.
    /// </summary>
    internal class GarnitureCtrl
        : UserControl, IMgdDialog
    {
        /// <summary>
        /// One ObjectInfo per id whose Init succeeded; ids that fail are left out, so this count
        /// can be lower than m_objects.Count.
        /// </summary>
        List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();
        /// <summary>
        /// The ids exactly as passed to SetObjects, null included; its Count, not that of
        /// m_objectInfoList, decides single- versus multi-object mode.
        /// </summary>
        List<McObjectId> m_objects;
        /// <summary>
        /// Rows shown in the grid, rebuilt from m_objectInfoList by ObjectInfo.CrossObjects in
        /// SetObjects and after each move up or down; it is also where
        /// OnPropertyChangedEventHandler notifications are sent.
        /// </summary>
        GarnitureCollection m_garnitureElements;
        /// <summary>
        /// Choices for the calculation combo column, refilled by BuildCalculateTypesDataSource and
        /// bound through m_calculateSource.
        /// </summary>
        List<ComboInfoItem> m_calculateTypes = new List<ComboInfoItem>();

        /// <summary>
        /// Preview painter drawn inside label_painter_holder; it receives mouse messages through
        /// PainterHandler.
        /// </summary>
        McPainter m_painter;
        /// <summary>
        /// Second painter, initialised on the first edited object, that gets the same segment
        /// geometry; the drawing pick in toolStripButton_GetFromDrawing_Click hit-tests against it.
        /// </summary>
        InObjectPainter m_objectPainter;
        /// <summary>
        /// Set only in single-object mode and null otherwise, which makes UpdatePainter do nothing
        /// and BuildCalculateTypesDataSource fall back to the rows' own wall groups.
        /// </summary>
        private WallGroupsManager m_wallGroupManager;
        /// <summary>
        /// Maps the random ids given to painted segments back to their loop index; a hit id is
        /// looked up here on click, so each id a painter can report has to be a key.
        /// </summary>
        Dictionary<McObjectId, LoopIndex> m_mapIdToSegment = new Dictionary<McObjectId,LoopIndex>();
        /// <summary>
        /// Currently highlighted painted id; a default-constructed McObjectId means nothing is
        /// highlighted.
        /// </summary>
        McObjectId m_idHighLighted;

        /// <summary>
        /// Callback set through SetParameter with the name "changed"; called on grid edits,
        /// additions and removals only while the control has focus.
        /// </summary>
        private Action OnChangedContent;

        private System.ComponentModel.IContainer components;
        private Renlelia.GUI.Controls.McToolStrip m_toolStrip1;
        private System.Windows.Forms.BindingSource m_objectsSource;
        private System.Windows.Forms.BindingSource m_elementTypeSource;
        private System.Windows.Forms.BindingSource m_calculateSource;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private DataGridViewNoEnter dataGridView1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripSaveAsDefault;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_showWalls;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label label_painter_holder;
        private Renlelia.GUI.Controls.McToolStrip m_wallGroupToolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButton_DeleteGroup;
        private System.Windows.Forms.ToolStripButton toolStripButton_GetFromDrawing;
        private System.Windows.Forms.ToolStripButton toolStripButton_NewWallGroup;
        private System.Windows.Forms.ListView listView_wallGroups;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnElement;
        private Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnGarniture;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnHeight;
        private System.Windows.Forms.DataGridViewTextBoxColumn columntThickness;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnArea;
        private Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn columnCalculation;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnDescription;

        public GarnitureCtrl()
        {
            Tag = "NoAutoPos";
            
            // Builds the controls with McCompResMan, so localized resources follow the culture
            // that McContext reports.
            McInitializeComponent();

            dataGridView1.AutoGenerateColumns = false;
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// Lets the host parent the control by window handle; reading Handle creates the window if
        /// it does not exist yet.
        /// </summary>
        public IntPtr GetHandle()
        {
            return Handle;
        }
  
        /// <summary>
        /// Передача в диалог массива объектов MultiCAD для редактирования
        /// <param name="objects">Массив объектов MultiCAD</param> 
        /// </summary>
        /// <returns></returns>
        public bool SetObjects(List<McObjectId> objects)
        {
            // Stored before the null check, so a null list also clears the previous rows' owners
            // and leaves m_objects null, and the method returns false.
            m_objects = objects;
            m_objectInfoList.Clear();
            if (m_objects == null)
            {
                return false;
            }
            foreach (McObjectId mcid in m_objects)
            {
                ObjectInfo oi = new ObjectInfo();
                // Objects whose Init fails are skipped without notice.
                if (oi.Init(mcid))
                {
                    m_objectInfoList.Add(oi);
                }
            }

            // Merges the rows of every loaded object into one collection that the grid edits.
            m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            m_objectsSource.DataSource = m_garnitureElements;

            // With several objects, moving rows is disabled and calculation choices come from the
            // rows, since no single WallGroupsManager exists; an empty list takes neither branch
            // and simply shows no rows.
            if (m_objects.Count > 1)
            {
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;

                BuildCalculateTypesDataSource();
            }
            else if (m_objects.Count == 1)
            {
                // Reads m_objectInfoList[0], so it expects the single id to have loaded
                // successfully.
                this.m_wallGroupManager = m_objectInfoList[0].WallGroups;
                // Assigned rather than added, so this control replaces any handler the manager
                // held before.
                m_wallGroupManager.WallGroupsChanged = new WallGroupsManager.WallGroupChangedEvent(WallGroupsChanged);
                // Called once directly to fill the group list and calculation choices before any
                // change arrives.
                WallGroupsChanged(m_wallGroupManager,false);
            }
            return true;
        }

        /// <summary>
        /// Обработка происходящих событий 
        ///     Event = 7 - Команда «**Установить текущие значения по умолчанию»
        ///     Event = 8 - Закрытие диалоговой формы
        ///     Event = 5 - Команда «**Помощь»
        ///     Event = 11 - Команда «**Параметры
        /// </summary>
        /// <param name="Event">код события</param>
        /// <param name="param1">параметр</param>
        /// <param name="param2">параметр</param>
        /// <returns></returns>
        public bool OnEvent(int Event, object param1, object param2)
        {
            
            // Code 7 writes every object's changes, then registers each row's element type,
            // garniture and calculation in the shared CommonGarnitureSource.
            if (Event == 7)
            {
                m_objectInfoList.ForEach(obj => 
                    obj.SaveChanges()
                );
                foreach (GarnitureInfo gi in m_garnitureElements)
                {
                    ObjectInfo.CommonGarnitureSource.Add(gi.ElementType, gi.Garniture,gi.CalculateBy, false);
                }                                           
                return true;
            }
            else if (Event == 8)
            {
                // Discards a pending cell edit so closing does not commit a half-typed value.
                this.dataGridView1.CancelEdit();
                return true;
            }
            else if (Event == 5)
            {
                // Help is parented to the window passed as param2 when it is one, otherwise to
                // this control.
                IWin32Window iw = param2 as IWin32Window;
                if (iw == null)
                    iw = this;
                McContext.CallHelp("MCS_HELP_GARNITURE", iw.Handle);
                return true;
            }
            else  if (Event == 11)
            {                
                McParamManager.CallOptions("18048", this.ParentForm);
                return true;
            }
            else if (Event == 4) //кнопка Применить2
            {
                // Recalculates every row and repaints the grid; nothing is written to the objects
                // here.
                foreach (GarnitureInfo g in m_garnitureElements)
                {
                    g.RecalculateAndNotify();
                }
                dataGridView1.Refresh();
                return true;
            }
            else if (Event == 13)
            {
                // Only in single-object mode, the wall-pickup toggle and the splitter position as
                // a fraction of width are written to the storage that GarnitureCtrl_Load reads
                // back. Example: a 600-pixel container with the splitter at 400 stores about
                // 0.667.
                if (m_objects.Count == 1)
                {
                    Settings.McRegStorage regs = new Settings.McRegStorage(@"renlelia\garnitureCtl");                    
                    regs["show_wall_pickup"] = toolStripButton_showWalls.Checked;
                    regs["spliterdistance"] = splitContainer1.SplitterDistance / (double)splitContainer1.Size.Width;
                }
                return true;
            }
            else if( Event == 100) //обработка окон
            {
                // param1 must be a list of ids; anything else returns false and leaves the rows as
                // they were.
                List<McObjectId> list = param1 as List<McObjectId>;
                if (list == null)
                {
                    return false;
                }
                // Removes rows that compute by opening and whose first property set has an "auto"
                // value; i is stepped back after RemoveAt so the row that slides into the same
                // index is checked too. Example: two matching rows, i=0 removes the first, i goes
                // to -1 then 0, and the second is removed as well.
                for (int i = 0; i < m_garnitureElements.Count; i++)
                {
                    if ((m_garnitureElements[i].CalculateBy == "aperture") && (m_garnitureElements[i].props[0].ObjectProperties["auto"] != null)) //удаление авто.окон
                    {
                        m_garnitureElements.RemoveAt(i);
                        i--;
                    }
                }
                // Each id whose object casts to a property source becomes a new opening row valued
                // from its "rS" property; ids that do not cast are skipped.
                foreach (McObjectId mcid in list)
                {
                    McPropertySource mps = mcid.GetObject().Cast<McPropertySource>();
                    if (mps != null)
                    {
                        GarnitureInfo info = ObjectInfo.CreateNew(m_objectInfoList);
                        info.CalculateBy = "aperture";                        
                        info.ElementType = Properties.Resources.Garniture_WallsAndPartitions;                        
                        info.RealValue = Convert.ToDouble(mps.ObjectProperties["rS"]);
                        m_objectsSource.Add(info);
                    }
                }
                // Writes the new opening rows to the objects at once, without waiting for code 7.
                m_objectInfoList.ForEach(obj =>
                    obj.SaveChanges()
                );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Установка параметров диалога
        /// </summary>
        /// <param name="name">имя параметра</param>
        /// <param name="val">значение параметра</param>
        /// <returns></returns>
        public bool SetParameter(string name, object val)
        {
            // Only the name "changed" with an Action value is accepted; the is-check alone already
            // rules out null.
            if (name == "changed" && val != null && val is Action)
            {
                OnChangedContent = val as Action;
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// Получение параметров диалога
        /// </summary>
        /// <param name="name">имя параметра</param>
        /// <returns>значение параметра</returns>
        public object GetParameter(string name)
        {
            return null;
        }

        /// <summary>
        /// Показать форму
        /// </summary>
        /// <param name="parent">Родитель формы</param>
        /// <returns></returns>
        public bool ShowForm(IWin32Window parent)
        {
            return false;
        }

        /// <summary>
        /// Очистить форму
        /// </summary>
        public void Clear()
        {
            // Disposes the whole control, so it cannot be used again after the host calls Clear.
            Dispose();
        }

        /// <summary>
        /// Создает "не настоящий" объект, например объект для предпросмотра
        /// </summary>
        public IMgdDialog  createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        private void GarnitureCtrl_Load(object sender, EventArgs e)
        {
            // The image indexes set below point into McContext.CommonImageList, shared by both
            // tool strips.
            m_toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
            m_toolStrip1.ImageList = McContext.CommonImageList;
            m_wallGroupToolStrip.ImageList = McContext.CommonImageList;

            // The designer row height becomes a minimum, so rows auto-sized further down can grow
            // for wrapped text but never shrink below it.
            dataGridView1.RowTemplate.MinimumHeight = dataGridView1.RowTemplate.Height;
            toolStripButton1.ImageIndex = 2;
            toolStripButton2.ImageIndex = 3;
            toolStripButton3.ImageIndex = 215;
            toolStripButton4.ImageIndex = 214;
            toolStripButton_showWalls.ImageIndex = 345;
            toolStripSaveAsDefault.ImageIndex = 165;
            toolStripButton_NewWallGroup.ImageIndex = 2;
            toolStripButton_DeleteGroup.ImageIndex = 3;
            toolStripButton_GetFromDrawing.ImageIndex = 163;

            // Multi-object mode hides the wall panel entirely; a null m_objects falls through to
            // the single-object branch.
            if (m_objects != null && m_objects.Count > 1)
            {
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
                toolStripButton_showWalls.Enabled = false;
                splitContainer1.Panel2Collapsed = true;
            }
            else
            {
                bool showPick = false;
                Settings.McRegStorage regs = new Settings.McRegStorage(@"renlelia\garnitureCtl");
                // Restores the layout saved by code 13 when present; the splitter is stored as a
                // fraction of width, so 0.5 on a 700-pixel container gives 350.
                if (regs.ContainsKey("show_wall_pickup"))
                {
                    showPick = Convert.ToBoolean(regs["show_wall_pickup"]);
                    splitContainer1.SplitterDistance = Convert.ToInt32(Convert.ToDouble(regs["spliterdistance"]) * splitContainer1.Size.Width);
                }
                else
                {
                    // Without saved settings the wall panel starts hidden and the grid gets two
                    // thirds: a 900-pixel width gives 599.
                    splitContainer1.SplitterDistance = (int)(splitContainer1.Size.Width * 0.666);
                }

                toolStripButton_showWalls.Checked = showPick;
                splitContainer1.Panel2Collapsed = !toolStripButton_showWalls.Checked;
            }

            // Element type choices come from the shared garniture source, not from the edited
            // objects.
            m_elementTypeSource.DataSource = ObjectInfo.CommonGarnitureSource.GetListTypes();

            // Repeats the refresh and handler assignment made in SetObjects, so the list and combo
            // reflect the manager when the control loads.
            if (m_wallGroupManager != null)
            {
                WallGroupsChanged(m_wallGroupManager, false);
                m_wallGroupManager.WallGroupsChanged = new WallGroupsManager.WallGroupChangedEvent(WallGroupsChanged);
            }

            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            // InitPainter reads m_objects[0]; UpdatePainter then draws nothing unless a
            // WallGroupsManager was set.
            InitPainter();
            UpdatePainter(true);
        }


        
        #region WallGroups

        /// <summary>
        /// Rebuilds the calculation choices in a fixed order: area first, then one wall-area entry
        /// per group, then perimeter, modifier and opening.
        /// </summary>
        void BuildCalculateTypesDataSource()
        {
            m_calculateTypes.Clear();
            m_calculateTypes.Add(new ComboInfoItem("square", Properties.Resources.Garniture_Area));
            if (m_wallGroupManager != null)
            {
                foreach (string str in m_wallGroupManager.WallGroups)
                {
                    string dispValue = string.Format("{0}:{1}", Properties.Resources.Garniture_WallArea, str);
                    string calcType = string.Format("wall_area:{0}", str);
                    // Each group's value is "wall_area:" plus its name, except the main group,
                    // which keeps the bare "wall_area" key. Example: a group "North" gives value
                    // "wall_area:North" and display text of the wall-area label, a colon, then
                    // "North".
                    if (str == Properties.Resources.Room_MainWallGroup)
                    {
                        calcType = "wall_area";
                    }
                    m_calculateTypes.Add(new ComboInfoItem(calcType, dispValue));
                }
            }
            else
            {
                // Without a manager, wall-area entries come from rows that already compute by wall
                // area, so only groups in use can be chosen; a group used by two rows appears
                // twice.
                foreach (GarnitureInfo gi in m_garnitureElements)
                {
                    if (gi.IsWallArea)
                    {
                        string wallGroupName = gi.GetWallGroupName(gi.CalculateBy);
                        string dispValue = string.Format("{0}:{1}", Properties.Resources.Garniture_WallArea, wallGroupName);
                        string calcType = string.Format("wall_area:{0}", wallGroupName);                        
                        if (wallGroupName == Properties.Resources.Room_MainWallGroup)
                        {
                            calcType = "wall_area";
                        }
                        m_calculateTypes.Add(new ComboInfoItem(calcType, dispValue));
                    }
                }
            }
            

            m_calculateTypes.Add(new ComboInfoItem("perimeter", Properties.Resources.Garniture_Perimeter));
            m_calculateTypes.Add(new ComboInfoItem("modificator", Properties.Resources.Garniture_Modifier));
            m_calculateTypes.Add(new ComboInfoItem("aperture", Properties.Resources.Garniture_Opening));

            // Reassigning the data source makes the calculation column pick up the new list.
            m_calculateSource.DataSource = m_calculateTypes;
        }


        /// <summary>
        /// Ignores geometry-only changes; otherwise reloads the list view from the manager,
        /// restores the earlier selection and rebuilds the calculation choices.
        /// </summary>
        private void WallGroupsChanged(WallGroupsManager sender, bool geometry)
        {
            if (geometry == false)
            {
                // Captured before Clear, because clearing drops the selection and the getter would
                // then fall back to the main group.
                string selectedGroup = SelectedWallGroup;

                listView_wallGroups.Items.Clear();
                foreach (string group in m_wallGroupManager.WallGroups)
                {
                    listView_wallGroups.Items.Add(group);
                }

                // If the old group is gone, for example after deletion, the setter selects the
                // first item instead.
                SelectedWallGroup = selectedGroup;

                BuildCalculateTypesDataSource();
            }
        }


        /// <summary>
        /// The getter returns the main group name when nothing is selected, so callers always get a
        /// group name. The setter uses FindItemWithText, which matches by prefix, so "Wall 1" can
        /// select "Wall 10" when that item comes first; with no match it selects the first item,
        /// and with an empty list nothing.
        /// </summary>
        private string SelectedWallGroup
        {
            get 
            {
                if (listView_wallGroups.SelectedItems.Count > 0)
                {
                    return listView_wallGroups.SelectedItems[0].Text;
                }
                else
                {
                    return Properties.Resources.Room_MainWallGroup;
                }
            }
            set
            {
                ListViewItem lvi = listView_wallGroups.FindItemWithText(value);
                if (lvi != null)
                {
                    lvi.Selected = true;
                }
                else if (listView_wallGroups.Items.Count > 0)
                {
                    listView_wallGroups.Items[0].Selected = true;
                }
            }
        }
        #endregion

        #region Binding
        /// <summary>
        /// Called when the binding source adds an item without one supplied; provides a row built
        /// over all edited objects.
        /// </summary>
        private void ObjectsSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            e.NewObject = ObjectInfo.CreateNew(m_objectInfoList);
        }
        #endregion

        #region DataGridEvents

        /// <summary>
        /// Keeps focus on a row whose item reports itself invalid and shows an error text on it; if
        /// reading the bound item throws, the row is left unchecked.
        /// </summary>
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            GarnitureInfo garnitureInfo = null;
            try
            {
                garnitureInfo = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            }
            catch (Exception)
            { }
            if (garnitureInfo != null)
            {
                if (garnitureInfo.IsValid == false)
                {
                    dataGridView1.Rows[e.RowIndex].ErrorText = "Значение не может быть пустым";
                    e.Cancel = true;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
                }
                
            }
        }


        private void dataGridView1_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
        }
        
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            bool isNewRow = dataGridView1.Rows[e.RowIndex].IsNewRow;
            // The garniture choices depend on the current row's element type and calculation kind,
            // so the list is fetched from the shared source each time editing of that column
            // starts.
            if (e.ColumnIndex == columnGarniture.Index)
            {
                GarnitureInfo currentGarniture = m_objectsSource.Current as GarnitureInfo;

                (dataGridView1.CurrentCell as Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxCell).ListDataSource = ObjectInfo.CommonGarnitureSource.GetList(currentGarniture.ElementType, currentGarniture.TypeCalculateBy);
            }

            //не очень красиво, но нет другого способа
            if(isNewRow)
            {
                // Marks the current cell of a new row dirty as soon as editing starts, so the grid
                // treats the row as changed.
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (dataGridView1.Rows[e.RowIndex].Index != e.RowIndex)
            {
                return;
            }
            try
            {
                GarnitureInfo item = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
                if (item == null)
                {
                    return;
                }

                // Cells their row cannot edit are shaded ControlLight; CellEnter and
                // UpdateCellsInRow lock the same cells from the same four flags, with the area
                // column driven by IsValueEnabled inverted.
                if (e.ColumnIndex == columnHeight.Index)
                {
                    if (item.IsHeightDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columnArea.Index)
                {
                    if (item.IsValueEnabled == false)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columntThickness.Index)
                {
                    if (item.IsThicknessDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
                else if (e.ColumnIndex == columnGarniture.Index)
                {
                    if (item.IsGarnitureDisabled)
                    {
                        e.CellStyle.BackColor = SystemColors.ControlLight;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// An empty entry, as Util.IsEmpty judges it, is not rejected; the editor's text is put
        /// back to the cell's stored value, so clearing a cell restores what it held. The cast
        /// expects that value to be a string or null.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string strVal = Convert.ToString(e.FormattedValue);
            if (Util.IsEmpty(strVal))
            {
                string oldValue = (string)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

                if (dataGridView1.EditingControl != null)
                {
                    var dataGridEditControl = dataGridView1.EditingControl as IDataGridViewEditingControl;
                    if (dataGridEditControl != null)
                    {
                        dataGridEditControl.EditingControlFormattedValue = oldValue;
                    }
                    else
                    {
                        dataGridView1.EditingControl.Text = oldValue;
                    }
                }
            }
        }

        private void dataGridView1_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// The pending edit is cancelled first, and the new item is inserted above the current row,
        /// which then moves to it; with no row yet (no finishing) it is the first. The grid has no
        /// row for new items: under Mono a grid bound to a list adds items from it twice and fails.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentRow != null)
            {
                dataGridView1.CancelEdit();
                // IndexOf gives -1 for an item not in the source, and then nothing is inserted.
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (index >= 0)
                {                 
                    m_objectsSource.Insert(index, ObjectInfo.CreateNew(m_objectInfoList));
                    dataGridView1.CurrentCell = dataGridView1[0, index];
                }
            }
            else
            {
                m_objectsSource.Add(ObjectInfo.CreateNew(m_objectInfoList));
            }
        }

        /// <summary>
        /// With no full-row selection, the current row's pending edit is committed and its item
        /// removed; otherwise every selected row's item is removed.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count == 0)
            {
                if (dataGridView1.CurrentRow != null)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    m_objectsSource.Remove(dataGridView1.CurrentRow.DataBoundItem);
                }
            }
            else
            {
                foreach (DataGridViewRow dr in dataGridView1.SelectedRows)
                {
                    m_objectsSource.Remove(dr.DataBoundItem);
                }
            }
            
        }

        /// <summary>
        /// Moves a row by moving its XML node in the first property set before its previous
        /// sibling, then rebuilds all rows from the objects, so grid order follows node order.
        /// Example: rows A, B, C with B current at index 1 become B, A, C, and the current cell
        /// goes to index 0.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e) //кнопка Вверх
        {
            if (dataGridView1.CurrentRow != null && dataGridView1.CurrentRow.IsNewRow == false)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (index > 0)
                {
                    System.Xml.XmlNode node = (dataGridView1.CurrentRow.DataBoundItem as GarnitureInfo).props[0].Node;
                    node.ParentNode.InsertBefore(node, node.PreviousSibling);
                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index - 1];
                }
            }
        }

        /// <summary>
        /// Mirror of the up move: the last row cannot move, and the node is placed after its next
        /// sibling before the rows are rebuilt and the current cell follows it one row down.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e) //кнопка Вниз
        {
            if (dataGridView1.CurrentRow != null && dataGridView1.CurrentRow.IsNewRow==false)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (index < m_objectsSource.Count-1)
                {
                    System.Xml.XmlNode node = (dataGridView1.CurrentRow.DataBoundItem as GarnitureInfo).props[0].Node;
                    node.ParentNode.InsertAfter(node, node.NextSibling);
                    m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
                    m_objectsSource.DataSource = m_garnitureElements;

                    dataGridView1.CurrentCell = dataGridView1[0, index + 1];
                }
            }
        }

        private void toolStripSaveAsDefault_Click(object sender, EventArgs e)
        {
            // Works only when exactly one object loaded; that object's garniture root becomes the
            // default set in the shared source.
            if(m_objectInfoList.Count == 1)
            {
                ObjectInfo.CommonGarnitureSource.SaveDefultGarniture(m_objectInfoList[0].GetGarnitureRoot());
                McEntity entity = m_objectInfoList[0].source.Cast<McEntity>();
                if (entity != null)
                {
                    // The room's own event for saved standards is in no file: the custom event
                    // of entities stands for it.
                    entity.OnEvent(McEntity.Events.Custom, null);
                }
            }
        }

        /// <summary>
        /// Read-only is set per cell on entry because these columns are editable or not row by row;
        /// with EditOnEnter the lock needs to be in place when the cell is entered.
        /// </summary>
        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            GarnitureInfo gi = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            if (gi == null)
            {
                return;
            }
            
            if (e.ColumnIndex == columnHeight.Index)
            {
                if (gi.IsHeightDisabled)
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
                if (gi.IsValueEnabled)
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
                if (gi.IsThicknessDisabled)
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
                if (gi.IsGarnitureDisabled)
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
        /// Handling this event stops the grid's default error dialog, and ThrowException set to
        /// false keeps the exception from being raised.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
            e.ThrowException = false;
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 means a header cell and is ignored.
            if (e.RowIndex < 0)
            {
                return;
            }
            
            // The focus check keeps changes made while the user is not in the control from being
            // reported to the host.
            if (ContainsFocus && OnChangedContent != null)
            {
                OnChangedContent();
            }
            
            
            GarnitureInfo garnitureInfo = dataGridView1.Rows[e.RowIndex].DataBoundItem as GarnitureInfo;
            if (garnitureInfo != null)
            {
                // For wall-area rows, a thickness change notifies all rows, with a null sender, to
                // recompute other wall areas, while an element or calculation change notifies
                // openings with this row as sender; any other row only recalculates itself.
                if (garnitureInfo.IsWallArea)
                {
                    if (e.ColumnIndex == columntThickness.Index)
                    {
                        PropertyChangedEventArgs chArgs = new PropertyChangedEventArgs("OtherWallAreas");
                        m_garnitureElements.OnPropertyChangedEventHandler(null, chArgs);
                    }
                    else if (e.ColumnIndex == columnElement.Index ||
                        e.ColumnIndex == columnCalculation.Index)
                    {
                        PropertyChangedEventArgs chArgs = new PropertyChangedEventArgs("Openings");
                        m_garnitureElements.OnPropertyChangedEventHandler(garnitureInfo, chArgs);
                    }
                }
                else
                {
                    garnitureInfo.RecalculateAndNotify();
                }
                
                // Read-only flags are refreshed because the new value can enable or disable other
                // cells of the same row.
                UpdateCellsInRow(e.RowIndex);
                dataGridView1.Refresh();
            }
        }

        /// <summary>
        /// Applies the same four read-only flags as CellEnter to a whole row at once.
        /// </summary>
        void UpdateCellsInRow(int rowIndex)
        {
            DataGridViewRow row = dataGridView1.Rows[rowIndex];
            GarnitureInfo garnitureInfo = row.DataBoundItem as GarnitureInfo;
            if (garnitureInfo != null)
            {                                
                row.Cells[columnGarniture.Index].ReadOnly = garnitureInfo.IsGarnitureDisabled;
                row.Cells[columnHeight.Index].ReadOnly = garnitureInfo.IsHeightDisabled;
                row.Cells[columntThickness.Index].ReadOnly = garnitureInfo.IsThicknessDisabled;
                row.Cells[columnArea.Index].ReadOnly = !garnitureInfo.IsValueEnabled;
            }            
        }

        /// <summary>
        /// Reports added rows to the host only while the control has focus.
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (ContainsFocus && OnChangedContent != null)
            {
                OnChangedContent();
            }
        }

        /// <summary>
        /// Reports removed rows to the host only while the control has focus.
        /// </summary>
        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (ContainsFocus && OnChangedContent != null)
            {
                OnChangedContent();
            }
        }
        /// <summary>
        /// Передать в диалог значения с доп. параметрами
        /// </summary>
        /// <param name="vls"></param>
        /// <returns></returns>
        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }

        /// <summary>
        /// Получить из диалога значения с доп. параметрами
        /// </summary>
        /// <returns></returns>
        public List<ExValue> GetValues()
        {
            return null;
        }
        #endregion

        private void toolStripButton_showWalls_Click(object sender, EventArgs e)
        {
            // The splitter distance is saved and put back around the collapse toggle so the grid
            // keeps its width; the preview is regenerated only when the panel is shown.
            int spD = splitContainer1.SplitterDistance;
            splitContainer1.Panel2Collapsed = !toolStripButton_showWalls.Checked;
            splitContainer1.SplitterDistance = spD; 

            if (toolStripButton_showWalls.Checked)
            {
                UpdatePainter(true);
            }
        }

        private void label_painter_holder_Resize(object sender, EventArgs e)
        {
            // Keeps the painter's position in step with the label's window whenever the label is
            // resized.
            if (m_painter != null)
            {
                m_painter.SyncPositionBy(label_painter_holder.Handle);
            }
        }

        #region Painter
        /// <summary>
        /// Creates both painters on each call and returns false if the preview cannot attach to
        /// label_painter_holder; in that case the object painter is not initialised and no handler
        /// is attached.
        /// </summary>
        private bool InitPainter()
        {
            m_painter = new McPainter();
            m_objectPainter = new InObjectPainter();
            if (!m_painter.Init(label_painter_holder,
                OverlayTypes.Scene3D ,
                DrawingModes.ZBuffer))
            {
                return false;
            }
            // Uses the first id, so m_objects must be non-null and non-empty here.
            m_objectPainter.Init(m_objects[0]);
            m_painter.PainterHandler += PainterHandler;
            m_painter.SetBkColor(Color.Silver);
            m_painter.Set3DNavMode(true, false);
            m_painter.setLineWidthThresholds(new int[] { 10, 20, 30 });
            
            return true;
        }

        /// <summary>
        /// Segments of the selected group are yellow and all others dark gray; with nothing
        /// selected that means the main group's segments.
        /// </summary>
        Color GetColorForSegment(LoopIndex index)
        {
            if (m_wallGroupManager.Contains(SelectedWallGroup,index))
            {
                return Color.Yellow;
            }
            else
            {
                return Color.DarkGray;
            }
        }

        /// <summary>
        /// Removes every mapped segment from both painters and clears the highlight, then redraws
        /// and refits the view. With regenerate, each loop index gets a fresh id added to
        /// m_mapIdToSegment; otherwise the existing ids are reused and only colours are refreshed.
        /// </summary>
        private bool UpdatePainter(bool regenerate)
        {
            if (m_painter == null)
            {
                return false;
            }
            if (m_wallGroupManager == null)
            {
                return false;
            }

            foreach (McObjectId id in m_mapIdToSegment.Keys)
            {
                m_painter.RemoveCustom(id);
                m_objectPainter.RemoveCustom(id);
            }
            m_idHighLighted = new McObjectId();

            if (regenerate)
            {
                foreach (var key in m_wallGroupManager.GetAllIndexes())
                {
                    // A new Guid per segment gives each painted segment its own id.
                    McObjectId oid = new McObjectId(Guid.NewGuid());
                    EntityGeometry eg = m_wallGroupManager.GetSegment(key);
                    // Indexes with no geometry are skipped and get no id, so they cannot be hit.
                    if (eg == null)
                    {
                        continue;
                    }
                    eg.Color = GetColorForSegment(key);
                    eg.Weight = 50;
                    m_mapIdToSegment.Add(oid, key);
                    m_painter.AddCustom(oid, eg);
                    m_objectPainter.AddCustom(oid, eg);
                }
            }
            else
            {
                foreach (KeyValuePair<McObjectId, LoopIndex> keyPair in m_mapIdToSegment)
                {
                    EntityGeometry eg = m_wallGroupManager.GetSegment(keyPair.Value);
                    if (eg == null)
                    {
                        continue;
                    }
                    eg.Color = GetColorForSegment(keyPair.Value);
                    eg.Weight = 50;
                    m_painter.AddCustom(keyPair.Key, eg);
                    m_objectPainter.AddCustom(keyPair.Key, eg);
                }
            }

            // FitAll rescales the preview to all segments after each redraw.
            m_painter.FitAll();
            m_painter.Update(true, true);
            m_objectPainter.Update();
            return true;
        }


        /// <summary>
        /// Moves the highlight to id in both painters, where a null id only clears it; returns
        /// false only when id is already highlighted and repaints only when something changed.
        /// </summary>
        private bool HighlightByMouse(McObjectId id)
        {
            bool isChanged = false;
            if (m_idHighLighted == id)
            {
                return false;
            }
            
            if (!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_objectPainter.Unhighlight(m_idHighLighted);
                isChanged = true;
                m_idHighLighted = new McObjectId();
            }

            if (!id.IsNull)
            {
                m_idHighLighted = id;
                isChanged = true;

                m_painter.highlightByID(m_idHighLighted);
                m_objectPainter.Highlight(m_idHighLighted);
            }
            if (isChanged)
            {
                m_painter.Update();
                m_objectPainter.Update();
            }
            return true;
        }

        private void PainterHandler(object sender, PainterEventArgs args)
        {
            // Result is set true for every message, and only the after-phase is acted on.
            args.Result = true;
            if (args.Before)
            {
                return;
            }

            // A mouse move highlights a segment only when exactly one entity lies within the pick
            // tolerance; zero or several hits clear the highlight.
            if (PainterConst.WM_MOUSEMOVE == args.MsgCode)
            {
                List<McObjectId> list = new List<McObjectId>();
                List<McObject> list2 = new List<McObject>();
                bool ok = m_painter.GetEntitiesByPoint(ref list, ref list2, null, true, 5);
                McObjectId mcid = McObjectId.Null;
                if (ok && list.Count == 1)
                {
                    mcid = list[0];
                }
                HighlightByMouse(mcid);
            }
            else if (PainterConst.WM_LBUTTONDOWN == args.MsgCode)
            {
                List<McObjectId> out_list = new List<McObjectId>();
                List<McObject> out_list2 = new List<McObject>();
                bool ok = m_painter.GetEntitiesByPoint(ref out_list, ref out_list2, null, true, 5);
                if (ok && out_list.Count == 1)
                {
                    McObjectId mcid = out_list[0];
                    // The hit id is expected to be a key of m_mapIdToSegment, whose ids come only
                    // from UpdatePainter.
                    LoopIndex index = m_mapIdToSegment[mcid];
                    string selectedGroup = SelectedWallGroup;

                    if (m_wallGroupManager.OnSegmentClick(selectedGroup, index))
                    {
                        m_painter.RemoveCustom(mcid);
                        m_objectPainter.RemoveCustom(mcid);

                        EntityGeometry eg = m_wallGroupManager.GetSegment(index);
                        eg.Color = GetColorForSegment(index);
                        eg.Weight = 50;
                        m_painter.AddCustom(mcid, eg);
                        m_painter.Update();
                        m_objectPainter.AddCustom(mcid, eg);
                        m_objectPainter.Update();

                        PropertyChangedEventArgs chArgs = new PropertyChangedEventArgs("OtherWallAreas");
                        m_garnitureElements.OnPropertyChangedEventHandler(selectedGroup, chArgs);

                        chArgs = new PropertyChangedEventArgs("ReAllocateOpenings");
                        m_garnitureElements.OnPropertyChangedEventHandler(selectedGroup, chArgs);

                        dataGridView1.Refresh();
                    }
                    else if (m_wallGroupManager.WallGroups.Count == 1)
                    {
                        McNotificator.CreateMessage(Properties.Resources.Room_CreateNewWallGroup);
                    }
                }
            }
        }


        /// <summary>
        /// Clears the preview highlight when the pointer leaves the label and resets
        /// m_idHighLighted.
        /// </summary>
        private void label_painter_holder_MouseLeave(object sender, EventArgs e)
        {
            if (!m_idHighLighted.IsNull)
            {
                m_painter.unhighlightByID(m_idHighLighted);
                m_idHighLighted = new McObjectId();
                m_painter.Update();
            }
        }

        private void m_objectsSource_CurrentItemChanged(object sender, EventArgs e)
        {
            GarnitureInfo gi = m_objectsSource.Current as GarnitureInfo;

            if (gi != null)
            {
                string s = gi.GetWallGroupName(gi.CalculateBy);
            }
        }
        #endregion

        #region Jig

        /// <summary>
        /// During the drawing pick, hit-tests the object painter at the raw input point and
        /// highlights a single hit; zero or several hits clear the highlight.
        /// </summary>
        private void JigMouseMoveHandler(object sender, InputEventArgs args)
        {
            McObjectId mCObjId = new McObjectId();
            List<McObjectId> entList = m_objectPainter.GetEntitiesByPoint(
                args.RawPoint, true, 4);
            if (entList.Count == 1)
            {
                mCObjId = entList[0];
            }
            HighlightByMouse(mCObjId);
        }

        #endregion

        /// <summary>
        /// Hides the dialog and asks for points in the drawing until input is no longer Normal;
        /// each pick on exactly one segment goes to OnSegmentClick, and accepted segments are
        /// recoloured in the object painter only. Afterwards the dialog is shown again, the preview
        /// is regenerated, and the rows recompute once for the whole session.
        /// </summary>
        private void toolStripButton_GetFromDrawing_Click(object sender, EventArgs e)
        {
            Helpers.HideForm(this);

            InputJig jig = new InputJig();
            // Highlighting during the pick is driven by JigMouseMoveHandler instead.
            jig.AutoHighlight = false;            

            jig.MouseMove = new EventHandler<InputEventArgs>(JigMouseMoveHandler);


            InputResult result = jig.GetPoint();
            // Read once, so the whole pick session edits the group selected when it began.
            string selectedGroup = SelectedWallGroup;
            while (result.Result == InputResult.ResultCode.Normal)
            {
                List<McObjectId> entList = m_objectPainter.GetEntitiesByPoint(
                    result.RawPoint, true, 4);

                if (entList.Count == 1)
                {
                    McObjectId mcid = entList[0];
                    LoopIndex index = m_mapIdToSegment[mcid];

                    if (m_wallGroupManager.OnSegmentClick(selectedGroup, index))
                    {
                        m_objectPainter.RemoveCustom(mcid);

                        EntityGeometry eg = m_wallGroupManager.GetSegment(index);
                        eg.Color = GetColorForSegment(index);
                        eg.Weight = 50;
                        m_objectPainter.AddCustom(mcid, eg);
                        m_objectPainter.Update();
                    }
                }

                result = jig.GetPoint();
            }

            Helpers.ShowForm(this, true);

            UpdatePainter(true);

            PropertyChangedEventArgs chArgs = new PropertyChangedEventArgs("OtherWallAreas");
            m_garnitureElements.OnPropertyChangedEventHandler(selectedGroup, chArgs);
            chArgs = new PropertyChangedEventArgs("ReAllocateOpenings");
            m_garnitureElements.OnPropertyChangedEventHandler(selectedGroup, chArgs);

            dataGridView1.Refresh();
        }

        private void toolStripButton_DeleteGroup_Click(object sender, EventArgs e)
        {
            // Removes the group selected in the list, or the main group when none is selected,
            // because of the getter's fallback.
            m_wallGroupManager.Remove(SelectedWallGroup);
        }

        private void toolStripButton_NewWallGroup_Click(object sender, EventArgs e)
        {
            // Picks the first free name, the prefix plus N counting from 1; with FindItemWithText
            // a name counts as taken when any item starts with it. Example: items for 1 and 2
            // exist, so N becomes 3.
            string prefix = Properties.Resources.Room_NewWallGroup;
            string value = prefix + " 1";
            ListViewItem lvi = listView_wallGroups.FindItemWithText(value);
            int i = 2;
            while (lvi != null)
            {
                value = prefix +" "+ i.ToString();
                lvi = listView_wallGroups.FindItemWithText(value);
                i++;
            }
            m_wallGroupManager.Add(value);

            // The new group gets its own row: the element type is the group name, the calculation
            // is that group's wall area, and the garniture is the shared default for it.
            GarnitureInfo ginf = ObjectInfo.CreateNew(m_objectInfoList);
            ginf.ElementType = value;
            ginf.CalculateBy = string.Format("wall_area:{0}", value);
            
            ginf.Garniture = ObjectInfo.CommonGarnitureSource.GetDefGarniture(value, "wall_area");
            m_objectsSource.Add(ginf);
            SelectedWallGroup = value;
            // Opens the in-place rename on the new item, which ends in listView1_AfterLabelEdit.
            if (listView_wallGroups.SelectedItems.Count > 0)
            {
                listView_wallGroups.SelectedItems[0].BeginEdit();
            }
        }

        /// <summary>
        /// Empty labels, renames of the main group and renames the manager refuses are all
        /// cancelled, so the item keeps its old text.
        /// </summary>
        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (Util.IsEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }
                        
            string oldValue = listView_wallGroups.Items[e.Item].Text;
            if (oldValue == Properties.Resources.Room_MainWallGroup)
            {
                e.CancelEdit = true;
                return;
            }

            if (!m_wallGroupManager.Rename(e.Label, oldValue))
            {
                e.CancelEdit = true;
                return;
            }
            string newValue = e.Label;
            // Choices are rebuilt first so the renamed wall-area value exists before rows point to
            // it.
            BuildCalculateTypesDataSource();
            string wallAreaValue = string.Format("wall_area:{0}", newValue);
            // Rows computing by the old group switch to the new wall-area value, and wall-area
            // rows whose element type was the old name take the new one. Example: renaming "A" to
            // "B" turns "wall_area:A" into "wall_area:B".
            foreach (GarnitureInfo gi in m_garnitureElements)
            {
                if (gi.IsWallArea)
                {
                    if (gi.GetWallGroupName(gi.CalculateBy) == oldValue)
                    {
                        gi.CalculateBy = wallAreaValue;
                    }
                    if (gi.ElementType == oldValue)
                    {
                        gi.ElementType = newValue;
                    }
                }
            }

            PropertyChangedEventArgs chArgs = new PropertyChangedEventArgs("ReAllocateOpenings");
            m_garnitureElements.OnPropertyChangedEventHandler(newValue, chArgs);
            dataGridView1.Refresh();


        }

        /// <summary>
        /// Recolours segments for the newly selected group; an event that leaves nothing selected
        /// is skipped.
        /// </summary>
        private void listView_wallGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView_wallGroups.SelectedItems.Count == 0)
            {
                return;
            }

            UpdatePainter(true);            
        }
   
        /// <summary>
        /// Detaches the shared McContext.CommonImageList from both strips before disposal, then
        /// disposes every ObjectInfo and the row collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                
            }
            if (disposing)
            {
                m_toolStrip1.ImageList = null;
                m_wallGroupToolStrip.ImageList = null;

                foreach (var item in m_objectInfoList)
                {
                    item.Dispose();
                }
                m_objectInfoList.Clear();
                if (m_garnitureElements != null)
                {
                    m_garnitureElements.Dispose();
                    m_garnitureElements = null;
                }
            }
            base.Dispose(disposing);
        }
		
        /// <summary>
        /// Lays out the grid with its seven bound columns, the wall-group list, the painter label
        /// and two tool strips, wiring each handler, with resources read by the standard
        /// ComponentResourceManager.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GarnitureCtrl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new DataGridViewNoEnter();
            this.columnElement = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_elementTypeSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnGarniture = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.columnHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columntThickness = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnCalculation = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_calculateSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_objectsSource = new System.Windows.Forms.BindingSource(this.components);
            this.listView_wallGroups = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_wallGroupToolStrip = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton_NewWallGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DeleteGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_GetFromDrawing = new System.Windows.Forms.ToolStripButton();
            this.label_painter_holder = new System.Windows.Forms.Label();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.m_toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_showWalls = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.m_wallGroupToolStrip.SuspendLayout();
            this.m_toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView_wallGroups);
            this.splitContainer1.Panel2.Controls.Add(this.m_wallGroupToolStrip);
            this.splitContainer1.Panel2.Controls.Add(this.label_painter_holder);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnElement,
            this.columnGarniture,
            this.columnHeight,
            this.columntThickness,
            this.columnArea,
            this.columnCalculation,
            this.columnDescription});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 30;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            // 
            // columnElement
            // 
            this.columnElement.DataPropertyName = "ElementType";
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnElement.DefaultCellStyle = dataGridViewCellStyle1;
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
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnGarniture.DefaultCellStyle = dataGridViewCellStyle2;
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
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnCalculation.DefaultCellStyle = dataGridViewCellStyle3;
            this.columnCalculation.DropDownListMinimumWidth = 100;
            this.columnCalculation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            this.m_objectsSource.AddingNew += new System.ComponentModel.AddingNewEventHandler(this.ObjectsSource_AddingNew);
            this.m_objectsSource.CurrentItemChanged += new System.EventHandler(this.m_objectsSource_CurrentItemChanged);
            // 
            // listView_wallGroups
            // 
            resources.ApplyResources(this.listView_wallGroups, "listView_wallGroups");
            this.listView_wallGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView_wallGroups.FullRowSelect = true;
            this.listView_wallGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_wallGroups.HideSelection = false;
            this.listView_wallGroups.LabelEdit = true;
            this.listView_wallGroups.MultiSelect = false;
            this.listView_wallGroups.Name = "listView_wallGroups";
            this.listView_wallGroups.UseCompatibleStateImageBehavior = false;
            this.listView_wallGroups.View = System.Windows.Forms.View.Details;
            this.listView_wallGroups.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
            this.listView_wallGroups.SelectedIndexChanged += new System.EventHandler(this.listView_wallGroups_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // m_wallGroupToolStrip
            // 
            resources.ApplyResources(this.m_wallGroupToolStrip, "m_wallGroupToolStrip");
            this.m_wallGroupToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_wallGroupToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_NewWallGroup,
            this.toolStripButton_DeleteGroup,
            this.toolStripButton_GetFromDrawing});
            this.m_wallGroupToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_wallGroupToolStrip.Location = new System.Drawing.Point(226, 3);
            this.m_wallGroupToolStrip.Name = "m_wallGroupToolStrip";
            // 
            // toolStripButton_NewWallGroup
            // 
            this.toolStripButton_NewWallGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_NewWallGroup, "toolStripButton_NewWallGroup");
            this.toolStripButton_NewWallGroup.Name = "toolStripButton_NewWallGroup";
            this.toolStripButton_NewWallGroup.Click += new System.EventHandler(this.toolStripButton_NewWallGroup_Click);
            // 
            // toolStripButton_DeleteGroup
            // 
            this.toolStripButton_DeleteGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_DeleteGroup, "toolStripButton_DeleteGroup");
            this.toolStripButton_DeleteGroup.Name = "toolStripButton_DeleteGroup";
            this.toolStripButton_DeleteGroup.Click += new System.EventHandler(this.toolStripButton_DeleteGroup_Click);
            // 
            // toolStripButton_GetFromDrawing
            // 
            this.toolStripButton_GetFromDrawing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_GetFromDrawing, "toolStripButton_GetFromDrawing");
            this.toolStripButton_GetFromDrawing.Name = "toolStripButton_GetFromDrawing";
            this.toolStripButton_GetFromDrawing.Click += new System.EventHandler(this.toolStripButton_GetFromDrawing_Click);
            // 
            // label_painter_holder
            // 
            resources.ApplyResources(this.label_painter_holder, "label_painter_holder");
            this.label_painter_holder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_painter_holder.Name = "label_painter_holder";
            this.label_painter_holder.MouseLeave += new System.EventHandler(this.label_painter_holder_MouseLeave);
            this.label_painter_holder.Resize += new System.EventHandler(this.label_painter_holder_Resize);
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // m_toolStrip1
            // 
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripSeparator2,
            this.toolStripSaveAsDefault,
            this.toolStripSeparator3,
            this.toolStripButton_showWalls});
            this.m_toolStrip1.Location = new System.Drawing.Point(0, 260);
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSaveAsDefault
            // 
            this.toolStripSaveAsDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripSaveAsDefault, "toolStripSaveAsDefault");
            this.toolStripSaveAsDefault.Name = "toolStripSaveAsDefault";
            this.toolStripSaveAsDefault.Click += new System.EventHandler(this.toolStripSaveAsDefault_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_showWalls
            // 
            this.toolStripButton_showWalls.CheckOnClick = true;
            this.toolStripButton_showWalls.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_showWalls, "toolStripButton_showWalls");
            this.toolStripButton_showWalls.Name = "toolStripButton_showWalls";
            this.toolStripButton_showWalls.Click += new System.EventHandler(this.toolStripButton_showWalls_Click);
            // 
            // GarnitureCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "GarnitureCtrl";
            this.Load += new System.EventHandler(this.GarnitureCtrl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.m_wallGroupToolStrip.ResumeLayout(false);
            this.m_wallGroupToolStrip.PerformLayout();
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        /// <summary>
        /// Lays out the same controls and handlers with resources read through McCompResMan; the
        /// grid has no row of its own for new items, so rows are added only by the tool-strip
        /// button and the code.
        /// </summary>
        private void McInitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            McCompResMan	resources = new McCompResMan(typeof(GarnitureCtrl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new DataGridViewNoEnter();
            this.columnElement = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_elementTypeSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnGarniture = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.columnHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columntThickness = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnCalculation = new Renlelia.GUI.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_calculateSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_objectsSource = new System.Windows.Forms.BindingSource(this.components);
            this.listView_wallGroups = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_wallGroupToolStrip = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton_NewWallGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DeleteGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_GetFromDrawing = new System.Windows.Forms.ToolStripButton();
            this.label_painter_holder = new System.Windows.Forms.Label();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.m_toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_showWalls = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.m_wallGroupToolStrip.SuspendLayout();
            this.m_toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView_wallGroups);
            this.splitContainer1.Panel2.Controls.Add(this.m_wallGroupToolStrip);
            this.splitContainer1.Panel2.Controls.Add(this.label_painter_holder);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnElement,
            this.columnGarniture,
            this.columnHeight,
            this.columntThickness,
            this.columnArea,
            this.columnCalculation,
            this.columnDescription});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 30;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            // 
            // columnElement
            // 
            this.columnElement.DataPropertyName = "ElementType";
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnElement.DefaultCellStyle = dataGridViewCellStyle1;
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
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnGarniture.DefaultCellStyle = dataGridViewCellStyle2;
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
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnCalculation.DefaultCellStyle = dataGridViewCellStyle3;
            this.columnCalculation.DropDownListMinimumWidth = 100;
            this.columnCalculation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            this.m_objectsSource.AddingNew += new System.ComponentModel.AddingNewEventHandler(this.ObjectsSource_AddingNew);
            this.m_objectsSource.CurrentItemChanged += new System.EventHandler(this.m_objectsSource_CurrentItemChanged);
            // 
            // listView_wallGroups
            // 
            resources.ApplyResources(this.listView_wallGroups, "listView_wallGroups");
            this.listView_wallGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView_wallGroups.FullRowSelect = true;
            this.listView_wallGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_wallGroups.HideSelection = false;
            this.listView_wallGroups.LabelEdit = true;
            this.listView_wallGroups.MultiSelect = false;
            this.listView_wallGroups.Name = "listView_wallGroups";
            this.listView_wallGroups.UseCompatibleStateImageBehavior = false;
            this.listView_wallGroups.View = System.Windows.Forms.View.Details;
            this.listView_wallGroups.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
            this.listView_wallGroups.SelectedIndexChanged += new System.EventHandler(this.listView_wallGroups_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // m_wallGroupToolStrip
            // 
            resources.ApplyResources(this.m_wallGroupToolStrip, "m_wallGroupToolStrip");
            this.m_wallGroupToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_wallGroupToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_NewWallGroup,
            this.toolStripButton_DeleteGroup,
            this.toolStripButton_GetFromDrawing});
            this.m_wallGroupToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_wallGroupToolStrip.Location = new System.Drawing.Point(226, 3);
            this.m_wallGroupToolStrip.Name = "m_wallGroupToolStrip";
            // 
            // toolStripButton_NewWallGroup
            // 
            this.toolStripButton_NewWallGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_NewWallGroup, "toolStripButton_NewWallGroup");
            this.toolStripButton_NewWallGroup.Name = "toolStripButton_NewWallGroup";
            this.toolStripButton_NewWallGroup.Click += new System.EventHandler(this.toolStripButton_NewWallGroup_Click);
            // 
            // toolStripButton_DeleteGroup
            // 
            this.toolStripButton_DeleteGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_DeleteGroup, "toolStripButton_DeleteGroup");
            this.toolStripButton_DeleteGroup.Name = "toolStripButton_DeleteGroup";
            this.toolStripButton_DeleteGroup.Click += new System.EventHandler(this.toolStripButton_DeleteGroup_Click);
            // 
            // toolStripButton_GetFromDrawing
            // 
            this.toolStripButton_GetFromDrawing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_GetFromDrawing, "toolStripButton_GetFromDrawing");
            this.toolStripButton_GetFromDrawing.Name = "toolStripButton_GetFromDrawing";
            this.toolStripButton_GetFromDrawing.Click += new System.EventHandler(this.toolStripButton_GetFromDrawing_Click);
            // 
            // label_painter_holder
            // 
            resources.ApplyResources(this.label_painter_holder, "label_painter_holder");
            this.label_painter_holder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_painter_holder.Name = "label_painter_holder";
            this.label_painter_holder.MouseLeave += new System.EventHandler(this.label_painter_holder_MouseLeave);
            this.label_painter_holder.Resize += new System.EventHandler(this.label_painter_holder_Resize);
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // m_toolStrip1
            // 
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripSeparator2,
            this.toolStripSaveAsDefault,
            this.toolStripSeparator3,
            this.toolStripButton_showWalls});
            this.m_toolStrip1.Location = new System.Drawing.Point(0, 260);
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSaveAsDefault
            // 
            this.toolStripSaveAsDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripSaveAsDefault, "toolStripSaveAsDefault");
            this.toolStripSaveAsDefault.Name = "toolStripSaveAsDefault";
            this.toolStripSaveAsDefault.Click += new System.EventHandler(this.toolStripSaveAsDefault_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_showWalls
            // 
            this.toolStripButton_showWalls.CheckOnClick = true;
            this.toolStripButton_showWalls.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_showWalls, "toolStripButton_showWalls");
            this.toolStripButton_showWalls.Name = "toolStripButton_showWalls";
            this.toolStripButton_showWalls.Click += new System.EventHandler(this.toolStripButton_showWalls_Click);
            // 
            // GarnitureCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "GarnitureCtrl";
            this.Load += new System.EventHandler(this.GarnitureCtrl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.m_wallGroupToolStrip.ResumeLayout(false);
            this.m_wallGroupToolStrip.PerformLayout();
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        /// <summary>
        /// Value is what the calculation column stores in a row's CalculateBy, and DispValue is the
        /// text shown in the drop-down, as the column's value and display members name them.
        /// </summary>
        private class ComboInfoItem
        {
            string m_Value;
            string m_DispValue;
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
        /// Класс для корректного формирования дерева ресурсов при компиляции 
        /// библиотек на разных языках (в т.ч. не европейских)
        /// </summary>
        private class McCompResMan : System.ComponentModel.ComponentResourceManager
        {
            /// <summary>
            /// Read on every lookup, so a later culture change in McContext applies to later
            /// resource reads.
            /// </summary>
            private System.Globalization.CultureInfo Culture
            {
                get { return Pelvira.AplicationServices.McContext.GetCulture(); }
            }

            public McCompResMan(Type t)
                : base(t)
            { }

            /// <summary>
            /// Tries the McContext culture first; only if that lookup throws does it fall back to
            /// the plain overload, which uses the current UI culture.
            /// </summary>
            public override object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch { }
                return base.GetObject(name);
            }
            /// <summary>
            /// Same fallback for streams; it hides rather than overrides the base method, so it
            /// applies only when called through a McCompResMan reference.
            /// </summary>
            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch { }
                return base.GetStream(name);
            }

            /// <summary>
            /// Same fallback for strings: the McContext culture first, then the plain overload if
            /// that throws.
            /// </summary>
            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch { }
                return base.GetString(name);
            }

            /// <summary>
            /// Ignores the culture argument and applies resources for the McContext culture; if
            /// that throws it retries with the invariant culture, and a second failure leaves the
            /// object as it was. The two-argument calls in McInitializeComponent reach this
            /// override.
            /// </summary>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { }
                }
            }
        }
    }

}
