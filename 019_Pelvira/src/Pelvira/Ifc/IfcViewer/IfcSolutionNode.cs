/*
 * Keeps a tree of IFC project nodes in step with a document as entities are added, removed or
 * changed. AddObjects and RemoveObjects first reduce the incoming ids to the topmost selected
 * entities, so a selected parent covers its selected descendants and none is handled twice. They
 * then group the results by parent: entities under a parent already in the tree are attached to or
 * detached from that parent node's Children, while parentless ones become, or stop being, whole
 * projects. UpdateObjects renames the nodes of changed entities. All three search every
 * IfcProjectNode in Projects through the tree helpers.
 */
using Pelvira.Architecture;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Ifc.IfcViewer.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Wpf.Controls;

namespace Pelvira.Ifc.IfcViewer
{
    class IfcSolutionNode : ObservableSolutionNode
    {
        /// <summary>
        /// Turns entities that join an existing parent into child nodes under that parent's node;
        /// root entities go through a separate converter instead.
        /// </summary>
        LorreVanProjectAdapter _converter = new LorreVanProjectAdapter();

        /// <summary>
        /// Ids whose entity is not found in the document are skipped. For ids [wall, storey] with
        /// the wall inside the storey, the wall's turn finds the storey as the topmost selected
        /// ancestor, adds the storey once and strikes both ids, so the wall is not added on its
        /// own.
        /// </summary>
        public override void AddObjects(IContainer document, IEnumerable<Guid> addedObjects)
        {
            List<Guid> mcIfcEntityIdList = addedObjects.ToList();
            List<IMcIfcEntity> objectsToAdd = new List<IMcIfcEntity>();

            for (int i = 0; i < mcIfcEntityIdList.Count; i++)
            {
                var mcIfcEntity = document.GetMcEntity<McIfcEntity>(mcIfcEntityIdList[i]);
                if (mcIfcEntity == null)
                    continue;

                var treeMcIfcEntity = mcIfcEntity.AsTreeNode();

                // Climbs to the highest ancestor that is itself in the id list, or stops at the
                // entity itself if there is none.
                var node = treeMcIfcEntity.FindTopmostAncestorOrSelf(n => n == mcIfcEntity || mcIfcEntityIdList.Contains(n.Id));
                objectsToAdd.Add(node.Object);
                
                // Every id in the chosen branch is struck from the list, the current one included,
                // so later ids for entities already covered are never visited.
                node.ForEachNodeInBranchAndSelf(n =>
                {
                    mcIfcEntityIdList.Remove(n.Id);
                });
                // The current id was just removed, so the next id has shifted into slot i.
                i--;
            }
            // Grouping by parent entity means each parent node is searched for once per group
            // rather than once per entity.
            var grouped = objectsToAdd.GroupBy(b => b.Parent);
            foreach (var group in grouped)
            {
                IMcIfcEntity parent = group.Key;
                
                if (parent != null)
                {
                    IfcNode parentNode = null;
                    // Projects are searched in order, and the first node whose IfcObject matches
                    // the parent id wins; if no project holds it, the whole group is left out of
                    // the tree.
                    foreach (IfcProjectNode project in Projects.OfType<IfcProjectNode>())
                    {
                        var projectNodeTree = project.AsTreeNode();
                        parentNode = (IfcNode)projectNodeTree
                            .FindFirstChildOrSelf(node => (node as IfcNode)?.IfcObject.Id == parent.Id);

                        if (parentNode != null)
                            break;
                    }
                    if (parentNode != null)
                    {
                        // New children go after the existing ones, in the order the entities were
                        // gathered.
                        parentNode.Children.InsertRange(parentNode.Children.Count, group.Select(e => _converter.Convert(e, parentNode)));
                    }
                }
                else
                {
                    foreach (var item in group)
                    {
                        // An entity without a parent becomes a project of its own, with one
                        // AddProjects call each.
                        AddProjects(new[] { new McIfcEntityToIProjectNodeSafeConverter().Convert(item) });
                    }
                }
            }
        }

        /// <summary>
        /// Works like AddObjects in reverse: ids with no matching node in any project are skipped,
        /// and selected descendants are covered by their topmost selected ancestor.
        /// </summary>
        public override void RemoveObjects(IEnumerable<Guid> addedObjects)
        {
            var mcIfcEntityIdList = addedObjects.ToList();
            var objectsToRemove = new List<IfcNode>();
            IfcNode parentFound;
            
            for (int i = 0; i < mcIfcEntityIdList.Count; i++)
            {
                parentFound = null;
                foreach (IfcProjectNode project in Projects.OfType<IfcProjectNode>())
                {
                    var projectNodeTree = project.AsTreeNode();
                    parentFound = (IfcNode)projectNodeTree.FindFirstChildOrSelf(node => (node as IfcNode)?.IfcObject.Id == mcIfcEntityIdList[i]);
                    
                    if (parentFound != null)
                        break;
                }
                if (parentFound != null)
                {
                    var parentTree = parentFound.AsTreeNode();
                    // Climbs from the found node to the highest node whose own IfcObject, or its
                    // parent's when the node is not an IfcNode, is in the id list; if nothing
                    // qualifies, the found node itself is taken.
                    var node = (IfcNode)parentTree.FindTopmostAncestorOrSelf(n =>
                        {
                            IfcNode p = n as IfcNode ?? n.Parent as IfcNode;
                            return p != null && p.IfcObject != null && mcIfcEntityIdList.Contains(p.IfcObject.Id);
                        }) ?? parentFound;
                    objectsToRemove.Add(node);
                    
                    // Each IfcNode in the branch is disposed and its id struck before the node is
                    // detached below, so ids already covered by this branch are not searched for
                    // again, and i-- lands on the next unprocessed id.
                    node.AsTreeNode().ForEachNodeInBranchAndSelf(n =>
                    {
                        IfcNode ifcNode = n as IfcNode;
                        if (ifcNode != null)
                        {
                            mcIfcEntityIdList.Remove(ifcNode.IfcObject.Id);
                            ifcNode.Dispose();
                        }
                    });
                    i--;
                }
            }
            var grouped = objectsToRemove.GroupBy(b => b.Parent);
            foreach (var group in grouped)
            {
                // Nodes that have a parent are removed from its Children together; parentless
                // nodes are removed only when they are IfcProjectNode instances.
                if (group.Key != null)
                    group.Key.Children.RemoveRange(group);
                else
                {
                    foreach (var item in group)
                    {
                        IfcProjectNode pn = item as IfcProjectNode;
                        if(pn != null)
                            RemoveProject(pn);
                    }
                }
            }
        }

        public override void UpdateObjects(McObjectId[] changedObjects)
        {
            base.UpdateObjects(changedObjects);
            // Only changed ids that identify McIfcEntity objects are kept, and a set makes
            // duplicates collapse.
            HashSet<Guid> guidsToUpdate = new HashSet<Guid>();
            foreach (var changedObject in changedObjects)
            {
                if (changedObject.IdentifiesObjectOfType<McIfcEntity>())
                    guidsToUpdate.Add(changedObject.ToGuid());
            }

            foreach (IfcProjectNode project in Projects.OfType<IfcProjectNode>())
            {
                var projectNodeTree = project.AsTreeNode();
                // The set is shared across all projects. A matched id is removed, so later
                // projects do not look for it, and the second delegate reports when nothing is
                // left to find. Nodes that match by Id but are not IfcNode still leave the set
                // without being renamed.
                projectNodeTree.ForEachNodeInBranchAndSelf(
                    nodeBase =>
                    {
                        if (guidsToUpdate.Contains(nodeBase.Id))
                        {
                            IfcNode node = nodeBase as IfcNode;
                            node?.UpdateName(true);
                            guidsToUpdate.Remove(nodeBase.Id);
                        }
                    }, () => guidsToUpdate.Count == 0);
            }
        }
    }
}
