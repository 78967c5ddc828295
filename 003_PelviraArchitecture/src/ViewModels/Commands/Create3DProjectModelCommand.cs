/*
 * Asks an IFC viewer app to build a 3D model of the project once the project node has been
 * activated in the transaction.
 */
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Ifc.IfcApps;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class Create3DProjectModelCommand : ProjectCommandItemBase
    {
        private readonly ProjectNode _project;
        private readonly IIfcViewerApp _ifcViewerApp;

        public Create3DProjectModelCommand(ProjectNode project, IIfcViewerApp ifcViewerApp, IPlatformCommandExecutor commandExecutor)
            : base(Properties.Resources.Create3DModel_MenuItem_Caption, McContext.Images.View3DModel, commandExecutor)
        {
            _project = project;
            _ifcViewerApp = ifcViewerApp;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // A null viewer app is allowed. The && short-circuits before ActivateNode, so the
            // project is not activated and nothing happens.
            if (_ifcViewerApp != null && transaction.ActivateNode(_project))
            {
                _ifcViewerApp.Create3DModel(_project);
            }
        }
    }
}
