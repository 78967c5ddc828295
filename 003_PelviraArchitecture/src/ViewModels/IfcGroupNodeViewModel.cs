/*
 * Group node for IFC entities of one IFC type name, kept as a string. Its icon comes from mapping
 * that name to a model interface. Its secondary id is the IFC name itself, so groups under one
 * owner differ by IFC type instead of all sharing the IfcEntityNode type name.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Properties;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Модель дерева, являющаяся группой однотипных Ifc элементов архитектурной модели. 
	/// </summary>
	class IfcGroupNodeViewModel :
		GroupNodeViewModel
	{
		private string _ifcType;

		public IfcGroupNodeViewModel(
			ArchNodeBase ownerNode,
			string ifcType,
			SolutionTreeViewModel treeView,
			ArchTreeNodeViewModel creatingParent)
			: base(ownerNode, typeof(IfcEntityNode), treeView, creatingParent)
		{
			_ifcType = ifcType;
		}

		public string IfcType => _ifcType;

		protected override ImageSource ImageCore
		{
			get
			{
				Type
					IfcGIType = GetModelInterfaceFromIfcType(_ifcType);

				return McArchProjectTreeViewModelBuilder.GetImage(IfcGIType);
			}
		}

		public override string GetSecondaryId()
		{
			return _ifcType;
		}

		static Type GetModelInterfaceFromIfcType(string ifcType)
		{
			if (ifcType == null) return null;
			// Matching ignores case and uses prefixes, so "IfcWallStandardCase" lowers to
			// "ifcwallstandardcase" and maps to IWall; null or an unlisted name gives null.
			ifcType = ifcType.ToLowerInvariant();

			if (ifcType.StartsWith("ifcproject"))
				return typeof(IProjectNode);
			if (ifcType.StartsWith("ifcsite"))
				return typeof(ISite);
			// Storey is tested before building because "ifcbuildingstorey" also starts with
			// "ifcbuilding".
			if (ifcType.StartsWith("ifcbuildingstorey"))
				return typeof(IStorey);
			if (ifcType.StartsWith("ifcbuilding"))
				return typeof(IBuilding);
			if (ifcType.StartsWith("ifcwall"))
				return typeof(IWall);
			if (ifcType.StartsWith("ifcwindow"))
				return typeof(IWindow);
			if (ifcType.StartsWith("ifcdoor"))
				return typeof(IDoor);
			if (ifcType.StartsWith("ifccolumn"))
				return typeof(IColumn);
			if (ifcType.StartsWith("ifcstair"))
				return typeof(IStair);
			if (ifcType.StartsWith("ifcslab"))
				return typeof(ISlab);
			if (ifcType.StartsWith("ifcroof"))
				return typeof(IRoof);
			if (ifcType.StartsWith("ifcspace"))
				return typeof(ISpace);

			return null;
		}
	}
}
