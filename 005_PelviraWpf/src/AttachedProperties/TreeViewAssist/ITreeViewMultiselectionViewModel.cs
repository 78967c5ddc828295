using Pelvira.Wpf.ViewModels;

namespace Pelvira.Wpf.AttachedProperties.TreeViewAssist
{
    /// <summary>
    /// The view model of a tree with several selected items, handed to its node view models.
    /// </summary>
    public interface ITreeViewMultiselectionViewModel
    {
        /// <summary>Adds the item to the selected ones.</summary>
        void AddToMultiselection(TreeViewModel item, bool updateToolbarCommands);

        /// <summary>Takes the item out of the selected ones.</summary>
        void RemoveFromMultiselection(TreeViewModel item, bool updateToolbarCommands);

        bool IsItemSelected(TreeViewModel item);
    }
}
