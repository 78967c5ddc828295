/*
 * Erases a floor plan after activating it. It first asks for confirmation when the plan has a
 * placed floor border or when other floor plans depend on it.
 */
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Deletes floor plan.
    /// </summary>
    internal class DeleteFloorPlanCommand : ProjectCommandItemBase
    {
        private readonly FloorPlanNode _floorPlan;
        private readonly IDialogManager _dialogManager;

        public DeleteFloorPlanCommand(FloorPlanNode floorPlan, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _floorPlan = floorPlan;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_floorPlan))
            {
                var anyDependent = _floorPlan.GetDependentFloorPlans().Any();
                var floorBorder = _floorPlan.FloorBorder;
                // A null border counts as not placed. When neither condition holds, the plan is
                // erased without a prompt.
                if ((floorBorder != null && floorBorder.IsPlaced) || anyDependent)
                {
                    // The dependent-plans message takes precedence. A plan with dependents shows
                    // FloorPlanEraseNotification2 whether or not its border is placed, and one
                    // with only a placed border shows FloorPlanEraseNotification. Any answer other
                    // than OK returns before Erase.
                    if (System.Windows.MessageBoxResult.OK != _dialogManager.ShowMessageBox(
                        anyDependent ? Properties.Resources.FloorPlanEraseNotification2 : Properties.Resources.FloorPlanEraseNotification,
                        Properties.Resources.Remove,
                        System.Windows.MessageBoxButton.OKCancel))
                    { return; }
                }
                _floorPlan.Erase(); 
            }
        }
    }
}
