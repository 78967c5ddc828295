/*
 * Places a floor plan onto the drawing through its zone, inside the command's transaction. A zone
 * node is created first when the plan has none.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Properties;

    internal class PlacePlanCommand : ProjectCommandItemBase
    {
        private readonly FloorPlanNodeBase _plan;

        public PlacePlanCommand(FloorPlanNodeBase plan, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.PlaceToDrawing, McContext.Images.ObjOpen, platformCommandExecutor)
        {
            _plan = plan;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_plan))
            {
                var zone = _plan.Zone;
                if (zone == null)
                {
                    // The new zone is built from the plan, so placement works the same for plans
                    // that were never placed.
                    zone = new StoreyPlanZoneNode(_plan);
                }

                var ifcProjectStore = _plan.Project.IfcProjectStore;
                // The persisted model is loaded only when the project has an IFC store. C# allows
                // a null resource in using, so placement still runs without one. Any loaded model
                // is disposed once PlaceOnDrawing returns.
                using (ifcProjectStore != null ? ifcProjectStore.LoadPersistedModel(ARRoot.App.FilePersister) : null)
                    zone.PlaceOnDrawing();                
            }
        }
    }
}
