/*
 * Offers a project-level command that asks the ArchApp instance to build a 3D model of a project
 * inside the command's transaction.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class Create3DProjectModelCommand : ProjectCommandItemBase
    {
        private readonly ProjectNode _project;
        /// <summary>
        /// Holds the ArchApp given to the constructor; when it is null the command does nothing.
        /// </summary>
        private readonly ArchApp _ifcViewerApp;

        public Create3DProjectModelCommand(ProjectNode project, ArchApp archApp, IPlatformCommandExecutor commandExecutor)
            : base (Resources.Create3DModel_MenuItem_Caption, McContext.Images.OpenGl, commandExecutor)
        {
            _project = project;
            _ifcViewerApp = archApp;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // The null check comes first, so ActivateNode is not called when there is no app.
            if (_ifcViewerApp != null && transaction.ActivateNode(_project))
            {
                _ifcViewerApp.Create3DModel(_project);
            }
        }
    }
}
