/*
 * Copies a storey plan to a storey chosen by the user, inside the repository transaction that the
 * base command passes to ActionBase. The source plan is activated first, then a dialog opens with
 * a prefixed copy name already filled in. If the user confirms, the target storey is found by name
 * in the plan's building, or created there when no storey has that name. The plan is then copied
 * to that storey, and the copy gets the name typed in the dialog.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using System.Linq;
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Controls;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Properties;
    using Pelvira.Architecture.ViewModels.Collections;

    internal class CopyStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly IDialogManager _dialogManager;
        private readonly StoreyPlanNode _storeyPlan;

        public CopyStoreyPlanCommand(StoreyPlanNode storeyPlan, IDialogManager dialogManager,
            IPlatformCommandExecutor platformCommandExecutor)
                : base(Resources.CreateCopyPlan, McContext.Images.Copy, platformCommandExecutor)
        {
            _dialogManager = dialogManager;
            _storeyPlan = storeyPlan;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storeyPlan))
            {
                var newStoreyPlanViewModel = new CopyStoreyPlanDialogViewModel(_storeyPlan) { StoreyPlanName = string.Format("{0} {1}", Resources.CopiedNodeNamePrefix, _storeyPlan.Name) };
                newStoreyPlanViewModel.InitSelection();
                // Nothing is copied or created unless the dialog returns true.
                if (_dialogManager.ShowDialog<CreateStoreyPlanDialog>(McContext.MainWindow().Handle, newStoreyPlanViewModel))
                {
                    StandardStoreyNode selectedStorey = GetOrCreateStorey(_storeyPlan.Building, newStoreyPlanViewModel.SelectedItem);
                    var storeyPlan = _storeyPlan.CopyTo(selectedStorey);
                    // CopyTo can return null, and then the rename is skipped.
                    if (storeyPlan != null)
                    {
                        storeyPlan.Name = newStoreyPlanViewModel.StoreyPlanName;
                    }
                }
            }
        }

        /// <summary>
        /// Matches storey names exactly and case-sensitively, and takes the first match. For
        /// example, with storeys "1" and "2", asking for "3" creates storey "3" and returns it. A
        /// null building yields null.
        /// </summary>
        internal static StandardStoreyNode GetOrCreateStorey(BuildingNode building, string storeyName)
        {
            if (building != null)
            {
                var storeys = building.Storeys;
                var result = storeys.FirstOrDefault(s => s.Name == storeyName) ?? storeys.Create(storeyName, null);
                return result;
            }

            return null;
        }
    }
}
