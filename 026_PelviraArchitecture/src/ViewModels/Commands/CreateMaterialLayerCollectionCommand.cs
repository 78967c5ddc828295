/*
 * Creates a new material layer collection in a material group. The group is activated, a layers
 * dialog is opened for the group's category, and on confirmation the collection and name entered
 * there are added to the group. Cancelling the dialog or failing activation leaves the group
 * unchanged.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Команда создания нового набора слоев.
    /// </summary>
    internal class CreateMaterialLayerCollectionCommand : ProjectCommandItemBase
    {
        private readonly MaterialGroupNode _materialGroup;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Создает экземпляр класса <see cref="CreateMaterialLayerCollectionCommand"/>.
        /// </summary>
        /// <param name="materialGroup">Группа, в которую будет добавлен новый набор слоев.</param>
        /// <param name="dialogManager">Менеджер диалогов.</param>
        /// <param name="platformCommandExecutor">Исполнитель команд.</param>
        public CreateMaterialLayerCollectionCommand(MaterialGroupNode materialGroup, IDialogManager dialogManager, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.MaterialLayerCollectionsNodeViewModel_Create_CommandCaption, AplicationServices.McContext.Images.New, platformCommandExecutor)
        {
            _materialGroup = materialGroup;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            if (transaction.ActivateNode(_materialGroup))
            {
                // The view model is seeded only with the group's category, unlike the edit
                // command, which also copies existing layers and a name into it.
                var dlgVM = new StyleMaterialLayersDialogViewModel(_materialGroup.Category);
                // The dialog is owned by the application's main window handle rather than by a
                // window supplied by the caller.
                var result = _dialogManager.ShowDialog<StyleMaterialLayersDialog>(McContext.MainWindow().Handle, dlgVM);
                if (result)
                {
                    _materialGroup.Add(dlgVM.MaterialLayerCollection, dlgVM.MaterialLayerCollectionName);
                }
            }
        }
    }
}
