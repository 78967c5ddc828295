/*
 * Tree view model for one material layer collection, offering edit, delete and copy commands for
 * it. These commands need the owning material group, which is not set in the constructor but
 * assigned through MaterialGroup; until it is assigned, InitCommandsCore yields no commands.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels
{
	internal class MaterialLayerCollectionNodeViewModel : ArchTreeNodeViewModelBase
	{
		private readonly MaterialLayerCollectionNode _materialLayerCollectionNode;

		public MaterialLayerCollectionNodeViewModel(
			MaterialLayerCollectionNode materialLayerCollectionNode,
			SolutionTreeViewModel treeView,
			TreeNodeViewModel parent)
			: base(materialLayerCollectionNode, treeView, parent)
		{
			this._materialLayerCollectionNode = materialLayerCollectionNode;
		}

		public MaterialGroupNode MaterialGroup { get; set; }

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			List<ICommandItem> commands = new List<ICommandItem>();
			// Without a group, the category and owner that the commands take are unavailable, so
			// the list stays empty.
			if (MaterialGroup == null)
			{
				return commands;
			}
			// Editing uses the group's category and the shared dialog manager, while delete and
			// copy take the whole group.
			var editCommand = new EditMaterialLayerCollectionCommand(MaterialGroup.Category, _materialLayerCollectionNode, DialogManager.Instance, this.PlatformCommandExecutor);
			commands.Add(editCommand);
			
			if(MaterialGroup != null)
			{
				commands.Add(new DeleteMaterialLayerCollectionCommand(MaterialGroup, _materialLayerCollectionNode, this.PlatformCommandExecutor));
				commands.Add(new CopyMaterialLayerCollectionCommand(MaterialGroup, _materialLayerCollectionNode, this.PlatformCommandExecutor));
			}
			return commands;
		}
	}
}
