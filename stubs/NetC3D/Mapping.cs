// Stand-in for the projection mapping of the NetC3D kernel binding that 022 calls: the
// hidden-line solver (MapCreateFunctions.GetVestiges) gives the visible and hidden pieces of the
// edges of solids seen along a direction. It is a solver: not enabled here (see Licence.cs), it
// gives no vestiges; the vestige, curve and control-point types only hold what it would give.
using System.Collections.Generic;

namespace NetC3D
{
	/// <summary>The kernel's mathematical settings.</summary>
	public static class Math
	{
		/// <summary>The version of the kernel's mathematics that operations follow by default.</summary>
		public static long DefaultMathVersion()
		{
			return 0;
		}
	}

	/// <summary>A solid placed by a matrix, as the mapping takes it.</summary>
	public class MbLump
	{
		public MbLump(MbSolid solid, MbMatrix3D matrix)
		{
		}
	}

	/// <summary>The objects of a projection (its settings).</summary>
	public class MbProjectionsObjects
	{
	}

	/// <summary>What the mapping shows: its switches (smooth edges, threads, hidden lines ...).</summary>
	public class MbMapVisibilityMode
	{
		public MbMapVisibilityMode(bool smoothEdges, bool threads, bool hiddenLines, bool sections, bool centreLines)
		{
		}
	}

	/// <summary>The points of a curve.</summary>
	public class MbControlData
	{
		internal readonly List<MbCartPoint> points = new List<MbCartPoint>();

		public uint Count()
		{
			return (uint)points.Count;
		}

		/// <summary>Copies the point at the index into the given point.</summary>
		public void GetPoint(uint index, MbCartPoint point)
		{
			point.x = points[(int)index].x;
			point.y = points[(int)index].y;
		}
	}

	/// <summary>A curve of the projection plane: its points.</summary>
	public class MbCurve
	{
		internal readonly List<MbCartPoint> points = new List<MbCartPoint>();

		public void GetBasisPoints(MbControlData data)
		{
			data.points.AddRange(points);
		}
	}

	/// <summary>The projection of a curve: its visible pieces.</summary>
	public class MbCurveVestige
	{
		internal readonly List<MbCurve> visibleParts = new List<MbCurve>();

		public uint visiblePartsCount
		{
			get { return (uint)visibleParts.Count; }
		}

		public MbCurve _GetVisibleCurve(uint index)
		{
			return visibleParts[(int)index];
		}
	}

	/// <summary>The projection of an edge.</summary>
	public class MbEdgeVestige
	{
		public MbCurveVestige curveInfo = new MbCurveVestige();
	}

	/// <summary>The projection of a face: the curves of its outline.</summary>
	public class MbFaceVestige
	{
		public List<MbCurveVestige> curveInfos = new List<MbCurveVestige>();
	}

	/// <summary>The projections of the vertices, edges and faces of a mapping.</summary>
	public class MbVEFVestiges
	{
		internal readonly List<MbEdgeVestige> edges = new List<MbEdgeVestige>();
		internal readonly List<MbFaceVestige> faces = new List<MbFaceVestige>();

		public ulong EdgeVestigesCount()
		{
			return (ulong)edges.Count;
		}

		public MbEdgeVestige GetEdgeVestige(ulong index)
		{
			return edges[(int)index];
		}

		public ulong FaceVestigesCount()
		{
			return (ulong)faces.Count;
		}

		public MbFaceVestige GetFaceVestige(ulong index)
		{
			return faces[(int)index];
		}
	}

	public static class MapCreateFunctions
	{
		/// <summary>
		/// The vestiges of the lumps seen along the placement's Z axis: a solver, none (not
		/// enabled).
		/// </summary>
		public static MbResultType GetVestiges(MbPlacement3D placement, double tolerance, List<MbLump> lumps, MbProjectionsObjects objects,
			out MbVEFVestiges vestiges, MbMapVisibilityMode mode, long mathVersion, bool visibleOnly)
		{
			vestiges = new MbVEFVestiges();
			return MbResultType.mrNotEnabled;
		}
	}
}
