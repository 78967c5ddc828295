/*
 * Merges shapes that share a color and a transparency into one shell mesh per group, so fewer
 * meshes are left to draw. Optimize rewrites the caller's list in place. A group of one is kept
 * unchanged, while a larger group is joined into a new Mesh. The result is sorted by ascending
 * transparency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using System.Drawing;

namespace Pelvira.Ifc.IfcViewer
{
    internal class MeshOptimizer
    {
        public void Optimize(List<ShapeData> shapes)
        {
            List<ShapeData> merged = new List<ShapeData>();
            // GroupBy uses the key class's overridden Equals and GetHashCode, so shapes join a
            // group when their colors match and Util.FNE returns false for their transparencies;
            // groups come out in order of first appearance.
            var group = shapes.GroupBy(s => new ColorAndTransparency(s.Color, s.Transparency));
            foreach (var g in group)
            {
                if (g.Count() > 1)
                {
                    // The totals are summed first only so that each list is allocated once at its
                    // final size.
                    int vertexCount = 0;
                    int normalCount = 0;
                    int indexCount = 0;
                    foreach (var shape in g)
                    {
                        vertexCount = vertexCount + shape.Mesh.GetShellVertices().Count;
                        normalCount = normalCount + shape.Mesh.GetShellNormals().Count;
                        indexCount = indexCount + shape.Mesh.GetShellIndices().Count;
                    }
                    List<Point3d> vertices = new List<Point3d>(vertexCount);
                    List<Vector3d> normals = new List<Vector3d>(normalCount);
                    List<int> indices = new List<int>(indexCount);
                    foreach (ShapeData shape in g)
                    {
                        List<int> shellIndices = shape.Mesh.GetShellIndices();
                        // Each shape's indices are offset by the number of vertices gathered
                        // before its own vertices are appended, so they point into the combined
                        // list; after a 4-vertex shape, the next shape's index 0 becomes 4.
                        ShiftTriangleIndecesBy(shellIndices, vertices.Count);
                        indices.AddRange(shellIndices);
                        vertices.AddRange(shape.Mesh.GetShellVertices());
                        normals.AddRange(shape.Mesh.GetShellNormals());
                    }
                    Mesh mesh = new Mesh();
                    mesh.InitAsShell(vertices, normals, indices);
                    ShapeData data = new ShapeData()
                    {
                        Mesh = mesh,
                        Color = g.Key.Color,
                        Transparency = g.Key.Transparency
                    };
                    merged.Add(data);
                }
                else if(g.Count() == 1)
                {
                    merged.Add(g.First());
                }
                
            }
            // Clearing and refilling keeps the caller's list object, and an empty input leaves it
            // empty.
            shapes.Clear();
            shapes.AddRange(merged.OrderBy(s=>s.Transparency));
        }

        /// <summary>
        /// Adds value to every entry except those at positions divisible by four, so in each run of
        /// four only the last three are shifted: [3,0,1,2] shifted by 5 becomes [3,5,6,7].
        /// </summary>
        private void ShiftTriangleIndecesBy(IList<int> triangleIndeces, int value)
        {
            for (int i = 0; i < triangleIndeces.Count; ++i)
            {
                if (i % 4 == 0) continue;
                triangleIndeces[i] = triangleIndeces[i] + value;
            }
        }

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

            public override int GetHashCode()
            {
                return Color.GetHashCode() | Transparency.GetHashCode();
            }
        }
    }
}
