namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// A tree whose rows show their node in columns (the item template lays each row out, a
    /// GridViewRowPresenter of the columns); its items are McTreeViewItem, editable in place.
    /// </summary>
    public class McTreeListView : McTreeView
    {
    }
}
