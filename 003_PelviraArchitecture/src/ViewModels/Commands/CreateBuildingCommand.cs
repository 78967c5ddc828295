/*
 * Adds a building with the default building name resource to a site once the site is activated.
 * The new building's UbiquitousPlan then gets two line axes through the origin.
 */
using McPlan;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateBuildingCommand : ProjectCommandItemBase
    {
        private readonly SiteNode _site;

        public CreateBuildingCommand(SiteNode site, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.AddBuilding, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _site = site;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_site))
            {
                var building = _site.Buildings.Create(Properties.Resources.BuildingName);

                var plan = building.UbiquitousPlan;
                var xaxis = new AxisNode(plan);
                // The X axis runs from the origin to (1, 0, 0) and the Y axis to (0, 1, 0). Each
                // AxisNode receives the plan through its constructor, and nothing else here adds
                // it.
                xaxis.SetupLineAxis(AxisNode.DefaultXAxisName, Point3d.Origin, new Point3d(1, 0, 0));

                var yaxis = new AxisNode(plan);
                yaxis.SetupLineAxis(AxisNode.DefaultYAxisName, Point3d.Origin, new Point3d(0, 1, 0));
            }
        }
    }
}
