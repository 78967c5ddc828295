/*
 * Represents one row of a table-like tree as a Control subclass that holds child rows in a
 * TableTreeNodeCollection, tracks check, expand and visibility state, and fills its cells from a
 * bound object. Expand, visibility, parent and tree view changes cascade recursively down the
 * subtree, while check state propagates upward through checked parents. Cell text comes from
 * AssociatedObject: each PropertyChanged whose name matches a column's DataMember is read by
 * reflection into CellsValues, one list of strings per column of the owning TableTreeView. Changes
 * that affect drawing or layout call back into the tree view to invalidate it or recalculate node
 * bounds.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Reflection;

namespace MyControls.TableTreeView
{
    /// <summary>
    /// A tree node is an single item within a TreeView.  A tree node can contain
    /// any number of sub nodes, which area also tree nodes.  The sub nodes are accessed
    /// through the Nodes property.
    /// </summary>
    public class TableTreeNode : Control, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Raw checked flag as last assigned; the three-state value in checkState is derived from
        /// this flag and the children.
        /// </summary>
        private bool isChecked = false;
        /// <summary>
        /// Checked, Indeterminate or Unchecked, as computed by the IsChecked and CheckState
        /// setters.
        /// </summary>
        private CheckState checkState = CheckState.Unchecked;
        /// <summary>
        /// Held here rather than in the Control base, so the node's colour starts as White whatever
        /// the Control default is.
        /// </summary>
        private Color backColor = Color.White;
        private Font nodeFont;
        private bool isExpanded;
        private TableTreeNode parent;
        private bool isVisible;
        private TableTreeView treeView;

        /// <summary>
        /// One list of strings per data column, in DataColumns order; a cell holds several strings
        /// when the bound property yields a string sequence.
        /// </summary>
        private List<List<string>> m_cellValues;
        private object m_associatedObject;

        /// <summary>
        /// Null only for nodes made with the parameterless constructor; any non-null value makes
        /// DataColumns return null, so such nodes get no bound cells.
        /// </summary>
        private string m_text;

        /// <summary>
        /// Created in each constructor with this node as owner, so children added through it get
        /// this node as their parent.
        /// </summary>
        public TableTreeNodeCollection Nodes { get; protected set; }

        public TableTreeNode()
        {
            Nodes = new TableTreeNodeCollection(this);
        }

        /// <summary>
        /// A null text is stored as an empty string, so a node from this constructor never has data
        /// columns.
        /// </summary>
        public TableTreeNode(string text)
        {
            Nodes = new TableTreeNodeCollection(this);
            m_text = text ?? "";
        }


        public string Name
        {
            get { return m_text; }
        }

        #region Properties

        /// <summary>
        /// Gets or sets whether this node is in a checked state.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            // Stores the flag, then derives CheckState: checked with every child checked, or with
            // no children, gives Checked; checked with any unchecked child gives Indeterminate;
            // unchecked gives Unchecked. Example: a checked node with children A checked and B
            // unchecked ends Indeterminate.
            set
            {
                isChecked = value;
                bool AreAllChildNodesChecked = true;
                foreach (TableTreeNode TreeNode in this.Nodes)
                {
                    if (!TreeNode.IsChecked)
                    {
                        AreAllChildNodesChecked = false;
                        break;
                    }
                }
               
                if (isChecked)
                {
                    if (AreAllChildNodesChecked)
                        CheckState = CheckState.Checked;
                    else
                        CheckState = CheckState.Indeterminate;
                }
                else
                {
                    CheckState = CheckState.Unchecked;
                }
            }
        }

        internal CheckState CheckState
        {
            get
            {
                return checkState;
            }
            // Besides storing the value, pushes the change upward: when the parent is checked, the
            // parent becomes Checked only if every sibling's CheckState is Checked, otherwise
            // Indeterminate, and the parent's own setter repeats this for the grandparent. An
            // unchecked parent is left untouched and ends the walk.
            private set
            {
                this.checkState = value;
                if (parent != null)
                {
                    if (parent.IsChecked)
                    {
                        bool IsAnyChildIndeterminate = true;
                        foreach (TableTreeNode TreeNode in parent.Nodes)
                        {
                            if (TreeNode.CheckState != CheckState.Checked)
                            {
                                IsAnyChildIndeterminate = false;
                                break;
                            }
                        }
                        if (IsAnyChildIndeterminate)
                        {
                            parent.CheckState = CheckState.Checked;
                        }
                        else
                        {
                            parent.CheckState = CheckState.Indeterminate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this node is currently selected.
        /// </summary>
        public bool IsSelected
        {
            // True only when this exact node is the tree view's SelectedNode; a node with no tree
            // view is never selected.
            get
            {
                if (TreeView == null)
                {
                    return false;
                }
                if (TreeView.SelectedNode == this)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsSearchResult { get; set; }

        /// <summary>
        /// Assigning repaints through TreeView.Invalidate; without a tree view the colour is only
        /// stored.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public override Color BackColor
        {
            get { return backColor; }
            set { backColor = value; if (TreeView != null) TreeView.Invalidate(); }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                if (TreeView != null)
                    TreeView.Invalidate();
            }
        }

        public Font NodeFont
        {
            get { return nodeFont; }
            set { nodeFont = value; if (TreeView != null) TreeView.Invalidate(); }
        }

        /// <summary>
        /// Position among the siblings in the parent's collection.
        /// </summary>
        public int Index
        {
            get
            {
                return parent.Nodes.IndexOf(this);
            }
        }

        /// <summary>
        /// Follows the last child downward while nodes are expanded and have children, returning
        /// the deepest node shown at the end of this branch. Example: expanded A whose last child B
        /// is collapsed returns B, even if B has children.
        /// </summary>
        public static TableTreeNode GetLastVisibleSubNode(TableTreeNode Node)
        {
            if (!Node.IsExpanded)
            {
                return Node;
            }
            if (Node.Nodes.Count == 0)
            {
                return Node;
            }
            return GetLastVisibleSubNode(Node.Nodes.Last);
        }

        /// <summary>
        /// Reading compares against the tree view's HighlightedNode and gives false without a tree
        /// view; setting true highlights this node, setting false clears every highlight, not just
        /// this node's.
        /// </summary>
        public bool IsHighlighted
        {
            get { 
                if (treeView == null)
                {
                    return false;
                }
                return (this.treeView.HighlightedNode == this);
            }
            set
            {
                if (treeView != null)
                {
                    if (value)
                    {
                        treeView.HighlightNode(this);
                    }
                    else
                    {
                        treeView.UnhighlightAll();
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            // Sets each direct child's IsVisible to the new value, which cascades further through
            // IsVisible, then asks the tree view to recompute bounds; AfterExpand is raised only
            // when expanding, collapsing raises nothing.
            internal set
            {
                isExpanded = value;
                foreach (TableTreeNode TreeNode in this.Nodes)
                {
                    TreeNode.IsVisible = value;
                }
                if (TreeView != null)
                {
                    TreeView.RecalculateNodeBounds();
                    if (isExpanded)
                    {
                        TreeView.OnAfterExpand(new TableTreeViewEventArgs(this, TreeViewAction.Expand));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the indent level of this node, compared to the top level of the tree.
        /// 0 = root of the tree
        /// </summary>
        public int Level
        {
            // The parentless node is level -1, so a node whose parent has no parent is level 0 and
            // its children level 1.
            get
            {
                if (parent == null)
                {
                    return -1;
                }
                return parent.Level + 1;
            }
        }

        /// <summary>
        /// Gets the parent node.  If this node is the root then this property will be null.
        /// </summary>
        public TableTreeNode Parent
        {
            // For level-0 nodes this returns null even though the parent field points at the
            // parentless node above them.
            get
            {
                if (Level == 0)
                {
                    return null;
                }
                else
                {
                    return parent;
                }
            }
            // Attaching inherits the parent's tree view for the whole subtree and is visible only
            // when the parent is both visible and expanded; assigning null also clears TreeView
            // down the subtree.
            internal set
            {
                parent = value;
                if (parent != null)
                {
                    this.TreeView = parent.TreeView;
                    if (!parent.IsVisible)
                    {
                        IsVisible = false;
                    }
                    else if (parent.IsExpanded)
                    {
                        IsVisible = true;
                    }
                    else
                    {
                        IsVisible = false;
                    }
                }
                else
                {
                    this.TreeView = null;
                }
            }


        }

        public bool IsVisible
        {
            get { return isVisible; }
            // Hiding hides every descendant; showing makes direct children visible only if this
            // node is expanded, and each child repeats the rule, so collapsed branches stay
            // hidden.
            internal set
            {
                isVisible = value;
                if (!isVisible)
                {
                    foreach (TableTreeNode TreeNode in this.Nodes)
                    {
                        TreeNode.IsVisible = false;
                    }
                }
                if (isVisible)
                {
                    if (this.IsExpanded)
                    {
                        foreach (TableTreeNode TreeNode in this.Nodes)
                        {
                            TreeNode.IsVisible = true;
                        }
                    }
                }
            }
        }

        public TableTreeView TreeView
        {
            get
            {
                return treeView;
            }
            // Assigns the view to this node and recursively to every descendant, so a whole
            // subtree moves between views in one assignment.
            internal set
            {
                treeView = value;
                foreach (TableTreeNode TreeNode in this.Nodes)
                {
                    TreeNode.TreeView = this.TreeView;
                }
            }
        }

        /// <summary>
        /// Hides Control.Bounds; only this assembly assigns it, through the internal setter.
        /// </summary>
        public new Rectangle Bounds { get; internal set; }

        /// <summary>
        /// Next sibling, or null for the last child or a parentless node.
        /// </summary>
        public TableTreeNode NextNode
        {
            get
            {
                if (this.parent == null)
                {
                    return null;
                }
                else if (parent.Nodes.Last == this)
                {
                    return null;
                }
                return parent.Nodes[this.parent.Nodes.IndexOf(this) + 1];
            }
        }

        /// <summary>
        /// Previous sibling, or null for the first child or a parentless node.
        /// </summary>
        public TableTreeNode PrevNode
        {
            get
            {
                if (this.parent == null)
                {
                    return null;
                }
                else if (parent.Nodes[0] == this)
                {
                    return null;
                }
                return parent.Nodes[this.parent.Nodes.IndexOf(this)-1];
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Counts this node plus, when expanded, the full count of each child's branch; a collapsed
        /// node counts 1 whatever it holds. Example: an expanded node with two collapsed children
        /// gives 3.
        /// </summary>
        internal int GetBranchVisibleNodesCount()
        {
            int Cnt = 1;
            if (!this.IsExpanded)
            {
                return Cnt;
            }
            foreach (TableTreeNode Node in this.Nodes)
            {
                Cnt += Node.GetBranchVisibleNodesCount();
            }
            return Cnt;
        }


        #endregion

        public object AssociatedObject
        {
            get
            {
                return m_associatedObject;
            }
            set
            {
                // The node listens to the bound object's changes (a plain handler: the weak event
                // manager of WindowsBase does not run under Mono); the old listener must go before
                // the field is replaced.
                if (m_associatedObject != value)
                {

                    INotifyPropertyChanged OldINPC = m_associatedObject as INotifyPropertyChanged;
                    if (OldINPC != null)
                    {
                        OldINPC.PropertyChanged -= OnBoundObjectPropertiesChanged;
                    }
                    m_associatedObject = value;

                    INotifyPropertyChanged NewINPC = m_associatedObject as INotifyPropertyChanged;
                    if (NewINPC != null)
                    {
                        NewINPC.PropertyChanged += OnBoundObjectPropertiesChanged;
                    }
                }
                // Runs even when the same object is assigned again, so reassigning refreshes every
                // cell from the object's current values.
                UpdateBoundData();
            }
        }

        /// <summary>
        /// Replays a PropertyChanged for each column's DataMember, filling every cell from the
        /// bound object; does nothing without data columns or a bound object.
        /// </summary>
        internal void UpdateBoundData()
        {
            if (DataColumns != null && m_associatedObject != null)
            {
                foreach (TableTreeViewColumn DataColumn in DataColumns)
                {
                    OnBoundObjectPropertiesChanged(m_associatedObject, new System.ComponentModel.PropertyChangedEventArgs(DataColumn.DataMember));
                }
            }
        }
       
        /// <summary>
        /// Lazily shapes the list to one entry per data column; if the column count no longer
        /// matches, all cell values are discarded and rebuilt empty. With no data columns the
        /// stored list, possibly null, is returned as is.
        /// </summary>
        internal List<List<string>> CellsValues
        {
            get
            {
                if (DataColumns != null)
                {
                    if (m_cellValues == null)
                    {
                        m_cellValues = new List<List<string>>();
                    }
                    if (m_cellValues.Count != DataColumns.Count)
                    {
                        m_cellValues.Clear();
                    }
                    if (m_cellValues.Count == 0)
                    {
                        foreach (TableTreeViewColumn DataColumn in DataColumns)
                        {
                            List<string> Val = new List<string>();
                            m_cellValues.Add(Val);
                        }
                    }
                }
                return m_cellValues;
            }
        }

        /// <summary>
        /// Borrows the owning tree view's column list; null for nodes created with a text or not
        /// attached to a tree view.
        /// </summary>
        public List<TableTreeViewColumn> DataColumns
        {
            get
            {
                if (m_text != null) return null;
                if (treeView == null)
                {
                    return null;
                }
                return this.treeView.DataColumns;
            }
        }

        #region Methods

        /// <summary>
        /// Collapses this node so that its sub nodes are not visible.
        /// </summary>
        public void Collapse(bool CollapseChildren = false)
        {
            // Collapsing hides descendants through IsExpanded; with CollapseChildren every
            // descendant's expanded flag is cleared too, so re-expanding this node later shows its
            // children collapsed.
            IsExpanded = false;
            if (CollapseChildren)
            {
                foreach (TableTreeNode Node in this.Nodes)
                {
                    Node.Collapse(CollapseChildren);
                }
            }
        }

        /// <summary>
        /// Expands this node so that this node's sub nodes are visible.
        /// </summary>
        public void Expand()
        {
            IsExpanded = true;
        }

        /// <summary>
        /// Expands this node, plus all sub nodes.  The sub nodes are expanded through recursion, so the entire tree
        /// from this node on down will be expanded.
        /// </summary>
        public void ExpandAll()
        {
            IsExpanded = true;
            foreach (TableTreeNode node in Nodes)
            {
                node.ExpandAll();
            }
        }

        /// <summary>
        /// Asks the TreeView to make this node visible.
        /// </summary>
        public void EnsureVisible()
        {
            // Ignored while the node belongs to no tree view.
            if (TreeView != null)
            {
                TreeView.EnsureVisibleNode(this);
            }
        }

        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Lets weak-event managers deliver PropertyChanged; only PropertyChangedEventManager
        /// events are handled and reported as consumed.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
            {
                OnBoundObjectPropertiesChanged(sender, e as System.ComponentModel.PropertyChangedEventArgs);
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// The first column whose DataMember equals the property name receives the new value, read
        /// by reflection from the sender: null becomes an empty cell, a string one entry, an
        /// IEnumerable&lt;string&gt; a copied list, anything else its ToString text. A BackColor or
        /// ForeColor change not bound to a column restyles the node instead; other names are
        /// ignored.
        /// </summary>
        protected void OnBoundObjectPropertiesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            int IndexOfInterestDisplayColumn = -1;
            if (DataColumns != null)
            {
                for (int i = 0; i < DataColumns.Count; i++)
                {
                    if (DataColumns[i].DataMember == e.PropertyName)
                    {
                        IndexOfInterestDisplayColumn = i;
                        break;
                    }
                }
            }
            if (IndexOfInterestDisplayColumn > -1)
            {
                // A sender without a public property of that name yields null, leaving the cell
                // empty.
                PropertyInfo pInfo = sender.GetType().GetProperty(e.PropertyName);
                object pValue = (pInfo != null) ? pInfo.GetValue(sender, null) : null;
                if (pValue == null)
                {
                    CellsValues[IndexOfInterestDisplayColumn] = new List<string>();
                }
                else
                {
                    // Typical scenario. String Property!
                    string PropStringValue = pValue as string;
                    // Strings are tested first, so text always becomes a single entry.
                    if (PropStringValue != null)
                    {
                        CellsValues[IndexOfInterestDisplayColumn] = new List<string>(){PropStringValue};
                    }
                    else
                    {
                        // Less usual scenario. IEnumerable<string> Property
                        var PropStringIEnumerableValue = pValue as IEnumerable<string>;
                        // The sequence is copied into a new list, so later changes to the source
                        // collection show only after another change notification.
                        if (PropStringIEnumerableValue != null)
                        {
                            List<string> values = new List<string>();
                            values.AddRange(PropStringIEnumerableValue);
                            CellsValues[IndexOfInterestDisplayColumn] = values;
                        }
                        else
                        {
                            // And for the sake of completness. Any other property. We simply display the string representation!
                            CellsValues[IndexOfInterestDisplayColumn] = new List<string>(){pValue.ToString()};
                        }
                    }
                }
            }
            else if (e.PropertyName == "BackColor" || e.PropertyName == "ForeColor")
            {
                PropertyInfo pInfo = sender.GetType().GetProperty(e.PropertyName);
                // The value is cast to Color; a sender without the named property resets the
                // colour to White.
                Color propColor = (pInfo != null) ? (Color)pInfo.GetValue(sender, null) : Color.White;
                switch (e.PropertyName)
                {
                    case "BackColor":
                        this.BackColor = propColor;
                        break;
                    case "ForeColor":
                        this.ForeColor = propColor; 
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Walks parent links to the topmost node; a parentless node returns itself.
        /// </summary>
        public TableTreeNode Root
        {
            get
            {
                TableTreeNode treeNode = this; 
                // Each step reads the parent of the node just reached, so the loop stops at the
                // node whose parent is null.
                for (TableTreeNode treeNodeParent = parent; treeNodeParent != null; treeNodeParent = treeNode.parent)
                    treeNode = treeNodeParent;
                return treeNode;
            }
        }
    }
    
}
