using System.Windows.Controls;

namespace Pelvira.Wpf.Controls.TreeDataGrid
{
    /// <summary>
    /// A grid of the nodes of a tree, a row each: its item containers are the rows, in the order
    /// they are shown.
    /// </summary>
    public class TreeDataGrid : ListView
    {
    }
}
