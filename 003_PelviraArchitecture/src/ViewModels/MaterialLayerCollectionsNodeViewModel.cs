/*
 * Tree node for a material store that calls Refresh whenever the store's collection changes, and
 * offers one command to create a new layer collection. Its icon comes from the category captured
 * at construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Pelvira.Architecture.EntityTypes;
using Pelvira.Architecture.EntityTypes.Definitions;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels
{
	class MaterialLayerCollectionsNodeViewModel
		: ArchTreeNodeViewModel
		, System.IDisposable
	{
		private readonly MaterialManagerStoreNode _materialsStore;
		private readonly StoreyObjectCategory _storeyObjectCategory;

		internal MaterialLayerCollectionsNodeViewModel(
			MaterialManagerStoreNode materialsStore,
			SolutionTreeViewModel treeView,
			ArchTreeNodeViewModel parent)
			: base(materialsStore, treeView, parent)
		{
			_materialsStore = materialsStore;
			_materialsStore.CollectionChanged += MaterialsStoreCollectionChanged;
			// The category is read once, so the icon follows the category the store had when this
			// node was made.
			_storeyObjectCategory = _materialsStore.Category;
		}

		// Обработчик изменения коллекции размещенных в проекте материалов.
		void MaterialsStoreCollectionChanged(object sender, System.EventArgs e)
		{
			Refresh();
		}


		protected override ImageSource ImageCore
		{
			get { return McArchProjectTreeViewModelBuilder.GetImage(_storeyObjectCategory.Type); }
		}

		protected override IEnumerable<Wpf.ViewModels.Commands.ICommandItem> InitCommandsCore()
		{
			var commands = new List<Wpf.ViewModels.Commands.ICommandItem>
			{
				new Commands.CreateMaterialLayerCollectionCommand(_materialsStore, DialogManager.Instance,
					PlatformCommandExecutor)
			};
			return commands;
		}

		public void Dispose()
		{
			// Unsubscribing stops further refreshes and releases the store's reference to this
			// object through the handler.
			_materialsStore.CollectionChanged -= MaterialsStoreCollectionChanged;
		}
	}
}
