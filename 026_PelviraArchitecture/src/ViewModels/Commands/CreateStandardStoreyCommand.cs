/*
 * Adds a storey to a building. After activating the building in the command's transaction, it
 * shows a modal storey dialog seeded with the default storey name and the building. It creates the
 * storey only when the dialog is confirmed; EditStandardStoreyCommand uses the same dialog and
 * view model type.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly BuildingNode _ownerBuilding;
        private readonly IDialogManager _dialogManager;

        public CreateStandardStoreyCommand(BuildingNode ownerBuilding, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.CreateStandardStoreyDialogCaption, McContext.Images.NewPoint, platformCommandExecutor)
        {
            _ownerBuilding = ownerBuilding;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_ownerBuilding))
            {
                // The view model receives the owner building, and after confirmation its
                // CheckedLevels become the new storey's levels.
                var createStandardStoreyDialogViewModel = new CreateStandardStoreyDialogViewModel(Resources.NewStoreyName, _ownerBuilding);
                var mainWindowHandle = McContext.MainWindow().Handle;
                // A false result, such as a cancel, leaves the building unchanged.
                if (_dialogManager.ShowDialog<CreateStandardStoreyDialog>(mainWindowHandle, createStandardStoreyDialogViewModel))
                {
                    _ownerBuilding.Storeys.Create(createStandardStoreyDialogViewModel.StoreyName, createStandardStoreyDialogViewModel.CheckedLevels);
                }
            }
        }
    }
}
