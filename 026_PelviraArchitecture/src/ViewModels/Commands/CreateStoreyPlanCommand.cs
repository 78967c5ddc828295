/*
 * Adds a new storey plan, under the default name from the resources, to one given storey. Nothing
 * is created if the transaction cannot activate that storey.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Properties;

    internal class CreateStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;

        public CreateStoreyPlanCommand(StandardStoreyNode storey, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.CreateStoreyPlanDialogCaption, McContext.Images.CreateObj, platformCommandExecutor)
        {
            _storey = storey;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // Every run adds another plan with the same default name, so names can repeat.
                _storey.StoreyPlans.Create(Resources.NewStoreyPlanName);
            }
        }
    }
}
