/*
 * Erases a site after activating it. Only a site whose HasInsertions(true) returns true triggers
 * an OK/Cancel box, which reuses the storey erase notification text.
 */
using System.Windows;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteSiteCommand : ProjectCommandItemBase
    {
        private readonly SiteNode _site;
        private readonly IDialogManager _dialogManager;

        public DeleteSiteCommand(SiteNode site, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _site = site;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_site))
            {
                // Any answer other than OK returns before Erase and leaves the site in place. A
                // site without insertions is erased directly.
                if (_site.HasInsertions(true))
                {
                    var showMessageResult = _dialogManager.ShowMessageBox(Pelvira.Architecture.Properties.Resources.StoreyEraseNotification,
                        Pelvira.Architecture.Properties.Resources.Remove, MessageBoxButton.OKCancel);
                    if (showMessageResult != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                _site.Erase();
            }
        }
    }
}
