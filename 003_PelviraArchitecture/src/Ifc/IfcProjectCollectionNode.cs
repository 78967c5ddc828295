/*
 * Keeps a tree of IFC project nodes in step with entities that are added to or removed from a
 * container by Guid. Both directions first reduce the given ids to root entries: each entry is
 * lifted to its topmost ancestor that is also in the set, and that entry's whole branch is then
 * struck from the pending list. The roots are then grouped by parent, so each parent is located
 * and updated once. Added roots are converted and appended under a matching existing node, or
 * become new projects. Removed roots are disposed and detached, and a product group that would be
 * left empty is removed as a whole.
 */
using System;
using LorreVan;
using System.Linq;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Services;

namespace Pelvira.Architecture.Ifc
{
    using Models;

    internal class IfcProjectCollectionNode : ProjectCollectionNode
    {
        /// <summary>
        /// Ids not found in the document are skipped. Roots whose parent entity has no matching
        /// IfcArchNode in any project are not inserted anywhere.
        /// </summary>
        public override void AddObjects(IContainer document, IEnumerable<Guid> addedObjects)
        {
            var mcIfcEntityIdList = addedObjects.ToList();
            var rootMcIfcEntities = new List<IMcIfcEntity>();
            for (int i = 0; i < mcIfcEntityIdList.Count; i++)
            {
                Predicate<IMcIfcEntity> isCreatedObject = null;
                IMcIfcEntity addedMcIfcEntity = document.GetMcIfcEntity(mcIfcEntityIdList[i]);
                if (addedMcIfcEntity != null)
                {
                    var mcIfcEntityTreeNode = addedMcIfcEntity.AsTreeNode();
                    // A node counts as part of this addition if it is the current entity or its Id
                    // is still pending, so the climb stops below the first ancestor that was not
                    // added now.
                    if (isCreatedObject == null) isCreatedObject = n => (n == addedMcIfcEntity || mcIfcEntityIdList.Contains(n.Id));
                    TreeNode<IMcIfcEntity> topmostAncestor = mcIfcEntityTreeNode.FindTopmostAncestorOrSelf(isCreatedObject);
                    rootMcIfcEntities.Add(topmostAncestor.Object);
                    // Removing the whole branch prevents descendants that were also listed from
                    // later being added a second time under their own root.
                    topmostAncestor.ForEachNodeInBranchAndSelf(n => mcIfcEntityIdList.Remove(n.Id));
                    // The current id is gone after the branch removal. Stepping back makes the
                    // loop look again at the same index, now holding the next pending id. For
                    // example, with ids [A, B, C] where B is under A, processing A clears A and B,
                    // and C is then read at index 0.
                    --i;
                }
            }

            var rootEntitiesGroupedByParent = rootMcIfcEntities.GroupBy(b => b.Parent);
            foreach (var rootEntities in rootEntitiesGroupedByParent)
            {
                Predicate<IfcArchNodeBase> isMatchingTreeNode = null;
                IMcIfcEntity parent = rootEntities.Key;
                if (parent != null)
                {
                    IfcArchNode parentNode = null;
                    foreach (var projectNode in this.Projects.OfType<IfcProjectNode>())
                    {
                        // Projects are searched in order, and the first project containing an
                        // IfcArchNode whose IfcObject Id equals the parent's Id wins.
                        IfcArchNodeBaseTreeNode mcIfcProject = projectNode.AsTreeNode();
                        if (isMatchingTreeNode == null)
                            isMatchingTreeNode = node =>
                                {
                                    var archNode = node as IfcArchNode;
                                    return archNode != null && archNode.IfcObject.Id == parent.Id;
                                };

                        parentNode = mcIfcProject.FindFirstChildOrSelf(isMatchingTreeNode) as IfcArchNode;
                        if (parentNode != null) break;
                    }

                    if (parentNode != null)
                    {
                        var converter = new LorreVanProjectAdapter();
                        // New nodes are appended after the parent's existing children, keeping the
                        // order of the group.
                        parentNode.Children.InsertRange(parentNode.Children.Count, rootEntities.Select(e => converter.Convert(e, parentNode)));
                    }
                }
                else
                {
                    // Entities without a parent become separate top-level projects, one
                    // AddProjects call each.
                    foreach (var mcIfcEntity in rootEntities)
                    {
                        this.AddProjects(new IProjectNode[] { new McEntityToIProjectNodeSafeConverter().Convert(mcIfcEntity) });
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AddObjects for removal. The ids are looked up among existing IfcArchNodes rather
        /// than in a container, and each node removed is also disposed.
        /// </summary>
        public override void RemoveObjects(IEnumerable<Guid> addedObjects)
        {
            var mcIfcEntityIdList = addedObjects.ToList();
            var rootIfcArchNodes = new List<IfcArchNode>();
            Predicate<IfcArchNodeBase> isRemovedObject = null;
            for (int i = 0; i < mcIfcEntityIdList.Count; i++)
            {
                Predicate<IfcArchNodeBase> isCreatedObject = null;
                IfcArchNode addedIfcArchNode = null;
                foreach (IfcProjectNode projectNode in this.Projects.OfType<IfcProjectNode>())
                {
                    var projectTreeNode = projectNode.AsTreeNode();
                    if (isCreatedObject == null) isCreatedObject = n =>
                        {
                            var archNode = n as IfcArchNode;
                            return archNode != null && archNode.IfcObject.Id == mcIfcEntityIdList[i];
                        };
                    addedIfcArchNode = projectTreeNode.FindFirstChildOrSelf(isCreatedObject) as IfcArchNode;
                    if (addedIfcArchNode != null)
                        break;
                }

                if (addedIfcArchNode != null)
                {
                    var addedIfcArchNodeTreeNode = addedIfcArchNode.AsTreeNode();
                    if (isRemovedObject == null) isRemovedObject = n =>
                        {
                            // A node that is not itself an IfcArchNode, such as a grouping node,
                            // is judged by its parent's IfcObject Id. This lets the climb pass
                            // through such nodes.
                            var archNode = (n as IfcArchNode) ?? (n.Parent as IfcArchNode);
                            return archNode != null && archNode.IfcObject != null && mcIfcEntityIdList.Contains(archNode.IfcObject.Id);
                        };
                    // If the climb ends on a node that is not an IfcArchNode, the found node
                    // itself is used as the root.
                    IfcArchNode topmostAncestor = addedIfcArchNodeTreeNode.FindTopmostAncestorOrSelf(isRemovedObject) as IfcArchNode ?? addedIfcArchNode;
                    rootIfcArchNodes.Add(topmostAncestor);
                    var topmostAncestorTreeNode = topmostAncestor.AsTreeNode();
                    topmostAncestorTreeNode.ForEachNodeInBranchAndSelf(node =>
                        {
                            var ifcArchNode = node as IfcArchNode;
                            if (ifcArchNode != null)
                            {
                                mcIfcEntityIdList.Remove(ifcArchNode.IfcObject.Id);
                                ifcArchNode.Dispose();
                            }
                        });

                    --i; // уменьшить индекс, т.к. нижестоящие элементы моделей удалены при удалении корневого элемента.
                }
            }

            // Grouping by the tree parent means each parent's child list is edited once for all of
            // its removed roots.
            var rootEntitiesGroupedByParent = rootIfcArchNodes.GroupBy(b => b.Parent);
            foreach (var rootEntities in rootEntitiesGroupedByParent)
            {
                if(rootEntities.Key == null)
                {
                    // rootEntities.Key == null, это корневой уровень Projects
                    foreach (var node in rootEntities)
                    {
                        var project = node as IfcProjectNode;
                        if (project != null)
                            RemoveProject(project);
                    }
                }
                else
                {
                    var productGroupNode = rootEntities.Key as IfcProductGroupNode;
                    if (productGroupNode != null)
                    {
                        // When every child of a product group is being removed, the group itself
                        // is taken out of its parent instead of being left empty.
                        if (productGroupNode.Children.Count == rootEntities.Count())
                            productGroupNode.Parent.Children.Remove(productGroupNode);
                        else
                            productGroupNode.Children.RemoveRange(rootEntities);
                    }
                    else
                    {
                        rootEntities.Key.Children.RemoveRange(rootEntities);
                    }
                }
            }
        }
    }
}
