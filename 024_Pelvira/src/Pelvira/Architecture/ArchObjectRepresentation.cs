using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>How a wall is drawn on its plans.</summary>
    public enum WallRepresentation
    {
        /// <summary>With its layers of materials and hatches.</summary>
        Normal = 0,
        /// <summary>Only its outline.</summary>
        Simplified = 1,
    }

    /// <summary>How an object set in a wall (a door, a window) is drawn on its plans.</summary>
    public enum WallObjectRepresentation
    {
        Normal = 0,
        Simplified = 1,
    }

    // The representation of walls and of objects in walls, and the outlines of a column, that the
    // architecture's project adapters read and write; held by the native object like the others.

    public partial class McPTWall
    {
        public WallRepresentation Representation
        {
            get { return NativeGet("Representation", WallRepresentation.Normal); }
            set { NativeSet("Representation", value); }
        }
    }

    public abstract partial class McPTWallObjectBase
    {
        public WallObjectRepresentation Representation
        {
            get { return NativeGet("Representation", WallObjectRepresentation.Normal); }
            set { NativeSet("Representation", value); }
        }
    }

    public partial class McPTColumn
    {
        /// <summary>The outlines of the column's section in the drawing's plane (none when not set).</summary>
        public List<Polyline3d> GetContours()
        {
            return NativeGet<List<Polyline3d>>("Contours", null) ?? new List<Polyline3d>();
        }

    }

    public partial class McRoom
    {
        /// <summary>
        /// The area of the room's floor after its finishing, as the room keeps it; the room's area
        /// until one is set.
        /// </summary>
        public double FinishedArea
        {
            get { return NativeGet("FinishedArea", Area); }
            set { NativeSet("FinishedArea", value); }
        }
    }
}
