/*
 * Wraps a project node as a pile and reads pile data through that node. The constructor keeps the
 * node only when it belongs to a project and is named "pileObj"; otherwise the pile is invalid and
 * most members return null, false, zero or an empty list. Equality and hashing use the node's ID,
 * so separate wrappers of the same node compare equal. The meta pile is found through the node's
 * "BoundPiles" grouping and supplies the mass. Instances are reached through the node's insertions
 * and their object nodes, and Delete erases those insertions before the node itself.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

using Pelvira.Projects;


namespace McKM
{
    /// <summary>
    /// Свая проекта, заданная нодой проекта
    /// </summary>
    public class KmPile: IKmGenericObj
    {
        /// <summary>
        /// The wrapped node, or null for an invalid pile; the constructor sets it and Delete clears
        /// it.
        /// </summary>
        protected McPrjNode m_McPrjNode;

        /// <summary>
        /// Конструктор
        /// </summary>
        public KmPile(McPrjNode prjNode)
        {
            // A node that resolves to no project is dropped here, so a bad node gives an invalid
            // pile instead of an exception.
            if (prjNode != null &&
                KmProject.ProjectFromNode(prjNode) == null)
            {
                prjNode = null;
            }
            // Only nodes named "pileObj" are kept, so a node of another kind in the same project
            // also gives an invalid pile.
            if (prjNode != null &&
                prjNode.Name != "pileObj")
            {
                prjNode = null;
            }

            m_McPrjNode = prjNode;
        }

        /// <summary>
        /// Перегружаемые методы Equals, ==, !=, GetHashCode
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Two invalid piles compare equal, a valid and an invalid pile do not, and two valid
            // piles match by node ID.
            KmPile anotherPile = obj as KmPile;
            if (anotherPile == null)
            {
                return false;
            }

            McPrjNode node1 = this.m_McPrjNode;
            McPrjNode node2 = anotherPile.m_McPrjNode;

            if (node1 == null && node2 == null)
            {
                return true;
            }

            if (node1 == null || node2 == null)
            {
                return false;
            }

            return node1.ID.Equals(node2.ID);
        }

        /// <summary>
        /// Оператор: Equal
        /// </summary>
        public static bool operator ==(KmPile obj1, KmPile obj2)
        {
            // The casts to object stop these null checks from calling this operator again.
            if (((object)obj1 == null) && ((object)obj2 == null))
            {
                return true;
            }
            if (((object)obj1 == null) && ((object)obj2 != null))
            {
                return false;
            }
            if (((object)obj1 != null) && ((object)obj2 == null))
            {
                return false;
            }

            // Here obj1 is known to be non-null, so calling Equals on it is safe.
            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Оператор: NotEqual
        /// </summary>
        public static bool operator !=(KmPile obj1, KmPile obj2)
        {
            return !(obj1 == obj2);
        }

        public override int GetHashCode()
        {
            // Invalid piles hash as Guid.Empty, which keeps them consistent with Equals treating
            // all invalid piles as equal.
            Guid guid = Guid.Empty;
            if (this.m_McPrjNode != null)
            {
                guid = this.m_McPrjNode.ID;
            }
            return guid.GetHashCode();
        }

        /// <summary>
        /// Реализация интерфейс IKmGenericObj
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (m_McPrjNode != null);
            }
        }

        public McPrjNode PrjNode
        {
            get
            {
                return m_McPrjNode;
            }
        }

        public KmProject Project
        {
            get
            {
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

        public KmGroup HostGroup
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                    {
                        return null;
                    }

                    // The host group is the node's grandparent; a null Parent raises an exception,
                    // which the empty catch turns into null.
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// The current instance is not used; the result may be invalid if prjNode fails the
        /// constructor's checks.
        /// </summary>
        public IKmGenericObj CreateNewKmObject(McPrjNode prjNode)
        {
            return new KmPile(prjNode);
        }

        public IKmGenericMetaObj MetaObj
        {
            get
            {
                return this.MetaPile;
            }
        }

        public KmMetaPile MetaPile
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                    {
                        return null;
                    }

                    // Any exception during the lookup or while building KmMetaPile is swallowed,
                    // and null is returned.
                    McPrjNode metaPileNode = _GetMetaPileNodeByProjectLinks(m_McPrjNode);
                    if (metaPileNode != null)
                    {
                        return new KmMetaPile(metaPileNode);
                    }
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Масса сваи
        /// </summary>
        public double Mass
        {
            get
            {
                KmMetaPile metaPile = this.MetaPile;
                if (metaPile == null)
                {
                    // When the meta pile cannot be resolved, the mass is reported as 0.
                    return 0;
                }

                return metaPile.CalculateMass(true);
            }
        }

        /// <summary>
        /// Возвращает ссылку на ноду мета-сваи по ноде сваи
        /// </summary>
        private static McPrjNode _GetMetaPileNodeByProjectLinks(McPrjNode KmPileNode)
        {
            if (KmPileNode == null)
            {
                return null;
            }

            // The meta pile node owns a "BoundPiles" group listing its piles, so this pile must
            // belong to exactly one such group.
            List<McNodeGroup> parents = KmPileNode.GroupedBy("BoundPiles");
            if (parents != null)
            {
                // Zero groups returns null with no message, while two or more log a debug message
                // first and then return null.
                if (parents.Count != 1)
                {
                    if (parents.Count > 1)
                    {
                        KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");
                    }

                    return null;
                }

                // The single group's parent is taken as the meta pile node.
                McPrjNode metaPileNodeCand = parents[0].Parent;
                if (metaPileNodeCand != null)
                {
                    return metaPileNodeCand;
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает вставки сваи
        /// </summary>
        public List<McInsertionNode> GetInsertions()
        {
            if (m_McPrjNode != null)
            {
                // An invalid pile gives an empty list rather than null, so callers can loop over
                // the result directly.
                return m_McPrjNode.GetInsertions(false);
            }

            return new List<McInsertionNode>();
        }

        /// <summary>
        /// Возвращает включать ли сваю в спецификацию
        /// </summary>
        public bool GetIncludeInSpec()
        {
            try
            {
                List<McInsertionNode> insertions = this.GetInsertions();
                foreach (McInsertionNode insertion in insertions)
                {
                    // Each insertion's "pileInSpec" value defaults to false; one true value is
                    // enough, and any exception, such as a failed cast, gives false.
                    bool bIncludeInSpec = (bool)insertion.ObjectProperties.GetValueEx("pileInSpec", false);
                    if (bIncludeInSpec)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Возвращает первую вставку сваи
        /// </summary>
        public McInsertionNode GetFirstInsertion()
        {
            if (m_McPrjNode != null)
            {
                // Unlike GetInsertions, this call passes the extra "pri" argument, so "first"
                // refers to the first element of that call's result.
                List<McInsertionNode> insertions = m_McPrjNode.GetInsertions(false, "pri");
                if (insertions.Count > 0)
                {
                    return insertions[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает первый экземпляр сваи в проекте. Если экземпляра нет, возвращает null
        /// </summary>
        public KmPileInst GetFirstInstance(bool bOpenDocs)
        {
            try
            {
                McInsertionNode firstInsertion = this.GetFirstInsertion();
                if (firstInsertion == null)
                {
                    return null;
                }

                // Only the first object node of the first insertion is checked, and later
                // insertions are never tried.
                List<McObjNode> objNodes = firstInsertion.GetObjects();
                if (objNodes.Count == 0)
                {
                    return null;
                }

                McObjectId objectID = objNodes[0].GetObjectId(bOpenDocs);
                // The as cast yields null when the object is not a KmPileInst.
                return objectID.GetObject() as KmPileInst;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Возвращаются все экземпляры сваи в проекте
        /// </summary>
        public List<KmPileInst> GetInstances(bool bOpenDocs)
        {
            List<KmPileInst> kmPileInstances = new List<KmPileInst>();

            try
            {
                List<McInsertionNode> insertions = this.GetInsertions();

                foreach (McInsertionNode insertion in insertions)
                {
                    // An insertion with no object nodes is skipped, and only its first object node
                    // is used.
                    List<McObjNode> objNodes = insertion.GetObjects();
                    if (objNodes.Count == 0)
                    {
                        continue;
                    }

                    McObjectId objectID = objNodes[0].GetObjectId(bOpenDocs);

                    // Objects that are not KmPileInst are left out; an exception ends the loop and
                    // returns the instances collected so far.
                    KmPileInst kmPileInst = objectID.GetObject() as KmPileInst;
                    if (kmPileInst != null)
                    {
                        kmPileInstances.Add(kmPileInst);
                    }
                }
            }
            catch
            {
            }
            return kmPileInstances;
        }

        /// <summary>
        /// Удаляет экземпляры сваи и ноду
        /// </summary>
        public bool Delete()
        {
            try
            {
                if (m_McPrjNode == null)
                {
                    return false;
                }

                List<McInsertionNode> insertions = this.GetInsertions();
                foreach (McInsertionNode insertion in insertions)
                {
                    // Insertions are erased before the node, and the node's erase happens only
                    // after all of them succeed.
                    insertion.Erase(true);
                }

                // If an exception occurs partway, the method returns false even though some
                // insertions may already be erased.
                m_McPrjNode.Erase(false);
                // Clearing the field makes IsValid false, so a second Delete call returns false.
                m_McPrjNode = null;

                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
