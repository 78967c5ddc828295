/*
 * Supplies a tree data grid with the children of a given parent object.
 */
using System.Collections.Generic;
using System.Collections;

namespace Pelvira.Wpf.Controls.TreeDataGrid
{
    #region interface ITreeModel
    public interface ITreeModel
    {
        IEnumerable GetChildren(object parent);
    }
    #endregion
}
