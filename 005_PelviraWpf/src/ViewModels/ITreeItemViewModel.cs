namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// An item of a tree view model: selected or not, with child items that are shown or hidden.
    /// </summary>
    public interface ITreeItemViewModel : IItemViewModel, IItemsSourceViewModel
    {
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
    }
}
