/*
 * Presents a native mesh, held as the pointer m_pUmObj, as a managed grid: NumRows by NumCols
 * vertices, NumRows*(NumCols-1) row edges, NumCols*(NumRows-1) column edges and
 * (NumRows-1)*(NumCols-1) faces. The nested Vertex, Edge and Face wrappers, and the row,
 * collection and enumerator types that create them, keep only the owning Mesh and integer indices.
 * Their properties therefore read and write through native accessors, and bounds are re-read from
 * NumRows and NumCols on each check. Constructors build, copy or wrap a native mesh, and the Mesh
 * members forward sizing, shell setup, serialization, transforms and comparison to native
 * routines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    [System.Serializable]
    public partial class Mesh : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        /// <summary>
        /// Lightweight handle on one vertex of the owning mesh, identified by row and column. It
        /// holds no copy of the vertex data, and each property call asks the native mesh again, so
        /// values seen through an older handle follow later changes to the mesh. The handle does no
        /// bounds check itself, so callers obtain it through the range-checked indexers or the
        /// enumerators.
        /// </summary>
        public class Vertex : IDisposable
        {
            internal Mesh owner;
            /// <summary>
            /// Row and column of the vertex inside the owner's NumRows by NumCols grid; both stay
            /// fixed for the life of the handle.
            /// </summary>
            internal int currRow;
            internal int currCol;

            /// <summary>
            /// Internal, so only the mesh views build handles; the row and column are stored as
            /// given, and the caller that picks them does the range check.
            /// </summary>
            internal Vertex(Mesh own, int row, int col)
            {
                owner = own;
                currRow = row;
                currCol = col;
            }

            /// <summary>
            /// Two-path dispose: true means an explicit Dispose call and false any other caller.
            /// Both release helpers have empty bodies, so disposing a handle leaves the owning mesh
            /// and its native data untouched.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            /// <summary>
            /// Runs the managed release path and then removes the object from finalization; the
            /// handle's fields are only a Mesh reference and two ints, so it owns nothing native.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            /// <summary>
            /// Read-only position of the vertex, built as a new Point3d from the native coordinate
            /// accessor for this row and column.
            /// </summary>
            public unsafe Point3d Coordinate
            {
                get
                {
                    Point3d result = new Point3d(m_mcsCoordinatesGet((mcsMesh*)owner.m_pUmObj, currRow, currCol));
                    // Keeps this handle reachable until the native call has returned, and through
                    // its owner field the Mesh as well, so the garbage collector cannot treat the
                    // mesh as dead while its pointer is in use.
                    GC.KeepAlive(this);
                    return result;
                }
            }

            /// <summary>
            /// Read-only vertex normal, built as a new Vector3d from the native normal accessor for
            /// the same row and column.
            /// </summary>
            public unsafe Vector3d Normal
            {
                get
                {
                    Vector3d result = new Vector3d(m_mcsNormalGet((mcsMesh*)owner.m_pUmObj, currRow, currCol));
                    GC.KeepAlive(this);
                    return result;
                }
            }

            /// <summary>
            /// Vertex colour kept in native storage; the getter and the setter both go through the
            /// address returned by the same colour accessor, so they act on one storage slot.
            /// </summary>
            public unsafe Color Color
            {
                get
                {
                    // Dereferences the returned address and turns the native value into a Color
                    // through BimCvt.convert.
                    Color result = BimCvt.convert(*m_mcsColorGet((mcsMesh*)owner.m_pUmObj, currRow, currCol));
                    GC.KeepAlive(this);
                    return result;
                }
                // Converts the Color back through BimCvt.convert, casts it to int and stores those
                // four bytes at the accessor's address, which changes the mesh in place.
                set
                {
                    *((int*)m_mcsColorGet((mcsMesh*)owner.m_pUmObj, currRow, currCol)) = (int)BimCvt.convert(value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// View of one vertex row of the mesh, chosen by currNumb; it indexes and enumerates the
        /// NumCols vertices of that row as new Vertex handles.
        /// </summary>
        public class VertsRow : IDisposable, IEnumerable<Vertex>
        {
            /// <summary>
            /// Forward-only cursor over the row's columns. Count is re-read on each MoveNext, so
            /// the walk stops at whatever column count the mesh has at that moment.
            /// </summary>
            internal class VertexEnumerator : IEnumerator<Vertex>
            {
                internal VertsRow owner;
                internal int position;

                public VertexEnumerator(VertsRow own)
                {
                    owner = own;
                    // Starts before the first element, as the enumerator contract requires; the
                    // first MoveNext moves to column 0.
                    position = -1;
                }

                /// <summary>
                /// Advances and then compares with the row's Count. With NumCols at 3 it returns
                /// true for positions 0, 1 and 2 and false once position reaches 3. The U1
                /// attribute marshals the bool as one byte.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                /// <summary>
                /// Non-generic form; it builds the same kind of handle as the typed Current below.
                /// </summary>
                object IEnumerator.Current
                {
                    get
                    {
                        VertsRow row = owner;
                        // A new Vertex is made on each read, so two reads at the same position
                        // give equal indices but different objects.
                        return new Vertex(row.owner, row.currNumb, position);
                    }
                }

                /// <summary>
                /// Typed Current; the row number comes from the owning VertsRow and the column from
                /// position.
                /// </summary>
                public virtual Vertex Current
                {
                    get
                    {
                        VertsRow row = owner;
                        return new Vertex(row.owner, row.currNumb, position);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;
            /// <summary>
            /// Row index inside the mesh. The row view does not check it against NumRows, so it
            /// depends on VertsRows and its enumerator to supply one in range.
            /// </summary>
            internal int currNumb;

            internal VertsRow(Mesh own, int number)
            {
                owner = own;
                currNumb = number;
            }

            /// <summary>
            /// Returns a handle for column index of this row.
            /// </summary>
            public Vertex this[int index]
            {
                get
                {
                    // Accepts 0 through NumCols-1. For a 4-column mesh, index 4 or -1 raises
                    // ArgumentException rather than ArgumentOutOfRangeException.
                    if (index >= 0 && index < owner.NumCols)
                    {
                        return new Vertex(owner, currNumb, index);
                    }
                    
                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Number of vertices in a row, equal to the mesh's column count and read live.
            /// </summary>
            public int Count
            {
                get { return owner.NumCols; }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            /// <summary>
            /// Typed enumerator used by foreach; each call starts a new cursor at position -1.
            /// </summary>
            public virtual IEnumerator<Vertex> GetEnumerator()
            {
                return new VertexEnumerator(this);
            }

            /// <summary>
            /// Public non-generic enumerator that returns the same cursor type as GetEnumerator;
            /// the explicit interface member below calls it.
            /// </summary>
            public virtual IEnumerator GetEnumerator2()
            {
                return new VertexEnumerator(this);
            }

            /// <summary>
            /// Routes the non-generic interface through GetEnumerator2, so an override of
            /// GetEnumerator2 also changes what non-generic callers receive.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// Collection view of all vertex rows, offering row and two-index lookups, a flat list of
        /// vertices and the native checks and purges for vertex data, normals and colours. It keeps
        /// only the owning mesh, so its counts follow the mesh when the mesh is resized.
        /// </summary>
        public class VertsRows : IDisposable, IEnumerable<VertsRow>
        {
            /// <summary>
            /// Cursor over the rows; it hands out a new VertsRow for each position and stops when
            /// position reaches NumRows.
            /// </summary>
            internal class VertsRowEnumerator : IEnumerator<VertsRow>
            {
                internal VertsRows owner;
                internal int position;

                public VertsRowEnumerator(VertsRows own)
                {
                    owner = own;
                    position = -1;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        // owner.owner is the Mesh behind this collection; the row view receives
                        // that mesh and the current position as its row number.
                        return new VertsRow(owner.owner, position);
                    }
                }

                public virtual VertsRow Current
                {
                    get
                    {
                        return new VertsRow(owner.owner, position);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;

            internal VertsRows(Mesh own)
            {
                owner = own;
            }

            /// <summary>
            /// Direct vertex lookup by row and then column, checked against both dimensions. For a
            /// 3 by 4 mesh, [2,3] is valid, while [3,0] or [0,4] throws ArgumentException.
            /// </summary>
            public Vertex this[int index, int index2]
            {
                get
                {
                    if (index >= 0 && index < owner.NumRows && index2 >= 0 && index2 < owner.NumCols)
                    {
                        return new Vertex(owner, index, index2);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Row lookup checked against NumRows; the returned VertsRow then checks column indices
            /// itself.
            /// </summary>
            public VertsRow this[int index]
            {
                get
                {
                    if (index >= 0 && index < owner.NumRows)
                    {
                        return new VertsRow(owner, index);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Number of vertex rows, read from the mesh on each call.
            /// </summary>
            public int Count
            {
                get { return owner.NumRows; }
            }

            /// <summary>
            /// Total vertex count as NumRows*NumCols, for example 12 for a 3 by 4 mesh; AllVertices
            /// produces a list of this length.
            /// </summary>
            public int AllCount
            {
                get { return owner.NumRows * owner.NumCols; }
            }

            /// <summary>
            /// Flattens the grid into one list in row-major order. For 2 rows and 3 columns the
            /// handles are (0,0), (0,1), (0,2), (1,0), (1,1) and (1,2).
            /// </summary>
            public unsafe List<Vertex> AllVertices
            {
                get
                {
                    int col, row, cols, rows;
                    int total = owner.NumCols * owner.NumRows;
                    List<Vertex> vertices;
                    // An empty grid yields null rather than an empty list, so callers must test
                    // for null; a mesh with 0 rows or 0 columns lands here.
                    if (total == 0)
                    {
                        vertices = null;
                    }
                    else
                    {
                        // Capacity is set to the vertex count computed above, which is the number
                        // of handles the loops add.
                        List<Vertex> list = new List<Vertex>(total);
                        rows = owner.NumRows;
                        cols = owner.NumCols;
                        row = 0;
                        // These guards keep each do-while body from running when the row or column
                        // count is zero or less.
                        if (0 < rows)
                        {
                            do
                            {
                                col = 0;
                                if (0 < cols)
                                {
                                    do
                                    {
                                        list.Add(new Vertex(owner, row, col));
                                        col = col + 1;
                                    }
                                    while (col < cols);
                                }
                                row = row + 1;
                            }
                            while (row < rows);
                        }
                        vertices = list;
                    }
                    return vertices;
                }
            }

            /// <summary>
            /// Forwards to the native vertex-data purge for the whole owning mesh, not for a single
            /// row. Existing Vertex handles stay usable as managed objects because they hold only
            /// indices.
            /// </summary>
            public unsafe void PurgeData()
            {
                m_mcsVertDataPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Native purge of vertex normals for the whole mesh; HasVertNormals reads the matching
            /// native check.
            /// </summary>
            public unsafe void PurgeNormals()
            {
                m_mcsVertNormalsPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Native purge of vertex colours for the whole mesh; HasVertColors reads the matching
            /// native check.
            /// </summary>
            public unsafe void PurgeColors()
            {
                m_mcsVertColorsPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// The native mesh answers this on every read, so the result reflects purges and
            /// re-initialization without any managed caching.
            /// </summary>
            public unsafe bool HasVertNormals
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasVertNormals = m_mcsVertNormalsCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasVertNormals;
                }
            }

            public unsafe bool HasVertColors
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasVertColors = m_mcsVertColorsCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasVertColors;
                }
            }

            /// <summary>
            /// Same dispose pattern as the other views; nothing native is released, because the
            /// collection holds only its owner reference.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            /// <summary>
            /// Enumerates rows as VertsRow views; iterate each row in turn to reach its vertices.
            /// </summary>
            public virtual IEnumerator<VertsRow> GetEnumerator()
            {
                return new VertsRowEnumerator(this);
            }

            public virtual IEnumerator GetEnumerator2()
            {
                return new VertsRowEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// Handle on one mesh edge, named by a family flag, a line number and a position along that
        /// line. Row edges (isColumn false) have NumRows lines of NumCols-1 edges each, and column
        /// edges (isColumn true) have NumCols lines of NumRows-1 edges each. Like Vertex, it stores
        /// no edge data and does no bounds check itself.
        /// </summary>
        public class Edge : IDisposable
        {
            internal Mesh owner;
            /// <summary>
            /// Line number: a row index for row edges or a column index for column edges.
            /// </summary>
            internal int baseNumber;
            /// <summary>
            /// Position along the line, from 0 to one less than the number of edges on that line.
            /// </summary>
            internal int number;
            /// <summary>
            /// Selects the column-edge family when true and the row-edge family when false; every
            /// native edge accessor receives it as its first index argument.
            /// </summary>
            internal bool isColumn;

            /// <summary>
            /// Stores the three indices unchanged; EdgeRow, EdgesRows and EdgesData choose them
            /// within range before calling.
            /// </summary>
            internal Edge(Mesh own, int bnum, int num, [MarshalAs(UnmanagedType.U1)] bool isCol)
            {
                owner = own;
                baseNumber = bnum;
                number = num;
                isColumn = isCol;
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            /// <summary>
            /// Native line type value for this edge, read and written as a plain int through the
            /// accessor's address.
            /// </summary>
            public unsafe int LineType
            {
                get
                {
                    // The accessor takes the mesh, the family flag, the line number and the
                    // position, in that order, and returns an address that the getter reads and
                    // the setter writes.
                    int lineType = *(m_mcsEdgeLineTypeGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number));
                    GC.KeepAlive(this);
                    return lineType;
                }
                // Stores the int at that same address, so the edge's line type changes in the
                // native mesh straight away.
                set
                {
                    *(m_mcsEdgeLineTypeGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number)) = value;
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Native GsMarker int for this edge, read and written in place through the marker
            /// accessor's address.
            /// </summary>
            public unsafe int GsMarker
            {
                get
                {
                    int gsMarker = *(m_mcsEdgeGsMarkerGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number));
                    GC.KeepAlive(this);
                    return gsMarker;
                }
                set
                {
                    *(m_mcsEdgeGsMarkerGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number)) = value;
                    GC.KeepAlive(this);
                }
            }

            public unsafe bool Visibility
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Reads only the first byte at the address and treats any nonzero byte as
                    // visible.
                    bool visible = *((byte*)m_mcsEdgeVisibilityGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number)) != 0;
                    GC.KeepAlive(this);
                    return visible;
                }
                // Writes the bool through the same address; the U1 attribute marks the parameter
                // as a one-byte bool.
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *(m_mcsEdgeVisibilityGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number)) = value;
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Edge colour, converted with BimCvt.convert on read and written back as an int on
            /// set, in the same way as Vertex.Color.
            /// </summary>
            public unsafe Color Color
            {
                get
                {
                    Color result = BimCvt.convert(*m_mcsEdgeColorGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number));
                    GC.KeepAlive(this);
                    return result;
                }
                set
                {
                    *((int*)m_mcsEdgeColorGet((mcsMesh*)owner.m_pUmObj, isColumn, baseNumber, number)) = (int)BimCvt.convert(value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// One line of edges from one family: a row of row edges when isColumn is false, or a
        /// column of column edges when it is true. It indexes and enumerates Edge handles that
        /// carry its line number and family.
        /// </summary>
        public class EdgeRow : IDisposable, IEnumerable<Edge>
        {
            internal class EdgesEnumerator : IEnumerator<Edge>
            {
                internal EdgeRow owner;
                internal int position;

                public EdgesEnumerator(EdgeRow own)
                {
                    owner = own;
                    position = -1;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    // Stops at Count, which depends on the family: NumCols-1 for a row line and
                    // NumRows-1 for a column line.
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        EdgeRow row = owner;
                        // The line number comes from currNumb and the family from isColumn, so
                        // every edge handed out belongs to this line.
                        return new Edge(row.owner, row.currNumb, position, row.isColumn);
                    }
                }

                public virtual Edge Current
                {
                    get
                    {
                        EdgeRow row = owner;
                        return new Edge(row.owner, row.currNumb, position, row.isColumn);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;
            /// <summary>
            /// Line number within the family; EdgesRows checks it before building the view.
            /// </summary>
            internal int currNumb;
            internal bool isColumn;

            internal EdgeRow(Mesh own, int number, [MarshalAs(UnmanagedType.U1)] bool isCol)
            {
                owner = own;
                currNumb = number;
                isColumn = isCol;
            }

            /// <summary>
            /// Positions run from 0 to one below the line length; a negative index goes straight to
            /// the exception.
            /// </summary>
            public Edge this[int index]
            {
                get
                {
                    if (index >= 0)
                    {
                        int limit;
                        // A column line spans NumRows vertices and so holds NumRows-1 edges, while
                        // a row line holds NumCols-1. For a 3 by 4 mesh, a row line accepts 0 to 2
                        // and a column line accepts 0 to 1.
                        if (isColumn)
                        {
                            limit = owner.NumRows - 1;
                        }
                        else
                        {
                            limit = owner.NumCols - 1;
                        }
                        if (index < limit)
                        {
                            return new Edge(owner, currNumb, index, isColumn);
                        }
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Edge count along this line, using the same family rule as the indexer. A row line
            /// gives 0 for a mesh with one column and -1 for a mesh with no columns, and in both
            /// cases the enumerator stops at once.
            /// </summary>
            public int Count
            {
                get
                {
                    int count;
                    if (isColumn)
                    {
                        count = owner.NumRows - 1;
                    }
                    else
                    {
                        count = owner.NumCols - 1;
                    }
                    return count;
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            public virtual IEnumerator<Edge> GetEnumerator()
            {
                return new EdgesEnumerator(this);
            }

            public virtual IEnumerator GetEnumerator2()
            {
                return new EdgesEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// All lines of one edge family: rows of row edges when isColumnArray is false, or columns
        /// of column edges when it is true. EdgesData.Horizontal and EdgesData.Vertical create the
        /// two variants.
        /// </summary>
        public class EdgesRows : IDisposable, IEnumerable<EdgeRow>
        {
            internal class CollectionEdgesEnumerator : IEnumerator<EdgeRow>
            {
                internal EdgesRows owner;
                internal int position;

                public CollectionEdgesEnumerator(EdgesRows own)
                {
                    owner = own;
                    position = -1;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    // Iterates line numbers up to Count, which is NumRows for row edges and
                    // NumCols for column edges.
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        EdgesRows rows = owner;
                        // Each step creates an EdgeRow for the current line number and passes the
                        // family flag on unchanged.
                        return new EdgeRow(rows.owner, position, rows.isColumnArray);
                    }
                }

                public virtual EdgeRow Current
                {
                    get
                    {
                        EdgesRows rows = owner;
                        return new EdgeRow(rows.owner, position, rows.isColumnArray);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;
            internal bool isColumnArray;

            internal EdgesRows(Mesh own, [MarshalAs(UnmanagedType.U1)] bool asColumnArray)
            {
                owner = own;
                isColumnArray = asColumnArray;
            }

            /// <summary>
            /// Number of edges in this family: NumCols*(NumRows-1) for column edges or
            /// NumRows*(NumCols-1) for row edges. A 3 by 4 mesh gives 8 column edges and 9 row
            /// edges.
            /// </summary>
            public int AllCount
            {
                get
                {
                    int total;
                    if (isColumnArray)
                    {
                        int perColumn = owner.NumRows - 1;
                        total = owner.NumCols * perColumn;
                    }
                    else
                    {
                        int perRow = owner.NumCols - 1;
                        total = owner.NumRows * perRow;
                    }
                    // A zero dimension can make the product negative; for example, 3 rows and 0
                    // columns give 3*(-1) = -3 row edges. This line clamps such results to 0.
                    return total < 0 ? 0 : total;
                }
            }

            /// <summary>
            /// Flat list of the family's edges, taken line by line and then position by position
            /// along each line.
            /// </summary>
            public unsafe List<Edge> AllEdges
            {
                get
                {
                    // Count here is the number of lines, so a family with no lines yields null. A
                    // family whose lines hold no edges, such as the row edges of a single-column
                    // mesh, yields an empty list instead.
                    if (Count == 0)
                    {
                        return null;
                    }
                    int item;
                    int line;
                    int items;
                    int lines;
                    // Initial capacity is the line count; the list grows as further edges are
                    // added.
                    List<Edge> edges = new List<Edge>(Count);
                    // lines and items mirror Count and EdgeRow.Count for this family, so each edge
                    // built below falls inside the ranges the indexers accept.
                    if (isColumnArray)
                    {
                        lines = owner.NumCols;
                    }
                    else
                    {
                        lines = owner.NumRows;
                    }
                    if (isColumnArray)
                    {
                        items = owner.NumRows - 1;
                    }
                    else
                    {
                        items = owner.NumCols - 1;
                    }
                    line = 0;
                    if (0 < lines)
                    {
                        do
                        {
                            item = 0;
                            if (0 < items)
                            {
                                do
                                {
                                    // For the row edges of a 3 by 4 mesh, this adds (0,0), (0,1),
                                    // (0,2), (1,0) and so on up to (2,2), nine edges in all.
                                    edges.Add(new Edge(owner, line, item, isColumnArray));
                                    item = item + 1;
                                }
                                while (item < items);
                            }
                            line = line + 1;
                        }
                        while (line < lines);
                    }
                    return edges;
                }
            }

            /// <summary>
            /// Number of lines in the family, read live from the mesh.
            /// </summary>
            public int Count
            {
                get
                {
                    int count;
                    if (isColumnArray)
                    {
                        count = owner.NumCols;
                    }
                    else
                    {
                        count = owner.NumRows;
                    }
                    return count;
                }
            }

            /// <summary>
            /// Edge lookup by line and then position, with the position bound set by the family.
            /// </summary>
            public Edge this[int index, int index2]
            {
                get
                {
                    // Column family: the line must be below NumCols and the position below
                    // NumRows-1. For a 3 by 4 mesh, [3,1] is valid and [3,2] throws.
                    if (isColumnArray)
                    {
                        if (index >= 0 && index < Count && index2 >= 0 && index2 < owner.NumRows - 1)
                        {
                            return new Edge(owner, index, index2, isColumnArray);
                        }
                       
                        throw new ArgumentException(@"out of range index");
                    }

                    // Row family: the line must be below NumRows and the position below NumCols-1.
                    // For a 3 by 4 mesh, [2,2] is valid and [2,3] throws.
                    if (index >= 0 && index < Count && index2 >= 0 && index2 < owner.NumCols - 1)
                    {
                        return new Edge(owner, index, index2, isColumnArray);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Line lookup checked against Count; the EdgeRow it returns then checks positions
            /// along the line.
            /// </summary>
            public EdgeRow this[int index]
            {
                get
                {
                    if (index >= 0 && index < Count)
                    {
                        return new EdgeRow(owner, index, isColumnArray);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            public virtual IEnumerator<EdgeRow> GetEnumerator()
            {
                return new CollectionEdgesEnumerator(this);
            }

            public virtual IEnumerator GetEnumerator2()
            {
                return new CollectionEdgesEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// Entry point for edge data across the whole mesh. It provides totals and a flat list
        /// covering both families, the two family views, and native checks and purges of per-edge
        /// line types, visibilities, GsMarkers and colours.
        /// </summary>
        public class EdgesData : IDisposable
        {
            internal Mesh owner;

            internal EdgesData(Mesh own)
            {
                owner = own;
            }

            /// <summary>
            /// Adds NumRows*(NumCols-1) row edges to NumCols*(NumRows-1) column edges. A 3 by 4
            /// mesh gives 9 + 8 = 17, and a 1 by 4 mesh gives 3 + 0 = 3.
            /// </summary>
            public int Count
            {
                get
                {
                    int perColumn;
                    int rowEdges;
                    int total;
                    int perRow = owner.NumCols - 1;
                    rowEdges = owner.NumRows * perRow;
                    perColumn = owner.NumRows - 1;
                    total = owner.NumCols * perColumn + rowEdges;
                    // Clamped at zero because an empty dimension produces a negative term; for
                    // example, 0 rows and 5 columns give 0 + 5*(-1) = -5, which is reported as 0.
                    return total < 0 ? 0 : total;
                }
            }

            /// <summary>
            /// All edges of the mesh in one list, with row edges first and column edges after them.
            /// A 3 by 4 mesh gives 17 edges, the 9 row edges ahead of the 8 column edges.
            /// </summary>
            public unsafe List<Edge> Edges
            {
                get
                {
                    // A mesh with no edges gives null rather than an empty list.
                    if (Count == 0)
                    {
                        return null;
                    }
                    int pass;
                    int item;
                    int line;
                    int items;
                    int lines;
                    // Capacity is set to Count, the total across both families.
                    List<Edge> edges = new List<Edge>(Count);
                    pass = 0;
                    // Two passes over the same nested loop; the bounds chosen at the top of each
                    // pass decide which family that pass walks.
                    do
                    {
                        if (pass != 0)
                        {
                            lines = owner.NumCols;
                        }
                        else
                        {
                            lines = owner.NumRows;
                        }
                        if (pass != 0)
                        {
                            items = owner.NumRows - 1;
                        }
                        else
                        {
                            items = owner.NumCols - 1;
                        }
                        line = 0;
                        bool isColumn;
                        if (0 < lines)
                        {
                            do
                            {
                                item = 0;
                                if (0 < items)
                                {
                                    do
                                    {
                                        // Pass 1 makes column edges and pass 0 makes row edges.
                                        // isColumn must match the loop bounds set above.
                                        if (pass != 0)
                                        {
                                            isColumn = true;
                                        }
                                        else
                                        {
                                            isColumn = false;
                                        }
                                        edges.Add(new Edge(owner, line, item, isColumn));
                                        item = item + 1;
                                    }
                                    while (item < items);
                                }
                                line = line + 1;
                            }
                            while (line < lines);
                        }
                        pass = pass + 1;
                    }
                    while (pass < 2);
                    return edges;
                }
            }

            /// <summary>
            /// Native purge of edge line types for the whole mesh; HasEdgeLineTypes reads the
            /// matching check. The purge calls below follow the same shape for visibilities,
            /// GsMarkers and colours.
            /// </summary>
            public unsafe void PurgeEdgeLineTypes()
            {
                m_mcsEdgesLinetypesPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeEdgeVisibilities()
            {
                m_mcsEdgesVisibilityPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeEdgeGsMarkers()
            {
                m_mcsEdgesGsMarkerPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeEdgeColors()
            {
                m_mcsEdgesColorPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Native purge named for all edge data at once; like the others, it acts on the whole
            /// owning mesh rather than on one family.
            /// </summary>
            public unsafe void PurgeEdgesData()
            {
                m_mcsEdgesDataPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Each Has property asks the native mesh afresh, so it reflects earlier purges without
            /// keeping any managed state.
            /// </summary>
            public unsafe bool HasEdgeLineTypes
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasEdgeLineTypes = m_mcsEdgesLinetypesCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasEdgeLineTypes;
                }
            }

            public unsafe bool HasEdgeVisibilities
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasEdgeVisibilities = m_mcsEdgesVisibilityCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasEdgeVisibilities;
                }
            }

            public unsafe bool HasEdgeGsMarkers
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasEdgeGsMarkers = m_mcsEdgesGsMarkerCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasEdgeGsMarkers;
                }
            }

            public unsafe bool HasEdgeColors
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasEdgeColors = m_mcsEdgesColorCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasEdgeColors;
                }
            }

            /// <summary>
            /// Row-edge family: NumRows lines of NumCols-1 edges each; a new view is created on
            /// each access.
            /// </summary>
            public EdgesRows Horizontal
            {
                get
                {
                    return new EdgesRows(owner, false);
                }
            }

            /// <summary>
            /// Column-edge family: NumCols lines of NumRows-1 edges each; a new view is created on
            /// each access.
            /// </summary>
            public EdgesRows Vertical
            {
                get
                {
                    return new EdgesRows(owner, true);
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }
        }

        /// <summary>
        /// Handle on one face of the mesh, identified by row and column in the face grid, which is
        /// one smaller than the vertex grid in each direction. It stores only indices and forwards
        /// each property to a native accessor.
        /// </summary>
        public class Face : IDisposable
        {
            internal Mesh owner;
            /// <summary>
            /// When built through FaceRow or FaceRows, the face row runs from 0 to NumRows-2 and
            /// the face column from 0 to NumCols-2.
            /// </summary>
            internal int row;
            internal int col;

            internal Face(Mesh own, int rw, int cl)
            {
                owner = own;
                row = rw;
                col = cl;
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            /// <summary>
            /// Read-only face normal, built as a new Vector3d from the native face-normal accessor.
            /// </summary>
            public unsafe Vector3d Normal
            {
                get
                {
                    Vector3d result = new Vector3d(m_mcsGetFaceNormal((mcsMesh*)owner.m_pUmObj, row, col));
                    GC.KeepAlive(this);
                    return result;
                }
            }

            /// <summary>
            /// Face GsMarker, read and written as an int at the address the native accessor
            /// returns.
            /// </summary>
            public unsafe int GsMarker
            {
                get
                {
                    int gsMarker = *(m_mcsGetFaceGsMarker((mcsMesh*)owner.m_pUmObj, row, col));
                    GC.KeepAlive(this);
                    return gsMarker;
                }
                set
                {
                    *(m_mcsGetFaceGsMarker((mcsMesh*)owner.m_pUmObj, row, col)) = value;
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Face visibility: the getter reads one byte and treats nonzero as visible, and the
            /// setter writes the bool through the same address.
            /// </summary>
            public unsafe bool Visibility
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool visible = *((byte*)m_mcsGetFaceVisibility((mcsMesh*)owner.m_pUmObj, row, col)) != 0;
                    GC.KeepAlive(this);
                    return visible;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *(m_mcsGetFaceVisibility((mcsMesh*)owner.m_pUmObj, row, col)) = value;
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Face transparency as a raw byte, read and written in place with no conversion.
            /// </summary>
            public unsafe byte Transparency
            {
                get
                {
                    byte transparency = *(m_mcsGetFaceTransparency((mcsMesh*)owner.m_pUmObj, row, col));
                    GC.KeepAlive(this);
                    return transparency;
                }
                set
                {
                    *(m_mcsGetFaceTransparency((mcsMesh*)owner.m_pUmObj, row, col)) = value;
                    GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Face colour, converted through BimCvt.convert in both directions and stored as an
            /// int, matching the vertex and edge colour properties.
            /// </summary>
            public unsafe Color Color
            {
                get
                {
                    Color result = BimCvt.convert(*m_mcsGetFaceColor((mcsMesh*)owner.m_pUmObj, row, col));
                    GC.KeepAlive(this);
                    return result;
                }
                set
                {
                    *((int*)m_mcsGetFaceColor((mcsMesh*)owner.m_pUmObj, row, col)) = (int)BimCvt.convert(value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// One row of faces, selected by currNumb and holding NumCols-1 faces; it indexes and
        /// enumerates Face handles.
        /// </summary>
        public class FaceRow : IDisposable, IEnumerable<Face>
        {
            /// <summary>
            /// Cursor over the faces of the row; it stops when position reaches NumCols-1, as read
            /// at that moment.
            /// </summary>
            internal class MeshFaceEnumerator : IEnumerator<Face>
            {
                internal FaceRow owner;
                internal int position;

                public MeshFaceEnumerator(FaceRow own)
                {
                    owner = own;
                    position = -1;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        FaceRow row = owner;
                        // Builds a new Face from the row number and the current position each time
                        // Current is read.
                        return new Face(row.owner, row.currNumb, position);
                    }
                }

                public virtual Face Current
                {
                    get
                    {
                        FaceRow row = owner;
                        return new Face(row.owner, row.currNumb, position);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;
            internal int currNumb;

            internal FaceRow(Mesh own, int number)
            {
                owner = own;
                currNumb = number;
            }

            /// <summary>
            /// Faces per row, one less than the column count: 3 for a 4-column mesh, 0 for a single
            /// column and -1 for no columns.
            /// </summary>
            public int Count
            {
                get { return owner.NumCols - 1; }
            }

            /// <summary>
            /// Accepts 0 to Count-1; for a 4-column mesh, index 3 throws ArgumentException.
            /// </summary>
            public Face this[int index]
            {
                get
                {
                    if (index >= 0 && index < Count)
                    {
                        return new Face(owner, currNumb, index);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            public virtual IEnumerator<Face> GetEnumerator()
            {
                return new MeshFaceEnumerator(this);
            }

            public virtual IEnumerator GetEnumerator2()
            {
                return new MeshFaceEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// All rows of faces, with a flat face list, a two-index lookup, and native checks and
        /// purges of per-face normals, visibilities, transparencies, GsMarkers and colours.
        /// </summary>
        public class FaceRows : IDisposable, IEnumerable<FaceRow>
        {
            internal class FacesEnumerator : IEnumerator<FaceRow>
            {
                internal FaceRows owner;
                internal int position;

                public FacesEnumerator(FaceRows own)
                {
                    owner = own;
                    position = -1;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public virtual bool MoveNext()
                {
                    position = position + 1;
                    return position < owner.Count ? true : false;
                }

                public virtual void Reset()
                {
                    position = -1;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        // Each step hands out a FaceRow for the current face row of the owning
                        // mesh.
                        return new FaceRow(owner.owner, position);
                    }
                }

                public virtual FaceRow Current
                {
                    get
                    {
                        return new FaceRow(owner.owner, position);
                    }
                }

                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
                {
                    if (disposing)
                    {
                        ReleaseManaged();
                    }
                    else
                    {
                        ReleaseUnmanaged();
                    }
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                private void ReleaseUnmanaged()
                {
                }

                private void ReleaseManaged()
                {
                }
            }

            internal Mesh owner;

            internal FaceRows(Mesh own)
            {
                owner = own;
            }

            /// <summary>
            /// Face rows, one less than NumRows; for example, 2 for a 3-row mesh.
            /// </summary>
            public int Count
            {
                get { return owner.NumRows - 1; }
            }

            /// <summary>
            /// Flat list of faces in row-major order. A 3 by 4 mesh gives 2*3 = 6 faces: (0,0),
            /// (0,1), (0,2), (1,0), (1,1) and (1,2).
            /// </summary>
            public unsafe List<Face> Faces
            {
                get
                {
                    // Fewer than two vertex rows means no face rows and a null result. With two or
                    // more rows but fewer than two columns, the result is an empty list instead.
                    if (Count <= 0)
                    {
                        return null;
                    }
                    int col;
                    int row;
                    int cols;
                    int rows;
                    // Initial capacity is the face-row count; the list grows as more faces are
                    // added.
                    List<Face> faces = new List<Face>(Count);
                    rows = owner.NumRows - 1;
                    cols = owner.NumCols - 1;
                    row = 0;
                    if (0 < rows)
                    {
                        do
                        {
                            col = 0;
                            if (0 < cols)
                            {
                                do
                                {
                                    faces.Add(new Face(owner, row, col));
                                    col = col + 1;
                                }
                                while (col < cols);
                            }
                            row = row + 1;
                        }
                        while (row < rows);
                    }
                    return faces;
                }
            }

            /// <summary>
            /// Face lookup by face row and then face column, each bounded one below the vertex
            /// dimension. For a 3 by 4 mesh, [1,2] is valid and [2,0] throws.
            /// </summary>
            public Face this[int index, int index2]
            {
                get
                {
                    if (index >= 0 && index < owner.NumRows - 1 && index2 >= 0 && index2 < owner.NumCols - 1)
                    {
                        return new Face(owner, index, index2);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Face-row lookup checked against Count; the returned FaceRow checks columns itself.
            /// </summary>
            public FaceRow this[int index]
            {
                get
                {
                    if (index >= 0 && index < Count)
                    {
                        return new FaceRow(owner, index);
                    }

                    throw new ArgumentException(@"out of range index");
                }
            }

            /// <summary>
            /// Native check for face normals on the whole mesh; this check and the ones below are
            /// read afresh on each call.
            /// </summary>
            public unsafe bool HasFaceNormals
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasFaceNormals = m_mcsFacesNormalsCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasFaceNormals;
                }
            }

            public unsafe bool HasFaceVisibilities
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasFaceVisibilities = m_mcsFacesVisibilityCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasFaceVisibilities;
                }
            }

            public unsafe bool HasFaceTransparencies
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasFaceTransparencies = m_mcsFacesTransparencyCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasFaceTransparencies;
                }
            }

            public unsafe bool HasFaceGsMarkers
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasFaceGsMarkers = m_mcsFacesGsMarkerCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasFaceGsMarkers;
                }
            }

            public unsafe bool HasFaceColors
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool hasFaceColors = m_mcsFacesColorCheck((mcsMesh*)owner.m_pUmObj);
                    GC.KeepAlive(this);
                    return hasFaceColors;
                }
            }

            /// <summary>
            /// Each purge here removes one kind of face data through a native call, and all of them
            /// act on the whole owning mesh.
            /// </summary>
            public unsafe void PurgeFaceNormals()
            {
                m_mcsFacesNormalsPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeFaceVisibilities()
            {
                m_mcsFacesVisibilityPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeFaceTransparencies()
            {
                m_mcsFacesTransparencyPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeFaceGsMarkers()
            {
                m_mcsFacesGsMarkerPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            public unsafe void PurgeFaceColors()
            {
                m_mcsFacesColorPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Native purge named for all face data at once.
            /// </summary>
            public unsafe void PurgeFacesData()
            {
                m_mcsFacesDataPurge((mcsMesh*)owner.m_pUmObj);
                GC.KeepAlive(this);
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    ReleaseManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void ReleaseManaged()
            {
            }

            private void ReleaseUnmanaged()
            {
            }

            public virtual IEnumerator<FaceRow> GetEnumerator()
            {
                return new FacesEnumerator(this);
            }

            public virtual IEnumerator GetEnumerator2()
            {
                return new FacesEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator2();
            }
        }

        /// <summary>
        /// Managed mirror of the global-namespace ShellInternalEdgesHideMethod. The calls below
        /// convert it with a plain numeric cast, so member order and values must stay aligned with
        /// that type: HideEdgesNone is 0, HideEdgesByCounting is 1 and HideEdgesByNormals is 2.
        /// </summary>
        public enum ShellInternalEdgesHideMethod
        {
            HideEdgesNone,
            HideEdgesByCounting,
            HideEdgesByNormals
        }

        /// <summary>
        /// Hands out the raw native pointer; IsEqualTo uses it on the other mesh. Callers receive
        /// the pointer itself, not a copy of the mesh.
        /// </summary>
        [SpecialName]
        internal unsafe mcsMesh* op_Implicit()
        {
            return (mcsMesh*)m_pUmObj;
        }

        /// <summary>
        /// Creates a new native mesh sized nRows by nCols and passes kOwnIt to the base.
        /// Construction runs in two guarded layers: the inner layer covers building the native
        /// object in the raw block, and the outer layer covers the managed wrapper.
        /// </summary>
        public unsafe Mesh(int nRows, int nCols) : base(GeEntityDelFlag.kOwnIt)
        {
            // Set only after m_pUmObj is assigned. If anything throws before then, the finally
            // block calls base.Dispose(true) on the partly built wrapper before the exception
            // propagates.
            bool constructed = false;
            try
            {
                // The raw block is allocated first and then built in place by m_mcsMeshPtrNew. If
                // that call throws, built stays false and the finally block below destroys and
                // frees the half-made block. If allocation returned null, nothing was built, so
                // built is set to true and no cleanup runs.
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        mesh = m_mcsMeshPtrNew(block, nRows, nCols);
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                // When allocation returned null, m_pUmObj is set to null here and construction
                // still completes.
                m_pUmObj = mesh;
                GC.KeepAlive(this);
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
        /// Copy constructor, also used by Clone; it builds a separate native object in a new block
        /// from the other mesh's pointer.
        /// </summary>
        public unsafe Mesh(Mesh extObj) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                // A null argument is replaced by a new default Mesh, so the result is a copy of a
                // default mesh rather than an exception.
                if (extObj == null)
                {
                    extObj = new Mesh();
                }
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        // Builds in place from the source mesh's native pointer, under the same
                        // unwind guard as the sizing constructor.
                        mesh = m_mcsMeshPtrNew(block, (mcsMesh*)extObj.m_pUmObj);
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                m_pUmObj = mesh;
                GC.KeepAlive(this);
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
        /// Default constructor: builds a native mesh with no size arguments, using the same
        /// allocation and cleanup steps.
        /// </summary>
        public unsafe Mesh() : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        mesh = m_mcsMeshPtrNew(block);
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                m_pUmObj = mesh;
                GC.KeepAlive(this);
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
        /// Builds a default native mesh and then fills it as a shell from vertices, normals and
        /// indices through the three-argument InitAsShell.
        /// </summary>
        internal unsafe Mesh(ICollection<Point3d> vertices, ICollection<Vector3d> normals, ICollection<int> indices) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        mesh = m_mcsMeshPtrNew(block);
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                m_pUmObj = mesh;
                // Called after m_pUmObj is set so that InitAsShell works on this mesh. A false
                // result does not stop construction, while an exception sends control to the outer
                // finally.
                InitAsShell(vertices, normals, indices);
                GC.KeepAlive(this);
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
        /// Wraps an existing native mesh without allocating or copying, and passes the caller's
        /// atDel flag to the base in place of kOwnIt.
        /// </summary>
        internal unsafe Mesh(mcsMesh* extObj, GeEntityDelFlag atDel) : base(atDel)
        {
            bool constructed = false;
            try
            {
                // A null pointer is refused with a NullReferenceException whose message ends with
                // the runtime type name; the finally block then disposes the base.
                if (extObj == null)
                {
                    throw new NullReferenceException(@"Исключение в конструкторе объекта типа " + GetType().ToString());
                }
                // The wrapper now refers to the given object directly, so changes made through
                // this Mesh are changes to that object.
                m_pUmObj = extObj;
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
        /// Builds its own default native mesh and copies extObj into it, unlike the atDel overload,
        /// which wraps the pointer.
        /// </summary>
        internal unsafe Mesh(mcsMesh* extObj) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        mesh = m_mcsMeshPtrNew(block);
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                m_pUmObj = mesh;
                // A null source leaves the new default mesh as it is, so null yields a default
                // mesh rather than an exception.
                if (extObj != null)
                {
                    m_mcsCopyMesh(mesh, extObj);
                }
                GC.KeepAlive(this);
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
        /// Copy-constructs a native mesh from a referenced native struct.
        /// </summary>
        internal unsafe Mesh(ref mcsMesh extObj) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                mcsMesh* block = (mcsMesh*)m_crtNew(88ul);
                bool built = false;
                mcsMesh* mesh;
                try
                {
                    if (block != null)
                    {
                        // Pins extObj so its address stays fixed while the native copy reads from
                        // it; the pin ends when the block exits.
                        fixed (mcsMesh* source = &extObj)
                        {
                            mesh = m_mcsMeshPtrNew(block, source);
                        }
                        built = true;
                    }
                    else
                    {
                        mesh = null;
                        built = true;
                    }
                }
                finally
                {
                    if (!built)
                    {
                        ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&w_obj_ge_mesh_dtor), block);
                    }
                }
                m_pUmObj = mesh;
                GC.KeepAlive(this);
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
        /// Writes the native mesh to the stream's native handle m_pS and maps the native bool to
        /// s_Ok or e_Fail.
        /// </summary>
        public virtual unsafe hresult write(McStream stream)
        {
            bool succeeded = m_mcsWriteMesh((mcsMesh*)m_pUmObj, stream.m_pS);
            GC.KeepAlive(this);
            return succeeded ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Reads from the stream into the existing native mesh, mapping success to s_Ok and failure
        /// to e_Fail.
        /// </summary>
        public virtual unsafe hresult read(McStream stream)
        {
            bool succeeded = m_mcsReadMesh((mcsMesh*)m_pUmObj, stream.m_pS);
            GC.KeepAlive(this);
            return succeeded ? hresult.s_Ok : hresult.e_Fail;
        }

        /// <summary>
        /// Reports that this type takes part in McStream serialization through write and read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Passes nRows and nCols to the native init of this mesh and returns its result. Views
        /// already handed out see any new size on their next bounds check, because they re-read
        /// NumRows and NumCols.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Init(int nRows, int nCols)
        {
            bool initialized = m_mcsMeshInit((mcsMesh*)m_pUmObj, nRows, nCols);
            GC.KeepAlive(this);
            return initialized;
        }

        /// <summary>
        /// Builds the shell with the three-argument overload and applies the hide method only if
        /// that build succeeded. The return value is the build result, whatever the hide step
        /// returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool InitAsShell(ICollection<Point3d> vertices, ICollection<Vector3d> normals, ICollection<int> indices, ShellInternalEdgesHideMethod edgesHideMethod)
        {
            bool built = InitAsShell(vertices, normals, indices);
            if (built)
            {
                m_mcsShellInternalEdgesHide((mcsMesh*)m_pUmObj, (global::ShellInternalEdgesHideMethod)edgesHideMethod);
            }
            GC.KeepAlive(this);
            return built;
        }

        /// <summary>
        /// Native test of whether the mesh is in shell form; GetShellIndices returns data only when
        /// this is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsShell()
        {
            bool isShell = m_mcsIsShellMesh((mcsMesh*)m_pUmObj);
            GC.KeepAlive(this);
            return isShell;
        }

        /// <summary>
        /// Applies the chosen hide method through the same numeric enum cast as InitAsShell and
        /// returns the native result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HideShellInternalEdges(ShellInternalEdgesHideMethod edgesHideMethod)
        {
            bool hidden = m_mcsShellInternalEdgesHide((mcsMesh*)m_pUmObj, (global::ShellInternalEdgesHideMethod)edgesHideMethod);
            GC.KeepAlive(this);
            return hidden;
        }

        /// <summary>
        /// Native call with no result; it acts on the whole mesh.
        /// </summary>
        public unsafe void ShowShellInternalEdges()
        {
            m_mcsShellInternalEdgesShow((mcsMesh*)m_pUmObj);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the native shell index array into a new managed list of ints, so later changes to
        /// the mesh do not alter the returned list.
        /// </summary>
        public unsafe List<int> GetShellIndices()
        {
            int position;
            mcsMesh* mesh = (mcsMesh*)m_pUmObj;
            List<int> result = null;
            // A null native pointer or a non-shell mesh returns null, while a shell with no
            // indices returns an empty list.
            if (mesh != null && m_mcsIsShellMesh(mesh))
            {
                mcsIntArray* indices = m_mcsGetShellIndices(mesh);
                result = new List<int>(m_mcsGetArrLen(indices));
                position = 0;
                // The length is read again before the loop and on each iteration; for an array of
                // 6 indices, the loop copies positions 0 to 5 in order.
                if (0 < m_mcsGetArrLen(indices))
                {
                    do
                    {
                        // Reads the int at the current native array position and stores its value.
                        int value = *(m_mcsGetIntArrPos(indices, position));
                        result.Add(value);
                        position = position + 1;
                    }
                    while (position < m_mcsGetArrLen(indices));
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Native clear of the whole mesh; afterwards the views report whatever sizes the native
        /// mesh then has.
        /// </summary>
        public unsafe void Clear()
        {
            m_mcsMeshClear((mcsMesh*)m_pUmObj);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Vertex row count from the native mesh. Every count and bounds check in the views reads
        /// this or NumCols, so nothing is cached.
        /// </summary>
        public unsafe int NumRows
        {
            get
            {
                int numRows = m_mcsGetMeshNumRows((mcsMesh*)m_pUmObj);
                GC.KeepAlive(this);
                return numRows;
            }
        }

        public unsafe int NumCols
        {
            get
            {
                int numCols = m_mcsGetMeshNumCols((mcsMesh*)m_pUmObj);
                GC.KeepAlive(this);
                return numCols;
            }
        }

        /// <summary>
        /// Whole-mesh checks for vertex, edge and face data, each asked of the native mesh on every
        /// read.
        /// </summary>
        public unsafe bool HasVertsData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool hasVertsData = m_mcsHasMeshVertData((mcsMesh*)m_pUmObj);
                GC.KeepAlive(this);
                return hasVertsData;
            }
        }

        public unsafe bool HasEdgesData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool hasEdgesData = m_mcsHasMeshEdgesData((mcsMesh*)m_pUmObj);
                GC.KeepAlive(this);
                return hasEdgesData;
            }
        }

        public unsafe bool HasFacesData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool hasFacesData = m_mcsHasMeshFacesData((mcsMesh*)m_pUmObj);
                GC.KeepAlive(this);
                return hasFacesData;
            }
        }

        /// <summary>
        /// Shortcut to a vertex position by row and column without creating a Vertex handle;
        /// out-of-range indices throw ArgumentException.
        /// </summary>
        public unsafe Point3d this[int index, int index2]
        {
            get
            {
                if (index >= 0 && index < NumRows && index2 >= 0 && index2 < NumCols)
                {
                    Point3d result = new Point3d(m_mcsCoordinatesGet((mcsMesh*)m_pUmObj, index, index2));
                    GC.KeepAlive(this);
                    return result;
                }
                throw new ArgumentException(@"out of range index");
            }
        }

        /// <summary>
        /// Each access returns a new VertsRows view over this mesh; views are cheap and hold no
        /// data of their own.
        /// </summary>
        public VertsRows Vertices
        {
            get
            {
                return new VertsRows(this);
            }
        }

        /// <summary>
        /// A new EdgesData view over this mesh on each access.
        /// </summary>
        public EdgesData Edges
        {
            get
            {
                return new EdgesData(this);
            }
        }

        /// <summary>
        /// A new FaceRows view over this mesh on each access.
        /// </summary>
        public FaceRows Faces
        {
            get
            {
                return new FaceRows(this);
            }
        }

        /// <summary>
        /// Identifies this entity as geMesh; IsKindOf matches the same value.
        /// </summary>
        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geMesh;
            }
        }

        /// <summary>
        /// True only for geMesh itself; no other GeEntityId is accepted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            return (entType == GeEntityId.geMesh) ? true : false;
        }

        /// <summary>
        /// Returns a separate Mesh built by the copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new Mesh(this);
        }

        /// <summary>
        /// Transforms the native mesh in place and returns this same object, not a copy; callers
        /// who need the original kept should Clone first.
        /// </summary>
        public override unsafe object TransformBy(Matrix3d xfm)
        {
            m_mcsMeshTransformBy((mcsMesh*)m_pUmObj, xfm.op_Implicit());
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Uses the global tolerance through the two-argument IsOn overload.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsOn(Point3d pnt)
        {
            return IsOn(pnt, Tolerance.Global);
        }

        /// <summary>
        /// Compares with another Mesh; fCmpGeomOnly and the tolerance are passed to the native
        /// comparison unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsEqualTo(object extObj, [MarshalAs(UnmanagedType.U1)] bool fCmpGeomOnly, Tolerance tol)
        {
            // A null or non-Mesh object counts as unequal without any native call.
            if (extObj == null)
            {
                return false;
            }
            if (!(extObj is Mesh))
            {
                return false;
            }
            // The other mesh's native pointer comes from op_Implicit.
            bool equal = m_mcsMeshIsEqual((mcsMesh*)m_pUmObj, ((Mesh)extObj).op_Implicit(), fCmpGeomOnly, tol.op_Implicit());
            GC.KeepAlive(this);
            return equal;
        }

        /// <summary>
        /// Override used by general entity comparison; it behaves as the three-argument form with
        /// fCmpGeomOnly set to false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsEqualTo(object extObj, Tolerance tol)
        {
            if (extObj == null)
            {
                return false;
            }
            if (!(extObj is Mesh))
            {
                return false;
            }
            bool equal = m_mcsMeshIsEqual((mcsMesh*)m_pUmObj, ((Mesh)extObj).op_Implicit(), false, tol.op_Implicit());
            GC.KeepAlive(this);
            return equal;
        }
    }
}
