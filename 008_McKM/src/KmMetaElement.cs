/*
 * Wraps a project node named "metaelement" that belongs to a KM project and exposes its stored
 * properties, such as position, type and deletion lock. It also propagates changes from a template
 * to the elements bound to it. UpdateByTemplate copies synchronised properties from the template
 * node into this node. When anything was copied, SetModified marks the element dirty and removes
 * its IDs from the host group's transferred-ID table. UpdateElements then pushes the properties to
 * each element in the "BoundElements" group. Each element's placed objects are either updated at
 * once or have their plate sync counter raised for later. Every accessor allows a null node,
 * because the constructor drops nodes that fail its checks.
 */
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Symbols;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Objects;

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace McKM
{
    public partial class KmMetaElement : IMcDynamicProperties, IKmGenericMetaObj, IGenericMetaObj, IKmCompoundParametricObject
    {
        /// <summary>
        /// This flag is static, so all meta elements share it. UpdateByTemplate sets it around its
        /// UpdateElements call, and it is false the rest of the time.
        /// </summary>
        private static bool _updatingByTemplateElement = false; // Используется при перенумерации
        private McPrjNode _projectNode = null;
        /// <summary>
        /// SetModified sets this dirty flag, and UpdateElements consumes it to choose between full
        /// propagation and notification only.
        /// </summary>
        private bool _needUpdateObjects = false;

        public static bool UpdatingByTemplateElement
        {
            get { return _updatingByTemplateElement; }
            private set { _updatingByTemplateElement = value; }
        }


        /// <summary>
        /// The node is kept only if KmProject can resolve a project from it and its name is exactly
        /// "metaelement". Otherwise the wrapper holds null, and the accessors return empty or
        /// default values.
        /// </summary>
        public KmMetaElement(McPrjNode projectNode)
        {
            if (projectNode != null)
            {
                if (KmProject.ProjectFromNode(projectNode) == null)   // projectNode не относится к проекту КМ
                {
                    projectNode = null;
                }
            }
            if (projectNode != null)
            {
                if (projectNode.Name != "metaelement")     // projectNode не тип "metaelement"
                {
                    projectNode = null;
                }
            }
            _projectNode = projectNode;
        }

        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
            return KmMetaObject.TryGetSubType(this, out subType);
        }

        /// <summary>
        /// Gathers the instances of every bound element into one list. bOpenDocuments is passed on
        /// to each element.
        /// </summary>
        public List<KmElementInstance> GetInstances(bool bOpenDocuments)
        {
            List<KmElementInstance> instances = new List<KmElementInstance>();
            List<KmElement> boundElements = GetBoundElements(false);
            foreach (KmElement element in boundElements)
            {
                List<KmElementInstance> curInstances = element.GetInstances(bOpenDocuments);
                instances.AddRange(curInstances);
            }
            return instances;
        }

        public bool UpdateElements()
        {
            return UpdateElements(KmGenericObjects.TypeObjUpdate.None, true);
        }
        /// <summary>
        /// When nothing is dirty, None sends a Rebuild event to every instance and TryModify asks
        /// each instance to modify itself; other update types do nothing. Both cases return true.
        /// When dirty, it returns false after propagating to the bound elements.
        /// </summary>
        public bool UpdateElements(KmGenericObjects.TypeObjUpdate updateType, bool bUpdateObjectsImmediately)
        {
            if(_needUpdateObjects == false)
            {
                if(updateType == KmGenericObjects.TypeObjUpdate.None)
                {
                    // Если не надо обновлять объекты, но надо уведомить от изменении метаэлемента
                    List<KmElementInstance> instances = GetInstances(false);
                    foreach (KmElementInstance inst in instances)
                    {
                        inst.OnEvent(McEntity.Events.Rebuild, null);
                    }
                    return true;
                }
                else if (updateType == KmGenericObjects.TypeObjUpdate.TryModify)
                {
                    List<KmElementInstance> instances = GetInstances(false);
                    foreach (KmElementInstance inst in instances)
                    {
                        // Change flag 256u is added to each entity before TryModify(false) is
                        // called on it.
                        inst.DbEntity.AddChangesFlags(256u);
                        inst.TryModify(false);
                    }
                }
                return true;
            }


            // The dirty flag is cleared before the loop. If the loop throws, the exception is
            // swallowed and the propagation is not retried on the next call.
            _needUpdateObjects = false;
            try
            {
                List<KmElement> boundElements = GetBoundElements(false);
                foreach (KmElement element in boundElements)
                {
                    // Objects are updated at once when a Regenerate is requested or when the
                    // caller asks for it. Otherwise only their sync counters are raised.
                    UpdateElement(element, (updateType == KmGenericObjects.TypeObjUpdate.Regenerate) | bUpdateObjectsImmediately);
                }
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Wraps each McPrjNode in the "BoundElements" group as a KmElement and skips items that
        /// fail the cast. With bSingle set, it stops after the first element found.
        /// </summary>
        private List<KmElement> GetBoundElements(bool bSingle)
        {
            List<KmElement> Elements = new List<KmElement>();
            if (PrjNode == null)
            {
                return Elements;
            }
            McNodeGroup TargetGroup = PrjNode.GetGroup("BoundElements");
            if (TargetGroup == null)
            {
                return Elements;
            }
            foreach (McBasePrjNode prjNd in TargetGroup.Items)
            {
                McPrjNode prjElNd = prjNd.Cast<McPrjNode>();
                if (prjElNd != null)
                {
                    KmElement curElement = new KmElement(prjElNd);
                    Elements.Add(curElement);
                    if(bSingle == true)
                    {
                        break;
                    }
                }
            }
            return Elements;
        }


        /// <summary>
        /// Метод для получения числа массовки из имени позиции
        /// </summary>
        /// <param name="strPostition"> строка имени позиции </param>
        /// <returns> Int32= первое найденное число, -1 код ошибки </returns>
        public static Int32 GetNumberFromPositionString(String strPostition)
        {
            Int32 idxNumberPos;
            return GetNumberFromPositionString(strPostition, out idxNumberPos);
        }
        /// <summary>
        ///     Метод для получения числа массовки из имени позиции и ее позиции в строке
        /// </summary>
        /// <param name="position"> строка имени позиции </param>
        /// <returns> Int32= первое найденное число, -1 код ошибки </returns>
        public static Int32 GetNumberFromPositionString(String position, out Int32 idxNumberPos)
        {
            // Scans for the first digit and tries to parse everything from that digit to the end
            // of the string. Examples: "A12" gives 12 at index 1, "12" gives 12 at index 0, "A12b"
            // gives -1 because "12b" does not parse, and null gives -1.
            Int32 iNumber = -1;
            idxNumberPos = -1;
            if (position != null)
            {
                for (Int32 idx = 0; idx < position.Length; ++idx)
                {
                    if (Char.IsDigit(position[idx]))
                    {
                        if (Int32.TryParse(position.Substring(idx), out iNumber) == true)
                        {
                            idxNumberPos = idx;
                            break;
                        }
                        else
                        {
                            iNumber = -1;
                            idxNumberPos = -1;
                        }
                        // The scan stops at the first digit whether or not the parse succeeded, so
                        // a later number is never tried.
                        break;
                    }
                }
            }
            return iNumber;
        }

        /// <summary>
        /// Reads the "_pos" property, defaulting to 0. It also returns 0 when there is no node.
        /// </summary>
        public int AsmPosition
        {
            get
            {
                McPrjNode nodeInfo = PrjNode;
                if (nodeInfo == null)
                {
                    return 0;
                }
                Int32 Pos = (Int32)nodeInfo.ObjectProperties.GetValueEx("_pos", 0);
                return Pos;
            }
        }
        public String PartPosition
        {
            get
            {
                // The suffix from KmMetaObject is appended to the raw "prtpos" value.
                return PartPositionWS + KmMetaObject.GetSuffix(this);
            }
        }
        public String PartPositionWS
        {
            get
            {
                if (PrjNode == null)
                {
                    return String.Empty;
                }
                return (string)PrjNode.ObjectProperties.GetValueEx("prtpos", String.Empty);
            }
        }

        /// <summary>
        /// Parses the number from the raw position string, before the suffix is added. For example,
        /// "P15" gives 15, and a position with no digits gives -1.
        /// </summary>
        public Int32 PartPositionNumber
        {
            get
            {
                String strPos = PartPositionWS;
                return GetNumberFromPositionString(strPos);
            }
        }

        public String PartPositionPrefix
        {
            get
            {
                KmProject project = Project;
                if (project == null)
                {
                    return String.Empty;
                }
                // The prefix comes from the project and depends on this element's "objType" value.
                // It is empty when no project resolves.
                return project.GetPrefixByObjectTypeID(ObjectTypeID);
            }
        }

        /// <summary>
        /// The host group is the node's grandparent. A missing node, parent or grandparent yields
        /// null, which SetModified reads as the element not sitting on a host.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                McPrjNode node = PrjNode;
                if (node == null)
                {
                    return null;
                }
                node = node.Parent;
                if (node == null)
                {
                    return null;
                }
                node = node.Parent;
                if (node == null)
                {
                    return null;
                }
                KmGroup host = new KmGroup(node);
                return host;
            }
        }

        public Guid NodeID
        {
            get
            {
                return (Guid)ID;
            }
        }
        /// <summary>
        /// The same literal that GetBoundElements uses to find the bound group.
        /// </summary>
        public String BoundObjGroupName
        {
            get
            {
                return "BoundElements";
            }
        }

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
                // The project is looked up again from the node on every access and is not cached.
                return KmProject.ProjectFromNode(PrjNode);
            }
        }

        public McObjectId ID
        {
            get
            {
                McPrjNode node = PrjNode;
                if (node == null)
                {
                    return McObjectId.Null;
                }
                return node.ID;
            }
        }

        public string ObjectTypeID
        {
            get
            {
                McPrjNode node = PrjNode;
                if (node == null)
                {
                    return String.Empty;
                }
                return (string)node.ObjectProperties.GetValueEx("objType", String.Empty);
            }
        }

        public String BaseTypeID
        {
            get
            {
                return "PartKM";
            }
        }

        /// <summary>
        /// Stored as "blockDel", defaulting to false. Setting it without a node does nothing.
        /// </summary>
        public bool DeletionProhibited
        {
            get
            {
                McPrjNode node = PrjNode;
                if (node == null)
                {
                    return false;
                }
                return (bool)node.ObjectProperties.GetValueEx("blockDel", false);
            }
            set
            {
                McPrjNode node = PrjNode;
                if (node != null)
                {
                    node.ObjectProperties["blockDel"] = value;
                }
            }
        }


#region _ISPDSPAPOdITEM_
        /// <summary>
        /// Requires the instance to be a KmElementInstance with an entity and a project node. It
        /// syncs that node from the entity, then copies the synchronised properties from the
        /// template node into this node. It returns false when a link is missing or syncing the
        /// node fails, and true otherwise, even if nothing was copied.
        /// </summary>
        public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
        {
            KmElementInstance ElementInst = objInst as KmElementInstance;
            if (ElementInst == null)
            {
                return false;
            }
            McDbEntity curEntity = ElementInst.DbEntity;
            if (curEntity == null)
            {
                return false;
            }
            McPrjNode prjNode = PrjNode;
            if (prjNode == null)
            {
                return false;
            }
            McObjNode curObjNode = curEntity.ProjectNode;
            if (curObjNode == null)
            {
                return false;
            }
            McInsertionNode parentInsertion = curObjNode.Parent;
            if (parentInsertion == null)
            {
                return false;
            }
            // The template node is the parent of the insertion that holds the entity's object
            // node.
            McPrjNode prjTemplateNode = parentInsertion.Parent;
            if (prjTemplateNode == null)
            {
                return false;
            }
            // Pending entity edits are written first, so UpdateNode reads the entity's current
            // state.
            if (curEntity.IsModified == true)
            {
                curEntity.Update();
            }

            bool bDoNotLog = false;
            if ((curEntity.UpdateStatusInQueue & 4u) != 0)
            {
                bDoNotLog = true; // Объект был обновлен
            }
            if (!curObjNode.UpdateNode(curEntity, bDoNotLog))
            {
                return false;
            }
            // Копируем все необходимые свойства
            if (KmProjAdapter.CopyProps_Specific(prjTemplateNode, prjNode, KmProjAdapter._getPropsToSyncForMetaPlate()) > 0)
            {
                SetModified();
                if(bUpdateAllReferences == true)
                {
                    UpdatingByTemplateElement = true;
                    UpdateElements();
                }
            }
            // The shared flag is reset on every path that reaches the copy step, including when no
            // propagation ran.
            UpdatingByTemplateElement = false;
            return true;
        }
#endregion

        /// <summary>
        /// Marks the element dirty. If it sits on a host group, this node's ID and each bound
        /// element's ID are removed from the group's transferred-ID table so the host stops
        /// treating them as transferred.
        /// </summary>
        private void SetModified()
        {
            _needUpdateObjects = true;
            // Обнуление созданных на обкладке элементов
            McPrjNode nodePlate = PrjNode;
            if (nodePlate == null)
            {
                return;
            }
            KmGroup host = HostGroup;
            if (host == null)   // Элемент не на обкладке
            {
                return;
            }
            List<McObjectId> idsChanged = new List<McObjectId>();
            idsChanged.Add(nodePlate.ID);

            List<KmElement> boundElements = GetBoundElements(false);
            foreach (KmElement element in boundElements)
            {
                McPrjNode nodeElement = element.PrjNode;
                if (nodeElement == null)
                {
                    continue;
                }
                idsChanged.Add(nodeElement.ID);
            }
            bool bChanged = false;
            Dictionary<McObjectId, McObjectId> idsInfo = host.GetTransferredIdsInfo();
            foreach (McObjectId id in idsChanged)
            {
                foreach (KeyValuePair<McObjectId, McObjectId> keyValue in idsInfo)
                {
                    // Entries are matched by value, and only the first matching entry per ID is
                    // removed. The break leaves the foreach right after Remove, which avoids
                    // continuing to enumerate a dictionary that has just been modified.
                    if (keyValue.Value == id)
                    {
                        idsInfo.Remove(keyValue.Key);
                        bChanged = true;
                        break;
                    }
                }
            }
            // The table is written back only when at least one entry was removed.
            if(bChanged == true)
            {
                host.SetTransferredIdsInfo(idsInfo);
            }
            return;
        }

        /// <summary>
        /// Copies the synchronised properties from this node to the element node. If nothing
        /// changed it returns true without touching any objects, and it returns false when inputs
        /// are missing or the element has no insertion list.
        /// </summary>
        private bool UpdateElement(KmElement element, bool bUpdateObjectImmediately)
        {
            McPrjNode nodePlate = PrjNode;
            if (nodePlate == null || element == null || element.PrjNode == null)
            {
                return false;
            }
            if (KmProjAdapter.CopyProps_Specific(nodePlate, element.PrjNode, KmProjAdapter._getPropsToSyncForMetaPlate()) <= 0)
            {
                return true;
            }

            // Делаем необходимые изменения и в инстансах прутика
            List<McInsertionNode> curInsertions = element.GetInsertions();
            if (curInsertions == null)
            {
                return false;
            }

            foreach (McInsertionNode curInsertionNode in curInsertions)
            {
                List<McObjNode> objNodes = curInsertionNode.GetObjects();
                if (objNodes != null && objNodes.Count > 0)
                {
                    foreach (McObjNode curObjNode in objNodes)
                    {
                        if (bUpdateObjectImmediately == true)
                        {
                            // In immediate mode each placed object is opened and its
                            // KmElementInstance is refreshed from its node.
                            McDbEntity entity = curObjNode.GetObject(false);
                            if (entity != null)
                            {
                                KmElementInstance curInstance = entity.Entity as KmElementInstance;
                                KmProjAdapter.UpdateElementInstFromNode(curObjNode, curInstance);
                            }
                        }
                        else
                        {
                            // In deferred mode the object's "_elementSyncProp" value plus one is
                            // written to "_plateSyncProp", so 3 becomes 4. With no stored value, 0
                            // gives 1.
                            int curVal = (int)curObjNode.ObjectProperties.GetValueEx("_elementSyncProp", 0);
                            curObjNode.ObjectProperties["_plateSyncProp"] = curVal + 1;
                        }
                    }
                }
            }
            return true;
        }
    }
}
