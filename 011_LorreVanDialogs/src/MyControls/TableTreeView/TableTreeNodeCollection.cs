/*
 * Holds the ordered child nodes of one owner node and keeps each child's Parent link, and through
 * it the tree view and visibility, in step with membership. Add moves a node out of its previous
 * parent, resyncs its check state, asks the tree view to recalculate bounds and refreshes bound
 * cells. Remove, RemoveAt, Clear and the indexer setter detach nodes and also recalculate bounds,
 * while Insert only attaches.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;


namespace MyControls.TableTreeView
{
    /// <summary>
    /// A TreeNodeCollection stores the sub nodes of a TreeNode.
    /// 
    /// The collection itself can be manipulated through the Add, AddRange, Remove, RemoveAt, and Clear methods.  The
    /// items within the collection can be retrieved using the indexer.  When items are added/removed from the collection,
    /// the parent and treeview properties are set on the contained objects.
    /// </summary>
    public class TableTreeNodeCollection: IEnumerable<TableTreeNode>, ICollection
    {
        private List<TableTreeNode> nodes;
        /// <summary>
        /// The owning node; children added here get it as Parent and reach the tree view through
        /// it.
        /// </summary>
        private TableTreeNode MasterNode;

        void ICollection.CopyTo(Array myArr, int index)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                myArr.SetValue(nodes[i], i);
            }
        }

        /// <summary>
        /// Null when the collection is empty.
        /// </summary>
        public TableTreeNode Last
        {
            get
            {
                return nodes.LastOrDefault();
            }
        }

        public TableTreeView TreeView
        {
            get
            {
                return MasterNode.TreeView;
            }
        }

        internal TableTreeNodeCollection(TableTreeNode masterNode)
        {
            nodes = new List<TableTreeNode>();
            MasterNode = masterNode;
        }

        public TableTreeNode Add(string text)
        {
            TableTreeNode tn = new TableTreeNode(text);
            return Add(tn);
        }

        /// <summary>
        /// Detaches from any previous Parent, attaches to the owner and appends; bound cells are
        /// refreshed last, once the node can see the tree view's columns.
        /// </summary>
        public TableTreeNode Add(TableTreeNode treeNode)
        {
            if (treeNode.Parent != null)
            {
                treeNode.Parent.Nodes.Remove(treeNode);
            }
            treeNode.Parent = this.MasterNode;
            nodes.Add(treeNode);
            // Assigning the flag to itself reruns the IsChecked setter, recomputing check state
            // and propagating it to the new parent.
            treeNode.IsChecked = treeNode.IsChecked;
            if (MasterNode.TreeView != null)
            {
                MasterNode.TreeView.RecalculateNodeBounds();
            }
            treeNode.UpdateBoundData();
            return treeNode;
        }

        /// <summary>
        /// Each node goes through Add, so each gets the full attach and refresh steps and bounds
        /// are recalculated once per node.
        /// </summary>
        public void AddRange(IEnumerable<TableTreeNode> treeNodes)
        {
            foreach (TableTreeNode treeNode in treeNodes)
            {
                Add(treeNode);
            }
        }


        /// <summary>
        /// Parents are cleared and the tree view is asked to recalculate bounds, like Remove.
        /// </summary>
        public void Clear()
        {
            // Clearing Parent also clears each child's TreeView down its subtree before the list
            // is emptied.
            foreach (TableTreeNode treeNode in nodes)
            {
                treeNode.Parent = null;
            }
            nodes.Clear();
            if (MasterNode.TreeView != null)
            {
                MasterNode.TreeView.RecalculateNodeBounds();
            }
        }

        public bool Contains(TableTreeNode treeNode)
        {
            return nodes.Contains(treeNode);
        }


        public int Count
        {
            get { return nodes.Count; }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return nodes.GetEnumerator();
        }


        public IEnumerator<TableTreeNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }


        public int IndexOf(TableTreeNode treeNode)
        {
            return nodes.IndexOf(treeNode);
        }

        /// <summary>
        /// Unlike Add, the Insert overloads neither resync check state,
        /// recalculate bounds nor refresh bound data.
        /// </summary>
        public void Insert(int index, string text)
        {
            TableTreeNode tn = new TableTreeNode(text);
            tn.Parent = this.MasterNode;

            nodes.Insert(index, tn);
        }


        /// <summary>
        /// Moves the node out of its previous Parent like Add; an index past Count throws from
        /// List.Insert.
        /// </summary>
        public void Insert(int index, TableTreeNode treeNode)
        {
            if (treeNode.Parent != null)
            {
                treeNode.Parent.Nodes.Remove(treeNode);
            }
            treeNode.Parent = this.MasterNode;
            nodes.Insert(index, treeNode);
        }


        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// A node not in this collection is still detached, but nothing is removed from the list.
        /// </summary>
        public void Remove(TableTreeNode treeNode)
        {
            treeNode.Parent = null;
            nodes.Remove(treeNode);
            if (MasterNode.TreeView != null)
            {
                MasterNode.TreeView.RecalculateNodeBounds();
            }
        }


        public void RemoveAt(int index)
        {
            // An index at or past Count removes nothing, though bounds are still recalculated.
            if (index < this.Count)
            {
                nodes[index].Parent = null;
                nodes.RemoveAt(index);
            }
            if (MasterNode.TreeView != null)
            {
                MasterNode.TreeView.RecalculateNodeBounds();
            }
        }


        /// <summary>
        /// The inner list serves as the lock object.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return nodes; }
        }

        public TableTreeNode this[int index]
        {
            get
            {
                // Out-of-range reads return null rather than throwing.
                if (index < 0 || index >= nodes.Count)
                {
                    return null;
                }
                return nodes[index];
            }
            set
            {
                // Out-of-range writes are ignored; otherwise the old node is detached before the
                // new one takes its slot and is attached to the owner.
                if (index < this.Count & index >= 0)
                {
                    nodes[index].Parent = null;
                    nodes[index] = value;
                    nodes[index].Parent = this.MasterNode;
                    if (MasterNode.TreeView != null)
                    {
                        MasterNode.TreeView.RecalculateNodeBounds();
                    }
                }
            }
        }
    }
   
}
