/*
 * Event data for TableTreeView node events: the node involved and how the action was triggered.
 * The cancelable variant adds a writable Cancel flag. MouseUpBehaviour reads Cancel after the
 * BeforeSelect handlers run and skips the selection when it is set.
 */
using System;
using System.Windows.Forms;

namespace MyControls.TableTreeView
{

    public class TableTreeViewEventArgs : EventArgs
    {
        public TableTreeNode Node { get; private set; }
        public TreeViewAction Action { get; private set; }

        public TableTreeViewEventArgs(TableTreeNode node, TreeViewAction action)
        {
            this.Node = node;
            this.Action = action;
        }
    }

    public class TableTreeViewCancelEventArgs : EventArgs
    {
        public TableTreeNode Node { get; private set; }
        /// <summary>
        /// A handler sets this to true to stop the pending selection.
        /// </summary>
        public bool Cancel;
        public TreeViewAction Action { get; private set; }

        public TableTreeViewCancelEventArgs(TableTreeNode node, bool cancel, TreeViewAction action)
        {
            this.Node = node;
            this.Cancel = cancel;
            this.Action = action;
        }
    }

}
