/*
 * Tree node for one material layer collection whose commands edit, delete and copy it within a
 * material store. The store is not passed to the constructor; it must be assigned to
 * MaterialsStore before commands are built, or the node offers no commands.
 */
using System.Collections.Generic;
using Pelvira.Architecture.EntityTypes.Definitions;

namespace Pelvira.Architecture.ViewModels
{
	class MaterialLayerCollectionNodeViewModel
		: PropertySetViewModel
	{
		private readonly MaterialLayerCollectionNode _materialLayerCollectionNode;

		public MaterialLayerCollectionNodeViewModel(
			MaterialLayerCollectionNode materialLayerCollectionNode,
			SolutionTreeViewModel treeView,
			ArchTreeNodeViewModel parent)
			: base(materialLayerCollectionNode, treeView, parent)
		{
			_materialLayerCollectionNode = materialLayerCollectionNode;
		}

		public MaterialManagerStoreNode MaterialsStore
		{
			get;
			set;
		}

		protected override IEnumerable<Wpf.ViewModels.Commands.ICommandItem> InitCommandsCore()
		{
			var commands = new List<Wpf.ViewModels.Commands.ICommandItem>();

			if (MaterialsStore != null)
			{
				// Editing needs only the store's category, while deleting and copying act on the
				// store itself.
				var editCommand = new Commands.EditMaterialLayerCollectionCommand(
					MaterialsStore.Category,
					_materialLayerCollectionNode,
					DialogManager.Instance,
					PlatformCommandExecutor);

				commands.Add(editCommand);

				commands.Add(new Commands.DeleteMaterialLayerCollectionCommand(
					MaterialsStore,
					_materialLayerCollectionNode,
					PlatformCommandExecutor));

				commands.Add(new Commands.CopyMaterialLayerCollectionCommand(
					MaterialsStore,
					_materialLayerCollectionNode,
					PlatformCommandExecutor));
			}

			return commands;
		}


	}
}
