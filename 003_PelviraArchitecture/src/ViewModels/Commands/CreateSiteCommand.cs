/*
 * Adds a site with the default site name resource to the project once the project node is
 * activated in the transaction. No dialog is shown, and the name is not checked here against
 * existing sites.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateSiteCommand : ProjectCommandItemBase
    {
        private readonly ProjectNode _project;

        public CreateSiteCommand(ProjectNode project, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.AddSite, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _project = project;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_project))
            {
                _project.Sites.Create(Properties.Resources.DefaultSiteName);
            }
        }
    }
}
