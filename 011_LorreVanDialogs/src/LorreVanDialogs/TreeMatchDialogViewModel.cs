using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MyControls.TableTreeView;

namespace LorreVanDialogs
{
    /// <summary>
    /// The view model of a dialog that matches the objects of a left tree with those of a right
    /// tree, by dragging a node of one tree onto a node of the other.
    /// </summary>
    public abstract class TreeMatchDialogViewModel<T> : INotifyPropertyChanged
    {
        protected readonly List<MatchObject<T>> m_LeftMatchNodes = new List<MatchObject<T>>();
        protected readonly List<MatchObject<T>> m_RightMatchNodes = new List<MatchObject<T>>();

        public TreeViewModel LeftTree { get; set; }
        public TreeViewModel RightTree { get; set; }

        /// <summary>
        /// The node view model bound to a node of a table tree.
        /// </summary>
        public static MatcherTreeNodeViewModel<T> GetViewModel(TableTreeNode node)
        {
            return node == null ? null : node.AssociatedObject as MatcherTreeNodeViewModel<T>;
        }

        /// <summary>
        /// The node view model of a match object in either tree, or null.
        /// </summary>
        protected MatcherTreeNodeViewModel<T> GetViewModel(MatchObject<T> matchObject)
        {
            return new[] { LeftTree, RightTree }.Where(t => t != null)
                .SelectMany(t => Flatten(t.Children))
                .FirstOrDefault(n => n.MatchObject == matchObject);
        }

        private static IEnumerable<MatcherTreeNodeViewModel<T>> Flatten(IEnumerable<object> nodes)
        {
            foreach (MatcherTreeNodeViewModel<T> node in nodes.OfType<MatcherTreeNodeViewModel<T>>())
            {
                yield return node;
                foreach (MatcherTreeNodeViewModel<T> child in Flatten(node.Children))
                    yield return child;
            }
        }

        /// <summary>
        /// Matches the object with the entity. With replace, the object's earlier matches are
        /// removed first (a null entity then only removes them); when a removal is refused, no
        /// match is added.
        /// </summary>
        protected void SetMatchingEntity(MatchObject<T> matchObject, MatchObject<T> entity, bool replace)
        {
            if (matchObject == null)
                return;
            if (replace)
            {
                matchObject.ClearMatchedObjects();
                if (matchObject.MatchedObjects.Count > 0)
                    return;
                if (entity != null && entity.MatchType == MatchType.OneToOne)
                    entity.ClearMatchedObjects();
            }
            if (entity != null)
                matchObject.AddMatchedObject(entity);
        }

        /// <summary>
        /// Removes every match of the objects of both trees and of their properties.
        /// </summary>
        protected void ClearAllMatches()
        {
            foreach (MatchObject<T> node in m_LeftMatchNodes.Concat(m_RightMatchNodes))
                ClearMatches(node);
        }

        private static void ClearMatches(MatchObject<T> matchObject)
        {
            foreach (MatchObject<T> property in matchObject.Properties)
                ClearMatches(property);
            matchObject.ClearMatchedObjects();
        }

        /// <summary>
        /// Whether a drag may start from the node.
        /// </summary>
        public virtual bool NodeMatchIsAllowed(MatcherTreeNodeViewModel<T> sourceTreeNode)
        {
            return sourceTreeNode != null;
        }

        /// <summary>
        /// The node that a drop on the target node matches the source with, or null.
        /// </summary>
        protected virtual MatcherTreeNodeViewModel<T> GetDragTargetTreeNodeView(MatcherTreeNodeViewModel<T> sourceTreeNode, MatcherTreeNodeViewModel<T> targetTreeNode)
        {
            return targetTreeNode;
        }

        /// <summary>
        /// Whether the nodes may be matched, and the objects to match: the right tree's object is
        /// matched with the left tree's.
        /// </summary>
        protected virtual bool CanMatch(MatcherTreeNodeViewModel<T> sourceTreeNode, MatcherTreeNodeViewModel<T> targetTreeNode, out MatchObject<T> sourceObject, out MatchObject<T> targetObject)
        {
            sourceObject = sourceTreeNode.MatchObject;
            targetObject = targetTreeNode.MatchObject;
            if (sourceTreeNode.TreeView == LeftTree)
            {
                MatchObject<T> left = sourceObject;
                sourceObject = targetObject;
                targetObject = left;
            }
            return sourceObject.MatchObjectType == targetObject.MatchObjectType;
        }

        /// <summary>
        /// The drop target of a drag from one tree onto a node of the other, or null.
        /// </summary>
        private MatcherTreeNodeViewModel<T> DropTarget(MatcherTreeNodeViewModel<T> sourceTreeNode, MatcherTreeNodeViewModel<T> targetTreeNode, out MatchObject<T> sourceObject, out MatchObject<T> targetObject)
        {
            sourceObject = targetObject = null;
            if (!NodeMatchIsAllowed(sourceTreeNode) || targetTreeNode == null || sourceTreeNode.TreeView == targetTreeNode.TreeView)
                return null;
            MatcherTreeNodeViewModel<T> target = GetDragTargetTreeNodeView(sourceTreeNode, targetTreeNode);
            if (target == null || !CanMatch(sourceTreeNode, target, out sourceObject, out targetObject))
                return null;
            return target;
        }

        /// <summary>
        /// Selects the node that a drop would match the dragged node with.
        /// </summary>
        public void DragOver(MatcherTreeNodeViewModel<T> sourceTreeNode, MatcherTreeNodeViewModel<T> targetTreeNode)
        {
            MatcherTreeNodeViewModel<T> target = DropTarget(sourceTreeNode, targetTreeNode, out _, out _);
            if (target != null)
                target.TreeView.SelectedNode = target;
        }

        /// <summary>
        /// Matches the dragged node's object with the object of the node it is dropped on.
        /// </summary>
        public void DragDrop(MatcherTreeNodeViewModel<T> sourceTreeNode, MatcherTreeNodeViewModel<T> targetTreeNode)
        {
            if (DropTarget(sourceTreeNode, targetTreeNode, out MatchObject<T> sourceObject, out MatchObject<T> targetObject) != null)
                SetMatchingEntity(sourceObject, targetObject, sourceObject.MatchType == MatchType.OneToOne);
        }

        /// <summary>
        /// Removes the matches of the node's object.
        /// </summary>
        public virtual void ClearMatch(MatcherTreeNodeViewModel<T> treeNode)
        {
            if (treeNode != null)
                SetMatchingEntity(treeNode.MatchObject, null, true);
        }

        protected virtual void ObjectPropertyMatchAdded(object sender, MatchObjectChangeEventArgs<T> e)
        {
        }

        protected virtual void ObjectPropertyMatchRemoved(object sender, MatchObjectChangeEventArgs<T> e)
        {
        }

        protected virtual void ObjectMatchRemoving(object sender, RemoveMatchObjectCancelEventArgs<T> e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
