/*
 * Wraps a native mesh grid of NumRows by NumCols vertices in a managed class. The native object's
 * address lives in the inherited pUmObj field, and every mesh property passes it to a Module1
 * function. The nested classes are lightweight views that hold only the owning Mesh and integer
 * indices, and each property goes back to the native mesh through those indices. Nothing is
 * cached, so a change made through one view is seen by every other. Vertices, Edges and Faces
 * build fresh view objects on each access, and all counts are read live from NumRows and NumCols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security;
using System.Security.Permissions;

namespace Pelvira.Geometry
{
	/// <summary>
	/// Counts follow from the grid shape. For R rows and C columns there are R*C vertices, R*(C-1)
	/// horizontal edges, C*(R-1) vertical edges and (R-1)*(C-1) faces; a 3 by 4 mesh has 12, 9, 8
	/// and 6.
	/// </summary>
	[Serializable]
	public class Mesh : GeEntity3d, ICloneable
	{
		/// <summary>
		/// Passes the pointer from Module1.ihw(36) to Module1.icp with the row and column counts
		/// and stores the result in pUmObj. The inner finally hands the pointer to Module1.irx only
		/// when icp throws before initialized is set. The outer finally calls base.Dispose(true)
		/// when any step throws before constructed is set.
		/// </summary>
		public unsafe Mesh(int nRows, int nCols) : base(true)
		{
			bool constructed = false;
			try
			{
				mcsMesh* memory = (mcsMesh*)Module1.ihw((uint)36);
				bool initialized = false;
				mcsMesh* mesh;
				try
				{
					// When ihw returns null, icp is skipped, pUmObj ends up null and the
					// constructor still completes.
					if (memory != null)
					{
						mesh = Module1.icp(memory, nRows, nCols);
						initialized = true;
					}
					else
					{
						mesh = null;
						initialized = true;
					}
				}
				finally
				{
					if (!initialized)
					{
						Module1.irx((void*)memory);
					}
				}
				this.pUmObj = (void*)mesh;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same steps as the size constructor, but icp receives the source mesh's native pointer
		/// instead of sizes; Clone relies on this. A null source throws before ihw is called, so
		/// nothing reaches irx, and the outer finally still calls base.Dispose(true).
		/// </summary>
		public unsafe Mesh(Mesh extObj) : base(true)
		{
			bool constructed = false;
			try
			{
				if (extObj == null)
				{
					throw new NullReferenceException("?arg");
				}
				mcsMesh* memory = (mcsMesh*)Module1.ihw((uint)36);
				bool initialized = false;
				mcsMesh* mesh;
				try
				{
					if (memory != null)
					{
						mesh = Module1.icp(memory, (mcsMesh*)extObj.pUmObj);
						initialized = true;
					}
					else
					{
						mesh = null;
						initialized = true;
					}
				}
				finally
				{
					if (!initialized)
					{
						Module1.irx((void*)memory);
					}
				}
				this.pUmObj = (void*)mesh;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same allocation steps as the size constructor, using the one-argument icp overload, so
		/// no size is given.
		/// </summary>
		public unsafe Mesh() : base(true)
		{
			bool constructed = false;
			try
			{
				mcsMesh* memory = (mcsMesh*)Module1.ihw((uint)36);
				bool initialized = false;
				mcsMesh* mesh;
				try
				{
					if (memory != null)
					{
						mesh = Module1.icp(memory);
						initialized = true;
					}
					else
					{
						mesh = null;
						initialized = true;
					}
				}
				finally
				{
					if (!initialized)
					{
						Module1.irx((void*)memory);
					}
				}
				this.pUmObj = (void*)mesh;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Wraps an existing native pointer without calling ihw or icp, and passes atDel straight
		/// to the base constructor. A null pointer throws, and the finally then disposes the base.
		/// </summary>
		internal unsafe Mesh(mcsMesh* extObj, [MarshalAs(UnmanagedType.U1)] bool atDel) : base(atDel)
		{
			bool constructed = false;
			try
			{
				if (extObj == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				this.pUmObj = (void*)extObj;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Builds a native mesh with the one-argument icp, as the parameterless constructor does.
		/// When extObj is not null, it then calls Module1.iik with the new pointer and extObj.
		/// Unlike the atDel constructor, this one keeps its own native object and never stores
		/// extObj.
		/// </summary>
		internal unsafe Mesh(mcsMesh* extObj) : base(true)
		{
			bool constructed = false;
			try
			{
				mcsMesh* memory = (mcsMesh*)Module1.ihw((uint)36);
				bool initialized = false;
				mcsMesh* mesh;
				try
				{
					if (memory != null)
					{
						mesh = Module1.icp(memory);
						initialized = true;
					}
					else
					{
						mesh = null;
						initialized = true;
					}
				}
				finally
				{
					if (!initialized)
					{
						Module1.irx((void*)memory);
					}
				}
				this.pUmObj = (void*)mesh;
				// A null extObj is accepted here and leaves the mesh as icp built it.
				if (extObj != null)
				{
					Module1.iik((mcsMesh*)this.pUmObj, extObj);
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same allocation steps, passing the McMesh value to the icp overload that takes it.
		/// </summary>
		internal unsafe Mesh(McMesh extObj) : base(true)
		{
			bool constructed = false;
			try
			{
				mcsMesh* memory = (mcsMesh*)Module1.ihw((uint)36);
				bool initialized = false;
				mcsMesh* mesh;
				try
				{
					if (memory != null)
					{
						mesh = Module1.icp(memory, extObj);
						initialized = true;
					}
					else
					{
						mesh = null;
						initialized = true;
					}
				}
				finally
				{
					if (!initialized)
					{
						Module1.irx((void*)memory);
					}
				}
				this.pUmObj = (void*)mesh;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Passes the sizes to Module1.ico on the existing native mesh and returns its result.
		/// Views read NumRows and NumCols live, so their counts follow the new shape, but a Vertex,
		/// Edge or Face made before the call keeps its stored indices unchecked.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Init(int nRows, int nCols)
		{
			return Module1.ico((mcsMesh*)this.pUmObj, nRows, nCols);
		}

		public unsafe void Clear()
		{
			Module1.icn((mcsMesh*)this.pUmObj);
		}

		/// <summary>
		/// NumRows and NumCols query the native mesh on each call, and the bounds checks below call
		/// them once per comparison.
		/// </summary>
		public unsafe int NumRows
		{
			get
			{
				return Module1.icm((mcsMesh*)this.pUmObj);
			}
		}

		public unsafe int NumCols
		{
			get
			{
				return Module1.icl((mcsMesh*)this.pUmObj);
			}
		}

		public unsafe bool HasVertsData
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.ick((mcsMesh*)this.pUmObj);
			}
		}

		public unsafe bool HasEdgesData
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.icj((mcsMesh*)this.pUmObj);
			}
		}

		public unsafe bool HasFacesData
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.ici((mcsMesh*)this.pUmObj);
			}
		}

		/// <summary>
		/// Checks both indices against the live sizes before reading through icg. For a 3 by 4
		/// mesh, [2,3] is valid, while [3,0] throws ArgumentException rather than
		/// IndexOutOfRangeException.
		/// </summary>
		public unsafe Point3d this[int index, int index2]
		{
			get
			{
				if (index >= 0 && index < this.NumRows && index2 >= 0 && index2 < this.NumCols)
				{
					Point3d result = new Point3d(Module1.icg((mcsMesh*)this.pUmObj, index, index2));
					return result;
				}
				throw new ArgumentException("out of range index");
			}
		}

		public unsafe Point3d this[int index]
		{
			get
			{
				// The bound is Vertices.AllCount, which is rows times columns, so every vertex of
				// the mesh can be reached by a flat index.
				if (index >= 0 && index < this.Vertices.AllCount)
				{
					// The offset (long)index * 24L / 24L equals index, so the pointer moves index
					// McGePoint3d elements past the base that Module1.ich returns; for index 5 it
					// is 5*24/24 = 5.
					Point3d result = new Point3d((McGePoint3d*)Module1.ich((mcsMesh*)this.pUmObj) + (long)index * 24L / 24L);
					return result;
				}
				throw new ArgumentException("out of range index");
			}
		}

		/// <summary>
		/// Each access builds a new view over this mesh with no snapshot, so the sizes it reports
		/// track later Init or Clear calls.
		/// </summary>
		public Mesh.VertsRows Vertices
		{
			get
			{
				return new Mesh.VertsRows(this);
			}
		}

		public Mesh.EdgesData Edges
		{
			get
			{
				return new Mesh.EdgesData(this);
			}
		}

		/// <summary>
		/// Like Vertices and Edges, each call returns a new view that holds only a reference to
		/// this mesh.
		/// </summary>
		public Mesh.FaceRows Faces
		{
			get
			{
				return new Mesh.FaceRows(this);
			}
		}

		public override GeEntityId Type
		{
			get
			{
				return GeEntityId.geMesh;
			}
		}

		/// <summary>
		/// Matches only geMesh, the same value Type returns.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geMesh;
		}

		/// <summary>
		/// Goes through the copy constructor, so the clone gets its own native mesh built by icp
		/// from this mesh's pointer.
		/// </summary>
		public override object Clone()
		{
			return new Mesh(this);
		}

		/// <summary>
		/// Delegates to the two-argument IsOn overload with GeomTol.Global as the tolerance.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsOn(Point3d pnt)
		{
			GeomTol global = GeomTol.Global;
			return this.IsOn(pnt, global);
		}

		/// <summary>
		/// A vertex handle holding only the owning mesh and a row and column. It never checks these
		/// itself, so its indices are only as valid as the indexer or enumerator that built it, and
		/// a handle kept across Init may hold indices outside the new shape.
		/// </summary>
		public class Vertex : IDisposable
		{
			internal Vertex(Mesh own, int row, int col)
			{
				this.owner = own;
				this.currRow = row;
				this.currCol = col;
			}

			~Vertex()
			{
			}

			/// <summary>
			/// Dispose(bool) and the finalizer are empty, so disposing a vertex leaves the mesh
			/// untouched. The same holds for every view and enumerator in this class.
			/// </summary>
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Reads through Module1.icg with the stored row and column, the same call the mesh's
			/// two-index indexer makes.
			/// </summary>
			public unsafe Point3d Coordinate
			{
				get
				{
					Point3d result = new Point3d(Module1.icg((mcsMesh*)this.owner.pUmObj, this.currRow, this.currCol));
					return result;
				}
			}

			/// <summary>
			/// Reads through Module1.icf with the same row and column pair as Coordinate.
			/// </summary>
			public unsafe Vector3d Normal
			{
				get
				{
					Vector3d result = new Vector3d(Module1.icf((mcsMesh*)this.owner.pUmObj, this.currRow, this.currCol));
					return result;
				}
			}

			/// <summary>
			/// Reads and writes a 32-bit int in the native mesh at the address Module1.iyg returns.
			/// The getter reinterprets it as uint before the fxc overload turns it into a Color,
			/// and the setter casts the fxc result back to int, so a write changes the native data
			/// directly.
			/// </summary>
			public unsafe Color Color
			{
				get
				{
					return Module1.fxc((uint)(*(int*)Module1.iyg((mcsMesh*)this.owner.pUmObj, this.currRow, this.currCol)));
				}
				set
				{
					*(int*)Module1.iyg((mcsMesh*)this.owner.pUmObj, this.currRow, this.currCol) = (int)Module1.fxc(value);
				}
			}

			internal Mesh owner;

			internal int currRow;

			internal int currCol;
		}

		/// <summary>
		/// One row of vertices, where currNumb is the row index and Count is NumCols. The indexer
		/// checks only the column and relies on VertsRows to have checked the row.
		/// </summary>
		public class VertsRow : IDisposable, IEnumerable<Mesh.Vertex>
		{
			internal VertsRow(Mesh own, int number)
			{
				this.owner = own;
				this.currNumb = number;
			}

			~VertsRow()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			public Mesh.Vertex this[int index]
			{
				get
				{
					if (index >= 0 && index < this.owner.NumCols)
					{
						return new Mesh.Vertex(this.owner, this.currNumb, index);
					}
					throw new ArgumentException("out of range index");
				}
			}

			public int Count
			{
				get
				{
					return this.owner.NumCols;
				}
			}

			/// <summary>
			/// The generic and non-generic paths build the same VertexEnumerator; GetEnumerator2
			/// backs the explicit IEnumerable.GetEnumerator.
			/// </summary>
			public virtual IEnumerator<Mesh.Vertex> GetEnumerator()
			{
				return new Mesh.VertsRow.VertexEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.VertsRow.VertexEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			internal int currNumb;

			/// <summary>
			/// Starts at -1 so that the first MoveNext lands on column 0. MoveNext compares against
			/// Count read from the mesh each time, so a resize during iteration changes where it
			/// stops. Current builds a new Vertex on every read, so two reads give separate but
			/// equal handles.
			/// </summary>
			internal class VertexEnumerator : IEnumerator<Mesh.Vertex>
			{
				public VertexEnumerator(Mesh.VertsRow own)
				{
					this.owner = own;
					this.position = -1;
				}

				~VertexEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.Vertex(this.owner.owner, this.owner.currNumb, this.position);
					}
				}

				public virtual Mesh.Vertex Current
				{
					get
					{
						return new Mesh.Vertex(this.owner.owner, this.owner.currNumb, this.position);
					}
				}

				internal Mesh.VertsRow owner;

				internal int position;
			}
		}

		/// <summary>
		/// All vertex rows of the mesh. It also carries the whole-mesh vertex purge methods and the
		/// flags for vertex normals and colors.
		/// </summary>
		public class VertsRows : IDisposable, IEnumerable<Mesh.VertsRow>
		{
			internal VertsRows(Mesh own)
			{
				this.owner = own;
			}

			~VertsRows()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Applies the same bounds rule as Mesh's two-index indexer, but returns a Vertex
			/// handle instead of reading the point.
			/// </summary>
			public Mesh.Vertex this[int index, int index2]
			{
				get
				{
					if (index >= 0 && index < this.owner.NumRows && index2 >= 0 && index2 < this.owner.NumCols)
					{
						return new Mesh.Vertex(this.owner, index, index2);
					}
					throw new ArgumentException("out of range index");
				}
			}

			/// <summary>
			/// Checks only the row; the returned VertsRow checks columns on its own indexer.
			/// </summary>
			public Mesh.VertsRow this[int index]
			{
				get
				{
					if (index >= 0 && index < this.owner.NumRows)
					{
						return new Mesh.VertsRow(this.owner, index);
					}
					throw new ArgumentException("out of range index");
				}
			}

			public int Count
			{
				get
				{
					return this.owner.NumRows;
				}
			}

			/// <summary>
			/// Rows times columns, so 3 * 4 = 12; a zero in either dimension gives 0.
			/// </summary>
			public int AllCount
			{
				get
				{
					return this.owner.NumRows * this.owner.NumCols;
				}
			}

			public List<Mesh.Vertex> AllVertices
			{
				get
				{
					int numRows = this.owner.NumRows;
					int numCols = this.owner.NumCols;
					int total = numRows * numCols;
					List<Mesh.Vertex> result;
					// A product of 0 returns null, not an empty list, so callers must check for
					// null.
					if (total == 0)
					{
						result = null;
					}
					else
					{
						// Fills the list row by row; for 2 by 3 the order is
						// (0,0),(0,1),(0,2),(1,0),(1,1),(1,2).
						List<Mesh.Vertex> list = new List<Mesh.Vertex>(total);
						int rowCount = numRows;
						int colCount = numCols;
						int i = 0;
						if (0 < rowCount)
						{
							do
							{
								int j = 0;
								if (0 < colCount)
								{
									do
									{
										list.Add(new Mesh.Vertex(this.owner, i, j));
										j++;
									}
									while (j < colCount);
								}
								i++;
							}
							while (i < rowCount);
						}
						result = list;
					}
					return result;
				}
			}

			/// <summary>
			/// These Purge methods and the two Has flags act on the whole native mesh through one
			/// Module1 call each, not on a single row.
			/// </summary>
			public unsafe void PurgeData()
			{
				Module1.ice((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeNormals()
			{
				Module1.icd((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeColors()
			{
				Module1.icc((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe bool HasVertNormals
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.icb((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasVertColors
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ica((mcsMesh*)this.owner.pUmObj);
				}
			}

			public virtual IEnumerator<Mesh.VertsRow> GetEnumerator()
			{
				return new Mesh.VertsRows.VertsRowEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.VertsRows.VertsRowEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			/// <summary>
			/// Works like VertexEnumerator over rows: it starts at -1, stops when position reaches
			/// NumRows, and builds a new VertsRow per Current read.
			/// </summary>
			internal class VertsRowEnumerator : IEnumerator<Mesh.VertsRow>
			{
				public VertsRowEnumerator(Mesh.VertsRows own)
				{
					this.owner = own;
					this.position = -1;
				}

				~VertsRowEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.VertsRow(this.owner.owner, this.position);
					}
				}

				public virtual Mesh.VertsRow Current
				{
					get
					{
						return new Mesh.VertsRow(this.owner.owner, this.position);
					}
				}

				internal Mesh.VertsRows owner;

				internal int position;
			}
		}

		/// <summary>
		/// An edge handle in which isColumn picks horizontal (false) or vertical (true). As
		/// EdgesRows and EdgesData build them, baseNumber is the vertex row for a horizontal edge
		/// or the vertex column for a vertical one, and number is the position along it. Every
		/// property passes isColumn, baseNumber and number to Module1 in that order.
		/// </summary>
		public class Edge : IDisposable
		{
			internal Edge(Mesh own, int bnum, int num, [MarshalAs(UnmanagedType.U1)] bool isCol)
			{
				this.owner = own;
				this.baseNumber = bnum;
				this.number = num;
				this.isColumn = isCol;
			}

			~Edge()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Reads and writes through the int pointer that ibz returns, so the setter changes the
			/// native mesh directly; GsMarker and Visibility follow the same pattern with iby and
			/// ibx.
			/// </summary>
			public unsafe int LineType
			{
				get
				{
					return *Module1.ibz((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number);
				}
				set
				{
					*Module1.ibz((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number) = value;
				}
			}

			public unsafe int GsMarker
			{
				get
				{
					return *Module1.iby((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number);
				}
				set
				{
					*Module1.iby((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number) = value;
				}
			}

			public unsafe bool Visibility
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return *Module1.ibx((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number);
				}
				[param: MarshalAs(UnmanagedType.U1)]
				set
				{
					*Module1.ibx((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number) = value;
				}
			}

			/// <summary>
			/// Uses the same int and uint conversion through fxc as Vertex.Color, at the address
			/// iyf returns.
			/// </summary>
			public unsafe Color Color
			{
				get
				{
					return Module1.fxc((uint)(*(int*)Module1.iyf((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number)));
				}
				set
				{
					*(int*)Module1.iyf((mcsMesh*)this.owner.pUmObj, this.isColumn, this.baseNumber, this.number) = (int)Module1.fxc(value);
				}
			}

			internal Mesh owner;

			internal int baseNumber;

			internal int number;

			internal bool isColumn;
		}

		/// <summary>
		/// A run of edges along one vertex row (isColumn false) or one vertex column (isColumn
		/// true), where currNumb is that row or column.
		/// </summary>
		public class EdgeRow : IDisposable, IEnumerable<Mesh.Edge>
		{
			internal EdgeRow(Mesh own, int number, [MarshalAs(UnmanagedType.U1)] bool isCol)
			{
				this.owner = own;
				this.currNumb = number;
				this.isColumn = isCol;
			}

			~EdgeRow()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			public Mesh.Edge this[int index]
			{
				get
				{
					if (index >= 0)
					{
						int count;
						// A row of C vertices has C - 1 edges, and a column of R vertices has R -
						// 1. For 3 by 4, a horizontal run holds 3 edges and a vertical one 2; a
						// one-vertex run has 0, so every index throws.
						if (this.isColumn)
						{
							count = this.owner.NumRows - 1;
						}
						else
						{
							count = this.owner.NumCols - 1;
						}
						if (index < count)
						{
							return new Mesh.Edge(this.owner, this.currNumb, index, this.isColumn);
						}
					}
					throw new ArgumentException("out of range index");
				}
			}

			/// <summary>
			/// Not clamped, so with zero rows or columns the result is -1. The enumerator then
			/// yields nothing, because MoveNext tests 0 &lt; -1.
			/// </summary>
			public int Count
			{
				get
				{
					int result;
					if (this.isColumn)
					{
						result = this.owner.NumRows - 1;
					}
					else
					{
						result = this.owner.NumCols - 1;
					}
					return result;
				}
			}

			public virtual IEnumerator<Mesh.Edge> GetEnumerator()
			{
				return new Mesh.EdgeRow.EdgesEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.EdgeRow.EdgesEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			internal int currNumb;

			internal bool isColumn;

			/// <summary>
			/// Walks positions 0 to Count - 1 along one run and builds a new Edge for each Current
			/// read, with the run's number and direction.
			/// </summary>
			internal class EdgesEnumerator : IEnumerator<Mesh.Edge>
			{
				public EdgesEnumerator(Mesh.EdgeRow own)
				{
					this.owner = own;
					this.position = -1;
				}

				~EdgesEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.Edge(this.owner.owner, this.owner.currNumb, this.position, this.owner.isColumn);
					}
				}

				public virtual Mesh.Edge Current
				{
					get
					{
						return new Mesh.Edge(this.owner.owner, this.owner.currNumb, this.position, this.owner.isColumn);
					}
				}

				internal Mesh.EdgeRow owner;

				internal int position;
			}
		}

		/// <summary>
		/// All horizontal edges (asColumnArray false) or all vertical ones (true), grouped by the
		/// vertex row or column they run along.
		/// </summary>
		public class EdgesRows : IDisposable, IEnumerable<Mesh.EdgeRow>
		{
			internal EdgesRows(Mesh own, [MarshalAs(UnmanagedType.U1)] bool asColumnArray)
			{
				this.owner = own;
				this.isColumnArray = asColumnArray;
			}

			~EdgesRows()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Number of runs times edges per run, clamped at 0. For 3 by 4 this gives 3 * 3 = 9
			/// horizontal and 4 * 2 = 8 vertical; with 0 rows the vertical count is 4 * -1 = -4,
			/// returned as 0.
			/// </summary>
			public int AllCount
			{
				get
				{
					int count;
					if (this.isColumnArray)
					{
						int edgesPerColumn = this.owner.NumRows - 1;
						count = this.owner.NumCols * edgesPerColumn;
					}
					else
					{
						int edgesPerRow = this.owner.NumCols - 1;
						count = this.owner.NumRows * edgesPerRow;
					}
					int result;
					if (count >= 0)
					{
						result = count;
					}
					else
					{
						result = 0;
					}
					return result;
				}
			}

			public List<Mesh.Edge> AllEdges
			{
				get
				{
					List<Mesh.Edge> result;
					// Returns null only when there are no runs. Runs of a single vertex pass this
					// test but add no edges, so the result is an empty list.
					if (this.Count == 0)
					{
						result = null;
					}
					else
					{
						// The capacity is the run count, not the edge count, and the list grows as
						// needed. Edges are added run by run, each from position 0 upward.
						List<Mesh.Edge> list = new List<Mesh.Edge>(this.Count);
						int rowCount;
						if (this.isColumnArray)
						{
							rowCount = this.owner.NumCols;
						}
						else
						{
							rowCount = this.owner.NumRows;
						}
						int edgesPerRow;
						if (this.isColumnArray)
						{
							edgesPerRow = this.owner.NumRows - 1;
						}
						else
						{
							edgesPerRow = this.owner.NumCols - 1;
						}
						int i = 0;
						if (0 < rowCount)
						{
							do
							{
								int j = 0;
								if (0 < edgesPerRow)
								{
									do
									{
										list.Add(new Mesh.Edge(this.owner, i, j, this.isColumnArray));
										j++;
									}
									while (j < edgesPerRow);
								}
								i++;
							}
							while (i < rowCount);
						}
						result = list;
					}
					return result;
				}
			}

			/// <summary>
			/// Counts runs: NumCols for vertical edges, one per vertex column, and NumRows for
			/// horizontal ones, one per vertex row.
			/// </summary>
			public int Count
			{
				get
				{
					int result;
					if (this.isColumnArray)
					{
						result = this.owner.NumCols;
					}
					else
					{
						result = this.owner.NumRows;
					}
					return result;
				}
			}

			/// <summary>
			/// The first index picks the run and is checked against Count; the second is checked
			/// against the number of edges in that run.
			/// </summary>
			public Mesh.Edge this[int index, int index2]
			{
				get
				{
					if (this.isColumnArray)
					{
						if (index < 0 || index >= this.Count || index2 < 0 || index2 >= this.owner.NumRows - 1)
						{
							throw new ArgumentException("out of range index");
						}
					}
					else if (index < 0 || index >= this.Count || index2 < 0 || index2 >= this.owner.NumCols - 1)
					{
						throw new ArgumentException("out of range index");
					}
					return new Mesh.Edge(this.owner, index, index2, this.isColumnArray);
				}
			}

			public Mesh.EdgeRow this[int index]
			{
				get
				{
					if (index >= 0 && index < this.Count)
					{
						return new Mesh.EdgeRow(this.owner, index, this.isColumnArray);
					}
					throw new ArgumentException("out of range index");
				}
			}

			public virtual IEnumerator<Mesh.EdgeRow> GetEnumerator()
			{
				return new Mesh.EdgesRows.CollectionEdgesEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.EdgesRows.CollectionEdgesEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			internal bool isColumnArray;

			/// <summary>
			/// Enumerates runs from 0 to Count - 1 and builds a new EdgeRow for each Current read,
			/// passing on the direction flag.
			/// </summary>
			internal class CollectionEdgesEnumerator : IEnumerator<Mesh.EdgeRow>
			{
				public CollectionEdgesEnumerator(Mesh.EdgesRows own)
				{
					this.owner = own;
					this.position = -1;
				}

				~CollectionEdgesEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.EdgeRow(this.owner.owner, this.position, this.owner.isColumnArray);
					}
				}

				public virtual Mesh.EdgeRow Current
				{
					get
					{
						return new Mesh.EdgeRow(this.owner.owner, this.position, this.owner.isColumnArray);
					}
				}

				internal Mesh.EdgesRows owner;

				internal int position;
			}
		}

		/// <summary>
		/// The entry point from Mesh.Edges. It gives totals and lists for both directions together,
		/// whole-mesh purge methods and flags, and the Horizontal and Vertical views.
		/// </summary>
		public class EdgesData : IDisposable
		{
			internal EdgesData(Mesh own)
			{
				this.owner = own;
			}

			~EdgesData()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Horizontal R*(C-1) plus vertical C*(R-1), clamped at 0. A 3 by 4 mesh gives 9 + 8 =
			/// 17, 0 by 4 gives 0 + -4, returned as 0, and 1 by 1 gives 0 + 0.
			/// </summary>
			public int Count
			{
				get
				{
					int numCols = this.owner.NumCols;
					int edgesPerRow = numCols - 1;
					int numRows = this.owner.NumRows;
					int horizontalCount = numRows * edgesPerRow;
					int edgesPerColumn = this.owner.NumRows - 1;
					int verticalCount = this.owner.NumCols * edgesPerColumn;
					int total = verticalCount + horizontalCount;
					int result;
					if (total >= 0)
					{
						result = total;
					}
					else
					{
						result = 0;
					}
					return result;
				}
			}

			public List<Mesh.Edge> Edges
			{
				get
				{
					List<Mesh.Edge> result;
					// Null when Count is 0, which includes a 1 by 1 mesh.
					if (this.Count == 0)
					{
						result = null;
					}
					else
					{
						List<Mesh.Edge> list = new List<Mesh.Edge>(this.Count);
						int i = 0;
						// The outer loop runs exactly twice. Pass i = 0 lists horizontal edges row
						// by row with isCol false; pass i = 1 lists vertical edges column by
						// column with isCol true. For 3 by 4, the first 9 entries are horizontal
						// and the last 8 vertical.
						do
						{
							int rowCount;
							if (i != 0)
							{
								rowCount = this.owner.NumCols;
							}
							else
							{
								rowCount = this.owner.NumRows;
							}
							int edgesPerRow;
							if (i != 0)
							{
								edgesPerRow = this.owner.NumRows - 1;
							}
							else
							{
								edgesPerRow = this.owner.NumCols - 1;
							}
							int j = 0;
							if (0 < rowCount)
							{
								do
								{
									int k = 0;
									if (0 < edgesPerRow)
									{
										do
										{
											bool isCol;
											if (i == 0)
											{
												isCol = false;
											}
											else
											{
												isCol = true;
											}
											list.Add(new Mesh.Edge(this.owner, j, k, isCol));
											k++;
										}
										while (k < edgesPerRow);
									}
									j++;
								}
								while (j < rowCount);
							}
							i++;
						}
						while (i < 2);
						result = list;
					}
					return result;
				}
			}

			/// <summary>
			/// Each Purge and Has member of this class calls one Module1 function on the whole
			/// native mesh.
			/// </summary>
			public unsafe void PurgeEdgeLinetypes()
			{
				Module1.ibw((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeEdgeVisibilities()
			{
				Module1.ibv((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeEdgeGsMarkers()
			{
				Module1.ibu((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeEdgeColors()
			{
				Module1.ibt((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeEdgesData()
			{
				Module1.ibs((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe bool HasEdgeLinetypes
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibr((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasEdgeVisibilities
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibq((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasEdgeGsMarkers
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibp((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasEdgeColors
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibo((mcsMesh*)this.owner.pUmObj);
				}
			}

			/// <summary>
			/// Builds a fresh view on each call; Horizontal passes false and Vertical passes true
			/// as the column flag.
			/// </summary>
			public Mesh.EdgesRows Horizontal
			{
				get
				{
					return new Mesh.EdgesRows(this.owner, false);
				}
			}

			public Mesh.EdgesRows Vertical
			{
				get
				{
					return new Mesh.EdgesRows(this.owner, true);
				}
			}

			internal Mesh owner;
		}

		/// <summary>
		/// A face handle at row and col in the (R-1) by (C-1) face grid. Like Vertex, it stores
		/// only indices and checks none of them.
		/// </summary>
		public class Face : IDisposable
		{
			internal Face(Mesh own, int rw, int cl)
			{
				this.owner = own;
				this.row = rw;
				this.col = cl;
			}

			~Face()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Reads the face normal through Module1.ibn with the stored row and column.
			/// </summary>
			public unsafe Vector3d Normal
			{
				get
				{
					Vector3d result = new Vector3d(Module1.ibn((mcsMesh*)this.owner.pUmObj, this.row, this.col));
					return result;
				}
			}

			/// <summary>
			/// Reads and writes through the int pointer that ibm returns, so the setter changes the
			/// native mesh directly; Visibility works the same way with ibl.
			/// </summary>
			public unsafe int GsMarker
			{
				get
				{
					return *Module1.ibm((mcsMesh*)this.owner.pUmObj, this.row, this.col);
				}
				set
				{
					*Module1.ibm((mcsMesh*)this.owner.pUmObj, this.row, this.col) = value;
				}
			}

			public unsafe bool Visibility
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return *Module1.ibl((mcsMesh*)this.owner.pUmObj, this.row, this.col);
				}
				[param: MarshalAs(UnmanagedType.U1)]
				set
				{
					*Module1.ibl((mcsMesh*)this.owner.pUmObj, this.row, this.col) = value;
				}
			}

			/// <summary>
			/// One byte per face, read and written through the pointer that ibk returns.
			/// </summary>
			public unsafe byte Transparency
			{
				get
				{
					return *Module1.ibk((mcsMesh*)this.owner.pUmObj, this.row, this.col);
				}
				set
				{
					*Module1.ibk((mcsMesh*)this.owner.pUmObj, this.row, this.col) = value;
				}
			}

			/// <summary>
			/// Uses the same int and uint conversion through fxc as the other Color properties, at
			/// the address iye returns.
			/// </summary>
			public unsafe Color Color
			{
				get
				{
					return Module1.fxc((uint)(*(int*)Module1.iye((mcsMesh*)this.owner.pUmObj, this.row, this.col)));
				}
				set
				{
					*(int*)Module1.iye((mcsMesh*)this.owner.pUmObj, this.row, this.col) = (int)Module1.fxc(value);
				}
			}

			internal Mesh owner;

			internal int row;

			internal int col;
		}

		public class FaceRow : IDisposable, IEnumerable<Mesh.Face>
		{
			internal FaceRow(Mesh own, int number)
			{
				this.owner = own;
				this.currNumb = number;
			}

			~FaceRow()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// One face fewer than the vertex columns, and not clamped: 4 columns give 3 faces, and
			/// 0 columns give -1.
			/// </summary>
			public int Count
			{
				get
				{
					int numCols = this.owner.NumCols;
					int result = numCols - 1;
					return result;
				}
			}

			/// <summary>
			/// Checks only the column against Count and relies on FaceRows to have checked the row.
			/// </summary>
			public Mesh.Face this[int index]
			{
				get
				{
					if (index >= 0 && index < this.Count)
					{
						return new Mesh.Face(this.owner, this.currNumb, index);
					}
					throw new ArgumentException("out of range index");
				}
			}

			public virtual IEnumerator<Mesh.Face> GetEnumerator()
			{
				return new Mesh.FaceRow.MeshFaceEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.FaceRow.MeshFaceEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			internal int currNumb;

			/// <summary>
			/// Walks face columns 0 to Count - 1 in one face row and builds a new Face for each
			/// Current read.
			/// </summary>
			internal class MeshFaceEnumerator : IEnumerator<Mesh.Face>
			{
				public MeshFaceEnumerator(Mesh.FaceRow own)
				{
					this.owner = own;
					this.position = -1;
				}

				~MeshFaceEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.Face(this.owner.owner, this.owner.currNumb, this.position);
					}
				}

				public virtual Mesh.Face Current
				{
					get
					{
						return new Mesh.Face(this.owner.owner, this.owner.currNumb, this.position);
					}
				}

				internal Mesh.FaceRow owner;

				internal int position;
			}
		}

		public class FaceRows : IDisposable, IEnumerable<Mesh.FaceRow>
		{
			internal FaceRows(Mesh own)
			{
				this.owner = own;
			}

			~FaceRows()
			{
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			public int Count
			{
				get
				{
					int numRows = this.owner.NumRows;
					// Face rows sit between vertex rows, so there are NumRows - 1 of them; with
					// zero rows the count is -1.
					int result = numRows - 1;
					return result;
				}
			}

			public List<Mesh.Face> Faces
			{
				get
				{
					List<Mesh.Face> result;
					// A count of 0 or less returns null; a one-row or zero-row mesh therefore
					// gets null.
					if (this.Count <= 0)
					{
						result = null;
					}
					else
					{
						// The capacity is Count, the number of face rows, and the list grows past
						// it. Faces are added row by row, so for 3 by 4 the order is
						// (0,0),(0,1),(0,2),(1,0),(1,1),(1,2). When there are several rows but one
						// or zero columns, the result is an empty list rather than null.
						List<Mesh.Face> list = new List<Mesh.Face>(this.Count);
						int numRows = this.owner.NumRows - 1;
						int numCols = this.owner.NumCols - 1;
						int i = 0;
						if (0 < numRows)
						{
							do
							{
								int j = 0;
								if (0 < numCols)
								{
									do
									{
										list.Add(new Mesh.Face(this.owner, i, j));
										j++;
									}
									while (j < numCols);
								}
								i++;
							}
							while (i < numRows);
						}
						result = list;
					}
					return result;
				}
			}

			/// <summary>
			/// Checks both indices against the face grid. For 3 by 4, [1,2] is the last valid face
			/// and [2,0] throws.
			/// </summary>
			public Mesh.Face this[int index, int index2]
			{
				get
				{
					if (index >= 0 && index < this.owner.NumRows - 1 && index2 >= 0 && index2 < this.owner.NumCols - 1)
					{
						return new Mesh.Face(this.owner, index, index2);
					}
					throw new ArgumentException("out of range index");
				}
			}

			public Mesh.FaceRow this[int index]
			{
				get
				{
					// Uses Count, so a mesh with one row or none rejects every index.
					if (index >= 0 && index < this.Count)
					{
						return new Mesh.FaceRow(this.owner, index);
					}
					throw new ArgumentException("out of range index");
				}
			}

			/// <summary>
			/// These Has flags and the Purge methods below each call one Module1 function on the
			/// whole native mesh.
			/// </summary>
			public unsafe bool HasFaceNormals
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibj((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasFaceVisibilities
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibi((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasFaceTransparencies
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibh((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasFaceGsMarkers
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibg((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe bool HasFaceColors
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get
				{
					return Module1.ibf((mcsMesh*)this.owner.pUmObj);
				}
			}

			public unsafe void PurgeFaceNormals()
			{
				Module1.ibe((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeFaceVisibilities()
			{
				Module1.ibd((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeFaceTransparencies()
			{
				Module1.ibc((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeFaceGsMarkers()
			{
				Module1.ibu((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeFaceColors()
			{
				Module1.ibb((mcsMesh*)this.owner.pUmObj);
			}

			public unsafe void PurgeFacesData()
			{
				Module1.iba((mcsMesh*)this.owner.pUmObj);
			}

			public virtual IEnumerator<Mesh.FaceRow> GetEnumerator()
			{
				return new Mesh.FaceRows.FacesEnumerator(this);
			}

			public virtual IEnumerator GetEnumerator2()
			{
				return new Mesh.FaceRows.FacesEnumerator(this);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator2();
			}

			internal Mesh owner;

			/// <summary>
			/// Walks face rows up to Count. When Count is 0 or -1, the first MoveNext already
			/// returns false.
			/// </summary>
			internal class FacesEnumerator : IEnumerator<Mesh.FaceRow>
			{
				public FacesEnumerator(Mesh.FaceRows own)
				{
					this.owner = own;
					this.position = -1;
				}

				~FacesEnumerator()
				{
				}

				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
				{
				}

				public void Dispose()
				{
					this.Dispose(true);
					GC.SuppressFinalize(this);
				}

				[return: MarshalAs(UnmanagedType.U1)]
				public virtual bool MoveNext()
				{
					this.position++;
					return this.position < this.owner.Count;
				}

				public virtual void Reset()
				{
					this.position = -1;
				}

				object IEnumerator.Current
				{
					get
					{
						return new Mesh.FaceRow(this.owner.owner, this.position);
					}
				}

				public virtual Mesh.FaceRow Current
				{
					get
					{
						return new Mesh.FaceRow(this.owner.owner, this.position);
					}
				}

				internal Mesh.FaceRows owner;

				internal int position;
			}
		}
	}
}
