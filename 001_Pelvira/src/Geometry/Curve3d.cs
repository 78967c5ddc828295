using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Curve3d beside its native shell (McStream.cs): points, parameters,
    /// distances, bounds, splitting and offsets, computed by the kernel.
    /// </summary>
    public partial class Curve3d
    {
        internal GeCurve Crv
        {
            get { return (GeCurve)GeObj; }
        }

        /// <summary>Wraps a kernel curve in the class of its kind.</summary>
        internal static Curve3d Wrap(GeCurve crv)
        {
            if (crv == null)
                return null;
            Curve3d c;
            if (crv is GeLineSeg)
                c = new LineSeg3d(GeEntityDelFlag.kOwnIt);
            else if (crv is GeArc)
                c = new CircArc3d(GeEntityDelFlag.kOwnIt);
            else if (crv is GeLine)
                c = new Line3d(GeEntityDelFlag.kOwnIt);
            else if (crv is GeEllipArc)
                c = new EllipArc3d(GeEntityDelFlag.kOwnIt);
            else if (crv is GePline)
                c = new Polyline3d(GeEntityDelFlag.kOwnIt);
            else
                c = new Curve3d(GeEntityDelFlag.kOwnIt);
            c.Attach(crv);
            return c;
        }

        internal static unsafe McGeCurve3d* convertToNativeCurve(Curve3d curve)
        {
            return (object)curve == null ? null : (McGeCurve3d*)curve.m_pUmObj;
        }

        /// <summary>
        /// Wraps a native curve. The kernel stand-in hands out a copy for each segment, so the
        /// wrapper owns it whatever the flag says.
        /// </summary>
        internal static unsafe Curve3d convertFromNativeCurve(McGeCurve3d* crv, GeEntityDelFlag atDel)
        {
            return Wrap(GeHandles.Take<GeCurve>(crv));
        }

        /// <summary>
        /// Equal curves: the same points from start to end, or (when asked) from end to start.
        /// The last argument is -1 from every caller: the whole curve is compared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualGeometry(Curve3d OtherCurve, Tolerance tol, [MarshalAs(UnmanagedType.U1)] bool bCheckReversedCase, int reserved)
        {
            if ((object)OtherCurve == null)
                return false;
            GeCurve a = Crv, b = OtherCurve.Crv;
            if (!a.Bounded || !b.Bounded)
                return GeCompare.Equal(a, b, tol);
            for (int pass = 0; pass < (bCheckReversedCase ? 2 : 1); pass++)
            {
                bool equal = Math.Abs(a.Length - b.Length) <= tol.EqualPoint;
                for (int i = 0; i <= 16 && equal; i++)
                {
                    double f = i / 16.0;
                    Point3d p = a.Eval(a.Lower + (a.Upper - a.Lower) * f);
                    equal = b.DistanceTo(p) <= tol.EqualPoint;
                }
                Point3d first = pass == 0 ? b.StartPoint : b.EndPoint;
                if (equal && a.StartPoint.IsEqualTo(first, tol))
                    return true;
            }
            return false;
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geCurve3d; }
        }

        /// <summary>The start point when the curve has one (a bounded curve).</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasStartPoint(ref Point3d startPoint)
        {
            if (!Crv.Bounded)
                return false;
            startPoint = Crv.StartPoint;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasEndPoint(ref Point3d endPoint)
        {
            if (!Crv.Bounded)
                return false;
            endPoint = Crv.EndPoint;
            return true;
        }

        public Interval GetInterval()
        {
            return new Interval(Crv.Lower, Crv.Upper, 1e-12);
        }

        /// <summary>Trims (or extends) a line, segment or arc to the interval of parameters.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetInterval(Interval intrv)
        {
            GeCurve c = Crv;
            GeLineSeg seg = c as GeLineSeg;
            GeArc arc = c as GeArc;
            if (seg != null)
            {
                Point3d p0 = seg.Eval(intrv.Lower), p1 = seg.Eval(intrv.Upper);
                seg.P0 = p0;
                seg.P1 = p1;
                seg.T0 = intrv.Lower;
                seg.T1 = intrv.Upper;
                return true;
            }
            if (arc != null)
            {
                arc.StartAng = intrv.Lower;
                arc.EndAng = intrv.Upper;
                return true;
            }
            return false;
        }

        public double ParamOf(Point3d pnt)
        {
            return Crv.ParamOf(pnt);
        }

        public double ParamOf(Point3d pnt, Tolerance tol)
        {
            return Crv.ParamOf(pnt);
        }

        public Point3d EvalPoint(double param)
        {
            return Crv.Eval(param);
        }

        public double DistanceTo(Point3d pnt)
        {
            return Crv.DistanceTo(pnt);
        }

        public double DistanceTo(Point3d pnt, Tolerance tol)
        {
            return Crv.DistanceTo(pnt);
        }

        public double DistanceTo(Curve3d curve)
        {
            return DistanceTo(curve, Tolerance.Global);
        }

        public double DistanceTo(Curve3d curve, Tolerance tol)
        {
            return GeIntersect.Distance(Crv, curve.Crv, Vector3d.ZAxis, tol.EqualPoint);
        }

        public Point3d ClosestPointTo(Point3d pnt)
        {
            return Crv.ClosestPoint(pnt);
        }

        public Point3d ClosestPointTo(Point3d pnt, Tolerance tol)
        {
            return Crv.ClosestPoint(pnt);
        }

        /// <summary>The point of this curve nearest the other curve, and the other's point near it.</summary>
        public Point3d ClosestPointTo(Curve3d curve, out Point3d pntOnOtherCrv, Tolerance tol)
        {
            GeCurve a = Crv, b = curve.Crv;
            var hits = GeIntersect.Curves(a, b, Vector3d.ZAxis, tol.EqualPoint);
            if (hits.Count > 0)
            {
                pntOnOtherCrv = hits[0].Point;
                return hits[0].Point;
            }
            // the nearest of the ends of each curve to the other, refined from both sides
            Point3d best = a.StartPoint, other = b.ClosestPoint(best);
            foreach (Point3d p in new[] { a.StartPoint, a.EndPoint })
                if (b.DistanceTo(p) < best.DistanceTo(other))
                {
                    best = p;
                    other = b.ClosestPoint(p);
                }
            foreach (Point3d q in new[] { b.StartPoint, b.EndPoint })
            {
                Point3d p = a.ClosestPoint(q);
                if (p.DistanceTo(q) < best.DistanceTo(other))
                {
                    best = p;
                    other = q;
                }
            }
            for (int i = 0; i < 32; i++)
            {
                Point3d p = a.ClosestPoint(other), q = b.ClosestPoint(p);
                if (p.DistanceTo(q) >= best.DistanceTo(other))
                    break;
                best = p;
                other = q;
            }
            pntOnOtherCrv = other;
            return best;
        }

        /// <summary>True when the parameter lies in the curve's interval.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOn(double param, Tolerance tol)
        {
            return param >= Crv.Lower - tol.EqualPoint && param <= Crv.Upper + tol.EqualPoint;
        }

        /// <summary>True when the curve has shrunk to a point (no longer than the tolerance).</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDegenerate(out GeEntityId degenerateType, Tolerance tol)
        {
            degenerateType = Type;
            if (!Crv.Bounded || Crv.Length > tol.EqualPoint)
                return false;
            degenerateType = GeEntityId.kPoint;
            return true;
        }

        public Point3dOnCurve GetClosestPointTo(Point3d pnt)
        {
            return new Point3dOnCurve(this, Crv.ParamOf(pnt));
        }

        public Point3dOnCurve GetClosestPointTo(Point3d pnt, Tolerance tol)
        {
            return GetClosestPointTo(pnt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsClosed()
        {
            return Crv.IsClosed(GeCurve.Scaled(Tolerance.Global.EqualPoint, Crv.StartPoint));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsClosed(Tolerance tol)
        {
            return Crv.IsClosed(tol.EqualPoint);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPlanar(out Plane3d plane)
        {
            return IsPlanar(out plane, Tolerance.Global);
        }

        /// <summary>True when the curve lies in one plane; a line gives a plane through it.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPlanar(out Plane3d plane, Tolerance tol)
        {
            plane = null;
            GeCurve c = Crv;
            GeArc arc = c as GeArc;
            if (arc != null)
            {
                plane = new Plane3d(arc.Center, arc.Normal);
                return true;
            }
            GePline pline = c as GePline;
            List<Point3d> pts = c.ExtentPoints();
            Vector3d normal = pline != null ? pline.Normal : Vector3d.Zero;
            if (pline == null || pline.Vertices.Exists(v => v.Curve != null))
            {
                // the normal of the first three points that span a plane
                normal = Vector3d.Zero;
                for (int i = 2; i < pts.Count && normal.IsZeroLength(tol); i++)
                    normal = (pts[1] - pts[0]).CrossProduct(pts[i] - pts[0]);
                if (normal.IsZeroLength(tol))
                    normal = (c.EndPoint - c.StartPoint).GetPerpendicularVector();
            }
            GePlane gp = new GePlane(pts.Count > 0 ? pts[0] : Point3d.Origin, normal);
            foreach (Point3d p in pts)
                if (Math.Abs(gp.SignedDistance(p)) > tol.EqualPoint)
                    return false;
            plane = new Plane3d(gp.Origin, gp.Normal);
            return true;
        }

        public double GetLength()
        {
            return Crv.Length;
        }

        /// <summary>The length between two parameters.</summary>
        public double Length(double fromParam, double toParam)
        {
            return Crv.LengthBetween(Math.Min(fromParam, toParam), Math.Max(fromParam, toParam));
        }

        /// <summary>The box of the whole curve.</summary>
        public BoundBlock boundBlock()
        {
            return OrthoBoundBlock();
        }

        /// <summary>The box of the curve over the interval (world axes).</summary>
        public virtual BoundBlock boundBlock(Interval intrv)
        {
            return OrthoBoundBlock(intrv);
        }

        /// <summary>The box (along the world axes) of the whole curve.</summary>
        public BoundBlock OrthoBoundBlock()
        {
            return BoxOf(Crv);
        }

        public virtual BoundBlock OrthoBoundBlock(Interval intrv)
        {
            GeCurve c = Crv;
            if (intrv.Lower > c.Lower || intrv.Upper < c.Upper)
                c = c.Sub(Math.Max(intrv.Lower, c.Lower), Math.Min(intrv.Upper, c.Upper));
            return BoxOf(c);
        }

        private static BoundBlock BoxOf(GeCurve c)
        {
            BoundBlock bb = new BoundBlock(true);
            foreach (Point3d p in c.ExtentPoints())
                bb.ExtendTo(p);
            return bb;
        }

        /// <summary>Splits the curve at the parameter into the parts before and after it.</summary>
        public void GetSplitCurves(double param, out Curve3d piece1, out Curve3d piece2)
        {
            GeCurve c = Crv;
            piece1 = param > c.Lower ? Wrap(c.Sub(c.Lower, Math.Min(param, c.Upper))) : null;
            piece2 = param < c.Upper ? Wrap(c.Sub(Math.Max(param, c.Lower), c.Upper)) : null;
        }

        public GeEntity3d Project(Plane3d plane, Vector3d projectDir)
        {
            return Project(plane, projectDir, Tolerance.Global);
        }

        /// <summary>
        /// The curve moved along projectDir onto the plane. Lines and line polylines project point
        /// by point; a curve with arcs projects when it lies in a plane parallel to the target (the
        /// projection is then a translation); otherwise there is no result (null).
        /// </summary>
        public GeEntity3d Project(Plane3d plane, Vector3d projectDir, Tolerance tol)
        {
            GePlane target = plane.Pln;
            if (Math.Abs(projectDir.DotProduct(target.Normal)) <= tol.EqualVector)
                return null;
            GeCurve c = (GeCurve)Crv.Copy();
            List<Point3d> pts = c.ExtentPoints();
            double d0 = target.SignedDistance(pts[0]);
            bool flat = pts.TrueForAll(p => Math.Abs(target.SignedDistance(p) - d0) <= tol.EqualPoint);
            GePline pline = c as GePline;
            if (flat)
                c.Transform(Matrix3d.Displacement(target.Project(pts[0], projectDir) - pts[0]));
            else if (c is GeLineSeg || c is GeLine || (pline != null && pline.Vertices.TrueForAll(v => v.Bulge == 0 && v.Curve == null)))
            {
                GeLineSeg seg = c as GeLineSeg;
                GeLine line = c as GeLine;
                if (seg != null)
                {
                    seg.P0 = target.Project(seg.P0, projectDir);
                    seg.P1 = target.Project(seg.P1, projectDir);
                }
                else if (line != null)
                    c = new GeLine(target.Project(line.Origin, projectDir), target.Project(line.Origin + line.Dir, projectDir) - target.Project(line.Origin, projectDir));
                else
                {
                    foreach (GeVertex v in pline.Vertices)
                        v.Point = target.Project(v.Point, projectDir);
                    pline.Normal = target.Normal;
                }
            }
            else
                return null;
            return Wrap(c);
        }

        public GeEntity3d OrthoProject(Plane3d plane)
        {
            return Project(plane, plane.Normal, Tolerance.Global);
        }

        public GeEntity3d OrthoProject(Plane3d plane, Tolerance tol)
        {
            return Project(plane, plane.Normal, tol);
        }

        /// <summary>
        /// The offset of the curve by distance towards planeNormal x tangent. A polyline goes
        /// through its trimmed offset; a line or arc gives its offset curve, none when an arc
        /// shrinks to nothing.
        /// </summary>
        public List<Curve3d> GetTrimmedOffset(double distance, Vector3d planeNormal, GeOffsetCrvExtType extType, Tolerance tol)
        {
            Polyline3d pline = this as Polyline3d;
            if (pline != null)
            {
                Polyline3d.PolylineOffsetData data = new Polyline3d.PolylineOffsetData { Distance = distance, Normal = planeNormal, ExtensionType = extType, Tolerance = tol };
                if (!pline.GetTrimmedOffset(data))
                    return null;
                return data.Result.ConvertAll(p => (Curve3d)p);
            }
            GeCurve offset = Crv.Offset(distance, planeNormal, tol.EqualPoint);
            List<Curve3d> result = new List<Curve3d>();
            if (offset != null)
                result.Add(Wrap(offset));
            return result;
        }
    }
}
