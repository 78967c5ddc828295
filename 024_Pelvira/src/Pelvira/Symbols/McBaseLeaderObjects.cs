using System.Collections.Generic;
using System.Linq;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    // The branches of a leader that show a place on an object (and follow it), and those that
    // show no object, as 008's notes use them.
    public partial class McBaseLeader
    {
        /// <summary>Adds a branch from a point on an object to the symbol (where the last branch ends, or the point itself for the first).</summary>
        public McBLSegment AddSegmentToObject(Point3d start, McGeomParam place)
        {
            Point3d end = Branches.Count > 0 ? Branches[Branches.Count - 1].End : start;
            McBLSegment segment = AddSegment(start, end);
            segment.Companion = place;
            return segment;
        }

        /// <summary>The branches that show no object.</summary>
        public List<McBLSegment> GetFreeSegments()
        {
            return Branches.Where(b => b.Companion == null).Select(b => new McBLSegment(b)).ToList();
        }

        /// <summary>The branch whose shown point is the nearest to a point, or null without branches.</summary>
        public McBLSegment GetNearestSegment(Point3d point)
        {
            NativeLeader.Branch nearest = Branches.OrderBy(b => b.Start.DistanceTo(point)).FirstOrDefault();
            return nearest == null ? null : new McBLSegment(nearest);
        }
    }
}
