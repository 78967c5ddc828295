/*
 * A polyline vertex whose point, bulge, widths and segment curve all live in a kernel GeVertex
 * reached through the handle m_pUmObj, and the public properties read and write that object on
 * each access. A segment is a line (bulge 0, no curve), a bulge arc, or a held curve copied from
 * an ellipse or spline, in which case the vertex point is the curve's start and the bulge is 0.
 * The .NET serialization saves point, bulge and both widths, while the McSerializationInfo path
 * saves a version, the point and the bulge. The static MCNET_PLINE3DVT functions work on native
 * blocks that are themselves GeVertex handles.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Pline3dVertex beside its native shell (Pline3dVertex.cs): the vertex's
    /// point, bulge and widths, and the native vertex functions on the kernel's GeVertex.
    /// </summary>
    public partial class Pline3dVertex
    {
        internal unsafe GeVertex Vertex
        {
            // Looked up through the handle on every access, so each property reads the live kernel
            // vertex.
            get { return GeHandles.Get<GeVertex>(m_pUmObj); }
        }

        /// <summary>A vertex with a line segment from the point.</summary>
        public Pline3dVertex(Point3d point)
            : this()
        {
            Vertex.Point = point;
        }

        /// <summary>A vertex with a bulge arc (tan of a quarter of the sweep) from the point.</summary>
        public Pline3dVertex(Point3d point, double bulge)
            : this(point)
        {
            // Example: a bulge of 1 is tan(45°), a 180° sweep, so the segment is a half circle.
            Vertex.Bulge = bulge;
        }

        internal unsafe Pline3dVertex(GeVertex vertex)
        {
            // Only this constructor registers an existing GeVertex as the vertex rather than
            // chaining to this().
            m_pUmObj = (mcsPline3dVertex*)GeHandles.New(vertex);
        }

        /// <summary>
        /// Point and Bulge go through the chained constructors, and the widths follow; a missing
        /// name makes SerializationInfo throw.
        /// </summary>
        protected Pline3dVertex(SerializationInfo info, StreamingContext context)
            : this((Point3d)info.GetValue("Point", typeof(Point3d)), info.GetDouble("Bulge"))
        {
            Vertex.StartWidth = info.GetDouble("StartWidth");
            Vertex.EndWidth = info.GetDouble("EndWidth");
        }

        ~Pline3dVertex()
        {
            Dispose(false);
        }

        public Point3d Point
        {
            get { return Vertex.Point; }
            set { Vertex.Point = value; }
        }

        public double Bulge
        {
            get { return Vertex.Bulge; }
            set
            {
                // Setting a bulge drops any held curve, so the segment becomes a bulge arc, or a
                // line at 0.
                Vertex.Bulge = value;
                Vertex.Curve = null;
            }
        }

        public double StartWidth
        {
            get { return Vertex.StartWidth; }
            set { Vertex.StartWidth = value; }
        }

        public double EndWidth
        {
            get { return Vertex.EndWidth; }
            set { Vertex.EndWidth = value; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These four names are the ones the serialization constructor reads back.
            info.AddValue("Point", Point, typeof(Point3d));
            info.AddValue("Bulge", Bulge);
            info.AddValue("StartWidth", StartWidth);
            info.AddValue("EndWidth", EndWidth);
        }

        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            // The version comes first, and OnMcDeserialization checks it before any value. The
            // widths are not written, so a round trip leaves them as they were.
            info.AddVersion();
            info.Add("Point", Point);
            info.Add("Bulge", Bulge);
            return hresult.s_Ok;
        }

        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            hresult hr = info.ReadVersion();
            Point3d point;
            double bulge;
            // Any result but s_Ok is passed back before values are read, including e_MakeMeProxy
            // for a newer major version.
            if (hr != hresult.s_Ok)
                return hr;
            // Both values must be present; otherwise e_Fail returns with the vertex unchanged.
            if (!info.GetValue("Point", out point) || !info.GetValue("Bulge", out bulge))
                return hresult.e_Fail;
            Point = point;
            // Set after Point; the Bulge setter also clears any held curve.
            Bulge = bulge;
            return hresult.s_Ok;
        }

        // The native vertex: its block is the handle of a kernel GeVertex.

        private static unsafe void* MCNET_PLINE3DVT_Alloc(ulong size)
        {
            // The size is not used, because the native block is the handle of a new GeVertex.
            return GeHandles.New(new GeVertex());
        }

        private static unsafe void MCNET_PLINE3DVT_Free(mcsPline3dVertex* p)
        {
            GeHandles.Free(p);
        }

        private static unsafe void MCNET_PLINE3DVT_Uninit(mcsPline3dVertex* p)
        {
        }

        private static unsafe mcsPline3dVertex* MCNET_PLINE3DVT_InitZero(mcsPline3dVertex* p)
        {
            return p;
        }

        private static unsafe mcsPline3dVertex* MCNET_PLINE3DVT_InitNurbCurve(mcsPline3dVertex* p, McGeNurbCurve3d* nurb, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd)
        {
            // The curve is set first, then the widths; Widths returns p, which this returns.
            MCNET_PLINE3DVT_SetNurbCurveEx(p, nurb, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd);
            return Widths(p, startWidth, endWidth);
        }

        private static unsafe mcsPline3dVertex* MCNET_PLINE3DVT_InitEllipse(mcsPline3dVertex* p, McGeEllipArc3d* ellipse, double startWidth, double endWidth)
        {
            MCNET_PLINE3DVT_SetEllipse(p, ellipse);
            return Widths(p, startWidth, endWidth);
        }

        private static unsafe mcsPline3dVertex* Widths(mcsPline3dVertex* p, double startWidth, double endWidth)
        {
            GeVertex v = GeHandles.Get<GeVertex>(p);
            v.StartWidth = startWidth;
            v.EndWidth = endWidth;
            return p;
        }

        private static unsafe void MCNET_PLINE3DVT_SetExt(mcsPline3dVertex* p, mcsPline3dVertex* ext)
        {
            // Point, bulge, curve and widths are taken from a clone of ext's vertex.
            GeVertex v = GeHandles.Get<GeVertex>(ext).Clone();
            GeHandles.Get<GeVertex>(p).Point = v.Point;
            GeHandles.Get<GeVertex>(p).Bulge = v.Bulge;
            GeHandles.Get<GeVertex>(p).Curve = v.Curve;
            Widths(p, v.StartWidth, v.EndWidth);
        }

        /// <summary>A segment curve sets the vertex at its start.</summary>
        private static unsafe void SetCurve(mcsPline3dVertex* p, GeCurve curve)
        {
            // Example: an ellipse arc starting at (1,0,0) leaves the vertex at (1,0,0) with bulge
            // 0, holding a copy of the arc.
            GeVertex v = GeHandles.Get<GeVertex>(p);
            v.Point = curve.StartPoint;
            v.Bulge = 0.0;
            v.Curve = (GeCurve)curve.Copy();
        }

        private static unsafe void MCNET_PLINE3DVT_SetEllipse(mcsPline3dVertex* p, McGeEllipArc3d* ellipse)
        {
            SetCurve(p, GeHandles.Get<GeEllipArc>(ellipse));
        }

        private static unsafe void MCNET_PLINE3DVT_SetNurbCurveEx(mcsPline3dVertex* p, McGeNurbCurve3d* nurb, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd)
        {
            SetCurve(p, GeHandles.Get<GeNurbs>(nurb));
        }

        private static unsafe McGeEllipArc3d* MCNET_PLINE3DVT_GetEllipse(mcsPline3dVertex* p)
        {
            GeEllipArc e = GeHandles.Get<GeVertex>(p).Curve as GeEllipArc;
            // A new handle comes back either way: a copy of the held ellipse, or a default one
            // when the vertex holds another curve or none.
            return (McGeEllipArc3d*)GeHandles.New(e != null ? e.Copy() : new GeEllipArc(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, 1, 1, 0, 2 * Math.PI));
        }

        private static unsafe McGeNurbCurve3d* MCNET_PLINE3DVT_GetNurbCurve(mcsPline3dVertex* p)
        {
            GeNurbs n = GeHandles.Get<GeVertex>(p).Curve as GeNurbs;
            // As in GetEllipse: a copy of the held spline, or an empty GeNurbs.
            return (McGeNurbCurve3d*)GeHandles.New(n != null ? n.Copy() : new GeNurbs());
        }

        private static unsafe McGeCurve3d* MCNET_PLINE3DVT_GetHeldCurve(mcsPline3dVertex* p)
        {
            GeCurve c = GeHandles.Get<GeVertex>(p).Curve;
            // Unlike the two getters above, this gives null when no curve is held.
            return c == null ? null : (McGeCurve3d*)GeHandles.New(c.Copy());
        }

        private static unsafe bool MCNET_PLINE3DVT_IsZeroBulge(mcsPline3dVertex* p)
        {
            GeVertex v = GeHandles.Get<GeVertex>(p);
            // A vertex holding a curve always has bulge 0 but is not counted as zero-bulge.
            return v.Bulge == 0.0 && v.Curve == null;
        }

        /// <summary>A vertex that holds no curve is a point.</summary>
        private static unsafe bool MCNET_PLINE3DVT_IsPoint(mcsPline3dVertex* p)
        {
            return GeHandles.Get<GeVertex>(p).Curve == null;
        }

        private static unsafe void MCNET_PLINE3DVT_ConvertToPoint(mcsPline3dVertex* p, bool fSetAutoadded)
        {
            GeVertex v = GeHandles.Get<GeVertex>(p);
            // Clearing the curve and the bulge leaves a straight segment from the point.
            v.Curve = null;
            v.Bulge = 0.0;
        }
    }
}
