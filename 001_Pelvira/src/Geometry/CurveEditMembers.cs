using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The curve members that 019's IFC object model (LorreVan) calls: moving, points at a
    /// distance, feet of normals, intersections of curves, orientation of a
    /// polyline, short forms of the polyline builders, arcs with new angles and reversed.
    /// </summary>
    public partial class GeEntity3d
    {
        /// <summary>Moves the entity by the vector and returns it.</summary>
        public GeEntity3d TranslateBy(Vector3d offset)
        {
            return (GeEntity3d)TransformBy(Matrix3d.Displacement(offset));
        }
    }

    public partial class Curve3d
    {
        /// <summary>The parameter of a point of the curve; false when the point is not on it.</summary>
        public bool GetParamAtPoint(Point3d point, out double param)
        {
            param = Crv.ParamOf(point);
            return Crv.IsOn(point, Tolerance.Global.EqualPoint * 1e6);
        }

        /// <summary>The point at the distance along the curve from its start; false beyond its ends.</summary>
        public bool GetPointAtDist(double distance, ref Point3d point)
        {
            GeCurve c = Crv;
            if (distance < 0.0 || distance > c.Length + 1e-9)
                return false;
            double lo = c.Lower, hi = c.Upper;
            for (int i = 0; i < 100; i++)
            {
                double mid = (lo + hi) / 2.0;
                if (c.LengthBetween(c.Lower, mid) < distance) lo = mid; else hi = mid;
            }
            point = c.Eval((lo + hi) / 2.0);
            return true;
        }

        /// <summary>The foot of the normal from the point to the curve.</summary>
        public bool GetNormalPoint(Point3d point, out Point3dOnCurve pointOnCurve, Tolerance tol)
        {
            pointOnCurve = GetClosestPointTo(point, tol);
            return pointOnCurve != null;
        }

        /// <summary>The points where the curves cross or touch, in the order along this curve.</summary>
        public bool IntersectWith(Curve3d other, out List<Point3d> points, Tolerance tol)
        {
            points = GeIntersect.Curves(Crv, other.Crv, Vector3d.ZAxis, tol.EqualPoint)
                .OrderBy(h => h.T1).Select(h => h.Point).ToList();
            return points.Count > 0;
        }

        public bool IntersectWith(Curve3d other, out List<Point3d> points)
        {
            return IntersectWith(other, out points, new Tolerance(1e-6));
        }
    }

    public partial class Polyline3d
    {
        /// <summary>
        /// Whether the closed polyline turns clockwise about the normal; a zero normal is set to
        /// the one about which it turns counter-clockwise.
        /// </summary>
        public bool IsClockWise(ref Vector3d normal)
        {
            var pts = Points.ToList();
            Vector3d area = Vector3d.Zero;
            for (int i = 0; i < pts.Count; i++)
            {
                Point3d a = pts[i], b = pts[(i + 1) % pts.Count];
                area += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (normal.IsZeroLength())
            {
                normal = area.GetNormal();
                return false;
            }
            return area.DotProduct(normal) < 0.0;
        }

        public bool Optimize()
        {
            return Optimize(true, new Tolerance(1e-6));
        }

        public bool Optimize(bool fLinkSequentialNURBs)
        {
            return Optimize(fLinkSequentialNURBs, new Tolerance(1e-6));
        }

        /// <summary>Appends the curve with the given widths.</summary>
        public bool AddGeometry(Curve3d curve, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd, bool fAutoLinkNurbs, Tolerance tol)
        {
            return Segments.AddCurve(curve, startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd, fAutoLinkNurbs, tol);
        }

        public partial class SegmentDataOfPolyline
        {
            public bool AddSegment(EllipArc3d arc)
            {
                return AddSegment(arc, 0.0, 0.0, new Tolerance(1e-6));
            }
        }
    }

    public partial class LineSeg3d
    {
        public Point3d MidlePoint
        {
            get { return StartPoint + (EndPoint - StartPoint) / 2.0; }
        }
    }

    public partial class Line3d
    {
        /// <summary>Makes this the line through the two points.</summary>
        public void Set(Point3d p1, Point3d p2)
        {
            GeLine line = (GeLine)GeObj;
            line.Origin = p1;
            line.Dir = p2 - p1;
        }
    }

    public partial class CircArc3d
    {
        /// <summary>A copy of the arc.</summary>
        public CircArc3d(CircArc3d arc)
            : this(arc.Center, arc.Normal, arc.RefVector, arc.Radius, arc.StartAng, arc.EndAng)
        {
        }

        public void SetAngles(double startAng, double endAng)
        {
            Arc.StartAng = startAng;
            Arc.EndAng = endAng;
        }

        /// <summary>Runs the arc the other way: the same points, from its end to its start.</summary>
        public void ReverseParam()
        {
            double sweep = Arc.EndAng - Arc.StartAng;
            Arc.RefVec = Arc.RefVec.RotateBy(Arc.EndAng, Arc.Normal);
            Arc.Normal = Arc.Normal.Negate();
            Arc.StartAng = 0.0;
            Arc.EndAng = sweep;
        }

        /// <summary>The tangent line of the arc at its point nearest to the given one.</summary>
        public bool Tangent(Point3d point, out Line3d tangent)
        {
            double t = Arc.ParamOf(point);
            tangent = new Line3d(Arc.Eval(t), Arc.Deriv(t));
            return true;
        }
    }

    public partial class EllipArc3d
    {
        /// <summary>The whole ellipse.</summary>
        public EllipArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius)
            : this(center, majorAxis, minorAxis, majorRadius, minorRadius, 0.0, 2.0 * Math.PI)
        {
        }

        public void SetAngles(double startAng, double endAng)
        {
            Ellipse.StartAng = startAng;
            Ellipse.EndAng = endAng;
        }

        /// <summary>Runs the arc the other way: the same points, from its end to its start.</summary>
        public void ReverseParam()
        {
            double start = Ellipse.StartAng, end = Ellipse.EndAng;
            Ellipse.MinorAxis = Ellipse.MinorAxis.Negate();
            Ellipse.StartAng = -end;
            Ellipse.EndAng = -start;
        }
    }

    public partial class Plane3d
    {
        /// <summary>Whether the planes are the same plane: parallel, and a point of one on the other.</summary>
        public bool IsCoplanarTo(Plane3d plane, Tolerance tol)
        {
            return Normal.IsParallelTo(plane.Normal, tol)
                && Math.Abs((plane.Origin - Origin).DotProduct(Normal.GetNormal())) <= tol.EqualPoint;
        }

        public bool IsCoplanarTo(Plane3d plane)
        {
            return IsCoplanarTo(plane, Tolerance.Global);
        }
    }

    public partial class Point3dOnCurve
    {
        /// <summary>The point itself.</summary>
        public Point3d Point()
        {
            return Pnt3d;
        }
    }

    public partial struct Point3d
    {
        /// <summary>The coordinates x, y, z.</summary>
        public double[] ToArray()
        {
            return new[] { X, Y, Z };
        }
    }
}
