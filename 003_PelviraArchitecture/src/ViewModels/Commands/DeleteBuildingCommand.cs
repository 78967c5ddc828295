/*
 * Erases a building after activating it, asking for confirmation first when the building has
 * insertions. The message reuses the storey erase notification text, with the Remove caption as
 * the box title.
 */
using System.Windows;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteBuildingCommand : ProjectCommandItemBase
    {
        private readonly BuildingNode _building;
        private readonly IDialogManager _dialogManager;

        public DeleteBuildingCommand(BuildingNode building, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _building = building;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_building))
            {
                // HasInsertions is called with true. Any result other than OK from the OK/Cancel
                // box aborts without erasing, and a building without insertions is erased with no
                // prompt.
                if (_building.HasInsertions(true))
                {
                    var showMessageResult = _dialogManager.ShowMessageBox(Pelvira.Architecture.Properties.Resources.StoreyEraseNotification,
                        Pelvira.Architecture.Properties.Resources.Remove, MessageBoxButton.OKCancel);
                    if (showMessageResult != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                _building.Erase();
            }
        }
    }
}
