/*
 * Erases a level after activating it. Confirmation is asked first when GetStoreys yields any
 * storey for the level.
 */
using System.Linq;
using System.Windows;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteLevelCommand : ProjectCommandItemBase
    {
        private readonly LevelNode _levelNode;
        private readonly IDialogManager _dialogManager;

        public DeleteLevelCommand(LevelNode levelNode, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _levelNode = levelNode;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_levelNode))
            {
                // Any() stops at the first storey found. Only an OK answer continues: Cancel
                // returns before Erase, and a level with no storeys is erased without a prompt.
                if (_levelNode.GetStoreys().Any())
                {
                    var showMessageResult = _dialogManager.ShowMessageBox(Pelvira.Architecture.Properties.Resources.LevelEraseNotification,
                        Pelvira.Architecture.Properties.Resources.Remove, MessageBoxButton.OKCancel);
                    if (showMessageResult != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                _levelNode.Erase();
            }
        }
    }
}
