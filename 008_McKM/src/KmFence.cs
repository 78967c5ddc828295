/*
 * Wraps a project node named "fenceobj" that belongs to a known project. A null node stands for an
 * invalid, empty fence. Equality and hashing go by the node's ID, so separate wrappers of the same
 * node compare equal. Related data is reached from the node: the host group two levels up, the
 * meta fence through a single "BoundFences" grouping, and drawing instances through the node's
 * insertions. Delete erases the insertions and then the node, which leaves the wrapper invalid.
 * Most lookups catch exceptions and return null, false, 0 or an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Projects;

using System.Runtime.CompilerServices;


namespace McKM
{
	//=============================================================================
    public class KmFence : IKmGenericObj
    {
		//-------------------------------------------------------------------------
        //  KmFence
        // 
        //  params
        //		prjNode : Multicad.Projects.McPrjNode
        //			<in> Node or McPrjNode of Project
        //===========================================================================

		//-------------------------------------------------------------------------
        public KmFence(Pelvira.Projects.McPrjNode prjNode)
        {
            // A node for which no project can be found is dropped, so the wrapper becomes invalid
            // instead of the constructor throwing.
            if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
            {
                // the prjNode node is not related to any known project
                prjNode = null;
            }

            // After the project check, only a node named "fenceobj" is kept; a node with any other
            // name also gives an invalid fence.
            if (prjNode != null && prjNode.Name != "fenceobj")
            {
                // prjNode node is not a KmFence node
                prjNode = null;
            }

            // The stored node may be null; every member below checks for that case or handles it.
            m_McPrjNode = prjNode;
        }

		//-------------------------------------------------------------------------
        public override bool Equals(object obj)
        {
            // A null argument or an object of another type never equals a fence.
            KmFence fence = obj as KmFence;
            if (fence == null)
                return false;

            var myNode = m_McPrjNode;
            var otherNode = fence.m_McPrjNode;
            
            // Two invalid fences count as equal, which matches GetHashCode giving both the hash of
            // Guid.Empty.
            if (myNode == null && otherNode == null)
                return true;

            if (myNode == null || otherNode == null)
                return false;

            // IDs are compared rather than references, so two wrappers created separately over the
            // same node are equal.
            return myNode.ID.Equals(otherNode.ID);
        }

		//-------------------------------------------------------------------------
        public static bool operator ==(KmFence obj1, KmFence obj2)
        {
            // Using "is null" avoids calling this overloaded operator again, which would recurse.
            if (obj1 is null)
            { 
                if (obj2 is null)
            	    return true;
                else
                    return false;
            }
            else
            if (obj2 is null)
                return false;

            // Both sides are non-null here, so the comparison by node ID in Equals decides.
            return obj1.Equals(obj2);
        }

		//-------------------------------------------------------------------------
        public static bool operator !=(KmFence obj1, KmFence obj2)
        {
            // Defined as the exact negation of == so the two operators always agree.
            return !(obj1 == obj2);
        }
        
		//-------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // An invalid fence hashes as Guid.Empty, keeping hashing consistent with Equals, where
            // all invalid fences are equal.
            Guid guid = Guid.Empty;
            if (m_McPrjNode != null)
                guid = (Guid)m_McPrjNode.ID;

            return guid.GetHashCode();
        }

		//-------------------------------------------------------------------------
        //  IsValid
        // 
        //  Property
        //  Retrun :
        //		<bool>
        //-------------------------------------------------------------------------
        public bool IsValid
        {
            get
            {
                // Validity lasts only while a node is held; a successful Delete clears it and
                // makes this false.
                return (m_McPrjNode != null);
            }
        }

		//-------------------------------------------------------------------------
        //  PrjNode
        // 
        //  Property
        //  Return :
        //      <McPrjNode>
        //			Returns the Node or McPrjNode of Project
        //-------------------------------------------------------------------------
        public McPrjNode PrjNode
        {
            get
            {               
                // Returns the raw node, which is null for an invalid or deleted fence.
                return m_McPrjNode;
            }
        }

        //-------------------------------------------------------------------------
    	//  Project
        // 
        // Property
        // Return:
        // 		project object
        //-------------------------------------------------------------------------
        public KmProject Project
        {
            get {
                // The project is looked up again from the node on every read and is not cached.
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

		//-------------------------------------------------------------------------
        //  HostGroup
        // 
        //  Property
        //  Returns host group (ПГС) of fence (ОЭ)
        //-------------------------------------------------------------------------
        public KmGroup HostGroup
        {
            get {
                try
                {
                    // The group is two levels above the fence node, with the fenceobj parent in
                    // between; an exception on that path, such as from a missing parent, is caught
                    // and null is returned.
                    if (m_McPrjNode == null)
                        return null;

                    //  prjNode.Parent     - fenceobj
                    //  prjNode.Parent.Parent   - group
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch
                {
                }

                return null;
            }
        }

		//-------------------------------------------------------------------------
        //  CreateNewKmObject
        //  
        //  params
        //      prjNode : Multicad.Projects.McPrjNode
        //          <in> project node
        //-------------------------------------------------------------------------
        //  Create new fence object for the prjNode
        //  If prjNode is null the method return empty object
        //-------------------------------------------------------------------------
        public IKmGenericObj CreateNewKmObject(McPrjNode prjNode)
        {
            // Goes through the same constructor checks, so a node from outside a project or with a
            // different name gives an invalid fence.
            return new KmFence(prjNode);
        }






        //*************************************************************************
        // fence manipulations
        //=========================================================================
        public IKmGenericMetaObj MetaObj
        {
            get {
                // Exposes the meta fence through the generic interface; this is null when no meta
                // fence is found.
                return MetaFence;
            }
        }

		//-------------------------------------------------------------------------
        public KmMetaFence MetaFence
        {
            get {
                try
                {
                    if (m_McPrjNode == null)
                        return null;

                    // The meta fence is found through grouping links and not through the parent
                    // chain of the tree.
                    McPrjNode metaFenceNode = _GetMetaFenceNodeByProjectLinks(m_McPrjNode);
                    if (metaFenceNode != null)
                    {
                        return new KmMetaFence(metaFenceNode);
                    }
                }
                catch
                {
                }

                return null;
            }
        }
      		
		//-------------------------------------------------------------------------
        public double Mass
        {
            get {
                KmMetaFence metafence = this.MetaFence;
                // A fence with no meta fence reports a mass of 0 instead of failing.
                if (metafence == null)
                    return 0;

                return metafence.CalculateMass(true);
            }
        }
        
		//-------------------------------------------------------------------------
        private static McPrjNode _GetMetaFenceNodeByProjectLinks(McPrjNode KmFenceNode)
        {
            if (KmFenceNode == null)
                return null;

            // Collects the groups that hold this node under the "BoundFences" name; the owner of
            // such a group is the meta fence.
            List<McNodeGroup> grpList = KmFenceNode.GroupedBy("BoundFences");
            if (grpList != null)
            {
                int rslt = grpList.Count;
                // Exactly one group is required. For example, a count of 0 returns null without a
                // message, while a count of 2 logs a debug message and then returns null.
                if (rslt != 1)
                {
                    if (rslt > 1)
                        KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");
                    return null;
                }
                    
                // The parent of the single binding group is taken as the meta fence node.
                McPrjNode metaFenceNode = grpList[0].Parent;
                if (metaFenceNode != null)
                    return metaFenceNode;

            }

            return null;
        }
        
		//-------------------------------------------------------------------------
		//  fenceInSpec
		//-------------------------------------------------------------------------
        public bool GetIncludeInSpec()
        {
            try
            {
                List<McInsertionNode> insertions = this.GetInsertions();
                foreach (McInsertionNode insertion in insertions)
                {
                    var props = insertion.ObjectProperties;
                    // A missing property counts as false. With three insertions where the second
                    // has fenceInSpec set, the result is true and the third is not checked.
                    if ((bool)props.GetValueEx("fenceInSpec", false))
                        return true;
                }
            }
            catch
            {
            }

            // No insertions, none flagged, or any exception during the scan all give false.
            return false;
        }
    
		//-------------------------------------------------------------------------
        public McInsertionNode GetFirstInsertion()
        {
            if (m_McPrjNode == null)
                return null;

            // Only insertions matching the "pri" argument are searched, and the first of them is
            // returned.
            List<McInsertionNode> insertions = m_McPrjNode.GetInsertions(false, "pri");
            if (insertions.Count > 0)
                return insertions[0];

            return null;
        }
    
		//-------------------------------------------------------------------------
        public List<McInsertionNode> GetInsertions()
        {
            // An invalid fence returns an empty list instead of null, so callers can iterate
            // without a check.
            if (m_McPrjNode != null)
                return m_McPrjNode.GetInsertions(false);

            return new List<McInsertionNode>();
        }

		//-------------------------------------------------------------------------
        private KmFenceInst GetFirstInstance(bool bOpenDocs)
        {
            try
            {
                McInsertionNode insertion = this.GetFirstInsertion();
                if (insertion == null) 
                    return null;

                List<McObjNode> objNodes = insertion.GetObjects();
                // An insertion with no objects gives null instead of falling back to another
                // insertion.
                if (objNodes.Count == 0)
                    return null;

                        // set the graphic inst
                McObjectId id = objNodes[0].GetObjectId(bOpenDocs);
                // Only the first object of the first insertion is checked; bOpenDocs is passed on
                // to the ID lookup, and an object that is not a KmFenceInst gives null.
                return (id.GetObject() as KmFenceInst);
            }       
            catch
            {
            }

            return null;
        }
   
		//-------------------------------------------------------------------------
        public List<KmFenceInst> GetInstances(bool bOpenDocs)
        {
            var instances = new List<KmFenceInst>();
            try
            {
                List<McInsertionNode> insertions = this.GetInsertions();
                foreach (McInsertionNode insertion in insertions)
                {
                    List<McObjNode> objNodes = insertion.GetObjects();
                    // Insertions without objects are skipped, so the result can be shorter than
                    // the number of insertions.
                    if (objNodes.Count == 0)
                        continue;

                    // set the graphic inst
                    McObjectId id = objNodes[0].GetObjectId(bOpenDocs);
                    
                    // Only the first object of each insertion is considered, and objects that are
                    // not fence instances are left out.
                    KmFenceInst fenceInst = id.GetObject() as KmFenceInst;
                    if (fenceInst != null)
                        instances.Add(fenceInst);
                }
            }
            catch
            {
            }

            // If an exception occurs, the instances gathered before it are still returned.
            return instances;
        }

		//-------------------------------------------------------------------------
		//  Delete
		//-------------------------------------------------------------------------
        public bool Delete()
        {
            try
            {
                // An invalid or already deleted fence cannot be deleted again and reports false.
                if (m_McPrjNode == null)
                    return false;

                // erase instances
                List<McInsertionNode> insertions = this.GetInsertions();
                foreach (McInsertionNode insertion in insertions)
                {
                    // Insertions are erased first, while the node is still there to list them.
                    insertion.Erase(true);
                }

                // erase the McPrjNode
                m_McPrjNode.Erase(false);
                // Clearing the node makes the wrapper invalid, so it now equals any other invalid
                // fence.
                m_McPrjNode = null;

                return true;
            }
            catch
            {
            }
            // Any exception gives false; insertions erased before the failure remain erased.
            return false;
        }

		//*************************************************************************
        //  Private data members
		//=========================================================================
        protected McPrjNode m_McPrjNode;
    }
}
