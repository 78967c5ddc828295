/*
 * Edits a standard storey using the same dialog that creates one. After activation, the dialog is
 * seeded with the storey's current name and its building. On confirmation, the storey is renamed
 * and its levels are replaced by those checked in the dialog.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Ribbon;
using Pelvira.Architecture.Controls;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class EditStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;
        private readonly IDialogManager _dialogManager;

        public EditStandardStoreyCommand(StandardStoreyNode storey, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Edit, McContext.Images.EditBtn, platformCommandExecutor)
        {
            _storey = storey;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                var dialogViewModel = new CreateStandardStoreyDialogViewModel(_storey.Name, _storey.Building);
                var result = this._dialogManager.ShowDialog<CreateStandardStoreyDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
                {
                    _storey.Name = dialogViewModel.StoreyName;
                    // The name is written before SetLevels is called, and on cancel neither is
                    // changed.
                    _storey.SetLevels(dialogViewModel.CheckedLevels);
                }
            }
        }
    }
}
