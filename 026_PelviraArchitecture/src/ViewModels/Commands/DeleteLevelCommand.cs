/*
 * Erases a building level after activating it, asking for confirmation only when the level has at
 * least one storey.
 */
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Удаляет строительный уровень
    /// </summary>
    internal class DeleteLevelCommand : ProjectCommandItemBase
    {
        private readonly LevelNode _levelNode;
        private readonly IDialogManager _dialogManager;

        public DeleteLevelCommand(LevelNode levelNode, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _levelNode = levelNode;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_levelNode))
            {
                // Any() stops at the first storey found. A level with no storeys is erased without
                // a prompt, and any answer other than OK cancels the erase.
                if (_levelNode.GetStoreys().Any() &&
                    System.Windows.MessageBoxResult.OK != _dialogManager.ShowMessageBox(
                    Properties.Resources.LevelEraseNotification,
                    Properties.Resources.Remove,
                    System.Windows.MessageBoxButton.OKCancel))
                { return; }
                _levelNode.Erase();
            }
        }
    }
}
