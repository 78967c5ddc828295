/*
 * Reduces the number of meshes to draw by merging all meshes that share colour and transparency
 * into one shell mesh, in place in the given list. Groups of one keep the original object; larger
 * groups have their vertices, normals and indices concatenated, with indices shifted by
 * ShiftTriangleIndices so they still point at the right vertices. The list is then refilled in
 * ascending transparency, and since OrderBy is stable, equal transparencies keep their group
 * order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Bim;
using Pelvira.Geometry;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    internal class MeshOptimizer
    {
        public void Optimize(List<EntityGeometry> GeomMeshes)
        {
            var grouped = new List<EntityGeometry>();

            var colorGroups = from s in GeomMeshes
                              group s by new ColorAndTransparency(s.Color, s.Transparency);

            foreach (var cg in colorGroups)
            {
                if (cg.Count() > 1)
                {
                    // Totals are summed first only to size the merged lists once.
                    int vertexCount = 0;
                    int normalCount = 0;
                    int indicesCount = 0;

                    foreach (var mesh in cg)
                    {
                        vertexCount += mesh.MeshSurf.GetShellVertices().Count;
                        normalCount += mesh.MeshSurf.GetShellNormals().Count;
                        indicesCount += mesh.MeshSurf.GetShellIndices().Count;
                    }

                    var vertices = new List<Point3d>(vertexCount);
                    var normals = new List<Vector3d>(normalCount);
                    var indices = new List<int>(indicesCount);

                    foreach (var mesh in cg)
                    {
                        var meshMeshIndices = mesh.MeshSurf.GetShellIndices();
                        // The shift is the vertex count before this mesh's vertices are appended,
                        // so it must come before the AddRange below; after a first mesh of 8
                        // vertices, index 3 of the second mesh becomes 11.
                        ShiftTriangleIndices(meshMeshIndices, vertices.Count);

                        indices.AddRange(meshMeshIndices);

                        vertices.AddRange(mesh.MeshSurf.GetShellVertices());
                        normals.AddRange(mesh.MeshSurf.GetShellNormals());
                    }

                    var groupedMesh = new Mesh();
                    groupedMesh.InitAsShell(vertices, normals, indices,
                                            Mesh.ShellInternalEdgesHideMethod.VerticalEdgesOuter);

                    var groupedEntityMesh = new EntityGeometry();
                    groupedEntityMesh.Set(groupedMesh);
                    groupedEntityMesh.Color = cg.Key.Color;
                    groupedEntityMesh.Transparency = cg.Key.Transparency;

                    grouped.Add(groupedEntityMesh);
                }
                else if (cg.Count() == 1)
                {
                    grouped.Add(cg.First());
                }
            }

            // очистка исходного массива
            GeomMeshes.Clear();

            // упорядочение грани по уровню прозрачности
            GeomMeshes.AddRange(grouped.OrderBy(s => s.Transparency));
        }

        private void ShiftTriangleIndices(IList<int> triangleIndices, int shiftValue)
        {
            // A shift of zero, as for the first mesh of each group, leaves the indices untouched.
            if (shiftValue == 0) return;

            var indexCount = triangleIndices.Count;
            for (var i = 0; i < indexCount; i++)
            {
                if (i % 4 == 0) continue; // не сдвигаем индексы альтернативных нормалей
                triangleIndices[i] += shiftValue;
            }
        }

        /// <summary>
        /// Group key for the LINQ grouping: colours must be equal and transparencies must pass
        /// Util.FNE, and the hash combines both with a bitwise OR.
        /// </summary>
        class ColorAndTransparency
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
                var other = obj as ColorAndTransparency;
                if (other is null)
                {
                    return false;
                }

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
