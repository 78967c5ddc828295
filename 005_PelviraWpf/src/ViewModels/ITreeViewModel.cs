/*
 * Adds a multi-selection switch and a selected items collection to an item source.
 */
namespace Pelvira.Wpf.ViewModels
{
    #region interface ITreeViewModel

    public interface ITreeViewModel : IItemsSourceViewModel
    {
        bool MultiSelectionEnabled { get; }
        IItemsCollection SelectedItems { get; }
    }
    #endregion
}
