/*
 * Edits an existing material layer collection in a dialog. After the collection node is activated,
 * the dialog gets its name and a new list of cloned layers. The edited layers and name are written
 * back only on confirmation. Copy builds that separate list, so the dialog works on cloned layers
 * rather than on the node's own collection.
 */
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Materials;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
	internal class EditMaterialLayerCollectionCommand : ProjectCommandItemBase
	{
        private StoreyObjectCategory _category;
		private readonly MaterialLayerCollectionNode _materials;
		private readonly IDialogManager _dialogManager;

		public EditMaterialLayerCollectionCommand(
            StoreyObjectCategory category,
            MaterialLayerCollectionNode materials,
			IDialogManager dialogManager,
			IPlatformCommandExecutor platformCommandExecutor
		)
			: base(Pelvira.Architecture.Properties.Resources.Edit, McContext.Images.EditBtn, platformCommandExecutor)
		{
            _materials = materials;
			_dialogManager = dialogManager;
            _category = category;
		}

		protected override void ActionBase(RepositoryTransaction transaction, object parameter)
		{
			if (transaction.ActivateNode(_materials))
			{
				var dialogViewModel = new StyleMaterialLayersDialogViewModel(_category);

				// Working on a copy means the node changes only through the two assignments made
				// after a true result.
				dialogViewModel.MaterialLayerCollection = Copy(_materials.Materials);
				dialogViewModel.MaterialLayerCollectionName = _materials.Name;

				var result = this._dialogManager.ShowDialog<StyleMaterialLayersDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
				{
					_materials.Materials = dialogViewModel.MaterialLayerCollection;
					_materials.Name = dialogViewModel.MaterialLayerCollectionName;
				}
			}
		}

        /// <summary>
        /// Returns a new MaterialLayerCollection holding each layer's Clone, cast to MaterialLayer,
        /// in source order. An empty source gives an empty collection.
        /// </summary>
        public static MaterialLayerCollection Copy(MaterialLayerCollectionBase materials)
		{
            var ret = new MaterialLayerCollection();
			
            foreach (var material in materials)
				ret.Add((MaterialLayer)material.Clone());

			return ret;
		}
	}
}
