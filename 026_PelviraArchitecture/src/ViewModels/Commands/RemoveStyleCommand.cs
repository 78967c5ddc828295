/*
 * Erases a style node inside the project transaction with no confirmation prompt. If activating
 * the style fails, nothing happens.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Deletes style from its style group.
    /// </summary>
    internal class RemoveStyleCommand : ProjectCommandItemBase
    {
        private readonly StyleNode _style;

        public RemoveStyleCommand(StyleNode style, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.StyleViewModel_RemoveStyle_CommandCaption, McContext.Images.Delete, platformCommandExecutor)
        {
            _style = style;
        }

        protected override void ActionBase(Persistance.NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_style))
            {
                // Unlike the building and storey delete commands, no check for database entities
                // comes before the erase.
                _style.Erase();
            }
        }
    }
}
