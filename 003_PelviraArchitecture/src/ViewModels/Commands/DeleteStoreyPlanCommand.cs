/*
 * Erases a storey plan after activating it. A warning is shown first when other plans depend on it
 * or when its zone is placed on the drawing, and the warning text depends on which of these holds.
 */
using System.Linq;
using System.Windows;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly StoreyPlanNode _storeyPlan;
        private readonly IDialogManager _dialogManager;

        public DeleteStoreyPlanCommand(StoreyPlanNode storeyPlan, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _storeyPlan = storeyPlan;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storeyPlan))
            {
                var dependentPlans = _storeyPlan.GetDependentPlans();
                var hasDependentPlans = dependentPlans.Any();
                // A plan without a zone counts as not placed.
                var isPlacedOnDrawing = (_storeyPlan.Zone != null && _storeyPlan.Zone.IsPlaced);
                if (isPlacedOnDrawing || hasDependentPlans)
                {
                    // Dependent plans decide the text first. With dependents, the second
                    // notification is shown even if the zone is also placed; a placed plan with no
                    // dependents gets the first notification.
                    var showMessageResult = _dialogManager.ShowMessageBox(
                        hasDependentPlans ? Pelvira.Architecture.Properties.Resources.StoreyPlanEraseNotification2 : Pelvira.Architecture.Properties.Resources.StoreyPlanEraseNotification, 
                        Pelvira.Architecture.Properties.Resources.Remove, 
                        MessageBoxButton.OKCancel);
                    // Only OK goes on to Erase.
                    if (showMessageResult != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                _storeyPlan.Erase();
            }
        }
    }
}
