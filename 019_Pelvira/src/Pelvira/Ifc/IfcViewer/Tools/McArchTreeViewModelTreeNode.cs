/*
 * Adapts two node types to the generic TreeNode base so that tree code can walk them. Every Parent
 * or GetChildren call creates new adapter objects around the underlying nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.Tools;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class McArchTreeViewModelTreeNode : TreeNode<ArchTreeNodeViewModel>
    {
        public McArchTreeViewModelTreeNode(ArchTreeNodeViewModel entity) : base(entity)
        {

        }
        #region Overrides of TreeNode<ArchTreeNodeViewModel>

        public override TreeNode<ArchTreeNodeViewModel> Parent
        {
            // The parent comes from CreatingParent, and a null parent yields null rather than a
            // wrapper, which ends upward walks at the root.
            get { var parentEntity = _object.CreatingParent; return parentEntity == null ? null : new McArchTreeViewModelTreeNode(parentEntity); }
        }

        public override IEnumerable<TreeNode<ArchTreeNodeViewModel>> GetChildren()
        {
            // OfType drops children that are not ArchTreeNodeViewModel, as well as null entries;
            // the query is lazy, so Children is read only when it is enumerated.
            return _object.Children.OfType<ArchTreeNodeViewModel>().Select(e=> new McArchTreeViewModelTreeNode(e));
        }
        #endregion
    }
}

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class IfcArchNodeBaseTreeNode : TreeNode<IfcArchNodeBase>
    {
        public IfcArchNodeBaseTreeNode(IfcArchNodeBase entity) : base(entity)
        {

        }
        #region Overrides of TreeNode<IfcArchNodeBase>

        public override TreeNode<IfcArchNodeBase> Parent
        {
            get { var parentEntity = _object.Parent; return parentEntity == null ? null : new IfcArchNodeBaseTreeNode(parentEntity); }
        }

        public override IEnumerable<TreeNode<IfcArchNodeBase>> GetChildren()
        {
            return _object.Children.Select(n=> new IfcArchNodeBaseTreeNode(n));
        }
        #endregion
    }
}
