using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM
{
    /// <summary>The specification of the welds of the whole drawing: the welded seams (KmWeldInst) of the active document, gathered when it is made.</summary>
    public class KmWeldSpecification
    {
        private readonly List<McObjectId> m_weldIds;

        public KmWeldSpecification()
        {
            ObjectFilter filter = new ObjectFilter();
            filter.AddType(KmWeldInst.TypeID);
            m_weldIds = filter.GetObjects();
        }

        /// <summary>The welded seams of the drawing.</summary>
        public IList<McObjectId> WeldIds
        {
            get { return m_weldIds.AsReadOnly(); }
        }
    }
}
