/*
 * Generic tree navigation over wrapped objects. Subclasses supply Parent, GetChildren and an
 * empty-node factory. On top of these the base class builds ancestor searches, a depth-first child
 * search and a pre-order visitor that can stop early. Predicates and actions receive the wrapped T
 * through the implicit conversion, and a null node converts to default(T).
 */
using System;
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
    internal abstract class TreeNode<T>
    {
        protected readonly T _object;

        protected TreeNode(T obj)
        {
            _object = obj;
        }

        public abstract TreeNode<T> Parent { get; }

        public T Object => _object;

        protected abstract TreeNode<T> CreateEmptyNode();

        /// <summary>
        /// Walks up from Parent while the predicate holds and returns the last match, so only an
        /// unbroken chain of matching ancestors counts. Example: parent P matches, grandparent G
        /// matches and G's parent H fails, so the result is G. If the immediate parent fails or
        /// there is none, the result is null.
        /// </summary>
        public TreeNode<T> FindTopmostAncestor(Predicate<T> predicate)
        {
            TreeNode<T> alastAncestor = null;
            for (TreeNode<T> parent = Parent; parent != null && predicate(parent); parent = parent.Parent)
            {
                alastAncestor = parent;
            }
            return alastAncestor;
        }

        /// <summary>
        /// Tests this node first, then each ancestor in turn. When nothing matches it returns
        /// CreateEmptyNode() rather than null, unlike the other finders.
        /// </summary>
        public TreeNode<T> FindNearestAncestorOrSelf(Predicate<T> predicate)
        {
            for (TreeNode<T> ancestor = this; ancestor != null; ancestor = ancestor.Parent)
            {
                if (predicate(ancestor))
                {
                    return ancestor;
                }
            }
            return CreateEmptyNode();
        }

        /// <summary>
        /// Returns null unless this node matches. Otherwise it returns the highest node of the
        /// unbroken matching chain above it, or this node when its parent does not match.
        /// </summary>
        public TreeNode<T> FindTopmostAncestorOrSelf(Predicate<T> predicate)
        {
            if (predicate(Object))
            {
                return FindTopmostAncestor(predicate) ?? this;
            }
            return null;
        }

        /// <summary>
        /// Depth-first pre-order search, this node included, that returns the first match. A null
        /// predicate or no match gives null.
        /// </summary>
        public TreeNode<T> FindFirstChildOrSelf(Predicate<T> predicate)
        {
            if (predicate == null)
            {
                return null;
            }
            if (predicate(Object))
            {
                return this;
            }

            foreach (var child in GetChildren())
            {
                var foundNode = child.FindFirstChildOrSelf(predicate);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }

            return null;
        }

        public abstract IEnumerable<TreeNode<T>> GetChildren();

        public void ForEachNodeInBranchAndSelf(Action<T> action)
        {
            ForEachNodeInBranchAndSelf(action, () => false);
        }

        /// <summary>
        /// Runs the action on this node, then on each child subtree in pre-order. isDoneFunc is
        /// checked after every action, and true stops the whole walk and propagates true upward.
        /// Returns false on a null action or once every node has been visited.
        /// </summary>
        public bool ForEachNodeInBranchAndSelf(Action<T> action, Func<bool> isDoneFunc)
        {
            if (action == null)
            {
                return false;
            }
            action(Object);
            if (isDoneFunc())
            {
                return true;
            }
            foreach (var child in GetChildren())
            {
                var isDone = child.ForEachNodeInBranchAndSelf(action, isDoneFunc);
                if (isDone)
                {
                    return true;
                }
            }
            return false;
        }

        public static implicit operator T(TreeNode<T> treeNode)
        {
            if (treeNode == null)
            {
                return default(T);
            }
            return treeNode.Object;
        }
    }
}
