/*
 * Spline and offset curves that keep their geometry in a kernel object attached through Attach and
 * read back through GeObj, cast to GeNurbs or GeOffsetCurve by the Nurbs and Ofs properties. The
 * NurbCurve3d members read counts, knots, fit points and end points straight from that GeNurbs,
 * and the indexer serves control or fit points as isControlPnts says. OffsetCurve3d attaches an
 * offset built on a copy of its source curve and keeps a second native handle to that source in
 * m_pSrcNativeCurve, which FreeNative releases.
 */
using System;
using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The members of the spline classes beside their native shells (NurbCurve3d.cs).</summary>
    public partial class NurbCurve3d
    {
        /// <summary>
        /// A direct cast, so it throws InvalidCastException when the attached object is not a
        /// GeNurbs.
        /// </summary>
        internal GeNurbs Nurbs
        {
            get { return (GeNurbs)GeObj; }
        }

        public NurbCurve3d()
            : base(GeEntityDelFlag.kOwnIt)
        {
            // Makes the indexer serve control points rather than fit points.
            isControlPnts = true;
            Attach(new GeNurbs());
        }

        /// <summary>The curve through the fit points.</summary>
        public NurbCurve3d(IEnumerable<Point3d> fitPoints)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // The sequence is read once into a list, so the same points build the curve and are
            // stored as its fit points.
            List<Point3d> pts = new List<Point3d>(fitPoints);
            GeNurbs n = GeNurbs.Through(pts, 1);
            // Keeps the fit points so NumFitPoints and GetFitPointAt report them after the build.
            n.FitPoints = pts;
            Attach(n);
        }

        internal unsafe NurbCurve3d(McGeNurbCurve3d* pExt)
            : this(pExt, GeEntityDelFlag.kOwnIt)
        {
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geNurbCurve3d; }
        }

        public int Degree { get { return Nurbs.Degree; } }
        public int NumControlPoints { get { return Nurbs.ControlPoints.Count; } }
        public int NumFitPoints { get { return Nurbs.FitPoints.Count; } }
        public int NumKnots { get { return Nurbs.Knots.Count; } }
        public double KnotAt(int idx) { return Nurbs.Knots[idx]; }
        public void SetKnotAt(int idx, double value) { Nurbs.Knots[idx] = value; }
        public Point3d GetFitPointAt(int idx) { return Nurbs.FitPoints[idx]; }
        /// <summary>
        /// Only the fit points go; control points and knots stay, and NumFitPoints then gives 0.
        /// </summary>
        public void PurgeFitData() { Nurbs.FitPoints.Clear(); }

        /// <summary>A control point, or a fit point when the curve enumerates its fit points.</summary>
        public Point3d this[int idx]
        {
            // isControlPnts picks the list, and an index past its end fails in that list's
            // indexer.
            get { return isControlPnts ? Nurbs.ControlPoints[idx] : Nurbs.FitPoints[idx]; }
        }

        public Point3d StartPoint { get { return Nurbs.StartPoint; } }
        public Point3d EndPoint { get { return Nurbs.EndPoint; } }
    }

    public partial class OffsetCurve3d
    {
        internal GeOffsetCurve Ofs
        {
            get { return (GeOffsetCurve)GeObj; }
        }

        /// <summary>The curve offset by distance in the plane of normal.</summary>
        public unsafe OffsetCurve3d(Curve3d curve, Vector3d normal, double distance)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // The offset is built on curve.Crv.Copy(), not on the caller's curve object.
            Attach(new GeOffsetCurve { Source = (GeCurve)curve.Crv.Copy(), Distance = distance, Normal = normal });
            // A second handle, to the offset's source; FreeNative releases it.
            m_pSrcNativeCurve = (McGeCurve3d*)GeHandles.New(Ofs.Source);
        }

        private unsafe void initFromNative(McGeOffsetCurve3d* pOfsCrv)
        {
            Attach(GeHandles.Get<GeOffsetCurve>(pOfsCrv).Copy());
            // Same pairing as in the constructor: the attached copy's source gets its own handle.
            m_pSrcNativeCurve = (McGeCurve3d*)GeHandles.New(Ofs.Source);
        }

        private unsafe void FreeNative()
        {
            GeHandles.Free(m_pSrcNativeCurve);
            // Cleared after freeing so the field holds no released handle.
            m_pSrcNativeCurve = null;
        }

        /// <summary>A copy with its own native curves (the source curve is a second handle).</summary>
        public override object Clone()
        {
            return new OffsetCurve3d(this);
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geOffsetCurve3d; }
        }
    }
}
