using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Polyline3d beside its native shell (Polyline3d.cs): construction from
    /// curves and points, the trimmed offset through the geometry extensions, text form, and the
    /// point and vertex access of its collections.
    /// </summary>
    public unsafe partial class Polyline3d
    {
        internal GePline Pline
        {
            get { return (GePline)GeObj; }
        }

        internal Polyline3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>An empty polyline in the XY plane.</summary>
        public Polyline3d()
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GePline());
        }

        /// <summary>A polyline of the curve: a copy of a polyline, or one segment.</summary>
        public Polyline3d(Curve3d curve)
            : this()
        {
            AddGeometry(curve);
        }

        /// <summary>A polyline of lines through the points.</summary>
        public Polyline3d(IEnumerable<Point3d> points)
            : this()
        {
            foreach (Point3d p in points)
                Pline.Vertices.Add(new GeVertex { Point = p });
        }

        /// <summary>A copy of a native polyline.</summary>
        /// <summary>024's Hatch passes whether the wrapper owns (deletes) its native polyline.</summary>
        internal unsafe Polyline3d(mcsPline3d* extPln, bool needDelete)
            : this(extPln, needDelete ? GeEntityDelFlag.kOwnIt : GeEntityDelFlag.kReference)
        {
        }

        internal unsafe Polyline3d(mcsPline3d* extPln)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(GeHandles.Get<GePline>(extPln).Copy());
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geMcPolyline; }
        }

        /// <summary>The area that the polyline encloses (as if closed), its arcs included.</summary>
        public double GetArea()
        {
            GePline pl = Pline;
            if (pl.Vertices.Count < 2)
                return 0.0;
            Vector3d n = pl.Normal, u = n.GetPerpendicularVector(), v = n.CrossProduct(u);
            Point3d o = pl.Vertices[0].Point;
            double area = 0.0;
            int count = pl.Closed ? pl.SegmentCount : pl.Vertices.Count;
            for (int i = 0; i < count; i++)
            {
                Point3d a = pl.Vertices[i].Point, b = pl.Vertices[(i + 1) % pl.Vertices.Count].Point;
                double ax = (a - o).DotProduct(u), ay = (a - o).DotProduct(v), bx = (b - o).DotProduct(u), by = (b - o).DotProduct(v);
                area += (ax * by - bx * ay) / 2.0;
                GeArc arc = i < pl.SegmentCount ? pl.Segment(i) as GeArc : null;
                if (arc != null)
                {
                    // the circular segment between the chord and the arc, on the bulge's side
                    double sweep = arc.EndAng - arc.StartAng;
                    double segment = arc.Radius * arc.Radius * (sweep - Math.Sin(sweep)) / 2.0;
                    area += arc.Normal.DotProduct(n) > 0 ? segment : -segment;
                }
            }
            return Math.Abs(area);
        }

        /// <summary>
        /// Joins the curve (every segment of a polyline) to the end or the start of this open
        /// polyline, reversed where it meets it the other way round; false when it meets neither.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddGeometry(Curve3d curve)
        {
            if ((object)curve == null)
                return false;
            GeArc arc = curve.GeObj as GeArc;
            if (arc != null && Pline.Vertices.Count == 0)
                Pline.Normal = arc.Normal.Z < 0 ? -arc.Normal : arc.Normal;
            return Pline.Join(curve.Crv, Tolerance.Global.EqualPoint);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsIn(Point3d pnt)
        {
            return IsIn(pnt, Tolerance.Global);
        }

        /// <summary>
        /// The offset of the polyline by the data's distance: the geometry extensions are asked in
        /// their order of registration (unless the data locks them out) and the first that handles
        /// it fills the data's Result. The kernel stand-in's own trimmed offset is by no distance
        /// alone, whatever the joins: the polyline itself.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetTrimmedOffset(PolylineOffsetData offsetData)
        {
            if (offsetData == null)
                return false;
            if (!offsetData._LockExternalAlgorithms)
            {
                foreach (GeomExtension ext in GeomExtension.sExtensions.ToArray())
                {
                    if ((int)ext.GetPolylineTrimmedOffset(this, offsetData) >= 0)
                        return true;
                }
            }
            if (Math.Abs(offsetData.Distance) >= offsetData.Tolerance.EqualPoint)
                return false;
            offsetData.Result.Add(new Polyline3d(this));
            return true;
        }

        /// <summary>The polyline as text; CreateFromString reads it back.</summary>
        public string SerializeToString()
        {
            return GePlineText.Write(Pline);
        }

        public static Polyline3d CreateFromString(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;
            Polyline3d pline = new Polyline3d(GeEntityDelFlag.kOwnIt);
            pline.Attach(GePlineText.Parse(data));
            return pline;
        }

        /// <summary>The trimmed offsets of the polyline by a distance in its plane; none when no geometry extension makes one.</summary>
        public List<Polyline3d> GetTrimmedOffset(double distance)
        {
            PolylineOffsetData data = new PolylineOffsetData();
            data.Distance = distance;
            data.Normal = Pline.Normal;
            return GetTrimmedOffset(data) ? data.m_Result : new List<Polyline3d>();
        }

        // The short forms of the vertex and segment calls: no automatic NURBS links, no widths,
        // the global tolerance.
        public partial class VertexDataOfPolyline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            public bool AddVertex(Point3d point)
            {
                return AddVertex(new Pline3dVertex(point), false, Tolerance.Global);
            }

            public List<Pline3dVertex> GetVertices()
            {
                return new List<Pline3dVertex>(this);
            }
        }

        public partial class SegmentDataOfPolyline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            public bool AddSegment(LineSeg3d line)
            {
                return AddSegment(line, 0.0, 0.0, Tolerance.Global);
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool AddSegment(CircArc3d arc)
            {
                return AddSegment(arc, 0.0, 0.0, Tolerance.Global);
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool AddCurve(Curve3d curve)
            {
                return AddCurve(curve, 0.0, 0.0, false, false, false, Tolerance.Global);
            }

            public SegPlType SegType(uint index)
            {
                return SegType(index, Tolerance.Global);
            }

            /// <summary>The segment at an index when it is a line (an arc), else null.</summary>
            public LineSeg3d GetLineSegAt(uint index)
            {
                return GetSegAt(index, false) as LineSeg3d;
            }

            public CircArc3d GetArcSegAt(uint index)
            {
                return GetSegAt(index, false) as CircArc3d;
            }
        }

        public partial class PolylineOffsetData
        {
            public PolylineOffsetData()
            {
                m_IndexesToDistances = new Dictionary<int, double>();
                m_Result = new List<Polyline3d>();
                m_ResultAssoc = new Dictionary<int, CurveIndex[]>();
                m_Tolerance = Tolerance.Global;
                m_Normal = Vector3d.ZAxis;
            }
        }

        public partial class PointDataOfPolyline
        {
            public Point3d this[int idx]
            {
                get { return owner.Pline.Vertices[idx].Point; }
                set { owner.Pline.Vertices[idx].Point = value; }
            }

            public Point3d FirstPoint
            {
                get { return this[0]; }
            }

            /// <summary>The last vertex; for a closed polyline the first, where it ends.</summary>
            public Point3d LastPoint
            {
                get { return owner.Pline.Closed ? this[0] : this[Count - 1]; }
            }

            /// <summary>Appends a vertex with a line segment (always done: true).</summary>
            public bool Add(Point3d pnt)
            {
                owner.Pline.Vertices.Add(new GeVertex { Point = pnt });
                return true;
            }

            /// <summary>The vertices; an open polyline may offer two grips at a shared start and end.</summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool GetGripPoints(out List<Point3d> gripPoints, GripPointsMode mode)
            {
                gripPoints = new List<Point3d>();
                List<GeVertex> v = owner.Pline.Vertices;
                for (int i = 0; i < v.Count; i++)
                {
                    if (i == v.Count - 1 && i > 0 && mode == GripPointsMode.StartEnd_OnePointOnly && v[i].Point.IsEqualTo(v[0].Point))
                        break;
                    gripPoints.Add(v[i].Point);
                }
                return gripPoints.Count > 0;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset, GripPointsMode mode)
            {
                return MoveGripPointsAt(gripIndices, offset, false, mode);
            }

            /// <summary>Moves the vertices at the grips; a shared start and end move together.</summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset, [MarshalAs(UnmanagedType.U1)] bool fStretchMode, GripPointsMode mode)
            {
                List<GeVertex> v = owner.Pline.Vertices;
                bool joined = mode == GripPointsMode.StartEnd_OnePointOnly && v.Count > 1 && v[v.Count - 1].Point.IsEqualTo(v[0].Point);
                foreach (int i in gripIndices)
                {
                    if (i < 0 || i >= v.Count)
                        return false;
                    v[i].Point = v[i].Point + offset;
                    if (i == 0 && joined)
                        v[v.Count - 1].Point = v[v.Count - 1].Point + offset;
                }
                return true;
            }
        }
    }
}
