/*
 * Edits an existing storey by reopening the storey-creation dialog, seeded with the storey's
 * current name and its building. On confirmation the storey is renamed and its levels are replaced
 * with the checked ones; a cancel changes nothing.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class EditStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;
        private readonly IDialogManager _dialogManager;

        public EditStandardStoreyCommand(StandardStoreyNode storey, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.Edit, McContext.Images.Modify, platformCommandExecutor)
        {
            _storey = storey;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // Uses the same view model type as creation, with the current name as the value
                // shown at first.
                var createStandardStoreyDialogViewModel = new CreateStandardStoreyDialogViewModel(_storey.Name, _storey.Building);
                var mainWindowHandle = McContext.MainWindow().Handle;
                if (_dialogManager.ShowDialog<CreateStandardStoreyDialog>(mainWindowHandle, createStandardStoreyDialogViewModel))
                {
                    // The rename runs before SetLevels, and both run within the transaction in
                    // which the storey was activated.
                    _storey.Name = createStandardStoreyDialogViewModel.StoreyName;
                    _storey.SetLevels(createStandardStoreyDialogViewModel.CheckedLevels);
                }
            }
        }
    }
}
