using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    // Going along a curve by distance, a polyline run the other way and its intersections with
    // another curve; merging and reading bound blocks; setting planes anew. Computed by the kernel.
    public partial class Curve3d
    {
        /// <summary>The length of the curve.</summary>
        public double LengthOfCurve
        {
            get { return GetLength(); }
        }

        /// <summary>The parameter at a length along the curve forward from a parameter.</summary>
        public double ParamAtLength(double fromParam, double length)
        {
            return ParamAtLength(fromParam, length, true);
        }

        /// <summary>The parameter at a distance from the start; false when the curve is shorter.</summary>
        public bool GetParamAtDist(double dist, out double param, Tolerance tol)
        {
            param = ParamAtLength(Crv.Lower, dist);
            return dist >= -tol.EqualPoint && dist <= GetLength() + tol.EqualPoint;
        }

        public bool GetParamAtDist(double dist, out double param)
        {
            return GetParamAtDist(dist, out param, Tolerance.Global);
        }
    }

    public partial class Polyline3d
    {
        /// <summary>Runs the polyline the other way: the last vertex first.</summary>
        public void ReverseParam()
        {
            GePline pl = Pline;
            List<GeCurve> segments = new List<GeCurve>();
            for (int i = pl.SegmentCount - 1; i >= 0; i--)
                segments.Add(GePline.Reverse(pl.Segment(i)));
            bool closed = pl.Closed;
            pl.Vertices.Clear();
            foreach (GeCurve seg in segments)
                pl.AddSegment(seg, 0, 0, 1e-10);
            pl.Closed = closed;
        }

        /// <summary>The points where the polyline meets a curve (in the polyline's plane).</summary>
        public bool IntersectWith(Curve3d curve, out List<Point3d> points, Tolerance tol)
        {
            points = new GeCurveCurveInt(Crv, curve.Crv, Pline.Normal, tol.EqualPoint).Hits.Select(h => h.Point).ToList();
            return points.Count > 0;
        }
    }

    public partial class BoundBlock
    {
        /// <summary>The box holding all the boxes (made orthogonal when asked).</summary>
        public static BoundBlock Merge(BoundBlock[] blocks, bool orthogonal)
        {
            BoundBlock merged = new BoundBlock();
            foreach (BoundBlock block in blocks)
                if ((object)block != null && block.IsValid)
                {
                    if (!merged.IsValid)
                        merged = new BoundBlock(block);
                    else
                        merged.MergeWith(block);
                }
            return orthogonal && merged.IsValid ? merged.MakeOrthogonal() : merged;
        }

        /// <summary>The four corners of the box's base in the XY plane, round from the smallest corner.</summary>
        public Point3d[] Get2dCorners()
        {
            Point3d min = GetMinimumPoint(), max = GetMaximumPoint();
            return new[] { new Point3d(min.X, min.Y, min.Z), new Point3d(max.X, min.Y, min.Z), new Point3d(max.X, max.Y, min.Z), new Point3d(min.X, max.Y, min.Z) };
        }
    }

    public partial class LineSeg3d
    {
        /// <summary>The unbounded line of the segment.</summary>
        public Line3d Line
        {
            get { return new Line3d(StartPoint, EndPoint); }
        }
    }

    public partial class Plane3d
    {
        /// <summary>Makes the plane the one through a point with a normal (and gives it back).</summary>
        public Plane3d Set(Point3d origin, Vector3d normal)
        {
            Attach(new GePlane(origin, normal));
            return this;
        }

        /// <summary>Makes the plane the one through a point spanned by two axes (and gives it back).</summary>
        public Plane3d Set(Point3d origin, Vector3d uAxis, Vector3d vAxis)
        {
            Attach(new GePlane(origin, uAxis, vAxis));
            return this;
        }
    }
}
