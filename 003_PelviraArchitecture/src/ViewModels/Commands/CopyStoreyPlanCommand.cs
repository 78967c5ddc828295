/*
 * Copies a storey plan to a storey chosen in a dialog. After the plan is activated, a dialog
 * prefilled with a prefixed name and an initial selection is shown. On confirmation, the target
 * storey is found by name in the plan's building, or created there, and the plan is copied to it
 * and renamed.
 */
using Pelvira.Architecture.Controls;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Ribbon;
using Pelvira.Architecture.ViewModels.StatusBarItemCommands;
using System.Linq;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CopyStoreyPlanCommand : ProjectCommandItemBase
    {
        private readonly IDialogManager _dialogManager;
        private readonly StoreyPlanNode _storeyPlan;

        public CopyStoreyPlanCommand(StoreyPlanNode storeyPlan, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.CreateCopyPlan, McContext.Images.Copy, platformCommandExecutor)
        {
            _dialogManager = dialogManager;
            _storeyPlan = storeyPlan;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_storeyPlan))
            {
                var dialogViewModel = new CopyStoreyPlanDialogViewModel(_storeyPlan)
                {
                    StoreyPlanName = string.Format("{0} {1}", Properties.Resources.CopiedNodeNamePrefix, this._storeyPlan.Name)
                };
                dialogViewModel.InitSelection();

                var result = this._dialogManager.ShowDialog<Controls.CreateStoreyPlanDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
                {
                    var storey = CopyStoreyPlanCommand.GetOrCreateStorey(_storeyPlan.Building, dialogViewModel.SelectedItem);
                    // CopyTo may return null, and then the copy is not renamed. A null storey from
                    // GetOrCreateStorey is handed to CopyTo as it is.
                    var newlyCopiedPlan = _storeyPlan.CopyTo(storey);
                    if (newlyCopiedPlan != null)
                    {
                        newlyCopiedPlan.Name = dialogViewModel.StoreyPlanName;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first storey whose name equals storeyName under ordinal string equality, or
        /// creates a storey with that name. Returns null when building is null. For example, with
        /// storeys A and B, the name B returns the existing B, while C creates a new storey C.
        /// </summary>
        internal static StandardStoreyNode GetOrCreateStorey(BuildingNode building, string storeyName)
        {
            if (building != null)
            {
                var buildingStoreys = building.Storeys;
                return buildingStoreys.FirstOrDefault(s => s.Name == storeyName) ?? buildingStoreys.Create(storeyName);
            }
            return null;
        }
    }
}
