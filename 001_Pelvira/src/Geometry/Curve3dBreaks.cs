using System;
using System.Collections.Generic;

namespace Pelvira.Geometry
{
    // What 012's 2D break asks of curves, lines and planes: the closest points of two curves, a
    // curve's segments, a line set from a point and a direction, where a plane crosses a curve
    // or another plane.
    public partial class Curve3d
    {
        /// <summary>How finely the curves are sampled to start the search of their closest points.</summary>
        private const int ClosestSamples = 128;

        /// <summary>
        /// The points of this curve and another that are closest to each other: the best pair of
        /// a sampling of this curve (each sample with its closest point on the other), then
        /// improved by projecting each point onto the other curve in turn.
        /// </summary>
        public bool GetClosestPointTo(Curve3d other, out Point3dOnCurve onThis, out Point3dOnCurve onOther, Tolerance tol)
        {
            onThis = onOther = null;
            if ((object)other == null)
                return false;
            Interval range = GetInterval();
            double bestThis = range.Lower, bestOther = other.ParamOf(EvalPoint(range.Lower)), best = double.MaxValue;
            for (int i = 0; i <= ClosestSamples; i++)
            {
                double param = range.Lower + (range.Upper - range.Lower) * i / ClosestSamples;
                Point3d point = EvalPoint(param);
                double otherParam = other.ParamOf(point);
                double distance = point.DistanceTo(other.EvalPoint(otherParam));
                if (distance < best)
                {
                    best = distance;
                    bestThis = param;
                    bestOther = otherParam;
                }
            }
            for (int i = 0; i < 20; i++)
            {
                bestThis = ParamOf(other.EvalPoint(bestOther));
                bestOther = other.ParamOf(EvalPoint(bestThis));
            }
            onThis = new Point3dOnCurve(this, bestThis);
            onOther = new Point3dOnCurve(other, bestOther);
            return true;
        }

        /// <summary>The curve's segments (a curve that is not a polyline is its own one).</summary>
        public List<Curve3d> Explode()
        {
            int[] indexes = null;
            return Explode(ref indexes);
        }
    }

    public partial class Line3d
    {
        /// <summary>Makes the line pass through a point along a direction.</summary>
        public void Set(Point3d point, Vector3d direction)
        {
            Set(point, point + direction);
        }
    }

    public partial class Plane3d
    {
        /// <summary>The line where this plane meets another; false when they are parallel.</summary>
        public bool IntersectWith(Plane3d other, out Line3d line, Tolerance tol)
        {
            line = null;
            if ((object)other == null)
                return false;
            Vector3d n1 = Normal, n2 = other.Normal;
            Vector3d direction = n1.CrossProduct(n2);
            if (direction.Length <= tol.EqualVector)
                return false;
            double d1 = n1.DotProduct(PointOnPlane.GetAsVector());
            double d2 = n2.DotProduct(other.PointOnPlane.GetAsVector());
            Vector3d through = (n2 * d1 - n1 * d2).CrossProduct(direction) * (1.0 / direction.LengthSqrd);
            line = new Line3d(Point3d.Origin + through, direction);
            return true;
        }

        /// <summary>How finely a curve is sampled to find where it crosses a plane.</summary>
        private const int CrossingSamples = 256;

        /// <summary>
        /// The points where a curve crosses (or touches) the plane, in the order along the curve;
        /// false when there are none. The curve is sampled and each change of side is narrowed by
        /// halving.
        /// </summary>
        public bool Mcs_intersectWithCurve(Curve3d curve, ref List<Point3d> points, Tolerance tol)
        {
            points = new List<Point3d>();
            if ((object)curve == null)
                return false;
            double eps = tol.EqualPoint;
            Interval range = curve.GetInterval();
            double step = (range.Upper - range.Lower) / CrossingSamples;
            double previousParam = range.Lower;
            double previous = SignedDistanceTo(curve.EvalPoint(previousParam));
            if (Math.Abs(previous) <= eps)
                points.Add(curve.EvalPoint(previousParam));
            for (int i = 1; i <= CrossingSamples; i++)
            {
                double param = i == CrossingSamples ? range.Upper : range.Lower + step * i;
                double distance = SignedDistanceTo(curve.EvalPoint(param));
                if (Math.Abs(distance) <= eps)
                    points.Add(curve.EvalPoint(param));
                else if (Math.Abs(previous) > eps && Math.Sign(distance) != Math.Sign(previous))
                {
                    double low = previousParam, high = param, lowDistance = previous;
                    for (int k = 0; k < 60; k++)
                    {
                        double middle = (low + high) / 2;
                        double middleDistance = SignedDistanceTo(curve.EvalPoint(middle));
                        if (Math.Sign(middleDistance) == Math.Sign(lowDistance))
                        {
                            low = middle;
                            lowDistance = middleDistance;
                        }
                        else
                            high = middle;
                    }
                    points.Add(curve.EvalPoint((low + high) / 2));
                }
                previousParam = param;
                previous = distance;
            }
            return points.Count != 0;
        }
    }
}
