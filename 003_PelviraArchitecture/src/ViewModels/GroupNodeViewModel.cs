/*
 * Tree node that groups children of one model type under an owner node. Its icon comes from the
 * grouped type, and its secondary id is that type's short name, or null when no type was given.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Модель дерева, являющаяся группой однотипных элементов архитектурной модели. 
	/// </summary>
	class GroupNodeViewModel :
		ArchTreeNodeViewModel
	{
		private readonly System.Type _groupedObjectType;

		public GroupNodeViewModel(
			ArchNodeBase ownerNode,
			System.Type groupedObjectType,
			SolutionTreeViewModel treeView,
			ArchTreeNodeViewModel creatingParent)
			: base(ownerNode, treeView, creatingParent)
		{
			_groupedObjectType = groupedObjectType;
		}

		public System.Type GroupedObjectType => _groupedObjectType;

		protected override System.Windows.Media.ImageSource ImageCore
		{
			get
			{
				return McArchProjectTreeViewModelBuilder.GetImage(_groupedObjectType);
			}
		}

		protected override IEnumerable<Wpf.ViewModels.Commands.ICommandItem> InitCommandsCore()
		{
			var commands = new List<Wpf.ViewModels.Commands.ICommandItem>();

			// Only a storey group under a building offers a command, which creates a standard
			// storey in that building; every other group has none.
			if (ArchObject is BuildingNode && this.GroupedObjectType == typeof(StandardStoreyNode))
			{
				BuildingNode building = (BuildingNode)ArchObject;
				var addStoreyCommand = 
					new Commands.CreateStandardStoreyCommand(building, DialogManager.Instance, PlatformCommandExecutor);
				commands.Add(addStoreyCommand);
			}

			return commands;
		}

		public override string GetSecondaryId()
		{
			return _groupedObjectType == null ? null : _groupedObjectType.Name;
		}
	}
}
