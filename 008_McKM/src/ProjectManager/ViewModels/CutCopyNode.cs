using McKM.UI;
using Pelvira;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// The project manager's clipboard: a node cut or copied (a group, view, meta object, plate or
    /// pile) of a document, read back from that document when it is pasted.
    /// </summary>
    public class CutCopyNode
    {
        public enum KmNodeType
        {
            kGroup,
            kView,
            kMetaObject,
            kMetaPlate,
            kMetaPile,
        }

        private readonly McObjectId m_documentID;
        private readonly McObjectId m_nodeID;

        public CutCopyNode(McObjectId documentID, McObjectId nodeID, bool isCut, KmNodeType nodeType)
        {
            m_documentID = documentID;
            m_nodeID = nodeID;
            IsCut = isCut;
            NodeType = nodeType;
        }

        /// <summary>The node is moved when pasted, not copied.</summary>
        public bool IsCut { get; }

        public KmNodeType NodeType { get; }

        public KmGroup GetGroup() { return KmPMHelper.GetGroup(m_documentID, m_nodeID); }

        public KmView GetView() { return KmPMHelper.GetView(m_documentID, m_nodeID); }

        public KmMetaObject GetMetaObject() { return KmPMHelper.GetMetaObject(m_documentID, m_nodeID); }

        public KmMetaPlate GetMetaPlate() { return KmPMHelper.GetPlate(m_documentID, m_nodeID); }

        public KmMetaPile GetMetaPile() { return KmPMHelper.GetKmMetaPile(m_documentID, m_nodeID); }
    }
}
