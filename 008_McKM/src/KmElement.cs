/*
 * Wraps one project node as a model element and navigates from it: the constructor keeps the node
 * only if it passes two checks, and every other member reads it through PrjNode. HostGroup climbs
 * two parents to a group, MetaElement follows the node's single "BoundElements" grouping to its
 * owning metaobject, and GetInstances resolves the node's insertions into element instance
 * objects. Through the generic interface, Delete and Mass always throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Projects;

namespace McKM
{
    public class KmElement : IKmGenericObj
    {
        #region Private fields
        /// <summary>
        /// Either a validated node or null; every member treats null as "no element" and returns
        /// null or an empty list instead of throwing.
        /// </summary>
        private McPrjNode _projectNode;
        #endregion

        #region Constructors

        public KmElement(McPrjNode projectNode)
        {
            if (projectNode != null)
            {
                // A node is kept only if KmProject.ProjectFromNode finds a project for it and its
                // Name is exactly "elementObj"; otherwise the wrapper silently holds null rather
                // than throwing.
                if (KmProject.ProjectFromNode(projectNode) == null)
                {
                    projectNode = null;
                }

                if (projectNode != null && projectNode.Name != "elementObj")
                {
                    projectNode = null;
                }
            }
            _projectNode = projectNode;
        }

        #endregion

        #region Properties

        // Group of metagroups and metaobjects
        // group projectNode is expected, not metagroup
        public KmGroup HostGroup
        {
            get
            {
                if (_projectNode == null) return null;
                // Metagroup node (Our element always is included into this metagroup!)
                McPrjNode parentMetagroup = _projectNode.Parent;
                if (parentMetagroup == null) return null;
                // Group projectNode
                McPrjNode parentGroup = parentMetagroup.Parent;
                if (parentGroup == null) return null;
                return new KmGroup(parentGroup);
            }
        }

        public KmMetaElement MetaElement
        {
            get
            {
                McPrjNode projectNode = PrjNode;
                if (projectNode == null) return null;
                // Находим, какому метаобъекту принадлежит экземпляр этого объекта

                List<McNodeGroup> foundBoundElements = projectNode.GroupedBy("BoundElements");
                if (foundBoundElements != null)
                {
                    // Zero matching groupings and more than one both give null; only the ambiguous
                    // case of several is reported through KmUtil.DbgErrMsg.
                    if (foundBoundElements.Count != 1)
                    {
                        if (foundBoundElements.Count > 1)
                        {
                            KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");
                        }
                        return null;
                    }
                    // The owning metaobject is the parent node of the single BoundElements
                    // grouping.
                    McPrjNode metaobjectNode = foundBoundElements[0].Parent;
                    if (metaobjectNode != null)
                    {
                        KmMetaElement metaObject = new KmMetaElement(metaobjectNode);
                        return metaObject;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Methods
        public List<McInsertionNode> GetInsertions()
        {
            McPrjNode projectNode = PrjNode;
            if (projectNode == null)
            {
                // Returns a fresh empty list for a null node, so GetInstances can iterate without
                // a null check.
                return new List<McInsertionNode>();
            }
            return projectNode.GetInsertions(false);
        }

        public List<KmElementInstance> GetInstances(bool bOpenDocuments)
        {
            var elementInstances = new List<KmElementInstance>();
            List<McInsertionNode> insertions = GetInsertions();
            foreach (McInsertionNode insertionNode in insertions)
            {
                List<McObjNode> objectNodes = insertionNode.GetObjects();
                // Insertions with no object nodes are skipped, and only the first object node of
                // each insertion is resolved.
                if (objectNodes == null || objectNodes.Count == 0) continue;
                var objectId = objectNodes[0].GetObjectId(bOpenDocuments);
                object found = objectId.GetObject();
                // Resolved objects that are not KmElementInstance are dropped without notice, so
                // the result can be shorter than the insertion list.
                if (found is KmElementInstance elementObj)
                {
                    elementInstances.Add(elementObj);
                }
            }
            return elementInstances;
        }

        #endregion

        #region Implementation of IKmGenericObj

        public IKmGenericObj CreateNewKmObject(McPrjNode projectNode)
        {
            // Builds a new wrapper around the given node, unrelated to this one, and applies the
            // same constructor checks.
            return new KmElement(projectNode);
        }

        public IKmGenericMetaObj MetaObj
        {
            // Can be null, because it simply returns MetaElement.
            get { return MetaElement; }
        }

        public bool Delete()
        {
            // Always throws.
            throw new NotSupportedException();
        }

        public McPrjNode PrjNode
        {
            get { return _projectNode; }
        }

        public double Mass
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
