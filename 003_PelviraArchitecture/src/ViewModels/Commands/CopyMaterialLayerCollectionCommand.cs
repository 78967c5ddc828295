/*
 * Duplicates a material layer collection inside a material store. The store and the source
 * collection are both activated in the transaction, and then the source's materials are added to
 * the store under a prefixed name.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CopyMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialManagerStoreNode _store;
        private readonly MaterialLayerCollectionNode _materials;

        public CopyMaterialLayerCollectionCommand(
            MaterialManagerStoreNode store,
            MaterialLayerCollectionNode materials,
            IPlatformCommandExecutor platformCommandExecutor
            )
            : base(Pelvira.Architecture.Properties.Resources.CreateCopy, McContext.Images.Copy, platformCommandExecutor)
        {
            _store = store;
            _materials = materials;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // Because of the && operator, the collection is activated only after the store's
            // activation succeeds.
            if (transaction.ActivateNode(_store) && transaction.ActivateNode(_materials))
            {
                // The name is the copy prefix resource, a space, and the source name. For example,
                // a source named Wall with a prefix of Copy becomes "Copy Wall".
                _store.Add(_materials.Materials, string.Format("{0} {1}", Properties.Resources.CopiedNodeNamePrefix, _materials.Name));
            }
        }
    }
}
