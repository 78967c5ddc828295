/*
 * Tree view model for a group of styles, shown with the icon of its category's node type. It
 * offers a single add-style command for this group, built with the application's entity type name
 * provider and the platform command executor.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
	internal class StyleGroupViewModel : ArchTreeNodeViewModelBase
	{
		private readonly StyleGroupNode _styleGroup;
		private readonly StyleCategory _category;

		internal StyleGroupViewModel(Pelvira.Architecture.StyleGroupNode styleGroup, SolutionTreeViewModel treeView, TreeNodeViewModel parent)
			: base(styleGroup, treeView, parent)
		{
			this._styleGroup = styleGroup;
			// The category is read once here, so the icon reflects the group's category at
			// construction.
			this._category = this._styleGroup.Category;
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
			var addStyleCommand = new AddStyleCommand(this._styleGroup,
				ARRoot.App.EntityTypeNameProvider,
				this.PlatformCommandExecutor);

			return new List<ICommandItem>
			{
				addStyleCommand
			};
		}
	}
}
