/*
 * Erases a standard storey after activating it in the transaction. It asks for OK/Cancel
 * confirmation only when HasAnyDbEntity(true) finds entities, and it keeps the storey on any
 * answer other than OK.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Удаляет строительный этаж.
    /// </summary>
    internal class DeleteStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;
        private readonly IDialogManager _dialogManager;

        public DeleteStandardStoreyCommand(StandardStoreyNode storey, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _storey = storey;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // The prompt is skipped for a storey without entities, which is then erased
                // directly.
                if (_storey.HasAnyDbEntity(true) &&
                    System.Windows.MessageBoxResult.OK != _dialogManager.ShowMessageBox(
                    Properties.Resources.StoreyEraseNotification,
                    Properties.Resources.Remove,
                    System.Windows.MessageBoxButton.OKCancel))
                { return; }
            _storey.Erase();
            }
        }
    }
}
