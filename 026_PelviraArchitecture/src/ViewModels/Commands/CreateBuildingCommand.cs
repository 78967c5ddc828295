/*
 * Creates a building on a site inside the project transaction and gives its ubiquitous floor plan
 * two default line axes through the origin.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Creates a building with its ubitiquous floor plan and axes.
    /// </summary>
    internal class CreateBuildingCommand : ProjectCommandItemBase
    {
        private readonly SiteNode _site;

        public CreateBuildingCommand(SiteNode site, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.AddBuilding, AplicationServices.McContext.Images.New, platformCommandExecutor)
        {
            _site = site;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // Nothing is created when the site cannot be activated.
            if (transaction.ActivateNode(_site))
            {
                var building = _site.Buildings.Create(Properties.Resources.BuildingName);
                var ubiquitousFloorPlan = building.UbiquitousFloorPlan;
                var xAxis = new AxisNode(ubiquitousFloorPlan);
                // The X axis runs from the origin to (1, 0, 0) and the Y axis to (0, 1, 0), so
                // both are unit-length segments along the world axes.
                xAxis.SetupLineAxis(AxisNode.DefaultXAxisName, Point3d.Origin, new Point3d(1d, 0d, 0d));
                var yAxis = new AxisNode(ubiquitousFloorPlan);
                yAxis.SetupLineAxis(AxisNode.DefaultYAxisName, Point3d.Origin, new Point3d(0d, 1d, 0d));
            }
        }
    }
}
