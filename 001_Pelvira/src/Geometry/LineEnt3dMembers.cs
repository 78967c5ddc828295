/*
 * Adds line-specific members to the linear entity classes, all working on the curve object each
 * instance holds in Crv. LineEnt3d derives a direction and a point from that curve and builds its
 * parallel, colinear and intersection tests on those two values. Line3d and LineSeg3d construct
 * and attach their native curve and expose its points. Bounded and unbounded curves are told apart
 * by Crv.Bounded, and the overloads without a Tolerance argument use Tolerance.Global.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>The members of the linear entities beside their native shells: points, direction, intersections.</summary>
    public partial class LineEnt3d
    {
        /// <summary>The direction of the line (unit vector from start to end).</summary>
        public Vector3d Direction
        {
            // Takes the derivative at the lower parameter of a bounded curve, or at 0 for an
            // unbounded one, and normalizes it; the result's length therefore says nothing about
            // the segment's length.
            get { return Crv.Deriv(Crv.Bounded ? Crv.Lower : 0.0).GetNormal(); }
        }

        /// <summary>The unbounded line through this one.</summary>
        public Line3d Line
        {
            // A segment yields the unbounded line through its start along its direction; a new
            // object is built on each read.
            get { return new Line3d(PointOnLine, Direction); }
        }

        public Point3d PointOnLine
        {
            // An unbounded curve is cast to GeLine, so a curve of any other type throws
            // InvalidCastException here.
            get { return Crv.Bounded ? Crv.StartPoint : ((GeLine)Crv).Origin; }
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geLinearEnt3d; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParallelTo(LineEnt3d line)
        {
            return IsParallelTo(line, Tolerance.Global);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsParallelTo(LineEnt3d line, Tolerance tol)
        {
            // Only directions are compared, so two segments far apart still count as parallel.
            return Direction.IsParallelTo(line.Direction, tol);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsColinearTo(LineEnt3d line)
        {
            return IsColinearTo(line, Tolerance.Global);
        }

        /// <summary>Parallel and on one unbounded line.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsColinearTo(LineEnt3d line, Tolerance tol)
        {
            // Parallelism is tested first; once the directions agree, the distance from one point
            // of the other line to this unbounded line decides the result.
            if (!IsParallelTo(line, tol))
                return false;
            // For example, a segment along the x axis and one from (5,0,0) to (7,0,0) count as
            // colinear even though they don't overlap, since the distance is 0.
            return new GeLine(PointOnLine, Direction).DistanceTo(line.PointOnLine) <= tol.EqualPoint;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out Point3d intPnt)
        {
            return IntersectWith(line, out intPnt, Tolerance.Global);
        }

        /// <summary>The single intersection point of two non-parallel lines (within their bounds).</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IntersectWith(LineEnt3d line, out Point3d intPnt, Tolerance tol)
        {
            // Assigned first so that the out parameter holds the origin on every false return.
            intPnt = Point3d.Origin;
            // Parallel lines, colinear ones included, report no intersection even when they
            // overlap.
            if (IsParallelTo(line, tol))
                return false;
            var hits = GeIntersect.Curves(Crv, line.Crv, Direction.CrossProduct(line.Direction), tol.EqualPoint);
            if (hits.Count == 0)
                return false;
            // Only the first hit is used; any further hits are ignored.
            intPnt = hits[0].Point;
            return true;
        }
    }

    public partial class Line3d
    {
        /// <summary>
        /// Passes the deletion flag through unchanged and attaches nothing; the public constructors
        /// below pass kOwnIt and attach a newly built native curve.
        /// </summary>
        internal Line3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>The unbounded line through two points.</summary>
        public Line3d(Point3d pnt1, Point3d pnt2)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // The direction is the raw difference, not normalized; coincident points give a zero
            // vector.
            Attach(new GeLine(pnt1, pnt2 - pnt1));
        }

        /// <summary>The unbounded line through a point along a direction.</summary>
        public Line3d(Point3d pnt, Vector3d vec)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GeLine(pnt, vec));
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geLine3d; }
        }
    }

    public partial class LineSeg3d
    {
        internal LineSeg3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        public LineSeg3d(Point3d pnt1, Point3d pnt2)
            : base(GeEntityDelFlag.kOwnIt)
        {
            Attach(new GeLineSeg(pnt1, pnt2));
        }

        /// <summary>The segment from a point along a vector (its length the vector's).</summary>
        public LineSeg3d(Point3d pnt, Vector3d vec)
            : this(pnt, pnt + vec)
        {
        }

        /// <summary>
        /// A unit segment from the origin along the x axis.
        /// </summary>
        public LineSeg3d()
            : this(Point3d.Origin, new Point3d(1.0, 0.0, 0.0))
        {
        }

        public override GeEntityId Type
        {
            get { return GeEntityId.geLineSeg3d; }
        }

        public Point3d StartPoint
        {
            get { return ((GeLineSeg)Crv).P0; }
            // Moves only the start; the end point stays where it was.
            set { ((GeLineSeg)Crv).P0 = value; }
        }

        public Point3d EndPoint
        {
            get { return ((GeLineSeg)Crv).P1; }
            set { ((GeLineSeg)Crv).P1 = value; }
        }

        public Point3d MidPoint
        {
            // Evaluates the curve at parameter 0.5 rather than averaging the two end points.
            get { return Crv.Eval(0.5); }
        }

        public double Length
        {
            get { return Crv.Length; }
        }

        public void Set(Point3d pnt1, Point3d pnt2)
        {
            GeLineSeg seg = (GeLineSeg)Crv;
            // Both ends are written as given, with no reordering, so the segment's direction runs
            // from pnt1 to pnt2.
            seg.P0 = pnt1;
            seg.P1 = pnt2;
        }
    }
}
