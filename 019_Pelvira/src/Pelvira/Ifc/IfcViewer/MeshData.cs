/*
 * Holds one mesh: vertex points, faces given as index arrays into Vertices, and internal color and
 * transparency.
 */
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.Ifc.IfcViewer
{
  public class MeshData
  {
    public Point3d[] Vertices { get; set; }
    public int[][] FaceVertexIndeces { get; set; }

    internal Color Color { get; set; }
    internal double Transparency { get; set; }
  }
}
