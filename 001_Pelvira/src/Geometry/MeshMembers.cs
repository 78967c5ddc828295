using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The shell members of Mesh that its callers use and that no copy holds: a shell is made from
    /// its vertices, their normals and the face list (each face a vertex count, then the indices
    /// of its vertices), and its vertices and normals are read back.
    /// </summary>
    public partial class Mesh
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool InitAsShell(ICollection<Point3d> vertices, ICollection<Vector3d> normals, ICollection<int> indices)
        {
            bool built = m_mcsMeshInitAsShell((mcsMesh*)m_pUmObj, vertices, normals, indices);
            GC.KeepAlive(this);
            return built;
        }

        /// <summary>The vertices of a shell, or null when the mesh is not one.</summary>
        public List<Point3d> GetShellVertices()
        {
            if (!IsShell())
                return null;
            List<Point3d> result = new List<Point3d>(NumCols);
            for (int i = 0; i < NumCols; i++)
                result.Add(this[0, i]);
            return result;
        }

        /// <summary>The vertex normals of a shell (empty when it has none), or null when the mesh is not one.</summary>
        public List<Vector3d> GetShellNormals()
        {
            if (!IsShell())
                return null;
            List<Vector3d> result = new List<Vector3d>(NumCols);
            VertsRows vertices = Vertices;
            if (vertices.HasVertNormals)
                for (int i = 0; i < NumCols; i++)
                    result.Add(vertices[0, i].Normal);
            return result;
        }
    }
}
