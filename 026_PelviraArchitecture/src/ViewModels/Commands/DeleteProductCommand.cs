/*
 * Offers a remove command for a product node, erasing the product inside the command's transaction
 * once the node has been activated.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteProductCommand : ProjectCommandItemBase
    {
        private readonly ProductNodeBase _product;

        public DeleteProductCommand(ProductNodeBase product, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.Remove, McContext.Images.DellCommand, platformCommandExecutor)
        {
            _product = product;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // If activation fails, the product stays in place, and there is no confirmation prompt
            // at this point.
            if (transaction.ActivateNode(_product))
            {
                _product.Erase();
            }
        }
    }
}
