/*
 * Tree view models for grouping nodes that stand for one product type under an owner node, such as
 * the storeys of a building. ProductGroupNodeViewModel uses the grouped type for its icon and
 * context ID and has no property source. It offers a create-storey command only for the storey
 * group of a building. IfcGroupNodeViewModel groups IFC entities by an IFC type name. It maps that
 * name to a model node type to pick the icon and uses the name itself as the context ID.
 */
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
	internal class ProductGroupNodeViewModel : ArchTreeNodeViewModelBase
	{
		private readonly Type _groupedProductType;

		public ProductGroupNodeViewModel(ArchNodeBase ownerNode, Type groupedProductType, SolutionTreeViewModel treeView, TreeNodeViewModel creatingParent) :
			base(ownerNode, treeView, creatingParent)
		{
			this._groupedProductType = groupedProductType;
		}

		public override System.ComponentModel.ICustomTypeDescriptor Source
		{
			get
			{
				// Returning null gives the group node no property source of its own.
				return null;
			}
		}

		public Type GroupedProductType
		{
			get
			{
				return _groupedProductType;
			}
		}

		protected override ImageSource ImageCore
		{
			get
			{
				return TreeViewModel.TreeBuilder.GetImage(_groupedProductType);
			}
		}

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			List<ICommandItem> commands = new List<ICommandItem>();

			// Both checks are needed: other groups under a building, and storey groups under other
			// owners, get no commands.
			if (ModelObject is BuildingNode && GroupedProductType == typeof(StandardStoreyNode))
			{
				var buildingNode = (BuildingNode)ModelObject;
				var commandItem = new CreateStandardStoreyCommand(buildingNode, DialogManager.Instance, this.PlatformCommandExecutor);
				commands.Add(commandItem);
			}

			return commands;
		}

		public override string GetContextId()
		{
			// Null when no grouped type was given.
			return _groupedProductType?.Name;
		}
	}

	internal class IfcGroupNodeViewModel : ProductGroupNodeViewModel
	{
		private string _ifcType;

		public IfcGroupNodeViewModel(ArchNodeBase ownerNode, string ifcType, SolutionTreeViewModel treeView, TreeNodeViewModel creatingParent) :
			base(ownerNode, typeof(IfcEntityNode), treeView, creatingParent)
		{
			this._ifcType = ifcType;
		}

		public string IfcType
		{
			get
			{
				return _ifcType;
			}
		}

		protected override ImageSource ImageCore
		{
			get
			{
				Type modelInterface = GetModelInterfaceFromIfcType(_ifcType);
				return TreeViewModel.TreeBuilder.GetImage(modelInterface);
			}
		}

		public override string GetContextId()
		{
			return _ifcType;
		}

		private static Type GetModelInterfaceFromIfcType(string ifcType)
		{
			if (ifcType == null)
			{
				return null;
			}

			// Matching ignores case and tests prefixes, so for example "IfcWallStandardCase"
			// lowers to "ifcwallstandardcase" and maps to WallNode.
			ifcType = ifcType.ToLowerInvariant();

			if (ifcType.StartsWith("ifcproject"))
			{
				return typeof(ProjectNode);
			}
			else if (ifcType.StartsWith("ifcsite"))
			{
				return typeof(SiteNode);
			}
			else if (ifcType.StartsWith("ifcbuildingstorey"))
			{
				return typeof(StandardStoreyNode);
			}
			else if (ifcType.StartsWith("ifcbuilding"))
			{
				return typeof(BuildingNode);
			}
			else if (ifcType.StartsWith("ifcwall"))
			{
				return typeof(WallNode);
			}
			else if (ifcType.StartsWith("ifcwindow"))
			{
				return typeof(WindowNode);
			}
			else if (ifcType.StartsWith("ifcdoor"))
			{
				return typeof(DoorNode);
			}
			else if (ifcType.StartsWith("ifccolumn"))
			{
				return typeof(ColumnNode);
			}
			else if (ifcType.StartsWith("ifcstair"))
			{
				return typeof(StairNode);
			}
			else if (ifcType.StartsWith("ifcslab"))
			{
				return typeof(SlabNode);
			}
			else if (ifcType.StartsWith("ifcroof"))
			{
				return typeof(RoofNode);
			}
			else if (ifcType.StartsWith("ifcspace"))
			{
				return typeof(RoomNode);
			}

			// Names with none of the listed prefixes give null, which is then passed on as the
			// icon type.
			return null;
		}
	}
}
