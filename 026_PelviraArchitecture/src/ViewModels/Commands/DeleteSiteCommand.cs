/*
 * Erases a site once it is activated in the transaction, using the same guard as the building and
 * storey delete commands. A confirmation box is shown only if HasAnyDbEntity(true) reports
 * entities, and the site is kept unless the user answers OK.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Команда для удаления объекта типа "Участок".
    /// </summary>
    internal class DeleteSiteCommand : ProjectCommandItemBase
    {
        private readonly SiteNode _site;
        private readonly IDialogManager _dialogManager;

        public DeleteSiteCommand(SiteNode site, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _site = site;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_site))
            {
                // When no entities are reported, the message box is skipped entirely.
                if (_site.HasAnyDbEntity(true) &&
                    System.Windows.MessageBoxResult.OK !=
                        _dialogManager.ShowMessageBox(Properties.Resources.StoreyEraseNotification,
                                                      Properties.Resources.Remove,
                                                      System.Windows.MessageBoxButton.OKCancel))
                {
                    return;
                }
                // Reached either when there are no entities or after an OK answer.
                _site.Erase();
            }
        }
    }
}
