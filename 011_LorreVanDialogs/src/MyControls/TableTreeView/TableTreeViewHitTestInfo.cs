/*
 * Result of TableTreeView.HitTest, fixed once built. Node is null on the header, on a border, off
 * every row and outside the table. ColumnIndex is the column or border index, -1 outside the
 * table. HitTest always passes zero as HitLocation.
 */
using System;
using System.Windows.Forms;

namespace MyControls.TableTreeView
{
    /// <summary>
    /// Provides information about the node on a mouseclick.
    /// </summary>
    public class TableTreeViewHitTestInfo
    {
        public TableTreeViewHitTestInfo(TableTreeNode node,
            TreeViewHitTestLocations hitLocation, TableTreeViewHitTarget type, int columnIndex)
        {
            this.Node = node;
            this.HitLocation = hitLocation;
            this.Type = type;
            this.ColumnIndex = columnIndex;

        }

        public int ColumnIndex { get; private set; }

        public TableTreeViewHitTarget Type { get; private set; }

        public TreeViewHitTestLocations HitLocation { get; private set; }

        public TableTreeNode Node { get; private set; }
    }

}
