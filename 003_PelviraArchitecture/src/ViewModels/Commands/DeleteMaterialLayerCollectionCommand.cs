/*
 * Removes a material layer collection from its owning store. Both the store and the collection
 * must be activated in the transaction, and removal goes through the store's Remove rather than by
 * erasing the collection node.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class DeleteMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialManagerStoreNode _materialsOwner;
        private readonly MaterialLayerCollectionNode _materials;

        public DeleteMaterialLayerCollectionCommand(
            MaterialManagerStoreNode materialsOwner, 
            MaterialLayerCollectionNode materials, 
            IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _materialsOwner = materialsOwner;
            _materials = materials;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // Because of the && operator, the collection is activated only after the store's
            // activation succeeds.
            if (transaction.ActivateNode(_materialsOwner) && transaction.ActivateNode(_materials))
            {
                _materialsOwner.Remove(_materials);
            }
        }
    }
}
