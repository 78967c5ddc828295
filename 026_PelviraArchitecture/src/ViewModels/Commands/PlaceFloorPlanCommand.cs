/*
 * Places a floor plan's border on the drawing inside the project transaction. It reuses the plan's
 * existing FloorBorderNode or creates one for the plan.
 */
using System;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Methods for placing a floor plan border in a document.
    /// </summary>
    internal class PlaceFloorPlanCommand : ProjectCommandItemBase
    {
        private readonly FloorPlanNodeBase _floorPlan;

        public PlaceFloorPlanCommand(FloorPlanNodeBase floorPlan, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.PlaceToDrawing, AplicationServices.McContext.Images.Insert, platformCommandExecutor)
        {
            _floorPlan = floorPlan;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_floorPlan))
            {
                var floorBorder = _floorPlan.FloorBorder ?? new FloorBorderNode(_floorPlan);
                var ifcProjectStore = _floorPlan.Project.IfcProjectStore;
                // When the project has an IFC store, its persisted model is loaded for the
                // duration of the placement and disposed right after. With no store, the using
                // block receives null, which C# allows, and no Dispose call is made.
                using (IDisposable i = ifcProjectStore != null ? ifcProjectStore.LoadPersistedModel(ARRoot.App.FilePersister) : null)
                {
                    floorBorder.PlaceOnDrawing();   
                }
            }
        }
    }
}
