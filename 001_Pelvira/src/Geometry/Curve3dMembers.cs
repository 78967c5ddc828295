using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Members of Curve3d that the plug-ins use: 023's Closed, and the ends of a bounded curve
    /// (Point3d.Unknown for an unbounded one), which no copy holds.
    /// </summary>
    public partial class Curve3d
    {
        public bool Closed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsClosed(); }
        }

        public Point3d StartPoint
        {
            get { return Crv.Bounded ? Crv.StartPoint : Point3d.Unknown; }
        }

        public Point3d EndPoint
        {
            get { return Crv.Bounded ? Crv.EndPoint : Point3d.Unknown; }
        }
    }
}
