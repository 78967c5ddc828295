/*
 * Creates a new material layer collection in a material store. After the store is activated, a
 * layers dialog set up with the store's category is shown over the main window. On confirmation,
 * the collection and name entered there are added to the store; cancelling leaves the store
 * unchanged.
 */
using Pelvira.Architecture.Controls;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class CreateMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialManagerStoreNode _materialLayersCollectionStore;
        private readonly IDialogManager _dialogManager;

        public CreateMaterialLayerCollectionCommand(
            MaterialManagerStoreNode materialLayersCollectionStore,
            IDialogManager dialogManager,
            IPlatformCommandExecutor platformCommandExecutor
            )
            : base(Pelvira.Architecture.Properties.Resources.MaterialLayerCollectionsNodeViewModel_Create_CommandCaption, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _materialLayersCollectionStore = materialLayersCollectionStore;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_materialLayersCollectionStore))
            {
                // The dialog starts only from the store's category. Unlike the edit command, no
                // existing layers are copied into it, so the collection is built entirely in the
                // dialog.
                var dialogViewModel = new StyleMaterialLayersDialogViewModel(_materialLayersCollectionStore.Category);
                var result = _dialogManager.ShowDialog<StyleMaterialLayersDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
                {
                    _materialLayersCollectionStore.Add(dialogViewModel.MaterialLayerCollection, dialogViewModel.MaterialLayerCollectionName);
                }
            }
        }
    }
}
