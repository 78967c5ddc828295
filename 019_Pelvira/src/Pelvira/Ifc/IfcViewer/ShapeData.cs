/*
 * Holder pairing a mesh with the color and transparency used to draw it.
 */
using System.Drawing;
using Pelvira.Geometry;

namespace Pelvira.Ifc.IfcViewer
{
    internal class ShapeData
    {
        public Mesh Mesh { get; set; }
        public Color Color { get; set; }
        public double Transparency { get; set; }
    }
}
