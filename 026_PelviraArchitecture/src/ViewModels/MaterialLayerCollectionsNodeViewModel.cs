/*
 * Tree view model for a material group's list of layer collections. The constructor subscribes to
 * the group's CollectionChanged, and every change refreshes this node, so the tree follows the
 * group's contents. Dispose removes that handler so the group no longer references this view
 * model. The node offers a single command to create a new collection.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
	internal class MaterialLayerCollectionsNodeViewModel : ArchTreeNodeViewModelBase, IDisposable
	{
		private readonly MaterialGroupNode _materialGroup;
		private readonly StyleCategory _category;

		internal MaterialLayerCollectionsNodeViewModel(
			Pelvira.Architecture.MaterialGroupNode materialGroup,
			SolutionTreeViewModel treeView,
			TreeNodeViewModel parent)
			: base(materialGroup, treeView, parent)
		{
			this._materialGroup = materialGroup;
			this._materialGroup.CollectionChanged += MaterialGroupCollectionChanged;
			// The category is read once here, so the icon follows the category the group had at
			// construction.
			this._category = this._materialGroup.Category;
		}

		void MaterialGroupCollectionChanged(object sender, EventArgs e)
		{
			Refresh();
		}

		protected override ImageSource ImageCore
		{
			get
			{
				return TreeViewModel.TreeBuilder.GetImage(_category.GetNodeType());
			}
		}

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			var commands = new List<ICommandItem>
			{
				new CreateMaterialLayerCollectionCommand(_materialGroup, DialogManager.Instance, PlatformCommandExecutor)
			};
			return commands;
		}

		public void Dispose()
		{
			this._materialGroup.CollectionChanged -= MaterialGroupCollectionChanged;
		}
	}
}
