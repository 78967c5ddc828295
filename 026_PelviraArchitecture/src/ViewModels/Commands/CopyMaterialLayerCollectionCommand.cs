using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Команда создания копии набора слоев.
    /// </summary>
    internal class CopyMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialGroupNode _materialGroup;
        private readonly MaterialLayerCollectionNode _materials;

        /// <summary>
        /// Создает экземпляр класса <see cref="CopyMaterialLayerCollectionCommand"/>.
        /// </summary>
        /// <param name="materialGroup">Группа слоев, в которую будет добавлена копия.</param>
        /// <param name="materials">Копируемый набор слоев.</param>
        /// <param name="platformCommandExecutor">Исполнитель команд.</param>
        public CopyMaterialLayerCollectionCommand(MaterialGroupNode materialGroup, MaterialLayerCollectionNode materials, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.CreateCopy, AplicationServices.McContext.Images.Copy, platformCommandExecutor)
        {
            _materialGroup = materialGroup;
            _materials = materials;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            // Both the target group and the source set must be active before the copy can be
            // added.
            if (transaction.ActivateNode(_materialGroup) &&
                transaction.ActivateNode(_materials))
            {
                // The new set is named with the copy prefix and a space in front of the source
                // name, so a set named "Walls" becomes "<prefix> Walls".
                _materialGroup.Add(_materials.Materials, 
                    Properties.Resources.CopiedNodeNamePrefix + " " + _materials.Name);
            }
        }
    }
}
