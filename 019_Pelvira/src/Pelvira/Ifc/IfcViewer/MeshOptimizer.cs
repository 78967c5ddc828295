using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using System.Drawing;

namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    /// Merges shapes that share colour and transparency into one mesh each, so fewer meshes are
    /// drawn.
    /// </summary>
    internal class MeshOptimizer
    {
        public void Optimize(List<ShapeData> shapes)
        {
            List<ShapeData> list = new List<ShapeData>();
            var group = shapes.GroupBy(s => new ColorAndTransparency(s.Color, s.Transparency));
            foreach (var g in group)
            {
                // A group of one is kept as is; only groups of two or more get a merged mesh.
                if (g.Count() > 1)
                {
                    int num = 0;
                    int num2 = 0;
                    int num3 = 0;
                    foreach (var shape in g)
                    {
                        num = num + shape.Mesh.GetShellVertices().Count;
                        num2 = num2 + shape.Mesh.GetShellNormals().Count;
                        num3 = num3 + shape.Mesh.GetShellIndices().Count;
                    }
                    // Capacities are summed up front so the merged lists never grow while being
                    // filled.
                    List<Point3d> list2 = new List<Point3d>(num);
                    List<Vector3d> list3 = new List<Vector3d>(num2);
                    List<int> list4 = new List<int>(num3);
                    foreach (ShapeData shape2 in g)
                    {
                        List<int> shellIndices = shape2.Mesh.GetShellIndices();
                        // Indices must be shifted by the vertex count already copied, before this
                        // shape's vertices are appended. With 8 vertices copied, index 2 becomes
                        // 10.
                        ShiftTriangleIndecesBy(shellIndices, list2.Count);
                        list4.AddRange(shellIndices);
                        list2.AddRange(shape2.Mesh.GetShellVertices());
                        list3.AddRange(shape2.Mesh.GetShellNormals());
                    }
                    Mesh mesh = new Mesh();
                    mesh.InitAsShell(list2, list3, list4);
                    ShapeData data = new ShapeData()
                    {
                        Mesh = mesh,
                        Color = g.Key.Color,
                        Transparency = g.Key.Transparency
                    };
                    list.Add(data);
                }
                else if(g.Count() == 1)
                {
                    list.Add(g.First());
                }
                
            }
            // The input list is replaced in place, so callers keep the same list reference.
            shapes.Clear();
            // Shapes are ordered by ascending transparency in the result.
            shapes.AddRange(list.OrderBy(s=>s.Transparency));
        }

        /// <summary>
        /// Every fourth entry, starting at 0, is left unshifted; only the other three of each group
        /// of four are offset.
        /// </summary>
        private void ShiftTriangleIndecesBy(IList<int> triangleIndeces, int value)
        {
            for (int i = 0; i < triangleIndeces.Count; ++i)
            {
                if (i % 4 == 0) continue;
                triangleIndeces[i] = triangleIndeces[i] + value;
            }
        }

        /// <summary>
        /// Grouping key; equality compares transparency through Util.FNE instead of exact double
        /// equality.
        /// </summary>
        private class ColorAndTransparency
        {
            public ColorAndTransparency(Color color, double transparency)
            {
                this.Color = color;
                this.Transparency = transparency;
            }

            public Color Color { get; set; }

            public double Transparency { get; set; }

            public override bool Equals(object obj)
            {
                ColorAndTransparency other = obj as ColorAndTransparency;
                if (other == null) return false;

                if (!Color.Equals(other.Color)) return false;
                if (Util.FNE(Transparency, other.Transparency)) return false;

                return true;
            }

            /// <summary>
            /// Combining with OR lets different keys share a hash, and Equals settles the match.
            /// </summary>
            public override int GetHashCode()
            {
                return Color.GetHashCode() | Transparency.GetHashCode();
            }
        }
    }
}
