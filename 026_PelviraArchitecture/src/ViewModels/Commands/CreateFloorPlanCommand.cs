/*
 * Offers a command that adds a floor plan with the default resource name to a storey, once that
 * storey is activated in the command's transaction.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateFloorPlanCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;

        public CreateFloorPlanCommand(StandardStoreyNode storey, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.CreateFloorPlanDialogCaption, McContext.Images.NewPoint, platformCommandExecutor)
        {
            _storey = storey;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // No dialog is shown, so every run calls Create with the same default name.
                _storey.FloorPlans.Create(Resources.NewFloorPlanName);
            }
        }
    }
}
