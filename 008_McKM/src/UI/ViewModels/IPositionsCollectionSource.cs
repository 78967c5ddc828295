using System.Collections.ObjectModel;

namespace McKM.UI.ViewModels
{
    /// <summary>An edit dialog that offers the positions of its group to choose from, or a new one.</summary>
    public interface IPositionsCollectionSource
    {
        ObservableCollection<PositionComboboxItemViewModel> Positions { get; }

        /// <summary>Gives the edited objects the new position.</summary>
        void UpdateNewPositionMetaObject(string strNewPositionValue);
    }
}
