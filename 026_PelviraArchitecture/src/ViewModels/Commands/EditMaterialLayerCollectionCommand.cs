/*
 * Edits a material layer collection node through the layers dialog without touching the node until
 * the user confirms. ActionBase activates the node and fills the dialog view model with a cloned
 * copy of the node's layers and its current name. On confirmation it writes the edited collection
 * and name back, and cancelling discards the copy. Copy is the static helper that builds that
 * separate collection.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Команда редактирования набора слоев.
    /// </summary>
    internal class EditMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        /// <summary>
        /// The category is taken from the caller, not read from the node, and is used only to set
        /// up the dialog view model.
        /// </summary>
        private StyleCategory _category;
        private readonly MaterialLayerCollectionNode _materials;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Создает экземпляр класса <see cref="EditMaterialLayerCollectionCommand"/>.
        /// </summary>
        /// <param name="category">Категория слоев.</param>
        /// <param name="materials">Набор стоев, который будет редактироваться.</param>
        /// <param name="dialogManager">Менеджер диалогов.</param>
        /// <param name="platformCommandExecutor">Исполнитель команд.</param>
        public EditMaterialLayerCollectionCommand(StyleCategory category, MaterialLayerCollectionNode materials, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Edit, McContext.Images.Redefine, platformCommandExecutor)
        {
            _materials = materials;
            _dialogManager = dialogManager;
            _category = category;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_materials))
            {
                var dlgVM = new StyleMaterialLayersDialogViewModel(_category);
                // Because the dialog receives clones, edits made in the dialog and then cancelled
                // do not reach the node's own layer objects.
                dlgVM.MaterialLayerCollection = Copy(_materials.Materials);
                dlgVM.MaterialLayerCollectionName = _materials.Name;
                var result = _dialogManager.ShowDialog<StyleMaterialLayersDialog>(McContext.MainWindow().Handle, dlgVM);
                if (result)
                {
                    // Both values are assigned only after a true result, so a cancel keeps the
                    // original layers and name.
                    _materials.Materials = dlgVM.MaterialLayerCollection;
                    _materials.Name = dlgVM.MaterialLayerCollectionName;
                }
            }
        }

        /// <summary>
        /// Builds a new MaterialLayerCollection holding the Clone of each source layer, in the same
        /// order. An empty source yields an empty collection.
        /// </summary>
        public static MaterialLayerCollection Copy(MaterialLayerCollectionBase materials)
        {
            var result = new MaterialLayerCollection();
            // The foreach casts each element to MaterialLayer, so an element of another type
            // throws InvalidCastException.
            foreach (MaterialLayer layer in materials)
            {
                result.Add((MaterialLayer)layer.Clone());
            }
            return result;
        }
    }
}
