// Stand-in for the polygonal meshes of the NetC3D kernel binding that 022 calls: a mesh is a list
// of grids, a grid its points, normals and triangles (indices into its points).
using System.Collections.Generic;

namespace NetC3D
{
	public class MbFloatPoint3D
	{
		public float x, y, z;

		public MbFloatPoint3D(double x, double y, double z)
		{
			this.x = (float)x;
			this.y = (float)y;
			this.z = (float)z;
		}
	}

	public class MbFloatVector3D
	{
		public float x, y, z;

		public MbFloatVector3D(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>A triangle of a grid: the indices of its three points (orientation: counterclockwise).</summary>
	public class MbTriangle
	{
		public uint j0, j1, j2;
		public bool orientation;

		public MbTriangle(uint j0, uint j1, uint j2, bool orientation = true)
		{
			this.j0 = j0;
			this.j1 = j1;
			this.j2 = j2;
			this.orientation = orientation;
		}
	}

	public class MbGrid
	{
		internal readonly List<MbCartPoint3D> points = new List<MbCartPoint3D>();
		internal readonly List<MbFloatVector3D> normals = new List<MbFloatVector3D>();
		internal readonly List<MbTriangle> triangles = new List<MbTriangle>();

		public void AddPoint(MbCartPoint3D point)
		{
			points.Add(new MbCartPoint3D(point.x, point.y, point.z));
		}

		public void AddPoint(MbFloatPoint3D point)
		{
			points.Add(new MbCartPoint3D(point.x, point.y, point.z));
		}

		public void AddNormal(MbVector3D normal)
		{
			normals.Add(new MbFloatVector3D((float)normal.x, (float)normal.y, (float)normal.z));
		}

		public void AddNormal(MbFloatVector3D normal)
		{
			normals.Add(normal);
		}

		public void AddTriangle(MbTriangle triangle)
		{
			triangles.Add(triangle);
		}
	}

	public class MbMesh
	{
		internal readonly List<MbGrid> grids = new List<MbGrid>();

		/// <summary>Adds an empty grid to the mesh and gives it.</summary>
		public MbGrid AddGrid()
		{
			MbGrid grid = new MbGrid();
			grids.Add(grid);
			return grid;
		}

		/// <summary>Adds the grids of another mesh (shared, not copied).</summary>
		public void AddMesh(MbMesh other, bool sameObjects = false)
		{
			grids.AddRange(other.grids);
		}
	}
}
