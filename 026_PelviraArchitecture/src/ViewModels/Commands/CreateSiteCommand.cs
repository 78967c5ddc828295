/*
 * Adds a site named by the DefaultSiteName resource to the project's sites. This happens only
 * after the project node has been activated in the transaction the base class supplies.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Командда для создания объекта типа "Участок"
    /// </summary>
    internal class CreateSiteCommand : ProjectCommandItemBase
    {
        private readonly ProjectNode _project;

        public CreateSiteCommand(ProjectNode project, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.AddSite, McContext.Images.New, platformCommandExecutor)
        {
            _project = project;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_project))
            {
                _project.Sites.Create(Properties.Resources.DefaultSiteName);
            }
        }
    }
}
