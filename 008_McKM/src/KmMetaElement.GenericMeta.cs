using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Objects;
using Pelvira.Projects;

namespace McKM
{
    // The members of the generic meta object that the element's meta data declares
    // (IKmGenericMetaObj, IGenericMetaObj, IKmCompoundParametricObject, IMcDynamicProperties):
    // its position, its instances and their updates; like KmElement, what elements do not support
    // (their mass, a change of type, a library part of their own) is refused.
    public partial class KmMetaElement
    {
        /// <summary>The meta element has no properties of its own: its elements' instances show theirs (KmElementInstance.GetProperties).</summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = false;
            return new List<McDynamicProperty>();
        }

        public McDynamicProperty GetProperty(string name)
        {
            return null;
        }

        /// <summary>Sets the position (such as E-3): its prefix must be the element type's and its number free among the group's meta elements.</summary>
        public bool SetPartPosition(string strNewPos)
        {
            KmProject prj = Project;
            if (PrjNode == null || prj == null || string.IsNullOrEmpty(strNewPos))
                return false;
            if (!KmMetaObject.sHasObjectTypeByTypeIdAndPrefix(strNewPos, ObjectTypeID, prj))
                return false;
            int newNumber = GetNumberFromPositionString(strNewPos);
            KmGroup group = HostGroup;
            if (group != null)
            {
                foreach (KmMetaElement other in group.GetContainingMetaElements())
                {
                    if (other.ID != ID && other.PartPositionNumber == newNumber)
                        return false;
                }
            }
            PrjNode.ObjectProperties["prtpos"] = strNewPos;
            TryModifyAllObjs();
            return true;
        }

        public IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode)
        {
            return new KmMetaElement(prjNode);
        }

        /// <summary>The properties copied from the meta element to its elements (UpdateElement).</summary>
        public List<string> GetPropsToSyncForMetaObj()
        {
            return KmProjAdapter._getPropsToSyncForMetaPlate();
        }

        public bool UpdateObjects(IKmGenericObj obj)
        {
            return UpdateElement(obj as KmElement, true);
        }

        public double CalculateMass()
        {
            throw new NotSupportedException();
        }

        public void TryModifyAllObjs()
        {
            UpdateElements(KmGenericObjects.TypeObjUpdate.TryModify, false);
        }

        public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
        {
            return new List<IKmGenericObjInst>(GetInstances(bOpenDocs));
        }

        /// <summary>Gives the position the prefix of the element's type, keeping its number.</summary>
        public void UpdatePartPosPrefix()
        {
            string prefix = PartPositionPrefix;
            if (PrjNode == null || prefix == KmMetaObject.sGetPrefixByPartPos(PartPositionWS))
                return;
            PrjNode.ObjectProperties["prtpos"] = prefix + PartPositionNumber.ToString();
            TryModifyAllObjs();
        }

        public bool SetObjectType(string newLocalizedType)
        {
            throw new NotSupportedException();
        }

        /// <summary>The name kept for the element's instances: its position.</summary>
        public string GetInfoName()
        {
            return PartPosition;
        }

        /// <summary>Erases the meta element's node; the meta element is then empty.</summary>
        public bool Delete()
        {
            if (PrjNode == null)
                return false;
            PrjNode.Erase(false);
            _projectNode = null;
            return true;
        }

        /// <summary>A meta element holds no library part of its own.</summary>
        public McParametricObjectRef GetContainedStdItemRef()
        {
            return null;
        }

        public bool SetContainedStdItem(McParametricObject StdComponent)
        {
            throw new NotSupportedException();
        }

        public bool SetContainedStdItemRef(McParametricObjectRef StdComponent)
        {
            throw new NotSupportedException();
        }
    }
}
