/*
 * Cuts the number of meshes by merging every group of shapes that share a color and transparency
 * into one shell mesh. Indices are offset so they still point at the right vertices. The caller's
 * list is rewritten in place, so anyone holding the list sees the merged result, ordered by
 * ascending transparency.
 */
namespace Pelvira.Architecture.Ifc
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Pelvira.Geometry;

    internal class MeshOptimizer
    {
        /// <summary>
        /// Grouping key. Colors must be equal, and transparencies must be equal within the
        /// tolerance used by Util.FNE.
        /// </summary>
        private class ColorAndTransparency
        {
            public ColorAndTransparency(Color color, double transparency)
            {
                Color = color;
                Transparency = transparency;
            }
            public Color Color { get; set; }
            public double Transparency { get; set; }

            public override bool Equals(object obj)
            {
                ColorAndTransparency param = obj as ColorAndTransparency;
                if (param == null)
                    return false;

                if (!Color.Equals(param.Color))
                    return false;

                if (Util.FNE(Transparency, param.Transparency))
                    return false;

                return true;
            }

            public override int GetHashCode()
            {
                return Color.GetHashCode() | Transparency.GetHashCode();
            }
        }

        public void Optimize(List<ShapeData> shapes)
        {
            var optimizedShapes = new List<ShapeData>();

            // GroupBy compares keys with the overridden Equals and GetHashCode, so each new key
            // object still groups by value.
            var sameStyleShapesGroups = shapes.GroupBy(s => new ColorAndTransparency(s.Color, s.Transparency));

            foreach (var sameStyleShapesGroup in sameStyleShapesGroups)
            {
                if (sameStyleShapesGroup.Count() > 1)
                {
                    // Инициализироаться с точным значением - количество, займем больший занчимый объем в памяти, но сэкономим время при ресайзе.
                    int totalPointsCount = 0;
                    int totalNormalsCount = 0;
                    int totalTriangleIndicesCount = 0;
                    // This first pass only adds up sizes. The copying happens in the next loop.
                    foreach (ShapeData s in sameStyleShapesGroup)
                    {
                        totalPointsCount += s.Mesh.GetShellVertices().Count;
                        totalNormalsCount += s.Mesh.GetShellNormals().Count;
                        totalTriangleIndicesCount += s.Mesh.GetShellIndices().Count;
                    }
                    var optPoints = new List<Point3d>(totalPointsCount);
                    var optNormals = new List<Vector3d>(totalNormalsCount);
                    var optTriangleIndices = new List<int>(totalTriangleIndicesCount);
                    foreach (ShapeData s in sameStyleShapesGroup)
                    {
                        var triangleIndeces = s.Mesh.GetShellIndices();
                        // A shape's indices count from its own vertex 0, so they are offset by the
                        // number of points already merged. With 10 points merged, [3,0,1,2]
                        // becomes [3,10,11,12]. The offset must be read before this shape's points
                        // are appended below.
                        ShiftTriangleIndecesBy(triangleIndeces, optPoints.Count);

                        optTriangleIndices.AddRange(triangleIndeces);
                        optPoints.AddRange(s.Mesh.GetShellVertices());
                        optNormals.AddRange(s.Mesh.GetShellNormals());
                    }
                    var optMesh = new Mesh();
                    optMesh.InitAsShell(optPoints, optNormals, optTriangleIndices);
                    // Only Mesh, Color and Transparency are set on the merged shape.
                    var optShapeData = new ShapeData() { Mesh = optMesh, Color = sameStyleShapesGroup.Key.Color, Transparency = sameStyleShapesGroup.Key.Transparency };
                    optimizedShapes.Add(optShapeData);
                }
                else if (sameStyleShapesGroup.Count() == 1)
                {
                    // A lone shape is passed through as the same object, unmerged.
                    optimizedShapes.Add(sameStyleShapesGroup.First());
                }
            }

            shapes.Clear();
            // The sort is stable, so shapes with equal transparency keep their group order.
            shapes.AddRange(optimizedShapes.OrderBy(s => s.Transparency));
        }

        /// <summary>
        /// Adds value to each entry except those at positions 0, 4, 8, …, which are left unchanged.
        /// The list passed in is modified directly.
        /// </summary>
        private void ShiftTriangleIndecesBy(IList<int> triangleIndeces, int value)
        {
            for (int i = 0; i < triangleIndeces.Count; ++i)
            {
                if (i % 4 != 0)
                    triangleIndeces[i] += value;
            }
        }
    }
}
