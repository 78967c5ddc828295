/*
 * Erases a storey plan inside the command's transaction. It asks for confirmation first when the
 * plan is already placed on a drawing or other plans depend on it. Plans with neither condition
 * are erased at once, with no prompt.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using System.Linq;
    using System.Windows;
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Properties;

    internal class DeleteStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly StoreyPlanNode _storeyPlan;
        private readonly IDialogManager _dialogManager;

        public DeleteStoreyPlanCommand(StoreyPlanNode storeyPlan, IDialogManager dialogManager,
            IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.Remove, McContext.Images.Erase, platformCommandExecutor)
        {
            _storeyPlan = storeyPlan;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storeyPlan))
            {
                // Any() stops at the first dependent plan, so the check costs little even when
                // many plans depend on this one.
                bool hasDependents = _storeyPlan.GetDependentPlans().Any();
                // A plan with no zone counts as not placed, which also keeps IsPlaced from being
                // read through a null zone.
                bool isPlaced = _storeyPlan.Zone != null && _storeyPlan.Zone.IsPlaced;
                if (isPlaced || hasDependents)
                {
                    if (MessageBoxResult.OK !=
                        _dialogManager.ShowMessageBox(
                            hasDependents
                                ? Resources.StoreyPlanEraseNotification2
                                : Resources.StoreyPlanEraseNotification,
                            Resources.Remove, MessageBoxButton.OKCancel))
                    {
                        // Any answer other than OK, including Cancel, leaves the plan in place.
                        return;
                    }
                }
                
                _storeyPlan.Erase();
            }

        }
    }
}
