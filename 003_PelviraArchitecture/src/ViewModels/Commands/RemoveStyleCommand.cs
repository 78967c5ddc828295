/*
 * Erases a style node once it is activated in the transaction. There is no confirmation prompt and
 * no check here for objects that still use the style.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class RemoveStyleCommand : ProjectCommandItemBase
    {
        private readonly StyleNode _style;

        public RemoveStyleCommand(StyleNode style, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.StyleViewModel_RemoveStyle_CommandCaption, McContext.Images.Delete, platformCommandExecutor)
        {
            this._style = style;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(this._style))
            {
                this._style.Erase();
            }
        }
    }
}
