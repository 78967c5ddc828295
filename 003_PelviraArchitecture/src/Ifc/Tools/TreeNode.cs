using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Ifc.Tools
{
	#region class McArchTreeViewModelTreeNode

	/// <summary>
	/// Обертка для ArchTreeNodeViewModel, из которой легко можно получить как объект ArchTreeNodeViewModel, так и McArchTreeViewModelTreeNode.
	/// </summary>
	internal class McArchTreeViewModelTreeNode : TreeNode<ArchTreeNodeViewModel>
	{
		#region ctor&dtor

		/// <summary>
		/// Создает обертку для ArchTreeNodeViewModel, из которой легко можно получить как объект ArchTreeNodeViewModel, так и McArchTreeViewModelTreeNode.
		/// </summary>
		/// <param name="entity">Объект-обертка.</param>
		public McArchTreeViewModelTreeNode(ArchTreeNodeViewModel entity)
			: base(entity)
		{
		}
		#endregion

		#region public override methods

		/// <summary>
		/// Возвращает родительский объект для Entity.
		/// </summary>
		public override TreeNode<ArchTreeNodeViewModel> Parent
		{
			get
			{
				// The parent is taken from CreatingParent; a null one ends upward walks.
				var result = _Entity.CreatingParent;
				// Each access builds a new wrapper, so wrappers cannot be compared by reference.
				return result == null ? null : new McArchTreeViewModelTreeNode(result);
			}
		}

		/// <summary>
		/// Возвращает список объектов-потомков для Entity.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<TreeNode<ArchTreeNodeViewModel>> GetChildren()
		{
			// Children that are not ArchTreeNodeViewModel are skipped and take no part in searches
			// or traversals.
			return _Entity.Children.OfType<ArchTreeNodeViewModel>().Select(e => new McArchTreeViewModelTreeNode(e));
		}
		#endregion
	}
	#endregion

	#region McIfcEntityTreeNode class

	/// <summary>
	/// Обертка для McIfcEntity, из которой легко можно получить как объект McIfcEntity, так и McIfcEntityTreeNode.
	/// </summary>
	internal class McIfcEntityTreeNode : TreeNode<IMcIfcEntity>
	{
		#region ctor&dtor
		/// <summary>
		/// Создает обертку для McIfcEntity, из которой легко можно получить как объект McIfcEntity, так и McIfcEntityTreeNode.
		/// </summary>
		/// <param name="entity">Объект-обертка.</param>
		public McIfcEntityTreeNode(IMcIfcEntity entity) : base(entity)
		{
		}
		#endregion

		#region public override methods
		/// <summary>
		/// Возвращает родительский объект для Entity.
		/// </summary>
		public override TreeNode<IMcIfcEntity> Parent
		{
			get
			{
				var result = _Entity.Parent;
				return result == null ? null : new McIfcEntityTreeNode(result);
			}
		}

		/// <summary>
		/// Возвращает список объектов-потомков для Entity.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<TreeNode<IMcIfcEntity>> GetChildren()
		{
			// Lazy: the projection runs again on every enumeration and reflects the entity's
			// current children.
			return _Entity.GetChildren().Select(e => new McIfcEntityTreeNode(e));
		}
		#endregion
	}
	#endregion

	#region class IfcArchNodeBaseTreeNode

	/// <summary>
	/// Обертка для IfcArchNodeBase, из которой легко можно получить как объект IfcArchNodeBase, так и IfcArchNodeBaseTreeNode.
	/// </summary>
	internal class IfcArchNodeBaseTreeNode : TreeNode<IfcArchNodeBase>
	{
		#region ctor&dtor

		/// <summary>
		/// Создает обертку для IfcArchNodeBase, из которой легко можно получить как объект IfcArchNodeBase, так и IfcArchNodeBaseTreeNode.
		/// </summary>
		/// <param name="entity">Объект-обертка.</param>
		public IfcArchNodeBaseTreeNode(IfcArchNodeBase entity) : base(entity)
		{
		}
		#endregion

		#region public override methods

		/// <summary>
		/// Возвращает родительский объект для Entity.
		/// </summary>
		public override TreeNode<IfcArchNodeBase> Parent
		{
			get
			{
				var result = _Entity.Parent;
				return result == null ? null : new IfcArchNodeBaseTreeNode(result);
			}
		}

		/// <summary>
		/// Возвращает список объектов-потомков для Entity.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<TreeNode<IfcArchNodeBase>> GetChildren()
		{
			// Lazy like the other wrappers; a fresh wrapper is made for each child per
			// enumeration.
			return _Entity.Children.Select(n => new IfcArchNodeBaseTreeNode(n));
		}
		#endregion
	}
	#endregion
}
