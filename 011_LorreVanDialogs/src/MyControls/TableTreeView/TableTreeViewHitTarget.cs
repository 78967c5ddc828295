namespace MyControls.TableTreeView
{
    /// <summary>
    /// What a point of the tree view is over: nothing, a node, the column header or a column border.
    /// </summary>
    public enum TableTreeViewHitTarget
    {
        None,
        Node,
        ColumnHeader,
        ColumnBorder
    }
}
