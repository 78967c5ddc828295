namespace Pelvira.Wpf.AttachedProperties.TreeViewAssist
{
    /// <summary>
    /// The view model of a tree with several selected items, handed to its node view models.
    /// </summary>
    public interface ITreeViewMultiselectionViewModel
    {
    }
}
