// Stand-in for the solids of the NetC3D kernel binding that 022 calls: a solid is the shell of
// its faces, each face a triangle of the mesh it was made of (ActionSolid.MeshSolid), with its
// box, copies and moves. The solvers (elementary and Boolean solids, thin solids, unions,
// distances, collision detection) give the kernel's "not enabled" result: see Licence.cs.
using System.Collections.Generic;

namespace NetC3D
{
	/// <summary>A face: a triangle of three points.</summary>
	public class MbFace
	{
		internal readonly MbCartPoint3D[] points;

		internal MbFace(MbCartPoint3D a, MbCartPoint3D b, MbCartPoint3D c)
		{
			points = new[] { a, b, c };
		}

		/// <summary>The surface of the face (its plane through the triangle).</summary>
		public MbSurface surface
		{
			get { return new MbSurface(); }
		}

		/// <summary>The distance to another face and its nearest points: a solver, -1 (not enabled).</summary>
		public double DistanceToFace(MbFace other, MbCartPoint3D nearest, MbCartPoint3D otherNearest)
		{
			return -1;
		}
	}

	/// <summary>The surface of a face.</summary>
	public class MbSurface
	{
	}

	/// <summary>The distances found between two shells.</summary>
	public class MbShellsDistanceData
	{
		internal double distance;

		public double GetMinDistanse()
		{
			return distance;
		}
	}

	/// <summary>The shell of a solid: its faces; closed where each edge bounds two faces.</summary>
	public class MbFaceShell
	{
		internal readonly List<MbFace> faces = new List<MbFace>();
		public bool closed;

		public uint facesCount
		{
			get { return (uint)faces.Count; }
		}

		public MbFace GetFace(uint index)
		{
			return index < faces.Count ? faces[(int)index] : null;
		}

		/// <summary>Merges neighbouring faces that lie in one surface: the faces stay triangles here.</summary>
		public void MergeSimilarFaces()
		{
		}

		/// <summary>
		/// The distances to another shell (the nearest pairs of faces, within the distance limit):
		/// a solver, false (not enabled).
		/// </summary>
		public bool DistanceToShell(MbFaceShell other, double lowDistance, bool isEmpty, double tolerance, List<MbShellsDistanceData> distances)
		{
			return false;
		}
	}

	public class MbSolid
	{
		public readonly MbFaceShell shell = new MbFaceShell();

		/// <summary>The box of the solid's points.</summary>
		public MbCube cube
		{
			get
			{
				MbCube box = new MbCube();
				foreach (MbFace face in shell.faces)
					foreach (MbCartPoint3D p in face.points)
						box.Include(p.x, p.y, p.z);
				return box;
			}
		}

		public bool IsClosed()
		{
			return shell.closed;
		}

		public MbSolid Duplicate(MbRegDuplicate registrator)
		{
			MbSolid copy = new MbSolid();
			foreach (MbFace face in shell.faces)
				copy.shell.faces.Add(new MbFace(Copy(face.points[0]), Copy(face.points[1]), Copy(face.points[2])));
			copy.shell.closed = shell.closed;
			return copy;
		}

		/// <summary>Moves the solid along the vector.</summary>
		public void Move(MbVector3D to, MbRegTransform registrator)
		{
			foreach (MbFace face in shell.faces)
				foreach (MbCartPoint3D p in face.points)
				{
					p.x += to.x;
					p.y += to.y;
					p.z += to.z;
				}
		}

		private static MbCartPoint3D Copy(MbCartPoint3D p)
		{
			return new MbCartPoint3D(p.x, p.y, p.z);
		}
	}

	/// <summary>The names that an operation gives to the faces it makes (none kept here).</summary>
	public class MbSNameMaker
	{
		public enum ESides
		{
			SideNone,
		}

		public MbSNameMaker()
		{
		}

		public MbSNameMaker(long mainName, ESides sides, int buffer)
		{
		}
	}

	public enum ElementaryShellType
	{
		Cube,
		Block,
	}

	/// <summary>The parameters of an elementary solid: its type and its defining points.</summary>
	public class MbElementarySolidParams
	{
		public MbElementarySolidParams(ref ElementaryShellType type, MbCartPoint3D_StdVector points, MbSNameMaker names)
		{
		}
	}

	/// <summary>How a mesh becomes a shell: its grids sewn together, faces of one plane merged.</summary>
	public class GridsToShellValues
	{
		public bool sewGrids, mergeFaces;
	}

	/// <summary>The values of a swept (thin) solid: its thicknesses on both sides, closed or not.</summary>
	public class SweptValues
	{
		public bool shellClosed;
		public double thickness1, thickness2;
	}

	public enum MbeCopyMode
	{
		Copy,
	}

	public enum OperationType
	{
		Unknown,
		Difference,
	}

	/// <summary>The parameters of a Boolean operation: its type, whether to merge faces, the names.</summary>
	public class MbBooleanOperationParams
	{
		public MbBooleanOperationParams(OperationType type, bool mergeFaces, MbSNameMaker names)
		{
		}
	}

	/// <summary>The operations that make solids.</summary>
	public static class ActionSolid
	{
		/// <summary>
		/// The solid of a mesh's triangles, one face each (a grid whose every edge bounds two of its
		/// triangles is closed); no solid from a mesh without triangles.
		/// </summary>
		public static MbResultType MeshSolid(MbMesh mesh, GridsToShellValues values, MbSNameMaker names, out MbSolid result)
		{
			result = new MbSolid();
			result.shell.closed = true;
			foreach (MbGrid grid in mesh.grids)
			{
				Dictionary<long, int> edges = new Dictionary<long, int>();
				foreach (MbTriangle t in grid.triangles)
				{
					result.shell.faces.Add(new MbFace(Point(grid, t.j0), Point(grid, t.j1), Point(grid, t.j2)));
					foreach (long edge in new[] { Edge(t.j0, t.j1), Edge(t.j1, t.j2), Edge(t.j2, t.j0) })
						edges[edge] = edges.TryGetValue(edge, out int count) ? count + 1 : 1;
				}
				foreach (int count in edges.Values)
					result.shell.closed &= count == 2;
			}
			if (result.shell.faces.Count > 0)
				return MbResultType.mrSuccess;
			result = null;
			return MbResultType.mrOperationNotDone;
		}

		private static MbCartPoint3D Point(MbGrid grid, uint index)
		{
			MbCartPoint3D p = grid.points[(int)index];
			return new MbCartPoint3D(p.x, p.y, p.z);
		}

		private static long Edge(uint a, uint b)
		{
			return a < b ? ((long)a << 32) | b : ((long)b << 32) | a;
		}

		/// <summary>An elementary solid (block, sphere ...): a solver, no solid (not enabled).</summary>
		public static MbResultType ElementarySolid(MbElementarySolidParams parameters, out MbSolid result)
		{
			result = null;
			return MbResultType.mrNotEnabled;
		}

		/// <summary>A Boolean operation on two solids: a solver, no solid (not enabled).</summary>
		public static MbResultType BooleanResult(MbSolid first, MbeCopyMode firstCopy, MbSolid second, MbeCopyMode secondCopy,
			MbBooleanOperationParams parameters, out MbSolid result)
		{
			result = null;
			return MbResultType.mrNotEnabled;
		}

		/// <summary>The union of solids: a solver, no solid (not enabled).</summary>
		public static MbResultType UnionSolid(List<MbSolid> solids, MbSNameMaker names, out MbSolid result)
		{
			result = null;
			return MbResultType.mrNotEnabled;
		}

		/// <summary>A solid made by thickening a surface: a solver, no solid (not enabled).</summary>
		public static MbResultType ThinSolid(MbSurface surface, bool sense, SweptValues values, MbSNameMaker names, uint name, out MbSolid result)
		{
			result = null;
			return MbResultType.mrNotEnabled;
		}
	}

	/// <summary>Finds collisions between the solids and meshes added to it: a solver (not enabled).</summary>
	public class MbCollisionDetectionUtility
	{
		public void AddSolid(MbSolid solid, MbPlacement3D placement, object component = null)
		{
		}

		public void AddMesh(MbMesh mesh, MbPlacement3D placement, object component = null)
		{
		}

		public MbResultType CheckCollisions()
		{
			return MbResultType.mrNotEnabled;
		}
	}
}
