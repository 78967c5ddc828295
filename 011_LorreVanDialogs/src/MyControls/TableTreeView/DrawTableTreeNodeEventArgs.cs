/*
 * Carries what one row paint needs: the drawing surface, the node, its row rectangle and its check
 * and selection flags. FireNodeDraw in TableTreeView builds one per row and hands it to
 * OnDrawNode.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MyControls.TableTreeView
{
    public class DrawTableTreeNodeEventArgs : EventArgs
    {
        public TableTreeNode Node { get; private set; }
        public Graphics Graphics { get; private set; }
        public Rectangle Bounds { get; private set; }
        /// <summary>
        /// When built by FireNodeDraw this holds only the Checked and Selected flags, or none.
        /// </summary>
        public TreeNodeStates State { get; private set; }

        public DrawTableTreeNodeEventArgs(Graphics graphics, TableTreeNode node, Rectangle bounds, TreeNodeStates state)
        {
            this.Node = node;
            this.Graphics = graphics;
            Bounds = new Rectangle(bounds.Location, bounds.Size);
            this.State = state;
        }
    }
}
