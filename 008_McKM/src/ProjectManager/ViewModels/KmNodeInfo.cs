/*
 * Records which project-tree node a selection refers to: the document id, the node id, the node
 * kind and, for a group reference only, the id of the group that holds the reference. Instances
 * come only from the sGetNodeInfo overloads, which return null whenever an id, object or
 * recognised kind is missing, so a record that exists always has a non-null document id and a
 * known kind. sGetNodeType maps a tree view-model class to its kind. The typed Get* methods turn
 * the ids back into live objects through KmPMHelper, and GetHostGroup uses the stored kind to find
 * the group that owns the node.
 */
using Pelvira;

namespace McKM.ProjectManager.ViewModels
{
    public class KmNodeInfo
    {
        /// <summary>
        /// Kind of tree node. kUndef is only ever a return value of sGetNodeType and is never
        /// stored, because sGetNodeInfo returns null for it and the other overloads use kGroup or
        /// kView.
        /// </summary>
        public enum KmNodeType
        {
            kUndef,
            kGroup,
            kGroupRef,
            kView,
            kKmMetaObject,
            kMetaPlate,
            kMetaPile,
            kMetaFence,
            kMetaBoltedConnection,
            kRfMetaObject
        }

        private KmNodeType m_NodeType;
        private McObjectId m_DocumentID = McObjectId.Null;
        private McObjectId m_NodeID = McObjectId.Null;
        /// <summary>
        /// Non-null only for kGroupRef records. It holds the project id of the parent tree node of
        /// the reference. Every other kind stores McObjectId.Null here.
        /// </summary>
        private McObjectId m_GroupRef_ContextGroupID = McObjectId.Null;

        /// <summary>
        /// Private, so a caller cannot bypass the id and kind checks that each sGetNodeInfo
        /// overload makes before calling it.
        /// </summary>
        private KmNodeInfo(McObjectId documentID, McObjectId nodeID, McObjectId groupRef_ContextGroupID, KmNodeType nt)
        {
            DocumentID = documentID;
            NodeID = nodeID;
            GroupRef_ContextGroupID = groupRef_ContextGroupID;
            NodeType = nt;
        }

        /// <summary>
        /// The properties have private setters that only the constructor calls, so a record never
        /// changes after it is built. Assigning only when the value differs has the same result as
        /// a plain assignment.
        /// </summary>
        public McObjectId DocumentID
        {
            get
            {
                return m_DocumentID;
            }
            private set
            {
                if (value != m_DocumentID)
                {
                    m_DocumentID = value;
                };
            }
        }

        public McObjectId NodeID
        {
            get
            {
                return m_NodeID;
            }
            private set
            {
                if (value != m_NodeID)
                {
                    m_NodeID = value;
                };
            }
        }

        public McObjectId GroupRef_ContextGroupID
        {
            get
            {
                return m_GroupRef_ContextGroupID;
            }
            private set
            {
                if (value != m_GroupRef_ContextGroupID)
                {
                    m_GroupRef_ContextGroupID = value;
                };
            }
        }

        public KmNodeType NodeType
        {
            get
            {
                return m_NodeType;
            }
            private set
            {
                if (value != m_NodeType)
                {
                    m_NodeType = value;
                };
            }
        }

        /// <summary>
        /// Both kGroup and kGroupRef pass here, and both look up NodeID. For a reference,
        /// GetHostGroup uses GroupRef_ContextGroupID to reach the other group involved.
        /// </summary>
        public KmGroup GetGroup()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kGroup != NodeType && KmNodeType.kGroupRef != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetGroup(DocumentID, NodeID);
        }

        /// <summary>
        /// Every typed getter uses the same guards. A null id or a kind that does not match gives
        /// null without calling KmPMHelper, so asking for the wrong type is harmless.
        /// </summary>
        public KmMetaObject GetKmMetaObject()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kKmMetaObject != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetMetaObject(DocumentID, NodeID);
        }

        public KmView GetView()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kView != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetView(DocumentID, NodeID);
        }

        public KmMetaPlate GetMetaPlate()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kMetaPlate != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetPlate(DocumentID, NodeID);
        }

        public KmMetaBoltedConnection GetMetaBoltedConnection()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kMetaBoltedConnection != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetKmMetaBoltedConnection(DocumentID, NodeID);
        }

        public KmMetaPile GetMetaPile()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kMetaPile != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetKmMetaPile(DocumentID, NodeID);
        }

        public KmMetaFence GetMetaFence()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kMetaFence != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetKmMetaFence(DocumentID, NodeID);
        }

        public RfMetaObject GetRfMetaObject()
        {
            if (DocumentID.IsNull)
                return null;
            if (NodeID.IsNull)
                return null;
            if (KmNodeType.kRfMetaObject != NodeType)
                return null;
            return McKM.UI.KmPMHelper.GetRfMetaObject(DocumentID, NodeID);
        }

        /// <summary>
        /// Gets the typed object for the stored kind and reads its HostGroup (HostKmGroup for a
        /// view). A group reference instead resolves its stored context id. It returns null for
        /// kGroup, for a failed lookup and for a reference with no context id.
        /// </summary>
        public KmGroup GetHostGroup()
        {
            if (KmNodeType.kKmMetaObject == NodeType)
            {  // объект конструктива
                KmMetaObject co = GetKmMetaObject();
                if (co != null)
                {
                    return co.HostGroup;
                }
            }
            else if (KmNodeType.kGroupRef == NodeType)
            {   // ссылка на группу
                if (GroupRef_ContextGroupID.IsNull)
                {
                    return null;
                }
                // The context group is looked up in the same document as the reference. For
                // example, a reference placed under group G returns G here.
                return McKM.UI.KmPMHelper.GetGroup(DocumentID, GroupRef_ContextGroupID);
            }
            else if (KmNodeType.kMetaPlate == NodeType)
            {   // пластина
                KmMetaPlate plate = GetMetaPlate();
                if (plate != null)
                {
                    return plate.HostGroup;
                }
            }
            else if (KmNodeType.kMetaBoltedConnection == NodeType)
            {   // болтовое соединение
                KmMetaBoltedConnection mbc = GetMetaBoltedConnection();
                if (mbc != null)
                {
                    return mbc.HostGroup;
                }
            }
            else if (KmNodeType.kMetaPile == NodeType)
            {   // свая
                KmMetaPile pile = GetMetaPile();
                if (pile != null)
                {
                    return pile.HostGroup;
                }
            }
            else if (KmNodeType.kMetaFence == NodeType)
            { // составной конструктив
                KmMetaFence fence = GetMetaFence();
                if (fence != null)
                {
                    return fence.HostGroup;
                }
            }
            else if (KmNodeType.kRfMetaObject == NodeType)
            {  // элемент составного конструктива
                RfMetaObject rfMetaCon = GetRfMetaObject();
                if (rfMetaCon != null)
                {
                    return rfMetaCon.HostGroup;
                }
            }
            else if (KmNodeType.kView == NodeType)  // вид
            {
                KmView view = GetView();
                if (view != null)
                {
                    return view.HostKmGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Only kGroup counts. A kGroupRef record gives false here, even though GetGroup still
        /// resolves it.
        /// </summary>
        public static bool IsGroup(KmNodeInfo nodeData)
        {
            if (nodeData == null)
            {
                return false;
            }
            return (nodeData.NodeType == KmNodeType.kGroup);
        }

        public static bool IsView(KmNodeInfo nodeData)
        {
            if (nodeData == null)
            {
                return false;
            }
            return (nodeData.NodeType == KmNodeType.kView);
        }

        /// <summary>
        /// The six meta-object kinds count: generic, plate, pile, fence, bolted connection and
        /// kRfMetaObject. Groups, group references and views do not.
        /// </summary>
        public static bool IsMetaObject(KmNodeInfo nodeData)
        {
            if (nodeData == null)
            {
                return false;
            }
            if (KmNodeType.kKmMetaObject == nodeData.NodeType ||
                KmNodeType.kMetaPlate == nodeData.NodeType ||
                KmNodeType.kMetaPile == nodeData.NodeType ||
                KmNodeType.kMetaFence == nodeData.NodeType ||
                KmNodeType.kRfMetaObject == nodeData.NodeType ||
                KmNodeType.kMetaBoltedConnection == nodeData.NodeType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first matching test wins. KmGroupReferenceNodeViewModel is checked before
        /// KmGroupNodeViewModel, so if the reference class derives from the group class, a
        /// reference is still reported as kGroupRef and not as kGroup.
        /// </summary>
        public static KmNodeType sGetNodeType(KmNodeViewModel nodeViewModel)
        {
            if (nodeViewModel == null)
            {
                return KmNodeType.kUndef;
            }

            if (nodeViewModel is KmGroupReferenceNodeViewModel)
            {
                return KmNodeType.kGroupRef;
            }

            if (nodeViewModel is KmGroupNodeViewModel)
            {
                return KmNodeType.kGroup;
            }

            if (nodeViewModel is KmView_ViewModel)
            {
                return KmNodeType.kView;
            }

            if (nodeViewModel is KmMetaObjectViewModel)
            {
                return KmNodeType.kKmMetaObject;
            }

            if (nodeViewModel is KmPlateViewModel)
            {
                return KmNodeType.kMetaPlate;
            }

            if (nodeViewModel is KmMetaPileViewModel)
            {
                return KmNodeType.kMetaPile;
            }

            if (nodeViewModel is KmMetaFenceViewModel)
            {
                return KmNodeType.kMetaFence;
            }

            if (nodeViewModel is KmMetaBoltedConnectionViewModel)
            {
                return KmNodeType.kMetaBoltedConnection;
            }

            if (nodeViewModel is RfMetaObjectViewModel)
            {
                return KmNodeType.kRfMetaObject;
            }

            // Any view-model class not listed above ends here. sGetNodeInfo then turns kUndef into
            // a null result.
            return KmNodeType.kUndef;
        }

        /// <summary>
        /// Checks run in order: the document id, the view model, a recognised kind, and for a
        /// reference a parent with a non-null project id. The first failure returns null, never a
        /// partly filled record.
        /// </summary>
        public static KmNodeInfo sGetNodeInfo(McObjectId documentID, KmNodeViewModel nodeViewModel)
        {
            if (documentID.IsNull)
            {
                return null;
            }

            if (nodeViewModel == null)
            {
                return null;
            }

            KmNodeType nt = sGetNodeType(nodeViewModel);
            if (nt == KmNodeType.kUndef)
            {
                return null;
            }

            McObjectId groupRef_ContextGroupID = McObjectId.Null;
            if (KmNodeType.kGroupRef == nt)
            {
                if (nodeViewModel.Parent == null)
                {
                    return null;
                }
                // The context comes from the tree structure, not from the referenced group: it is
                // whatever group node the reference sits under.
                groupRef_ContextGroupID = nodeViewModel.Parent.ProjectNodeID;

                if (groupRef_ContextGroupID.IsNull)
                {
                    return null;
                }
            }

            return new KmNodeInfo(
                documentID,
                nodeViewModel.ProjectNodeID,
                groupRef_ContextGroupID,
                nt);
        }

        /// <summary>
        /// Builds a kGroup record from the group's project node id. A group with no project node,
        /// or one whose id is null, gives null. Records made here never carry a context id.
        /// </summary>
        public static KmNodeInfo sGetNodeInfo(McObjectId documentID, KmGroup group)
        {
            if (documentID.IsNull)
            {
                return null;
            }

            if (group == null)
            {
                return null;
            }
            if (group.PrjNode == null)
            {
                return null;
            }
            if (group.PrjNode.ID.IsNull)
            {
                return null;
            }
            return new KmNodeInfo(documentID, group.PrjNode.ID, McObjectId.Null, KmNodeType.kGroup);
        }

        /// <summary>
        /// Same checks as the group overload, producing a kView record without a context id.
        /// </summary>
        public static KmNodeInfo sGetNodeInfo(McObjectId documentID, KmView view)
        {
            if (documentID.IsNull)
            {
                return null;
            }
            if (view == null)
            {
                return null;
            }
            if (view.PrjNode == null)
            {
                return null;
            }
            if (view.PrjNode.ID.IsNull)
            {
                return null;
            }

            return new KmNodeInfo(documentID, view.PrjNode.ID, McObjectId.Null, KmNodeType.kView);
        }
    }
}
