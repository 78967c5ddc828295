/*
 * Draws a tree of TableTreeNode rows as a table with a column header, its own scroll bars,
 * optional check boxes, hover highlight, search highlighting and column resizing by dragging
 * borders. The public Nodes collection is the child list of a hidden root node, and
 * RecalculateNodeBounds lays rows out from that root. OnPaint counts the visible rows to size the
 * scroll bars, then FireNodeDraw walks the expanded nodes and paints each row through OnDrawNode.
 * The mouse handlers share BorderGrabbed, CurrentBorder, NodeGrabbed and prevCell, and each starts
 * from HitTest. HitTest turns a point plus the scroll offsets into a row and a column using
 * Borders, the running right edges of the columns. Vertical scrolling counts rows, so a pixel
 * offset is VScrollbar.Value times itemHeight.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MyControls.TableTreeView
{
    [Docking(DockingBehavior.Ask)]
    public class TableTreeView : Control
    {
        #region Variables

        /// <summary>
        /// Row height in pixels. It is also the factor that turns the vertical scroll value, which
        /// counts rows, into pixels.
        /// </summary>
        private int itemHeight = 19;
        /// <summary>
        /// Horizontal step per tree level. It places the expander, the check box and the text of
        /// each row, and it narrows the first column.
        /// </summary>
        private int indent = 19;
        /// <summary>
        /// Upper bound on how many non-null cell strings MouseMoveBehaviour joins into one tooltip.
        /// </summary>
        private int maxToolTipTextRows = 7;

        private System.Windows.Forms.HScrollBar HScrollbar;
        private System.Windows.Forms.VScrollBar VScrollbar;
        /// <summary>
        /// Hidden parent of all top-level nodes. Its Nodes collection is exposed as Nodes, and
        /// layout by RecalculateNodeBounds starts here.
        /// </summary>
        private TableTreeNode UnvisibleNodesRoot;

        /// <summary>
        /// Gets or sets the value listed in the TreeViewDrawMode enumeration.
        /// False
        /// </summary>
        public TreeViewDrawMode DrawMode;

        /// <summary>
        /// Shown at the pointer on a right-click, but only over a node row.
        /// </summary>
        private ContextMenuStrip itemsContextMenuStrip;

        /// <summary>
        ///  Gets or sets the height of each node tree in pixels.
        /// </summary>
        /// <value>The height of the item.</value>
        [Category("Appearance")]
        public int ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                itemHeight = value;
            }
        }

        /// <summary>
        ///  Determines the distance that child nodes are indented from the parent node.
        /// </summary>
        /// <value>The indent.</value>
        [Category("Appearance")]
        public int Indent
        {
            get
            {
                return indent;
            }
            set
            {
                indent = value;
            }
        }

        /// <summary>
        /// Gets or sets the max tool tip text rows.
        /// </summary>
        /// <value>The max tool tip text rows.</value>
        [Category("Appearance")]
        public int MaxToolTipTextRows
        {
            get
            {
                return maxToolTipTextRows;
            }
            set
            {
                maxToolTipTextRows = value;
            }
        }

        /// <summary>
        /// Gets or sets the items context menu strip.
        /// </summary>
        /// <value>The items context menu strip.</value>
        [Category("Behavior")]
        public ContextMenuStrip ItemsContextMenuStrip
        {
            get
            {
                return itemsContextMenuStrip;
            }
            set
            {
                itemsContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Indicates if the control allows scrolling when pressing the mouse wheel
        /// </summary>
        public bool Scrollable = true;

        /// <summary>
        /// Indicates if the node is selected by pressing the mouse anywhere on the row or just by pressing on node itself
        /// </summary>
        public bool FullRowSelect = true;

        /// <summary>
        /// Indicates if removes the higlight of the selected node when focus is removed from the control
        /// </summary>
        public bool HideSelection = true;
        /// <summary>
        /// Default header height
        /// </summary>
        public int DefaultHeaderHeight = 20;

        /// <summary>
        /// Shows / Hides the check boxes
        /// </summary>
        private bool m_showCheckBoxes = false;

        /// <summary>
        /// Gets or sets a value indicating whether [show check boxes].
        /// </summary>
        /// <value><c>true</c> if [show check boxes]; otherwise, <c>false</c>.</value>
        [Category("Appearance")]
        public bool ShowCheckBoxes
        {
            get
            {
                return m_showCheckBoxes;
            }
            set
            {
                if (this.m_showCheckBoxes != value)
                {
                    this.m_showCheckBoxes = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Shows / Hides the connecting lines
        /// </summary>
        public bool ShowLines;


        /// <summary>
        /// The color of the SearchResult
        /// </summary>
        public Color SearchResultColor = Color.Orange;
        /// <summary>
        /// The color of the Selected node
        /// </summary>
        public Color SelectedNodeColor = Color.Purple;
        /// <summary>
        /// Internally used to show some hints to the user
        /// </summary>
        private ToolTip ToolTip;
        /// <summary>
        /// Gets the collection of TablleTreeNodes that are assigned to the TableTreeView
        /// </summary>
        public TableTreeNodeCollection Nodes;
        /// <summary>
        /// The TableTreeViewHeader associated with the control
        /// </summary>
        private TableTreeViewHeader Header;

        /// <summary>
        /// Distance from cursor point to column border in which border will be grabbed for dragging.
        /// </summary>
        public int BorderGrabDistance = 3;

        /// <summary>
        /// Right edge of each column in unscrolled table pixels, with index i matching
        /// DataColumns[i]. For widths 200 and 150 it holds [200, 350].
        /// </summary>
        private List<int> Borders;

        /// <summary>
        /// Border index last found under the pointer while nothing was dragged. A border drag
        /// resizes this column and draws its marker line. It stays -1 until the pointer first
        /// hovers a border.
        /// </summary>
        private int CurrentBorder = -1;

        /// <summary>
        /// Default column width
        /// </summary>
        public int DefaultColumnWidth = 300;

        /// <summary>
        /// The minimum allowed column width
        /// </summary>
        public int MinColumnWidth = 100;

        /// <summary>
        /// Indicates whether a column border is being dragged.
        /// </summary>
        private bool BorderGrabbed = false;

        /// <summary>
        /// Gets or sets the data columns.
        /// </summary>
        /// <value>The data columns.</value>
        public List<TableTreeViewColumn> DataColumns;

        /// <summary>
        /// Sum of all column widths. Each row and the horizontal scroll range are this wide.
        /// </summary>
        private int tableWidth = 0;
        /// <summary>
        /// Distance from a row's level indent to its check box. Drawing and click testing both use
        /// it.
        /// </summary>
        private int checkBoxLeftOffset = 20;
        /// <summary>
        /// Distance from a row's level indent to its expander glyph. Drawing and click testing both
        /// use it.
        /// </summary>
        private int expanderLeftOffset = 6;
        /// <summary>
        /// Check box glyph size, measured on the first paint that draws check boxes and then
        /// reused. The check box click test in MouseDownBehaviour reads it.
        /// </summary>
        private Size? checkBoxSize = null;
        /// <summary>
        /// Last (column, node Index) cell whose tooltip was set, or (-1, -1) for none. It keeps the
        /// tooltip from being reset while the pointer stays in one cell.
        /// </summary>
        private Point prevCell = new Point(-1, -1);
        /// <summary>
        /// Node pressed with the left button outside the expander. A release over the same node
        /// selects it, and moving the pointer while it is held raises ItemDrag.
        /// </summary>
        private TableTreeNode NodeGrabbed = null;

        #endregion


        /// <summary>
        /// Gets or sets the item drag.
        /// </summary>
        /// <value>The item drag.</value>
        public event ItemDragEventHandler ItemDrag;

        /// <summary>
        /// Gets or sets the before select.
        /// </summary>
        /// <value>The before select.</value>
        public event EventHandler<TableTreeViewCancelEventArgs> BeforeSelect;

        /// <summary>
        /// Gets or sets the after select.
        /// </summary>
        /// <value>The after select.</value>
        public event EventHandler<TableTreeViewEventArgs> AfterSelect;

        /// <summary>
        /// Occures on Node expand
        /// </summary>
        public event EventHandler<TableTreeViewEventArgs> AfterExpand;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TableTreeView"/> class.
        /// </summary>
        public TableTreeView()
        {
            // The hidden root is marked visible and expanded so that RecalculateNodeBounds
            // descends into the top-level nodes below it.
            UnvisibleNodesRoot = new TableTreeNode();
            UnvisibleNodesRoot.TreeView = this;
            UnvisibleNodesRoot.IsVisible = true;
            UnvisibleNodesRoot.IsExpanded = true;

            // Nodes and the root's children are the same collection, so nodes added here become
            // children of the hidden root.
            Nodes = UnvisibleNodesRoot.Nodes;

            // Both scroll bars start hidden. OnPaint sets their range and visibility on every
            // paint, and any value change repaints the control.
            VScrollbar = new System.Windows.Forms.VScrollBar();
            VScrollbar.Dock = DockStyle.Right;
            VScrollbar.Visible = false;
            VScrollbar.LargeChange = 0;
            VScrollbar.ValueChanged += new EventHandler(Scrollbar_ValueChanged);
            this.Controls.Add(VScrollbar);

            HScrollbar = new System.Windows.Forms.HScrollBar();
            HScrollbar.Dock = DockStyle.Bottom;
            HScrollbar.Visible = false;
            HScrollbar.LargeChange = 0;
            HScrollbar.ValueChanged += new EventHandler(Scrollbar_ValueChanged);
            this.Controls.Add(HScrollbar);

            // ClearColumns must run first because the header is built from DataColumns, which it
            // creates.
            this.ClearColumns();
            this.AddHeader();

            this.SetStyle(ControlStyles.UserPaint, true);

            // Setting the hover node goes through a property that calls Refresh.
            PreviousObjectTreeNode = null;
            // Two MouseMove and two MouseLeave handlers are attached. One pair drives the hover
            // highlight; the other handles the cursor, tooltips, dragging and column resizing.
            this.MouseMove += new MouseEventHandler(NodeHighlight_MouseMove);
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;

            this.MouseLeave += new System.EventHandler(this.Highlight_MouseLeave);

            this.MouseLeave += new EventHandler(MouseLeaveBehaviour);
            this.MouseMove += new MouseEventHandler(MouseMoveBehaviour);
            this.MouseDown += new MouseEventHandler(MouseDownBehaviour);
            this.MouseUp += new MouseEventHandler(MouseUpBehaviour);


            this.MouseWheel += new MouseEventHandler(TableTreeView_MouseWheel);

            ToolTip = new ToolTip();
            ToolTip.SetToolTip(this, "test1");

            ShowSearchResults = false;
        }

        #endregion

        /// <summary>
        /// Enables composited painting of the control
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams @params = base.CreateParams;
                @params.ExStyle |= 0x02000000;
                return @params;
            }
        }



        /// <summary>
        /// Searches the tree.
        /// </summary>
        /// <param name="textToSearch">The text to search.</param>
        public void SearchTree(string textToSearch)
        {

            // The query is upper-cased once here. Each node's text is upper-cased in
            // FindAndMarkSearchResultNodes, so matching ignores case.
            foreach (TableTreeNode node in Nodes)
            {
                FindAndMarkSearchResultNodes(textToSearch.ToUpper(), node);
            }

            // Marks set by the search are painted only while ShowSearchResults is true. Refresh
            // repaints at once rather than waiting.
            ShowSearchResults = true;

            this.Refresh();
        }

        /// <summary>
        /// Recursivly looking for text.
        /// </summary>
        /// <param name="textToSearch">The text to search.</param>
        /// <param name="searchedNode">The searched node.</param>
        private void FindAndMarkSearchResultNodes(string textToSearch, TableTreeNode searchedNode)
        {
            if (searchedNode == null)
                return;

            // Only the first string of the first cell is compared. A matching node is also made
            // visible.
            if (searchedNode.CellsValues[0][0].ToUpper().Contains(textToSearch))
            {
                searchedNode.IsSearchResult = true;
                searchedNode.EnsureVisible();
            }
            else
            {
                // Non-matching nodes are cleared, so marks left by an earlier search do not
                // survive a new one.
                searchedNode.IsSearchResult = false;
            }

            foreach (TableTreeNode innerNode in searchedNode.Nodes)
            {
                FindAndMarkSearchResultNodes(textToSearch, innerNode);
            }
        }

        private void Scrollbar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void TableTreeView_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel only acts while the vertical bar is shown, that is, when the rows overflow
            // the client area.
            if (VScrollbar.Visible)
            {
                try
                {
                    // Each wheel event moves exactly one row, whatever the size of Delta. A
                    // positive delta (wheel away from the user) lowers the value and scrolls up. A
                    // value outside Minimum..Maximum throws, and the catch leaves the bar where it
                    // was.
                    VScrollbar.Value -= Math.Sign(e.Delta);
                    Invalidate();
                }
                catch (ArgumentOutOfRangeException)
                { }
            }
        }

        /// <summary>
        /// Gets the header height.
        /// </summary>
        /// <value>The height of the header.</value>
        public int HeaderHeight
        {
            get
            {
                if (Header != null)
                    return this.Header.Height;
                else return 0;
            }
        }


        /// <summary>
        /// Adds the header.
        /// </summary>
        public void AddHeader()
        {
            // The header is created only once; later calls do nothing.
            if (Header == null)
            {
                Header = new TableTreeViewHeader(DataColumns);
                Header.Height = DefaultHeaderHeight;
            }
        }

        /// <summary>
        /// Indicates the search is active
        /// </summary>
        /// <value><c>true</c> if [show search results]; otherwise, <c>false</c>.</value>
        public bool ShowSearchResults { get; set; }

        /// <summary>
        /// Gets the width of the table.
        /// </summary>
        /// <value>The width of the table.</value>
        public int TableWidth
        {
            get { return tableWidth; }
            private set { tableWidth = value; }
        }

        /// <summary>
        /// Adds the data column.
        /// </summary>
        /// <param name="dataColumnCaption">The data column caption.</param>
        /// <param name="dataMember">The data member.</param>
        /// <param name="width">The width.</param>
        public void AddDataColumn(string dataColumnCaption, string dataMember = null, int width = 200)
        {
            // A lone column whose DataMember is null is dropped together with its border, so the
            // first column added afterwards starts at x 0.
            if (DataColumns.Count == 1 && DataColumns[0].DataMember == null)
            {
                tableWidth = 0;
                DataColumns.Clear();
                Borders.Clear();
            }

            DataColumns.Add(new TableTreeViewColumn(dataColumnCaption, dataMember, DataColumns.Count, width));
            // Each border is the previous border plus this width. Starting empty, widths 200 then
            // 150 give Borders [200, 350] and tableWidth 350.
            Borders.Add(Borders.LastOrDefault() + width);
            tableWidth += width;
        }

        /// <summary>
        /// Clears the columns.
        /// </summary>
        public void ClearColumns()
        {
            // The lists are replaced by new ones rather than cleared.
            tableWidth = 0;
            DataColumns = new List<TableTreeViewColumn>();
            Borders = new List<int>();
        }


        private void MouseLeaveBehaviour(object sender, EventArgs e)
        {
            // Leaving the control ends any border drag or pending node press. The split cursor is
            // not reset when a drag was in progress.
            if (!BorderGrabbed)
            {
                this.Cursor = Cursors.Default;
            }
            BorderGrabbed = false;
            NodeGrabbed = null;
            Invalidate();
        }

        private void MouseUpBehaviour(object sender, MouseEventArgs e)
        {
            BorderGrabbed = false;
            // Selection happens only when the release lands on the node that was pressed. After a
            // border drag or an expander click, NodeGrabbed is null and the hit node is not, so
            // nothing is selected. When no node was pressed and the release is off every row, both
            // are null, so BeforeSelect and AfterSelect run with a null node and SelectedNode
            // becomes null.
            if (NodeGrabbed == HitTest(e.Location).Node)
            {
                TableTreeViewCancelEventArgs teva = new TableTreeViewCancelEventArgs(NodeGrabbed, false, TreeViewAction.ByMouse);
                if (BeforeSelect != null)
                    BeforeSelect(this, teva);
                // Setting Cancel in a BeforeSelect handler leaves the selection and AfterSelect
                // untouched.
                if (!teva.Cancel)
                {

                    SelectedNode = NodeGrabbed;

                    if (AfterSelect != null)
                        AfterSelect(this, new TableTreeViewEventArgs(NodeGrabbed, TreeViewAction.ByMouse));
                }
                NodeGrabbed = null;
            }
            Invalidate();
        }

        private void MouseDownBehaviour(object sender, MouseEventArgs e)
        {
            // HitTest is done once and serves both the left- and the right-button branch.
            TableTreeViewHitTestInfo info = HitTest(e.Location);

            if (e.Button == MouseButtons.Left)
            {
                // A press on a column border starts a resize and takes priority over node
                // handling. The column to resize is the CurrentBorder recorded while hovering.
                if (info.Type == TableTreeViewHitTarget.ColumnBorder)
                {
                    BorderGrabbed = true;
                    Invalidate();
                    return;
                }
                if (info.Type == TableTreeViewHitTarget.Node && e.Button != MouseButtons.None)
                {
                    // The zones are in client x and do not account for horizontal scrolling. For
                    // level 2 and indent 19 the expander zone is 44 < x < 56. The check box zone
                    // starts after 38 + 20 = 58 and spans the glyph width.
                    int expanderLeftBorder = info.Node.Level * indent;
                    int expanderSize = 12;

                    if (e.X > expanderLeftBorder + expanderLeftOffset && e.X < expanderLeftBorder + expanderLeftOffset + expanderSize)
                    {
                        if (info.Node.IsExpanded)
                        {
                            info.Node.Collapse(false);
                        }
                        else
                        {
                            info.Node.Expand();
                        }
                    }
                    else if (ShowCheckBoxes)
                    {
                        if (
                            e.X > expanderLeftBorder + checkBoxLeftOffset &&
                            e.X < expanderLeftBorder + checkBoxLeftOffset + checkBoxSize.Value.Width)
                        {
                            info.Node.IsChecked = !info.Node.IsChecked;
                            OnNodeChecked(new TableTreeViewEventArgs(info.Node, TreeViewAction.ByMouse));
                        }
                    }
                    else
                    {
                        // NodeGrabbed is set only while check boxes are hidden. With check boxes
                        // shown, a press outside the box and the expander leaves it null.
                        NodeGrabbed = info.Node;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right && info.Type == TableTreeViewHitTarget.Node && itemsContextMenuStrip != null)
            {
                itemsContextMenuStrip.Show(this, e.Location);
            }

        }

        public event EventHandler<TableTreeViewEventArgs> NodeChecked;

        /// <summary>
        /// Raises the <see cref="NodeChecked"/> event.
        /// </summary>
        /// <param name="e">The <see cref="MyControls.TableTreeView.TableTreeViewEventArgs"/> instance containing the event data.</param>
        protected virtual void OnNodeChecked(TableTreeViewEventArgs e)
        {
            if (NodeChecked != null) NodeChecked(this, e);
        }


        private void MouseMoveBehaviour(object sender, MouseEventArgs e)
        {
            // curcell is (column index, node Index) and stays (-1, -1) when the pointer is not on
            // a node.
            Point curcell = new Point(-1, -1);
            TableTreeViewHitTestInfo curinfo = HitTest(e.Location);

            if (curinfo.Type == TableTreeViewHitTarget.Node)
            {
                // A pointer beyond the node's last data column is clamped to that column. Nodes
                // without DataColumns keep the hit column.
                if (curinfo.Node.DataColumns == null)
                {
                    curcell = new Point(curinfo.ColumnIndex, curinfo.Node.Index);
                }
                else if (curinfo.ColumnIndex < curinfo.Node.DataColumns.Count)
                {
                    curcell = new Point(curinfo.ColumnIndex, curinfo.Node.Index);
                }
                else
                {
                    curcell = new Point(curinfo.Node.DataColumns.Count - 1, curinfo.Node.Index);
                }
            }

            // Cursor and tooltip are updated only while no border or node is held.
            if (!BorderGrabbed && NodeGrabbed == null)
            {
                if (curinfo.Type == TableTreeViewHitTarget.ColumnBorder)
                {
                    // The hovered border is remembered here because MouseDownBehaviour only
                    // records that some border was pressed, not which one.
                    CurrentBorder = curinfo.ColumnIndex;
                    Cursor = Cursors.VSplit;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }

                if (curinfo.Type == TableTreeViewHitTarget.Node)
                {
                    if (!curcell.Equals(prevCell))
                    {
                        string ToolTipText = "";

                        // Without data columns the tooltip is the node's Name. Otherwise up to
                        // maxToolTipTextRows non-null strings of the cell are joined with
                        // newlines. With the limit 7, ten strings show the first seven with no
                        // trailing newline, while three strings end with a newline because the
                        // limit is never reached.
                        if (curinfo.Node.DataColumns == null)
                        {
                            ToolTipText = curinfo.Node.Name;
                        }
                        else
                        {
                            int cou = 0;
                            foreach (string cellData in curinfo.Node.CellsValues[curcell.X])
                            {
                                if (cellData != null)
                                {
                                    ToolTipText += cellData;
                                    cou++;
                                    if (cou >= maxToolTipTextRows)
                                    {
                                        break;
                                    }
                                    ToolTipText += "\n";
                                }
                            }
                        }

                        ToolTip.SetToolTip(this, ToolTipText);
                        prevCell = curcell;
                    }
                }
                else
                {
                    ToolTip.SetToolTip(this, "");
                }
            }
            else if (NodeGrabbed != null && !curcell.Equals(prevCell))
            {
                if (ItemDrag != null)
                    ItemDrag(this, new ItemDragEventArgs(e.Button, NodeGrabbed));
            }
            else if (BorderGrabbed)
            {
                int scrolledOn = HScrollbar.Value;
                // delta is the pointer's table x minus the current border. Adding it to the width
                // makes the border follow the pointer. With Borders[0] 200, scroll 30 and e.X 190:
                // delta = (190 - 200) + 30 = 20, so column 0 grows by 20.
                int delta = (e.X - Borders[CurrentBorder]) + scrolledOn;
                ResizeColumn(DataColumns[CurrentBorder], DataColumns[CurrentBorder].Width + delta);
                Invalidate();
            }
        }



        /// <summary>
        /// Resizes the column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="newWidth">The new width.</param>
        public void ResizeColumn(TableTreeViewColumn column, int newWidth)
        {
            // The new width must be strictly greater than MinColumnWidth. With the minimum at 100,
            // a width of 100 is ignored and 101 is applied.
            if (newWidth > MinColumnWidth)
            {
                int delta = newWidth - column.Width;

                column.Width += delta;
                tableWidth += delta;

                // Borders from this column onwards shift by the same delta, so later columns move
                // along. This relies on column.Index matching the column's position, as
                // AddDataColumn assigns it.
                for (int i = column.Index; i < Borders.Count; i++)
                {
                    Borders[i] += delta;
                }
            }
        }

        /// <summary>
        /// Ensures the visible node.
        /// </summary>
        /// <param name="Node">The node.</param>
        public void EnsureVisibleNode(TableTreeNode Node)
        {
            // This goes through the TopNode setter to SetTopNode, which scrolls so the node is the
            // first row below the header.
            this.TopNode = Node;
        }

        /// <summary>
        /// Collapses all.
        /// </summary>
        public void CollapseAll()
        {
            foreach (TableTreeNode n in this.Nodes)
            {
                n.Collapse(true);
            }
        }

        /// <summary>
        /// Expands all.
        /// </summary>
        public void ExpandAll()
        {
            foreach (TableTreeNode n in this.Nodes)
            {
                n.ExpandAll();
            }
        }

        /// <summary>
        /// Sets the top node.
        /// </summary>
        /// <param name="Node">The node.</param>
        private void SetTopNode(TableTreeNode Node)
        {
            if (Nodes.Contains(Node))
            {
                // The row index is used directly as the scroll value because vertical scrolling
                // counts rows. It is capped at Maximum.
                int newTopNodeIndex = GetNewTopNodeIndex(Node, Nodes);
                if (VScrollbar.Maximum >= newTopNodeIndex)
                {
                    VScrollbar.Value = newTopNodeIndex;
                }
                else
                {
                    VScrollbar.Value = VScrollbar.Maximum;
                }
            }
        }

        /// <summary>
        /// Recalculates the node bounds.
        /// </summary>
        internal void RecalculateNodeBounds()
        {
            // Layout starts at the hidden root and covers every row reachable through expanded
            // nodes. Invalidate then repaints with the new bounds.
            RecalculateNodeBounds(UnvisibleNodesRoot);
            Invalidate();
        }

        /// <summary>
        /// Recalculates the node bounds.
        /// </summary>
        /// <param name="Node">The node.</param>
        private void RecalculateNodeBounds(TableTreeNode Node)
        {
            // Nodes that belong to another view are left alone.
            if (Node.TreeView != this)
                return;

            if (Node.Level > -1)
            {
                // A hidden node gets empty bounds and returns before the recursion below, so
                // neither its children nor its later siblings are laid out in this call.
                if (!Node.IsVisible)
                {
                    Node.Bounds = new Rectangle(0, 0, 0, 0);
                    return;
                }
                else if (Node.PrevNode != null)
                {
                    // The first child is handled before the next sibling, so the previous
                    // sibling's subtree already has bounds when its last visible sub-node is read
                    // here. For an expanded A with child A1, then B: A1 sits at A.Y + itemHeight
                    // and B at A1.Y + itemHeight.
                    TableTreeNode lastVisibleSubNode = TableTreeNode.GetLastVisibleSubNode(Node.PrevNode);
                    Node.Bounds = new Rectangle(0, lastVisibleSubNode.Bounds.Y + itemHeight, TableWidth, itemHeight);
                }
                else if (Node.Parent != null)
                {
                    Node.Bounds = new Rectangle(0, Node.Parent.Bounds.Y + itemHeight, TableWidth, itemHeight);
                }
                else
                {
                    // A node with neither a previous sibling nor a parent starts just below the
                    // header.
                    Node.Bounds = new Rectangle(0, HeaderHeight, TableWidth, itemHeight);
                }
            }
            else
            {
                Node.Bounds = new Rectangle(0, 0, 0, 0);
            }

            if (Node.IsExpanded && Node.Nodes.Count > 0)
            {
                RecalculateNodeBounds(Node.Nodes[0]);
            }
            if (Node.NextNode != null)
            {
                RecalculateNodeBounds(Node.NextNode);
            }
        }

        /// <summary>
        /// Gets the new index of the top node.
        /// </summary>
        /// <param name="Node">The node.</param>
        /// <param name="currentNodes">The current nodes.</param>
        /// <returns></returns>
        private int GetNewTopNodeIndex(TableTreeNode Node, TableTreeNodeCollection currentNodes)
        {
            // Counts the rows shown before Node in display order. Each earlier sibling adds 1 plus
            // its visible branch count. If Node is a direct child of a sibling, that sibling is
            // expanded and the search continues inside it. For [A, B] where A's branch count is 2,
            // B gets 1 + 2 = 3.
            int res = 0;
            foreach (TableTreeNode n in currentNodes)
            {
                if (n == Node)
                {
                    return res;
                }
                res++;
                if (n.Nodes.Contains(Node))
                {
                    n.Expand();
                    res += GetNewTopNodeIndex(Node, n.Nodes);
                    return res;
                }
                else
                {
                    res += n.GetBranchVisibleNodesCount();
                }
            }

            // When Node is not found, the count of every row in currentNodes is returned.
            return res;
        }

        /// <summary>
        /// Gets or sets the top node.
        /// </summary>
        /// <value>The top node.</value>
        public TableTreeNode TopNode
        {
            get
            {
                // The node at the left edge just below the header is the first row shown.
                return HitTest(0, Header.Height).Node;
            }
            set
            {
                SetTopNode(value);
            }
        }

        /// <summary>
        /// Gets the current node.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private TableTreeNode GetCurrentNode(int x, int y)
        {
            // curY starts one pixel below the header. Each row adds itemHeight before the
            // comparison, so with header 20 and row height 19 the first row answers y from 20 to
            // 39 and y 40 falls to the second.
            int curY = Header.Height + 1;
            return GetCurrentNode(Nodes, ref curY, x, y);
        }

        /// <summary>
        /// Gets the current node.
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        /// <param name="curY">The cur Y.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private TableTreeNode GetCurrentNode(TableTreeNodeCollection Nodes, ref int curY, int x, int y)
        {
            if (y < Header.Height)
                return null;
            // curY is passed by reference so the running position carries across nesting levels.
            // Children are counted only for expanded nodes, matching the painting order.
            foreach (TableTreeNode n in Nodes)
            {
                curY = curY + itemHeight;
                if (curY > y)
                {
                    return n;
                }
                if (n.IsExpanded)
                {
                    TableTreeNode TTN = GetCurrentNode(n.Nodes, ref curY, x, y);
                    if (TTN != null)
                    {
                        return TTN;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Determines whether the specified point is contained within any of the client
        /// areas of the tree view.
        /// </summary>
        /// <param name="x">The horizontal scroll position</param>
        /// <param name="y">The vertical scroll position</param>
        /// <returns>The node information.</returns>
        public TableTreeViewHitTestInfo HitTest(int x, int y)
        {

            TableTreeViewHitTarget type;


            // The row is found in scrolled content coordinates, while border and header tests
            // below use the client point plus the horizontal offset.
            TableTreeNode n = GetCurrentNode(x + HScrollbar.Value, y + VScrollbar.Value * itemHeight);

            int borderindex = -1;
            int tmpindex = 0;
            // tmpindex ends as the column under x. With Borders [200, 350], no scroll and a grab
            // distance of 3: x 100 breaks at border 0 (column 0); x 260 breaks at border 1 (column
            // 1); x 197 gives |197 + 3 - 200| = 0, which counts as border 0.
            for (int i = 0; i < Borders.Count; i++)
            {
                tmpindex = i;

                //если мы еще не дошли до края...
                if (Borders[i] - HScrollbar.Value - BorderGrabDistance > x)
                {
                    break;
                }

                if (Math.Abs(x + 3 - Borders[i] + HScrollbar.Value) <= BorderGrabDistance)
                {
                    borderindex = i;
                    break;
                }
            }

            // Priority is border, then outside the table (column -1, no node), then the fixed
            // header band, then empty space, then a node row.
            if (borderindex != -1)
            {
                type = TableTreeViewHitTarget.ColumnBorder;
            }
            else if (Borders.Count == 0 || x >= Borders[Borders.Count - 1] + HScrollbar.Value + BorderGrabDistance)
            {
                tmpindex = -1;
                type = TableTreeViewHitTarget.None;
                n = null;
            }
            else if (y < Header.Height)
            {
                type = TableTreeViewHitTarget.ColumnHeader;
                n = null;
            }
            else if (n == null)
            {
                type = TableTreeViewHitTarget.None;
            }
            else
            {
                type = TableTreeViewHitTarget.Node;
            }
            // HitLocation is always passed as 0. ColumnIndex carries the column or border index.
            return new TableTreeViewHitTestInfo(n, 0, type, tmpindex);
        }

        /// <summary>
        /// Determines whether the specified point is contained within any of the client
        /// areas of the tree view.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>The node information.</returns>
        public TableTreeViewHitTestInfo HitTest(Point p)
        {
            return HitTest(p.X, p.Y);
        }

        #region Paint events

        /// <summary>
        /// Fires the node draw.
        /// </summary>
        /// <param name="Node">The node.</param>
        /// <param name="g">The g.</param>
        protected void FireNodeDraw(TableTreeNode Node, Graphics g)
        {
            // State carries only the Checked and Selected flags.
            TreeNodeStates states = 0;
            if (Node.IsChecked)
                states |= TreeNodeStates.Checked;
            if (Node.IsSelected)
                states |= TreeNodeStates.Selected;
            DrawTableTreeNodeEventArgs e = new DrawTableTreeNodeEventArgs(g, Node, Node.Bounds, states);
            OnDrawNode(this, e);

            // Children of expanded nodes are drawn recursively in display order on the same
            // Graphics, so the scroll transforms set in OnPaint still apply.
            if (Node.IsExpanded)
            {
                foreach (TableTreeNode n in Node.Nodes)
                {
                    FireNodeDraw(n, e.Graphics);
                }
            }
        }

        /// <summary>
        /// Counts the visible nodes.
        /// </summary>
        /// <param name="Nodes">The nodes.</param>
        /// <returns></returns>
        protected int CountVisibleNodes1(TableTreeNodeCollection Nodes)
        {
            // Adds to the shared VisibleNodesCount instead of returning a fresh count. Called
            // directly without a reset, it accumulates onto the previous total.
            foreach (TableTreeNode n in Nodes)
            {
                VisibleNodesCount++;
                if (n.IsExpanded)
                {
                    CountVisibleNodes1(n.Nodes);
                }
            }
            return VisibleNodesCount;
        }

        /// <summary>
        /// Counts the visible nodes.
        /// </summary>
        /// <param name="Nodes">The nodes.</param>
        /// <returns></returns>
        protected int CountVisibleNodes(TableTreeNodeCollection Nodes)
        {
            // Resets the counter, then counts every row reachable through expanded nodes. For A
            // (expanded, two collapsed children) and B, the total is 4.
            VisibleNodesCount = 0;
            foreach (TableTreeNode n in Nodes)
            {
                VisibleNodesCount++;
                if (n.IsExpanded)
                {
                    CountVisibleNodes1(n.Nodes);
                }
            }
            return VisibleNodesCount;
        }

        /// <summary>
        /// Running row count shared by both counting methods. OnPaint reads it after
        /// CountVisibleNodes.
        /// </summary>
        int VisibleNodesCount = 0;

        private VisualStyleRenderer _headerRenderer;

        /// <summary>
        /// Handles visual styles for not processed theme
        /// </summary>
        private VisualStyleRenderer HeaderRenderer
        {
            get
            {
                // Returns null when visual styles are off, so the header falls back to plain
                // rectangles. The renderer is created once and cached.
                if (Application.RenderWithVisualStyles)
                {
                    if (_headerRenderer == null)
                    {
                        _headerRenderer = new VisualStyleRenderer(VisualStyleElement.Header.Item.Normal);
                    }

                    return _headerRenderer;
                }

                return null;
            }
        }


        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);


            // Rows must be counted first because the vertical scroll range depends on the count.
            CountVisibleNodes(Nodes);

            // Rows beyond those that fit, plus one. With 30 rows, client height 200, no horizontal
            // bar and a row height of 19: 30 - 200 / 19 + 1 = 30 - 10 + 1 = 21. The other bar's
            // Visible flag is still the value from the previous paint.
            int newVScrollMaximum = VisibleNodesCount - ((this.ClientSize.Height - (HScrollbar.Visible ? HScrollbar.Height : 0))) / itemHeight + 1;
            // The vertical bar's width is added so the last column can scroll fully out from under
            // it. With a table 800 wide, a client 600 wide and a 17 px bar, the maximum is 217.
            int newHScrollMaximum = TableWidth - this.ClientSize.Width + (VScrollbar.Visible ? VScrollbar.Width : 0);

            if (newVScrollMaximum <= 0)
            {
                VScrollbar.Minimum = 0;
                VScrollbar.Maximum = 0;
                VScrollbar.Visible = false;
            }
            else
            {
                VScrollbar.Minimum = 0;
                VScrollbar.Maximum = newVScrollMaximum;
                VScrollbar.Visible = true;
            }

            if (newHScrollMaximum <= 0)
            {
                HScrollbar.Minimum = 0;
                HScrollbar.Maximum = 0;
                HScrollbar.Visible = false;
            }
            else
            {
                HScrollbar.Minimum = 0;
                HScrollbar.Maximum = newHScrollMaximum;
                HScrollbar.Visible = true;
            }

            // The horizontal shift is applied before the header is drawn and the vertical one
            // after, so the header scrolls sideways but stays at the top.
            e.Graphics.TranslateTransform(-HScrollbar.Value, 0);

            if (Header != null)
            {
                // Putting 0 in front turns each border into the left edge of the next column, so
                // HeaderBorders[i] is where column i starts.
                List<int> HeaderBorders = new List<int> { 0 };
                HeaderBorders.AddRange(Borders);

                for (int i = 0; i < Header.DataColumns.Count; i++)
                {
                    Rectangle HeaderCellRect = new Rectangle(HeaderBorders[i], 0, Header.DataColumns[i].Width, Header.Height);

                    if (HeaderRenderer != null)
                    {
                        HeaderRenderer.DrawBackground(e.Graphics, HeaderCellRect);
                    }
                    else
                    {
                        e.Graphics.DrawRectangle(System.Drawing.SystemPens.Window, HeaderCellRect);
                    }
                    e.Graphics.DrawString(Header.DataColumns[i].Caption, Font, Brushes.Black, HeaderCellRect);
                }
            }

            // Converts the row-based scroll value into pixels for the rows drawn next.
            e.Graphics.TranslateTransform(0, -VScrollbar.Value * itemHeight);

            foreach (TableTreeNode node in Nodes)
            {
                FireNodeDraw(node, e.Graphics);
            }
        }

        #region Renderer
        /// <summary>
        /// Called when [draw node].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MyControls.TableTreeView.DrawTableTreeNodeEventArgs"/> instance containing the event data.</param>
        private void OnDrawNode(object sender, DrawTableTreeNodeEventArgs e)
        {
            TableTreeNode Node = e.Node;
            Rectangle Bounds = e.Bounds;

            // A row whose scrolled top would lie above the bottom of the header is skipped, so
            // rows never paint over it. With Bounds.Y 40, scroll 2 and row height 19: 40 - 38 = 2
            // < 20, so the row is skipped.
            if (Bounds.Y - VScrollbar.Value * itemHeight < Header.Height)
                return;

            if (Node.Level == 0 && Node.Index > Nodes.Count) return;

            Font nodeFont = Node.NodeFont != null ? Node.NodeFont : base.Font;




            // The fill spans the full table width and is one pixel shorter than the row, which
            // leaves a gap between rows.
            Rectangle NodeBounds = new Rectangle(Bounds.X - 2, Bounds.Y, this.TableWidth, Bounds.Height - 1);
            // The hovered row is filled with a darker shade of its back color.
            if (Node == PreviousObjectTreeNode)
            {
                e.Graphics.FillRectangle(new SolidBrush(ColorOperations.DarkenColor(Node.BackColor)), NodeBounds);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(Node.BackColor), NodeBounds);
            }


            //Expand icon
            if (Node.Nodes.Count > 0)
            {
                // The glyph starts where MouseDownBehaviour tests for expander clicks, though that
                // test uses a 12 px zone against the 16 px drawn here.
                Rectangle glyphRectangle = new Rectangle(
                    Bounds.X + Node.Level * indent + expanderLeftOffset,
                    Bounds.Y,
                    16,
                    16);

                if (Application.RenderWithVisualStyles)
                {
                    VisualStyleRenderer renderer = new VisualStyleRenderer(!Node.IsExpanded
                            ? VisualStyleElement.TreeView.Glyph.Closed
                            : VisualStyleElement.TreeView.Glyph.Opened);

                    renderer.DrawBackground(e.Graphics, glyphRectangle);
                }
                else // CP has disabled visual effect
                {
                    if (Node.IsExpanded)
                    {
                        e.Graphics.DrawIcon(LorreVanDialogs.Properties.Resources.minus, glyphRectangle);
                    }
                    else
                    {
                        e.Graphics.DrawIcon(LorreVanDialogs.Properties.Resources.plus, glyphRectangle);
                    }
                }
            }

            //Checkboxes
            int checkboxShiftLeftOffset = 0;
            if (ShowCheckBoxes)
            {
                CheckBoxState element;
                switch (Node.CheckState)
                {
                    case CheckState.Checked:
                        element = CheckBoxState.CheckedNormal;
                        break;
                    case CheckState.Indeterminate:
                        element = CheckBoxState.MixedNormal;
                        break;
                    case CheckState.Unchecked:
                        element = CheckBoxState.UncheckedNormal;
                        break;
                    default:
                        element = CheckBoxState.UncheckedDisabled;
                        break;
                }


                // The size is measured once and cached. It drives the layout here and the click
                // zone in MouseDownBehaviour.
                if (checkBoxSize == null)
                {
                    checkBoxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, element);
                }

                // The box sits 5 px above the bottom of the row. A 13 px glyph in a 19 px row
                // lands 1 px below the row top.
                CheckBoxRenderer.DrawCheckBox(
                    e.Graphics,
                    new Point(
                        Bounds.X + Node.Level * indent + checkBoxLeftOffset,
                        Bounds.Y + Bounds.Height - checkBoxSize.Value.Height - 5),
                        element);

                // Text moves right by the box width plus 5 px.
                checkboxShiftLeftOffset = checkBoxSize.Value.Width + 5;
            }

            // Text starts one indent past the node's level: at 19 for level 0 and 38 for level 1
            // with the default indent.
            Point point = new Point(
                Bounds.X + (Node.Level + 1) * indent + checkboxShiftLeftOffset,
                Bounds.Y + 1);


            // The highlight covers only the measured first-cell text, not the whole row.
            if (ShowSearchResults && Node.IsSearchResult)
            {
                e.Graphics.FillRectangle(
                    new SolidBrush(SearchResultColor),
                    new Rectangle(point, TextRenderer.MeasureText(e.Graphics, Node.CellsValues[0][0], nodeFont)));
            }

            // Hidden nodes carry empty bounds from RecalculateNodeBounds, so no text is drawn for
            // them.
            if (Bounds.Width > 1 && Bounds.Height > 1)
            {
                int _y = point.Y;
                int _x = point.X;
                if (Node.DataColumns == null)
                {
                    string name = Node.Name;
                    e.Graphics.DrawString(name, nodeFont, new SolidBrush(Color.Black), point);
                }
                else
                {
                    // The first column loses the level indent from its text width, and _x takes it
                    // back after that column, so column 1 starts at Borders[0] plus any check box
                    // shift. Level 1, indent 19, width 200 and no boxes: the text starts at 38,
                    // 157 px wide, and the next column starts at 200.
                    for (int i = 0; i < Node.DataColumns.Count; i++)
                    {
                        int curWidth = Node.DataColumns[i].Width - 5;

                        if (i == 0)
                        {
                            curWidth -= (Node.Level + 1) * indent;
                        }

                        Rectangle stringRect = new Rectangle(
                            _x,
                            _y,
                            curWidth,
                            Bounds.Height - 1);

                        // Each column reads the first string of the cell selected by that column's
                        // Index.
                        string str = Node.CellsValues[Node.DataColumns[i].Index].FirstOrDefault();

                        e.Graphics.DrawString(str, nodeFont, new SolidBrush(Color.Black), stringRect);

                        _x += Node.DataColumns[i].Width;
                        if (i == 0)
                        {
                            _x -= (Node.Level + 1) * indent;
                        }

                        // Each column separator is drawn one pixel left of its border.
                        e.Graphics.DrawLine(new Pen(Color.LightGray), Borders[i] - 1, Bounds.Top, Borders[i] - 1, Bounds.Bottom);
                    }
                }
            }

            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                e.Graphics.DrawRectangle(new Pen(SelectedNodeColor), NodeBounds);
            }
            if (BorderGrabbed)
            {
                // While a border is dragged, each row draws a thick line on it as a position
                // marker.
                e.Graphics.DrawLine(new Pen(Color.DarkGray, 3), Borders[CurrentBorder] - 1, Bounds.Top, Borders[CurrentBorder] - 1, Bounds.Bottom);
            }
        }

        #endregion


        #endregion

        #region Mouse Hover

        public TableTreeNode HighlightedNode { get; private set; }

        public void HighlightNode(TableTreeNode Node)
        {
            if (Node != null && Node.TreeView == this)
            {
                // A synthetic MouseMove at the node's top-left, converted to client coordinates,
                // makes the normal hit-test path set the hover highlight.
                NodeHighlight_MouseMove(this, new MouseEventArgs(MouseButtons.None,
                    0, Node.Bounds.Left, Node.Bounds.Top + Header.Height - 1 - VScrollbar.Value * itemHeight, 0));
                HighlightedNode = Node;
            }
            else
            {
                // A null node, or one from another view, clears the highlight.
                UnhighlightAll();
                HighlightedNode = null;
            }
        }

        public void UnhighlightAll()
        {
            Highlight_MouseLeave(this, new System.EventArgs());
            HighlightedNode = null;
        }

        private TableTreeNode currentObjectTreeNode;

        /// <summary>
        /// Holds the hovered node. Each assignment repaints synchronously through Refresh, which is
        /// why callers compare before assigning.
        /// </summary>
        private TableTreeNode PreviousObjectTreeNode
        {
            get
            {
                return currentObjectTreeNode;
            }
            set
            {
                currentObjectTreeNode = value;
                Refresh();
            }
        }

        public void NodeHighlight_MouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move gives the control focus.
            this.Select();
            TableTreeViewHitTestInfo info = HitTest(e.Location);
            if (info.Node != null)
            {
                if (info.Node != PreviousObjectTreeNode)
                    PreviousObjectTreeNode = info.Node;
            }
            else
            {
                if (PreviousObjectTreeNode != null)
                    PreviousObjectTreeNode = null;
            }
        }

        private void Highlight_MouseLeave(object sender, System.EventArgs e)
        {
            if (PreviousObjectTreeNode != null)
                PreviousObjectTreeNode = null;
        }
        #endregion

        /// <summary>
        /// Allows us to fire the current event
        /// </summary>
        /// <param name="e">The TableTreeViewEventArgs</param>
        internal virtual void OnAfterExpand(TableTreeViewEventArgs e)
        {
            if (AfterExpand != null)
            {
                AfterExpand(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the selected node.
        /// </summary>
        /// <value>The selected node.</value>
        public TableTreeNode SelectedNode
        {
            get
            {
                return this.m_selectedNode;
            }
            set
            {
                // Only a real change triggers a repaint.
                if (this.m_selectedNode != value)
                {
                    this.m_selectedNode = value;
                    this.Invalidate();
                }
            }
        }


        TableTreeNode m_selectedNode = null;
    }
}
