/*
 * Erases a single storey object node once it is activated in the transaction. Unlike the building,
 * site, storey and plan delete commands, it asks for no confirmation.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeletePlanObjectCommand : ProjectCommandItemBase
    {
        private readonly StoreyObjectNode _planObject;

        public DeletePlanObjectCommand(StoreyObjectNode planObject, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            this._planObject = planObject;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(this._planObject))
            {
                _planObject.Erase();
            }
        }
    }
}
