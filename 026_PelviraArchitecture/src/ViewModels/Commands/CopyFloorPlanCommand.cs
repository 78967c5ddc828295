/*
 * Offers a project-tree command that duplicates a floor plan onto a storey of the same building.
 * Inside the transaction passed to ActionBase it activates the source plan, prepares a dialog view
 * model with a prefixed default name, and shows it modally over the main window. Only when the
 * dialog is confirmed does it find the target storey by name (creating it if absent), copy the
 * plan there and rename the copy.
 */
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CopyFloorPlanCommand : ProjectCommandItemBase
    {
        private readonly IDialogManager _dialogManager;
        private readonly FloorPlanNode _floorPlan;

        public CopyFloorPlanCommand(FloorPlanNode floorPlan, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base (Resources.CreateCopy_WithEllipsis, McContext.Images.Copy, platformCommandExecutor)
        {
            _dialogManager = dialogManager;
            _floorPlan = floorPlan;
        }


        /// <summary>
        /// Each step is gated, so a failed activation or a cancelled dialog copies and creates
        /// nothing.
        /// </summary>
        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_floorPlan))
            {
                // The default name joins the prefix and the source name with a single space, e.g.
                // prefix P and plan "Ground" give "P Ground".
                var copyFloorPlanDialogViewModel = new CopyFloorPlanDialogViewModel(_floorPlan)
                {
                    FloorPlanName = string.Format("{0} {1}", Resources.CopiedNodeNamePrefix, _floorPlan.Name)
                };
                // Called before ShowDialog, so the selection state is ready when the dialog opens.
                copyFloorPlanDialogViewModel.InitSelection();
                var mainWindowHandle = McContext.MainWindow().Handle;
                if (_dialogManager.ShowDialog<CreateFloorPlanDialog>(mainWindowHandle, copyFloorPlanDialogViewModel))
                {
                    // The storey is looked up in the source plan's own building, so the copy stays
                    // in that building; if the plan has no building, the target is null and is
                    // passed to CopyTo unchanged.
                    var targetStorey = GetOrCreateStorey(_floorPlan.Building, copyFloorPlanDialogViewModel.SelectedItem);
                    var copiedFloorPlan = _floorPlan.CopyTo(targetStorey);
                    // CopyTo can return null, in which case the rename is skipped.
                    if (copiedFloorPlan != null)
                    {
                        copiedFloorPlan.Name = copyFloorPlanDialogViewModel.FloorPlanName;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first storey whose name matches exactly (case-sensitive string ==),
        /// otherwise creates a storey with that name and no levels; if names are duplicated, the
        /// first match wins, and a null building yields null.
        /// </summary>
        internal static StandardStoreyNode GetOrCreateStorey(BuildingNode building, string storeyName)
        {
            if (building == null) return null;

            var storeys = building.Storeys;
            return storeys.FirstOrDefault(storey => storey.Name == storeyName) ?? storeys.Create(storeyName, Enumerable.Empty<LevelNode>());
        }
    }
}
