/*
 * Erases a building after activating it in the transaction. It asks for OK/Cancel confirmation
 * first, but only when the building has database entities.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// A command for deleting a building.
    /// </summary>
    internal class DeleteBuildingCommand : ProjectCommandItemBase
    {
        private readonly BuildingNode _building;
        private readonly IDialogManager _dialogManager;

        public DeleteBuildingCommand(BuildingNode building, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _building = building;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_building))
            {
                // Order matters here: the message box appears only when HasAnyDbEntity(true) is
                // true, and any answer other than OK aborts the erase. A building without entities
                // is erased without a prompt.
                if (_building.HasAnyDbEntity(true) &&
                    System.Windows.MessageBoxResult.OK !=
                        _dialogManager.ShowMessageBox(Properties.Resources.StoreyEraseNotification,
                                                      Properties.Resources.Remove,
                                                      System.Windows.MessageBoxButton.OKCancel))
                {
                    return;
                }
                _building.Erase();
            }
        }
    }
}
