/*
 * Erases one storey object from the project inside the transaction that ActionBase receives. It
 * asks for no confirmation, and the erase runs only after the transaction activates the object.
 */
namespace Pelvira.Architecture.ViewModels.Commands
{
    using Pelvira.AplicationServices;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Properties;

    internal class DeletePlanObjectCommand : ProjectCommandItemBase
    {
        private readonly StoreyObjectNode _planObject;

        public DeletePlanObjectCommand(StoreyObjectNode planObject, IPlatformCommandExecutor platformCommandExecutor)
          : base(Resources.Remove, McContext.Images.Erase, platformCommandExecutor)
        {
            _planObject = planObject;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_planObject))
            {
                _planObject.Erase();
            }
        }
    }
}
