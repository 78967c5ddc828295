/*
 * Places a floor plan on the drawing after activating it. A StoreyPlanZoneNode is created for the
 * plan when it has no zone, and the project's persisted IFC model is kept loaded while the zone is
 * placed.
 */
using McProject;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Ribbon;
using System;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class PlacePlanCommand : ProjectCommandItemBase
    {
        private readonly FloorPlanNodeBase _plan;

        public PlacePlanCommand(FloorPlanNodeBase plan, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.PlaceToDrawing, McContext.Images.CompontsPalletBmp, platformCommandExecutor)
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
                    zone = new StoreyPlanZoneNode(_plan);
                }
                var ifcProjectStore = _plan.Project.IfcProjectStore;
                // When the project has no IfcProjectStore, this stays null. A using block on null
                // is allowed in C# and disposes nothing, so placement still runs.
                IDisposable storeToKeepLoadedModel = null;
                if (ifcProjectStore != null)
                {
                    storeToKeepLoadedModel = ifcProjectStore.LoadPersistedModel(ARRoot.App.FilePersister);
                }
                using (storeToKeepLoadedModel)
                {
                    zone.PlaceOnDrawing();
                }

            }
        }
    }
}
