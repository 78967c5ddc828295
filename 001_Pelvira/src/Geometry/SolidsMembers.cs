using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The axis data of the cylinder beside its native shell (Cylinder.cs).</summary>
    public partial class Cylinder
    {
        public Point3d BasePnt
        {
            get { return ((GeCone)GeObj).Base; }
        }

        /// <summary>The unit direction of the axis.</summary>
        public Vector3d Axis
        {
            get { return ((GeCone)GeObj).Axis; }
        }
    }

    /// <summary>The axis data of the cone beside its native shell (Cone.cs).</summary>
    public partial class Cone
    {
        public Point3d BasePoint
        {
            get { return ((GeCone)GeObj).Base; }
        }

        /// <summary>The unit direction of the axis.</summary>
        public Vector3d DirAxis
        {
            get { return ((GeCone)GeObj).Axis; }
        }
    }
}
