/*
 * Adds a storey plan with the default plan name resource to a standard storey once the storey is
 * activated in the transaction. No dialog is involved.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly StandardStoreyNode _storey;

        public CreateStoreyPlanCommand(StandardStoreyNode storey, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.CreateStoreyPlanDialogCaption, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _storey = storey;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storey))
            {
                // Each run creates one more plan with the same default name, and no uniqueness
                // check is made here.
                _storey.StoreyPlans.Create(Pelvira.Architecture.Properties.Resources.NewStoreyPlanName);
            }
        }
    }
}
