/*
 * Wraps a "metafence" project node and presents it to the rest of McKM as a fence part definition.
 * Its properties live in the node's ObjectProperties, and the KmFence nodes bound under its
 * "BoundFences" group follow it. Property edits set a pending-update flag, and UpdateFences then
 * copies the synchronised properties down to every bound fence and its drawn KmFenceInst entities.
 * UpdateByTemplate runs the other way: it pulls changes from one edited instance back into this
 * node, then optionally pushes them out to all the other instances. Position numbers and the
 * element type are kept unique and consistent among the metafences of the host group.
 */
namespace McKM
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;

using McKM.Resources;
using System.Linq;


/// <summary>
/// Every member treats a null m_McPrjNode as "no object" and returns a neutral default (0, "",
/// false, an empty list or null) instead of throwing.
/// </summary>
public class KmMetaFence : Pelvira.IMcDynamicProperties, IKmGenericMetaObj, IGenericMetaObj
{
    /// <summary>
    /// Holds null when the constructor rejected the node, and is cleared by Delete, so that a
    /// deleted wrapper behaves like an invalid one.
    /// </summary>
    protected Pelvira.Projects.McPrjNode m_McPrjNode;
    /// <summary>
    /// Pending-change flag: set by SetDesignation, SetDescription, _SetModified and generic
    /// property writes, and consumed and reset by UpdateFences, which only pushes properties to
    /// bound fences while it is set.
    /// </summary>
    bool m_bNeedUpdateObjects = false;
    /// <summary>
    /// Shared by all instances; it is true only while UpdateByTemplate is regenerating every
    /// reference, and it is reset on both its success and exception paths.
    /// </summary>
    public static bool IsUpdateByTemplateFence = false;

    #region Creation
    /// <summary>
    /// Accepts the node only if KmProject.ProjectFromNode finds a project for it and its Name is
    /// exactly "metafence"; any other node is stored as null, which makes the wrapper inert.
    /// </summary>
    public KmMetaFence(Pelvira.Projects.McPrjNode prjNode)
    {
        if (prjNode != null)
        {
            KmProject project = KmProject.ProjectFromNode(prjNode);
            if (project == null)
                prjNode = null;
        }

        if (prjNode != null)
        {
            if (prjNode.Name != "metafence")
                prjNode = null;
        }

        m_McPrjNode = prjNode;
    }

    /// <summary>
    /// Two wrappers are equal when their nodes have the same ID, so separately constructed wrappers
    /// of one node compare equal; two wrappers with null nodes also compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        KmMetaFence objToCompare = obj as KmMetaFence;
        if (objToCompare == null)
            return false;

        Pelvira.Projects.McPrjNode prjNode1 = m_McPrjNode;
        Pelvira.Projects.McPrjNode prjNode2 = objToCompare.m_McPrjNode;

        if (prjNode1 == null && prjNode2 == null)
            return true;
        else if (prjNode1 == null || prjNode2 == null)
            return false;

        return prjNode1.ID.Equals(prjNode2.ID);
    }

    /// <summary>
    /// Handles nulls through ReferenceEquals rather than ==, because == here would call this
    /// operator recursively; two null references are equal, and exactly one null is unequal.
    /// </summary>
    public static bool operator ==(KmMetaFence obj1, KmMetaFence obj2)
    {
        if (object.ReferenceEquals(obj1, null) && object.ReferenceEquals(obj2, null))
            return true;
        if (object.ReferenceEquals(obj1, null) && !object.ReferenceEquals(obj2, null))
            return false;
        if (!object.ReferenceEquals(obj1, null) && object.ReferenceEquals(obj2, null))
            return false;

        return obj1.Equals(obj2);
    }

    public static bool operator !=(KmMetaFence obj1, KmMetaFence obj2)
    {
        return !(obj1 == obj2);
    }

    /// <summary>
    /// Hashes the node GUID, falling back to Guid.Empty for a null node, so every invalid wrapper
    /// lands in the same hash bucket, which agrees with Equals treating them as equal.
    /// </summary>
    public override int GetHashCode()
    {
        Guid prjNodeGUID = Guid.Empty;
        Pelvira.Projects.McPrjNode prjNode = this.PrjNode;
        if (prjNode != null)
            prjNodeGUID = (Guid)prjNode.ID;

        return prjNodeGUID.GetHashCode();
    }
    #endregion
    #region IKmMetaObj implementation
    public Pelvira.Projects.McPrjNode PrjNode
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
            KmProject project = KmProject.ProjectFromNode(m_McPrjNode);
            return project;
        }
    }

    /// <summary>
    /// The host group is taken as the node's grandparent (the metafence sits inside a group node
    /// under the group); any failure while navigating, such as a missing parent, is swallowed and
    /// yields null.
    /// </summary>
    public KmGroup HostGroup
    {
        get
        {
            try
            {
                if (m_McPrjNode == null)
                    return null;
                Pelvira.Projects.McPrjNode hostGroupNode = m_McPrjNode.Parent.Parent;
                KmGroup group = new KmGroup(hostGroupNode);
                return group;
            }
            catch { }
            return null;
        }
    }

    public string LocalizedObjTypeName
    {
        get
        {
            KmProject project = Project;
            if (project == null)
                return "";

            return project.GetLocalizedObjectTypeByObjTypeID(ObjectTypeID);
        }
    }

    /// <summary>
    /// Returns the raw type ID stored under "objType", not the localized name; LocalizedObjTypeName
    /// converts the ID through the project.
    /// </summary>
    public string ObjectTypeID
    {
        get
        {
            string val = "";
            if (m_McPrjNode != null)
                val = (string)PrjNode.ObjectProperties.GetValueEx("objType", "");

            return val;
        }
    }

    public string BaseTypeID { get { return "PartKM"; } }

    public bool TryGetSubType(out RfElementType.RfTypeData subType)
    {
        return KmMetaObject.TryGetSubType(this, out subType);
    }

    /// <summary>
    /// Takes a localized type name, not an ID. An unknown name gives false, and a name equal to the
    /// current one gives true without writing anything. Otherwise the method stores the matching
    /// subtype ID, renumbers this part within its host group, and refreshes the drawn instances.
    /// </summary>
    public bool SetObjectType(string strNewType)
    {
        if (m_McPrjNode == null || String.IsNullOrEmpty(strNewType))
            return false;
        if (!Project.HasObjectTypeByLocalizedName(strNewType))
            return false;
        if (LocalizedObjTypeName == strNewType)
            return true;

        // strCurType is read before the overwrite, so it still holds the old type ID.
        string strCurType = ObjectTypeID;
        string strNewTypeID = Project.GetSubTypeIDByLocalisedObjNameType(strNewType);
        PrjNode.ObjectProperties["objType"] = strNewTypeID;
        KmGroup group = HostGroup;
        KmProject project = Project;
        if (group != null && project != null)
        {
            // The part gets a fresh position under the new type: it collects the numbers used by
            // the other metafences of that type in the host group and builds prefix plus number,
            // for example prefix "F" and number 3 give "F3".
            List<int> usedInGroupNumbers = new List<int>();
            List<IKmGenericMetaObj> objsInGroupWithSameType = group.GetContainingKmMetaObjects("metafences", "metafence", strNewTypeID);
            // Remove works here because Equals compares node IDs, so this object's own entry is
            // dropped even though the group returned different wrapper instances.
            objsInGroupWithSameType.Remove(this);
            usedInGroupNumbers = new List<int>();
            foreach (IKmGenericMetaObj metaObj in objsInGroupWithSameType)
            {
                usedInGroupNumbers.Add(metaObj.PartPositionNumber);
            }

            // The number comes from KmUtil.FindMinFreePosNumber applied to the numbers the
            // same-type siblings already use.
            int newMinPosNum = KmUtil.FindMinFreePosNumber(usedInGroupNumbers);
            string newPrefix = project.GetPrefixByObjectTypeID(strNewTypeID);
            string newPartPos = newPrefix + newMinPosNum.ToString();
            m_McPrjNode.ObjectProperties["prtpos"] = newPartPos;
        }

        // Runs UpdateFences in TryModify mode without setting the pending flag, so while no other
        // change is pending it only calls TryModify on the instances and copies no properties.
        TryModifyAllObjs();

        return true;
    }

    public string BoundObjGroupName
    {
        get
        {
            return "BoundFences";
        }
    }

    /// <summary>
    /// Factory used through the generic interface; the new wrapper goes through the same node
    /// validation as any other constructor call.
    /// </summary>
    public IKmGenericMetaObj CreateNewKmMetaObject(Pelvira.Projects.McPrjNode prjNode)
    {
        KmMetaFence newMetaFence = new KmMetaFence(prjNode);
        return newMetaFence;
    }

    public List<string> GetPropsToSyncForMetaObj()
    {
        List<string> props = KmProjAdapter._getPropsToSyncForMetaFence();
        return props;
    }

    /// <summary>
    /// Pushes this node's synchronised properties into one fence and refreshes its entities
    /// immediately; a null or non-KmFence argument gives false.
    /// </summary>
    public bool UpdateObjects(IKmGenericObj obj)
    {
        KmFence kmFence = obj as KmFence;
        if (_UpdateFence(kmFence, true))
            return true;
        return false;
    }

    /// <summary>
    /// Mode None with immediate update: if a change is pending, the properties are copied and
    /// entities refreshed; otherwise each instance only gets a Rebuild event.
    /// </summary>
    public bool UpdateObjects()
    {
        return UpdateFences(KmGenericObjects.TypeObjUpdate.None, true);
    }

    /// <summary>
    /// Gathers the insertion nodes of every bound fence; an exception stops the loop and returns
    /// what was collected up to that point.
    /// </summary>
    public List<Pelvira.Projects.McInsertionNode> GetInsertions()
    {
        List<McInsertionNode> insertions = new List<McInsertionNode>();
        try
        {
            List<KmFence> fences = GetBoundFences(false);
            foreach (KmFence fence in fences)
            {
                List<McInsertionNode> fenceFreeInsertions = fence.GetInsertions();
                insertions.AddRange(fenceFreeInsertions);
            }
        }
        catch
        { }
        return insertions;
    }

    public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
    {
        List<IKmGenericObjInst> genericInsts = new List<IKmGenericObjInst>();
        genericInsts.AddRange(GetInstances(bOpenDocs));
        return genericInsts;
    }

    /// <summary>
    /// Collects KmFenceInst objects from every bound fence, passing bOpenDocs through unchanged;
    /// like GetInsertions, it returns a partial list on an exception.
    /// </summary>
    public List<KmFenceInst> GetInstances(bool bOpenDocs)
    {
        List<KmFenceInst> instances = new List<KmFenceInst>();
        try
        {
            List<KmFence> fences = GetBoundFences(false);
            foreach (KmFence fence in fences)
            {
                List<KmFenceInst> fenceFreeInstances = fence.GetInstances(bOpenDocs);
                instances.AddRange(fenceFreeInstances);
            }
        }
        catch
        { }
        return instances;
    }

    /// <summary>
    /// The bound fences are deleted first and the metafence node is erased last, so the fences are
    /// still reachable through the node's BoundFences group while they are removed.
    /// </summary>
    public bool Delete()
    {
        try
        {
            if (m_McPrjNode == null)
                return false;

            McPrjNode prjNode = this.PrjNode;
            List<KmFence> fences = GetBoundFences(false);
            foreach (KmFence kmf in fences)
            {
                kmf.Delete();
            }

            prjNode.Erase(false);

            // Clearing the field turns this wrapper into an invalid object, so later calls return
            // defaults instead of touching the erased node.
            m_McPrjNode = null;
            return true;
        }
        catch
        { }
        return false;
    }
    #endregion

    #region IKmMetaFence implementation

    /// <summary>
    /// Stored as the "blockDel" flag; a wrapper with no node reads false and ignores writes.
    /// </summary>
    public bool DeletionProhibited
    {
        get
        {
            bool prohibited = false;
            if (m_McPrjNode != null)
                prohibited = (bool)PrjNode.ObjectProperties.GetValueEx("blockDel", false);

            return prohibited;
        }
        set
        {
            if (m_McPrjNode == null)
                return;

            m_McPrjNode.ObjectProperties["blockDel"] = value;
        }
    }


    /// <summary>
    /// Each item of the node's "BoundFences" group is wrapped as a KmFence. A missing group gives
    /// an empty list, and an exception returns the fences wrapped so far.
    /// </summary>
    public List<KmFence> GetBoundFences(bool bSingle)
    {
        List<KmFence> fences = new List<KmFence>();
        try
        {
            if (m_McPrjNode != null)
            {
                McNodeGroup fencesGroup = PrjNode.GetGroup("BoundFences");
                if (fencesGroup != null)
                {
                    foreach (Pelvira.Projects.McBasePrjNode bpNode in fencesGroup.Items)
                    {
                        KmFence kmFence1 = new KmFence(bpNode.Cast<McPrjNode>());
                        fences.Add(kmFence1);
                        // With bSingle set, the list has at most one element: the first item of
                        // the group.
                        if (bSingle)
                            break;
                    }
                }
            }
        }
        catch
        { }
        return fences;
    }

    /// <summary>
    /// Read from "stduid" through Convert.ToInt64, so both int and long stored values are accepted;
    /// a missing value gives 0.
    /// </summary>
    public Int64 StdPartUID
    {
        get
        {
            if (m_McPrjNode == null)
                return 0;
            return Convert.ToInt64(PrjNode.ObjectProperties.GetValueEx("stduid", 0));
        }
    }

    /// <summary>
    /// Length and Height are read from the "L" and "H" properties with a double cast and default to
    /// 0 when absent.
    /// </summary>
    public double Length
    {
        get
        {
            double len = 0;
            if (m_McPrjNode != null)
                len = (double)PrjNode.ObjectProperties.GetValueEx("L", (double)0);
            return len;
        }
    }

    public double Height
    {
        get
        {
            double len = 0;
            if (m_McPrjNode != null)
                len = (double)PrjNode.ObjectProperties.GetValueEx("H", (double)0);
            return len;
        }
    }

    /// <summary>
    /// Reading can write: an empty stored designation is replaced through SetDesignation with the
    /// resource default, and that default is stored back when the project is writable.
    /// </summary>
    public string Designation
    {
        get
        {
            string designation = "";
            if (m_McPrjNode != null)
                designation = (string)PrjNode.ObjectProperties.GetValueEx("feDesign", "");

            if (string.Empty == designation)
                designation = SetDesignation(designation);

            return designation;
        }
    }
    
    /// <summary>
    /// Null input and a missing node return the input untouched. An empty string is swapped for the
    /// resource default. The pending flag is always raised, but the property is written only when
    /// KmProject.CanWriteToProj allows it; the effective value is returned either way.
    /// </summary>
    public string SetDesignation(string newValue)
    {
        if (m_McPrjNode == null || newValue == null)
            return newValue;

        if (newValue == string.Empty)
            newValue = McKM.Resources.Strings.Cust_production;

        this.m_bNeedUpdateObjects = true;
        if (KmProject.CanWriteToProj)
            m_McPrjNode.ObjectProperties["feDesign"] = newValue;
        return newValue;
    }

    /// <summary>
    /// Same read-with-default pattern as Designation, except that the default is generated by
    /// UpdateDescription from the instances and not taken from a resource.
    /// </summary>
    public string Description
    {
        get
        {
            string designation = "";
            if (m_McPrjNode != null)
                designation = (string)PrjNode.ObjectProperties.GetValueEx("feDescr", "");

            if (string.Empty == designation)
                designation = SetDescription(designation);

            return designation;
        }
    }

    /// <summary>
    /// An empty value is replaced by a generated description. If there are no instances that
    /// generated text is itself empty, so an empty string is stored and the next read repeats the
    /// generation.
    /// </summary>
    public string SetDescription(string newValue)
    {
        if (m_McPrjNode == null || newValue == null)
            return newValue;

        if (newValue == string.Empty)
            newValue = UpdateDescription();

        this.m_bNeedUpdateObjects = true;
        if (KmProject.CanWriteToProj)
            m_McPrjNode.ObjectProperties["feDescr"] = newValue;
        return newValue;
    }

    /// <summary>
    /// Uses only the first instance's dimensions. For example, a type named "Fence" with Len_L 2000
    /// and Len_H 1500 gives "Fence 2000x1500(h)", and an empty string comes back when no instance
    /// exists.
    /// </summary>
    public string UpdateDescription()
    {
        List<KmFenceInst> instances = GetInstances(false);
        if (instances.Count < 1)
            return string.Empty;

        return string.Format("{0} {1}x{2}(h)", LocalizedObjTypeName, instances[0].Len_L, instances[0].Len_H);
    }

    /// <summary>
    /// Restores the "not overridden" marker -1, after which GetCount counts bound fences again.
    /// </summary>
    public void ClearCountOverriding()
    {
        if (m_McPrjNode == null)
            return;

        if (this.IsCountOverriden)
        {
            m_McPrjNode.ObjectProperties["prtcount"] = -1;
        }
    }

    /// <summary>
    /// Any stored "prtcount" of 0 or more counts as a manual override; -1, the default when the
    /// property is missing, means the count is computed.
    /// </summary>
    public bool IsCountOverriden
    {
        get
        {
            if (m_McPrjNode == null)
                return false;
            int curCntVal = (int)m_McPrjNode.ObjectProperties.GetValueEx("prtcount", -1);
            if (curCntVal < 0)
                return false;
            return true;
        }
    }

    public McObjectId ID
    {
        get
        {
            if (m_McPrjNode == null)
                return McObjectId.Null;
            return m_McPrjNode.ID;
        }
    }

    public Guid NodeID
    {
        get
        {
            if (m_McPrjNode == null)
                return Guid.Empty;
            return (Guid)m_McPrjNode.ID;
        }
    }

    /// <summary>
    /// Default count: honours a manual override and otherwise counts only fences whose
    /// GetIncludeInSpec is true.
    /// </summary>
    public int GetCount()
    {
        return GetCount(true, false);
    }

    public double CalculateMass()
    {
        return CalculateMass(false);
    }

    /// <summary>
    /// "fe_Mass" holds the mass of one piece. Unless bOneObj is set, it is multiplied by
    /// GetCount(), so a stored 12.5 with a count of 4 gives 50.0; a manual count override therefore
    /// changes the total mass.
    /// </summary>
    public double CalculateMass(bool bOneObj)
    {
        if (PrjNode == null)
            return 0.0;
        double calcMass = (double)PrjNode.ObjectProperties.GetValueEx("fe_Mass", 0.0d);
        if (!bOneObj)
        {
            int cnt = this.GetCount();
            calcMass = calcMass * cnt;
        }
        return calcMass;
    }

    /// <summary>
    /// bWOCountOverriden ignores a manual override and forces a count of bound fences;
    /// bIncludeInSpecOnly limits that count to fences included in the specification. Any exception
    /// makes the result 0.
    /// </summary>
    public int GetCount(bool bIncludeInSpecOnly, bool bWOCountOverriden)
    {
        int cnt = 0;
        try
        {
            if (m_McPrjNode != null)
            {
                // The override value is read with a default of 0, but it is reached only when
                // IsCountOverriden has already seen a value of 0 or more.
                if (this.IsCountOverriden && !bWOCountOverriden)
                {
                    cnt = (int)m_McPrjNode.ObjectProperties.GetValueEx("prtcount", 0);
                }
                else
                {
                    List<KmFence> fences = GetBoundFences(false);
                    if (fences != null)
                    {
                        if (bIncludeInSpecOnly)
                        {
                            foreach (KmFence fence in fences)
                            {
                                bool isCounted = fence.GetIncludeInSpec();
                                if (isCounted)
                                    cnt++;
                            }
                        }
                        else
                            cnt = fences.Count;
                    }
                }
            }
        }
        catch
        { cnt = 0; }

        return cnt;
    }

    /// <summary>
    /// Only non-negative values are accepted, so this method cannot clear an override;
    /// ClearCountOverriding writes -1 for that.
    /// </summary>
    public bool SetCount(int n)
    {
        if (m_McPrjNode != null && n >= 0)
        {
            m_McPrjNode.ObjectProperties["prtcount"] = n;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the metafence's synchronised properties onto one fence node. Instance entities are
    /// touched only when CopyProps_Specific returns a positive result, and the method returns true
    /// even when nothing was copied.
    /// </summary>
    bool _UpdateFence(KmFence kmf, bool bUpdateObjectImmediately)
    {
        try
        {
            if (m_McPrjNode == null || null == kmf || kmf.PrjNode == null)
                return false;

            int ind1 = KmProjAdapter.CopyProps_Specific(this.PrjNode, kmf.PrjNode, KmProjAdapter._getPropsToSyncForMetaFence());
            if (ind1 > 0)
            {
                List<McInsertionNode> insertions = kmf.GetInsertions();
                if (insertions == null)
                    return false;
                foreach (McInsertionNode ins in insertions)
                {
                    List<McObjNode> objects = ins.GetObjects();
                    if (objects != null)
                    {
                        foreach (McObjNode objNode in objects)
                        {
                            // Immediate mode loads each entity and refreshes its KmFenceInst from
                            // the node. Deferred mode instead increments "_fenceSyncProp" on the
                            // object node, for example from 0 to 1, so the node registers a change
                            // that can be applied later.
                            if (bUpdateObjectImmediately)
                            {
                                McDbEntity ent = objNode.GetObject(false);
                                if (ent != null)
                                {
                                    KmFenceInst kmFenceInst = ent.Entity as KmFenceInst;
                                    KmProjAdapter.UpdateFenceInstFromNode(objNode, kmFenceInst);
                                }
                            }
                            else
                            {
                                int ind2 = (int)objNode.ObjectProperties.GetValueEx("_fenceSyncProp", 0);
                                objNode.ObjectProperties["_fenceSyncProp"] = ind2 + 1;
                            }
                        }
                    }
                }
            }

            return true;
        }
        catch
        { }
        return false;
    }

    /// <summary>
    /// Accepts only KmFenceInst instances; any other instance type is rejected with false.
    /// </summary>
    public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
    {
        if (objInst is KmFenceInst)
        {
            KmFenceInst fenceInst = objInst as KmFenceInst;
            return UpdateByTemplate(fenceInst, bUpdateAllReferences);
        }
        return false;
    }

    /// <summary>
    /// Runs in the opposite direction to UpdateFences: the edited instance's entity is written into
    /// its object node, its fence's properties are copied back into this metafence, and with
    /// bUpdateAllReferences the change is regenerated into every other bound fence.
    /// </summary>
    public bool UpdateByTemplate(KmFenceInst fenceInst, bool bUpdateAllReferences)
    {
        try
        {
            if (m_McPrjNode == null || fenceInst == null)
                return false;
            //Update changes
            McObjNode node1 = fenceInst.DbEntity.ProjectNode;
            if (node1 == null)
                return false;
            // The fence node is the grandparent of the instance's object node; properties are
            // copied from it, not from the object node.
            McPrjNode srcPrjNode = node1.Parent.Parent;
            // Pending entity edits are flushed first so that UpdateNode reads the current state.
            if (fenceInst.DbEntity.IsModified)
                fenceInst.DbEntity.Update();

            bool bModifyStatus = false;
            // Bit 4 of UpdateStatusInQueue decides whether UpdateNode is asked to modify status;
            // any failure in UpdateNode aborts the method before properties are copied.
            if ((fenceInst.DbEntity.UpdateStatusInQueue & 4) != 0)
                bModifyStatus = true;
            if (!node1.UpdateNode(fenceInst.DbEntity, bModifyStatus))
                return false;
            // Copying only has effects when something actually changed: _SetModified then raises
            // the pending flag, which lets the following UpdateFences call copy properties instead
            // of returning early.
            int ind = KmProjAdapter.CopyProps_Specific(srcPrjNode, this.PrjNode, KmProjAdapter._getPropsToSyncForMetaFence());
            if (ind > 0)
            {
                _SetModified();
                if (bUpdateAllReferences)
                {
                    // Regenerate mode forces immediate entity refresh in _UpdateFence, and the
                    // static flag marks this pass while it runs.
                    KmMetaFence.IsUpdateByTemplateFence = true;
                    UpdateFences(KmGenericObjects.TypeObjUpdate.Regenerate, false);
                }
            }
            KmMetaFence.IsUpdateByTemplateFence = false;
            return true;
        }
        catch{}
        KmMetaFence.IsUpdateByTemplateFence = false;
        return false;
    }

    public void TryModifyAllObjs()
    {
        UpdateFences(KmGenericObjects.TypeObjUpdate.TryModify, false);
    }

    /// <summary>
    /// Without a pending change, None sends a Rebuild event to each instance, TryModify calls
    /// TryModify on each, any other mode does nothing, and the result is true. With a pending
    /// change, the properties are pushed to every bound fence and the result is false.
    /// </summary>
    public bool UpdateFences(KmGenericObjects.TypeObjUpdate typeUpd, bool bUpdateObjectsImmediatelly)
    {
        if (m_bNeedUpdateObjects == false)
        {
            if (KmGenericObjects.TypeObjUpdate.None == typeUpd)
            {
                List<KmFenceInst> fenceInstances = this.GetInstances(false);
                foreach (KmFenceInst fenceInst in fenceInstances)
                {
                    fenceInst.OnEvent(Pelvira.DatabaseServices.McEntity.Events.Rebuild, null);
                }
            }
            else
                if (KmGenericObjects.TypeObjUpdate.TryModify == typeUpd)
                {
                    List<KmFenceInst> fenceInstances = this.GetInstances(false);
                    foreach (KmFenceInst fenceInst in fenceInstances)
                    {
                        fenceInst.TryModify();
                    }
                }
            return true;
        }
        // The flag is cleared before propagation starts, so an exception thrown while updating
        // fences does not leave it raised.
        m_bNeedUpdateObjects = false;
        try
        {
            List<KmFence> fences = this.GetBoundFences(false);
            foreach (KmFence kmf in fences)
            {
                // Entities are refreshed at once for Regenerate or when the caller asks; otherwise
                // each object node only gets its sync counter incremented.
                _UpdateFence(kmf, typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate || bUpdateObjectsImmediatelly);
            }
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Marks this metafence as changed and removes this node and its bound fences from the host
    /// group's transferred-ID map, by matching the map's values against their IDs.
    /// </summary>
    void _SetModified()
    {
        this.m_bNeedUpdateObjects = true;
        McObjectId curNodeId = PrjNode.ID;
        KmGroup group = HostGroup;
        if (group != null)
        {
            List<McObjectId> modifiedIds = new List<McObjectId>();
            modifiedIds.Add(curNodeId);
            List<KmFence> fences = GetBoundFences(false);
            foreach (KmFence f in fences)
            {
                modifiedIds.Add(f.PrjNode.ID);
            }

            bool bChanged = false;
            Dictionary<McObjectId, McObjectId> transIds = group.GetTransferredIdsInfo();
            foreach (McObjectId modifId in modifiedIds)
            {
                foreach (KeyValuePair<McObjectId, McObjectId> kvp in transIds)
                {
                    // The break that follows Remove is required: it leaves the enumeration
                    // straight after the dictionary is changed, because continuing to enumerate a
                    // modified Dictionary throws. It also means at most one entry is removed per
                    // ID.
                    if (kvp.Value == modifId)
                    {
                        transIds.Remove(kvp.Key);
                        bChanged = true;
                        break;
                    }
                }
            }

            // The map is written back to the group only when at least one entry was removed.
            if (bChanged)
                group.SetTransferredIdsInfo(transIds);
        }
    }

    bool _UpdateFences(KmFence kmf, bool bUpdateObjectImmediately)
    {
        try
        {
            if (m_McPrjNode == null || null == kmf || kmf.PrjNode == null)
                return false;

            int ind1 = KmProjAdapter.CopyProps_Specific(this.PrjNode, kmf.PrjNode, KmProjAdapter._getPropsToSyncForMetaFence());
            if (ind1 > 0)
            {
                List<McInsertionNode> insertions = kmf.GetInsertions();
                if (insertions == null)
                    return false;
                foreach (McInsertionNode ins in insertions)
                {
                    List<McObjNode> objects = ins.GetObjects();
                    if (objects != null)
                    {
                        foreach (McObjNode objNode in objects)
                        {
                            if (bUpdateObjectImmediately)
                            {
                                McDbEntity ent = objNode.GetObject(false);
                                if (ent != null)
                                {
                                    KmFenceInst kmPlateInst = ent.Entity as KmFenceInst;
                                    KmProjAdapter.UpdateFenceInstFromNode(objNode, kmPlateInst);
                                }
                            }
                            else
                            {
                                int ind2 = (int)objNode.ObjectProperties.GetValueEx("_plateSyncProp", 0);
                                objNode.ObjectProperties["_plateSyncProp"] = ind2 + 1;
                            }
                        }
                    }
                }
            }

            return true;
        }
        catch
        { }
        return false;
    }

    /// <summary>
    /// Assembly position stored under "_pos"; 0 when the property is absent or the node is missing.
    /// </summary>
    public int AsmPosition {
        get
        {
            int val = 0;
            if (m_McPrjNode != null)
                val = (int)PrjNode.ObjectProperties.GetValueEx("_pos", 0);
            return val;
        }
    }

    /// <summary>
    /// An unchanged value returns true without a call; otherwise the move is delegated to
    /// KmGenericObjects.SetPositionInAsm, and true is returned regardless of what that call does.
    /// </summary>
    public bool SetAsmPosition(int iNewPos)
    {
        if (m_McPrjNode == null)
            return false;
        if (AsmPosition == iNewPos)
            return true;
        KmGenericObjects.SetPositionInAsm(this, iNewPos);
        return true;
    }

    /// <summary>
    /// Parsed from the raw "prtpos" string by KmMetaObject.GetNumberFromPosString.
    /// </summary>
    public int PartPositionNumber
    {
        get
        {
            return KmMetaObject.GetNumberFromPosString(PartPositionWS, this);
        }
    }

    public string PartPositionWS
    {
        get
        {
            string val = "";
            if (m_McPrjNode != null)
                val = (string)PrjNode.ObjectProperties.GetValueEx("prtpos", "");
            return val;
        }
    }

    /// <summary>
    /// The displayed mark is the stored string plus whatever suffix KmMetaObject.GetSuffix supplies
    /// for this object.
    /// </summary>
    public string PartPosition
    {
        get
        {
            return this.PartPositionWS + KmMetaObject.GetSuffix(this);
        }
    }

    public string PartPositionPrefix
    {
        get
        {
            KmProject curProject = Project;
            if (curProject != null)
            {
                return curProject.GetPrefixByObjectTypeID(this.ObjectTypeID);
            }
            return "";
        }
    }

    /// <summary>
    /// Keeps the number and swaps the prefix: if the stored prefix no longer matches the current
    /// type's prefix, "prtpos" becomes the new prefix followed by the same number, and the
    /// instances are then asked to TryModify.
    /// </summary>
    public void UpdatePartPosPrefix()
    {
        string curPrefix = KmMetaObject.sGetPrefixByPartPos(this.PartPositionWS);
        string newPrefix = PartPositionPrefix;
        if (newPrefix != curPrefix)
        {
            PrjNode.ObjectProperties["prtpos"] = newPrefix + PartPositionNumber.ToString();
            TryModifyAllObjs();
        }
    }

    /// <summary>
    /// The new mark must be non-empty, and its prefix must be valid for the current type. Its
    /// number must not already be used by any metafence of the same type in the host group. When
    /// these checks pass, the mark is stored and the instances are refreshed immediately in
    /// TryModify mode.
    /// </summary>
    public bool SetPartPosition(string strNewPos)
    {
        if (m_McPrjNode == null || strNewPos == null || strNewPos.Length == 0)
            return false;
        KmProject prj = Project;
        if (prj == null)
            return false;
        if (!KmMetaObject.sHasObjectTypeByTypeIdAndPrefix(strNewPos, ObjectTypeID, prj))
            return false;

        int nNewNumber = KmMetaObject.GetNumberFromPosString(strNewPos, this);
        KmGroup group = HostGroup;
        if (group != null)
        {
            List<IKmGenericMetaObj> objsInGroupWithSameType = group.GetContainingKmMetaObjects("metafences", "metafence", ObjectTypeID);
            foreach (IKmGenericMetaObj genMetaObj in objsInGroupWithSameType)
            {
                if (genMetaObj.PartPositionNumber == nNewNumber)
                    return false;
            }
        }

        PrjNode.ObjectProperties["prtpos"] = strNewPos;
        UpdateFences(KmGenericObjects.TypeObjUpdate.TryModify, true);
        return true;
    }

    public string GetInfoName()
    {
        string strInfoName = string.Empty;
        try
        {
            BuildInfoName(ref strInfoName);
        }
        catch 
        {}

        return strInfoName;
    }

    /// <summary>
    /// Produces "position: description" joined with a space through KmUtil.BuildString; reading
    /// Description can store a default value as a side effect.
    /// </summary>
    public void BuildInfoName(ref string strInfoName)
    {
        List<string> infoName = new List<string>();
        infoName.Add(PartPosition + ": ");
        infoName.Add(Description);
        strInfoName = KmUtil.BuildString(infoName, " ");
    }

    #endregion

    // Множество свойств (реализация интерфейса)
    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
        exclusive = true; // exclusive = true то только те свойства, что в schema
        List<McDynamicProperty> lstProp = new List<McDynamicProperty>();
        if (m_McPrjNode != null)
        {
            // Of the node's stored properties, only "fe_Mass" is exposed, and only when the node
            // actually contains it; every other stored name is skipped.
            foreach (McProperty prop in m_McPrjNode.ObjectProperties)
            {
                FenceDynamicPropertyImpl propDyn = null;
                if (prop.Name == "fe_Mass")
                    propDyn = GetProperty("fe_Mass") as FenceDynamicPropertyImpl;
                if (propDyn != null)
                    lstProp.Add(propDyn);
            }
        }
        return lstProp;
    }


    // Фабрика свойств (реализация интерфейса)
    public McDynamicProperty GetProperty(string name)
    {
        // Each known name gets a fresh wrapper holding the current value, a category and a caption
        // from the resources. "H", "L" and "fe_Mass" share one flag setting, while "prtcount",
        // "prtpos", "feDesign", "feDescr", "objType" and "_pos" get a different read-only setting.
        if (m_McPrjNode != null)
        {
            FenceDynamicPropertyImpl dummyProp = null;
            switch (name)
            {
                case "H":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.Requisites, name, McKM.Resources.Strings.SchematicProfile_Height, Height);
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(1);
                    return dummyProp;
                case "L":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.Requisites, name, McKM.Resources.Strings.Length, Length);
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(1);
                    return dummyProp;
                case "fe_Mass":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.ObjPropPartMass, CalculateMass(true));
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(1);
                    return dummyProp;
                case "prtcount":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.ObjPropCount, GetCount());
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                case "prtpos":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileMark, PartPosition);
                    // "prtpos" and "_pos" receive opposite browsable settings depending on
                    // HostGroup.ShowAllObjsPosNum, so only one of the two is shown at a time.
                    if (this.HostGroup != null && HostGroup.ShowAllObjsPosNum)
                        dummyProp.SetBrowsable(-1);
                    else
                        dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                case "feDesign":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileDesignation, this.Designation);
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                case "feDescr":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.PileDescription, this.Description);
                    dummyProp.SetBrowsable(1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                case "objType":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.ElementType, LocalizedObjTypeName);
                    KmProject prj = Project;
                    if (prj != null)
                    {
                        // The property offers as choices the localized names of the Fence subtypes
                        // of PartKM; SetObjectType later maps the chosen name back to an ID.
                        List<string> locObjTypeNames = prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Fence", false);
                        dummyProp.SetValues(locObjTypeNames);
                    }
                    dummyProp.SetBrowsable(-1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                case "_pos":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.Position, AsmPosition);
                    if (this.HostGroup != null && HostGroup.ShowAllObjsPosNum)
                        dummyProp.SetBrowsable(1);
                    else
                        dummyProp.SetBrowsable(-1);
                    dummyProp.SetReadOnly(-1);
                    return dummyProp;
                // The total mass multiplies the mass of one piece by the current count, and this
                // is the only case whose browsable setting is left unset.
                case "fe_MassAll":
                    dummyProp = new FenceDynamicPropertyImpl(this, McKM.Resources.Strings.BOM, name, McKM.Resources.Strings.AsmOccTotalMass, CalculateMass());
                    dummyProp.SetReadOnly(1);
                    return dummyProp;
            }
            object prop = m_McPrjNode.ObjectProperties.GetValueEx(name, null);
            if (prop == null)
                return null;

            McProperty parentProp = m_McPrjNode.ObjectProperties.GetProperty(name);
            if (parentProp == null)
                return null;
            return dummyProp;
        }
        return null;
    }

    /// <summary>
    /// Any exception from the real setter is turned into false, so callers never see a throw.
    /// </summary>
    public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
    {
        bool ret = false;
        try
        {
            ret = _SetPropertyValue(propName, value, ref extStoredVal);
        }
        catch
        {
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// Known names go to their dedicated setters, and extStoredVal is filled only when a setter
    /// succeeds. Designation and description always report success, while the other setters can
    /// reject the value.
    /// </summary>
    public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
    {
        if (m_McPrjNode == null || propName == null || value == null)
            return false;

        switch (propName)
        {
            case "feDesign":
                this.SetDesignation((string)value);
                extStoredVal = value;
                return true;
            case "feDescr":
                this.SetDescription((string)value);
                extStoredVal = value;
                return true;
            case "objType":
                {
                    string strNewType = System.Convert.ToString(value);
                    if (!SetObjectType(strNewType))
                        return false;
                }
                extStoredVal = value;
                return true;
            case "_pos":
                if (!SetAsmPosition(System.Convert.ToInt32(value)))
                    return false;
                else
                {
                    extStoredVal = value;
                    return true;
                }
            case "prtpos":
                if (!SetPartPosition(System.Convert.ToString(value)))
                    return false;
                else
                {
                    extStoredVal = value;
                    return true;
                }
            case "prtcount":
                int nVal = System.Convert.ToInt32(value);
                if (!SetCount(nVal))
                    return false;
                else
                {
                    extStoredVal = value;
                    return true;
                }
        }

        // Other properties are written only when the value differs from the stored one; an equal
        // value returns false and leaves extStoredVal untouched.
        System.Object objValue = m_McPrjNode.ObjectProperties.GetValueEx(propName, null);
        if (objValue == null || !objValue.Equals(value))
        {
            m_bNeedUpdateObjects = true;

            m_McPrjNode.ObjectProperties[propName] = value;
            extStoredVal = value;
            // Because the pending flag was raised just before, this call takes the propagation
            // branch and copies properties to the bound fences in deferred mode, which bumps each
            // object node's sync counter.
            UpdateFences(KmGenericObjects.TypeObjUpdate.None, false);
            return true;
        }
        return false;
    }
}
}
