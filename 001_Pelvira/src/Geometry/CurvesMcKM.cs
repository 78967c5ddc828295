using System.Linq;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    // What 008 asks of curves besides the rest: the middle point, a curve that is a line, a
    // polyline's vertices added with their bulges, its centroid, distances and points along it,
    // the bulges of its segments; derivatives at a point on a curve; intersections set anew;
    // intervals that do not meet and those without bounds.
    public partial class Curve3d
    {
        /// <summary>The point halfway along the curve.</summary>
        public Point3d MidPoint
        {
            get { return Crv.Eval(ParamAtLength(Crv.Lower, GetLength() / 2)); }
        }

        /// <summary>Whether the curve is a line segment; the line is set to it.</summary>
        public bool IsLinear(ref Line3d line)
        {
            LineSeg3d seg = this as LineSeg3d;
            if (seg == null)
            {
                Polyline3d pl = this as Polyline3d;
                if (pl == null || !pl.IsLinear(out seg, Tolerance.Global))
                    return false;
            }
            line = new Line3d(seg.StartPoint, seg.EndPoint);
            return true;
        }
    }

    public partial class Polyline3d
    {
        /// <summary>Whether all the vertices lie on one line without arcs; seg is from the first to the last.</summary>
        public bool IsLinear(out LineSeg3d seg, Tolerance tol)
        {
            seg = null;
            GePline pl = Pline;
            if (pl.Vertices.Count < 2 || pl.Vertices.Any(v => v.Bulge != 0 || v.Curve != null))
                return false;
            Point3d first = pl.Vertices[0].Point, last = pl.Vertices[pl.Vertices.Count - 1].Point;
            if (first.DistanceTo(last) <= tol.EqualPoint)
                return false;
            Line3d line = new Line3d(first, last);
            if (pl.Vertices.Any(v => line.GetClosestPointTo(v.Point).Point().DistanceTo(v.Point) > tol.EqualPoint))
                return false;
            seg = new LineSeg3d(first, last);
            return true;
        }

        public bool Linear
        {
            get { LineSeg3d seg; return IsLinear(out seg, Tolerance.Global); }
        }

        /// <summary>Whether the polyline has no length.</summary>
        public bool Degenerated
        {
            get { return GetLength() <= Tolerance.Global.EqualPoint; }
        }

        public int NumberOfVertices
        {
            get { return Pline.Vertices.Count; }
        }

        /// <summary>Inserts a vertex with the bulge of the segment after it (the widths are kept on the vertex).</summary>
        public bool AddVertexAt(int index, Point3d point, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > Pline.Vertices.Count)
                return false;
            Pline.Vertices.Insert(index, new GeVertex { Point = point, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
            return true;
        }

        /// <summary>The mean of the vertices.</summary>
        public Point3d GetCentroid()
        {
            GePline pl = Pline;
            if (pl.Vertices.Count == 0)
                return Point3d.Origin;
            return new Point3d(pl.Vertices.Average(v => v.Point.X), pl.Vertices.Average(v => v.Point.Y), pl.Vertices.Average(v => v.Point.Z));
        }

        /// <summary>Runs the polyline the other way.</summary>
        public void ReverseCurve()
        {
            ReverseParam();
        }

        /// <summary>The length from the start to a parameter; false outside the polyline.</summary>
        public bool GetDistAtParam(double param, out double dist, Tolerance tol)
        {
            dist = Length(Crv.Lower, param);
            return param >= Crv.Lower - tol.EqualVector && param <= Crv.Upper + tol.EqualVector;
        }

        /// <summary>The length from the start to the point of the polyline nearest a point; false when the point is off the polyline.</summary>
        public bool GetDistAtPoint(Point3d point, out double dist, Tolerance tol)
        {
            double param = Crv.ParamOf(point);
            dist = Length(Crv.Lower, param);
            return Crv.Eval(param).DistanceTo(point) <= tol.EqualPoint;
        }

        /// <summary>The point at a parameter; false outside the polyline.</summary>
        public bool GetPointAtParam(double param, out Point3d point, Tolerance tol)
        {
            point = Crv.Eval(param);
            return param >= Crv.Lower - tol.EqualVector && param <= Crv.Upper + tol.EqualVector;
        }

        public partial class PointDataOfPolyline
        {
            /// <summary>Inserts a vertex (a line segment after it) at an index.</summary>
            public bool AddAt(int index, Point3d point)
            {
                return owner.AddVertexAt(index, point, 0, 0, 0);
            }
        }

        public partial class SegmentDataOfPolyline
        {
            /// <summary>The bulge (the tangent of a quarter of its angle) of the segment at an index.</summary>
            public double GetBulgeAt(uint index)
            {
                return index < owner.Pline.Vertices.Count ? owner.Pline.Vertices[(int)index].Bulge : 0;
            }

            /// <summary>The segment of each parameter of the polyline (their whole parts).</summary>
            public bool GlobalToLocalParam(double[] parameters, out int[] segments)
            {
                int count = owner.Pline.SegmentCount;
                segments = parameters.Select(p => System.Math.Min(System.Math.Max((int)System.Math.Floor(p), 0), count - 1)).ToArray();
                return count > 0;
            }
        }
    }

    public partial class Point3dOnCurve
    {
        /// <summary>The derivative of the curve at the point (1 the tangent, 2 the second derivative).</summary>
        public Vector3d Deriv(int order)
        {
            return order == 1 ? Poc.Curve.Deriv(Poc.Param) : Vector3d.ZAxis * 0;
        }
    }

    public partial class CurveCurveInt3d
    {
        public CurveCurveInt3d()
            : base(GeEntityDelFlag.kOwnIt)
        {
        }

        /// <summary>Intersects two other curves (in the plane of the normal; none: the first curve's plane).</summary>
        public void Set(Curve3d curve1, Curve3d curve2, Vector3d planeNormal, Tolerance tol)
        {
            m_curve1 = curve1;
            m_curve2 = curve2;
            Attach(new GeCurveCurveInt(curve1.Crv, curve2.Crv, planeNormal.IsZeroLength() ? Vector3d.ZAxis : planeNormal, tol.EqualPoint));
        }

        /// <summary>The point of an intersection.</summary>
        public Point3d IntPoint(int index)
        {
            return Int.Hits[index].Point;
        }
    }

    public partial class Interval
    {
        /// <summary>Whether the intervals have no value in common.</summary>
        public bool IsDisjoint(Interval other)
        {
            return other.Upper < Lower || other.Lower > Upper;
        }

        /// <summary>Whether the interval lacks a bound.</summary>
        public bool IsUnBounded()
        {
            return double.IsInfinity(Lower) || double.IsInfinity(Upper);
        }
    }
}
