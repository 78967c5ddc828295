/*
 * Creates a standard storey in a building. After the building is activated, a storey dialog seeded
 * with the default new-storey name and the building is shown over the main window. On
 * confirmation, a storey is created with the entered name and the levels checked in the dialog.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateStandardStoreyCommand : ProjectCommandItemBase
    {
        private readonly BuildingNode _ownerBuilding;
        private readonly IDialogManager _dialogManager;

        public CreateStandardStoreyCommand(BuildingNode ownerBuilding, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.CreateStandardStoreyDialogCaption, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _ownerBuilding = ownerBuilding;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_ownerBuilding))
            {
                var dialogViewModel = new CreateStandardStoreyDialogViewModel(Properties.Resources.NewStoreyName, _ownerBuilding);
                var result = this._dialogManager.ShowDialog<CreateStandardStoreyDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
                {
                    // EditStandardStoreyCommand uses the same dialog type and view model. Here the
                    // checked levels go to Storeys.Create rather than to SetLevels on an existing
                    // storey.
                    _ownerBuilding.Storeys.Create(dialogViewModel.StoreyName, dialogViewModel.CheckedLevels);
                }
            }
        }
    }
}
