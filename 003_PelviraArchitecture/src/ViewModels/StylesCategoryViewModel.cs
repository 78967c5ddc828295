/*
 * Tree node for the style group of one object category, shown with that category's icon; its only
 * command adds a new style to the group.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Pelvira.Architecture.EntityTypes.Definitions;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
	class StylesCategoryViewModel : ArchTreeNodeViewModel
	{
		private readonly StyleManagerStoreNode _styleGroup;
		private readonly StoreyObjectCategory _storeyObjectCategory;

		internal StylesCategoryViewModel(
			StyleManagerStoreNode styleGroup,
			SolutionTreeViewModel treeView,
			ArchTreeNodeViewModel parent)
			: base(styleGroup, treeView, parent)
		{
			_styleGroup = styleGroup;
			// The category is taken once from the group at construction, so the icon follows that
			// category.
			_storeyObjectCategory = _styleGroup.Category;
		}

		protected override ImageSource ImageCore
		{
			get { return McArchProjectTreeViewModelBuilder.GetImage(_storeyObjectCategory.Type); }
		}

		protected override IEnumerable<Wpf.ViewModels.Commands.ICommandItem> InitCommandsCore()
		{
			var addStyleCommand
				= new AddStyleCommand(_styleGroup, DialogManager.Instance, PlatformCommandExecutor);

			return new List<Wpf.ViewModels.Commands.ICommandItem> { addStyleCommand };
		}
	}
}
