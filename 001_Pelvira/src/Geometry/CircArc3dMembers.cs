/*
 * Gives the arc, elliptical-arc and curve-intersection wrappers their data by casting the attached
 * kernel object and reading or writing its fields. Public constructors build a new kernel object
 * and attach it. The internal flag-only constructors attach nothing, so a caller such as
 * MakeArcWithBulge must call Attach next. Line and arc intersections both go through
 * GeIntersect.Curves in the plane of the arc's normal and report at most two points, while
 * CurveCurveInt3d keeps its two source curves so that its hits can be turned back into points on
 * them.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The members of CircArc3d beside its native shell: the arc's data and intersections.</summary>
    public partial class CircArc3d
    {
        /// <summary>
        /// The cast assumes the attached kernel object is a GeArc; any other object makes every
        /// member below throw.
        /// </summary>
        internal GeArc Arc
        {
            get { return (GeArc)GeObj; }
        }

        /// <summary>
        /// Leaves the wrapper empty until Attach is called.
        /// </summary>
        internal CircArc3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>The full circle about center in the plane of normal.</summary>
        public CircArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0.0, 2.0 * Math.PI)
        {
        }

        /// <summary>The arc from startAng to endAng, measured from refVec counter-clockwise about normal.</summary>
        public CircArc3d(Point3d center, Vector3d normal, Vector3d refVec, double radius, double startAng, double endAng)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GeArc(center, normal, refVec, radius, startAng, endAng));
        }

        /// <summary>The arc through three points.</summary>
        public CircArc3d(Point3d startPoint, Point3d pnt, Point3d endPoint)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // The centre is found relative to startPoint from a = pnt - startPoint and b =
            // endPoint - startPoint, with n = a x b as the arc's normal.
            Vector3d a = pnt - startPoint, b = endPoint - startPoint;
            Vector3d n = a.CrossProduct(b);
            // centre of the circumscribed circle
            Vector3d toCenter = (n.CrossProduct(a) * b.LengthSqrd - n.CrossProduct(b) * a.LengthSqrd) / (2.0 * n.LengthSqrd);
            // Example: start (0,0,0), pnt (1,1,0), end (2,0,0) give a=(1,1,0), b=(2,0,0),
            // n=(0,0,-2); the numerator is (8,-8,0)-(0,-8,0)=(8,0,0), over 8 gives centre (1,0,0)
            // and radius 1. Collinear points make n zero and the centre non-finite.
            Point3d center = startPoint + toCenter;
            // refVec points from the centre to startPoint, so angle 0 is the start; the sweep
            // first covers the full circle.
            GeArc arc = new GeArc(center, n, startPoint - center, toCenter.Length, 0.0, 2.0 * Math.PI);
            // The end angle is then cut back to endPoint's angle; in the example the turn about -Z
            // runs from (0,0) through (1,1) to (2,0).
            arc.EndAng = arc.AngleOf(endPoint);
            Attach(arc);
        }

        public CircArc3d()
            : this(Point3d.Origin, Vector3d.ZAxis, 1.0)
        {
        }

        /// <summary>
        /// The arc from startPoint to endPoint whose bulge (tan of a quarter of the sweep) turns
        /// about normal; a zero bulge gives no arc.
        /// </summary>
        public static CircArc3d MakeArcWithBulge(Point3d startPoint, Point3d endPoint, Vector3d normal, double bulge, Tolerance tol)
        {
            // The result is null whenever FromBulge gives nothing or something other than a GeArc.
            // For example, bulge 1 means a quarter-sweep of 45°, which is a half circle.
            GeArc arc = GeArc.FromBulge(startPoint, endPoint, normal, bulge, tol.EqualPoint) as GeArc;
            if (arc == null)
                return null;
            // The flag-only constructor is used so that no default arc is built before the
            // computed one is attached.
            CircArc3d result = new CircArc3d(GeEntityDelFlag.kOwnIt);
            result.Attach(arc);
            return result;
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geCircArc3d; }
        }

        public Point3d Center
        {
            get { return Arc.Center; }
            set { Arc.Center = value; }
        }

        public Vector3d Normal
        {
            get { return Arc.Normal; }
        }

        public Vector3d RefVector
        {
            get { return Arc.RefVec; }
        }

        public double Radius
        {
            get { return Arc.Radius; }
            set { Arc.Radius = value; }
        }

        public double StartAng
        {
            get { return Arc.StartAng; }
            set { Arc.StartAng = value; }
        }

        public double EndAng
        {
            get { return Arc.EndAng; }
            set { Arc.EndAng = value; }
        }

        public Point3d StartPoint
        {
            get { return Arc.StartPoint; }
        }

        public Point3d EndPoint
        {
            get { return Arc.EndPoint; }
        }

        public Point3d MidPoint
        {
            // The arc is evaluated at the mean of its angles; angles 0 and π give the point at
            // π/2.
            get { return Arc.Eval((Arc.StartAng + Arc.EndAng) / 2.0); }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out int intn, out Point3d p1, out Point3d p2)
        {
            // These shorter overloads use the global tolerance.
            return IntersectWith(line, out intn, out p1, out p2, Tolerance.Global);
        }

        /// <summary>The points (none, one or two) where the line meets the arc.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out int intn, out Point3d p1, out Point3d p2, Tolerance tol)
        {
            return Intersect(line, out intn, out p1, out p2, tol);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(CircArc3d arc, out int intn, out Point3d p1, out Point3d p2)
        {
            return IntersectWith(arc, out intn, out p1, out p2, Tolerance.Global);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(CircArc3d arc, out int intn, out Point3d p1, out Point3d p2, Tolerance tol)
        {
            return Intersect(arc, out intn, out p1, out p2, tol);
        }

        private bool Intersect(Curve3d other, out int intn, out Point3d p1, out Point3d p2, Tolerance tol)
        {
            // The intersection is computed in the plane of this arc's normal, with the point
            // tolerance as the match distance.
            var hits = GeIntersect.Curves(Arc, other.Crv, Arc.Normal, tol.EqualPoint);
            // Any hits past the second are dropped.
            intn = Math.Min(hits.Count, 2);
            // Unfilled outputs are set to the origin, so intn and not the points tells how many
            // are real.
            p1 = intn > 0 ? hits[0].Point : Point3d.Origin;
            p2 = intn > 1 ? hits[1].Point : Point3d.Origin;
            return intn > 0;
        }
    }

    public partial class EllipArc3d
    {
        internal GeEllipArc Ellipse
        {
            get { return (GeEllipArc)GeObj; }
        }

        internal EllipArc3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        public EllipArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius, double startAng, double endAng)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GeEllipArc(center, majorAxis, minorAxis, majorRadius, minorRadius, startAng, endAng));
        }

        internal unsafe EllipArc3d(McGeEllipArc3d* pExt)
            : this(pExt, GeEntityDelFlag.kOwnIt)
        {
        }

        public EllipArc3d()
            : this(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, 1.0, 1.0, 0.0, 2.0 * Math.PI)
        {
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geEllipArc3d; }
        }

        public Point3d Center { get { return Ellipse.Center; } }
        public Vector3d MajorAxis { get { return Ellipse.MajorAxis; } }
        public Vector3d MinorAxis { get { return Ellipse.MinorAxis; } }
        /// <summary>
        /// Swapping the axes or reversing the minor axis flips this normal.
        /// </summary>
        public Vector3d Normal { get { return Ellipse.MajorAxis.CrossProduct(Ellipse.MinorAxis); } }
        public double MajorRadius { get { return Ellipse.MajorRadius; } set { Ellipse.MajorRadius = value; } }
        public double MinorRadius { get { return Ellipse.MinorRadius; } set { Ellipse.MinorRadius = value; } }
        public double StartAng { get { return Ellipse.StartAng; } }
        public double EndAng { get { return Ellipse.EndAng; } }
        public Point3d StartPoint { get { return Ellipse.StartPoint; } }
        public Point3d EndPoint { get { return Ellipse.EndPoint; } }
    }

    public partial class CurveCurveInt3d
    {
        internal GeCurveCurveInt Int
        {
            get { return (GeCurveCurveInt)GeObj; }
        }

        /// <summary>
        /// These are kept so that hit parameters can be given back as points on the caller's own
        /// curve objects.
        /// </summary>
        private Curve3d m_curve1, m_curve2;

        /// <summary>The intersections of two curves in the plane of planeNormal.</summary>
        public CurveCurveInt3d(Curve3d curve1, Curve3d curve2, Vector3d planeNormal, Tolerance tol)
            : base(GeEntityDelFlag.kOwnIt)
        {
            m_curve1 = curve1;
            m_curve2 = curve2;
            Attach(new GeCurveCurveInt(curve1.Crv, curve2.Crv, planeNormal, tol.EqualPoint));
        }

        /// <summary>
        /// Uses the XY plane and the global tolerance.
        /// </summary>
        public CurveCurveInt3d(Curve3d curve1, Curve3d curve2)
            : this(curve1, curve2, Vector3d.ZAxis, Tolerance.Global)
        {
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geCurveCurveInt3d; }
        }

        public int NumIntPoints
        {
            get { return Int.Hits.Count; }
        }

        public Point3dOnCurve GetPointOnCurve1(int idx)
        {
            // T1 is the parameter of hit idx on the first curve; idx runs from 0 to NumIntPoints -
            // 1.
            return new Point3dOnCurve(m_curve1, Int.Hits[idx].T1);
        }

        public Point3dOnCurve GetPointOnCurve2(int idx)
        {
            return new Point3dOnCurve(m_curve2, Int.Hits[idx].T2);
        }

        public Curve3d Curve1 { get { return m_curve1; } }
        public Curve3d Curve2 { get { return m_curve2; } }
    }
}
