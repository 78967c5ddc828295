/*
 * Adapts three hierarchies to TreeNode so that its shared searches work on each: IFC entities, IFC
 * view-model nodes and tree view models. The AsTreeNode extensions wrap a single object. Every
 * Parent or child access creates a fresh wrapper, so two wrappers of the same object are different
 * instances, and identity checks must compare the wrapped Object. A null parent ends the upward
 * walks in TreeNode.
 */
using System.Linq;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal static class TreeNodeIfcExtensions
    {
        public static McIfcEntityTreeNode AsTreeNode(this IMcIfcEntity obj)
        {
            return new McIfcEntityTreeNode(obj);
        }

        public static IfcNodeBaseTreeNode AsTreeNode(this IfcNodeBase obj)
        {
            return new IfcNodeBaseTreeNode(obj);
        }

        public static TreeNodeViewModelTreeNode AsTreeNode(this TreeNodeViewModel obj)
        {
            return new TreeNodeViewModelTreeNode(obj);
        }
    }

    internal class TreeNodeViewModelTreeNode : TreeNode<TreeNodeViewModel>
    {
        public TreeNodeViewModelTreeNode(TreeNodeViewModel entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Wraps null. FindNearestAncestorOrSelf returns this when nothing matches, so the caller
        /// gets a node whose Object is null.
        /// </summary>
        protected override TreeNode<TreeNodeViewModel> CreateEmptyNode()
        {
            return new TreeNodeViewModelTreeNode(null);
        }

        public override TreeNode<TreeNodeViewModel> Parent
        {
            get
            {
                // Uses CreatingParent as the upward link; null marks a root view model.
                var parent = _object.CreatingParent;
                if (parent == null)
                {
                    return null;
                }
                return new TreeNodeViewModelTreeNode(parent);
            }
        }

        public override System.Collections.Generic.IEnumerable<TreeNode<TreeNodeViewModel>> GetChildren()
        {
            // Select is lazy, so wrappers are created only as the caller enumerates, and a search
            // that stops early wraps only the children it visited.
            return _object.Children.Select(e => new TreeNodeViewModelTreeNode(e));
        }
    }
   
    internal class McIfcEntityTreeNode : TreeNode<IMcIfcEntity>
    {
        public McIfcEntityTreeNode(IMcIfcEntity entity)
            : base(entity)
        {
        }

        protected override TreeNode<IMcIfcEntity> CreateEmptyNode()
        {
            return new McIfcEntityTreeNode(null);
        }

        public override TreeNode<IMcIfcEntity> Parent
        {
            get
            {
                // The entity's own Parent is the upward link; null ends the ancestor walks.
                var parent = _object.Parent;
                if (parent == null)
                {
                    return null;
                }
                return new McIfcEntityTreeNode(parent);
            }
        }

        public override System.Collections.Generic.IEnumerable<TreeNode<IMcIfcEntity>> GetChildren()
        {
            return _object.GetChildren().Select(e => new McIfcEntityTreeNode(e));
        }
    }

    internal class IfcNodeBaseTreeNode : TreeNode<IfcNodeBase>
    {
        public IfcNodeBaseTreeNode(IfcNodeBase entity)
            : base(entity)
        {
        }

        protected override TreeNode<IfcNodeBase> CreateEmptyNode()
        {
            return new IfcNodeBaseTreeNode(null);
        }

        public override TreeNode<IfcNodeBase> Parent
        {
            get
            {
                // The node's Parent is the upward link, and the project node, built without a
                // parent, is where the walks stop.
                var parent = _object.Parent;
                if (parent == null)
                {
                    return null;
                }
                return new IfcNodeBaseTreeNode(parent);
            }
        }

        public override System.Collections.Generic.IEnumerable<TreeNode<IfcNodeBase>> GetChildren()
        {
            return _object.Children.Select(n => new IfcNodeBaseTreeNode(n));
        }
    }
}
