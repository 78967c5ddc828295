/*
 * Adds per-column filtering and sorting to a WinForms list view, built on the native Windows
 * header. In the filtered mode each header column is owner-drawn with its title on top and its
 * filter text and a filter button below. Header notifications arrive in WndProc. A click on a
 * column sets the sort column and sorts. An edited filter makes FilterBuild re-parse that column's
 * text into an operator and operand. A filter-button click starts a short timer, and the WM_TIMER
 * case then pops up a menu of the column's distinct values. FilterCheck tests a cell by
 * CompareData as a string prefix, a number or a date, and FilterUpdate moves items between the
 * visible Items and a hidden list. The per-column names, alignment, data types, filter texts and
 * button rectangles live in a ListViewFilteredHeader that exists only while the window handle
 * does. SaveSettins and LoadSettins write and read this state as a flat dictionary.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renlelia.GUI;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using CalvoNia.Windows;

using Message = System.Windows.Forms.Message;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace CalvoNia.CustomControl
{
    /// <summary>
    /// Rows that pass the filters are in Items, and rows that fail them are in m_arrFilteredItems.
    /// Column layout, data types and filter texts are read from m_ctrlHeader, so any code working
    /// per column goes through that object.
    /// </summary>
    public class ListViewFiltered : ListView
    {
        #region public methods

        /// <summary>
        /// Writes the current settings into a flat dictionary. Per-column values use the column
        /// index as a key suffix, e.g. "Name0", "Width0", "Name1". Null when the header does not
        /// exist (before the handle is created, or where the platform's list has none). The keys
        /// must match the ones LoadSettins reads.
        /// </summary>
        public Dictionary<string, object> SaveSettins ()
        {
            // The global entries are added before the header check. When the header is missing,
            // this partly filled dictionary is dropped and the caller gets null.
            Dictionary<string, object> group = new Dictionary<string, object>();

            group.Add("Filtered", m_bHeaderFiltered);
            group.Add("SortColumn", m_idxSortColumn);
            group.Add("SortAscending", m_bSortAscending);
            group.Add("FilterCaseIgnore", m_bFilterCaseIgnore);

            // without its header the list has no columns' layout to keep (an empty one would
            // leave the list without columns when loaded)
            if (m_ctrlHeader == null)
            {
                return null;
            }
            else
            {
                // The header's column-name count bounds the loop, and the header's other
                // per-column lists are read at the same index. The count is stored under
                // ColumnCount so LoadSettins knows how many indexed key sets to probe.
                int count = m_ctrlHeader.ColumnNames.Count;
                group.Add("ColumnCount", count);
                for (int i = 0; i < count; ++i)
                {
                    group.Add("Name" + i.ToString(), m_ctrlHeader.ColumnNames[i]);
                    group.Add("Alignment" + i.ToString(), m_ctrlHeader.Alignment[i]);
                    group.Add("DataType" + i.ToString(), m_ctrlHeader.DataType[i]);
                    group.Add("Filter" + i.ToString(), m_ctrlHeader.FilterCollection[i]);
                    group.Add("Width" + i.ToString(), m_ctrlHeader.RectInfo[i].Width);
                }
            }

            return group;
        }

        /// <summary>
        /// Rebuilds the columns and global flags from a dictionary shaped like the SaveSettins
        /// output and returns how many entries were read. A null dictionary returns 0 and leaves
        /// the list untouched. Each entry is optional: a missing key or a value of an unexpected
        /// type is skipped, and the default stays. Example: with two columns and every key present,
        /// the four global flags, ColumnCount and five entries per column give 4 + 1 + 10 = 15.
        /// </summary>
        public Int32 LoadSettins (Dictionary<string, object> mapSettings)
        {
            if (mapSettings == null)
                return 0;

            // Existing columns are removed first. If ColumnCount is missing or 0, the list ends up
            // with no columns.
            this.Columns.Clear();
            int numRestored = 0;

            #region restore global settings

            object value = null;

            if (mapSettings.TryGetValue("Filtered", out value))
            {
                // A value is taken either as the boxed type or as text. bool.ToString writes
                // "True", so only that exact text reads as true, and any other text, including
                // "true", reads as false.
                if (value.GetType() == typeof(Boolean))
                {
                    // The one saved flag drives both the filter header and the shading of the sort
                    // column.
                    this.Filtered = (bool)value;
                    this.Shaded = (bool)value;
                    numRestored++;
                }
                else if (value.GetType() == typeof(String))
                {
                    bool tmpbool = (String)value == "True";
                    this.Filtered = tmpbool;
                    this.Shaded = tmpbool;
                    numRestored++;
                }
            }

            value = null;
            // An integer entry must be a boxed Int32; a long or a string under this key is
            // skipped.
            if ((mapSettings.TryGetValue("SortColumn", out value)
                && value.GetType() == typeof(Int32)))
            {
                this.SortColumn = (int)value;
                numRestored++;
            }

            value = null;
            if (mapSettings.TryGetValue("SortAscending", out value))
            {
                if (value.GetType() == typeof(Boolean))
                {
                    this.SortOrder = (bool)value;
                    numRestored++;
                }
                else if (value.GetType() == typeof(String))
                {
                    bool tmpbool = (String)value == "True";
                    this.SortOrder = tmpbool;
                    numRestored++;
                }
            }

            value = null;
            if (mapSettings.TryGetValue("FilterCaseIgnore", out value))
            {
                if (value.GetType() == typeof(Boolean))
                {
                    this.IgnoreCase = (bool)value;
                    numRestored++;
                }
                else if (value.GetType() == typeof(String))
                {
                    bool tmpbool = (String)value == "True";
                    this.IgnoreCase = tmpbool;
                    numRestored++;
                }
            }

            #endregion
            #region restore column details and settings

            value = null;
            int numCols = 0;
            if ((mapSettings.TryGetValue("ColumnCount", out value)
                && value.GetType() == typeof(Int32)))
            {
                // ColumnCount decides how many indexed key sets are probed, and keys with higher
                // indices are never read.
                numCols = (int)value;
                numRestored++;
            }
            for (int i = 0; i < numCols; ++i)
            {
                value = null;
                string  sname = String.Empty;
                HorizontalAlignment align = HorizontalAlignment.Left;
                LVFDataType type = LVFDataType.String;
                string  filter = String.Empty;
                // These defaults stand for any per-column entry that is missing or unreadable: an
                // unnamed, left-aligned String column with no filter and a width of 1.
                int     width = 1;

                if ((mapSettings.TryGetValue("Name" + i.ToString(), out value)
                    && value.GetType() == typeof(String)))
                {
                    sname = (String)value;
                    numRestored++;
                }
                value = null;
                if (mapSettings.TryGetValue("Alignment" + i.ToString(), out value))
                {
                    if (value.GetType() == typeof(HorizontalAlignment))
                    {
                        align = (HorizontalAlignment)value;
                        numRestored++;
                    }
                    else if (value.GetType() == typeof(String))
                    {
                        // The text is matched exactly, case included, against each member's
                        // ToString name. Unknown text keeps the default and is not counted.
                        if (HorizontalAlignment.Left.ToString() == (String)value)
                        {
                            align = HorizontalAlignment.Left;
                            numRestored++;
                        }
                        else if (HorizontalAlignment.Right.ToString() == (String)value)
                        {
                            align = HorizontalAlignment.Right;
                            numRestored++;
                        }
                        else if (HorizontalAlignment.Center.ToString() == (String)value)
                        {
                            align = HorizontalAlignment.Center;
                            numRestored++;
                        }
                    }
                }

                value = null;
                if ((mapSettings.TryGetValue("DataType" + i.ToString(), out value)))
                {
                    if (value.GetType() == typeof(LVFDataType))
                    {
                        type = (LVFDataType)value;
                        numRestored++;
                    }
                    else if (value.GetType() == typeof(String))
                    {
                        if (LVFDataType.String.ToString() == (String)value)
                        {
                            type = LVFDataType.String;
                            numRestored++;
                        }
                        else if (LVFDataType.Number.ToString() == (String)value)
                        {
                            type = LVFDataType.Number;
                            numRestored++;
                        }
                        else if (LVFDataType.Date.ToString() == (String)value)
                        {
                            type = LVFDataType.Date;
                            numRestored++;
                        }
                    }
                }

                value = null;
                if ((mapSettings.TryGetValue("Filter" + i.ToString(), out value)
                    && value.GetType() == typeof(String)))
                {
                    filter = (String)value;
                    numRestored++;
                }

                value = null;
                if ((mapSettings.TryGetValue("Width" + i.ToString(), out value)
                    && value.GetType() == typeof(Int32)))
                {
                    width = (int)value;
                    numRestored++;
                }

                // The saved name becomes both the column's visible text and its Name.
                ColumnHeader column = new ColumnHeader();
                column.Text = column.Name = sname;
                column.TextAlign = align;
                column.Width = width;
                this.Columns.Add(column);

                // Data type and filter text are not ColumnHeader properties, so they go into the
                // header object's entries at the index of the column just added. The filter text
                // is only stored here; FilterBuild is not run for it.
                m_ctrlHeader.DataType[i] = type;
                m_ctrlHeader.FilterCollection[i] = filter;

            }

            #endregion

            return numRestored;
        }


        #endregion

        #region Win32 native user32 SendMessage

        /// <summary>
        /// P/Invoke overloads of user32 SendMessage that differ only in how lParam is marshalled:
        /// as a raw pointer, as an LVITEM by reference, or as a RECT by reference.
        /// </summary>
        [DllImport("user32.dll")]
        internal extern static IntPtr SendMessage(IntPtr hWnd, W32_LVM msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal extern static IntPtr SendMessage(IntPtr hWnd, W32_LVM msg, IntPtr wParam, ref LVITEM hditem);

        [DllImport("user32.dll")]
        internal extern static IntPtr SendMessage(IntPtr hWnd, W32_LVM msg, IntPtr wParam, ref RECT hditem);

        /// <summary>
        /// Passing IntPtr.Zero as the rectangle invalidates the whole client area, and an Erase of
        /// 0 leaves the background unerased.
        /// </summary>
        [DllImport("user32.dll")]
        internal extern static IntPtr InvalidateRect(IntPtr hWnd, IntPtr rect, int Erase);

        [DllImport("user32.dll")]
        internal extern static IntPtr UpdateWindow(IntPtr hWnd);

        /// <summary>
        /// With a zero timer procedure, SetTimer posts WM_TIMER to hWnd with the event id in
        /// wParam. WndProc matches that id against m_nTimerPopupMenuID.
        /// </summary>
        [DllImport("user32.dll")]
        internal extern static UIntPtr SetTimer(IntPtr hWnd, UIntPtr nIDEvent, UInt32 nElapse, UIntPtr procTimer);
        [DllImport("user32.dll")]
        internal extern static IntPtr KillTimer(IntPtr hWnd, UIntPtr nIDEvent);

        /// <summary>
        /// Id of the timer that delays the filter-button popup menu; WndProc kills it on its first
        /// tick.
        /// </summary>
        const int m_nTimerPopupMenuID = 101;

        #endregion

        #region ctor, dtor

        /// <summary>
        /// InitializeComponent runs first, so the view, the sorter and the menus exist before
        /// anything else. Each sort-arrow bitmap that loads from the resources gets its default
        /// transparent colour made transparent.
        /// </summary>
        public ListViewFiltered()
        {
            this.InitializeComponent();

            m_bmpAscent = CalvoNia.Properties.Resources.ascent;
            m_bmpDescent = CalvoNia.Properties.Resources.descent;

            if (m_bmpAscent != null)
                m_bmpAscent.MakeTransparent();

            if (m_bmpDescent != null)
                m_bmpDescent.MakeTransparent();
        }

        #region member variables

        /// <summary>
        /// Starting values handed to the header when OnHandleCreated builds it. The properties keep
        /// these fields and the live header in step.
        /// </summary>
        bool m_bHeaderFiltered = false;
        bool m_bSortAscending = true;
        int  m_idxSortColumn = 0;
        /// <summary>
        /// Data type of the sorted column, captured on header clicks and exposed through SortType.
        /// </summary>
        LVFDataType m_typeSortData = LVFDataType.String;
        bool m_bFilterCaseIgnore = false;
        /// <summary>
        /// Column whose filter button was clicked last; the popup menu, ContextMenuPopup and
        /// MenuItemClick all act on this column.
        /// </summary>
        int  m_idxFilterBtnColumn = 0;
        #endregion

        /*****************************************************************************
        * Header handling
        ****************************************************************************/

        #region public methods and events

        Bitmap m_bmpAscent = null;
        Bitmap m_bmpDescent = null;
        /// <summary>
        /// Stays off until the first header click, so no sort arrow is drawn before the user has
        /// sorted.
        /// </summary>
        bool m_bDrawSortImage = false;

        // header control support
        ListViewFilteredHeader m_ctrlHeader = null;

        private Container m_components = null;

        #endregion

        /// <summary>
        /// Managed resources are released only on explicit disposal. The bitmaps are set to null,
        /// and header drawing checks for null, so it skips the arrows afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                #region release Image resources

                if (m_components != null)
                {
                    m_components.Dispose();
                    m_components = null;
                }
                if (m_bmpAscent != null)
                {
                    m_bmpAscent.Dispose();
                    m_bmpAscent = null;
                }
                if (m_bmpDescent != null)
                {
                    m_bmpDescent.Dispose();
                    m_bmpDescent = null;
                }

                #endregion
            }
            base.Dispose(disposing);
        }

        #endregion

        #region handle creation and destruction

        /// <summary>
        /// The header wrapper is built only after the base class has created the native window,
        /// because it needs the list's handle. It receives the current filter and sort state.
        /// </summary>
        protected override void OnHandleCreated(EventArgs args)
        {
            base.OnHandleCreated(args);

            // The header is the native header control of Windows' list view; a list drawn by
            // Mono's own controls has none, and goes without the header's filters.
            try
            {
                m_ctrlHeader = new ListViewFilteredHeader(this, m_bHeaderFiltered, m_idxSortColumn, m_bSortAscending);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                m_ctrlHeader = null;
            }
        }

        /// <summary>
        /// The header is released before the base class destroys the window. A later handle
        /// creation builds a new one in OnHandleCreated.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs args)
        {
            if (m_ctrlHeader != null)
            {
                m_ctrlHeader.ReleaseHandle();
                m_ctrlHeader = null;
            }

            base.OnHandleDestroyed(args);
        }

        #endregion

        /*****************************************************************************
         * message handling
         ****************************************************************************/

        #region WndProc

        protected override void WndProc(ref Message msg)
        {
            // The base class handles every message first, and the cases below add to its work. For
            // example, they paint shading over the background the base has just erased, or replace
            // msg.Result for custom draw.
            base.WndProc(ref msg);

            switch (msg.Msg)
            {
                case (int)W32_WM.ERASEBKGND:
                    // fill shading with the specified color
                    if (m_bShaded && m_ctrlHeader != null && View == View.Details)
                    {
                        // The strip takes its horizontal extent from the sort column's header
                        // rectangle and spans the control's height. WParam carries the device
                        // context of the erase message.
                        Rectangle rc = m_ctrlHeader.RectInfo[m_idxSortColumn];
                        Graphics g = Graphics.FromHdc(msg.WParam);
                        g.FillRectangle(new SolidBrush(m_colorShade), rc.Left, this.Top, rc.Width, this.Height);
                    }
                    break;

                case (int)W32_WM.NOTIFY:
                    {
                        // Only the WM_NOTIFY notifications whose sender handle is the header are
                        // handled here.
                        NMHEADER hdr = (NMHEADER)msg.GetLParam(typeof(NMHEADER));

                        if (m_ctrlHeader != null && hdr.hdr.hwndFrom == m_ctrlHeader.Handle)
                        {
                            switch (hdr.hdr.code)
                            {
                                case (int)W32_HDN.HDN_FILTERBTNCLICK:
                                    // The notification's rectangle locates the clicked button, and
                                    // its bottom-right corner becomes the menu position. The menu
                                    // is not shown here: a 100 ms timer is set, and the WM_TIMER
                                    // case builds and shows the menu after this notification has
                                    // returned.
                                    NMHDFILTERBTNCLICK nmbtn = (NMHDFILTERBTNCLICK)msg.GetLParam(typeof(NMHDFILTERBTNCLICK));
                                    m_idxFilterBtnColumn = nmbtn.iItem;
                                    m_menuButtonPoint.X = nmbtn.rc.right;
                                    m_menuButtonPoint.Y = nmbtn.rc.bottom;
                                    SetTimer(this.Handle, (UIntPtr)m_nTimerPopupMenuID, 100, UIntPtr.Zero);
                                    break;

                                case (int)W32_CDDS.CUSTOMDRAW:
                                    NMCUSTOMDRAW customdraw = (NMCUSTOMDRAW)msg.GetLParam(typeof(NMCUSTOMDRAW));
                                    // The flags from OnHeaderCustomDraw are passed back to the
                                    // header through msg.Result.
                                    msg.Result = (IntPtr)(int)OnHeaderCustomDraw(customdraw);
                                    break;

                                default:
                                    // Other header notifications, such as item clicks and filter
                                    // changes, go to OnNotifyHeaderMessage.
                                    OnNotifyHeaderMessage(hdr);
                                    break;
                            }
                        }
                    }
                    break;

                // Notifications the list sends to its parent come back reflected to the list
                // itself, and only the list's own custom draw is handled.
                case (int)W32_WM.NOTIFY + (int)W32_WM.REFLECT:
                    {
                        NMHEADER hdr = (NMHEADER)msg.GetLParam(typeof(NMHEADER));

                        if (hdr.hdr.hwndFrom == this.Handle)
                            switch (hdr.hdr.code)
                            {
                                case (int)W32_CDDS.CUSTOMDRAW:
                                    NMLVCUSTOMDRAW customdraw = (NMLVCUSTOMDRAW)msg.GetLParam(typeof(NMLVCUSTOMDRAW));
                                    msg.Result = (IntPtr)(int)OnListViewCustomDraw(customdraw);
                                    break;

                            }
                    }
                    break;

                case (int)W32_WM.TIMER:
                    // Killing the timer at once makes it act a single time per button click.
                    if (msg.WParam == (IntPtr)m_nTimerPopupMenuID)
                    {
                        KillTimer(this.Handle, (UIntPtr)m_nTimerPopupMenuID);

                        // Keeps the button drawn pressed while the modal menu is open; the flag is
                        // cleared after Show returns.
                        if (m_ctrlHeader.Buttons.ContainsKey(m_idxFilterBtnColumn))
                            m_ctrlHeader.Buttons[m_idxFilterBtnColumn].bLockUnPress = true;

                        // The menu is rebuilt on every click. It holds an optional clear-filter
                        // entry, then a separator, then one entry per distinct value in the
                        // column.
                        m_ContextMenu.MenuItems.Clear();

                        if (m_ctrlHeader.FilterCollection[m_idxFilterBtnColumn] != String.Empty)
                            m_ContextMenu.MenuItems.AddRange(new MenuItem[] { m_menu_ClearFilter });

                        // Values are gathered from both the visible Items and the hidden
                        // m_arrFilteredItems, so a value the current filter hides can still be
                        // picked. Example: visible cells "B", "A", "" and "A" plus a hidden "C"
                        // give the set {A, B, C}, since empty cells are skipped.
                        if (Items.Count > 0 || m_arrFilteredItems.Count > 0)
                        {
                            HashSet<string> set = new HashSet<string>();
                            // first gather items
                            foreach (ListViewItem lvi in this.Items )
                            {
                                string strItem = String.Empty;

                                if ( m_idxFilterBtnColumn == 0)
                                    strItem = lvi.Text;
                                else
                                    strItem = lvi.SubItems[m_idxFilterBtnColumn].Text;


                                if (strItem != String.Empty)
                                    set.Add(strItem);
                            }
                            if (m_arrFilteredItems.Count > 0)
                            {
                                foreach (ListViewItem lvi in m_arrFilteredItems)
                                {
                                    string strItem = String.Empty;
                                    if (m_idxFilterBtnColumn == 0)
                                        strItem = lvi.Text;
                                    else
                                        strItem = lvi.SubItems[m_idxFilterBtnColumn].Text;

                                    if (strItem != String.Empty)
                                        set.Add(strItem);
                                }
                            }

                            // remove character field identifier
                            set.Remove("-");

                            // add menu items
                            if (set.Count > 0)
                            {
                                // A menu item whose text is "-" is shown as a separator, which is
                                // why a cell holding only "-" is dropped from the value set above.
                                if (m_ContextMenu.MenuItems.Count > 0)
                                    m_ContextMenu.MenuItems.Add("-");

                                // move content to sortable list
                                List<string> rgstr = new List<string>();
                                rgstr.AddRange(set);
                                // List<string>.Sort uses the default, culture-sensitive string
                                // comparer, and the menu entries appear in that order.
                                rgstr.Sort();

                                foreach (string str in rgstr)
                                {
                                    MenuItem item;

                                    item = new MenuItem(str);
                                    // Value entries share MenuItemClick with the fixed entries.
                                    // They match none of the fixed fields, so its last branch
                                    // copies their text into the column's filter.
                                    item.Click += new EventHandler(MenuItemClick);
                                    m_ContextMenu.MenuItems.Add(item);
                                }

                                // clean up
                                rgstr.Clear();
                            }
                        }

                        // Show is modal and returns only when the menu closes.
                        // LeftRightAlignment.Left places the menu to the left of the point.
                        if (m_ContextMenu.MenuItems.Count > 0)
                            m_ContextMenu.Show(this, m_menuButtonPoint, LeftRightAlignment.Left);

                        // clean up
                        if (m_ctrlHeader.Buttons.ContainsKey(m_idxFilterBtnColumn))
                        {
                            // Clears the pressed look and repaints the header at once.
                            m_ctrlHeader.Buttons[m_idxFilterBtnColumn].bLockUnPress = false;
                            m_ctrlHeader.Buttons[m_idxFilterBtnColumn].bPressed = false;

                            InvalidateRect(m_ctrlHeader.Handle, IntPtr.Zero, 0);
                            UpdateWindow(m_ctrlHeader.Handle);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Custom draw handling

        /// <summary>
        /// Raised for each subitem drawn in Details view. DrawDefault starts out false, so a
        /// handler that leaves it unset takes over painting that cell, because native drawing is
        /// then skipped.
        /// </summary>
        public event DrawListViewSubItemEventHandler SampleDrawSubItem;

        /// <summary>
        /// Answers the list's own custom-draw stages and returns the flags that WndProc stores in
        /// msg.Result.
        /// </summary>
        private W32_CDRF OnListViewCustomDraw(NMLVCUSTOMDRAW nmlvCustomDraw)
        {
            switch (nmlvCustomDraw.nmcd.dwDrawStage)
            {
                // first check the styles
                case (int)W32_CDDS.CDDS_PREPAINT:
                    // In other views no per-item notifications are requested, so both the shading
                    // and SampleDrawSubItem apply only to Details view.
                    if (this.View == View.Details)
                        return W32_CDRF.CDRF_NOTIFYITEMDRAW;

                    break;

                // prepaint each item's subitem
                case (int)W32_CDDS.CDDS_ITEMPREPAINT:
                    // At the item stage, the same notify flag asks for the subitem stage below; in
                    // the Win32 headers the item and subitem notify flags share one value.
                    return W32_CDRF.CDRF_NOTIFYITEMDRAW;

                // all listed items are painted here
                case (int)(W32_CDDS.CDDS_ITEM + (int)W32_CDDS.CDDS_SUBITEM + (int)W32_CDDS.CDDS_PREPAINT):
                    {
                        // dwItemSpec is the row index. A row at or beyond Items.Count falls
                        // through to the default result.
                        int iItem = (int)nmlvCustomDraw.nmcd.dwItemSpec;
                        if (iItem >= this.Items.Count)
                            break;

                        int iSubItem = nmlvCustomDraw.iSubItem;
                        ListViewItem lvi = this.Items[iItem];

                        // Subitem indices outside the row's cells get default drawing.
                        if (iSubItem < 0 || iSubItem >= lvi.SubItems.Count)
                            return W32_CDRF.CDRF_DODEFAULT;

                        // shading
                        if (iSubItem == 0)
                        {
                            // Shading works by setting BackColor on the item or subitem itself.
                            // The sort column gets m_colorShade and every other column gets the
                            // list's BackColor, so the colours follow the sort column on each
                            // redraw.
                            if (m_bShaded)
                                lvi.BackColor = (iSubItem == m_idxSortColumn) ? m_colorShade : this.BackColor;
                        }
                        else if (iSubItem < lvi.SubItems.Count && lvi.SubItems[iSubItem] != null)
                        {
                            if (m_bShaded)
                                lvi.SubItems[iSubItem].BackColor = (iSubItem == m_idxSortColumn) ? m_colorShade : this.BackColor;
                        }

                        if (SampleDrawSubItem != null && lvi.SubItems[iSubItem] != null)
                        {
                            // A Graphics is made on the draw context for the event and disposed
                            // once the handler returns; the item state passed is always Default.
                            Graphics g = Graphics.FromHdc(nmlvCustomDraw.nmcd.hdc);
                            if (g != null)
                            {
                                // get information about the issued draw task
                                ListViewItem.ListViewSubItem subitem = lvi.SubItems[iSubItem];
                                ListViewItemStates state = ListViewItemStates.Default;

                                // build the event argument
                                DrawListViewSubItemEventArgs ev = new DrawListViewSubItemEventArgs(g, subitem.Bounds, lvi,
                                    subitem, iItem, iSubItem, this.Columns[iSubItem], state);

                                // invoke the event
                                SampleDrawSubItem(this, ev);
                                g.Dispose();

                                // only applier pre/post fix behaviours when user didn't already handle everything
                                if (ev.DrawDefault == false)
                                    return W32_CDRF.CDRF_SKIPDEFAULT;
                            }
                        }
                        return W32_CDRF.CDRF_DODEFAULT;
                    }
            }

            return W32_CDRF.CDRF_DODEFAULT;
        }

        /// <summary>
        /// When the header is filtered, this method paints each header item itself, with the title
        /// and optional sort arrow in the upper half and the filter text and a button in the lower
        /// half. An unfiltered header is drawn natively.
        /// </summary>
        private W32_CDRF OnHeaderCustomDraw(NMCUSTOMDRAW nmCustomDraw)
        {
            if (!m_bHeaderFiltered)
                return W32_CDRF.CDRF_DODEFAULT;

            switch (nmCustomDraw.dwDrawStage)
            {
                case (int)W32_CDDS.CDDS_PREPAINT:
                    // Asks for a call per header item plus a post-paint call, which is answered
                    // with the default.
                    return W32_CDRF.CDRF_NOTIFYITEMDRAW | W32_CDRF.CDRF_NOTIFYPOSTPAINT;

                case (int)W32_CDDS.CDDS_ITEMPREPAINT:
                    W32_CDRF result = W32_CDRF.CDRF_DODEFAULT;

                    int iItem = (int)nmCustomDraw.dwItemSpec;
                    // An item beyond the known column names is left to native drawing.
                    if (iItem < m_ctrlHeader.ColumnNames.Count)
                    {
                        Rectangle rc = m_ctrlHeader.RectInfo[iItem];
                        String strColumnTitle = m_ctrlHeader.ColumnNames[iItem];
                        string strFilter = m_ctrlHeader.FilterCollection[iItem];

                        HorizontalAlignment align = m_ctrlHeader.Alignment[iItem];

                        // The native RECT edges become a Rectangle whose width is right minus left
                        // and whose height is bottom minus top.
                        Rectangle rcItem = new Rectangle(nmCustomDraw.rc.left, nmCustomDraw.rc.top, nmCustomDraw.rc.right - nmCustomDraw.rc.left, nmCustomDraw.rc.bottom - nmCustomDraw.rc.top);

                        Graphics g = Graphics.FromHdc(nmCustomDraw.hdc);
                        // The font comes from the header's device context, so the title matches
                        // the native header font; it is disposed at the end of this stage.
                        Font f = Font.FromHdc(nmCustomDraw.hdc);

                        Color colorButtonFace = Color.FromKnownColor(KnownColor.ButtonFace);
                        Color colorWindow = Color.FromKnownColor(KnownColor.Window);
                        Color colorWindowText = Color.FromKnownColor(KnownColor.WindowText);
                        Color colorGrayText = Color.FromKnownColor(KnownColor.GrayText);

                        Color colorControlDark = Color.FromKnownColor(KnownColor.ControlDark);
                        Color colorControlLight = Color.FromKnownColor(KnownColor.ControlLight);
                        Color colorControlLightLight = Color.FromKnownColor(KnownColor.ControlLightLight);
                        Color colorControlDarkDark = Color.FromKnownColor(KnownColor.ControlDarkDark);

                        // draw background
                        g.FillRectangle(new SolidBrush(colorWindow), rcItem);

                        // draw bottom line
                        g.DrawLine(new Pen(colorControlLight, 1), rcItem.Left, rcItem.Top + rcItem.Height / 2, rcItem.Right - 1, rcItem.Top + rcItem.Height / 2);

                        // draw borders
                        g.DrawLine(new Pen(colorControlLight, 1), rcItem.Left, rcItem.Top, rcItem.Left, rcItem.Bottom - 2);
                        // Light top and left edges with dark right and bottom edges give a raised
                        // look. The mid-height line drawn above splits the title half from the
                        // filter half.
                        g.DrawLine(new Pen(colorControlLight, 1), rcItem.Left, rcItem.Top, rcItem.Right - 1, rcItem.Top);
                        g.DrawLine(new Pen(colorControlDark, 1), rcItem.Right - 1, rcItem.Top, rcItem.Right - 1, rcItem.Bottom - 2);
                        g.DrawLine(new Pen(colorControlDark, 1), rcItem.Left + 1, rcItem.Bottom - 2, rcItem.Right - 1, rcItem.Bottom - 2);

                        // draw potential sort symbol and column header
                        if (iItem == m_idxSortColumn && m_bDrawSortImage)
                        {
                            // center image on the square separation line
                            int x = rcItem.Left + rcItem.Width / 2 - 1;
                            // Example: a rcItem.Left of 100, a Width of 80 and an arrow 8 pixels
                            // wide give x = 100 + 40 - 1 - 4 = 135, with y at the item's top. The
                            // ascending bitmap's width is used for both arrows.
                            int y = rcItem.Top;

                            if (m_bmpAscent != null)
                                x -= m_bmpAscent.Width / 2;

                            if (m_bSortAscending)
                            {
                                if (m_bmpAscent != null)
                                    g.DrawImage(m_bmpAscent, x, y);
                            }
                            else
                            {
                                if (m_bmpDescent != null)
                                    g.DrawImage(m_bmpDescent, x, y);
                            }
                        }

                        // header column name
                        StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                        // The title is centred vertically and aligned horizontally by the column's
                        // alignment, inside the upper half with 2 pixels of inset on each side.
                        format.LineAlignment = StringAlignment.Center;
                        switch (align)
                        {
                            case HorizontalAlignment.Left:
                                format.Alignment = StringAlignment.Near;
                                break;

                            case HorizontalAlignment.Center:
                                format.Alignment = StringAlignment.Center;
                                break;

                            case HorizontalAlignment.Right:
                                format.Alignment = StringAlignment.Far;
                                break;
                        }
                        // Example: an item at (100, 0) sized 80 by 40 gives a title rectangle of
                        // (102, 0, 76, 20).
                        RectangleF rcs = new RectangleF(rcItem.Left + 2, rcItem.Top, rcItem.Width - 4, rcItem.Height * 0.5f);
                        g.DrawString(strColumnTitle, f, new SolidBrush(colorWindowText), rcs, format);

                        // header filter
                        format.LineAlignment = StringAlignment.Near;
                        format.Alignment = StringAlignment.Near;
                        // The filter text takes the lower half, shifted 4 pixels right and
                        // narrowed by 20 to leave room for the button; the example gives (106, 20,
                        // 56, 20).
                        rcs.X += 4;
                        rcs.Y += rcs.Height;
                        rcs.Width -= 20;

                        // The filter text is drawn in a bold form of the header font, obtained
                        // from FontCacher for that descriptor.
                        Font fEdit = FontCacher.GetFont(new Renlelia.GUI.FontDescriptor(f) { Style = f.Style | FontStyle.Bold });
                        g.DrawString(strFilter, fEdit, new SolidBrush(colorWindowText), rcs, format);

                        // build and collect the button's rectangle
                        // reserve some right white space for button rendering

                        Rectangle rcButton = new Rectangle((int)rcs.Right - 2, (int)rcs.Top,
                            (rcItem.Right - (int)rcs.Right),
                            (int)rcs.Height - 3);

                        // The button runs from just before the filter text's right edge to the
                        // item's right edge. In the example it is at x 162 - 2 = 160 and y 20,
                        // with width 180 - 162 = 18 and height 20 - 3 = 17.
                        ListViewFilteredHeader.LVFColumnButton button = null;

                        // The header keeps one button per column index. It is created on the first
                        // paint, and later paints refresh its rectangle, so it follows column
                        // resizing.
                        if (m_ctrlHeader.Buttons.TryGetValue((int)nmCustomDraw.dwItemSpec, out button))
                        {
                            button.rcButton = rcButton;
                        }
                        else
                        {
                            m_ctrlHeader.Buttons.Add(iItem, new ListViewFilteredHeader.LVFColumnButton(rcButton));
                            m_ctrlHeader.Buttons.TryGetValue(iItem, out button);
                        }

                        // draw the button if any
                        if (button != null)
                        {
                            rcButton = button.rcButton;

                            // highlight pressed state
                            if (button.bPressed || button.bUnderMouse)
                            {
                                // A pressed button swaps the pens so the dark edges sit top-left
                                // and it looks sunken; a hovered button that is not pressed is
                                // drawn raised.
                                Pen penHighlight = null;
                                Pen penShadow = null;

                                if (button.bPressed)
                                {
                                    penHighlight = new Pen(colorControlDark, 1);
                                    penShadow = new Pen(colorControlLight, 1);
                                }
                                else
                                {
                                    penHighlight = new Pen(colorControlLight, 1);
                                    penShadow = new Pen(colorControlDark, 1);
                                }

                                g.DrawLine(penHighlight, rcButton.Left + 1, rcButton.Bottom - 1, rcButton.Left + 1, rcButton.Top + 1);
                                g.DrawLine(penHighlight, rcButton.Left + 1, rcButton.Top + 1, rcButton.Right - 1, rcButton.Top + 1);
                                g.DrawLine(penShadow, rcButton.Right - 1, rcButton.Top + 1, rcButton.Right - 1, rcButton.Bottom - 1);
                                g.DrawLine(penShadow, rcButton.Right - 1, rcButton.Bottom - 1, rcButton.Left + 1, rcButton.Bottom - 1);
                            }

                            if (this.SmallImageList != null)
                            {
                                // The filter glyph is drawn from the list's SmallImageList at the
                                // IMG_FILTER index, and only when an image list is set.
                                this.SmallImageList.Draw(g, rcButton.Left, rcButton.Top, (int)Pelvira.AplicationServices.McContext.Images.IMG_FILTER);
                            }
                        }

                        f.Dispose();

                        // SKIPDEFAULT keeps the native header from painting over this drawing;
                        // NEWFONT and NOTIFYPOSTPAINT are returned with it.
                        result = W32_CDRF.CDRF_NEWFONT | W32_CDRF.CDRF_SKIPDEFAULT | W32_CDRF.CDRF_NOTIFYPOSTPAINT;
                    }

                    return result;

                case (int)W32_CDDS.CDDS_POSTPAINT:
                    return W32_CDRF.CDRF_DODEFAULT;

                default:
                    return W32_CDRF.CDRF_DODEFAULT;
            }
        }

        #endregion

        #region Header notifications

        /// <summary>
        /// Handles the header's item clicks and filter edits that arrive through WM_NOTIFY.
        /// </summary>
        private void OnNotifyHeaderMessage(NMHEADER hdr)
        {
            switch (hdr.hdr.code)
            {
                // toggle sort order
                case (int)W32_HDN.HDN_ITEMCLICKW:
                case (int)W32_HDN.HDN_ITEMCLICKA:
                    // first sort click draws images
                    if (!m_bDrawSortImage)
                        m_bDrawSortImage = true;

                    // The clicked column becomes the sort column in both the header and this list.
                    // The order is read back from the header rather than set here, and the
                    // column's data type is captured before Sort runs through the
                    // ListViewItemSorter.
                    m_ctrlHeader.SortColumn = this.m_idxSortColumn = hdr.iItem;
                    this.m_bSortAscending = m_ctrlHeader.SortOrder;
                    this.m_typeSortData = m_ctrlHeader.DataType[m_idxSortColumn];
                    this.Sort();
                    break;

                // test for new text
                case (int)W32_HDN.HDN_FILTERCHANGE:
                    // A negative item index clears every active filter. Otherwise only the edited
                    // column's filter is rebuilt, and only while the header is filtered.
                    // FilterUpdate runs in both cases.
                    if (hdr.iItem < 0)
                        m_arrActiveFilters.Clear();
                    else if (m_bHeaderFiltered)
                        this.FilterBuild(hdr.iItem);

                    this.FilterUpdate();
                    break;
            }
        }

        #endregion

        /*****************************************************************************
         * filter handling
         ****************************************************************************/

        #region LVFFilter

        ArrayList m_arrActiveFilters = new ArrayList();
        /// <summary>
        /// m_arrActiveFilters holds at most one parsed filter per column, because FilterBuild
        /// removes the old one before adding. Hidden items are kept here, outside Items, so they
        /// can be restored later.
        /// </summary>
        ArrayList m_arrFilteredItems = new ArrayList();

        /// <summary>
        /// Parsed form of one column's filter text: the column index, the comparison operator, how
        /// cells are compared, and the operand with any operator prefix removed.
        /// </summary>
        internal struct LVFFilter
        {
            internal int Column;
            internal LVFCompareMode CompareMode;
            internal LVFDataType DataType;
            internal String Text;
        }

        #endregion

        #region filter building, checking, and accounting

        /// <summary>
        /// Replaces the parsed filter for one column with one built from the header's current text;
        /// blank text leaves the column unfiltered. A leading '=', '!', '&gt;', '&gt;=', '&lt;' or
        /// '&lt;=' sets the operator and is stripped, and any other text tests equality on the
        /// whole string. Examples: "&gt;=10" gives GreaterEqual with "10", "!abc" gives NotEqual
        /// with "abc", and "abc" gives Equal with "abc".
        /// </summary>
        void FilterBuild(int idxColumn)
        {
            // remove a previous filter on the provided column
            foreach (LVFFilter filter in m_arrActiveFilters)
            {
                if (filter.Column == idxColumn)
                {
                    // The loop must stop right after Remove, because going on with an ArrayList
                    // enumeration after the list changes throws. Remove matches by field values,
                    // which finds only this filter because a column has at most one.
                    m_arrActiveFilters.Remove(filter);
                    break;
                }
            }

            // get current header filter text
            string strFilter = m_ctrlHeader.FilterCollection[idxColumn].Trim();

            // skip if no filter text
            if (strFilter.Length > 0)
            {
                LVFFilter filter = new LVFFilter();
                filter.Column = idxColumn;
                filter.Text = strFilter;

                filter.CompareMode = LVFCompareMode.Equal;
                filter.DataType = m_ctrlHeader.DataType[idxColumn];

                // Only the start of the trimmed text is checked, and the rest is not trimmed
                // again, so "> 5" keeps its leading space in the operand.
                switch (strFilter[0])
                {
                    case '=':
                        filter.Text = strFilter.Remove(0, 1);
                        break;

                    case '!':
                        filter.CompareMode = LVFCompareMode.NotEqual;
                        filter.Text = strFilter.Remove(0, 1);
                        break;

                    case '>':
                        if (strFilter.Length > 1 && strFilter[1] == '=')
                        {
                            filter.CompareMode = LVFCompareMode.GreaterEqual;
                            filter.Text = strFilter.Remove(0, 2);
                        }
                        else
                        {
                            filter.CompareMode = LVFCompareMode.Greater;
                            filter.Text = strFilter.Remove(0, 1);
                        }
                        break;

                    case '<':
                        if (strFilter.Length > 1 && strFilter[1] == '=')
                        {
                            filter.CompareMode = LVFCompareMode.LessEqual;
                            filter.Text = strFilter.Remove(0, 2);
                        }
                        else
                        {
                            filter.CompareMode = LVFCompareMode.Less;
                            filter.Text = strFilter.Remove(0, 1);
                        }
                        break;
                }

                m_arrActiveFilters.Add(filter);
            }
        }

        /// <summary>
        /// Tests one item against one filter. CompareData compares the cell text with the operand
        /// in prefix mode, and the sign of the result is checked against the operator. With
        /// IgnoreCase on, both sides are lowercased first. In String mode Equal is a prefix match:
        /// cell "Apple" against "App" compares "App" with "App" and passes. An empty operand, as
        /// from "=" alone, matches every cell.
        /// </summary>
        bool FilterCheck(ListViewItem lvi, LVFFilter filter)
        {
            int iComp = m_bFilterCaseIgnore ?
                CompareData(this.ItemText(lvi, filter.Column).ToLower(), filter.Text.ToLower(), filter.DataType, true)
                : CompareData(this.ItemText(lvi, filter.Column), filter.Text, filter.DataType, true);

            switch (filter.CompareMode)
            {
                case LVFCompareMode.Equal:
                    return iComp == 0;

                case LVFCompareMode.NotEqual:
                    return iComp != 0;

                case LVFCompareMode.Greater:
                    return iComp > 0;

                case LVFCompareMode.GreaterEqual:
                    return iComp >= 0;

                case LVFCompareMode.Less:
                    return iComp < 0;

                case LVFCompareMode.LessEqual:
                    return iComp <= 0;
            }

            // An operator not listed above falls back to equality.
            return iComp == 0;
        }

        /// <summary>
        /// Drops all filters and shows every hidden item again. When no filter is active it returns
        /// at once, leaving the filter texts and indices as they are. It sets the remembered
        /// filter-button column and this list's sort column index to 0; the header's own sort
        /// column is not changed.
        /// </summary>
        public void FilterClear()
        {
            if (m_arrActiveFilters.Count == 0)
                return;

            // release active filter list
            m_arrActiveFilters.Clear();

            // set filter btn and sort column to name
            m_idxFilterBtnColumn = 0;
            m_idxSortColumn = 0;

            // erase filter entries
            for (int i = 0; i < m_ctrlHeader.FilterCollection.Count; ++i)
                if (m_ctrlHeader.FilterCollection[i].Length > 0)
                    m_ctrlHeader.FilterCollection[i] = String.Empty;

            // place all items in active collection and empty filtered collection
            FilterUpdate();
        }

        /// <summary>
        /// Moves items between the visible Items and the hidden list so that the items passing
        /// every active filter are the ones shown. It runs between BeginUpdate and EndUpdate.
        /// Example with a Name filter of "&gt;=M": with "Alpha" and "Zulu" visible and "Mike"
        /// hidden, Alpha is hidden, Mike comes back and Zulu stays.
        /// </summary>
        public void FilterUpdate()
        {
            this.BeginUpdate();
            bool bResort = false;

            // filter only if active filters exist
            if (m_arrActiveFilters.Count != 0)
            {
                // check active items for match
                ListViewItem lvi = null;
                ArrayList arrRemoved = new ArrayList();

                // In the visible pass, an item failing any filter is removed and the index is
                // stepped back, because RemoveAt shifts the next item into the same slot.
                for (int i = 0; i < this.Items.Count; ++i)
                {
                    lvi = this.Items[i];
                    foreach (LVFFilter filter in m_arrActiveFilters)
                    {
                        if (!FilterCheck(lvi, filter))
                        {
                            // add to removal list if not
                            arrRemoved.Add(lvi);

                            // remove from active view
                            this.Items.RemoveAt(i--);
                            bResort = true;
                            break;
                        }
                    }
                }

                // check filtered items for any gone available
                for (int i = 0; i < m_arrFilteredItems.Count; ++i)
                {
                    // In the hidden pass, an item that passes all filters goes back into Items.
                    // Items removed in the visible pass join the hidden list only afterwards, so
                    // this call does not check them again.
                    lvi = (ListViewItem)m_arrFilteredItems[i];
                    bool bAllAvailable = true; // assume acceptance of item

                    foreach (LVFFilter filter in m_arrActiveFilters)
                    {
                        if (!FilterCheck(lvi, filter))
                        {
                            bAllAvailable = false;
                            break;
                        }
                    }

                    // unfiltered update
                    if (bAllAvailable)
                    {
                        this.Items.Add(lvi);
                        m_arrFilteredItems.RemoveAt(i--);
                        bResort = true;
                    }
                }

                // add any new to the filtered list
                m_arrFilteredItems.AddRange(arrRemoved);
                arrRemoved.Clear();
            }
            // reactivate all
            else
            {
                // With no active filters every hidden item is restored, and a resort is needed
                // only if something came back.
                bResort = (m_arrFilteredItems.Count > 0);

                foreach (ListViewItem lvi in m_arrFilteredItems)
                {
                    this.Items.Add(lvi);
                }
                m_arrFilteredItems.Clear();
            }

            // Sorting runs only when membership changed, through the ListViewItemSorter set in
            // InitializeComponent.
            if (bResort)
                this.Sort();

            this.EndUpdate();
        }

        #endregion

        #region context menu support

        /// <summary>
        /// Entries of the filter-button popup; the data-type and alignment entries form radio
        /// groups under their submenus, and each click ends in MenuItemClick.
        /// </summary>
        private MenuItem m_menu_Datype = new MenuItem(CalvoNia.Properties.Resources.IDS_DATA_TYPE);
        private MenuItem m_menu_Align = new MenuItem(CalvoNia.Properties.Resources.IDS_ALIGNMENT);
        private MenuItem m_menu_ClearFilter = new MenuItem(CalvoNia.Properties.Resources.IDS_CLEAR_FILTER);
        private MenuItem m_menu_IgnoreCase = new MenuItem(CalvoNia.Properties.Resources.IDS_IGNORE_CASE);
        private MenuItem m_menu_StringFilter = new MenuItem(CalvoNia.Properties.Resources.IDS_STRING);
        private MenuItem m_menu_NumberFilter = new MenuItem(CalvoNia.Properties.Resources.IDS_FIGURE);
        private MenuItem m_menu_DateFilter = new MenuItem(CalvoNia.Properties.Resources.IDS_DATE);
        private MenuItem m_menu_AlignLeft = new MenuItem(CalvoNia.Properties.Resources.IDS_AT_LEFT);
        private MenuItem m_menu_AlignRight = new MenuItem(CalvoNia.Properties.Resources.IDS_AT_RIGHT);
        private MenuItem m_menu_AlignCenter = new MenuItem(CalvoNia.Properties.Resources.IDS_AT_CENTER);
        private ContextMenu m_ContextMenu = new ContextMenu();
        /// <summary>
        /// Popup position taken from the last filter-button notification.
        /// </summary>
        private Point m_menuButtonPoint = new Point();

        /// <summary>
        /// Applies a menu choice to the column in m_idxFilterBtnColumn, then rebuilds that column's
        /// filter and reruns FilterUpdate, because clearing the text, toggling case or changing the
        /// data type can change which items pass. A picked value becomes the filter text as if
        /// typed. A value starting with '=', '!', '&lt;' or '&gt;' is therefore read as an operator
        /// by FilterBuild.
        /// </summary>
        void MenuItemClick(object sender, EventArgs args)
        {
            if (sender == m_menu_ClearFilter)
            {
                m_ctrlHeader.FilterCollection[m_idxFilterBtnColumn] = String.Empty;
            }
            else if (sender == m_menu_IgnoreCase)
            {
                // The case flag applies to every column, because FilterCheck reads it for each
                // filter. Rebuilding only the clicked column is enough, since a parsed filter does
                // not store case.
                m_bFilterCaseIgnore = !m_bFilterCaseIgnore;
            }
            else if (sender == m_menu_StringFilter)
            {
                m_ctrlHeader.DataType[m_idxFilterBtnColumn] = LVFDataType.String;
            }
            else if (sender == m_menu_NumberFilter)
            {
                m_ctrlHeader.DataType[m_idxFilterBtnColumn] = LVFDataType.Number;
            }
            else if (sender == m_menu_DateFilter)
            {
                m_ctrlHeader.DataType[m_idxFilterBtnColumn] = LVFDataType.Date;
            }
            else if (sender == m_menu_AlignLeft)
            {
                m_ctrlHeader.Alignment[m_idxFilterBtnColumn] = HorizontalAlignment.Left;
            }
            else if (sender == m_menu_AlignRight)
            {
                m_ctrlHeader.Alignment[m_idxFilterBtnColumn] = HorizontalAlignment.Right;
            }
            else if (sender == m_menu_AlignCenter)
            {
                m_ctrlHeader.Alignment[m_idxFilterBtnColumn] = HorizontalAlignment.Center;
            }
            else if (sender is MenuItem)
            {
                m_ctrlHeader.FilterCollection[m_idxFilterBtnColumn] = ((MenuItem)sender).Text;
            }
            else
            {
                // A sender that is not a menu item ends here without touching the filters.
                return;
            }

            // rebuild the filters and update the display
            this.FilterBuild(m_idxFilterBtnColumn);
            this.FilterUpdate();

            this.Focus();

            // Alignment changes only affect painting, not membership, so those entries also force
            // a repaint.
            if (((MenuItem)sender).Parent == m_menu_Align)
                this.Invalidate();
        }

        /// <summary>
        /// Runs as the context menu opens and syncs the radio checks with the clicked column's data
        /// type and alignment. A value that matches no case falls to the String or Left default.
        /// The checked entry of each group is disabled, so clicking the current choice cannot start
        /// a rebuild.
        /// </summary>
        private void ContextMenuPopup(object sender, EventArgs args)
        {
            switch (m_ctrlHeader.DataType[m_idxFilterBtnColumn])
            {
                case LVFDataType.Date:
                    m_menu_StringFilter.Checked = false;
                    m_menu_NumberFilter.Checked = false;
                    m_menu_DateFilter.Checked = true;
                    break;

                case LVFDataType.Number:
                    m_menu_StringFilter.Checked = false;
                    m_menu_NumberFilter.Checked = true;
                    m_menu_DateFilter.Checked = false;
                    break;

                default:
                    m_menu_StringFilter.Checked = true;
                    m_menu_NumberFilter.Checked = false;
                    m_menu_DateFilter.Checked = false;
                    break;
            }

            // only uncheck checked items
            m_menu_StringFilter.Enabled = !m_menu_StringFilter.Checked;
            m_menu_NumberFilter.Enabled = !m_menu_NumberFilter.Checked;
            m_menu_DateFilter.Enabled = !m_menu_DateFilter.Checked;

            switch (m_ctrlHeader.Alignment[m_idxFilterBtnColumn])
            {
                case HorizontalAlignment.Center:
                    m_menu_AlignLeft.Checked = false;
                    m_menu_AlignRight.Checked = false;
                    m_menu_AlignCenter.Checked = true;
                    break;

                case HorizontalAlignment.Right:
                    m_menu_AlignLeft.Checked = false;
                    m_menu_AlignRight.Checked = true;
                    m_menu_AlignCenter.Checked = false;
                    break;

                default:
                    m_menu_AlignLeft.Checked = true;
                    m_menu_AlignRight.Checked = false;
                    m_menu_AlignCenter.Checked = false;
                    break;
            }

            // only uncheck checked items
            m_menu_AlignLeft.Enabled = !m_menu_AlignLeft.Checked;
            m_menu_AlignRight.Enabled = !m_menu_AlignRight.Checked;
            m_menu_AlignCenter.Enabled = !m_menu_AlignCenter.Checked;
            // The case entry mirrors the one global flag, not a per-column setting.
            m_menu_IgnoreCase.Checked = m_bFilterCaseIgnore;
        }

        #endregion

        #region designer-generated code

        /// <summary>
        /// Sets Details view and installs ListViewFilterComparer as the sorter that every Sort call
        /// here uses. It then wires the submenus: Index fixes each entry's position, and RadioCheck
        /// draws the group checks as radio marks. Each leaf entry, clear-filter and ignore-case
        /// send Click to MenuItemClick, and the Popup handler syncs the checks before each show.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ListViewFiltered";
            View = View.Details;
            ListViewItemSorter = new ListViewFilterComparer(this);

            m_menu_Datype.Index = 0;
            m_menu_Datype.MenuItems.AddRange(new MenuItem[] { m_menu_StringFilter, m_menu_NumberFilter, m_menu_DateFilter });

            m_menu_Align.Index = 1;
            m_menu_Align.MenuItems.AddRange(new MenuItem[] { m_menu_AlignLeft, m_menu_AlignRight, m_menu_AlignCenter });

            m_menu_ClearFilter.Index = 2;
            m_menu_ClearFilter.Click += new EventHandler(this.MenuItemClick);

            m_menu_IgnoreCase.Index = 3;
            m_menu_IgnoreCase.Click += new EventHandler(this.MenuItemClick);

            m_menu_StringFilter.Index = 0;
            m_menu_StringFilter.RadioCheck = true;
            m_menu_StringFilter.Click += new EventHandler(this.MenuItemClick);

            m_menu_NumberFilter.Index = 1;
            m_menu_NumberFilter.RadioCheck = true;
            m_menu_NumberFilter.Click += new EventHandler(this.MenuItemClick);

            m_menu_DateFilter.Index = 2;
            m_menu_DateFilter.RadioCheck = true;
            m_menu_DateFilter.Click += new EventHandler(this.MenuItemClick);

            m_menu_AlignLeft.Index = 0;
            m_menu_AlignLeft.RadioCheck = true;
            m_menu_AlignLeft.Click += new EventHandler(this.MenuItemClick);

            m_menu_AlignRight.Index = 1;
            m_menu_AlignRight.RadioCheck = true;
            m_menu_AlignRight.Click += new EventHandler(this.MenuItemClick);

            m_menu_AlignCenter.Index = 2;
            m_menu_AlignCenter.RadioCheck = true;
            m_menu_AlignCenter.Click += new EventHandler(this.MenuItemClick);

            m_ContextMenu.Popup += new EventHandler(this.ContextMenuPopup);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Null until the handle is created, null again after it is destroyed, and null when the
        /// native header could not be wrapped.
        /// </summary>
        [Browsable(false), Description("The ListViewFilteredHeader instance for access to the Names, Sizes, DataType, and Filter entries by column.")]
        public ListViewFilteredHeader Header
        {
            get { return m_ctrlHeader; }
        }

        /// <summary>
        /// Updated only when a header click sets the sort column, not by the SortColumn property.
        /// </summary>
        [Browsable(false), Description("The LVFDataType associated with the current column that is being sorted.")]
        public LVFDataType SortType
        {
            get { return m_typeSortData; }
        }

        /// <summary>
        /// The value is kept even without a header and is handed to the header when it is created.
        /// Refresh repaints so the owner-drawn header appears or disappears.
        /// </summary>
        [Category("Behavior")]
        [Description("In Details mode, the header will display filter controls.")]
        [DefaultValue(false)]
        public bool Filtered
        {
            get { return m_bHeaderFiltered; }
            set
            {
                if (m_bHeaderFiltered != value)
                {
                    m_bHeaderFiltered = value;

                    if (m_ctrlHeader != null) m_ctrlHeader.Filtered = m_bHeaderFiltered;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// A change reruns FilterUpdate directly. The parsed filters need no rebuild, because
        /// FilterCheck reads the flag on every comparison.
        /// </summary>
        [Category("Behavior")]
        [Description("Treat filter strings case-insensitive for comparison.")]
        [DefaultValue(false)]
        public bool IgnoreCase
        {
            get { return m_bFilterCaseIgnore; }
            set
            {
                if (m_bFilterCaseIgnore != value)
                {
                    m_bFilterCaseIgnore = value;
                    this.FilterUpdate();
                }
            }
        }

        #region Appearance

        Color m_colorShade = Color.WhiteSmoke; // color of the shaded sort column, if enabled
        bool m_bShaded = true;

        /// <summary>
        /// Shading is painted in WndProc on background erase and by OnListViewCustomDraw for each
        /// subitem, in Details view only.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("In Details mode, the sorted column will be shaded.")]
        public bool Shaded
        {
            get { return m_bShaded; }
            set
            {
                if (m_bShaded != value)
                {
                    m_bShaded = value;
                    Refresh();
                }
            }
        }

        [Category("Appearance")]
        [Description("Color of the shaded column in details mode")]
        public Color ShadeColor
        {
            get { return m_colorShade; }
            // Refresh runs on every assignment, even when the colour is unchanged.
            set { m_colorShade = value; Refresh(); }
        }

        #endregion

        /// <summary>
        /// A new index is applied only when it is below the column count and the header exists;
        /// otherwise the assignment is ignored. In Details view the list is resorted at once.
        /// </summary>
        [Category("Behavior")]
        [Description("The sorted column when in details mode.")]
        [DefaultValue(0)]
        public int SortColumn
        {
            get { return m_idxSortColumn; }
            set
            {
                if (m_idxSortColumn != value)
                {
                    if (value < this.Columns.Count)
                    {
                        if (m_ctrlHeader != null)
                        {
                            m_idxSortColumn = m_ctrlHeader.SortColumn = value;
                            if (View == View.Details) this.Sort();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while there is no header. True means ascending, and the value is pushed to the
        /// header before the resort.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Browsable(false), Description("The order of the current sort. True is ascending.")]
        public bool SortOrder
        {
            get { return m_bSortAscending; }
            set
            {
                if (m_bSortAscending != value && m_ctrlHeader != null)
                {
                    m_bSortAscending = m_ctrlHeader.SortOrder = value;
                    if (View == View.Details) this.Sort();
                }
            }
        }

        #endregion

        #region static conversion methods


        /// <summary>
        /// Converts the current value of property to a string using the default type converter
        /// </summary>
        /// <param name="property">Property to retrieve value from using default object.</param>
        /// <returns>String of the current value for the property.</returns>
        public static String ConvertToString(PropertyDescriptor property)
        {
            // The property is read with a null component instance. Every failure, a converter
            // exception included, yields an empty string rather than an error.
            String str = String.Empty;

            // validate parameter
            if (property == null)
                return str;

            // use null object value
            object obj = property.GetValue(null);
            if (obj == null)
                return str;

            // check that the converter is valid
            if (property.Converter == null)
                return str;

            // attempt to convert the value to a string and return the result
            if (property.Converter.CanConvertTo(typeof(System.String)))
            {
                try
                {
                    str = (System.String)property.Converter.ConvertTo(obj, typeof(System.String));
                }
                catch (Exception)
                {
                    // conversion error, return an empty string
                }
            }

            return str;
        }


        /// <summary>
        /// Converts the provided value object into a string using the associated converter.
        /// </summary>
        /// <param name="value">Object to access and convert to string format using the associated converter.</param>
        /// <param name="Converter">The TypeConverter used to transform the value object into a string.</param>
        /// <returns>String version of the provided value.</returns>
        public static String ConvertToString(Object value, TypeConverter Converter)
        {
            // Returns an empty string when either argument is null, when the converter cannot
            // produce a string, or when the conversion throws.
            String str = String.Empty;

            // validate parameters and attempt conversion
            if (value != null && Converter != null)
            {
                if (Converter.CanConvertTo(typeof(System.String)))
                {
                    try
                    {
                        str = (System.String)Converter.ConvertTo(value, typeof(System.String));
                    }
                    catch (Exception)
                    {
                        // conversion error, return an empty string
                    }
                }
            }

            return str;
        }

        #endregion

        #region Comparison support

        /// <summary>
        /// Scratch values of the latest CompareData call; every Number or Date comparison
        /// overwrites them.
        /// </summary>
        float m_filterCmpFloat1 = float.MaxValue;
        float m_filterCmpFloat2 = float.MaxValue;
        DateTime m_filterCmpDate1 = DateTime.MaxValue;
        DateTime m_filterCmpDate2 = DateTime.MaxValue;
        /// <summary>
        /// Gives the item's Text for column 0, the subitem's text when that subitem exists, and
        /// otherwise an empty string, so a missing cell compares as empty text.
        /// </summary>
        internal string ItemText(ListViewItem lvi, int idxColumn)
        {
            if (lvi != null)
            {
                if (idxColumn == 0)
                    return lvi.Text;

                else if (idxColumn < lvi.SubItems.Count && lvi.SubItems[idxColumn] != null)
                    return lvi.SubItems[idxColumn].Text;
            }

            return String.Empty;
        }
        /// <summary>
        /// Returns a negative, zero or positive result like CompareTo, choosing the comparison by
        /// data type; an unknown type compares as equal. With bSize set, a longer first string is
        /// cut to the second's length, which makes String comparison a prefix test: "Banana"
        /// against "Apple" compares "Banan" with "Apple". String comparison is culture-sensitive.
        /// </summary>
        internal int CompareData(String s1, String s2, LVFDataType datatype, bool bSize)
        {
            switch (datatype)
            {
                case LVFDataType.String:
                    // maybe use the smallest string for comparison
                    if (bSize && s1.Length > s2.Length)
                        return s1.Substring(0, s2.Length).CompareTo(s2);
                    else
                        return s1.CompareTo(s2);


                // Text that fails to parse becomes float.MaxValue, so non-numbers compare equal to
                // each other and greater than every number; a cell "n/a" passes a ">5" filter.
                // Parsing follows the current culture.
                case LVFDataType.Number:
                    try { m_filterCmpFloat1 = float.Parse(s1); }
                    catch { m_filterCmpFloat1 = float.MaxValue; }
                    try { m_filterCmpFloat2 = float.Parse(s2); }
                    catch { m_filterCmpFloat2 = float.MaxValue; }
                    return m_filterCmpFloat1.CompareTo(m_filterCmpFloat2);


                // Dates follow the same rule with DateTime.MaxValue, parsed with the current
                // culture's formats.
                case LVFDataType.Date:
                    try { m_filterCmpDate1 = DateTime.Parse(s1); }
                    catch { m_filterCmpDate1 = DateTime.MaxValue; }
                    try { m_filterCmpDate2 = DateTime.Parse(s2); }
                    catch { m_filterCmpDate2 = DateTime.MaxValue; }
                    return DateTime.Compare(m_filterCmpDate1, m_filterCmpDate2);
            }
            return 0;
        }

        #endregion

        /*****************************************************************************
         * ListView display control
         ****************************************************************************/

        #region control positioning support

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // When the control has a parent and is anchored right or bottom, its size is
            // recomputed to reach the parent's client edge, less the control's margin. Example: a
            // parent client width of 500, an x of 10 and a Margin.Right of 3 give a width of 487.
            // Without a parent the request passes through unchanged.
            if (Parent != null)
            {
                Rectangle rcParent = Parent.ClientRectangle;
                Rectangle rcDesired = new Rectangle(x, y, width, height);

                if ((this.Anchor & AnchorStyles.Right) != 0)
                    rcDesired.Width = rcParent.Width - this.Margin.Right - x;
                if ((this.Anchor & AnchorStyles.Bottom) != 0)
                    rcDesired.Height = rcParent.Height - this.Margin.Bottom - y;

                // BoundsSpecified.All is passed because the width or height may now differ from
                // what the caller asked for.
                base.SetBoundsCore(rcDesired.Left, rcDesired.Top, rcDesired.Width, rcDesired.Height, BoundsSpecified.All);
                return;
            }
            base.SetBoundsCore(x, y, width, height, specified);
            return;
        }

        #endregion
    }
}
