/*
 * Erases a standard storey after activating it. When HasInsertions(true) reports insertions, the
 * user must press OK in a box titled with the Remove caption before the storey is erased.
 */
using System.Windows;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;
        private readonly IDialogManager _dialogManager;

        public DeleteStandardStoreyCommand(StandardStoreyNode storey, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _storey = storey;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // Cancel, or any result other than OK, returns without erasing. A storey with no
                // insertions is erased with no prompt.
                if (_storey.HasInsertions(true))
                {
                    var showMessageResult = _dialogManager.ShowMessageBox(Pelvira.Architecture.Properties.Resources.StoreyEraseNotification,
                        Pelvira.Architecture.Properties.Resources.Remove, MessageBoxButton.OKCancel);
                    if (showMessageResult != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                _storey.Erase();
            }
        }
    }
}
