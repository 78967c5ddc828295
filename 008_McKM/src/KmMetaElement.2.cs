/*
 * A meta element wraps a project node named "metaelement" and keeps the element nodes listed in
 * its "BoundElements" group in step with its properties. Changes start at a placed element
 * instance: UpdateByTemplate refreshes that instance's object node, copies the synced properties
 * from its element node into the meta node, marks the meta element modified, and can then push
 * those properties out to every bound element through UpdateElements and UpdateElement. The
 * _needUpdateObjects flag links these steps: SetModified raises it and UpdateElements clears it
 * before copying, so a later call without new changes only refreshes instances. The static
 * UpdatingByTemplateElement flag is true while that push runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Projects;

namespace McKM
{
    public partial class KmMetaElement : IMcDynamicProperties, IKmGenericMetaObj, IGenericMetaObj, IKmCompoundParametricObject
    {
        /// <summary>
        /// Shared by all meta elements. It is set to true only around the UpdateElements call
        /// inside UpdateByTemplate, and UpdateByTemplate resets it to false before returning true.
        /// </summary>
        static bool _updatingByTemplateElement = false;

        /// <summary>
        /// Null when the constructor rejects the node; every property then falls back to its empty,
        /// zero or false value.
        /// </summary>
        McPrjNode _projectNode = null;
        /// <summary>
        /// Raised by SetModified, then read and cleared by UpdateElements to choose between copying
        /// properties and only refreshing instances.
        /// </summary>
        bool _needUpdateObjects = false;

        /// <summary>
        /// The node is kept only if it belongs to a project and is named "metaelement"; otherwise
        /// null is stored, so the object still works but has no data behind it.
        /// </summary>
        public KmMetaElement(McPrjNode projectNode)
        {
            if (projectNode != null && KmProject.ProjectFromNode(projectNode) == null)
            {
                projectNode = null;
            }

            if (projectNode != null && projectNode.Name != "metaelement")
            {
                projectNode = null;
            }

            _projectNode = projectNode;
        }

        public static bool UpdatingByTemplateElement
        {
            get
            {
                return _updatingByTemplateElement;
            }

            private set
            {
                _updatingByTemplateElement = value;
            }
        }

        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
            return KmMetaObject.TryGetSubType(this, out subType);
        }

        /// <summary>
        /// Collects the instances of every bound element in group order; bOpenDocuments is passed
        /// through to each element unchanged.
        /// </summary>
        public List<KmElementInstance> GetInstances(bool bOpenDocuments)
        {
            List<KmElementInstance> lstInst = new List<KmElementInstance>();
            foreach (KmElement elem in this.GetBoundElements(false))
            {
                List<KmElementInstance> list = elem.GetInstances(bOpenDocuments);
                lstInst.AddRange(list);
            }
            return lstInst;
        }

        public bool UpdateElements()
        {
            return UpdateElements(KmGenericObjects.TypeObjUpdate.None, true);
        }

        /// <summary>
        /// With no pending change, None raises EntityUpdated on each instance, TryModify sets
        /// change flag 256 and calls TryModify(false), any other type does nothing, and the result
        /// is true. With a pending change, it copies properties to every bound element, swallows
        /// any exception, and returns false.
        /// </summary>
        public bool UpdateElements(KmGenericObjects.TypeObjUpdate updateType, bool bUpdateObjectsImmediately)
        {
            if (!_needUpdateObjects)
            {
                if (updateType == KmGenericObjects.TypeObjUpdate.None)
                {
                    foreach (KmElementInstance elemInst in GetInstances(false))
                    {
                        elemInst.OnEvent(McEntity.Events.EntityUpdated, null);
                    }
                }
                else if (updateType == KmGenericObjects.TypeObjUpdate.TryModify)
                {
                    foreach (KmElementInstance elemInst in GetInstances(false))
                    {
                        elemInst.DbEntity.AddChangesFlags(256u);
                        elemInst.TryModify(false);
                    }
                }

                return true;
            }

            // Cleared before the loop, so the pending state is dropped even if an element update
            // throws.
            _needUpdateObjects = false;

            try
            {
                foreach (KmElement element in this.GetBoundElements(false))
                {
                    // The non-short-circuit | on two bools means objects are refreshed at once
                    // when either the type is Regenerate or the caller asked for it; otherwise
                    // only their sync counters are bumped.
                    UpdateElement(element, (updateType == KmGenericObjects.TypeObjUpdate.Regenerate | bUpdateObjectsImmediately));
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Wraps each McPrjNode found in the bound group in a new KmElement. An empty list comes
        /// back when there is no node or no group, and bSingle stops after the first match.
        /// </summary>
        private List<KmElement> GetBoundElements(bool bSingle)
        {
            List<KmElement> lstElems = new List<KmElement>();


            McPrjNode nodeMetaPlate = this.PrjNode;
            if (nodeMetaPlate != null)
            {
                McNodeGroup groupPlates = nodeMetaPlate.GetGroup(BoundObjGroupName);
                if (groupPlates != null)
                {
                    foreach (McBasePrjNode baseNode in groupPlates.Items)
                    {
                        McPrjNode node = baseNode.Cast<McPrjNode>();
                        if (node != null)
                        {
                            KmElement mp = new KmElement(node);
                            lstElems.Add(mp);
                            if (bSingle)
                                break;
                        }
                    }
                }
            }

            return lstElems;
        }

        /// <summary>
        /// Same parse with the digit index discarded.
        /// </summary>
        public static int GetNumberFromPositionString(string strPostition)
        {
            int num = 0;
            return GetNumberFromPositionString(strPostition, out num);
        }

        /// <summary>
        /// Finds the first digit and parses from there to the end of the string. "A12" gives 12
        /// with index 1, while "A12b", a value too large for int, a string without digits and null
        /// all give -1 with index -1.
        /// </summary>
        public static int GetNumberFromPositionString(string position, out int idxNumberPos)
        {
            int number = -1;
            idxNumberPos = -1;
            if (position != null)
            {
                for (int i = 0; i < position.Length; i++)
                {
                    char ch = position[i];
                    if (char.IsDigit(ch))
                    {
                        string str = position.Substring(i);
                        if (Int32.TryParse(str, out number))
                        {
                            idxNumberPos = i;
                            break;
                        }
                        else
                        {
                            number = -1;
                            idxNumberPos = -1;
                            break;
                        }

                    }
                }

            }
            return number;
        }

        /// <summary>
        /// Also clears the host group's transferred-ID entries that point at this meta node or at
        /// any bound element node, and saves the map only if one was removed.
        /// </summary>
        void SetModified()
        {
            _needUpdateObjects = true;

            McPrjNode prjNode = this.PrjNode;
            if (prjNode == null)
                return;
            KmGroup group = this.HostGroup;
            if (group == null)
                return;

            List<McObjectId> lstIds = new List<McObjectId> { prjNode.ID };
            foreach (KmElement kmMetaPlate in this.GetBoundElements(false))
            {
                McPrjNode kmPrjNode = kmMetaPlate.PrjNode;
                if (kmPrjNode != null)
                    lstIds.Add(kmPrjNode.ID);
            }

            bool needToSave = false;
            // Each id removes at most one entry, namely the first whose value equals it.
            Dictionary<McObjectId, McObjectId> info = group.GetTransferredIdsInfo();
            foreach (McObjectId id in lstIds)
            {
                foreach (KeyValuePair<McObjectId, McObjectId> item in info)
                {
                    if (item.Value == id)
                    {
                        info.Remove(item.Key);
                        needToSave = true;
                        // The break is required: removing from a dictionary while enumerating it
                        // makes the next MoveNext throw InvalidOperationException.
                        break;
                    }
                }
            }

            if (needToSave)
                group.SetTransferredIdsInfo(info);

        }

        /// <summary>
        /// Copies the synced properties from the meta node to the element node. If nothing changed,
        /// it returns true without touching objects. It returns false only when a node is missing
        /// or the insertion list is null.
        /// </summary>
        bool UpdateElement(KmElement element, bool bUpdateObjectImmediately)
        {
            McPrjNode thisNode = this.PrjNode;
            if (thisNode == null || element == null ||
                 element.PrjNode == null)
                return false;
            int result = KmProjAdapter.CopyProps_Specific(thisNode, element.PrjNode, KmProjAdapter._getPropsToSyncForMetaPlate());
            if (result <= 0)
                return true;


            List<McInsertionNode> lstElementNode = element.GetInsertions();
            if (lstElementNode == null)
                return false;
            foreach (McInsertionNode insNode in lstElementNode)
            {
                List<McObjNode> lstObjElem = insNode.GetObjects();
                if (lstObjElem == null || lstObjElem.Count == 0)
                {
                    continue;
                }
                foreach (McObjNode objNode in lstObjElem)
                {
                    // Immediate mode reloads the entity and refreshes its instance from the node.
                    // Otherwise the update is deferred by setting "_plateSyncProp" one past
                    // "_elementSyncProp", so 3 becomes 4.
                    if (bUpdateObjectImmediately)
                    {
                        McDbEntity objEntity = objNode.GetObject(false);
                        if (objEntity != null)
                        {
                            KmElementInstance elemInst = objEntity.Entity as KmElementInstance;
                            KmProjAdapter.UpdateElementInstFromNode(objNode, elemInst);
                        }
                    }
                    else
                    {
                        int elemSync = (int)objNode.ObjectProperties.GetValueEx("_elementSyncProp", 0);
                        objNode.ObjectProperties["_plateSyncProp"] = elemSync + 1;
                    }
                }

            }
            return true;
        }



        /// <summary>
        /// The "_pos" property of the node, or 0 when there is no node.
        /// </summary>
        public int AsmPosition
        {
            get
            {
                McPrjNode thisNode = this.PrjNode;
                if (thisNode == null)
                    return 0;
                return (int)thisNode.ObjectProperties.GetValueEx("_pos", 0);
            }
        }

        /// <summary>
        /// The stored position with the suffix that KmMetaObject computes for this object appended.
        /// </summary>
        public string PartPosition
        {
            get
            {
                return this.PartPositionWS + KmMetaObject.GetSuffix(this);
            }
        }

        public string PartPositionWS
        {
            get
            {
                if (this.PrjNode == null)
                    return string.Empty;

                return (string)this.PrjNode.ObjectProperties.GetValueEx("prtpos", string.Empty);
            }
        }

        /// <summary>
        /// The number found in the stored position, for example 7 for "P7", or -1 when none parses.
        /// </summary>
        public int PartPositionNumber
        {
            get
            {
                return GetNumberFromPositionString(this.PartPositionWS);
            }
        }

        public string PartPositionPrefix
        {
            get
            {
                // Looks up the prefix by this node's "objType" value, or empty when there is no
                // project.
                KmProject project = this.Project;
                return project != null ? project.GetPrefixByObjectTypeID(this.ObjectTypeID) : string.Empty;
            }
        }

        /// <summary>
        /// The host group is two levels above the meta node. Null is returned if any level is
        /// missing, and every call builds a new KmGroup wrapper.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                McPrjNode nodeElement = this.PrjNode;
                if (nodeElement == null)
                    return null;
                nodeElement = nodeElement.Parent;
                if (nodeElement == null)
                    return null;
                nodeElement = nodeElement.Parent;
                if (nodeElement == null)
                    return null;
                return new KmGroup(nodeElement);
            }
        }

        #region IKmGenericMetaObj

        /// <summary>
        /// Converts the node ID, or McObjectId.Null when there is no node, through McObjectId's
        /// explicit conversion to Guid.
        /// </summary>
        public Guid NodeID => (Guid)ID;

        /// <summary>
        /// The group that GetBoundElements reads.
        /// </summary>
        public string BoundObjGroupName => "BoundElements";

        public McPrjNode PrjNode
        {
            get
            {
                return _projectNode;
            }
        }

        public KmProject Project
        {
            get
            {
                return KmProject.ProjectFromNode(this.PrjNode);
            }
        }

        public McObjectId ID
        {
            get
            {
                if (this.PrjNode == null)
                    return McObjectId.Null;

                return this.PrjNode.ID;
            }
        }

        public string ObjectTypeID
        {
            get
            {
                if (this.PrjNode == null)
                    return string.Empty;

                return (string)this.PrjNode.ObjectProperties.GetValueEx("objType", string.Empty);
            }
        }

        public string BaseTypeID => "PartKM";

        /// <summary>
        /// Stored as "blockDel"; without a node, reads give false and writes are ignored.
        /// </summary>
        public bool DeletionProhibited
        {
            get
            {

                if (this.PrjNode == null)
                    return false;

                return (bool)this.PrjNode.ObjectProperties.GetValueEx("blockDel", false);
            }
            set
            {
                if (this.PrjNode != null)
                    this.PrjNode.ObjectProperties["blockDel"] = value;
            }
        }

        /// <summary>
        /// Walks from the instance's entity to its object node, then to the parent insertion, then
        /// to the element node. It returns false if any link is missing or the instance is not a
        /// KmElementInstance.
        /// </summary>
        public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
        {
            KmElementInstance elementInst = objInst as KmElementInstance;
            if (elementInst == null)
                return false;

            McDbEntity dbEntity = elementInst.DbEntity;
            if (dbEntity == null)
                return false;

            McPrjNode thisNode = this.PrjNode;
            if (thisNode == null)
                return false;

            McObjNode propSource = dbEntity.ProjectNode;
            if (propSource == null)
                return false;

            McInsertionNode insNode = propSource.Parent;
            if (insNode == null)
                return false;

            McPrjNode elemNode = insNode.Parent;
            if (elemNode == null)
                return false;

            // Pending entity edits are written first so that UpdateNode reads current data.
            if (dbEntity.IsModified)
            {
                dbEntity.Update();
            }

            bool enforceUpdate = false;
            // Bit 4 of the queue status forces UpdateNode to refresh even when it would otherwise
            // skip.
            if ((dbEntity.UpdateStatusInQueue & 4u) != 0)
            {
                enforceUpdate = true;
            }

            if (!propSource.UpdateNode(dbEntity, enforceUpdate))
                return false;

            // The copy runs in the reverse direction of UpdateElement: from the element node into
            // the meta node.
            int result = KmProjAdapter.CopyProps_Specific(elemNode, thisNode, KmProjAdapter._getPropsToSyncForMetaPlate());
            if (result > 0)
            {

                // Must come before UpdateElements, which copies to bound elements only while the
                // modified flag is set; without it, UpdateElements would only fire instance
                // events.
                SetModified();

                if (bUpdateAllReferences)
                {
                    _updatingByTemplateElement = true;
                    UpdateElements();
                }
            }

            // Reached on every path past UpdateNode, so the flag stays true only while
            // UpdateElements runs.
            _updatingByTemplateElement = false;

            return true;
        }

#endregion
    }
}
