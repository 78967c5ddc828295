using Pelvira.Geometry;

namespace CalvoNia
{
    /// <summary>
    /// The tag of a trace's offset grip: the segment it moves, the point it is measured from and
    /// the direction of a positive offset.
    /// </summary>
    public class OffsetGripInfo
    {
        public int idxSeg;
        public Point3d ptOrigin;
        public Vector3d vOffsetPlus;
    }
}
