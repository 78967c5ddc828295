using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Команда, удаляющая набор слоев.
    /// </summary>
    internal class DeleteMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialGroupNode _materialsOwner;
        private readonly MaterialLayerCollectionNode _materials;

        /// <summary>
        /// Создает экземпляр класса <see cref="DeleteMaterialLayerCollectionCommand"/>.
        /// </summary>
        /// <param name="materialsOwner">Группа, в которой лежит удаляемый набор слоев.</param>
        /// <param name="materials">Набор стоев, который будет удален.</param>
        /// <param name="platformCommandExecutor">Исполнитель команд.</param>
        public DeleteMaterialLayerCollectionCommand(MaterialGroupNode materialsOwner, MaterialLayerCollectionNode materials, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.Remove, McContext.Images.Delete, platformCommandExecutor)
        {
            _materialsOwner = materialsOwner;
            _materials = materials;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // Both the owning group and the set must be active; if either fails, nothing is
            // removed.
            if (transaction.ActivateNode(_materialsOwner) &&
                transaction.ActivateNode(_materials))
            {
                _materialsOwner.Remove(_materials);
            }
        }
    }
}
