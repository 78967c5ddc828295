/*
 * Computes the trimmed offset of a planar polyline made of line segments and circular arcs, and
 * records which source segment each output segment came from. GetTrimmedOffset builds an untrimmed
 * offset through the helper and vertex classes, wraps each offset curve in a
 * CurveSplitIntersectionsData, and collects split points from self-intersections, the
 * opposite-side offset and circles at open ends. These wrappers keep state between steps, so the
 * order matters: points are gathered first, pieces are then rejected by distance or by crossing a
 * slightly smaller offset, the point set is pruned, and only then are curves split. Surviving
 * pieces are chained into polylines through a graph of shared end points, filtered, and indexed
 * into offsetData.ResultAssoc.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

using Pelvira.Geometry;
using Pelvira;

using NetGeomExt;

namespace NetGeomExt
{
    /// <summary>
    /// Small class that provides methods for operations with polylines.
    /// </summary>
    public class TrimOfsAlgoExt : GeomExtension
    {
        // Размноджение допустимой погрешности для проверок точек на равенство
        public const double EQUAL_POINT_MULTIPLY = 1.1;

        // Максимальная разница для точек сопряжения в линиях
        public const double CONNECTION_TOL_POINT = 1E-6;

        public TrimOfsAlgoExt()
        {
        }

        // called by multicad
        public override hresult GetPolylineTrimmedOffset(Polyline3d polyline, Polyline3d.PolylineOffsetData offsetData)
        {
            // Polylines containing ellipses or splines, and any extension type other than
            // eOCX_TypeD, are refused with e_NotImplemented before any geometry work starts.
            if (polyline.Segments.HasEllipses() || polyline.Segments.HasSplines()
                || offsetData.ExtensionType != GeOffsetCrvExtType.eOCX_TypeD)
                return hresult.e_NotImplemented;
            // Any exception from the computation, including the non-planar check in
            // HasSelfIntersections, becomes e_NotImplemented. Result is untouched in that case,
            // but ResultAssoc may already have been cleared or partly filled by GetTrimmedOffset.
            try
            {
                List<Polyline3d> newPolylines = GetTrimmedOffset(polyline, offsetData);
                // New polylines are appended, so anything already in Result stays in front of
                // them.
                offsetData.Result.AddRange(newPolylines);
            }
            catch (Exception)
            {
                return hresult.e_NotImplemented;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Runs the whole trimming pipeline and returns the offset polylines. ResultAssoc is
        /// rebuilt as a side effect, and its IdxCurve values are positions in the returned list,
        /// not in offsetData.Result.
        /// </summary>
        public static List<Polyline3d> GetTrimmedOffset(Polyline3d polyline, Polyline3d.PolylineOffsetData offsetData)
        {
            // ResultAssoc maps a source segment index to the (result polyline, segment in that
            // polyline) pairs made from it; clearing it first means source segments with no
            // surviving piece end up with no key.
            offsetData.ResultAssoc.Clear();
            // если смещен на ноль
            int i;
            // A distance smaller than EqualPoint is treated as zero: the result is a clone of the
            // input and source segment i maps to polyline 0, segment i, so a 3-segment polyline
            // gives keys 0, 1 and 2.
            if (Math.Abs(offsetData.Distance) < offsetData.Tolerance.EqualPoint)
            {
                for (i = 0; i < polyline.Segments.Count; i++)
                {
                    offsetData.ResultAssoc.Add(i, new[] { new Polyline3d.PolylineOffsetData.CurveIndex() { IdxCurve = 0, IdxSubCurve = i } });
                }

                return new List<Polyline3d>() { (Polyline3d)polyline.Clone() };
            }
            bool isParentClosed = polyline.IsClosed();
            List<Polyline3d> result = new List<Polyline3d>();
            Vector3d normal = offsetData.Normal;
            Tolerance tol = offsetData.Tolerance;
            double distance = offsetData.Distance;

            // Also serves as the planarity check: HasSelfIntersections throws for a non-planar
            // polyline, which aborts the whole computation.
            bool selfIntersect = HasSelfIntersections(polyline, tol);

            Dictionary<Curve3d, int> segmentIdx;
            // Adjacent offset segments are joined at their extended intersections or by connecting
            // arcs; segmentIdx maps each produced curve to the index of the source segment it came
            // from, and connecting arcs get no entry.
            List<Curve3d> untrimmedOffsetSegs = GetPolylineUntrimmedOffset(polyline, distance, normal, tol, out segmentIdx);
            // Curves collapsing to a point are dropped so they never take part in intersection
            // tests or become graph edges.
            untrimmedOffsetSegs = ExcludeDegeneratedToPointSegments(untrimmedOffsetSegs, tol);

            // Each wrapper accumulates split parameters and rejected pieces across all the steps
            // below, so these objects must be the same ones used through SplitDataToCurves.
            List<CurveSplitIntersectionsData> datas = untrimmedOffsetSegs.Select((Curve3d c) => { return new CurveSplitIntersectionsData(c); }).ToList();

            // Tests every offset curve against every other once; a curve is never tested against
            // itself because each wrapper seeds its checked set with its own curve. The returned
            // points form the white list used later.
            List<Point3dOnCurve> intPoints = CheckCurvesIntersections(datas, datas, normal, tol);

            List<Point3dOnCurve> intPntsWithOther = null;
            // ищем только если пересекает другое направление (чтоб не работало для эквидистант вокруг кругов)
            if (!isParentClosed || selfIntersect)
            {
                // The offset on the other side at -distance; where the current offset crosses it,
                // split points are added to datas and also returned for filtering the open chains
                // later.
                var anotherOffsetCurves = GetPolylineUntrimmedOffset(polyline, -distance, normal, tol);
                intPntsWithOther = CheckCurvesIntersections(datas, anotherOffsetCurves, normal, tol);
            }

            List<Point3dOnCurve> circleIntPoints = null;
            if (!isParentClosed)
            {
                // Circles of radius |distance| around the first and last source vertices;
                // crossings with them split the offset where it enters the rounded zone around
                // each open end.
                int lastSegId = polyline.Segments.Count - 1;
                Curve3d firstCur = polyline.Segments[0];
                Curve3d lastCur = polyline.Segments[lastSegId];
                var circlesInPoints = ConstructCirclesInPolylineEndPoints(polyline, tol, normal, distance);
                circleIntPoints = CheckCurvesIntersections(datas, circlesInPoints, normal, tol);
            }

            // Rejects every piece, between the split points found so far, that lies closer than
            // |distance| - EqualPoint to any source segment; with distance 5 and EqualPoint 1e-6,
            // pieces nearer than 4.999999 are dropped.
            ExcludeCurvesByDistance(datas, polyline.Segments, distance, tol);

            if (intPoints.Count > 0)
            {
                // Only when the offset crosses itself: the helper offset is pulled toward the
                // source by 1.1·EqualPoint; for distance -5 the sign is -1, giving -5 +
                // 1.1·EqualPoint. Pieces crossing this helper are rejected.
                double excludingForOppositeDist = distance - Math.Sign(distance) * tol.EqualPoint * EQUAL_POINT_MULTIPLY;
                var lessByOneForWhiteList = GetPolylineUntrimmedOffset(polyline, excludingForOppositeDist, normal, tol);
                ExcludeCurvesIntersectsWith(datas, lessByOneForWhiteList, normal, tol);
            }

            // Self-intersection points always stay; any other split point survives only if it lies
            // on a rejected piece, as decided inside OptimizeintersectionPoints. Membership uses
            // the HashSet equality of Point3dOnCurve.
            HashSet<Point3dOnCurve> whiteList = new HashSet<Point3dOnCurve>(intPoints);
            OptimizePointsWithWhiteList(datas, whiteList, tol);


            Dictionary<Curve3d, List<Curve3d>> splittedAssoc;
            // Splits each offset curve at its remaining points and drops rejected pieces;
            // splittedAssoc maps each untrimmed offset curve to the pieces kept from it.
            List<Curve3d> splittedCurves = SplitDataToCurves(datas, tol, out splittedAssoc);


            var plinesAll = FindPolylinesWithGraph(splittedCurves, tol);


            // Keeps every closed polyline and chooses among the open ones using the closedness of
            // the source, its self-intersection, and the three point lists gathered above.
            var plines = ExcludeIncorrectPolylines(plinesAll, polyline, offsetData, selfIntersect, isParentClosed, circleIntPoints, intPntsWithOther, intPoints, tol);
            // Built after filtering so that the indices written into ResultAssoc match positions
            // in the returned list.
            CreateAssocData(offsetData, plines, segmentIdx, splittedAssoc, tol);

            result.AddRange(plines);
            return result;
        }

        /// <summary>
        /// For every segment of every result polyline, finds a split piece with the same points
        /// whose untrimmed parent has a source index, and files (polyline index, segment index)
        /// under that source index. Pieces from connecting arcs have no source index and contribute
        /// nothing.
        /// </summary>
        private static void CreateAssocData(Polyline3d.PolylineOffsetData offsetData, List<Polyline3d> plines, Dictionary<Curve3d, int> untrimmedAssoc, Dictionary<Curve3d, List<Curve3d>> splittedAssoc, Tolerance tol)
        {
            Dictionary<int, List<Polyline3d.PolylineOffsetData.CurveIndex>> assocWithPolylines = new Dictionary<int, List<Polyline3d.PolylineOffsetData.CurveIndex>>();
            // Holds both result segments and split pieces already matched, so each of them is
            // paired at most once even when several pieces share the same points.
            HashSet<Curve3d> matchedCurves = new HashSet<Curve3d>();
            for (int ip = 0; ip < plines.Count; ip++)
            {
                // A copy of the segment list, so that iic is the segment's position inside
                // plines[ip].
                List<Curve3d> insideCurves = new List<Curve3d>(plines[ip].Segments);
                foreach (var splittedAssocKvp in splittedAssoc)
                {
                    for (int iic = 0; iic < insideCurves.Count; iic++)
                    {
                        Curve3d insideCurve = insideCurves[iic];
                        if (matchedCurves.Contains(insideCurve)) continue;
                        foreach (Curve3d c in splittedAssocKvp.Value)
                        {
                            if (matchedCurves.Contains(c)) continue;
                            // Both conditions must hold: equal end points decide the match, and
                            // the untrimmed parent must carry a source index, otherwise the pair
                            // is skipped and both curves stay available.
                            if (insideCurve.IsCurvePointsEquals(c, tol) && untrimmedAssoc.TryGetValue(splittedAssocKvp.Key, out int cIdx))
                            {
                                if (!assocWithPolylines.TryGetValue(cIdx, out List<Polyline3d.PolylineOffsetData.CurveIndex> untrmInds))
                                {
                                    untrmInds = new List<Polyline3d.PolylineOffsetData.CurveIndex>();
                                    assocWithPolylines[cIdx] = untrmInds;
                                }
                                untrmInds.Add(new Polyline3d.PolylineOffsetData.CurveIndex() { IdxCurve = ip, IdxSubCurve = iic });
                                matchedCurves.Add(insideCurve);
                                matchedCurves.Add(c);
                            }
                        }
                    }
                }
            }

            foreach (var kvp in assocWithPolylines)
            {
                // Overwrites only the keys that received matches; other source indices remain
                // absent because ResultAssoc was cleared at the start.
                offsetData.ResultAssoc[kvp.Key] = kvp.Value.ToArray();
            }
        }

        /// <summary>
        /// Выделить из полилиний подходящие с помошью поиска внутренних максимальных
        /// </summary>
        private static List<Polyline3d> ExcludeIncorrectPolylines(List<Polyline3d> plines, Polyline3d originalPline, Polyline3d.PolylineOffsetData offsetData, bool selfIntersect, bool isParentClosed, List<Point3dOnCurve> circlesIntPoints, List<Point3dOnCurve> oppositeOffsIntPoints, List<Point3dOnCurve> selfIntPoints, Tolerance tol)
        {
            // Closed chains are always kept; only the open ones are filtered below.
            List<Polyline3d> eqClosedPlines = new List<Polyline3d>();
            List<Polyline3d> eqOpenedPlines = new List<Polyline3d>();
            foreach (var poly in plines)
            {
                if (poly.IsClosed())
                    eqClosedPlines.Add(poly);
                else
                    eqOpenedPlines.Add(poly);
            }

            List<Polyline3d> result = new List<Polyline3d>();
            result.AddRange(eqClosedPlines);
            // A closed source without self-intersections yields only closed results, so all open
            // chains are discarded here.
            if (isParentClosed && !selfIntersect)
                return result;

            // Open chains whose points lie inside any closed result are dropped.
            eqOpenedPlines = GetPolylinesNotInClosedPolylines(eqClosedPlines, eqOpenedPlines, tol);

            // With zero or one open chain nothing needs ranking; the single chain is kept unless
            // it is a single segment too close to the source.
            if (eqOpenedPlines.Count <= 1)
            {
                result.AddRange(ExcludeSingleSegmentPolylinesByDistance(eqOpenedPlines, originalPline, offsetData.Distance, tol));
                return result;
            }

            HashSet<Polyline3d> checkingPlines = new HashSet<Polyline3d>();
            // The longest open chain is always a candidate; removing it from the list keeps the
            // point-based searches below from selecting it again.
            Polyline3d max = FindLongestPolyline(eqOpenedPlines);

            checkingPlines.Add(max);
            eqOpenedPlines.Remove(max);
            // When the source crosses itself, open chains passing through any self-intersection
            // point of the offset also become candidates.
            if (selfIntersect)
            {
                checkingPlines.UnionWith(GetPolylinesOnPoints(eqOpenedPlines, selfIntPoints, tol));
            }

            if (circlesIntPoints != null)
            {
                // Mutates the caller's list. It is non-null here, because GetTrimmedOffset leaves
                // it null only for a closed source without self-intersections, a case that has
                // already returned above.
                oppositeOffsIntPoints.AddRange(circlesIntPoints);
            }

            // Chains near an opposite-offset or end-circle crossing also become candidates; open
            // chains matching none of the rules are dropped.
            checkingPlines.UnionWith(GetPolylinesClosedToPoints(eqOpenedPlines, oppositeOffsIntPoints, tol));

            SaveLongestAndExcludeInnerPolylinesRecursively(checkingPlines, result, tol);
            // Single-segment chains lying within |distance| - EqualPoint of the source are removed
            // from the whole result, closed chains included.
            result = ExcludeSingleSegmentPolylinesByDistance(result, originalPline, offsetData.Distance, tol);

            return result;
        }

        /// <summary>
        /// Repeatedly moves the longest candidate into the result and drops every remaining
        /// candidate whose points lie inside that longest chain closed back on itself. Recursion
        /// depth can reach the number of candidates.
        /// </summary>
        private static void SaveLongestAndExcludeInnerPolylinesRecursively(HashSet<Polyline3d> plines, List<Polyline3d> result, Tolerance tol)
        {
            Polyline3d longestPlineIn = FindLongestPolyline(plines);
            if (longestPlineIn == null)
                return;
            plines.Remove(longestPlineIn);
            result.Add(longestPlineIn);

            if (plines.Count == 0)
                return;

            // A clone is closed so that the chain added to the result stays open.
            Polyline3d closedPolyline = (Polyline3d)longestPlineIn.Clone();
            closedPolyline.SetClosed(true);
            foreach (Polyline3d other in plines.ToArray())
            {
                if (closedPolyline.IsPolylinePointsIn(other, tol))
                    plines.Remove(other);
            }

            SaveLongestAndExcludeInnerPolylinesRecursively(plines, result, tol);
        }

        /// <summary>
        /// Keeps, in input order, each open chain that no closed chain reports as lying inside it.
        /// </summary>
        private static List<Polyline3d> GetPolylinesNotInClosedPolylines(IEnumerable<Polyline3d> closedPlines, IEnumerable<Polyline3d> unClosedPlines, Tolerance tol)
        {
            List<Polyline3d> results = new List<Polyline3d>();
            bool inside;
            foreach (var unclosed in unClosedPlines)
            {
                inside = false;
                foreach (var closed in closedPlines)
                {
                    if (closed.IsPolylinePointsIn(unclosed, tol))
                    {
                        inside = true;
                        break;
                    }
                }
                if (!inside)
                    results.Add(unclosed);
            }
            return results;
        }

        /// <summary>
        /// Starting at -1 lets even a zero-length polyline be chosen; ties keep the first one met,
        /// and an empty input returns null.
        /// </summary>
        private static Polyline3d FindLongestPolyline(IEnumerable<Polyline3d> plines)
        {
            double maxLen = -1;
            Polyline3d max = null;
            foreach (var poly in plines)
            {
                if (poly.Length > maxLen)
                {
                    maxLen = poly.Length;
                    max = poly;
                }
            }
            return max;
        }

        /// <summary>
        /// Adds each polyline at most once, as soon as any point is close to its points according
        /// to IsPointCloseToPolylinePoints.
        /// </summary>
        private static List<Polyline3d> GetPolylinesClosedToPoints(IEnumerable<Polyline3d> plines, IEnumerable<Point3dOnCurve> pointsList, Tolerance tol)
        {
            List<Polyline3d> inPolylines = new List<Polyline3d>();
            foreach (var poly in plines)
            {
                foreach (var point in pointsList)
                {
                    if (poly.IsPointCloseToPolylinePoints(point.Pnt3d, tol))
                    {
                        inPolylines.Add(poly);
                        break;
                    }
                }
            }
            return inPolylines;
        }

        /// <summary>
        /// Same as GetPolylinesClosedToPoints but uses IsOn, so the point must lie on the polyline
        /// itself within tolerance.
        /// </summary>
        private static List<Polyline3d> GetPolylinesOnPoints(IEnumerable<Polyline3d> plines, IEnumerable<Point3dOnCurve> pointsList, Tolerance tol)
        {
            List<Polyline3d> inPolylines = new List<Polyline3d>();
            foreach (var poly in plines)
            {
                foreach (var point in pointsList)
                {
                    if (poly.IsOn(point.Pnt3d, tol))
                    {
                        inPolylines.Add(poly);
                        break;
                    }
                }
            }
            return inPolylines;
        }

        /// <summary>
        /// Multi-segment polylines are always kept; a single-segment one is kept only when its
        /// distance to the source is at least |minDist| - EqualPoint, e.g. 4.999999 for distance 5
        /// and EqualPoint 1e-6.
        /// </summary>
        private static List<Polyline3d> ExcludeSingleSegmentPolylinesByDistance(IEnumerable<Polyline3d> plines, Polyline3d distToPline, double minDist, Tolerance tol)
        {
            List<Polyline3d> results = new List<Polyline3d>();
            minDist = Math.Abs(minDist) - tol.EqualPoint;
            foreach (var result in plines)
            {
                if (result.Segments.Count != 1
                    || result.DistanceTo(distToPline) >= minDist)
                    results.Add(result);
            }
            return results;
        }

        #region Construct circles on line ends and end points and find out intersection with curves
        /// <summary>
        /// Tests every pair of source segments once. Shared vertices of neighbouring segments do
        /// not count, because IsRealIntersectionPoint ignores points at a curve's interval ends.
        /// The wrappers are temporary, so the points they record are discarded.
        /// </summary>
        private static bool HasSelfIntersections(Polyline3d polyline, Tolerance tol)
        {
            if(!polyline.IsPlanar(out Plane3d plane, tol) )
                throw new Exception("pline is not planar");

            List<CurveSplitIntersectionsData> datas = polyline.Segments.Select((Curve3d c) => { return new CurveSplitIntersectionsData(c); }).ToList();

            foreach (CurveSplitIntersectionsData parent in datas)
            {
                foreach (CurveSplitIntersectionsData child in datas)
                {
                    if (parent.CheckIntersection(child, plane.Normal, tol))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A curve is kept unless IsDegenerate reports it and the degenerate type is a point;
        /// curves degenerating to other kinds are kept.
        /// </summary>
        private static List<Curve3d> ExcludeDegeneratedToPointSegments(IEnumerable<Curve3d> curves, Tolerance tol)
        {
            var returnList = new List<Curve3d>();
            GeEntityId type;
            foreach (Curve3d cur in curves)
            {
                if (!(cur.IsDegenerate(out type, tol)) || type != GeEntityId.kPoint)
                    returnList.Add(cur);
            }
            return returnList;
        }

        /// <summary>
        /// Curves whose XOY bounding boxes, widened by EqualPoint, do not overlap are skipped; only
        /// overlapping pairs reach the more costly per-piece intersection test in
        /// RejectSegmentsIntersectsWith.
        /// </summary>
        private static void ExcludeCurvesIntersectsWith(List<CurveSplitIntersectionsData> datas, IEnumerable<Curve3d> intersectsWithList, Vector3d planeNormal, Tolerance tol)
        {
            // Only a capacity hint for the dictionary; the actual count is at most the number of
            // wrappers.
            var lastListLen = datas.Count * intersectsWithList.Count();
            var hashList = new Dictionary<CurveSplitIntersectionsData, List<Curve3d>>(lastListLen);

            var bounds = new Dictionary<Curve3d, BoundBlock>(intersectsWithList.Count());
            foreach (var curve in intersectsWithList)
            {
                bounds.Add(curve, curve.OrthoBoundBlock());
            }

            foreach (var data in datas)
            {
                var matchedCurves = new List<Curve3d>();
                foreach (var bound in bounds)
                {
                    if (!data.m_orthoBB.IsDisjoint_XOY(bound.Value, tol.EqualPoint))
                        matchedCurves.Add(bound.Key);
                }
                if (matchedCurves.Count > 0)
                    hashList.Add(data, matchedCurves);
            }
            foreach (var hashEntry in hashList)
            {
                hashEntry.Key.RejectSegmentsIntersectsWith(hashEntry.Value, planeNormal, tol);
            }
        }

        /// <summary>
        /// The limit becomes |maxDist| - EqualPoint so pieces lying exactly at the offset distance,
        /// which every correct piece does, are not rejected.
        /// </summary>
        private static void ExcludeCurvesByDistance(List<CurveSplitIntersectionsData> datas, IEnumerable<Curve3d> distanceToList, double maxDist, Tolerance tol)
        {
            maxDist = Math.Abs(maxDist) - tol.EqualPoint;
            foreach (CurveSplitIntersectionsData data in datas)
            {
                data.RejectSegmentsByDistance(distanceToList, maxDist, tol);
            }
        }

        /// <summary>
        /// Returns two full circles of radius |radius|, in the plane given by normal, centred on
        /// the polyline's first and last points.
        /// </summary>
        public static List<Curve3d> ConstructCirclesInPolylineEndPoints(Polyline3d polyline, Tolerance tol, Vector3d normal, double radius)
        {
            var returnList = new List<Curve3d>();
            radius = Math.Abs(radius);
            returnList.Add(new CircArc3d(polyline.Points.FirstPoint, normal, radius));
            returnList.Add(new CircArc3d(polyline.Points.LastPoint, normal, radius));

            return returnList;
        }

        /// <summary>
        /// For each curve, takes the closest pair of points between it and the polyline; if they
        /// are nearer than |radius| - EqualPoint, adds a circle of radius |radius| + EqualPoint at
        /// the point on the polyline. Throws for a non-planar polyline.
        /// </summary>
        public static List<CircArc3d> ConstructGCPPCircles(Polyline3d pline, IEnumerable<Curve3d> curvesList, double radius, Tolerance tol)
        {
            if (!pline.IsPlanar(out Plane3d plane, tol))
                throw new Exception("pline is not planar");

            double minRadius = Math.Abs(radius) - tol.EqualPoint;
            double maxOffCircRadius = Math.Abs(radius) + tol.EqualPoint;
            var returnList = new List<CircArc3d>();
            Point3d closest, point;
            foreach (var c in curvesList)
            {
                point = pline.ClosestPointTo(c, out closest, tol);
                if (point.DistanceTo(closest) < minRadius)
                    returnList.Add(new CircArc3d(point, plane.Normal, maxOffCircRadius));
            }

            return returnList;
        }
        #endregion

        #region General algorithm methods

        /// <summary>
        /// Applies the white-list pruning to every wrapper; see OptimizeintersectionPoints for
        /// which points survive.
        /// </summary>
        private static void OptimizePointsWithWhiteList(List<CurveSplitIntersectionsData> curveDatas, HashSet<Point3dOnCurve> whiteList, Tolerance tol)
        {
            foreach (CurveSplitIntersectionsData data in curveDatas)
            {
                data.OptimizeintersectionPoints(whiteList, tol);
            }
        }

        /// <summary>
        /// One-sided test: split points are recorded only on the wrappers, never on the curves in
        /// checkByList. Each wrapper tests a given curve object only once for its lifetime, since
        /// checkedIntersections is kept across calls.
        /// </summary>
        private static List<Point3dOnCurve> CheckCurvesIntersections(List<CurveSplitIntersectionsData> curveDatas, IEnumerable<Curve3d> checkByList, Vector3d planeNormal, Tolerance tol)
        {
            var intPoints = new List<Point3dOnCurve>();

            // Boxes are computed once per curve here rather than once per wrapper and curve pair.
            var bounds = new Dictionary<Curve3d, BoundBlock>(checkByList.Count());
            foreach (var curve in checkByList)
            {
                bounds.Add(curve, curve.OrthoBoundBlock());
            }

            List<Point3dOnCurve> newCurves;
            foreach (var data in curveDatas)
            {
                foreach (var bound in bounds)
                {
                    if (data.CheckIntersection(bound.Key, bound.Value, planeNormal, tol, out newCurves))
                        intPoints.AddRange(newCurves);
                }
            }

            return intPoints;
        }

        /// <summary>
        /// Two-sided test: points are recorded on both wrappers of each pair, and the pair is
        /// marked checked on both sides, so passing the same list twice tests each unordered pair
        /// once.
        /// </summary>
        private static List<Point3dOnCurve> CheckCurvesIntersections(List<CurveSplitIntersectionsData> dataList, List<CurveSplitIntersectionsData> checkByList, Vector3d planeNormal, Tolerance tol)
        {
            var intPoints = new List<Point3dOnCurve>();
            List<Point3dOnCurve> newCurves;
            foreach (var data in dataList)
            {
                foreach (var dataCheckBy in checkByList)
                {
                    if (data.CheckIntersection(dataCheckBy, planeNormal, tol, out newCurves))
                        intPoints.AddRange(newCurves);
                }
            }
            return intPoints;
        }

        /// <summary>
        /// Wrappers whose pieces were all rejected contribute nothing and get no entry in
        /// splittedAssoc.
        /// </summary>
        private static List<Curve3d> SplitDataToCurves(List<CurveSplitIntersectionsData> dataList, Tolerance tol, out Dictionary<Curve3d, List<Curve3d>> splittedAssoc)
        {
            var returnList = new List<Curve3d>();

            splittedAssoc = new Dictionary<Curve3d, List<Curve3d>>();
            List<Curve3d> splitted;
            foreach (var data in dataList)
            {
                splitted = data.SplitByParameters(tol);
                if (splitted.Count > 0)
                {
                    returnList.AddRange(splitted);
                    splittedAssoc[data.m_original] = splitted;
                }
            }
            return returnList;
        }

        /// <summary>
        /// Same as the overload below, discarding the source index map.
        /// </summary>
        public static List<Curve3d> GetPolylineUntrimmedOffset(Polyline3d polyline, double distance, Vector3d planeNormal, Tolerance tol)
        {
            return GetPolylineUntrimmedOffset(polyline, distance, planeNormal, tol, out _);
        }

        /// <summary>
        /// Each vertex produces the curve from its own start point to the next vertex's start
        /// point, so n vertices give at most n - 1 curves; empty vertices yield null and leave a
        /// gap.
        /// </summary>
        public static List<Curve3d> GetPolylineUntrimmedOffset(Polyline3d polyline, double distance, Vector3d planeNormal, Tolerance tol, out Dictionary<Curve3d, int> segmentAssoc)
        {
            List<IntersectionVertexBase> vertices = GetPolylineUntrimmedOffsetVertices(polyline, distance, planeNormal, tol);

            segmentAssoc = new Dictionary<Curve3d, int>();
            var returnCurves = new List<Curve3d>();
            int from = vertices.Count - 1;
            for (int i = 0; i < from; i++)
            {
                IntersectionVertexBase vertexBase = vertices[i];
                Curve3d curve = vertexBase.CreateSegment(vertices[i + 1].m_startPoint);
                if (curve != null)
                {
                    returnCurves.Add(curve);
                    // Connecting arcs and empty vertices carry -1 and get no map entry.
                    if (vertexBase.m_polylineSegmentId > -1)
                        segmentAssoc[curve] = vertexBase.m_polylineSegmentId;
                }
            }

            return returnCurves;
        }

        /// <summary>
        /// Turns the list of offset helpers into an ordered vertex list: every neighbouring pair
        /// contributes the vertices joining them, and the ends are then closed or capped.
        /// </summary>
        private static List<IntersectionVertexBase> GetPolylineUntrimmedOffsetVertices(Polyline3d polyline, double distance, Vector3d planeNormal, Tolerance tol)
        {
            List<ExtendedIntersectionHelperBase> hashList = PrepareOffsetedIntersectionHelpers(polyline.Segments, distance, planeNormal, tol);
            var resultList = new List<IntersectionVertexBase>();

            bool polyClosed = polyline.IsClosed(tol);
            // No helper means no usable offset segment, so the list stays empty and no curves are
            // built.
            if (hashList.Count == 0)
                return resultList;

            int listCount = hashList.Count - 1;
            for (int i = 0; i < listCount; i++)
            {
                ExtendedIntersectionHelperBase current = hashList[i];
                ExtendedIntersectionHelperBase next = hashList[i + 1];
                resultList.AddRange(current.SolveIntersection(next));
            }

            if (polyClosed)
            {
                // For a closed source the last segment is joined to the first, and the first
                // vertex is appended again so the final curve ends where the first one starts.
                resultList.AddRange(hashList[listCount].SolveIntersection(hashList[0]));
                resultList.Add(resultList[0]);
            }
            else
            {
                // For an open source, the start of the first offset segment and the end of the
                // last one are added as the outer vertices.
                resultList.Insert(0, hashList[0].GetStartVertex());
                resultList.Add(hashList[listCount].GetEndVertex());
            }

            return resultList;
        }

        /// <summary>
        /// Offsets every source segment and wraps the result in a line or arc helper. lastSegmentId
        /// grows for every source segment, even skipped ones, so ids stay equal to source indices.
        /// </summary>
        private static List<ExtendedIntersectionHelperBase> PrepareOffsetedIntersectionHelpers(IEnumerable<Curve3d> curves, double distance, Vector3d planeNormal, Tolerance tol)
        {
            var hashList = new List<ExtendedIntersectionHelperBase>();
            int lastSegmentId = 0;
            Point3d untrimmedEndPoint = new Point3d();
            foreach (Curve3d current in curves)
            {
                // The source end point is the vertex around which this offset meets the next one;
                // if the curve has no end point, the previous value is kept.
                current.HasEndPoint(ref untrimmedEndPoint);
                Curve3d offsetFirst = current.GetUntrimmedOffset(distance, planeNormal, tol); // for lineseg and circle
                bool degenerated = offsetFirst == null;
                // When the general offset returns null for an arc, the arc-specific overload is
                // used and the helper is flagged as degenerated, so its own segment is later not
                // built.
                if (degenerated && current is CircArc3d arc)
                    offsetFirst = arc.GetUntrimmedOffset(distance, tol); // for circarc

                if (offsetFirst is CircArc3d cArc)
                {
                    hashList.Add(new CircArcExtendedIntersectionHelper(cArc, tol, untrimmedEndPoint, degenerated, lastSegmentId));
                }
                else if (offsetFirst is LineSeg3d lSeg)
                {
                    hashList.Add(new LineSegExtendedIntersectionHelper(lSeg, tol, untrimmedEndPoint, lastSegmentId));
                }
                lastSegmentId++;
            }
            return hashList;
        }
        #endregion

        #region Graph Connection algorithm

        /// <summary>
        /// Every curve becomes one edge and its start and end points are attached to existing nodes
        /// within CONNECTION_TOL_POINT, or to new nodes; node lookup is a linear search.
        /// </summary>
        private static List<GraphNode> ConnectByNodes(IEnumerable<Curve3d> curves, Tolerance tol, out List<GraphNodeConnection> connections)
        {
            List<GraphNode> nodes = new List<GraphNode>();
            connections = new List<GraphNodeConnection>();
            GraphNodeConnection gnc;
            Point3d curPoint = new Point3d();

            foreach (Curve3d curve in curves)
            {
                gnc = new GraphNodeConnection(curve, tol);
                connections.Add(gnc);
                if (curve.HasStartPoint(ref curPoint))
                {
                    gnc.ConnectNodeAtPoint(curPoint, nodes, tol);
                }
                if (curve.HasEndPoint(ref curPoint))
                {
                    gnc.ConnectNodeAtPoint(curPoint, nodes, tol);
                }
            }
            return nodes;
        }

        private static List<Polyline3d> FindPolylinesWithGraph(IEnumerable<Curve3d> curves, Tolerance tol)
        {
            List<GraphNodeConnection> connections;

            List<GraphNode> nodes = ConnectByNodes(curves, tol, out connections);
            BreakOverlappedConnections(connections); // would fix some problems with splitting
            return FindPolylines(connections);
        }

        /// <summary>
        /// Each walk starts at an edge that still has nodes and was not yet visited, and collects
        /// every edge reachable through shared nodes that AddGeometry accepts.
        /// </summary>
        private static List<Polyline3d> FindPolylines(List<GraphNodeConnection> connections)
        {
            List<Polyline3d> polylines = new List<Polyline3d>();
            if (connections.Count == 0)
                return polylines;

            HashSet<GraphNodeConnection> walked = new HashSet<GraphNodeConnection>();
            Polyline3d polyline;
            foreach (var connection in connections)
            {
                // Edges detached by BreakOverlappedConnections have no nodes and are skipped here.
                if (!connection.HasNodes || walked.Contains(connection))
                    continue;
                polyline = new Polyline3d();
                connection.AttachToPolylineRecursively(walked, polyline);
                if (polyline.Segments.Count > 0)
                    polylines.Add(polyline);
            }

            return polylines;
        }

        /// <summary>
        /// Edges already visited, or already detached by another edge, are not processed again.
        /// </summary>
        private static void BreakOverlappedConnections(List<GraphNodeConnection> connections)
        {
            HashSet<GraphNodeConnection> done = new HashSet<GraphNodeConnection>();
            foreach (var connection in connections)
            {
                if (done.Contains(connection))
                    continue;
                connection.BreakOverlapedConnections(done);
            }
        }

        /// <summary>
        /// Visits every edge in order; each call may detach at most one neighbouring edge.
        /// </summary>
        private static void BreakSelfClosedConnections(List<GraphNodeConnection> connections)
        {
            HashSet<GraphNodeConnection> done = new HashSet<GraphNodeConnection>();
            foreach (var connection in connections)
            {
                connection.BreakSelfClosedConnections(done);
            }
        }

        #region Private Helper Classes

        /// <summary>
        /// Wraps one offset segment together with the source vertex at its end; SolveIntersection
        /// against the next helper returns the vertices that join the two offset segments.
        /// </summary>
        private abstract class ExtendedIntersectionHelperBase
        {
            /// <summary>
            /// Bit flags: FIP's bit is also set in PFIP and NFIP, so a test for FIP succeeds for
            /// both extended cases, while TIP shares no bit with them.
            /// </summary>
            [Flags]
            public enum PointType
            {
                TIP = 1, // true intersection point
                FIP = 1 << 1, // false intersection point (outside of curveEnd
                PFIP = 1 << 1 | 1 << 2, // positive false intersection point (extended at end)
                NFIP = 1 << 1 | 1 << 3,  // negative false intersection point (extendend at start)
            }

            public readonly Tolerance m_tol;
            /// <summary>
            /// Source vertex at this segment's end; it picks the nearer of two intersection points
            /// and is the centre of connecting arcs.
            /// </summary>
            public readonly Point3d m_untrimmedEndPoint;
            public readonly int m_polylineSegmentId;
            public ExtendedIntersectionHelperBase(Tolerance tol, Point3d untrimmedEndPoint, int polylineSegmentId)
            {
                m_tol = tol;
                m_polylineSegmentId = polylineSegmentId;
                m_untrimmedEndPoint = untrimmedEndPoint;
            }
            public abstract List<IntersectionVertexBase> SolveIntersection(ExtendedIntersectionHelperBase other);
            public abstract IntersectionVertexBase GetStartVertex();
            public abstract IntersectionVertexBase GetEndVertex();
            /// <summary>
            /// One intersection returns p1; with two, returns the one nearer the source vertex, and
            /// p2 on a tie.
            /// </summary>
            protected Point3d GetClosestIntPoint(int intn, Point3d p1, Point3d p2)
            {
                if (intn == 1)
                    return p1;

                double d1 = p1.DistanceTo(m_untrimmedEndPoint);
                double d2 = p2.DistanceTo(m_untrimmedEndPoint);
                if (d1 < d2)
                    return p1;

                return p2;
            }
            /// <summary>
            /// Arcs only yield TIP or plain FIP; they never report which end was extended.
            /// </summary>
            public static PointType GetArcPointType(Point3d point, CircArc3d arc, Tolerance tol)
            {
                if (arc.IsOn(point, tol))
                    return PointType.TIP;
                return PointType.FIP;
            }
            /// <summary>
            /// Off-segment points are classed by the sign of the dot product of the direction with
            /// the vector from the start: for a segment from (0,0) to (1,0), (2,0) gives 2 and
            /// PFIP, (-1,0) gives -1 and NFIP.
            /// </summary>
            public static PointType GetLinePointType(Point3d point, LineSeg3d seg, Tolerance tol)
            {
                if (seg.IsOn(point, tol))
                    return PointType.TIP;

                double paralelism = seg.Direction.DotProduct(point - seg.StartPoint);
                if (paralelism < 0)
                    return PointType.NFIP;
                return PointType.PFIP;
            }
            /// <summary>
            /// The cross product of the vectors from the source vertex to both ends gives the
            /// normal, and thus the turn direction, of a connecting arc centred at that vertex.
            /// </summary>
            protected Vector3d GetConnectArcNormal(Point3d startPoint, Point3d endPoint)
            {
                Vector3d v1 = m_untrimmedEndPoint - startPoint;
                Vector3d v2 = m_untrimmedEndPoint - endPoint;

                return v1.CrossProduct(v2).GetNormal(m_tol);
            }
            /// <summary>
            /// True only if every bit of flag is set in mask; PFIP (binary 110) contains FIP
            /// (binary 010).
            /// </summary>
            internal static bool HasPointFlag(PointType mask, PointType flag)
            {
                return (mask & flag) == flag;
            }
        }

        private class LineSegExtendedIntersectionHelper : ExtendedIntersectionHelperBase
        {
            public readonly LineSeg3d m_original;
            /// <summary>
            /// An unbounded line through the segment, so intersections beyond the ends can be found
            /// and classified.
            /// </summary>
            public readonly Line3d m_line;

            public LineSegExtendedIntersectionHelper(LineSeg3d seg, Tolerance tol, Point3d untrimmedEndPoint, int polylineSegmentId) : base(tol, untrimmedEndPoint, polylineSegmentId)
            {
                m_original = seg;
                m_line = new Line3d(seg.StartPoint, seg.EndPoint);
            }

            public override IntersectionVertexBase GetStartVertex()
            {
                return new LineIntersectionVertex(m_original.StartPoint, m_polylineSegmentId);
            }

            public override IntersectionVertexBase GetEndVertex()
            {
                // Id -1 because as the last vertex it only terminates the list and produces no
                // curve.
                return new LineIntersectionVertex(m_original.EndPoint, -1);
            }

            public override List<IntersectionVertexBase> SolveIntersection(ExtendedIntersectionHelperBase other)
            {
                if (other is LineSegExtendedIntersectionHelper l)
                {
                    return SolveLineLineIntersection(l, m_tol);
                }
                else if (other is CircArcExtendedIntersectionHelper c)
                {
                    return SolveLineArcIntersection(c, m_tol);
                }
                // Only the two helper types are created, so this branch is not reached from
                // PrepareOffsetedIntersectionHelpers.
                return null;
            }

            public List<IntersectionVertexBase> SolveLineLineIntersection(LineSegExtendedIntersectionHelper other, Tolerance tol)
            {
                var returnList = new List<IntersectionVertexBase>();
                // Collinear neighbours keep one vertex at this segment's end with the next
                // segment's id, so the next curve is drawn from here and covers any gap or
                // overlap.
                if (m_line.IsColinearTo(other.m_line, tol))
                {
                    returnList.Add(new LineIntersectionVertex(m_original.EndPoint, other.m_polylineSegmentId));
                    return returnList;
                }

                Point3d intPnt;
                // Parallel but not collinear: a connecting arc around the source vertex runs from
                // this end to the next segment's start.
                if (!m_line.IntersectWith(other.m_line, out intPnt, tol))
                {
                    Vector3d normal = GetConnectArcNormal(other.m_original.StartPoint);


                    returnList.Add(new CircArcIntersectionVertex(m_original.EndPoint, m_untrimmedEndPoint, normal, tol, -1));
                    returnList.Add(other.GetStartVertex());
                    return returnList;
                }


                PointType pointTypeThis = GetLinePointType(intPnt, m_original, tol);
                PointType pointTypeOther = GetLinePointType(intPnt, other.m_original, tol);

                // Both segments actually reach the point: they are trimmed there and the next
                // segment starts at it.
                if (HasPointFlag(pointTypeThis, PointType.TIP) && HasPointFlag(pointTypeOther, PointType.TIP))
                {
                    returnList.Add(new LineIntersectionVertex(intPnt, other.m_polylineSegmentId));
                }
                else if (HasPointFlag(pointTypeThis, PointType.FIP) && HasPointFlag(pointTypeOther, PointType.FIP))
                {
                    // PFIP on this segment means the point lies beyond its end, so both segments
                    // are extended to meet; otherwise the point lies behind its start and the pair
                    // is left with a gap.
                    if(HasPointFlag(pointTypeThis, PointType.PFIP))
                        returnList.Add(new LineIntersectionVertex(intPnt, other.m_polylineSegmentId));
                    else
                    {
                        // An empty vertex produces no curve, leaving a gap between this end and
                        // the next segment's start.
                        returnList.Add(new EmptyIntersectionVertex(m_original.EndPoint));
                        returnList.Add(new LineIntersectionVertex(other.m_original.StartPoint, other.m_polylineSegmentId));
                    }
                }
                else
                {
                    returnList.Add(new EmptyIntersectionVertex(m_original.EndPoint));
                    returnList.Add(new LineIntersectionVertex(other.m_original.StartPoint, other.m_polylineSegmentId));
                }

                return returnList;
            }

            public List<IntersectionVertexBase> SolveLineArcIntersection(CircArcExtendedIntersectionHelper other, Tolerance tol)
            {
                var returnList = new List<IntersectionVertexBase>();
                int intn;
                Point3d p1, p2;
                // The line is intersected with the arc's full circle, and the point nearer the
                // source vertex decides the case.
                if (other.m_circle.IntersectWith(m_line, out intn, out p1, out p2, tol))
                {
                    Point3d closestIntPnt = GetClosestIntPoint(intn, p1, p2);
                    PointType thisPointType = GetLinePointType(closestIntPnt, m_original, tol);
                    PointType otherPointType = GetArcPointType(closestIntPnt, other.m_original, tol);

                    if (HasPointFlag(thisPointType, PointType.TIP) && HasPointFlag(otherPointType, PointType.TIP))
                    {
                        // Passing the arc lets the built arc flip its direction when the trimmed
                        // start is nearer the arc's own start than the line's intersection is.
                        returnList.Add(new CircArcIntersectionVertex(closestIntPnt, other.m_original.Center, other.m_original.Normal, tol, other.m_original, other.m_polylineSegmentId));
                    }
                    else if (HasPointFlag(thisPointType, PointType.FIP) && HasPointFlag(otherPointType, PointType.FIP))
                    {
                        // Both extended: the connection follows the full circle to the
                        // intersection point without the direction check.
                        returnList.Add(new CircArcIntersectionVertex(closestIntPnt, other.m_original.Center, other.m_original.Normal, tol, other.m_polylineSegmentId));
                    }
                    else
                    {
                        // Mixed case: this line ends at its own end point and the arc starts at
                        // its own start, leaving a gap.
                        returnList.Add(new EmptyIntersectionVertex(m_original.EndPoint));
                        returnList.Add(other.GetStartVertex());
                    }
                }
                else
                {
                    //чтобы соединиться с дугой, надо определить ее направление для создания дуги перехода
                    Vector3d normal = GetConnectArcNormal(m_original.EndPoint, other.m_original.StartPoint);


                    returnList.Add(new CircArcIntersectionVertex(m_original.EndPoint, m_untrimmedEndPoint, normal, tol, -1));
                    returnList.Add(other.GetStartVertex());
                }

                return returnList;
            }

            /// <summary>
            /// Normal for the connecting arc from the line's end toward otherPoint, found from the
            /// line direction and the vector between those two points.
            /// </summary>
            private Vector3d GetConnectArcNormal(Point3d otherPoint)
            {
                Vector3d dir = m_original.Direction;

                return dir.CrossProduct(otherPoint - m_original.EndPoint).GetNormal();
            }
        }

        private class CircArcExtendedIntersectionHelper : ExtendedIntersectionHelperBase
        {
            public readonly CircArc3d m_original;
            /// <summary>
            /// Full circle of the offset arc, used to find intersections beyond the arc's ends.
            /// </summary>
            public readonly CircArc3d m_circle;
            /// <summary>
            /// Set when the arc's offset came from the arc-specific overload after the general
            /// offset returned null.
            /// </summary>
            public readonly bool m_isDegenrated;

            public CircArcExtendedIntersectionHelper(CircArc3d circArc, Tolerance tol, Point3d untrimmedEndPoint, bool isDegenerated, int polylineSegmentId) : base(tol, untrimmedEndPoint, polylineSegmentId)
            {
                m_original = circArc;
                m_isDegenrated = isDegenerated;
                m_circle = new CircArc3d(circArc.Center, circArc.Normal, circArc.Radius);
            }

            public override IntersectionVertexBase GetStartVertex()
            {
                // The degenerated flag reaches CircArcIntersectionVertex, whose CreateSegment then
                // returns null, so a degenerated arc contributes no curve of its own.
                return new CircArcIntersectionVertex(m_original.StartPoint, m_original.Center, m_original.Normal, m_tol, m_isDegenrated, null, m_polylineSegmentId);
            }

            public override IntersectionVertexBase GetEndVertex()
            {
                // Id -1: as the last vertex of an open list it only terminates the previous curve.
                return new LineIntersectionVertex(m_original.EndPoint, -1);
            }

            public override List<IntersectionVertexBase> SolveIntersection(ExtendedIntersectionHelperBase other)
            {
                if (other is LineSegExtendedIntersectionHelper l)
                {
                    return SolveArcLineIntersection(l, m_tol);
                }
                else if (other is CircArcExtendedIntersectionHelper c)
                {
                    return SolveArcArcIntersection(c, m_tol);
                }
                return null;
            }

            private List<IntersectionVertexBase> SolveArcLineIntersection(LineSegExtendedIntersectionHelper other, Tolerance tol)
            {
                var returnList = new List<IntersectionVertexBase>();
                int intn;
                Point3d p1, p2;
                if (m_circle.IntersectWith(other.m_line, out intn, out p1, out p2, tol))
                {

                    Point3d closestIntPnt = GetClosestIntPoint(intn, p1, p2);
                    PointType thisPointType = GetArcPointType(closestIntPnt, m_original, tol);
                    PointType otherPointType = GetLinePointType(closestIntPnt, other.m_original, tol);

                    if (HasPointFlag(thisPointType, PointType.TIP) && HasPointFlag(otherPointType, PointType.TIP))
                    {
                        // The curve that starts at this vertex is the next line, so a line vertex
                        // with the line's id is used in both the true and the extended case.
                        returnList.Add(new LineIntersectionVertex(closestIntPnt, other.m_polylineSegmentId));
                    }
                    else if (HasPointFlag(thisPointType, PointType.FIP) && HasPointFlag(otherPointType, PointType.FIP))
                    {
                        returnList.Add(new LineIntersectionVertex(closestIntPnt, other.m_polylineSegmentId));
                    }
                    else
                    {
                        returnList.Add(new EmptyIntersectionVertex(m_original.EndPoint));
                        returnList.Add(other.GetStartVertex());
                    }
                }
                else
                {
                    ConnectWithArc(returnList, other, other.m_original.StartPoint, tol);
                }

                return returnList;
            }

            private List<IntersectionVertexBase> SolveArcArcIntersection(CircArcExtendedIntersectionHelper other, Tolerance tol)
            {
                var returnList = new List<IntersectionVertexBase>();

                // Degenerated offsets are never intersected; they are always bridged by a
                // connecting arc.
                if (other.m_isDegenrated || m_isDegenrated)
                {
                    ConnectWithArc(returnList, other, other.m_original.StartPoint, tol);
                    return returnList;
                }

                int intn;
                Point3d p1, p2;

                if (m_circle.IntersectWith(other.m_circle, out intn, out p1, out p2, tol))
                {
                    Point3d closestIntPnt = GetClosestIntPoint(intn, p1, p2);
                    PointType thisPointType = GetArcPointType(closestIntPnt, m_original, tol);
                    PointType otherPointType = GetArcPointType(closestIntPnt, other.m_original, tol);

                    if (HasPointFlag(thisPointType, PointType.TIP) && HasPointFlag(otherPointType, PointType.TIP))
                    {
                        // m_isDegenrated is always false here because of the early return above;
                        // the other arc is passed so the built arc can correct its direction.
                        returnList.Add(new CircArcIntersectionVertex(closestIntPnt, other.m_original.Center, other.m_original.Normal, tol, m_isDegenrated, other.m_original, other.m_polylineSegmentId));
                    }
                    else if (HasPointFlag(thisPointType, PointType.FIP) && HasPointFlag(otherPointType, PointType.FIP))
                    {
                        returnList.Add(new CircArcIntersectionVertex(closestIntPnt, other.m_original.Center, other.m_original.Normal, tol, m_isDegenrated, null, other.m_polylineSegmentId));
                    }
                    else
                    {
                        ConnectWithArc(returnList, other, other.m_original.StartPoint, tol);
                    }
                }
                else
                {
                    ConnectWithArc(returnList, other, other.m_original.StartPoint, tol);
                }

                return returnList;
            }

            /// <summary>
            /// Adds a connecting arc centred at the source vertex from this arc's end toward
            /// nextPoint, then the next helper's start vertex.
            /// </summary>
            private void ConnectWithArc(List<IntersectionVertexBase> r, ExtendedIntersectionHelperBase other, Point3d nextPoint, Tolerance tol)
            {
                Vector3d normal = GetConnectArcNormal(nextPoint);

                r.Add(new CircArcIntersectionVertex(m_original.EndPoint, m_untrimmedEndPoint, normal, tol, -1));
                r.Add(other.GetStartVertex());
            }

            private Vector3d GetConnectArcNormal(Point3d endPoint)
            {
                return GetConnectArcNormal(m_original.EndPoint, endPoint);
            }
        }

        /// <summary>
        /// Start point of the curve that runs to the next vertex, plus the source segment index the
        /// curve belongs to, or -1 for connecting arcs, gaps and end markers.
        /// </summary>
        private abstract class IntersectionVertexBase
        {
            public Point3d m_startPoint;
            public readonly int m_polylineSegmentId;

            public abstract Curve3d CreateSegment(Point3d endPoint);

            public IntersectionVertexBase(Point3d point, int polylineSegmentId)
            {
                m_polylineSegmentId = polylineSegmentId;
                m_startPoint = point;
            }
        }

        private class EmptyIntersectionVertex : IntersectionVertexBase
        {
            public EmptyIntersectionVertex(Point3d point) : base(point, -1)
            {
            }

            public override Curve3d CreateSegment(Point3d endPoint)
            {
                // No curve is produced, so consecutive offset segments stay disconnected at this
                // vertex.
                return null;
            }
        }

        private class LineIntersectionVertex : IntersectionVertexBase
        {
            public LineIntersectionVertex(Point3d point, int polylineSegmentId) : base(point, polylineSegmentId)
            {
            }

            public override Curve3d CreateSegment(Point3d endPoint)
            {
                return new LineSeg3d(m_startPoint, endPoint);
            }
        }

        private class CircArcIntersectionVertex : IntersectionVertexBase
        {
            /// <summary>
            /// The curve built from this vertex is an arc around m_center; m_normal fixes its
            /// turning direction unless IsInversed flips it.
            /// </summary>
            public readonly Point3d m_center;
            public readonly Tolerance m_tol;
            public readonly Vector3d m_normal;
            public readonly bool m_degenerated;
            public readonly CircArc3d m_original;
            public CircArcIntersectionVertex(Point3d startPoint, Point3d center, Vector3d normal, Tolerance tol, int polylineSegmentId) : this(startPoint, center, normal, tol, false, null, polylineSegmentId)
            {
            }
            public CircArcIntersectionVertex(Point3d startPoint, Point3d center, Vector3d normal, Tolerance tol, CircArc3d original, int polylineSegmentId) : this(startPoint, center, normal, tol, false, original, polylineSegmentId)
            {
            }
            public CircArcIntersectionVertex(Point3d startPoint, Point3d center, Vector3d normal, Tolerance tol, bool degenerated, CircArc3d original, int polylineSegmentId) : base(startPoint, polylineSegmentId)
            {
                m_center = center;
                m_tol = tol;
                m_normal = normal;
                m_degenerated = degenerated;
                m_original = original;
            }

            public override Curve3d CreateSegment(Point3d endPoint)
            {
                // Degenerated arcs give no curve, so the list keeps a gap there.
                if (m_degenerated)
                    return null;

                Vector3d curStart = m_startPoint - m_center;
                Vector3d curEnd = endPoint - m_center;

                Vector3d normal = m_normal;
                // Only when an original arc is known: if the end is closer to that arc's start
                // than the start is, the arc would run backwards, so the normal is flipped.
                if (m_original != null && IsInversed(m_startPoint, endPoint))
                {
                    normal = -m_normal;
                }

                // The signed angle around the normal becomes a bulge of tan(angle/4): a half turn
                // of π gives tan(π/4) = 1, a quarter turn gives tan(π/8) ≈ 0.414.
                double radians = curStart.GetAngleTo(curEnd, normal);
                double bulge = Math.Tan(radians / 4);
                return CircArc3d.MakeArcWithBulge(m_startPoint, endPoint, normal, bulge, m_tol);
            }

            private bool IsInversed(Point3d startPoint, Point3d endPoint)
            {
                var dist1 = startPoint.DistanceTo(m_original.StartPoint);
                var dist2 = endPoint.DistanceTo(m_original.StartPoint);
                return dist2 < dist1;
            }
        }

        /// <summary>
        /// Отрезок кривой с найдеными точками пересечения
        /// </summary>
        private class CurveSplitIntersectionsData
        {
            /// <summary>
            /// Parameters where the curve will be split; points enter only through
            /// TryAddintersectionPoint, so interval ends, near-duplicates and points on rejected
            /// pieces are kept out.
            /// </summary>
            private readonly List<Point3dOnCurve> m_intPoints = new List<Point3dOnCurve>();
            /// <summary>
            /// Curves already tested against this one, seeded with the curve itself, so self-tests
            /// are skipped and each pair is tested once across all calls.
            /// </summary>
            private readonly HashSet<Curve3d> checkedIntersections = new HashSet<Curve3d>();
            /// <summary>
            /// Pieces marked for removal; a parameter is treated as rejected when IsOn of any
            /// stored piece accepts it.
            /// </summary>
            private readonly HashSet<Curve3d> rejectedSubCurves = new HashSet<Curve3d>();

            public readonly Curve3d m_original;
            public readonly BoundBlock m_orthoBB;
            private readonly Interval m_interval;

            public CurveSplitIntersectionsData(Curve3d curve)
            {
                m_original = curve;
                m_interval = curve.GetInterval();
                checkedIntersections.Add(curve);
                m_orthoBB = m_original.OrthoBoundBlock();
            }

            public void OptimizeintersectionPoints(HashSet<Point3dOnCurve> whiteList, Tolerance tol)
            {
                // Iterates over a copy because points are removed from m_intPoints inside the
                // loop.
                var intPntsArr = m_intPoints.ToArray();
                foreach (Point3dOnCurve point in intPntsArr)
                {
                    if (!whiteList.Contains(point) && !IsPointOnRejectedCurve(point, tol))
                        m_intPoints.Remove(point);
                }
            }

            public List<Curve3d> SplitByParameters(Tolerance tol)
            {
                List<Curve3d> returnList = new List<Curve3d>();

                // Happens when the curve had no split points and the whole curve was rejected as a
                // single piece.
                if (rejectedSubCurves.Contains(m_original))
                    return returnList;


                Curve3d first;
                if (m_intPoints.Count == 0)
                {
                    returnList.Add(m_original);
                }
                else
                {
                    // Sorted ascending, so second always holds the remainder past the last split;
                    // points 0.3 and 0.7 on [0,1] give [0,0.3], [0.3,0.7] and [0.7,1].
                    var toSplit = m_intPoints.OrderBy((Point3dOnCurve p) => { return p.Parameter; });
                    Curve3d second = m_original;


                    foreach (var point in toSplit)
                    {
                        second.GetSplitCurves(point.Parameter, out first, out second);

                        // Each piece is dropped when its middle parameter lies on a rejected
                        // piece.
                        if (first != null && !IsCurveOnRejectedCurve(first, tol))
                            returnList.Add(first);

                        // if split at upper point
                        if (second == null)
                        {
                            break;
                        }
                    }
                    // if split was null close to upper bound of wasn't closed curve
                    if (second != null && !IsCurveOnRejectedCurve(second, tol))
                        returnList.Add(second);
                }

                return returnList;
            }

            /// <summary>
            /// One-sided check against a bare curve: only points on this curve are recorded.
            /// realIntPoints stays null on the early returns.
            /// </summary>
            public bool CheckIntersection(Curve3d other, BoundBlock otherBB, Vector3d planeNormal, Tolerance tol, out List<Point3dOnCurve> realIntPoints)
            {
                realIntPoints = null;

                // Add returns false for a curve already tested, which ends the check immediately.
                if (!checkedIntersections.Add(other))
                    return false;

                if (m_orthoBB.IsDisjoint_XOY(otherBB, tol.EqualPoint))
                    return false;

                CurveCurveInt3d curInt = new CurveCurveInt3d(m_original, other, planeNormal, tol);
                int count = curInt.NumIntPoints;
                realIntPoints = new List<Point3dOnCurve>();
                for (int i = 0; i < count; i++)
                {
                    Point3dOnCurve point = curInt.GetPointOnCurve1(i);

                    if (TryAddintersectionPoint(point, tol))
                        realIntPoints.Add(point);
                }

                return realIntPoints.Count > 0;
            }

            public bool CheckIntersection(CurveSplitIntersectionsData other, Vector3d planeNormal, Tolerance tol)
            {
                return CheckIntersection(other, planeNormal, tol, out var points);
            }

            // intersects with method didn't check tolerance, so .count can be > 1
            public bool CheckIntersection(CurveSplitIntersectionsData other, Vector3d planeNormal, Tolerance tol, out List<Point3dOnCurve> realIntPoints)
            {
                // Marks the pair on both sides; if either side already knew the other, nothing is
                // recorded and false is returned.
                realIntPoints = null;
                if (!checkedIntersections.Add(other.m_original))
                    return false;
                if (!other.checkedIntersections.Add(m_original))
                    return false;

                if (m_orthoBB.IsDisjoint_XOY(other.m_orthoBB, tol.EqualPoint))
                    return false;

                CurveCurveInt3d curInt = new CurveCurveInt3d(m_original, other.m_original, planeNormal, tol);
                int count = curInt.NumIntPoints;
                if (count <= 0)
                    return false;
                realIntPoints = new List<Point3dOnCurve>();
                for (int i = 0; i < count; i++)
                {
                    // Each intersection gives a parameter on each curve; each side filters and
                    // stores its own, and realIntPoints mixes points from both curves.
                    Point3dOnCurve point = curInt.GetPointOnCurve1(i);

                    Point3dOnCurve otherPoint = curInt.GetPointOnCurve2(i);

                    if (TryAddintersectionPoint(point, tol))
                        realIntPoints.Add(point);

                    if (other.TryAddintersectionPoint(otherPoint, tol))
                        realIntPoints.Add(otherPoint);
                }

                return realIntPoints.Count > 0;
            }

            /// <summary>
            /// Stores the point only if it is a new interior point and not on a rejected piece.
            /// </summary>
            private bool TryAddintersectionPoint(Point3dOnCurve p, Tolerance tol)
            {
                if (!IsRealIntersectionPoint(p, tol))
                    return false;
                if (IsPointOnRejectedCurve(p, tol))
                    return false;
                m_intPoints.Add(p);
                return true;
            }

            private bool IsPointOnRejectedCurve(Point3dOnCurve point, Tolerance tol)
            {
                double param = point.Parameter;
                return IsParameterOnRejectedCurve(param, tol);
            }

            /// <summary>
            /// A piece is judged by the parameter in the middle of its interval.
            /// </summary>
            private bool IsCurveOnRejectedCurve(Curve3d curve, Tolerance tol)
            {
                var middleParam = curve.GetInterval().GetMiddleParameter();
                return IsParameterOnRejectedCurve(middleParam, tol);
            }

            private bool IsParameterOnRejectedCurve(double param, Tolerance tol)
            {
                foreach (Curve3d rejCurve in rejectedSubCurves)
                {
                    if (rejCurve.IsOn(param, tol))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Points within EqualPoint of an interval end are ignored, which drops shared vertices
            /// of neighbouring curves; on [0,10], a parameter of 10 - 5e-7 is ignored, as is
            /// 4.0000005 when 4 is already stored.
            /// </summary>
            private bool IsRealIntersectionPoint(Point3dOnCurve point, Tolerance tol)
            {
                double param = point.Parameter;
                if (Math.Abs(param - m_interval.Upper) < tol.EqualPoint)
                    return false;
                if (Math.Abs(param - m_interval.Lower) < tol.EqualPoint)
                    return false;

                List<double> paramsOfIntPoints = m_intPoints.Select((Point3dOnCurve p) => { return p.Parameter; }).ToList();
                double d;
                foreach (var d1 in paramsOfIntPoints)
                {
                    d = d1;
                    if (Math.Abs(d - param) < tol.EqualPoint)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Splits at the current points and rejects each piece that intersects any given curve,
            /// stopping at the first hit for that piece.
            /// </summary>
            internal void RejectSegmentsIntersectsWith(IEnumerable<Curve3d> intersectsWithList, Vector3d planeNormal, Tolerance tol)
            {
                List<Curve3d> curveSegs = SplitByParameters(tol);

                if (curveSegs.Count == 0)
                    return;

                foreach (Curve3d subCur in curveSegs)
                {
                    foreach (Curve3d maxIntersectCurve in intersectsWithList)
                    {
                        if (subCur.IntersectsWith(maxIntersectCurve, planeNormal, tol))
                        {
                            rejectedSubCurves.Add(subCur);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Splits at the current points and rejects each piece lying nearer than maxDist to any
            /// of the given curves.
            /// </summary>
            internal void RejectSegmentsByDistance(IEnumerable<Curve3d> distanceToList, double maxDist, Tolerance tol)
            {
                List<Curve3d> curveSegs = SplitByParameters(tol);

                if (curveSegs.Count == 0)
                    return;

                foreach (Curve3d subCur in curveSegs)
                {
                    foreach (Curve3d distToCurve in distanceToList)
                    {
                        if (distToCurve.DistanceTo(subCur) < maxDist)
                        {
                            rejectedSubCurves.Add(subCur);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Graph Classes
        /// <summary>
        /// A point where curve ends meet; its connections are keyed by curve, and Dictionary.Add
        /// throws if the same curve is registered at one node twice.
        /// </summary>
        private class GraphNode
        {
            public readonly Point3d m_point;
            public int ConnectionsCount
            {
                get => m_connections.Count;
            }
            public IEnumerable<GraphNodeConnection> Connections
            {
                get => m_connections.Values;
            }
            private readonly Dictionary<Curve3d, GraphNodeConnection> m_connections = new Dictionary<Curve3d, GraphNodeConnection>();
            public GraphNode(Point3d point)
            {
                m_point = point;
            }

            /// <summary>
            /// Nodes at the far ends of this node's edges, without the node itself and without
            /// duplicates.
            /// </summary>
            public IEnumerable<GraphNode> GetNeighbourNodes()
            {
                var neighbours = new HashSet<GraphNode>();
                foreach (GraphNodeConnection connection in m_connections.Values)
                {
                    neighbours.UnionWith(connection.Nodes.Where((GraphNode n) => n != this));
                }
                return neighbours;
            }

            public void AddConnection(GraphNodeConnection gnc)
            {
                m_connections.Add(gnc.m_curve, gnc);
            }

            internal bool RemoveConnection(GraphNodeConnection gnc)
            {
                return m_connections.Remove(gnc.m_curve);
            }

            /// <summary>
            /// Returns the first node within tol, boundary included, searching linearly; null means
            /// a new node must be made.
            /// </summary>
            internal static GraphNode GetNodeInPosition(Point3d pos, List<GraphNode> nodes, double tol)
            {
                foreach (GraphNode node in nodes)
                {
                    if (pos.DistanceTo(node.m_point) <= tol)
                        return node;
                }
                return null;
            }
        }

        /// <summary>
        /// One curve as a graph edge; its nodes are a set, so at most one node per end point.
        /// </summary>
        private class GraphNodeConnection
        {
            public readonly Curve3d m_curve;
            public IEnumerable<GraphNode> Nodes
            {
                get { return m_nodes; }
            }
            public bool HasNodes
            {
                get => m_nodes.Count > 0;
            }
            private readonly HashSet<GraphNode> m_nodes = new HashSet<GraphNode>();
            private readonly Tolerance m_tol;

            public GraphNodeConnection(Curve3d curve, Tolerance tol)
            {
                m_curve = curve;
                m_tol = tol;
            }

            /// <summary>
            /// Every other edge sharing a node with this one, each listed once.
            /// </summary>
            public IEnumerable<GraphNodeConnection> GetNeighbourConnections()
            {
                return new HashSet<GraphNodeConnection>(m_nodes.SelectMany((GraphNode n) => n.Connections.Where((GraphNodeConnection c) => c != this)));
            }

            public GraphNode ConnectNodeAtPoint(Point3d pos, List<GraphNode> nodes, Tolerance tol)
            {
                // Matching uses CONNECTION_TOL_POINT, not the tol argument.
                GraphNode node = GraphNode.GetNodeInPosition(pos, nodes, CONNECTION_TOL_POINT);
                if (node == null)
                {
                    node = new GraphNode(pos);
                    nodes.Add(node);
                }
                node.AddConnection(this);
                AddNode(node);
                return node;
            }

            private bool AddNode(GraphNode n)
            {
                return m_nodes.Add(n);
            }

            /// <summary>
            /// Detaches the edge from all its nodes; HasNodes becomes false, so FindPolylines skips
            /// it and neighbours no longer reach it.
            /// </summary>
            private void BreakNodeConnections()
            {
                foreach (GraphNode node in m_nodes)
                {
                    node.RemoveConnection(this);
                }
                m_nodes.Clear();
            }

            /// <summary>
            /// Depth-first walk: an edge is marked walked only after AddGeometry accepts it, so a
            /// refused edge is not explored from here and can be picked up later by another walk.
            /// </summary>
            internal void AttachToPolylineRecursively(HashSet<GraphNodeConnection> walked, Polyline3d polyline)
            {
                if (walked.Contains(this))
                    return;
                if (!polyline.AddGeometry(m_curve))
                    return;

                walked.Add(this);
                foreach (var node in GetNeighbourConnections())
                {
                    node.AttachToPolylineRecursively(walked, polyline);
                }
            }

            /// <summary>
            /// For an edge with at least three neighbouring edges, detaches the first neighbour
            /// sharing more than two of this edge's nodes, then stops.
            /// </summary>
            internal void BreakSelfClosedConnections(HashSet<GraphNodeConnection> walked)
            {
                if (!walked.Add(this))
                    return;

                var allConnections = GetNeighbourConnections().ToArray();
                if (allConnections.Length < 3)
                    return;

                int count;
                foreach (var con in allConnections)
                {
                    count = 0;
                    foreach (var node in con.Nodes)
                    {
                        if (m_nodes.Contains(node))
                            count++;
                    }

                    if (count > 2)
                    {
                        con.BreakNodeConnections();
                        walked.Add(con);
                        return;
                    }
                }
            }

            /// <summary>
            /// Only for line segments with at least three neighbouring edges: detaches the first
            /// neighbouring line that TolerancedOverlap reports as overlapping, and marks it done
            /// so it is not processed itself.
            /// </summary>
            internal void BreakOverlapedConnections(HashSet<GraphNodeConnection> walked)
            {
                if (!walked.Add(this))
                    return;

                LineSeg3d thisSeg = m_curve as LineSeg3d;
                if (thisSeg == null)
                    return;

                var allConnections = GetNeighbourConnections().ToArray();
                if (allConnections.Length < 3)
                    return;

                LineSeg3d nodeSeg;
                foreach (var con in allConnections)
                {
                    nodeSeg = con.m_curve as LineSeg3d;
                    if (nodeSeg == null)
                        continue;

                    if (thisSeg.TolerancedOverlap(nodeSeg, m_tol))
                    {
                        con.BreakNodeConnections();
                        walked.Add(con);
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
#endregion
