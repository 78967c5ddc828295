/*
 * Extends the geometry library's box, segment, polyline and arc types with measurements,
 * projections and construction steps; every method is static and works only on its arguments, with
 * no shared state. The merging path runs in a fixed order: MergeWith checks that both polylines
 * are closed and coplanar, uses ContainsInside (built on PointIsIn and PointIsInOrOn) to detect
 * nesting, then splits both polylines at their crossings through the multi-point Insert, which
 * calls the single-point Insert repeatedly. All resulting segments go to an UnorientedGraph, whose
 * outer contour becomes the merged result. GetFootprint reuses the same graph approach on a box's
 * corners flattened to Z = 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;
using LorreVan.Tools;

namespace LorreVan
{
    public static class Extensions
    {
        /// <summary>
        /// Gives a vector of length one in the XY plane; for example π/2 gives (cos, sin, 0) ≈ (0,
        /// 1, 0).
        /// </summary>
        public static Vector3d RadianToVector(this double radianAngle)
        {
            return new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0.0);
        }

        /// <summary>
        /// The midpoint of BasePoint+Direction1 and BasePoint+Direction3 equals BasePoint +
        /// (Direction1+Direction3)/2, the centre of the face through BasePoint spanned by those two
        /// edges; with base at the origin, Direction1 (2,0,0) and Direction3 (0,0,4), the result is
        /// (1,0,2).
        /// </summary>
        public static Point3d RightCenter(this BoundBlock b)
        {
            return new LineSeg3d(b.BasePoint + b.Direction1, b.BasePoint + b.Direction3).MidlePoint;
        }

        /// <summary>
        /// Same construction using Direction1 and Direction2, giving the centre of the face they
        /// span at BasePoint.
        /// </summary>
        public static Point3d BottomCenter(this BoundBlock b)
        {
            return new LineSeg3d(b.BasePoint + b.Direction1, b.BasePoint + b.Direction2).MidlePoint;
        }

        /// <summary>
        /// Same construction using Direction2 and Direction3.
        /// </summary>
        public static Point3d FrontCenter(this BoundBlock b)
        {
            return new LineSeg3d(b.BasePoint + b.Direction2, b.BasePoint + b.Direction3).MidlePoint;
        }

        /// <summary>
        /// End minus start, so the vector's length equals the segment length and it points from
        /// StartPoint to EndPoint.
        /// </summary>
        public static Vector3d ToVector(this LineSeg3d s)
        {
            return new Vector3d(s.EndPoint.X - s.StartPoint.X, s.EndPoint.Y - s.StartPoint.Y,
                s.EndPoint.Z - s.StartPoint.Z);
        }

        /// <summary>
        /// Copies the segment to the Z of p so the distance is taken in p's horizontal plane, then
        /// signs it with SideTo: positive left of start→end, negative right, and 0 when p is
        /// collinear in XY.
        /// </summary>
        public static double ProjectedDistanceAndSideTo(this LineSeg3d s, Point3d p)
        {
            var pointOnTheSameZ = new LineSeg3d(new Point3d(s.StartPoint.X, s.StartPoint.Y, p.Z),
                new Point3d(s.EndPoint.X, s.EndPoint.Y, p.Z));
            return pointOnTheSameZ.SideTo(p) * pointOnTheSameZ.DistanceTo(p);
        }
        /// <summary>
        /// Sign of the Z part of the 2D cross product of (end − start) and (p − start); for start
        /// (0,0), end (1,0), p (0,1) it is 1·1 − 0·0 = 1, and for p (0,−1) it is −1.
        /// </summary>
        public static int SideTo(this LineSeg3d s, Point3d p)
        {
            return Math.Sign((s.EndPoint.X - s.StartPoint.X) * (p.Y - s.StartPoint.Y) -
                             (s.EndPoint.Y - s.StartPoint.Y) * (p.X - s.StartPoint.X));
        }

        /// <summary>
        /// Drops every corner to Z = 0 and adds an edge for every ordered pair of corners, so each
        /// pair appears twice and each corner is also paired with itself; the graph's outer contour
        /// of that edge set is returned.
        /// </summary>
        public static Polyline3d GetFootprint(this BoundBlock b)
        {
            var g = new UnorientedGraph(Tolerance.Global);
            var pts = b.GetCorners();
            foreach (var pt1 in pts)
            {
                foreach (var pt2 in pts)
                {
                    g.AddEdge(new LineSeg3d(new Point3d(pt1.X, pt1.Y, 0), new Point3d(pt2.X, pt2.Y, 0)));
                }
            }
            return g.GetOuterContour();
        }

        /// <summary>
        /// Points whose projection misses the target are left out, so the result can hold fewer
        /// points than pline, in the same order as pline.Points.
        /// </summary>
        public static IEnumerable<Point3d> GetPointsProjectedOn(this Polyline3d pline, Polyline3d projectionTarget,
            Vector3d projectionDir)
        {
            var projectedPoints = new List<Point3d>();
            foreach (var pt in pline.Points)
            {
                Point3d projectedPoint;
                if (TryGetClosestProjectedPoint(projectionTarget, pt, projectionDir, out projectedPoint))
                {
                    projectedPoints.Add(projectedPoint);
                }
            }
            return projectedPoints;
        }
        /// <summary>
        /// Intersects the polyline with a Line3d built from the point and the direction; when there
        /// are several hits, the one nearest to the point wins, whichever side of the point it lies
        /// on.
        /// </summary>
        public static bool TryGetClosestProjectedPoint(this Polyline3d pline, Point3d projectedPoint,
            Vector3d projectionDir, out Point3d closestPointProjection)
        {
            var projector = new Line3d(projectedPoint, projectionDir);
            List<Point3d> intersections;
            if (pline.IntersectWith(projector, out intersections))
            {
                // Takes the nearest intersection from the point.
                closestPointProjection = intersections.OrderBy(projectedPoint.DistanceTo).First();
                return true;
            }

            // The output is only meaningful when true is returned; on failure it is set to the
            // origin to satisfy the out parameter.
            closestPointProjection = Point3d.Origin;
            return false;
        }

        /// <summary>
        /// Compares every ordered pair, so the cost is quadratic in the count. Returns null when
        /// there are no points. With one point, or all points equal, the strict &gt; never fires
        /// and the result is (first, first). For A(0,0,0), B(3,0,0), C(0,4,0) the largest distance
        /// is B–C = 5, giving (B, C); on ties the first pair found is kept.
        /// </summary>
        public static Tuple<Point3d, Point3d> GetMostDistantPair(this IEnumerable<Point3d> points)
        {
            if (!points.Any()) return null;
            double maxDistance = 0;
            var mostDistantPair = new Tuple<Point3d, Point3d>(points.First(),points.First());
            foreach (var point1 in points)
            {
                foreach (var point2 in points)
                {
                    var d = point1.DistanceTo(point2);
                    if (d > maxDistance)
                    {
                        maxDistance = d;
                        mostDistantPair = new Tuple<Point3d, Point3d>(point1, point2);
                    }
                }
            }
            return mostDistantPair;
        }

        /// <summary>
        /// The sum of the three edge vectors runs from BasePoint to the opposite corner of the box.
        /// </summary>
        public static Vector3d GetDiagonalVector(this BoundBlock b)
        {
            return b.Direction1 + b.Direction2 + b.Direction3;
        }

        public static bool IsPlanar(this Polyline3d polyline)
        {
            // The plane found by IsPlanar is discarded; only the flag is returned.
            Plane3d p;
            return polyline.IsPlanar(out p);
        }

        /// <summary>
        /// This is the mean of the vertices, not an area centroid. When the first and last points
        /// are equal, the last is skipped so the shared point is counted once: for
        /// (0,0),(2,0),(2,2),(0,2),(0,0) the four distinct points average to (1,1), whereas
        /// averaging all five would give (0.8,0.8).
        /// </summary>
        public static Point3d GetCenterPoint(this Polyline3d polyline)
        {
            double xsum = 0, ysum = 0, zsum = 0;
            var mayHaveBeenClosed = (polyline.Points[0].IsEqualTo(polyline.Points[polyline.Points.Count - 1])? 1:0);
            for (int i = 0; i < polyline.Points.Count-mayHaveBeenClosed; i++)
            {
                xsum += polyline.Points[i].X;
                ysum += polyline.Points[i].Y;
                zsum += polyline.Points[i].Z;
            }
            return new Point3d(xsum / (polyline.Points.Count - mayHaveBeenClosed), ysum / (polyline.Points.Count - mayHaveBeenClosed), zsum / (polyline.Points.Count - mayHaveBeenClosed));
        }
        /// <summary>
        /// Normal for the tail point of polyline. Works even with self crossing polylines.
        /// Assumes that the polyline is planar.
        /// </summary>
        public static Vector3d GetNormal(this Polyline3d polyline)
        {
            var normal = new Vector3d();
            // IsClockWise fills the normal through the ref argument; its boolean result is ignored
            // here.
            polyline.IsClockWise(ref normal);
            return normal;
        }
        /// <summary>
        /// Splits polyline by specified point, that lies on it.
        /// </summary>
        public static Polyline3d Insert(this Polyline3d polyline, Point3d point, Tolerance tol)
        {
            // A point that already matches a vertex within tol needs no split, so an unchanged
            // copy is returned.
            foreach (var polyPoint in polyline.Points)
            {
                if (polyPoint.IsEqualTo(point, tol))
                {
                    return (Polyline3d) polyline.Clone();
                }
            }

            double param;
            // Splitting at the point's parameter and chaining both halves into a new polyline adds
            // a vertex at the point; a half that comes back null is simply left out.
            if (polyline.GetParamAtPoint(point, out param))
            {
                Curve3d first, second;
                polyline.GetSplitCurves(param, out first, out second);
                var result = new Polyline3d();
                if (first != null)
                {
                    result.Segments.AddCurve((Curve3d) ((Polyline3d)first).Clone());
                }
                if (second != null)
                {
                    result.Segments.AddCurve((Curve3d) ((Polyline3d)second).Clone());
                }
                return result;
            }

            // Reached when the point is neither a vertex nor found on the polyline by
            // GetParamAtPoint.
            throw new ArgumentOutOfRangeException("point", "Cannot split a polyline by a point, that is not on it.");
        }

        /// <summary>
        /// Splits polyline by specified points set.
        /// </summary>
        public static Polyline3d Insert(this Polyline3d polyline, IEnumerable<Point3d> points, Tolerance tol)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // Materialises the sequence once so it is not enumerated again by Any and the loop.
            var pointsSet = points as Point3d[] ?? points.ToArray();
            if (!pointsSet.Any())
            {
                // With no points the caller still receives a separate copy; if points are given
                // but none passes IsOn, the original instance is returned instead.
                return (Polyline3d) polyline.Clone();
            }

            foreach (var point in pointsSet)
            {
                // Points not on the polyline are skipped rather than rejected. Each Insert returns
                // a new polyline, so every following point is located on the already split result.
                if (polyline.IsOn(point))
                {
                    polyline = polyline.Insert(point, tol);
                }
            }

            return polyline;
        }

        /// <summary>
        /// Returns set of polylines created by connecting curves from specified set.
        /// </summary>
        public static IEnumerable<Polyline3d> Concatenate(this IEnumerable<Curve3d> curves, Tolerance tol)
        {
            // Greedy chaining: each outer pass starts an empty polyline and keeps scanning the
            // remaining curves for the first one AddGeometry accepts, removing it and rescanning.
            // The pass ends when nothing attaches. Input order therefore affects how curves are
            // grouped.
            var result = new List<Polyline3d>();
            var curvesToMerge = curves.ToList();

            while (curvesToMerge.Any())
            {
                var pline = new Polyline3d();

                while (curvesToMerge.Any())
                {
                    Curve3d mergedCurve = null;
                    foreach (var segment in curvesToMerge)
                    {
                        if (pline.AddGeometry(segment, 0, 0, false, false, false, tol))
                        {
                            mergedCurve = segment;
                            break;
                        }
                    }
                    // No remaining curve connects to this chain, so it is finished and a new chain
                    // begins.
                    if (mergedCurve == null)
                    {
                        break;
                    }
                    curvesToMerge.Remove(mergedCurve);
                }
                result.Add(pline);
            }

            return result;
        }

        /// <summary>
        /// Determines that all nodes of a polyline are in or on another polyline 
        /// and all midpoints of other polyline segments are in or on the first one. 
        /// 
        /// This is <code>true</code> for points: Pin ∪ Pon,
        /// where Pin,Pon - points in and on a polyline accordingly.
        /// </summary>
        public static bool ContainsInside(this Polyline3d polyline, Polyline3d otherCurve, Tolerance tol,
            bool allowPointsOnBorder = true)
        {
            // Checks the start, end and mid-parameter point of every segment of otherCurve. The
            // midpoint catches a segment whose ends are inside but which leaves the area, such as
            // a chord across the notch of an L shape. An otherCurve with no segments gives true.
            foreach (var segment in otherCurve.Segments)
            {
                if (segment == null) continue;

                var startPointChecked = false;
                var startPoint = new Point3d();
                if (segment.HasStartPoint(ref startPoint))
                {
                    startPointChecked = true;
                    if (allowPointsOnBorder)
                    {
                        if (!PointIsInOrOn(polyline, startPoint, tol))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!PointIsIn(polyline, startPoint, tol))
                        {
                            return false;
                        }
                    }
                }

                var endPointChecked = false;
                var endPoint = new Point3d();
                if (segment.HasEndPoint(ref endPoint))
                {
                    endPointChecked = true;
                    if (allowPointsOnBorder)
                    {
                        if (!PointIsInOrOn(polyline, endPoint, tol))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!PointIsIn(polyline, endPoint, tol))
                        {
                            return false;
                        }
                    }
                }
                
                // The midpoint is only computed when both ends exist, because it is derived from
                // their parameters.
                if (startPointChecked && endPointChecked)
                {

                    var startParam = segment.ParamOf(startPoint, tol);
                    var endParam = segment.ParamOf(endPoint, tol);
                    // The average of the end parameters; on a straight segment this is the
                    // geometric midpoint.
                    var midParam = (startParam + endParam)*0.5;
                    var midPoint = segment.EvalPoint(midParam);

                    if (allowPointsOnBorder)
                    {
                        if (!(PointIsInOrOn(polyline,midPoint, tol)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!(PointIsIn(polyline, midPoint, tol)))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Points on the border count; otherwise the polyline must be closed, so an open polyline
        /// holds only the points lying on it.
        /// </summary>
        private static bool PointIsInOrOn(Polyline3d polyline, Point3d point, Tolerance tol)
        {
            if (polyline.IsOn(point, tol))
            {
                return true;
            }

            return polyline.IsClosed(tol) && polyline.IsIn(point, tol);
        }
        /// <summary>
        /// The strict version: a point on the border is rejected even when the polyline is closed.
        /// </summary>
        private static bool PointIsIn(Polyline3d polyline, Point3d point, Tolerance tol)
        {
            if (polyline.IsOn(point, tol))
            {
                return false;
            }
            return polyline.IsClosed(tol) && polyline.IsIn(point, tol);
        }

        /// <summary>
        /// Splits source at the parameters of from and to into the piece between them
        /// (selectedPart) and the rest (otherPart). Parameters closer than 1e-5 give a null
        /// selection and the source itself as the remainder. When the lower parameter is about 0, a
        /// single split at the higher one yields both parts directly.
        /// </summary>
        internal static void GetSegment(this Polyline3d source, Point3d from, Point3d to,
            out Polyline3d selectedPart, out Polyline3d otherPart)
        {
            double p1;
            source.GetParamAtPoint(from, out p1);
            double p2;
            source.GetParamAtPoint(to, out p2);

            if (Math.Abs(p1 - p2) < 0.00001)
            {
                selectedPart = null;
                otherPart = source;
            }
            else
            {
                double param1;
                double param2;

                if (p1 > p2)
                {
                    param1 = p2;
                    param2 = p1;
                }
                else
                {
                    param1 = p1;
                    param2 = p2;
                }
                Curve3d first, second;

                if (Math.Abs(param1) < 0.00001)
                {
                    source.GetSplitCurves(param2, out first, out second);
                    selectedPart = new Polyline3d(first);
                    otherPart = new Polyline3d(second);
                    return;
                   
                }

                selectedPart = new Polyline3d();
                otherPart = new Polyline3d();

                // The tail beyond param2 goes into otherPart first. When a split yields no piece,
                // the source's first vertex is added instead.
                source.GetSplitCurves(param2, out first, out second);
                if (second != null)
                {
                    otherPart.AddGeometry(second);
                }
                else
                {
                    otherPart.Points.Add(source.Points.First());
                }

                // Splitting the head [start, param2] at param1 leaves the middle piece in second,
                // which becomes the selection.
                first.GetSplitCurves(param1, out first, out second);
                if (second != null)
                {
                    selectedPart.AddGeometry(second);
                }
                else
                {
                    selectedPart.Points.Add(source.Points.First());
                }


                // The head before param1 is appended after the tail, so otherPart runs from param2
                // through the end and then from the start up to param1.
                source.GetSplitCurves(param1, out first, out second);
                if (first != null)
                {
                    otherPart.AddGeometry(first);
                }
                else
                {
                    otherPart.Points.Add(source.Points.First());
                }

                // Swapping keeps the selection running forward from 'from' to 'to'. For example,
                // with from at parameter 3 and to at 1 on a loop with parameters 0–4, the middle
                // piece [1,3] becomes otherPart and the wrapping piece [3,4]+[0,1] becomes
                // selectedPart.
                if (p1 > p2)
                {
                    var holder = selectedPart;
                    selectedPart = otherPart;
                    otherPart = holder;
                }
            }
        }

        public static Contour MergeWith(this Polyline3d pline1, Polyline3d pline2, Tolerance tol)
        {
            // Wrong input data
            if (pline2 == null)
            {
                // A missing second polyline returns a copy of the first with no holes; the closure
                // checks below are not reached.
                return new Contour((Polyline3d)pline1.Clone(), null);
            }
            if (!pline1.IsClosed(tol))
            {
                throw new ArgumentException("Only closed polylines can be merged.", "pline1");
            }
            if (!pline2.IsClosed(tol))
            {
                throw new ArgumentException("Only closed polylines can be merged.", "pline2");
            }

            // Trivial case: equal contours
            if (pline1.IsEqualTo(pline2, tol))
            {
                return new Contour((Polyline3d)pline1.Clone(), null);
            }

            // Other trivial cases
            Plane3d plane1, plane2;
            if (!pline1.IsPlanar(out plane1, tol) || !pline2.IsPlanar(out plane2, tol) ||
                !plane1.IsCoplanarTo(plane2, tol))
            {
                throw new InvalidOperationException("Contour merging is allowed only for coplanar polylines.");
            }

            List<Point3d> intersectionPoints;
            // Intersections are computed once up front because both the nesting branch and the
            // general case depend on them.
            var doIntersect = pline1.IntersectWith(pline2, out intersectionPoints, tol);

            Polyline3d outer = null, inner = null;
            // Nesting is tried in both directions; border points count as inside because
            // ContainsInside is called with its default.
            if (pline1.ContainsInside(pline2, tol))
            {
                outer = pline1;
                inner = pline2;
            }
            else if (pline2.ContainsInside(pline1, tol))
            {
                outer = pline2;
                inner = pline1;
            }

            if (outer != null)
            {
                if (!doIntersect)
                {
                    return new Contour(outer, new List<Polyline3d>{inner});
                }
                // In case of unintentional intersection at a single point, return the larger loop
                return new Contour(outer, null);                
            }
            // Neither polyline contains the other and they do not cross, so no single contour
            // exists and null is returned.
            if (!doIntersect)
            {
                return null;
            }

            // General case: incontainable contours that intersect
            pline1 = pline1.Insert(intersectionPoints, tol);
            pline2 = pline2.Insert(intersectionPoints, tol);

            var g = new UnorientedGraph(tol);
            g.AddEdges(pline1.Segments);
            g.AddEdges(pline2.Segments);

            return new Contour(g.GetOuterContour(), null);
        }

        public static Point3d ToPoint3d(this Vector3d v)
        {
            return new Point3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// When one box is null, a copy of the other is returned. Otherwise the result is an
        /// axis-aligned box from the combined minimum point, with edge vectors equal to the
        /// extents. For example, b1 min (0,0,0)–max (1,1,1) and b2 min (2,−1,0)–max (3,0,2) give
        /// base (0,−1,0) with edges (3,0,0), (0,2,0), (0,0,2).
        /// </summary>
        public static BoundBlock MyMergeWith(this BoundBlock b1, BoundBlock b2)
        {
            if (b1 == null && b2 == null)
            {
                return null;
            }
            if (b1 == null)
            {
                return new BoundBlock(b2.BasePoint, b2.Direction1, b2.Direction2, b2.Direction3);
            }
            if (b2 == null)
            {
                return new BoundBlock(b1.BasePoint, b1.Direction1, b1.Direction2, b1.Direction3);
            }
            var minx = Math.Min(b1.GetMinimumPoint().X, b2.GetMinimumPoint().X);
            var miny = Math.Min(b1.GetMinimumPoint().Y, b2.GetMinimumPoint().Y);
            var minz = Math.Min(b1.GetMinimumPoint().Z, b2.GetMinimumPoint().Z);
            var maxx = Math.Max(b1.GetMaximumPoint().X, b2.GetMaximumPoint().X) - minx;
            var maxy = Math.Max(b1.GetMaximumPoint().Y, b2.GetMaximumPoint().Y) - miny;
            var maxz = Math.Max(b1.GetMaximumPoint().Z, b2.GetMaximumPoint().Z) - minz;

            return new BoundBlock(new Point3d(minx, miny, minz), new Vector3d(maxx, 0, 0), new Vector3d(0, maxy, 0),
                new Vector3d(0, 0, maxz));
        }

        internal static LineSeg3d GetChord(this CircArc3d circArc, double distanceFromArcStartPointToChordStartPoint,
            double chordLength, CircleDirection chordDirection)
        {
            // Turns the chord length into an arc length: the central angle is 2·asin(L/2r) and the
            // arc is that angle times r. For r = 1 and L = 1, asin(0.5) = π/6, so the arc is π/3 ≈
            // 1.047. Chords of at least the diameter use half the circumference, π·r.
            var vectorLenght = (chordLength < 2*circArc.Radius
                ? 2*Math.Asin(chordLength/2/circArc.Radius)
                : Math.PI)*circArc.Radius;
            vectorLenght = (chordDirection == CircleDirection.Positive ? vectorLenght : -vectorLenght);
            // Distances are measured along the full circle from the arc's start, so chord ends may
            // lie beyond the arc's end.
            var closedCircle = new Polyline3d(circArc.CreateClosedCircle());
            var point1 = new Point3d();

            if (closedCircle.GetPointAtDist(distanceFromArcStartPointToChordStartPoint, ref point1))
            {
                var distanceFromCircleStartPointToChordEndPoint = distanceFromArcStartPointToChordStartPoint +
                                                                  vectorLenght;

                // A negative direction can reach behind the start, so one circumference is added:
                // a start at 0.5 with r = 1 gives 0.5 − 1.047 + 2π ≈ 5.736.
                if (distanceFromCircleStartPointToChordEndPoint < 0)
                {
                    distanceFromCircleStartPointToChordEndPoint += 2*Math.PI*circArc.Radius;
                }

                var point2 = new Point3d();
                if (closedCircle.GetPointAtDist(distanceFromCircleStartPointToChordEndPoint, ref point2))
                {
                    return new LineSeg3d(point1, point2);
                }
            }

            // Thrown when either end point cannot be located along the circle.
            throw new ArgumentOutOfRangeException("distanceFromArcStartPointToChordStartPoint",
                string.Format("Cannot get circle arc chord for a Distance from arc start point == {0}.",
                    distanceFromArcStartPointToChordStartPoint));
        }

        private static CircArc3d CreateClosedCircle(this CircArc3d circArc)
        {
            // Copies the arc and extends its end angle by 2π from the start, producing the full
            // circle on the same centre, plane and start.
            return (new CircArc3d(circArc) { EndAng = circArc.StartAng + 2*Math.PI });
        }

        /// <summary>
        /// Evaluates the half circle of radius 1 spanning 0 to π at distance 1.5π, which lies past
        /// the arc's end. It returns true when the call succeeds yet yields a point other than
        /// (0,−1,0), the point at that distance on the full circle.
        /// </summary>
        private static bool CreatingAClosedCircleFromACircleArcIsNeededToGetCoordinateOfPointOnTheCircleButNotOnACircleArc()
        {
            double radius = 1;

            var circa = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, radius, 0, Math.PI);
            var ref1 = new Point3d();
            
            var getPointAtDist = new Polyline3d(circa).GetPointAtDist(radius*Math.PI*1.5, ref ref1);

            return getPointAtDist && !ref1.IsEqualTo(new Point3d(0, -radius, 0));
        }

        /// <summary>
        /// Holds a candidate pair of endpoints with their distance precomputed, so the four
        /// candidates can be ordered by length.
        /// </summary>
        private struct PlineFixSegmentData
        {
            public Point3d Point1;
            public Point3d Point2;

            public double Distance;

            public PlineFixSegmentData(Point3d p1, Point3d p2)
            {
                Point1 = p1;
                Point2 = p2;
                Distance = p1.DistanceTo(p2);
            }
        }

        /// <summary>
        /// Segments without both endpoints, and a null polyline or segment, are ignored. When
        /// AddCurve refuses the segment, a straight bridge is added between the closest pair of
        /// polyline end and segment end, followed by the segment. For polyline ends (0,0) and (5,0)
        /// and a segment (6,0)–(8,0), the distances are 6, 8, 1 and 3, giving the bridge
        /// (5,0)–(6,0).
        /// </summary>
        public static void AddSegmentWithLineSegConnection(this Polyline3d pline, Curve3d segment)
        {
            if (pline == null) return;
            if (segment == null) return;
            var start = new Point3d();
            if (!segment.HasStartPoint(ref start)) return;

            var end = new Point3d();
            if (!segment.HasEndPoint(ref end)) return;

            if (!pline.Segments.AddCurve(segment))
            {
                if (pline.Points.Count == 0) return;
                var startPoint = pline.Points.First();
                var endPoint = pline.Points.Last();

                var otherData = new [] {new PlineFixSegmentData(startPoint, start), new PlineFixSegmentData(startPoint, end), new PlineFixSegmentData(endPoint, start), new PlineFixSegmentData(endPoint, end)}.OrderBy(d=>d.Distance).First();
                var connection = new LineSeg3d(otherData.Point1, otherData.Point2);
                
                pline.Segments.AddCurve(connection);
                pline.Segments.AddCurve(segment);
            }
        }

        /// <summary>
        /// Instead of bridging, the segment is rotated and scaled about its far endpoint so its
        /// near endpoint lands on the nearest polyline end. For a polyline end at (5,0) and a
        /// segment (8,0)–(6,0), the far end is (8,0), no rotation is needed and the scale 3/2 moves
        /// (6,0) to (5,0).
        /// </summary>
        public static void AddSegmentWithScalingConnection(this Polyline3d pline, Curve3d segment)
        {
            if (pline == null) return;
            if (segment == null) return;
            var start = new Point3d();
            if (!segment.HasStartPoint(ref start)) return;

            var end = new Point3d();
            if (!segment.HasEndPoint(ref end)) return;



            if (!pline.Segments.AddCurve(segment))
            {
                if (pline.Points.Count == 0) return;
                var startPoint = pline.Points.First();
                var endPoint = pline.Points.Last();

                var otherData = new[] { new PlineFixSegmentData(startPoint, start), new PlineFixSegmentData(startPoint, end), new PlineFixSegmentData(endPoint, start), new PlineFixSegmentData(endPoint, end) }.OrderBy(d => d.Distance).First();

                var fromPoint = otherData.Point2;
                // fromPoint is the segment end nearest the polyline, so fromPair is the other end,
                // which stays fixed.
                var fromPair = start.IsEqualTo(fromPoint) ? end : start;
                var toPoint = otherData.Point1;

                var baseDir1 = fromPair.GetVectorTo(fromPoint).GetNormal();
                var baseDir2 = fromPair.GetVectorTo(toPoint).GetNormal();
                // Builds a frame at fromPair for each direction; aligning the first frame onto the
                // second turns baseDir1 onto baseDir2.
                var plusZ1 = baseDir1.GetPerpendicularVector();
                var plusZ2 = baseDir2.GetPerpendicularVector();
                var plusY1 = baseDir1.CrossProduct(plusZ1);
                var plusY2 = baseDir2.CrossProduct(plusZ2);

                var tm1 = Matrix3d.AlignCoordinateSystem(
                            fromPair, baseDir1, plusZ1, plusY1,
                            fromPair, baseDir2, plusZ2, plusY2);
                var baseLength = fromPair.DistanceTo(fromPoint);

                {
                    var newLength = fromPair.DistanceTo(toPoint);

                    // Scaling about fromPair by newLength/baseLength keeps the far end fixed while
                    // stretching the rotated near end onto toPoint.
                    var tm2 = Matrix3d.Scaling(newLength / baseLength, fromPair);

                    // Combined into one matrix so a single TransformBy applies both the rotation
                    // and the scaling.
                    tm1 = tm1.PostMultiplyBy(tm2);

                    segment = segment.TransformBy(tm1) as Curve3d;

                    pline.Segments.AddCurve(segment);
                }
            }
        }
    }
}
