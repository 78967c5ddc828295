/*
 * Holds a mesh: vertex points, each face as indices into Vertices, plus colour and transparency.
 */
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Ifc
{
    public class MeshData
    {
        public Point3d[] Vertices { get; set; }
        public int[][] FaceVertexIndeces { get; set; }
        internal Color Color { get; set; }
        internal double Transparency { get; set; }
    }
}
