using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A branch of a symbol's leader: from the point it shows, where its arrow is, to the symbol.</summary>
    public class McBLSegment
    {
        internal readonly NativeLeader.Branch m_branch;

        internal McBLSegment(NativeLeader.Branch branch)
        {
            m_branch = branch;
        }

        public Point3d Start
        {
            get { return m_branch.Start; }
            set { m_branch.Start = value; }
        }

        public Point3d End
        {
            get { return m_branch.End; }
            set { m_branch.End = value; }
        }

        public Arrows Arrow
        {
            get { return m_branch.Arrow; }
        }

        /// <summary>The place on an object's geometry that the branch starts at (it follows the object), or null.</summary>
        public McGeomParam Companion
        {
            get { return m_branch.Companion; }
            set { m_branch.Companion = value; }
        }
    }

    /// <summary>The branches of a leader, in the order they were added.</summary>
    public class McBLSegmentList : List<McBLSegment>
    {
        internal unsafe McBLSegmentList(global::IMcComponent* component, int level)
        {
            foreach (NativeLeader.Branch branch in global::Module1.LeaderOf(component).Branches)
                Add(new McBLSegment(branch));
        }
    }
}
