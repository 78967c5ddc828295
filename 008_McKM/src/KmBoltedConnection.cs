/*
 * Wraps a project node that stands for a bolted connection. The wrapper is valid only when the
 * node belongs to a project and carries the expected name. The meta-object is found through the
 * node's single "BoundBoltedConnections" grouping. Instances are read from the first object node
 * of each insertion. Equality and hashing use the node's ID, so two wrappers of one node compare
 * equal. Most lookups catch exceptions and return null, an empty or partial list, or false.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;

namespace McKM
{
    public class KmBoltedConnection : IKmGenericObj
    {

        protected Pelvira.Projects.McPrjNode? m_McPrjNode;
        #region IKmGenericObj Implementation
        public IKmGenericMetaObj? MetaObj 
        {
            get
            {
                // meta-objet KmMetaBoltedConnection
                return MetaBoltedConnection;
            }
        }

        /// <summary>
        /// Builds a new KmMetaBoltedConnection on every read; a missing node, a missing grouping or
        /// any exception gives null.
        /// </summary>
        public KmMetaBoltedConnection? MetaBoltedConnection
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;
                    var metaBC = KmBoltedConnection._GetMetaBoltedConnectionNodeByProjectLinks(m_McPrjNode);
                    if (metaBC!=null)
                        return new KmMetaBoltedConnection(metaBC);

                }
                catch { }
                return null;
            }
        }

        public Pelvira.Projects.McPrjNode? PrjNode { get { return m_McPrjNode; } }

        public double Mass { get { return 0; } } //stub
        #endregion

        public bool IsValid { get { return m_McPrjNode != null; } }

        public KmProject? Project
        {
            get
            {
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

        /// <summary>
        /// The host group is the node's grandparent. If either parent is missing, the exception is
        /// caught and null is returned.
        /// </summary>
        public KmGroup? HostGroup
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// A node that has no project, or whose name is not "boltconnobj", is dropped to null. For
        /// example, a node named differently gives a wrapper with IsValid false.
        /// </summary>
        public KmBoltedConnection(Pelvira.Projects.McPrjNode? prjNode)
        {
            if (prjNode != null)
                if (KmProject.ProjectFromNode(prjNode) == null) prjNode = null;
            if (prjNode != null)
                if (prjNode.Name != "boltconnobj") prjNode = null;

            m_McPrjNode = prjNode;
        }

        /// <summary>
        /// Two wrappers with null nodes compare equal; otherwise the node IDs decide.
        /// </summary>
        public override bool Equals(object? obj)
        {
            // If parameter is null return false.
            if (obj as KmBoltedConnection == null)
            {
                return false;
            }

            KmBoltedConnection other = obj as KmBoltedConnection;
            var objNode = this.m_McPrjNode;
            var otherNode = other.m_McPrjNode;
            if (objNode == null && otherNode == null)
                return true;
            if (objNode == null || otherNode == null)
                return false;
            return objNode.ID.Equals(otherNode.ID);

        }

        /// <summary>
        /// Two null references are equal; for two non-null references the result comes from Equals.
        /// </summary>
        public static bool operator ==(KmBoltedConnection? obj1, KmBoltedConnection? obj2)
        {
            if (obj1 is null && obj2 is null)
            {
                return true;
            }

            // If one is null, but not both, return false.
            if ((obj1 is null && obj2 is not null) || (obj1 is not null && obj2 is null))
            {
                return false;
            }
            return obj1.Equals(obj2);

        }

        public static bool operator !=(KmBoltedConnection? obj1, KmBoltedConnection? obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Invalid wrappers hash as Guid.Empty, so they agree with Equals treating two null nodes
        /// as equal.
        /// </summary>
        public override int GetHashCode()
        {
            Guid objG = System.Guid.Empty;
            if (m_McPrjNode != null)
                objG  = m_McPrjNode.ID;
            return objG.GetHashCode();
        }

        /// <summary>
        /// Expects exactly one grouping. With none or several it returns null, and several also
        /// writes a debug message; the result is the grouping's parent.
        /// </summary>
        private static Pelvira.Projects.McPrjNode? _GetMetaBoltedConnectionNodeByProjectLinks(Pelvira.Projects.McPrjNode KmBCNode)
        {
            if (KmBCNode == null)
                return null;
            List<Pelvira.Projects.McNodeGroup>? fakeLinks = KmBCNode.GroupedBy("BoundBoltedConnections");
            if (fakeLinks != null)
            {
                if (fakeLinks.Count != 1)
                {
                    if (fakeLinks.Count > 1)
                        KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");

                    return null;
                }
                var parentNode = fakeLinks[0].Parent;
                if (parentNode != null)
                    return parentNode;
            }
            return null;    // Attention! Can't happen because KmBoltedConnection object always has link to its meta-object bu internal semantic.
        }

        public List<Pelvira.Projects.McInsertionNode> GetInsertions()
        {
            if (m_McPrjNode != null)
                return m_McPrjNode.GetInsertions(false);
            return new List<Pelvira.Projects.McInsertionNode>();
        }

        /// <summary>
        /// Reads only the first object node of each insertion and keeps it only if it resolves to a
        /// KmBoltedConnectionInstance. An exception stops the loop and returns whatever was
        /// collected so far.
        /// </summary>
        public List<KmBoltedConnectionInstance> GetInstances(bool bOpenDocs)
        {
            List<KmBoltedConnectionInstance> result = new List<KmBoltedConnectionInstance>();

            try
            {
                var insertions = this.GetInsertions();
                foreach (var insertion in insertions)
                {
                    List<Pelvira.Projects.McObjNode> objNodes = insertion.GetObjects();
                    if (objNodes.Count == 0)
                        continue;
                    McObjectId objId = objNodes[0].GetObjectId(bOpenDocs);
                    KmBoltedConnectionInstance? _bltInstance = objId.GetObject() as KmBoltedConnectionInstance;
                    if (_bltInstance != null)
                        result.Add(_bltInstance);
                }
            }
            catch { }

            return result;
        }
        /// <summary>
        /// Returns true as soon as any insertion has its "boltedConInSpec" flag set, with false as
        /// the default when the value is missing. Any exception, including a failed cast, gives
        /// false.
        /// </summary>
        public bool GetIncludeInSpec()
        {
            try
            {
                var insertions = this.GetInsertions();
                foreach (var insertion in insertions)
                {
                    var boltedConInSpec = insertion.ObjectProperties.GetValueEx("boltedConInSpec", false);
                    if ((bool)boltedConInSpec)
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Does not use this instance. The new wrapper applies the same project and name checks as
        /// the constructor.
        /// </summary>
        public IKmGenericObj CreateNewKmObject(Pelvira.Projects.McPrjNode prjNode)
        {
            return new KmBoltedConnection(prjNode);
        }

        /// <summary>
        /// Erases every insertion first and then the node itself. The node is cleared afterwards,
        /// so IsValid becomes false. If an exception is thrown, false is returned and the node
        /// reference is kept.
        /// </summary>
        public bool Delete()
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;

                var insertions = this.GetInsertions();
                foreach (var insertion in insertions)
                    insertion.Erase(true);
                m_McPrjNode.Erase(false);
                m_McPrjNode = null;
                return true;
            }
            catch
            { }
            return false;

        }

    }
}
