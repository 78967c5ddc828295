/*
 * Shows a dialog with two lists built from the same set of connectors and childless equipment,
 * taken from the link table that the active manager reads when it is ready. The user can drag
 * selected rows onto selected rows of either list, and unlink rows through a context menu.
 * UpdateLVItem builds every row from the object's dynamic properties and from the shared maps
 * m_mapIdLinks and m_mapCustomInfo, and UpdateAll refreshes both lists and the drawing after any
 * change to those maps. The last column is painted by hand, and links recorded as traced in
 * m_mapLinkStates get their own colour. Each list's layout is saved to the registry on close, but
 * the link table is written back only when the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Resources;

using Renlelia.GUI.Controls;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace CalvoNia
{
    public partial class ConnectorsTableForm : Form
    {
        /// <summary>
        /// Re-entry guard for the column menu's ItemCheck handler. Checking items from inside that
        /// handler raises ItemCheck again, and this flag makes those nested calls return at once.
        /// </summary>
        protected bool m_bLockCheckListOnCheckEvent;

        /// <summary>
        /// Object ids shown in the first list. Load fills this set and the second set with the same
        /// ids, so both lists start out with identical rows.
        /// </summary>
        protected HashSet<McObjectId> m_Filter1Ids = new HashSet<McObjectId>();
        protected HashSet<McObjectId> m_Filter2Ids = new HashSet<McObjectId>();

        /// <summary>
        /// Keyed by net id (the uint found in ObjNetId and in the link lists). Each value holds the
        /// object id and the CustomId that the lists show in place of the net id.
        /// </summary>
        protected Dictionary<uint, McNetCustomInfo> m_mapCustomInfo = new Dictionary<uint, McNetCustomInfo>();
        /// <summary>
        /// Adjacency lists keyed by net id. Each list holds the net ids linked to that net, and the
        /// removal code edits both directions of a link here.
        /// </summary>
        protected Dictionary<uint, List<uint>> m_mapIdLinks = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Read together with the other maps by LinkTableRead and handed back unchanged to
        /// LinkTableWrite on OK; nothing in this form edits it.
        /// </summary>
        protected Dictionary<UInt64, McNetLink> m_mapLinksData = new Dictionary<ulong, McNetLink>();
        /// <summary>
        /// Traced state per link, keyed by Main.MakeUInt64(from, to). The painter looks a link up
        /// in both key orders, so a state stored under either order counts.
        /// </summary>
        protected Dictionary<UInt64, bool> m_mapLinkStates = new Dictionary<ulong, bool>();

        /// <summary>
        /// The one connector whose highlight is currently on, or Null when none is. Each highlight
        /// change goes through HighlightListviewHitItem, which turns the old highlight off before
        /// it turns a new one on.
        /// </summary>
        protected McObjectId m_idConHighlighted = McObjectId.Null;

        protected Pelvira.WinForms.RealModify m_FormRegSaver;
 
        public ConnectorsTableForm()
        {
            // The key path is the module path, a backslash and this form's system type name. With
            // a module path of "P", the key is "P\" followed by that name.
            string sPath = Main.RegGetModulePath();
            string sKeyPath = sPath + "\\" + Main.GetSystemTypeName(this);
            m_FormRegSaver = new Pelvira.WinForms.RealModify(sKeyPath, this);
            // Builds the same controls as the designer method, but through McCompResMan. That
            // manager applies resources in McContext's culture, falls back to the invariant
            // culture, and ignores any failure.
            McInitializeComponent();
        }

        private void ConnectorsTableForm_Load(object sender, EventArgs e)
        {
            // Images are assigned here and not in the designer because they come from McContext's
            // shared image list at run time.
            this.Icon = McContext.MainIcon;
            
            toolStripHelp.ImageList = McContext.CommonImageList;
            toolStripButtonHelp.ImageIndex = 0;

            toolStripFilter1.ImageList = McContext.CommonImageList;
            toolStripFilter1ButtonFilter.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_FILTER;
            toolStripFilter1ButtonColums.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_MULTI_SEL;
            toolStripFilter1ButtonRemoveLinks.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_REMOVE;

            toolStripFilter2.ImageList = McContext.CommonImageList;
            toolStripFilter2ButtonFilter.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_FILTER;
            toolStripFilter2ButtonColums.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_MULTI_SEL;
            toolStripFilter2ButtonRemoveLinks.ImageIndex = (int)Pelvira.AplicationServices.CommonImageListIndex.IL_COMMON_REMOVE;

            // The sets start empty on every load, so reopening the form never keeps ids from an
            // earlier session.
            m_Filter1Ids.Clear();
            m_Filter2Ids.Clear();

            // When the manager isn't ready, the maps and sets stay empty, and the lists come up
            // with their columns but no rows.
            if (Main.NetSwitcher.ActiveManager.MgrPhys.IsReady())
            {
                // The three maps are filled through ref. The rows are gathered only when the read
                // succeeds.
                if (Main.NetSwitcher.ActiveManager.MgrScheme.LinkTableRead(ref m_mapCustomInfo, ref m_mapIdLinks, ref m_mapLinksData))
                {
                    Dictionary<uint, McNetCustomInfo>.Enumerator enumInfo = m_mapCustomInfo.GetEnumerator();
                    while (enumInfo.MoveNext())
                    {
                        KeyValuePair<uint, McNetCustomInfo> pair = enumInfo.Current;
                        // Entries whose object is missing or is not a McDynPropObject2 are
                        // skipped.
                        McDynPropObject2 objMD2 = pair.Value.ObjectId.GetObject() as McDynPropObject2;
                        if (objMD2 != null)
                        {
                            // Only connectors, plus equipment that has no child entities, become
                            // rows. Equipment that has children is left out.
                            if (objMD2 is McConnectorObj2 || (objMD2 is McEquipmentObj2 && objMD2.DbEntity.ChildrenIds.Count == 0))
                            {
                                m_Filter1Ids.Add(enumInfo.Current.Value.ObjectId);
                                m_Filter2Ids.Add(enumInfo.Current.Value.ObjectId);
                            }
                        }
                    }
                }

                // Traced states come from the schematic links object of the active document. When
                // that object or its state map is missing, m_mapLinkStates keeps its empty
                // default.
                McDocument docCurrent = McDocumentsManager.GetActiveDoc();
                McSchematicLinksObj2 objSchematicLinks = Main.NetSwitcher.ActiveManager.MgrProject.GetSchematicLinksObject(docCurrent);
                if (objSchematicLinks != null)
                {
                    Dictionary<ulong, bool> states = objSchematicLinks.GetTracedStates();
                    if (states != null)
                    {
                        m_mapLinkStates = states;
                    }
                }
            }

            // Adds the four default columns and the custom-draw hook before any settings or rows
            // are applied.
            InitListView(listView1);
            InitListView(listView2);

            // Each call returns the number of settings the list took from the registry, or 0 when
            // nothing was stored. That result decides below whether widths are computed from
            // content.
            int ret1 = LoadListViewSettings(listView1, 1);
            int ret2 = LoadListViewSettings(listView2, 2);

            // Rows are built after settings load, so they follow whatever column layout
            // LoadSettins restored. Widths come afterwards because they are measured from the row
            // text.
            UpdateAll();

            // Only a list with no stored settings gets content-based widths. Stored widths are
            // kept as they are.
            if (ret1 == 0)
            {
                SetListViewColumnWidthByContent(listView1, null);
            }
            if (ret2 == 0)
            {
                SetListViewColumnWidthByContent(listView2, null);
            }
            // A restored filter state is mirrored onto the toggle button and applied once now that
            // rows exist.
            if (listView1.Filtered)
            {
                toolStripFilter1ButtonFilter.Checked = true;
                listView1.FilterUpdate();
            }
            if (listView2.Filtered)
            {
                toolStripFilter2ButtonFilter.Checked = true;
                listView2.FilterUpdate();
            }
        }
        /// <summary>
        /// Called after every change to the link maps. BeginUpdate and EndUpdate suppress
        /// repainting while both lists rebuild, and the drawing connections are refreshed from the
        /// same maps afterwards.
        /// </summary>
        protected void UpdateAll()
        {
            listView1.BeginUpdate();
            listView2.BeginUpdate();
            UpdateListViewItems(listView1, m_Filter1Ids);
            UpdateListViewItems(listView2, m_Filter2Ids);
            listView1.EndUpdate();
            listView2.EndUpdate();

            Main.NetSwitcher.ActiveManager.MgrPhys.UpdateDrawingConnections(m_mapCustomInfo, m_mapIdLinks);
        }

        /// <summary>
        /// Puts a list into its default state: unfiltered, unshaded, hooked to the custom painter,
        /// with the columns Number, Template, Equipment and Connections.
        /// </summary>
        protected void InitListView(CalvoNia.CustomControl.ListViewFiltered listView)
        {
            if (listView == null) return;

            listView.SmallImageList = McContext.CommonImageList;

            listView.Filtered = false;
            listView.Shaded = false;
            // Only the last column is painted by hand; the handler leaves every other cell to
            // default drawing.
            listView.SampleDrawSubItem += new DrawListViewSubItemEventHandler(ListView_DrawSubItem);

            List<string> listColumnNames = new List<string>();
            listColumnNames.Add(CalvoNia.Properties.Resources.IDS_NUMBER);
            listColumnNames.Add(CalvoNia.Properties.Resources.IDS_TEMPLATE);
            listColumnNames.Add(CalvoNia.Properties.Resources.IDS_EQUIPMENT);
            listColumnNames.Add(CalvoNia.Properties.Resources.IDS_CONNECTIONS);
            // Passing null as the old names adds all four columns. On a list 400 pixels wide, each
            // starts at 400 / 4 = 100 pixels.
            UpdateListViewColumns(listView, listColumnNames, null);
        }
        /// <summary>
        /// Paints the connections cell as a row of CustomIds, using Main.ColorLinkGood for links
        /// found traced and the normal text colour otherwise. Any exception is logged and leaves
        /// default drawing in place.
        /// </summary>
        protected void ListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            try
            {
                CalvoNia.CustomControl.ListViewFiltered listView = sender as CalvoNia.CustomControl.ListViewFiltered;
                if (listView == null || e == null)
                {
                    return;
                }

                // Default drawing is the fallback. Only a fully finished custom paint turns it off
                // at the end, so an early return or an exception still leaves the cell drawn.
                e.DrawDefault = true;

                // Only the last column of extended items is painted here, because only those items
                // carry the IdsNetTo and IdsCustomTo lists.
                if (e.ColumnIndex != (listView.Columns.Count - 1) || !(e.Item is ListViewItemExTag))
                    return;

                // Selected rows use system brushes, which must not be disposed. Unselected rows
                // get a new brush in the cell's colour, which this method owns and disposes.
                Brush brushBack = null;
                if (e.Item.Selected)
                {
                    if (listView.Focused)
                    {
                        brushBack = SystemBrushes.Highlight;
                    }
                    else
                    {
                        brushBack = SystemBrushes.Control;
                    }
                }
                else
                {
                    brushBack = new SolidBrush(e.SubItem.BackColor);
                }
                // The cell background is filled first, so text drawn later is not left over an
                // earlier paint of the cell.
                e.Graphics.FillRectangle(brushBack, e.Bounds);
                if (!e.Item.Selected)
                {
                    brushBack.Dispose();
                }

                Brush brushFore = null;
                if (e.Item.Selected)
                {
                    if (listView.Focused)
                    {
                        brushFore = SystemBrushes.HighlightText;
                    }
                    else
                    {
                        brushFore = SystemBrushes.ControlText;
                    }
                }
                else
                {
                    brushFore = new SolidBrush(e.SubItem.ForeColor);
                }

                // GetHdc locks the Graphics, so the device context is released before any drawing
                // through e.Graphics. The metrics are read while it is held.
                Windows.TextMetric kTM;
                IntPtr hdc = e.Graphics.GetHdc();
                GetTextMetrics(hdc, out kTM);
                e.Graphics.ReleaseHdc(hdc);

                // The first id is indented by one average character width. With tmAveCharWidth 6
                // and a cell starting at x = 200, drawing starts at 206.
                int dx = e.Bounds.Left + kTM.tmAveCharWidth;

                // tmDescent is used as a small top offset so the text sits inside the row.
                int dy = e.Bounds.Top + kTM.tmDescent;

                ListViewItemExTag itemExTagLV = e.Item as ListViewItemExTag;
                // An empty link list is shown as a single underscore, matching the "_" text that
                // UpdateLVItem puts in the subitem.
                if (itemExTagLV.IdsNetTo.Count == 0)
                {
                    e.Graphics.DrawString("_", e.SubItem.Font, brushFore, dx, dy);
                }
                else
                {
                    Brush brushC = new SolidBrush(Main.ColorLinkGood);
                    for (int i = 0; i < itemExTagLV.IdsNetTo.Count; i++)
                    {
                        uint idNetTo = itemExTagLV.IdsNetTo[i];
                        uint customIdTo = itemExTagLV.IdsCustomTo[i];
                        // IdsNetTo and IdsCustomTo are parallel lists, so the same index gives
                        // both the linked net and the id shown for it.
                        UInt64 idKeyF = Main.MakeUInt64(itemExTagLV.NetIdFrom, idNetTo);

                        bool hasTraced = false;
                        // Tries the (from, to) key first and then (to, from). When neither is
                        // found, hasTraced stays false and the id is drawn in the normal colour.
                        if (!m_mapLinkStates.TryGetValue(idKeyF, out hasTraced))
                        {
                            UInt64 idKeyR = Main.MakeUInt64(idNetTo, itemExTagLV.NetIdFrom);
                            m_mapLinkStates.TryGetValue(idKeyR, out hasTraced);
                        }

                        // Each id is drawn into a rectangle clipped to the cell's right edge less
                        // one character, so a long list is cut off at the border.
                        Brush brushUse = (hasTraced) ? brushC : brushFore;
                        string sCustomIdTo = customIdTo.ToString(McContext.GetCulture());
                        e.Graphics.DrawString(sCustomIdTo, e.SubItem.Font, brushUse,
                            new RectangleF(dx, dy, e.Bounds.Left + e.Bounds.Width - dx - kTM.tmAveCharWidth, e.Bounds.Height));

                        // The next id moves right by the id's length plus two characters. With a
                        // width of 6 and the id "12", dx grows by 6 * (2 + 2) = 24.
                        dx += kTM.tmAveCharWidth * (sCustomIdTo.Length + 2);
                    }
                    brushC.Dispose();
                }

                if (!e.Item.Selected)
                {
                    brushFore.Dispose();
                }

                // Reached only after the whole cell has been painted, so default drawing doesn't
                // paint over it.
                e.DrawDefault = false;
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }
        /// <summary>
        /// Opens a drop-down of checked lists at ptMenu for choosing the property columns of one
        /// list. Each check change rebuilds that list's columns and rows at once. Number and
        /// Connections are shown checked but greyed, since they are always present. Returns false
        /// only for a null list or id set.
        /// </summary>
        protected bool AskListColumnNames(CalvoNia.CustomControl.ListViewFiltered listView, HashSet<McObjectId> ids, Point ptMenu)
        {
            if (listView == null || ids == null)
                return false;

            // The property names offered come from the objects of this list's id set. Ids whose
            // object is missing add nothing.
            List<McDynPropObject2> listObjects = new List<McDynPropObject2>();
            foreach (McObjectId id in ids)
            {
                McDynPropObject2 obj = id.GetObject() as McDynPropObject2;
                if (obj != null)
                {
                    listObjects.Add(obj);
                }
            }

            // The column titles now shown decide which names start checked.
            HashSet<string> ssetColName = new HashSet<string>();
            foreach (ColumnHeader column in listView.Columns)
            {
                ssetColName.Add(column.Text);
            }

            // Number and Connections are removed from the checkable set and shown in their own
            // disabled, checked boxes, so the user can't switch them off.
            string resNumber = CalvoNia.Properties.Resources.IDS_NUMBER;
            ssetColName.Remove(resNumber);
            CalvoNia.CustomControl.ToolStripCheckedListBox num = new CalvoNia.CustomControl.ToolStripCheckedListBox(-1);
            num.AddItem(resNumber, true);
            num.Enabled = false;
            num.ForeColor = SystemColors.GrayText;

            string resConnection = CalvoNia.Properties.Resources.IDS_CONNECTIONS;
            ssetColName.Remove(resConnection);
            CalvoNia.CustomControl.ToolStripCheckedListBox conn = new CalvoNia.CustomControl.ToolStripCheckedListBox(-1);
            conn.AddItem(resConnection, true);
            conn.Enabled = false;
            conn.ForeColor = SystemColors.GrayText;

            // Properties with the same display name on several objects appear once. Names equal to
            // Number or Connections are skipped because those columns are fixed.
            HashSet<string> ssetVarNames = new HashSet<string>();
            foreach (McDynPropObject2 obj in listObjects)
            {
                ICollection<McDynamicProperty> coll = obj.GetProperties();
                foreach (McDynamicProperty prop in coll)
                {
                    if (prop.DisplayName == resNumber)
                        continue;
                    if (prop.DisplayName == resConnection)
                        continue;
                    ssetVarNames.Add(prop.DisplayName);
                }
            }
            // Equipment is always offered even though it is not a property; UpdateLVItem fills it
            // from the parent object's Name.
            ssetVarNames.Add(CalvoNia.Properties.Resources.IDS_EQUIPMENT);

            List<string> listVarNames = new List<string>();
            foreach (string sname in ssetVarNames)
            {
                listVarNames.Add(sname);
            }
            // Names are listed alphabetically, so the checked indices gathered later come back in
            // the order the columns are added.
            listVarNames.Sort();

            Rectangle rScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // The list box is given half the primary screen's height, for example 540 on a
            // 1080-pixel screen.
            CalvoNia.CustomControl.ToolStripCheckedListBox listColumnVarNames = new CalvoNia.CustomControl.ToolStripCheckedListBox(rScreen.Height / 2);
            int nChecked = 0;
            foreach (string sname in listVarNames)
            {
                bool bChecked = ssetColName.Contains(sname);
                if (bChecked)
                {
                    nChecked++;
                }
                listColumnVarNames.AddItem(sname, bChecked);
            }
            listColumnVarNames.ForeColor = SystemColors.MenuText;

            // The Check all entry is added last, so its index is one past the last name and every
            // loop below stops before it.
            string resCheckAll = CalvoNia.Properties.Resources.IDS_CHECK_ALL;
            listColumnVarNames.AddItem(resCheckAll, false);
            int idxCheckAll = listColumnVarNames.CheckedListBoxControl.Items.Count - 1;
            {
                // Check all starts as Unchecked when no name is checked, Checked when all are, and
                // Indeterminate otherwise. With 3 of 5 checked it is Indeterminate.
                CheckState statusCheckAll = CheckState.Indeterminate;
                if (nChecked == 0)
                {
                    statusCheckAll = CheckState.Unchecked;
                }
                else if (nChecked == listVarNames.Count)
                {
                    statusCheckAll = CheckState.Checked;
                }
                listColumnVarNames.CheckedListBoxControl.SetItemCheckState(idxCheckAll, statusCheckAll);

                // ItemCheck fires before the item's state changes, so the handler builds the new
                // column set from CheckedIndices and then applies e.NewValue to the item being
                // clicked by hand.
                listColumnVarNames.ItemCheck += (sender, e) =>
                {
                    // When the flag is already set, this call was raised by the handler's own
                    // SetItemChecked or SetItemCheckState calls and returns. The flag is set at
                    // the start and cleared at the end.
                    if (!m_bLockCheckListOnCheckEvent)
                    {
                        m_bLockCheckListOnCheckEvent = true;
                    }
                    else
                    {
                        return;
                    }

                    // Clicking Check all sets every name to Check all's new state. A click on any
                    // single name turns Check all into Indeterminate.
                    if (e.Index == idxCheckAll)
                    {
                        bool bCheckAll = e.NewValue == CheckState.Checked;
                        for (int i = 0; i < idxCheckAll; i++)
                        {
                            listColumnVarNames.CheckedListBoxControl.SetItemChecked(i, bCheckAll);
                        }
                    }
                    else
                    {
                        listColumnVarNames.CheckedListBoxControl.SetItemCheckState(idxCheckAll, CheckState.Indeterminate);
                    }

                    // CheckedIndices still holds the state from before this click. Check all's own
                    // index is left out of it.
                    List<int> checkedList = new List<int>();
                    System.Windows.Forms.CheckedListBox.CheckedIndexCollection indices = listColumnVarNames.CheckedListBoxControl.CheckedIndices;
                    foreach (int idxChecked in indices)
                    {
                        if (idxChecked != idxCheckAll)
                        {
                            checkedList.Add(idxChecked);
                        }
                    }

                    // The clicked name's old state is still in CheckedIndices, so its new state is
                    // applied by hand. A name checked at index 2 is added and the list is sorted
                    // again to keep column order.
                    if (e.Index != idxCheckAll)
                    {
                        if (e.NewValue == CheckState.Checked)
                        {
                            if (!checkedList.Contains(e.Index))
                            {
                                checkedList.Add(e.Index);
                            }
                            checkedList.Sort();
                        }
                        else
                        {
                            int idx = checkedList.IndexOf(e.Index);
                            if (-1 < idx)
                            {
                                checkedList.RemoveAt(idx);
                            }
                        }
                    }

                    // The new column list is always Number first, then the checked names in
                    // alphabetical order, then Connections.
                    List<string> listColumnNames = new List<string>();
                    listColumnNames.Add(resNumber);
                    for (int i = 0; i < checkedList.Count; i++)
                    {
                        int idxChecked = checkedList[i];
                        object objItem = listColumnVarNames.CheckedListBoxControl.Items[idxChecked];
                        if (objItem is string)
                        {
                            listColumnNames.Add((string)objItem);
                        }
                    }
                    listColumnNames.Add(resConnection);

                    // Titles of the current columns. Columns that survive keep their place and
                    // width, and are skipped when widths are measured again.
                    HashSet<string> ssetColumnNames = new HashSet<string>();
                    for (int i = 0; i < listView.Columns.Count; i++)
                    {
                        ssetColumnNames.Add(listView.Columns[i].Text);
                    }

                    // The filter is cleared before the columns change. Only the newly added
                    // columns are sized from content.
                    listView.BeginUpdate();
                    listView.FilterClear();
                    UpdateListViewColumns(listView, listColumnNames, ssetColumnNames);
                    UpdateListViewItems(listView, ids);
                    SetListViewColumnWidthByContent(listView, ssetColumnNames);
                    listView.EndUpdate();

                    m_bLockCheckListOnCheckEvent = false;
                };
                
                // The menu holds the fixed Number box, the checkable names and the fixed
                // Connections box, separated by lines.
                ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
                menu.Items.Add(num);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(listColumnVarNames);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(conn);
                menu.Show(ptMenu);
                return true;
            }
        }
        /// <summary>
        /// Sets each column's width to the widest text of its cells, measured with the list's own
        /// Graphics, skipping columns named in hsetIgnoreColumnNames. Returns false for a null
        /// list, a list with no columns, or when no Graphics is available.
        /// </summary>
        protected bool SetListViewColumnWidthByContent(CalvoNia.CustomControl.ListViewFiltered listView, HashSet<string> hsetIgnoreColumnNames)
        {
            if (listView == null)
                return false;
            if (listView.Columns.Count == 0)
                return false;

            System.Drawing.Graphics gfx = System.Drawing.Graphics.FromHwnd(listView.Handle);
            if (gfx == null)
                return false;

            for (int i = 0; i < listView.Columns.Count; i++)
            {
                // With a null ignore set, every column is measured; that is the case used at load.
                if (hsetIgnoreColumnNames != null)
                {
                    if (hsetIgnoreColumnNames.Contains(listView.Columns[i].Text))
                        continue;
                }

                int noWidth = 0;
                for (int j = 0; j < listView.Items.Count; j++)
                {
                    ListViewItemExTag itemExTag = listView.Items[j] as ListViewItemExTag;
                    StringBuilder sbuilder = new StringBuilder();
                    // Underscores pad the measured text. An ordinary cell is measured as "_" +
                    // text + "_", giving some margin on both sides.
                    sbuilder.Append("_");
                    // The last column is measured as the painter lays it out, with one "_" per id.
                    // The ids 12 and 7 give "_12_7_", and an empty list gives "___".
                    if (i == listView.Columns.Count - 1)
                    {
                        if (itemExTag.IdsNetTo.Count == 0)
                        {
                            sbuilder.Append("__");
                        }
                        else
                        {
                            for (int k = 0; k < itemExTag.IdsNetTo.Count; k++)
                            {
                                uint customIdTo = itemExTag.IdsCustomTo[k];
                                sbuilder.Append(customIdTo.ToString(McContext.GetCulture()));
                                sbuilder.Append("_");
                            }
                        }
                    }
                    else
                    {
                        sbuilder.Append(itemExTag.SubItems[i].Text);
                        sbuilder.Append("_");
                    }
                    // Subitem 0 is the item text, so index i reads the text of column i. Each
                    // column gets the width of its longest entry.
                    SizeF size = gfx.MeasureString(sbuilder.ToString(), itemExTag.SubItems[i].Font);
                    if (size.Width > noWidth)
                    {
                        // Widths are rounded to the nearest pixel, so 47.6 becomes 48.
                        noWidth = (int)(size.Width + 0.5);
                    }
                }
                // The first column also carries the row image set on selection, so it gets 16
                // extra pixels.
                if (i == 0)
                {
                    noWidth += 16;
                }

                // With no rows, noWidth stays 0 (16 for the first column). The ColumnWidthChanged
                // handler then raises it to its 40-pixel minimum.
                listView.Columns[i].Width = noWidth;
            }
            gfx.Dispose();
            return true;
        }
        /// <summary>
        /// Brings the columns in line with listNewNames. Old columns missing from the new list are
        /// removed by key, and new names are inserted at their position. Columns already present
        /// keep their width. With a null hsetOldNames, every name is added.
        /// </summary>
        protected bool UpdateListViewColumns(CalvoNia.CustomControl.ListViewFiltered listView, List<string> listNewNames, HashSet<string> hsetOldNames)
        {
            if (listView == null || listNewNames == null)
                return false;
            // At least two names are needed, because the row code treats the first and last
            // columns as Number and Connections.
            if (listNewNames.Count < 2)
                return false;

            // Columns are found by key. That works because every column added here has its Name
            // set equal to its Text.
            if (hsetOldNames != null)
            {
                foreach (string sName in hsetOldNames)
                {
                    if (!listNewNames.Contains(sName))
                    {
                        listView.Columns.RemoveByKey(sName);
                    }
                }
            }

            // New columns share the client width equally. Five names on a 500-pixel list give 100
            // pixels each.
            int noWidth = listView.ClientSize.Width / listNewNames.Count;
            for (int i = 0; i < listNewNames.Count; i++)
            {
                string sName = listNewNames[i];
                if (hsetOldNames != null)
                {
                    // A name that was already a column is skipped, which keeps that column's width
                    // and position.
                    if (hsetOldNames.Contains(sName))
                        continue;
                }
                ColumnHeader newColumn = new ColumnHeader();
                newColumn.Text = newColumn.Name = sName;
                newColumn.TextAlign = HorizontalAlignment.Left;
                newColumn.Width = noWidth;

                // Inserting at index i keeps the new column in list order. Past the end of the
                // current columns, it is appended.
                if (i < listView.Columns.Count)
                {
                    listView.Columns.Insert(i, newColumn);
                }
                else
                {
                    listView.Columns.Add(newColumn);
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the rows on first use, and afterwards refreshes only rows whose object id is in
        /// ids. Returns false for null input, for a list with fewer than two columns, or for an
        /// empty id set, even though the list is still refreshed in the last case.
        /// </summary>
        protected bool UpdateListViewItems(CalvoNia.CustomControl.ListViewFiltered listView, HashSet<McObjectId> ids)
        {
            if (listView == null || ids == null)
                return false;
            bool bUpdate = true;
            if (ids.Count == 0)
            {
                bUpdate = false;
            }

            List<string> listColumnNames = new List<string>();
            foreach (ColumnHeader column in listView.Columns)
            {
                listColumnNames.Add(column.Text);
            }
            if (listColumnNames.Count < 2)
                return false;
            // The first and last columns (Number and Connections) are dropped. What remains are
            // the property column names that UpdateLVItem fills one by one.
            listColumnNames.RemoveAt(0);
            listColumnNames.RemoveAt(listColumnNames.Count - 1);

            // An empty list gets a new row per id, and rows whose object can't be built are not
            // added. A list that already has rows keeps its row set and only refreshes rows in
            // place.
            if (listView.Items.Count == 0)
            {
                foreach (McObjectId idObj in ids)
                {
                    ListViewItemExTag itemExTagLV = new ListViewItemExTag();

                    if (UpdateLVItem(itemExTagLV, idObj, listColumnNames))
                    {
                        listView.Items.Add(itemExTagLV);
                    }
                }
            }
            else
            {
                // Each row's Tag holds its object id, set by UpdateLVItem, and this id is matched
                // against the set.
                foreach (ListViewItemExTag itemExTagLV in listView.Items)
                {
                    if (itemExTagLV.Tag is McObjectId)
                    {
                        McObjectId idObj = (McObjectId)itemExTagLV.Tag;
                        if (ids.Contains(idObj))
                        {
                            UpdateLVItem(itemExTagLV, idObj, listColumnNames);
                        }
                    }
                }
            }

            listView.Update();
            return bUpdate;
        }
        /// <summary>
        /// Rebuilds one row. Tag is the object id, the text is CustomId, then one subitem per
        /// property column, then the subitem of connections. Returns false for a null item,
        /// null id or missing object, and the row is then not added.
        /// </summary>
        internal bool UpdateLVItem(ListViewItemExTag itemExTagLV, McObjectId id, List<string> listColumnNames)
        {
            if (itemExTagLV == null)
                return false;

            if (id.IsNull)
                return false;
            McDynPropObject2 obj = id.GetObject() as McDynPropObject2;
            if (obj == null)
                return false;

            // Subitems are cleared first, so rebuilding a row after a column change never leaves
            // stale cells.
            itemExTagLV.SubItems.Clear();
            itemExTagLV.Tag = obj.ID;
            itemExTagLV.NetIdFrom = obj.ObjNetId;
            itemExTagLV.Text = obj.CustomId.ToString(McContext.GetCulture());

            string resEquipment = CalvoNia.Properties.Resources.IDS_EQUIPMENT;
            if (listColumnNames.Count > 0)
            {
                ICollection<McDynamicProperty> coll = obj.GetProperties();
                foreach (string sName in listColumnNames)
                {
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
					// "?" stays in a cell when the object has no property with the column's name,
					// or when the Equipment parent or its Name is missing.
					subItem.Text = "?";
                    // Equipment is filled from the Name property of the parent entity, not from
                    // the object itself.
                    if (sName == resEquipment)
                    {
                        McObjectId parentId = obj.DbEntity.ParentId;
                        if (!parentId.IsNull)
                        {
                            McDynPropObject2 objDad = obj.DbEntity.ParentId.GetObject() as McDynPropObject2;
                            if (objDad != null)
                            {
                                McDynamicProperty prop = objDad.GetProperty("Name");
                                if (prop != null)
                                {
                                    subItem.Text = Pelvira.Util.ObjectToString(prop.GetValue());
                                }
                            }
                        }
                    }
                    else
                    {
                        // The first property whose display name matches fills the cell, through
                        // its converter when it has one.
                        foreach (McDynamicProperty prop in coll)
                        {
                            if (prop.DisplayName == sName)
                            {
                                object value = prop.GetValue();
                                if (prop.Converter != null)
                                {
                                    subItem.Text = CalvoNia.CustomControl.ListViewFiltered.ConvertToString(value, prop.Converter);
                                    break;
                                }
                                else
                                {
                                    subItem.Text = Pelvira.Util.ObjectToString(value);
                                    break;
                                }
                            }
                        }
                    }
                    itemExTagLV.SubItems.Add(subItem);
                }
            }

            // Both lists are refilled from the current maps, so a row reflects links added or
            // removed since the last build.
            itemExTagLV.IdsNetTo.Clear();
            itemExTagLV.IdsCustomTo.Clear();
            {
                List<uint> listLinks = null;
                if (m_mapIdLinks.TryGetValue(obj.ObjNetId, out listLinks))
                {
                    itemExTagLV.IdsNetTo.AddRange(listLinks);

                    foreach (uint idNet in listLinks)
                    {
                        McNetCustomInfo netCustomInfo = null;
                        if (m_mapCustomInfo.TryGetValue(idNet, out netCustomInfo))
                        {
                            itemExTagLV.IdsCustomTo.Add(netCustomInfo.CustomId);
                        }
                        else
                        {
                            // A linked net with no custom info is shown as 0. Adding it keeps
                            // IdsCustomTo the same length as IdsNetTo, which the painter and the
                            // width code index in step.
                            itemExTagLV.IdsCustomTo.Add(0);
                        }
                    }
                }

                // The connections column. ListView_DrawSubItem paints it where the list sends its
                // custom draw (Windows' list view); a list that sends none (Mono's) shows this
                // text: the same ids, without the traced links' colour.
                ListViewItem.ListViewSubItem subItem1 = new ListViewItem.ListViewSubItem();
                subItem1.Text = itemExTagLV.IdsCustomTo.Count == 0 ? "_" :
                    string.Join("  ", itemExTagLV.IdsCustomTo.ConvertAll(idCustom => idCustom.ToString(McContext.GetCulture())));
                itemExTagLV.SubItems.Add(subItem1);
            }

            return true;
        }

        #region help
        /// <summary>
        /// Help button and F1 both open the same help topic.
        /// </summary>
        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            McContext.CallHelp("MCS_HELP_ENGINEER_NETS_CONNECT_TABLE", IntPtr.Zero);
        }
        private void ConnectorsTableForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marking the event handled keeps F1 from reaching other help handlers after the topic
            // is opened.
            hlpevent.Handled = true;
            toolStripButtonHelp_Click(null, null);
        }
        #endregion

        /// <summary>
        /// The button uses CheckOnClick, so its checked state flips on its own. This handler flips
        /// the list's filter and shading together to match.
        /// </summary>
        private void toolStripFilter1ButtonFilter_Click(object sender, EventArgs e)
        {
            listView1.Filtered = !listView1.Filtered;
            listView1.Shaded = !listView1.Shaded;
        }

        private void toolStripFilter2ButtonFilter_Click(object sender, EventArgs e)
        {
            listView2.Filtered = !listView2.Filtered;
            listView2.Shaded = !listView2.Shaded;
        }

        /// <summary>
        /// The columns menu opens just below the button, at the bottom-left corner of its bounds
        /// converted to screen coordinates.
        /// </summary>
        private void toolStripFilter1ButtonColums_Click(object sender, EventArgs e)
        {
            Rectangle rLocal = toolStripFilter1ButtonColums.Bounds;
            rLocal = toolStripFilter1.RectangleToScreen(rLocal);
            AskListColumnNames(listView1, m_Filter1Ids, new Point(rLocal.Left, rLocal.Bottom));
        }

        private void toolStripFilter2ButtonColums_Click(object sender, EventArgs e)
        {
            Rectangle rLocal = toolStripFilter2ButtonColums.Bounds;
            rLocal = toolStripFilter2.RectangleToScreen(rLocal);
            AskListColumnNames(listView2, m_Filter2Ids, new Point(rLocal.Left, rLocal.Bottom));
        }

        /// <summary>
        /// Closing with OK is what makes FormClosed write the link table back.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// On close, the link table is written only for OK with a ready manager. List layouts are
        /// saved whether the result is OK or not.
        /// </summary>
        private void ConnectorsTableForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                if (Main.NetSwitcher.ActiveManager.MgrPhys.IsReady())
                {
                    Main.NetSwitcher.ActiveManager.MgrScheme.LinkTableWrite(m_mapIdLinks, m_mapLinksData);
                }
            }

            // сохранить структуру списков
            SaveListViewSettings(listView1, 1);
            // Each list is saved under its own index, matching the index used by
            // LoadListViewSettings.
            SaveListViewSettings(listView2, 2);

            // убрать какую подсветку, ели она есть
            if (!m_idConHighlighted.IsNull)
            {
                // Any highlight left on by hovering is turned off, so no object stays highlighted
                // after the dialog closes.
                HighlightConnector(m_idConHighlighted, false);
                m_idConHighlighted = McObjectId.Null;
            }

            // Sets Main's visibility flag back to false, so the rest of the module sees that the
            // table is closed.
            Main.IsConnectorsTableFormVisible = false;
        }

        /// <summary>
        /// Writes a list's settings as values under a sub-key named by this form's type and
        /// "Filter" plus the index, for example "...\Filter1". Returns the number of settings
        /// written, or 0 when there was nothing to save or no key.
        /// </summary>
        private int SaveListViewSettings(CalvoNia.CustomControl.ListViewFiltered listView, int idxList)
        {
            if (listView == null || idxList < 0)
                return 0;

            // The list supplies its own settings as a name-to-value map, and each entry becomes
            // one registry value.
            Dictionary<string, object> settings = listView.SaveSettins();
            if (settings == null)
            {
                return 0;
            }

            Microsoft.Win32.RegistryKey regKeyModule = Main.RegGetModuleKey(true);
            // The sub-key is opened writable, and both keys are closed on every path after this
            // point.
            Microsoft.Win32.RegistryKey regKeyCur = Main.RegGetSubKey(regKeyModule, Main.GetSystemTypeName(this) + "\\Filter" + idxList.ToString(McContext.GetCulture()), true);
            if (regKeyCur == null)
            {
                Main.RegCloseKey(regKeyModule);
                return 0;
            }

            int retSize = settings.Count;
            Dictionary<string, object>.Enumerator enumSettings = settings.GetEnumerator();
            while (enumSettings.MoveNext())
            {
                Main.RegPutKeyValue(regKeyCur, enumSettings.Current.Key, enumSettings.Current.Value);
            }

            Main.RegCloseKey(regKeyCur);
            Main.RegCloseKey(regKeyModule);

            return retSize;
        }
        /// <summary>
        /// Reads back what SaveListViewSettings wrote and hands it to the list. Returns 0 when the
        /// key is missing or holds no readable values, which makes Load size the columns from
        /// content instead.
        /// </summary>
        private int LoadListViewSettings(CalvoNia.CustomControl.ListViewFiltered listView, int idxList)
        {
            if (listView == null || idxList < 0)
                return 0;

            Microsoft.Win32.RegistryKey regKeyModule = Main.RegGetModuleKey(true);
            // The sub-key is opened read-only; a missing key means this list has never been saved.
            Microsoft.Win32.RegistryKey regKeyCur = Main.RegGetSubKey(regKeyModule, Main.GetSystemTypeName(this) + "\\Filter" + idxList.ToString(McContext.GetCulture()), false);
            if (regKeyCur == null)
            {
                Main.RegCloseKey(regKeyModule);
                return 0;
            }

            // Values are copied out before the keys are closed, so LoadSettins works on a plain
            // map and not on open registry keys.
            Dictionary<string, object> cachedSettings = new Dictionary<string, object>();
            string[] names = regKeyCur.GetValueNames();
            foreach (string name in names)
            {
                object value = Main.RegGetKeyValue(regKeyCur, name);
                if (value != null)
                {
                    cachedSettings[name] = value;
                }
            }

            Main.RegCloseKey(regKeyCur);
            Main.RegCloseKey(regKeyModule);

            if (cachedSettings.Count == 0)
            {
                return 0;
            }

            int retSize = listView.LoadSettins(cachedSettings);
            cachedSettings.Clear();
            return retSize;
        }

        /// <summary>
        /// Returns the objects behind the selected rows in selection order, skipping rows whose
        /// object can't be opened. Returns null rather than an empty list when nothing is selected
        /// or nothing resolves, so callers test for null.
        /// </summary>
        private List<McDynPropObject2> GetSelectedObjects(ListView listView)
        {
            if (listView == null)
            {
                return null;
            }
            if (listView.SelectedIndices.Count == 0)
            {
                return null;
            }

            List<McDynPropObject2> retList = null;
            for (int k = 0; k < listView.SelectedIndices.Count; k++)
            {
                int index = listView.SelectedIndices[k];
                // Every row's Tag is assumed to be a McObjectId, as UpdateLVItem sets it.
                McDynPropObject2 objHit = ((McObjectId)listView.Items[index].Tag).GetObject() as McDynPropObject2;
                if (objHit != null)
                {
                    if (retList == null)
                    {
                        retList = new List<McDynPropObject2>();
                    }
                    retList.Add(objHit);
                }
            }
            return retList;
        }
        /// <summary>
        /// Writes the objects as "&lt;McConnectorsTable_DragXml&gt;" followed by one item element
        /// per object with its ID in a guid attribute, then the closing tag. Returns the number of
        /// items written; null entries are skipped, and a null or empty input leaves strXml
        /// unchanged.
        /// </summary>
        private int MakeDragTextFromObjects(ICollection<McDynPropObject2> objects, ref string strXml)
        {
            if (objects == null)
            {
                return 0;
            }
            if (objects.Count == 0)
            {
                return 0;
            }

            int ret = 0;
            StringBuilder sbXml = new StringBuilder();
            sbXml.AppendFormat(McContext.GetCulture(), "<{0}>", m_DragXmlFormat);
            foreach (McDynPropObject2 obj in objects)
            {
                if (obj == null)
                    continue;

                // GetObjectsFromDragText reads this attribute back with new Guid, so the drag
                // round trip depends on ID formatting as a Guid string.
                sbXml.AppendFormat(McContext.GetCulture(), "<{0} {1}=\"{2}\"/>", "item", "guid", obj.ID);
                ret++;
            }
            sbXml.AppendFormat(McContext.GetCulture(), "</{0}>", m_DragXmlFormat);

            strXml = sbXml.ToString();

            return ret;
        }
        /// <summary>
        /// Parses drag text made by MakeDragTextFromObjects back into objects, keeping only ids
        /// that resolve. Returns null when there is no string data, nothing resolves, or any
        /// exception occurs while parsing.
        /// </summary>
        private List<McDynPropObject2> GetObjectsFromDragText(DragEventArgs e)
        {
            if (e.Data == null)
            {
                return null;
            }
            if (!e.Data.GetDataPresent(typeof(string)))
            {
                return null;
            }

            string strXml = (string)e.Data.GetData(typeof(string));

            List<McDynPropObject2> retList = null;
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, LoadXml fetches no external DTD or entity that the dragged
                // string names.
                document.XmlResolver = null;
                document.LoadXml(strXml);
                System.Xml.XmlNode rootNode = document.SelectSingleNode(m_DragXmlFormat);
                XmlNodeList nodes = rootNode.SelectNodes("item");
                for (int k = 0; k < nodes.Count; k++)
                {
                    XmlNode node = nodes[k];
                    string strGuid = XTool.GetAttributeValue(node, "guid");
                    // A bad guid, or a missing root element that makes rootNode null, throws here
                    // or above. The catch then drops the whole list, not just one item.
                    Guid guidObj = new Guid(strGuid);
                    McObjectId idObj = new McObjectId(guidObj);
                    if (!idObj.IsNull)
                    {
                        McDynPropObject2 objNext = idObj.GetObject() as McDynPropObject2;
                        if (objNext != null)
                        {
                            if (retList == null)
                            {
                                retList = new List<McDynPropObject2>();
                            }
                            retList.Add(objNext);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                return null;
            }

            return retList;
        }
        /// <summary>
        /// Quick check that the dragged string starts and ends with this form's root tags. The full
        /// parse is left for the drop.
        /// </summary>
        private bool TestDragText(DragEventArgs e)
        {
            if (e.Data == null)
            {
                return false;
            }
            if (!e.Data.GetDataPresent(typeof(string)))
            {
                return false;
            }

            string strXml = (string)e.Data.GetData(typeof(string));
            string strStart = string.Format(McContext.GetCulture(), "<{0}>", m_DragXmlFormat);
            string strFinal = string.Format(McContext.GetCulture(), "</{0}>", m_DragXmlFormat);
            if (!strXml.StartsWith(strStart))
            {
                return false;
            }
            if (!strXml.EndsWith(strFinal))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts the drag only for text that passes TestDragText. It selects the row under the
        /// cursor so that the drop applies to it, and highlights that row's object. Returns false
        /// to refuse the drag.
        /// </summary>
        private bool ProcessingList_DragOver(ListView listView, DragEventArgs e)
        {
            if (e.Data == null)
            {
                return false;
            }
            if (!e.Data.GetDataPresent(typeof(string)))
            {
                return false;
            }
            string strXml = (string)e.Data.GetData(typeof(string));
            if (!TestDragText(e))
            {
                return false;
            }

            Point pt = new Point(e.X, e.Y);
            pt = listView.PointToClient(pt);
            // Drag events give screen coordinates, so the point is converted to client coordinates
            // before the hit test.
            ListViewHitTestInfo hitItem = listView.HitTest(pt);
            
            bool bNeedsUpdate = false;
            // Over empty space the selection is cleared, which makes ProcessingList_DragDrop
            // refuse the drop because nothing is selected.
            if (hitItem == null)
            {
                if (listView.SelectedItems.Count > 0)
                {
                    listView.SelectedItems.Clear();
                    bNeedsUpdate = true;
                }
            }
            else if (hitItem.Item == null)
            {
                if (listView.SelectedItems.Count > 0)
                {
                    listView.SelectedItems.Clear();
                    bNeedsUpdate = true;
                }
            }
            else if (!hitItem.Item.Selected)
            {
                // The hovered row becomes the only selection. Update repaints the list at once so
                // the new selection is visible while the drag continues.
                listView.SelectedItems.Clear();
                hitItem.Item.Selected = true;
                bNeedsUpdate = true;
            }
            if (bNeedsUpdate)
            {
                listView.Update();
            }

            // Runs for every accepted drag-over, including over empty space, where it turns the
            // previous highlight off.
            HighlightListviewHitItem(hitItem);

            return true;
        }
        /// <summary>
        /// Starts a copy drag of all selected rows in this list, not just the dragged row, encoded
        /// as the form's XML text. Returns false only for null arguments.
        /// </summary>
        private bool ProcessingList_ItemDrag(ListView listView, ItemDragEventArgs e)
        {
            if (listView == null || e == null)
            {
                return false;
            }

            List<McDynPropObject2> objects = GetSelectedObjects(listView);
            if (objects != null)
            {
                string strXml = string.Empty;
                int nActive = MakeDragTextFromObjects(objects, ref strXml);
                if (nActive > 0)
                {
                    // DoDragDrop returns only when the drop has finished, so the target's DragDrop
                    // handler runs before this method returns.
                    listView.DoDragDrop(strXml, DragDropEffects.Copy);
                }
            }

            return true;
        }
        /// <summary>
        /// Handles a drop: the dragged objects and the target list's selected objects, together
        /// with m_mapIdLinks, go to McSchemeLevelManager.CreateCollectionLinks. Returns false when
        /// nothing is selected, the effect is not Copy, or the text doesn't parse.
        /// </summary>
        private bool ProcessingList_DragDrop(ListView listView, DragEventArgs e)
        {
            if (listView == null || e == null)
            {
                return false;
            }
            // The target rows are the current selection, which DragOver has set to the row under
            // the cursor.
            if (listView.SelectedIndices.Count == 0)
            {
                return false;
            }
            if ((e.Effect & DragDropEffects.Copy) == 0)
            {
                return false;
            }

            List<McDynPropObject2> objectsFrom = GetObjectsFromDragText(e);
            if (objectsFrom == null)
            {
                return false;
            }

            List<McDynPropObject2> objectsTo = GetSelectedObjects(listView);
            // Both lists and the drawing are rebuilt only when the call returns more than zero.
            if (McSchemeLevelManager.CreateCollectionLinks(objectsFrom, objectsTo, m_mapIdLinks) > 0)
            {
                UpdateAll();
            }

            return true;
        }
        /// <summary>
        /// Highlights the object under the mouse while it moves over the list, and turns the
        /// highlight off over empty space.
        /// </summary>
        private bool ProcessingList_MouseMove(ListView listView, MouseEventArgs e)
        {
            if (listView == null || e == null)
            {
                return false;
            }

            ListViewHitTestInfo hitItem = null;
            try
            {
                hitItem = listView.HitTest(e.Location);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Mono's list view throws for a point outside the list (the button held down and
                // the mouse moved off it), where Windows answers with no item.
            }

            HighlightListviewHitItem(hitItem);
            return true;
        }
        /// <summary>
        /// Keeps at most one object highlighted. A null hit or an empty row clears the current
        /// highlight. A different row moves the highlight, and the same row leaves it alone, so it
        /// is not switched again on every mouse move. Always returns true.
        /// </summary>
        private bool HighlightListviewHitItem(ListViewHitTestInfo lvHitInfo)
        {
            McObjectId idHit = McObjectId.Null;
            if (lvHitInfo != null && lvHitInfo.Item != null)
            {
                idHit = (McObjectId)lvHitInfo.Item.Tag;
            }

            // Tag is cast to McObjectId without a check, so every row must carry one, as
            // UpdateLVItem ensures.
            if (idHit.IsNull)
            {
                if (!m_idConHighlighted.IsNull)
                {
                    HighlightConnector(m_idConHighlighted, false);
                    m_idConHighlighted = McObjectId.Null;
                }
            }
            else
            {
                if (!m_idConHighlighted.IsNull)
                {
                    // Moving from object A to object B turns A off here and turns B on below.
                    // Staying on A changes nothing.
                    if (idHit != m_idConHighlighted)
                    {
                        HighlightConnector(m_idConHighlighted, false);
                        m_idConHighlighted = McObjectId.Null;
                    }
                }
                if (m_idConHighlighted.IsNull)
                {
                    m_idConHighlighted = idHit;
                    HighlightConnector(m_idConHighlighted, true);
                }
            }

            return true;
        }
        /// <summary>
        /// Switches the highlight of the object and of each of its markers. Returns false and does
        /// nothing when the id is Null or the object can't be opened.
        /// </summary>
        private bool HighlightConnector(McObjectId idCon, bool bHighlight)
        {
            if (idCon.IsNull) return false;

            McDynPropObject2 objConHit = idCon.GetObject() as McDynPropObject2;
            if (objConHit == null) return false;

            Main.HighlightObject(idCon, bHighlight);
            foreach (McObjectId markId in objConHit.Markers.Values)
            {
                Main.HighlightObject(markId, bHighlight);
            }

            return true;
        }
        
        private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ProcessingList_ItemDrag(listView1, e);
        }

        /// <summary>
        /// The handler result decides the effect. Copy has to match the effect that ItemDrag
        /// offers, and DragDrop checks for it.
        /// </summary>
        private void listView1_DragOver(object sender, DragEventArgs e)
        {
            if (ProcessingList_DragOver(listView1, e))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void listView1_DragDrop(object sender, DragEventArgs e)
        {
            ProcessingList_DragDrop(listView1, e);
        }

        private void listView2_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ProcessingList_ItemDrag(listView2, e);
        }

        private void listView2_DragOver(object sender, DragEventArgs e)
        {
            if (ProcessingList_DragOver(listView2, e))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void listView2_DragDrop(object sender, DragEventArgs e)
        {
            ProcessingList_DragDrop(listView2, e);
        }

        private void listView1_MouseMove(object sender, MouseEventArgs e)
        {
            ProcessingList_MouseMove(listView1, e);
        }

        private void listView2_MouseMove(object sender, MouseEventArgs e)
        {
            ProcessingList_MouseMove(listView2, e);
        }

        /// <summary>
        /// The toolbar button and a right click on the list open the same remove menu at the mouse
        /// position.
        /// </summary>
        private void toolStripFilter1ButtonRemoveLinks_Click(object sender, EventArgs e)
        {
            ShowRemoveLinksContextMenu(listView1);
        }

        private void toolStripFilter2ButtonRemoveLinks_Click(object sender, EventArgs e)
        {
            ShowRemoveLinksContextMenu(listView2);
        }

        private void listView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Right == e.Button)
            {
                ShowRemoveLinksContextMenu(listView1);
            }
        }

        private void listView2_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Right == e.Button)
            {
                ShowRemoveLinksContextMenu(listView2);
            }
        }

        /// <summary>
        /// Shows a menu for removing links of the selected rows. Its entries are "All", then one
        /// entry per net linked to any selected row, labelled with that net's CustomId. Returns
        /// false when no row object is selected.
        /// </summary>
        private bool ShowRemoveLinksContextMenu(ListView listView)
        {
            // The mouse position is read before anything else, so the menu appears where the click
            // or button press happened.
            Point mousePosition = System.Windows.Forms.Control.MousePosition;

            if (listView == null)
            {
                return false;
            }
            List<McDynPropObject2> objSelList = GetSelectedObjects(listView);
            if (objSelList == null)
            {
                return false;
            }
            if (objSelList.Count == 0)
            {
                return false;
            }

            // Used as a set of linked net ids, so a net linked to two selected rows is listed
            // once. Rows A→{7, 9} and B→{7} give the entries 7 and 9.
            Dictionary<uint, uint> remNets = new Dictionary<uint, uint>();
            foreach (McDynPropObject2 obj in objSelList)
            {
                List<uint> listLinks = null;
                if (m_mapIdLinks.TryGetValue(obj.ObjNetId, out listLinks))
                {
                    foreach (uint idLink in listLinks)
                    {
                        remNets[idLink] = idLink;
                    }
                }
            }

            ContextMenuStrip menuStrip = new ContextMenuStrip();
            
            // Tag 0 marks the "All" entry. Every other entry's Tag holds the linked net id, and
            // the click handler tells them apart by that value.
            ToolStripMenuItem itemTitle = new ToolStripMenuItem(CalvoNia.Properties.Resources.IDS_ALL);
            itemTitle.Tag = (uint)0;
            menuStrip.Items.Add(itemTitle);
            foreach (uint customId in remNets.Keys)
            {
                McNetCustomInfo netCustomInfo = null;
                // The label is the net's CustomId, or 0 when m_mapCustomInfo has no entry for it;
                // the Tag still holds the net id.
                uint shownId = m_mapCustomInfo.TryGetValue(customId, out netCustomInfo) ? netCustomInfo.CustomId : 0;
                ToolStripMenuItem item = new ToolStripMenuItem(shownId.ToString(McContext.GetCulture()));
                item.Tag = customId;
                menuStrip.Items.Add(item);
            }
            // The handler works on the selection captured when the menu was built. It edits
            // m_mapIdLinks in both directions, passes each removed link's keys in both orders to
            // RemoveLink, and then rebuilds.
            menuStrip.ItemClicked += (sender, e) =>
            {
                uint event_customId = (uint)e.ClickedItem.Tag;
                List<UInt64> remKeys = new List<ulong>();
                // "All": for each selected row, each linked net drops the back-link to that row,
                // both key orders are collected, and the row's own list is emptied last.
                if (event_customId == 0)
                {
                    foreach (McDynPropObject2 obj in objSelList)
                    {
                        List<uint> listTo = null;
                        if (m_mapIdLinks.TryGetValue(obj.ObjNetId, out listTo))
                        {
                            foreach (uint idLink in listTo)
                            {
                                List<uint> listFrom = null;
                                if (m_mapIdLinks.TryGetValue(idLink, out listFrom))
                                {
                                    foreach (uint idCur in listFrom)
                                    {
                                        if (idCur != obj.ObjNetId)
                                        {
                                            continue;
                                        }
                                        remKeys.Add(Main.MakeUInt64(idLink, idCur));
                                        remKeys.Add(Main.MakeUInt64(idCur, idLink));
                                    }
                                    // The back-link is removed after the loop over listFrom,
                                    // because a list can't be changed while a foreach runs over
                                    // it.
                                    listFrom.Remove(obj.ObjNetId);
                                }
                            }
                            // The row's own list is emptied only after its entries have been used
                            // to find the back-links.
                            listTo.Clear();
                        }
                    }
                }
                else
                {
                    // A single net: that net is removed from each selected row's list and each
                    // selected row is removed from the net's list. A missing list on either side
                    // is skipped.
                    List<uint> listTarget = null;
                    m_mapIdLinks.TryGetValue(event_customId, out listTarget);

                    foreach (McDynPropObject2 obj in objSelList)
                    {
                        List<uint> listFrom = null;
                        if (m_mapIdLinks.TryGetValue(obj.ObjNetId, out listFrom))
                        {
                            listFrom.Remove(event_customId);
                        }
                        if (listTarget != null)
                        {
                            listTarget.Remove(obj.ObjNetId);
                        }

                        // Both key orders are queued, matching the two orders the painter looks up
                        // in m_mapLinkStates.
                        remKeys.Add(Main.MakeUInt64(obj.ObjNetId, event_customId));
                        remKeys.Add(Main.MakeUInt64(event_customId, obj.ObjNetId));
                    }
                }

                // Removed keys are passed to the active document's schematic links object, when it
                // exists, in addition to the in-memory maps.
                McDocument docCurrent = McDocumentsManager.GetActiveDoc();
                McSchematicLinksObj2 objSchematicLinks = Main.NetSwitcher.ActiveManager.MgrProject.GetSchematicLinksObject(docCurrent);
                if (objSchematicLinks != null)
                {
                    foreach (UInt64 idRem in remKeys)
                    {
                        objSchematicLinks.RemoveLink(idRem);
                    }
                }

                // Rebuilds the lists and the drawing so the removed ids disappear from the
                // Connections column.
                UpdateAll();
            };

            // The menu handles its own clicks through the lambda above, so this method returns as
            // soon as the menu is shown.
            menuStrip.Show(mousePosition);

            return true;
        }

        private void listView2_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            UpdateListItemSelection(e);
        }

        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            UpdateListItemSelection(e);
        }
        /// <summary>
        /// Shows the edit image on selected rows and clears it on deselection. Both lists share
        /// this handler, and it returns false only for a missing item.
        /// </summary>
        private bool UpdateListItemSelection(ListViewItemSelectionChangedEventArgs e)
        {
            if (e == null)
            {
                return false;
            }
            if (e.Item == null)
            {
                return false;
            }

            if (e.IsSelected)
            {
                e.Item.ImageIndex = (int)McContext.Images.IMG_EDIT;
            }
            else
            {
                e.Item.ImageIndex = -1;
            }

            return true;
        }

        /// <summary>
        /// Main gets the key first. When it handles the key, the key goes no further, and otherwise
        /// the form's normal processing runs.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (Main.ProcessCmdKey(msg, this))
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            updateListViewColumnWidth(listView1, e.ColumnIndex);
        }

        private void listView2_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            updateListViewColumnWidth(listView2, e.ColumnIndex);
        }

        /// <summary>
        /// Keeps each column at least 40 pixels wide, so a column dragged narrow, or sized from
        /// content with no rows, stays visible. An out-of-range index is ignored.
        /// </summary>
        private void updateListViewColumnWidth(System.Windows.Forms.ListView listview, int idxColumn)
        {
            if (listview == null || idxColumn < 0 || idxColumn >= listview.Columns.Count)
            {
                return;
            }

            // Setting Width here raises ColumnWidthChanged again, but the second call finds the
            // width already at the limit and changes nothing.
            const int limit = 40;
            if (limit > listview.Columns[idxColumn].Width)
            {
                listview.Columns[idxColumn].Width = limit;
            }
        }
	}
}
