// Stand-in for the native mesh of the geometric kernel behind Mesh (mcsMesh and the m_mcs*
// functions that Mesh calls): a kernel object holding a grid of rows by columns of vertices, the
// edges between them (the row edges first, then the column edges) and the faces between them, each
// kind with its optional data (vertex normals and colours; edge line types, GS markers,
// visibilities and colours; face normals, GS markers, visibilities, transparencies and colours) in
// native memory, so the pointers that Mesh reads and writes through point into it. A shell is a
// one-row grid of its vertices with the face list (a count then that many vertex indices per face).
// Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native mesh (opaque: the handle of a kernel GeMesh).</summary>
internal struct mcsMesh { }

/// <summary>A native array of ints: its data and length.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mcsIntArray
{
	public int* Data;
	public int Length;
}

/// <summary>The native ways of hiding a shell's internal edges, numbered as Mesh.ShellInternalEdgesHideMethod.</summary>
internal enum ShellInternalEdgesHideMethod
{
}

namespace Pelvira.Engine
{
	/// <summary>A block of native memory holding count values of T.</summary>
	internal sealed unsafe class NativeBuffer<T> where T : unmanaged
	{
		public readonly T* Ptr;
		public readonly int Count;

		public NativeBuffer(int count, T fill)
		{
			Count = Math.Max(count, 0);
			Ptr = (T*)Marshal.AllocHGlobal(Math.Max(Count, 1) * sizeof(T));
			for (int i = 0; i < Count; i++)
				Ptr[i] = fill;
		}

		public NativeBuffer<T> Copy()
		{
			NativeBuffer<T> c = new NativeBuffer<T>(Count, default(T));
			Buffer.MemoryCopy(Ptr, c.Ptr, Count * sizeof(T), Count * sizeof(T));
			return c;
		}

		public byte[] Bytes()
		{
			byte[] b = new byte[Count * sizeof(T)];
			Marshal.Copy((IntPtr)Ptr, b, 0, b.Length);
			return b;
		}

		public static NativeBuffer<T> FromBytes(byte[] b)
		{
			NativeBuffer<T> buf = new NativeBuffer<T>(b.Length / sizeof(T), default(T));
			Marshal.Copy(b, 0, (IntPtr)buf.Ptr, buf.Count * sizeof(T));
			return buf;
		}

		public bool SameBytes(NativeBuffer<T> other)
		{
			if (other == null || other.Count != Count)
				return false;
			byte* a = (byte*)Ptr, b = (byte*)other.Ptr;
			for (int i = 0; i < Count * sizeof(T); i++)
				if (a[i] != b[i])
					return false;
			return true;
		}

		~NativeBuffer()
		{
			Marshal.FreeHGlobal((IntPtr)Ptr);
		}
	}

	/// <summary>A mesh of the kernel.</summary>
	internal sealed unsafe class GeMesh : GeObject
	{
		public int Rows, Cols;
		public NativeBuffer<Point3d> Coords = new NativeBuffer<Point3d>(0, Point3d.Origin);
		public NativeBuffer<Vector3d> VNormals;
		public NativeBuffer<uint> VColors;
		public NativeBuffer<int> ELineTypes, EGsMarkers;
		public NativeBuffer<bool> EVisible;
		public NativeBuffer<uint> EColors;
		public NativeBuffer<Vector3d> FNormals;
		public NativeBuffer<int> FGsMarkers;
		public NativeBuffer<bool> FVisible;
		public NativeBuffer<byte> FTransparency;
		public NativeBuffer<uint> FColors;
		public bool Shell;
		public NativeBuffer<int> Indices;
		public int HideMethod;
		private readonly NativeBuffer<mcsIntArray> indexArray = new NativeBuffer<mcsIntArray>(1, default(mcsIntArray));

		public int EdgeCount { get { return Math.Max(Rows * (Cols - 1), 0) + Math.Max(Cols * (Rows - 1), 0); } }
		public int FaceCount { get { return Math.Max((Rows - 1) * (Cols - 1), 0); } }

		public void Init(int rows, int cols)
		{
			Rows = Math.Max(rows, 0);
			Cols = Math.Max(cols, 0);
			Coords = new NativeBuffer<Point3d>(Rows * Cols, Point3d.Origin);
			PurgeVerts();
			PurgeEdges();
			PurgeFaces();
			Shell = false;
			Indices = null;
		}

		public void PurgeVerts() { VNormals = null; VColors = null; }
		public void PurgeEdges() { ELineTypes = null; EGsMarkers = null; EVisible = null; EColors = null; }
		public void PurgeFaces() { FNormals = null; FGsMarkers = null; FVisible = null; FTransparency = null; FColors = null; }

		/// <summary>A buffer of optional data, made with its default values on first use.</summary>
		public static T* Data<T>(ref NativeBuffer<T> buf, int count, T fill, int index) where T : unmanaged
		{
			if (buf == null || buf.Count != count)
				buf = new NativeBuffer<T>(count, fill);
			return buf.Ptr + index;
		}

		public int Vertex(int row, int col) { return row * Cols + col; }
		public int Face(int row, int col) { return row * (Cols - 1) + col; }

		/// <summary>The row edges come first (Rows by Cols - 1), then the column edges (Cols by Rows - 1).</summary>
		public int Edge(bool isColumn, int line, int item)
		{
			return isColumn ? Rows * (Cols - 1) + line * (Rows - 1) + item : line * (Cols - 1) + item;
		}

		/// <summary>The face-list and its native array (its data and length).</summary>
		public mcsIntArray* IndexArray()
		{
			indexArray.Ptr->Data = Indices != null ? Indices.Ptr : null;
			indexArray.Ptr->Length = Indices != null ? Indices.Count : 0;
			return indexArray.Ptr;
		}

		/// <summary>True when each face of the list has at least three vertices, all of the mesh.</summary>
		public static bool ValidFaces(IList<int> indices, int vertexCount)
		{
			int i = 0;
			while (i < indices.Count)
			{
				int n = indices[i];
				if (n < 3 || i + n >= indices.Count)
					return false;
				for (int k = 1; k <= n; k++)
					if (indices[i + k] < 0 || indices[i + k] >= vertexCount)
						return false;
				i += n + 1;
			}
			return true;
		}

		private static NativeBuffer<T> C<T>(NativeBuffer<T> b) where T : unmanaged { return b == null ? null : b.Copy(); }

		public override GeObject Copy()
		{
			return new GeMesh
			{
				Rows = Rows, Cols = Cols, Coords = Coords.Copy(), VNormals = C(VNormals), VColors = C(VColors),
				ELineTypes = C(ELineTypes), EGsMarkers = C(EGsMarkers), EVisible = C(EVisible), EColors = C(EColors),
				FNormals = C(FNormals), FGsMarkers = C(FGsMarkers), FVisible = C(FVisible), FTransparency = C(FTransparency), FColors = C(FColors),
				Shell = Shell, Indices = C(Indices), HideMethod = HideMethod,
			};
		}

		public override void Transform(Matrix3d m)
		{
			for (int i = 0; i < Coords.Count; i++)
				Coords.Ptr[i] = Coords.Ptr[i].TransformBy(m);
			foreach (NativeBuffer<Vector3d> normals in new[] { VNormals, FNormals })
				if (normals != null)
					for (int i = 0; i < normals.Count; i++)
						normals.Ptr[i] = normals.Ptr[i].TransformBy(m).GetNormal();
		}

		private static bool Same<T>(NativeBuffer<T> a, NativeBuffer<T> b) where T : unmanaged
		{
			return a == null ? b == null : a.SameBytes(b);
		}

		public bool IsEqualTo(GeMesh o, bool geomOnly, Tolerance tol)
		{
			if (Rows != o.Rows || Cols != o.Cols || Shell != o.Shell || !Same(Indices, o.Indices))
				return false;
			for (int i = 0; i < Coords.Count; i++)
				if (!Coords.Ptr[i].IsEqualTo(o.Coords.Ptr[i], tol))
					return false;
			if (geomOnly)
				return true;
			return Same(VColors, o.VColors) && Same(ELineTypes, o.ELineTypes) && Same(EGsMarkers, o.EGsMarkers) && Same(EVisible, o.EVisible)
				&& Same(EColors, o.EColors) && Same(FGsMarkers, o.FGsMarkers) && Same(FVisible, o.FVisible) && Same(FTransparency, o.FTransparency)
				&& Same(FColors, o.FColors) && HideMethod == o.HideMethod;
		}

		private static bool Put<T>(McStream ms, NativeBuffer<T> b) where T : unmanaged
		{
			return ms.PutBool(b != null) && (b == null || ms.PutBuffer(b.Bytes()));
		}

		private static bool Get<T>(McStream ms, out NativeBuffer<T> b) where T : unmanaged
		{
			b = null;
			bool has;
			if (!ms.GetBool(out has))
				return false;
			if (!has)
				return true;
			byte[] data = ms.GetBuffer();
			if (data == null)
				return false;
			b = NativeBuffer<T>.FromBytes(data);
			return true;
		}

		public bool Write(McStream ms)
		{
			return ms.PutInt(Rows) && ms.PutInt(Cols) && ms.PutBool(Shell) && ms.PutInt(HideMethod) && Put(ms, Coords) && Put(ms, Indices)
				&& Put(ms, VNormals) && Put(ms, VColors) && Put(ms, ELineTypes) && Put(ms, EGsMarkers) && Put(ms, EVisible) && Put(ms, EColors)
				&& Put(ms, FNormals) && Put(ms, FGsMarkers) && Put(ms, FVisible) && Put(ms, FTransparency) && Put(ms, FColors);
		}

		public bool Read(McStream ms)
		{
			return ms.GetInt(out Rows) && ms.GetInt(out Cols) && ms.GetBool(out Shell) && ms.GetInt(out HideMethod) && Get(ms, out Coords) && Get(ms, out Indices)
				&& Get(ms, out VNormals) && Get(ms, out VColors) && Get(ms, out ELineTypes) && Get(ms, out EGsMarkers) && Get(ms, out EVisible) && Get(ms, out EColors)
				&& Get(ms, out FNormals) && Get(ms, out FGsMarkers) && Get(ms, out FVisible) && Get(ms, out FTransparency) && Get(ms, out FColors)
				&& Coords != null;
		}
	}
}

namespace Pelvira.Geometry
{
	public partial class Mesh
	{
		private static unsafe GeMesh M(mcsMesh* p) { return GeHandles.Get<GeMesh>(p); }

		private static unsafe void* m_crtNew(ulong size) { return GeHandles.New(new GeMesh()); }
		private static unsafe mcsMesh* m_mcsMeshPtrNew(mcsMesh* p) { return p; }
		private static unsafe mcsMesh* m_mcsMeshPtrNew(mcsMesh* p, int rows, int cols) { M(p).Init(rows, cols); return p; }
		private static unsafe mcsMesh* m_mcsMeshPtrNew(mcsMesh* p, mcsMesh* source) { GeHandles.Assign(p, source); return p; }
		private static unsafe void m_mcsCopyMesh(mcsMesh* p, mcsMesh* source) { GeHandles.Assign(p, source); }
		private static unsafe void w_obj_ge_mesh_dtor(void* p) { GeHandles.Free(p); }
		private static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* p) { dtor(p); }

		private static unsafe bool m_mcsWriteMesh(mcsMesh* p, IMcsStream* s) { return M(p).Write(McStream.FromNative(s)); }
		private static unsafe bool m_mcsReadMesh(mcsMesh* p, IMcsStream* s) { return M(p).Read(McStream.FromNative(s)); }
		private static unsafe bool m_mcsMeshInit(mcsMesh* p, int rows, int cols) { M(p).Init(rows, cols); return rows >= 0 && cols >= 0; }
		private static unsafe void m_mcsMeshClear(mcsMesh* p) { M(p).Init(0, 0); }
		private static unsafe int m_mcsGetMeshNumRows(mcsMesh* p) { return M(p).Rows; }
		private static unsafe int m_mcsGetMeshNumCols(mcsMesh* p) { return M(p).Cols; }
		private static unsafe void m_mcsMeshTransformBy(mcsMesh* p, McGeMatrix3d* m) { M(p).Transform(Matrix3d.FromNative(m)); }
		private static unsafe bool m_mcsMeshIsEqual(mcsMesh* p, mcsMesh* other, bool geomOnly, McGeTol* tol) { return M(p).IsEqualTo(M(other), geomOnly, GeScratch.Tol(tol)); }

		private static unsafe McGePoint3d* m_mcsCoordinatesGet(mcsMesh* p, int row, int col) { GeMesh m = M(p); return (McGePoint3d*)(m.Coords.Ptr + m.Vertex(row, col)); }
		private static unsafe McGeVector3d* m_mcsNormalGet(mcsMesh* p, int row, int col) { GeMesh m = M(p); return (McGeVector3d*)GeMesh.Data(ref m.VNormals, m.Rows * m.Cols, Vector3d.Zero, m.Vertex(row, col)); }
		private static unsafe uint* m_mcsColorGet(mcsMesh* p, int row, int col) { GeMesh m = M(p); return GeMesh.Data(ref m.VColors, m.Rows * m.Cols, 0u, m.Vertex(row, col)); }
		private static unsafe void m_mcsVertDataPurge(mcsMesh* p) { M(p).PurgeVerts(); }
		private static unsafe void m_mcsVertNormalsPurge(mcsMesh* p) { M(p).VNormals = null; }
		private static unsafe void m_mcsVertColorsPurge(mcsMesh* p) { M(p).VColors = null; }
		private static unsafe bool m_mcsVertNormalsCheck(mcsMesh* p) { return M(p).VNormals != null; }
		private static unsafe bool m_mcsVertColorsCheck(mcsMesh* p) { return M(p).VColors != null; }
		private static unsafe bool m_mcsHasMeshVertData(mcsMesh* p) { return M(p).VNormals != null || M(p).VColors != null; }

		private static unsafe int* m_mcsEdgeLineTypeGet(mcsMesh* p, bool isColumn, int line, int item) { GeMesh m = M(p); return GeMesh.Data(ref m.ELineTypes, m.EdgeCount, 0, m.Edge(isColumn, line, item)); }
		private static unsafe int* m_mcsEdgeGsMarkerGet(mcsMesh* p, bool isColumn, int line, int item) { GeMesh m = M(p); return GeMesh.Data(ref m.EGsMarkers, m.EdgeCount, 0, m.Edge(isColumn, line, item)); }
		private static unsafe bool* m_mcsEdgeVisibilityGet(mcsMesh* p, bool isColumn, int line, int item) { GeMesh m = M(p); return GeMesh.Data(ref m.EVisible, m.EdgeCount, true, m.Edge(isColumn, line, item)); }
		private static unsafe uint* m_mcsEdgeColorGet(mcsMesh* p, bool isColumn, int line, int item) { GeMesh m = M(p); return GeMesh.Data(ref m.EColors, m.EdgeCount, 0u, m.Edge(isColumn, line, item)); }
		private static unsafe void m_mcsEdgesLinetypesPurge(mcsMesh* p) { M(p).ELineTypes = null; }
		private static unsafe void m_mcsEdgesVisibilityPurge(mcsMesh* p) { M(p).EVisible = null; }
		private static unsafe void m_mcsEdgesGsMarkerPurge(mcsMesh* p) { M(p).EGsMarkers = null; }
		private static unsafe void m_mcsEdgesColorPurge(mcsMesh* p) { M(p).EColors = null; }
		private static unsafe void m_mcsEdgesDataPurge(mcsMesh* p) { M(p).PurgeEdges(); }
		private static unsafe bool m_mcsEdgesLinetypesCheck(mcsMesh* p) { return M(p).ELineTypes != null; }
		private static unsafe bool m_mcsEdgesVisibilityCheck(mcsMesh* p) { return M(p).EVisible != null; }
		private static unsafe bool m_mcsEdgesGsMarkerCheck(mcsMesh* p) { return M(p).EGsMarkers != null; }
		private static unsafe bool m_mcsEdgesColorCheck(mcsMesh* p) { return M(p).EColors != null; }
		private static unsafe bool m_mcsHasMeshEdgesData(mcsMesh* p) { GeMesh m = M(p); return m.ELineTypes != null || m.EGsMarkers != null || m.EVisible != null || m.EColors != null; }

		/// <summary>The normal of a face: as set, or else that of its first three corners.</summary>
		private static unsafe McGeVector3d* m_mcsGetFaceNormal(mcsMesh* p, int row, int col)
		{
			GeMesh m = M(p);
			bool made = m.FNormals == null;
			Vector3d* n = GeMesh.Data(ref m.FNormals, m.FaceCount, Vector3d.Zero, m.Face(row, col));
			if (made)
				for (int r = 0; r < m.Rows - 1; r++)
					for (int c = 0; c < m.Cols - 1; c++)
					{
						Point3d p0 = m.Coords.Ptr[m.Vertex(r, c)], p1 = m.Coords.Ptr[m.Vertex(r, c + 1)], p2 = m.Coords.Ptr[m.Vertex(r + 1, c)];
						Vector3d v = (p1 - p0).CrossProduct(p2 - p0);
						m.FNormals.Ptr[m.Face(r, c)] = v.IsZeroLength() ? Vector3d.Zero : v.GetNormal();
					}
			return (McGeVector3d*)n;
		}

		private static unsafe int* m_mcsGetFaceGsMarker(mcsMesh* p, int row, int col) { GeMesh m = M(p); return GeMesh.Data(ref m.FGsMarkers, m.FaceCount, 0, m.Face(row, col)); }
		private static unsafe bool* m_mcsGetFaceVisibility(mcsMesh* p, int row, int col) { GeMesh m = M(p); return GeMesh.Data(ref m.FVisible, m.FaceCount, true, m.Face(row, col)); }
		private static unsafe byte* m_mcsGetFaceTransparency(mcsMesh* p, int row, int col) { GeMesh m = M(p); return GeMesh.Data(ref m.FTransparency, m.FaceCount, (byte)0, m.Face(row, col)); }
		private static unsafe uint* m_mcsGetFaceColor(mcsMesh* p, int row, int col) { GeMesh m = M(p); return GeMesh.Data(ref m.FColors, m.FaceCount, 0u, m.Face(row, col)); }
		private static unsafe bool m_mcsFacesNormalsCheck(mcsMesh* p) { return M(p).FNormals != null; }
		private static unsafe bool m_mcsFacesVisibilityCheck(mcsMesh* p) { return M(p).FVisible != null; }
		private static unsafe bool m_mcsFacesTransparencyCheck(mcsMesh* p) { return M(p).FTransparency != null; }
		private static unsafe bool m_mcsFacesGsMarkerCheck(mcsMesh* p) { return M(p).FGsMarkers != null; }
		private static unsafe bool m_mcsFacesColorCheck(mcsMesh* p) { return M(p).FColors != null; }
		private static unsafe void m_mcsFacesNormalsPurge(mcsMesh* p) { M(p).FNormals = null; }
		private static unsafe void m_mcsFacesVisibilityPurge(mcsMesh* p) { M(p).FVisible = null; }
		private static unsafe void m_mcsFacesTransparencyPurge(mcsMesh* p) { M(p).FTransparency = null; }
		private static unsafe void m_mcsFacesGsMarkerPurge(mcsMesh* p) { M(p).FGsMarkers = null; }
		private static unsafe void m_mcsFacesColorPurge(mcsMesh* p) { M(p).FColors = null; }
		private static unsafe void m_mcsFacesDataPurge(mcsMesh* p) { M(p).PurgeFaces(); }
		private static unsafe bool m_mcsHasMeshFacesData(mcsMesh* p) { GeMesh m = M(p); return m.FNormals != null || m.FGsMarkers != null || m.FVisible != null || m.FTransparency != null || m.FColors != null; }

		/// <summary>Makes the mesh a shell: a one-row grid of the vertices (with their normals when one is given for each) and the face list.</summary>
		private static unsafe bool m_mcsMeshInitAsShell(mcsMesh* p, ICollection<Point3d> vertices, ICollection<Vector3d> normals, ICollection<int> indices)
		{
			if (vertices == null || indices == null || vertices.Count == 0 || !GeMesh.ValidFaces(new List<int>(indices), vertices.Count))
				return false;
			GeMesh m = M(p);
			m.Init(1, vertices.Count);
			int i = 0;
			foreach (Point3d v in vertices)
				m.Coords.Ptr[i++] = v;
			if (normals != null && normals.Count == vertices.Count)
			{
				i = 0;
				foreach (Vector3d n in normals)
					*GeMesh.Data(ref m.VNormals, vertices.Count, Vector3d.Zero, i++) = n;
			}
			m.Indices = new NativeBuffer<int>(indices.Count, 0);
			i = 0;
			foreach (int index in indices)
				m.Indices.Ptr[i++] = index;
			m.Shell = true;
			return true;
		}

		private static unsafe bool m_mcsIsShellMesh(mcsMesh* p) { return M(p).Shell; }
		private static unsafe bool m_mcsShellInternalEdgesHide(mcsMesh* p, global::ShellInternalEdgesHideMethod method) { GeMesh m = M(p); m.HideMethod = (int)method; return m.Shell; }
		private static unsafe void m_mcsShellInternalEdgesShow(mcsMesh* p) { M(p).HideMethod = 0; }
		private static unsafe mcsIntArray* m_mcsGetShellIndices(mcsMesh* p) { return M(p).IndexArray(); }
		private static unsafe int m_mcsGetArrLen(mcsIntArray* a) { return a->Length; }
		private static unsafe int* m_mcsGetIntArrPos(mcsIntArray* a, int i) { return a->Data + i; }
	}
}
