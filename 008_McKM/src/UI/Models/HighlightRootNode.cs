/*
 * Turns a selection of object ids into a tree of highlight nodes, one branch per object, running
 * from the root group down to the object's own project node. Each selected object is matched to
 * its kind. Its leaf node is then wrapped in nodes for its host group and every ancestor group,
 * and the topmost node is merged into this root through AppendPath. Every node guid on those
 * chains is recorded in a deduplicated list that IsHighlighted checks. Host groups of view
 * instances also go into a second list that ViewsFolder_IsHighlighted checks. BuildTree clears the
 * children and both lists first, so each call starts again from nothing.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using McKM.Resources;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.DatabaseServices;

namespace McKM.UI.Models
{
    public class HighlightRootNode : HighlightTreeNode
    {
        /// <summary>
        /// Guids of every leaf and ancestor group on all built paths, kept free of duplicates by
        /// AddHighlightedNode.
        /// </summary>
        private List<Guid> m_HighlightedNodes = new List<Guid>();
        /// <summary>
        /// Guids of groups that directly host a selected view instance, filled only by
        /// GetPath(KmViewInstance).
        /// </summary>
        private List<Guid> m_HighlightedViewFolders = new List<Guid>();

        /// <summary>
        /// The root carries the guid of the null object id and has no parent.
        /// </summary>
        public HighlightRootNode() : base(null, McObjectId.Null.ToGuid())
        { }

        public int HiglightedNodesCount { get { return m_HighlightedNodes.Count; } }

        public bool IsHighlighted(Guid selectedNodeGuid)
        {
            return m_HighlightedNodes.Contains(selectedNodeGuid);
        }

        public bool ViewsFolder_IsHighlighted(Guid parentGroupGuid)
        {
            return m_HighlightedViewFolders.Contains(parentGroupGuid);
        }

        /// <summary>
        /// Linear Contains keeps each guid once even when several selected objects share ancestor
        /// groups.
        /// </summary>
        private void AddHighlightedNode(Guid highlightedNodeGuid)
        {
            if (!m_HighlightedNodes.Contains(highlightedNodeGuid))
            {
                m_HighlightedNodes.Add(highlightedNodeGuid);
            }
        }

        /// <summary>
        /// A null selection leaves an empty tree and empty lists.
        /// </summary>
        public void BuildTree(ICollection<McObjectId> selection)
        {
            this.Children.Clear();
            m_HighlightedNodes.Clear();
            m_HighlightedViewFolders.Clear();
            if (selection == null)
            {
                return;
            }

            foreach (McObjectId objId in selection)
            {
                HighlightTreeNode path = null;

                // Kinds are tried in a fixed order and the first match wins. GetObject is called
                // again for each kind tried. An id that matches no kind, or whose meta object is
                // null, adds no path.
                KmObjectInstance kmObjInst = McObjectManager.GetObject(objId) as KmObjectInstance;
                if (kmObjInst != null)
                {
                    KmMetaObject kmMetaObj = kmObjInst.MetaObject;
                    if (kmMetaObj != null)
                    {
                        path = GetPath(kmMetaObj);
                    }
                }
                else
                {
                    KmPlateInstance kmPlateInst = McObjectManager.GetObject(objId) as KmPlateInstance;
                    if (kmPlateInst != null)
                    {
                        KmMetaPlate kmMetaPlate = kmPlateInst.MetaPlate;
                        if (kmMetaPlate != null)
                        {
                            path = GetPath(kmMetaPlate);
                        }
                    }
                    else
                    {
                        KmViewInstance viewInst = McObjectManager.GetObject(objId) as KmViewInstance;
                        if (viewInst != null)
                        {
                            path = GetPath(viewInst);
                        }
                        else
                        {
                            RfBarInstance rfBarInstance = McObjectManager.GetObject(objId) as RfBarInstance;
                            if (rfBarInstance != null)
                            {
                                RfMetaObject rfMetaObj = rfBarInstance.RfMetaObj;
                                if (rfMetaObj != null)
                                {
                                    path = GetPath(rfMetaObj);
                                }
                            }
                            else
                            {
                                RfGridInstance gridInst = McObjectManager.GetObject(objId) as RfGridInstance;
                                if (gridInst != null)
                                {
                                    RfMetaObject rfMetaObj = gridInst.RfMetaObj;
                                    if (rfMetaObj != null)
                                    {
                                        path = GetPath(rfMetaObj);
                                    }
                                }
                                else
                                {
                                    // A distribution instance without a source bar drops through
                                    // to the pile and assembly checks.
                                    RfDistributionInstance distributionInst = McObjectManager.GetObject(objId) as RfDistributionInstance;
                                    if (distributionInst != null &&
                                        distributionInst.SourceRfBar != null)
                                    {
                                        RfMetaObject rfMetaObj = distributionInst.SourceRfBar.RfMetaObj;
                                        if (rfMetaObj != null)
                                        {
                                            path = GetPath(rfMetaObj);
                                        }
                                    }
                                    else
                                    {
                                        KmPileInst kmPileInst = McObjectManager.GetObject(objId) as KmPileInst;
                                        if (kmPileInst != null)
                                        {
                                            var mp = kmPileInst.MetaPile;
                                            if (mp != null)
                                            {
                                                path = GetPath(mp);
                                            }
                                        }
                                        else
                                        {
                                            KmAsmOccInst kmAsmOccInst = McObjectManager.GetObject(objId) as KmAsmOccInst;
                                            if (kmAsmOccInst != null)
                                            {
                                                path = GetPath(kmAsmOccInst);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // AppendPath receives the topmost ancestor returned by the GetPath chain, not the
                // leaf.
                if (path != null)
                {
                    AppendPath(path);
                }
            }
        }

        private HighlightTreeNode GetPath(KmMetaObject mo)
        {
            if (mo == null)
            {
                return null;
            }

            // The leaf uses NodeID directly, whereas the plate, pile, view and rebar overloads
            // convert their project node's ID with ToGuid.
            HighlightTreeNode hlNode = new HighlightTreeNode(null, mo.NodeID);
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = mo.HostGroup;
            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        private HighlightTreeNode GetPath(KmMetaPlate plate)
        {
            if (plate == null)
            {
                return null;
            }

            HighlightTreeNode hlNode = new HighlightTreeNode(null, plate.PrjNode.ID.ToGuid());
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = plate.HostGroup;
            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        private HighlightTreeNode GetPath(KmMetaPile metaPile)
        {
            if (metaPile == null)
            {
                return null;
            }

            HighlightTreeNode hlNode = new HighlightTreeNode(null, metaPile.PrjNode.ID.ToGuid());
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = metaPile.HostGroup;
            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        private HighlightTreeNode GetPath(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                return null;
            }

            HighlightTreeNode hlNode = new HighlightTreeNode(null, viewInst.PrjNode.ID.ToGuid());
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = viewInst.HostKmGroup;
            if (parentGroup != null)
            {
                // The view's host group is recorded as a highlighted views folder before the
                // normal upward walk.
                Guid groupGuid = parentGroup.ID;
                if (!m_HighlightedViewFolders.Contains(groupGuid))
                {
                    m_HighlightedViewFolders.Add(groupGuid);
                }
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        private HighlightTreeNode GetPath(RfMetaObject rfMetaObject)
        {
            if (rfMetaObject == null)
            {
                return null;
            }

            // Rebar objects are keyed by their base project node.
            HighlightTreeNode hlNode = new HighlightTreeNode(null, rfMetaObject.BasePrjNode.ID.ToGuid());
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = rfMetaObject.HostGroup;

            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        private HighlightTreeNode GetPath(KmAsmOccInst kmAsmOccInst)
        {
            if (kmAsmOccInst == null)
            {
                return null;
            }

            // The leaf is the referenced source group, marked IsGroupRef, but the walk upward
            // starts from the occurrence's host group.
            var hlNode = new HighlightTreeNode(null, kmAsmOccInst.SrcGroup.ID);
            hlNode.IsGroupRef = true;
            AddHighlightedNode(hlNode.NodeGuid);

            KmGroup parentGroup = kmAsmOccInst.HostGroup;
            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }

        /// <summary>
        /// Wraps the given child in a node for this group, links both directions, and recurses to
        /// the parent group. It returns the outermost node. For a leaf in group B inside group A,
        /// for example, the chain is A → B → leaf, A is returned, and leaf, B and A are all marked
        /// highlighted.
        /// </summary>
        private HighlightTreeNode GetPath(KmGroup group, HighlightTreeNode childToAppend)
        {
            if (group == null)
            {
                return null;
            }

            HighlightTreeNode hlNode = new HighlightTreeNode(null, group.ID);
            AddHighlightedNode(hlNode.NodeGuid);

            if (childToAppend != null)
            {
                childToAppend.Parent = hlNode;
                hlNode.Children.Add(childToAppend);
            }

            KmGroup parentGroup = group.ParentGroup;
            if (parentGroup != null)
            {
                return GetPath(parentGroup, hlNode);
            }

            return hlNode;
        }
    }
}
