/*
 * Finds, stores and shows weld seams between the edges and faces of a set of solids. The
 * constructor caches each kLine entity linked to the solids as a curve and each other linked
 * entity as a bounded surface with its boundary edges. SetWeldData must run before the two-entity
 * BuildWeld, because it fills the list of solid pairs whose swollen boxes touch. Three builders
 * make the seam geometry: curve to curve, curve to surface and surface to surface. They sample one
 * entity and bisect where its distance to the other crosses the seam width, or they cut an
 * intersection curve at boundary crossings. Results are cached in mWelds by parent pair and index
 * and reach the edited WeldData only when no accepted seam already covers them, while pick methods
 * choose the nearest seam into the shared EditingState for DrawWeld and DrawMark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Mc3D = Pelvira.Mc3D;
namespace McKM.Tests
{
    class WeldBuilder
    {
        #region Построение шва
        /// <summary>
        /// Расстояние от точки до кривой
        /// </summary>
        /// <param name="pnt">Точка</param>
        /// <param name="crv">Ось шва</param>
        /// <param name="distanceStraightNormal">Вычислять расстояние перпендикулярно кривой или по прямой между точками.</param>
        /// <returns>Расстояние до кривой</returns>
        private double DistanceToCurve(Point3d pnt, Curve3d crv, bool distanceStraightNormal)
        {
            // In the normal mode only a perpendicular foot inside the curve's own parameter
            // interval counts. A failed projection, or a foot on the curve's extension, gives
            // double.MaxValue, so callers treat the point as far away.
            if (distanceStraightNormal)
            {
                Point3dOnCurve pntOnCurve;
                if (crv.GetNormalPoint(pnt, out pntOnCurve))
                {
                    if (!crv.GetInterval().Contains(pntOnCurve.Parameter))
                    {
                        return double.MaxValue;
                    }

                    return pnt.DistanceTo(pntOnCurve.Pnt3d);
                }
            }
            else
            {
                // The other mode uses the library's plain point-to-curve distance, which may reach
                // an end point rather than a perpendicular foot.
                return crv.DistanceTo(pnt);
            }

            return double.MaxValue;
        }

        /// <summary>
        /// Получить расстояние до поверхности в области отмеченных пользователем треугольников
        /// </summary>
        /// <param name="pnt">Точка</param>
        /// <param name="images">Образы поверхности</param>
        /// <param name="underSurface">Учитывать только проекцию точки внутрь треугольников</param>
        /// <returns>Расстояние до поверхности</returns>
        private double DistanceToBoundedSurface(Point3d pnt, List<Image3d> images, bool underSurface)
        {
            // The segment, vertex array and plane are reused for every triangle, so the loop
            // allocates nothing per face. The result starts at double.MaxValue and stays there
            // when no triangle lies under the point and edges are not counted.
            LineSeg3d line = new LineSeg3d();
            Point3d[] pnts = new Point3d[3];
            Plane3d p3d = new Plane3d();
            double dist = double.MaxValue;
            foreach (Image3d image in images)
            {
                int count = image.NumFaceIndices;
                // Face indices come in groups of three, one group per triangle, and j steps over
                // the first index of each group.
                for (int j = 0; j < count; j += 3)
                {
                    bool intersec = false;
                    pnts[0] = image.GetFacePoint(image.GetFacePointIndex(j));
                    pnts[1] = image.GetFacePoint(image.GetFacePointIndex(j + 1));
                    pnts[2] = image.GetFacePoint(image.GetFacePointIndex(j + 2));
                    int id2 = 0;
                    p3d.Set(pnts[0], pnts[1], pnts[2]);
                    // This is the distance to the triangle's plane; it only counts if the inside
                    // test below accepts the point.
                    double dist2sur = p3d.DistanceTo(pnt);
                    int orintaitonDetAllPos = 0;
                    int countFlatDet = 0;
                    double det = 0;
                    // For each edge (i, i+1 mod 3), the triple product of the vectors from the
                    // point to the edge ends with the plane normal gives a signed area whose sign
                    // tells which side of that edge the projection lies on. Nonzero values are
                    // counted and their signs summed.
                    for (int i = 0; i < 3; i++)
                    {
                        id2 = (i + 1) % 3;
                        var radVect1 = pnt - pnts[i];
                        var radVect2 = pnt - pnts[id2];
                        // A point sitting exactly on a vertex is on the surface, so the whole
                        // search ends with 0 at once, even before other triangles are seen.
                        if (radVect1.IsZeroLength())
                            return 0.0;
                        det = radVect1.CrossProduct(radVect2).DotProduct(p3d.Normal);
                        if (!KmUtil.Equ(Math.Abs(det), 0.0))
                        {
                            countFlatDet++;
                            if (det > 0)
                            {
                                orintaitonDetAllPos++;
                            }
                            else
                            {
                                orintaitonDetAllPos--;
                            }
                        }
                    }
                    // если все 3 точки получили определитель одного знака или если только 1 точка получила определитель
                    if ((Math.Abs(orintaitonDetAllPos) > 1 && countFlatDet > 1) || countFlatDet == 1)
                    {
                        intersec = true;
                    }
                    if (intersec)
                    {
                        if (dist2sur < dist)
                        {
                            dist = dist2sur;
                        }
                    }
                    // When underSurface is false the distance to each triangle edge also competes,
                    // so points beside the triangles get a finite distance to the nearest edge.
                    if (!underSurface)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            line.Set(pnts[i], pnts[(i + 1) % 3]);
                            double dist2Line = line.DistanceTo(pnt);

                            if (dist2Line < dist)
                            {
                                dist = dist2Line;
                            }
                        }
                    }
                }
            }
            return dist;
        }
        /// <summary>
        /// Найти пересечение между кривыми на расстоянии до шва используя линейную аппроксимацию.
        /// </summary>
        /// <param name="curv1">Кривая 1</param>
        /// <param name="curv2">Кривая 2</param>
        /// <param name="weldTol">Размер шва</param>
        /// <param name="result">Построенные швы</param>
        /// <returns>Построен ли хотя бы один шов</returns>
        private bool WeldCurveCurve(Curve3d curv1, Curve3d curv2, double weldTol, out List<NurbCurve3d> result)
        {
            // A missing curve yields an empty list and false instead of an exception.
            if (curv1 == null || curv2 == null)
            {
                result = new List<NurbCurve3d>();
                return false;
            }

            // overlap1 is a working interval whose Lower and Upper move as the walk runs along
            // curv1. Each finished range is copied into overlap, so later moves do not change it.
            var overlap1 = new Interval(curv1.GetInterval());
            List<double> pnts;
            List<Point3d> points;
            List<Interval> overlap;
            // This samples curv1 with ten divisions, more for arcs and ellipses and per knot span
            // for NURBS. pnts holds the parameters and points the matching positions, index for
            // index.
            points = getProovePoints(curv1, out pnts, 10);
            int steps = points.Count;

            overlap = new List<Interval>();

            // first is true while the walk is inside the near zone, within weldTol of curv2. It
            // starts true, so a near first sample keeps overlap1.Lower at the start of the curve's
            // interval.
            bool first = true;
            for (int i = 0; i < pnts.Count; i++)
            {
                // When the walk leaves the near zone between samples i-1 and i, bisection finds
                // the exit parameter. The range is kept only if its length on curv1 exceeds half
                // the seam size plus the point tolerance; for example, seam size 6 needs more than
                // 3.
                if (DistanceToCurve(points[i], curv2, true) > weldTol)
                {
                    if (first && i > 0)
                    {
                        overlap1.Upper = GetParamPointOnDist(curv2, curv1, new Interval(pnts[i - 1], pnts[i]), weldTol);
                        if (curv1.Length(overlap1.Lower, overlap1.Upper) > weldTol / 2 + mTol.EqualPoint)
                        {
                            overlap.Add(new Interval(overlap1));
                        }
                    }
                    first = false;
                    continue;
                }
                else
                {
                    // When the walk re-enters the near zone, bisection between the two samples
                    // finds where the distance falls back to weldTol, and that becomes the start
                    // of the next range.
                    if (i > 0 && !first)
                    {
                        overlap1.Lower = GetParamPointOnDist(curv2, curv1, new Interval(pnts[i - 1], pnts[i]), weldTol);
                    }
                    first = true;
                }
            }
            // If the walk ends inside the near zone, the open range closes at the last sampled
            // parameter and is kept without the minimum-length check.
            if (first)
            {
                overlap1.Upper = pnts[pnts.Count - 1];
                overlap.Add(new Interval(overlap1));
            }

            result = new List<NurbCurve3d>();
            List<Point3d> arcPoints = new List<Point3d>();

            foreach (Interval ovrl in overlap)
            {
                // A range becomes a seam only if its midpoint is still within weldTol of curv2 by
                // the perpendicular measure.
                if (DistanceToCurve(curv1.EvalPoint((ovrl.Lower + ovrl.Upper) / 2), curv2, true) < weldTol )
                {
                    // The range is split into as many steps as curv1 had samples, giving steps+1
                    // fit points. Each fit point is the midpoint between a point of curv1 and its
                    // closest point on curv2, so the seam runs halfway between the two curves.
                    var dt = ovrl.Length / steps;
                    arcPoints.Clear();
                    for (int i = 0; i <= steps; i++)
                    {
                        Point3d p1 = curv1.EvalPoint(ovrl.Lower + dt * i);
                        Point3d p2 = curv2.ClosestPointTo(p1);
                        Point3d ctr = Point3d.Origin + (p1.GetAsVector() + p2.GetAsVector()) / 2;
                        arcPoints.Add(ctr);
                    }
                    // One NURBS curve is fitted per range; arcPoints is cleared and reused for
                    // each range.
                    NurbCurve3d arc = new NurbCurve3d(arcPoints);
                    result.Add(arc);
                }
            }
            return result.Count > 0;
        }

        /// <summary>
        /// Находит параметр на кривой, в котором расстояние до поверхности будет равно толщине шва
        /// </summary>
        /// <param name="images">Образы поверхности</param>
        /// <param name="crv">Кривая</param>
        /// <param name="intrvl">Интервал поиска</param>
        /// <param name="weldWidth">Толщина шва</param>
        /// <returns>Параметр на кривой</returns>
        private double GetParamPointOnDist(List<Image3d> images, Curve3d crv, Interval intrvl, double weldWidth)
        {
            // Bisection on f(x) = weldWidth - distance to the triangles under the point, where f
            // changes sign where the distance equals the seam width. A point with no triangle
            // under it gets double.MaxValue and so counts as far. If f(a) and f(mid) differ in
            // sign the crossing lies in [a, mid], otherwise [mid, b] is kept. The loop stops when
            // KmUtil.Equ finds the bracket width zero or after 50 halvings, and returns the
            // bracket centre.
            var a = intrvl.Lower;
            var b = intrvl.Upper;
            var middlePoint = 0.0;
            var count = 0;
            Func<double, double> func = x =>
            {
                return weldWidth - DistanceToBoundedSurface(crv.EvalPoint(x), images, true);
            };
            do
            {
                count++;
                middlePoint = (a + b) / 2;
                double fa = func.Invoke(a);
                double fx = func.Invoke(middlePoint);
                if (fa * fx < 0)
                {
                    b = middlePoint;
                }
                else
                {
                    a = middlePoint;
                }
            } while (!KmUtil.Equ(Math.Abs(b - a), 0) && count < 50);
            return (a + b) / 2;
        }

        /// <summary>
        /// This is the same bisection, measuring from curv2 at parameter x to curv1 by the
        /// perpendicular measure. Parameters are on curv2, so WeldCurveCurve passes its curves
        /// swapped to search along its own first curve. A foot outside curv1 gives double.MaxValue
        /// and a negative f, that is, far.
        /// </summary>
        private double GetParamPointOnDist(Curve3d curv1, Curve3d curv2, Interval intrvl, double weldWidth)
        {
            var a = intrvl.Lower;
            var b = intrvl.Upper;
            var middlePoint = 0.0;
            var count = 0;
            Func<double, double> func = x =>
            {
                return weldWidth - DistanceToCurve(curv2.EvalPoint(x), curv1, true);
            };
            double fa;
            double fx;
            do
            {
                count++;
                middlePoint = (a + b) / 2;
                fa = func.Invoke(a);
                fx = func.Invoke(middlePoint);
                if (fa * fx < 0)
                {
                    b = middlePoint;
                }
                else
                {
                    a = middlePoint;
                }
            } while (!KmUtil.Equ(Math.Abs(b - a), 0) && count < 50);
            return (a + b) / 2;
        }

        /// <summary>
        /// Для аппроксимированной кривой получить список контрольных точек на кривой 
        /// чтобы проверить есть ли на них отдаление от другого объекта.
        /// </summary>
        /// <param name="crv">аппроксимированная кривая</param>
        /// <param name="prms">параметры, в которых получены контрольные точки</param>
        /// <param name="additionalDivision">количество делений</param>
        /// <returns>контрольные точки на кривой</returns>
        private List<Point3d> getProovePoints(Curve3d crv, out List<double> prms, int additionalDivision = 1)
        {
            // GetList and GetPrms use the same even split, so point k of the result always sits at
            // parameter k of prms. Each call with n divisions gives n+1 values including both
            // ends; for example, [0, 1] with 10 gives 0, 0.1, ..., 1. Fewer than 2 divisions give
            // nothing.
            Func<double, double, int, List<Point3d>> GetList = (lower, upper, countDivision) =>
            {
                List<Point3d> arc = new List<Point3d>();
                if (countDivision < 2) return arc;
                var step = (upper - lower) / countDivision;
                for (int i = 0; i < countDivision + 1; i++)
                {
                    arc.Add(crv.EvalPoint(lower + i * step));
                }
                return arc;
            };
            Func<double, double, int, List<double>> GetPrms = (lower, upper, countDivision) =>
            {
                List<double> list = new List<double>();
                if (countDivision < 2) return list;
                var step = (upper - lower) / countDivision;
                for (int i = 0; i < countDivision + 1; i++)
                {
                    list.Add(lower + i * step);
                }
                return list;
            };
            List<Point3d> arcPoints = new List<Point3d>();
            prms = new List<double>();
            Interval overlap1 = crv.GetInterval();
            // The division count depends on the curve type. Segments use the given count, circular
            // arcs one more and elliptic arcs two more, so with 10 they get 11, 12 and 13 values.
            // Unlisted types always use 10.
            switch (crv.Type)
            {
                case GeEntityId.geLineSeg3d:
                    arcPoints.AddRange(GetList(overlap1.Lower, overlap1.Upper, additionalDivision));
                    prms.AddRange(GetPrms(overlap1.Lower, overlap1.Upper, additionalDivision));
                    break;
                case GeEntityId.geCircArc3d:
                    additionalDivision += 1;
                    arcPoints.AddRange(GetList(overlap1.Lower, overlap1.Upper, additionalDivision));
                    prms.AddRange(GetPrms(overlap1.Lower, overlap1.Upper, additionalDivision));
                    break;
                case GeEntityId.geEllipArc3d:
                    additionalDivision += 2;
                    arcPoints.AddRange(GetList(overlap1.Lower, overlap1.Upper, additionalDivision));
                    prms.AddRange(GetPrms(overlap1.Lower, overlap1.Upper, additionalDivision));
                    break;
                // NURBS curves are split per knot span. Neighbouring spans share a knot, so that
                // parameter appears twice, and a span between equal knots yields
                // additionalDivision+1 copies of one parameter.
                case GeEntityId.geNurbCurve3d:
                    GeomKnotVector prmKnots = (crv as NurbCurve3d).Knots;
                    for (int i = 0; i < prmKnots.Count() - 1; i++)
                    {
                        arcPoints.AddRange(GetList(prmKnots[i], prmKnots[i + 1], additionalDivision));
                        prms.AddRange(GetPrms(prmKnots[i], prmKnots[i + 1], additionalDivision));
                    }
                    break;
                default:
                    arcPoints.AddRange(GetList(overlap1.Lower, overlap1.Upper, 10));
                    prms.AddRange(GetPrms(overlap1.Lower, overlap1.Upper, 10));
                    break;
            }
            return arcPoints;
        }

        /// <summary>
        /// Перекрыта ли полностью кривая поверхностью
        /// </summary>
        /// <param name="bndSurf">параметры поверхности</param>
        /// <param name="crv">кривая</param>
        /// <param name="ivl">интервал кривой</param>
        /// <param name="weldWidth">ширина шва</param>
        /// <param name="fulloverlap">перекрыта ли кривая полностью</param>
        private bool Isoverlap(BoundedSurface bndSurf, Curve3d crv, Interval ivl, double weldWidth, out bool fulloverlap)
        {
            // The check points depend on the curve type: segment ends at the given interval, arc
            // ends and middle, elliptic arc ends and two points at the thirds, or the NURBS fit
            // points. For arcs the passed interval is replaced with the curve's own.
            List<Point3d> arcPoints = new List<Point3d>();

            switch (crv.Type)
            {
                case GeEntityId.geLineSeg3d:
                    var seg = crv as LineSeg3d;
                    arcPoints.Add(seg.EvalPoint(ivl.Lower));
                    arcPoints.Add(seg.EvalPoint(ivl.Upper));
                    break;
                case GeEntityId.geCircArc3d:
                    var arc = crv as CircArc3d;
                    ivl = arc.GetInterval();
                    arcPoints.Add(arc.EvalPoint(ivl.Lower));
                    arcPoints.Add(arc.EvalPoint((ivl.Lower + ivl.Upper) / 2));
                    arcPoints.Add(arc.EvalPoint(ivl.Upper));
                    break;
                case GeEntityId.geEllipArc3d:
                    var elarc = crv as EllipArc3d;
                    ivl = elarc.GetInterval();
                    arcPoints.Add(elarc.EvalPoint(ivl.Lower));
                    arcPoints.Add(elarc.EvalPoint((ivl.Lower * 2 + ivl.Upper) / 3));
                    arcPoints.Add(elarc.EvalPoint((ivl.Lower + ivl.Upper * 2) / 3));
                    arcPoints.Add(elarc.EvalPoint(ivl.Upper));
                    break;
                case GeEntityId.geNurbCurve3d:
                    var nurb = crv as NurbCurve3d;
                    int count = nurb.NumFitPoints;
                    for (int i = 0; i < count; i++)
                    {
                        Point3d pnt = new Point3d();
                        nurb.GetFitPointAt(i, ref pnt);
                        arcPoints.Add(pnt);
                    }
                    break;
            }
            // Other curve types give no points. That is reported as no verdict (false), so the
            // caller falls back to sampling.
            if (arcPoints.Count == 0)
            {
                fulloverlap = false;
                return false;
            }
            // Every point must lie within weldWidth of the triangles under it, and the first one
            // farther away ends the check with false. isOnBndSurf stays true while each point is
            // also within weldWidth of some boundary curve of the surface. The first point away
            // from all boundaries stops this loop.
            bool isOnBndSurf = true;
            foreach (Point3d pnt in arcPoints)
            {
                if (DistanceToBoundedSurface(pnt, bndSurf.images, true) > weldWidth)
                {
                    fulloverlap = false;
                    return false;
                }
                isOnBndSurf = false;
                foreach (var item in bndSurf.curveEnts)
                {
                    var crv1 = item.AsCurve();
                    if (DistanceToCurve(pnt, crv1, true) < weldWidth)
                    {
                        isOnBndSurf = true;
                        break;
                    }
                }
                if (!isOnBndSurf)
                {
                    break;
                }
            }
            // When all check points are close to the surface and to its boundary, the whole curve
            // is taken as overlapped.
            if (isOnBndSurf)
            {
                fulloverlap = true;
                return true;
            }
            // The remaining verdict is only given for plane segments; for any other surface type
            // the method returns false and the caller samples the curve.
            Point3d stPnt = new Point3d();
            if (bndSurf.surfaseEnt.GeometryType == EntityGeomType.kPlaneSegment)
            {
                // если кривая пересекается с границами поверхности, то полного наложения нет
                bool curvesIsIntersecting = false;
                foreach (var curEnt in bndSurf.curveEnts)
                {
                    var crv2 = curEnt.AsCurve();
                    if (crv.DistanceTo(crv2) < weldWidth)
                    {
                        curvesIsIntersecting = true;
                        break;
                    }
                }
                if(curvesIsIntersecting)
                {
                    fulloverlap = false;
                    return false;
                }
                // если кривая не пересекается с границами поверхности, то провести расчет расстояния от ее начальной точки
                if (crv.HasStartPoint(ref stPnt))
                {
                    // Here, returning true means a verdict was reached. The caller builds one seam
                    // over the whole curve when fulloverlap is true and none when it is false.
                    // This distance also counts triangle edges.
                    var dist = DistanceToBoundedSurface(stPnt, bndSurf.images, false);
                    fulloverlap = dist < weldWidth;
                    return true;
                }
            }
            fulloverlap = false;
            return false;
        }

        /// <summary>
        /// Найти пересечение между кривой и ограниченной поверхностью на расстоянии до шва
        /// </summary>
        /// <param name="surf">поверхность</param>
        /// <param name="crv">кривая</param>
        /// <param name="weldWidth">толщина шва</param>
        /// <param name="result">результат</param>
        /// <returns>Построен ли хотя бы один шов</returns>
        private bool WeldCurveSurface(BoundedSurface surf, Curve3d crv, double weldWidth, out List<NurbCurve3d> result)
        {
            // Without a curve or surface triangles there is nothing to measure, and the result is
            // an empty list.
            if (crv == null || surf.images == null)
            {
                result = new List<NurbCurve3d>();
                return false;
            }

            var overlap1 = new Interval(crv.GetInterval());
            Curve3d temp = (Curve3d)crv.Clone();
            List<double> prms;
            List<Point3d> points;
            List<Interval> overlap = new List<Interval>();
            bool fullOverlap = true;
            // A verdict from Isoverlap decides the whole curve at once: full overlap gives one
            // range over the curve's full interval, and no overlap gives no seam. Without a
            // verdict the curve is sampled and bisected as in WeldCurveCurve, with distances
            // measured to the surface triangles under each point.
            if (Isoverlap(surf, temp, overlap1, weldWidth, out fullOverlap))
            {
                if (!fullOverlap)
                {
                    result = new List<NurbCurve3d>();
                    return false;
                }
                overlap.Add(overlap1);
            }
            else
            {
                points = getProovePoints(crv, out prms, 10);

                bool first = true;
                for (int i = 0; i < prms.Count; i++)
                {
                    if (DistanceToBoundedSurface(points[i], surf.images, true) > weldWidth)
                    {
                        if (first && i > 0)
                        {
                            // The exit parameter closes the range. Ranges shorter than half the
                            // seam width plus the point tolerance are dropped.
                            overlap1.Upper = GetParamPointOnDist(surf.images, crv, new Interval(prms[i - 1], prms[i]), weldWidth);
                            if (crv.Length(overlap1.Lower, overlap1.Upper) > weldWidth / 2 + mTol.EqualPoint)
                            {
                                overlap.Add(new Interval(overlap1));
                            }
                        }
                        first = false;
                        continue;
                    }
                    else
                    {
                        if (i > 0 && !first)
                        {
                            // The entry parameter found by bisection opens the next range.
                            overlap1.Lower = GetParamPointOnDist(surf.images, crv, new Interval(prms[i - 1], prms[i]), weldWidth);
                        }
                        first = true;
                    }
                }
                if (first)
                {
                    // A range still open at the end of the walk closes at the last sampled
                    // parameter.
                    overlap1.Upper = prms[prms.Count - 1];
                    overlap.Add(new Interval(overlap1));
                }
            }
            result = new List<NurbCurve3d>();

            // Перепроверка
            foreach (Interval ovrl in overlap)
            {
                if (DistanceToBoundedSurface(crv.EvalPoint((ovrl.Lower + ovrl.Upper) / 2), surf.images, true) < weldWidth)
                {
                    // The fit point count follows the range length, one step per seam width and at
                    // least 2. For example, a range 50 long with width 6 gives 8 steps and 9
                    // points; a range 7 long gives 1 step, raised to 2.
                    int steps = (int)(crv.Length(ovrl.Lower, ovrl.Upper) / weldWidth);
                    if (steps < 2) steps = 2;
                    {
                        var dt = ovrl.Length / steps;
                        List<Point3d> arcPoints = new List<Point3d>();
                        for (int i = 0; i <= steps; i++)
                        {
                            Point3d p1 = crv.EvalPoint(ovrl.Lower + dt * i);
                            // Each fit point lies halfway between the curve point and the closest
                            // point the surface entity reports for it.
                            Point3d p2 = surf.surfaseEnt.GetClosestPointTo(p1, false);
                            Point3d ctr = Point3d.Origin + (p1.GetAsVector() + p2.GetAsVector()) / 2;
                            arcPoints.Add(ctr);
                        }

                        var arc = new NurbCurve3d(arcPoints);
                        var srf = surf.surfaseEnt;
                        // Vectors from the surface's closest points to the two seam ends are
                        // compared, as unit vectors, with the chord between the ends. The seam is
                        // kept unless both absolute cosines reach 0.9, about 26 degrees or less,
                        // that is unless both ends stand off the surface along the chord
                        // direction.
                        var ctrSurf1 = arc.StartPoint - srf.GetClosestPointTo(arc.StartPoint, false);
                        var ctrSurf2 = arc.EndPoint - srf.GetClosestPointTo(arc.EndPoint, false);
                        var vectorBtwLeadPnts = arc.StartPoint - arc.EndPoint;
                        double det2 = ctrSurf2.GetNormal().DotProduct(vectorBtwLeadPnts.GetNormal());
                        double det1 = ctrSurf1.GetNormal().DotProduct(vectorBtwLeadPnts.GetNormal());
                        if (Math.Abs(det2) < 0.9 || Math.Abs(det1) < 0.9)
                        {
                            result.Add(arc.Clone() as NurbCurve3d);
                        }
                    }
                }
            }
            return result.Count > 0;
        }

        /// <summary>
        /// В случае если две поверхности находятся на расстоянии от шва
        /// </summary>
        /// <param name="surf1">Поверхность 1</param>
        /// <param name="surf2">Поверхность 2</param>
        /// <param name="weldTol">Размер шва</param>
        /// <param name="result">Построенные швы</param>
        /// <returns>Построен ли хотя бы один шов</returns>
        private bool WeldSurfaceSurface(BoundedSurface surf1, BoundedSurface surf2, double weldTol, out List<Curve3d> result)
        {
            // Both surfaces need triangles for the distance checks on each piece.
            if (surf1.images == null || surf2.images == null)
            {
                result = new List<Curve3d>();
                return false;
            }
            Curve3d[] intCrv;
            Point3d[] intPnt;
            // The boundary curves of both surfaces are what cut the intersection curves into
            // pieces.
            List<EntityGeometry> curvesEnts = new List<EntityGeometry>();
            curvesEnts.AddRange(surf1.curveEnts);
            curvesEnts.AddRange(surf2.curveEnts);
            // The library intersection returns a count; 0 ends the call with an empty result.
            int res = Pelvira.Mc3D.Service.IntersectSurfaces(surf1.surfaseEnt, surf2.surfaseEnt, out intCrv, out intPnt, mTol);
            List<double> prms = new List<double>();
            result = new List<Curve3d>();
            if (res == 0)
                return false;
            foreach (var crv in intCrv)
            {
                // For each intersection curve, prms collects its interval ends and the parameters
                // where it meets any boundary curve; after sorting, each neighbouring pair is one
                // candidate piece. For example, interval [0, 10] with boundary hits at 2 and 5
                // gives the pieces [0,2], [2,5] and [5,10].
                prms.Clear();
                Interval crvInt = crv.GetInterval();
                CurveCurveInt3d crvCrv = new CurveCurveInt3d();
                prms.Add(crvInt.Lower);
                foreach (var item in curvesEnts)
                {
                    var cc = item.AsCurve();
                    if (cc == null) continue;
                    crvCrv.Set(crv, cc, new Vector3d(), mTol);
                    int count = crvCrv.NumIntPoints;
                    for (int i = 0; i < count; i++)
                    {
                        prms.Add(crv.ParamOf(crvCrv.IntPoint(i), mTol));
                    }
                }
                prms.Add(crvInt.Upper);
                prms.Sort();
                for (int i = 0; i < prms.Count - 1; i++)
                {
                    // For an unbounded curve the first and last pieces reach to the unbounded
                    // ends, so they are skipped.
                    if (crvInt.IsUnBounded() && (i == 0 || i == prms.Count - 2))
                    {
                        continue;
                    }
                    // A piece is kept only when its middle point lies within weldTol of the
                    // triangles of both surfaces, so parts of the intersection outside either face
                    // drop out.
                    var dist2Surf1 = DistanceToBoundedSurface(crv.EvalPoint((prms[i] + prms[i + 1]) / 2), surf1.images, true);
                    var dist2Surf2 = DistanceToBoundedSurface(crv.EvalPoint((prms[i] + prms[i + 1]) / 2), surf2.images, true);
                    bool overlap1 = dist2Surf1 < weldTol;
                    bool overlap2 = dist2Surf2 < weldTol;
                    if (overlap1 && overlap2)
                    {
                        Curve3d tmp;
                        // A linear result becomes a bounded segment between the piece ends; other
                        // curves are cloned and restricted to the piece interval.
                        if (crv.IsKindOf(GeEntityId.geLinearEnt3d))
                        {
                            tmp = new LineSeg3d(crv.EvalPoint(prms[i]), crv.EvalPoint(prms[i + 1]));
                        }
                        else
                        {
                            tmp = (Curve3d)crv.Clone();
                            tmp.SetInterval(new Interval(prms[i], prms[i + 1]));
                        }
                        result.Add(tmp.Clone() as Curve3d);
                    }
                }
            }
            return result.Count > 0;
        }
        #endregion
        #region Вспомогательные методы
        /// <summary>
        /// This is the WeldData being edited. Its width sizes marks, line weights, box swelling and
        /// overlap tests, and its mWelds holds the accepted seams.
        /// </summary>
        private WeldData mEdditingWeld;
        public WeldData MadeWelds { get { return mEdditingWeld; } }
        /// <summary>
        /// Отобразить маркер на шве
        /// </summary>
        /// <param name="weld">Шов</param>
        public void DrawMark(Weld weld)
        {
            // Without a temporary interval there is no seam span to mark.
            if (weld.mTempInterval == null) return;
            Interval inter = weld.mTempInterval;
            var lower = weld.WeldGeom.EvalPoint(inter.Lower);
            var upper = weld.WeldGeom.EvalPoint(inter.Upper);
            List<Vector3d> vectors = new List<Vector3d>();
            double distanceToL = lower.DistanceTo(mCapturePoint);
            double distanceToU = upper.DistanceTo(mCapturePoint);
            Cone markArr;
            Pelvira.Geometry.Cylinder markCyl;
            double markDim;
            // The mark goes at the end of the temporary interval nearer to mCapturePoint; if the
            // lower end is farther away, the upper end is used.
            if (distanceToL > distanceToU)
            {
                // The size is 15 seam widths times the view's pixel size at that end, so the mark
                // scales with the view; for example, width 2 and pixel size 0.1 give 3.
                markDim = 15 * MadeWelds.mWidth * Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet().ActiveView.GetPixelSize(upper);
                // The first derivative at the end gives the tangent, which is normalised. Cone and
                // cylinder are placed beyond the end along it, pointing away from the seam, and
                // fromStart records which end was used.
                weld.WeldGeom.EvalPoint(inter.Upper, 1, ref vectors);
                if (vectors == null) return;
                vectors[0] = vectors[0].GetNormal();
                markArr = new Cone(upper + 3 * vectors[0] * markDim / 2, vectors[0], markDim / 6, 0, markDim);
                markCyl = new Pelvira.Geometry.Cylinder(upper + vectors[0] * markDim / 2, vectors[0], markDim / 12, markDim);
                mState.fromStart = false;
            }
            else
            {
                markDim = 15 * MadeWelds.mWidth * Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet().ActiveView.GetPixelSize(lower);
                weld.WeldGeom.EvalPoint(inter.Lower, 1, ref vectors);
                if (vectors == null) return;
                vectors[0] = vectors[0].GetNormal();
                // At the lower end the tangent is negated, so the mark still points away from the
                // seam.
                markArr = new Cone(lower - 3 * vectors[0] * markDim / 2, -vectors[0], markDim / 6, 0, markDim);
                markCyl = new Pelvira.Geometry.Cylinder(lower - vectors[0] * markDim / 2, -vectors[0], markDim / 12, markDim);
                mState.fromStart = true;
            }

            // Both parts are shown through the transient graphics with weight 1000 and the same
            // colour.
            EntityGeometry ent = markArr;
            ent.Weight = 1000;
            ent.Color = System.Drawing.Color.MediumSpringGreen;
            mTG.Show(ent);
            ent = markCyl;
            ent.Weight = 1000;
            ent.Color = System.Drawing.Color.MediumSpringGreen;
            mTG.Show(ent);
        }
        /// <summary>
        /// Отобразить шов в пределах его временного интервала
        /// </summary>
        /// <param name="weld">Шов</param>
        public void DrawWeld(Weld weld)
        {
            // The geometry is cloned before trimming to mTempInterval, so the stored seam keeps
            // its full span. NURBS curves are hard-trimmed, and other curves get a new interval.
            EntityGeometry ent = new EntityGeometry();
            if (weld.WeldGeom == null) return;
            Curve3d crv = weld.WeldGeom.Clone() as Curve3d;
            if (crv == null) return;
            if (crv.Type == GeEntityId.geNurbCurve3d)
            {
                (crv as NurbCurve3d).HardTrimByParams(weld.mTempInterval.Lower, weld.mTempInterval.Upper);
            }
            else
            {
                crv.SetInterval(new Interval(weld.mTempInterval));
            }
            ent = new EntityGeometry(crv);
            // The line weight scales with the seam width; width 0.5 gives 5000.
            ent.Weight = (int)(10000 * mEdditingWeld.mWidth);
            // The seam held in mState.ChooseWeld is orange, or deep sky blue while mState.chosing
            // is set; every other seam is dodger blue.
            if (weld.Equals(mState.ChooseWeld))
            {
                if (!mState.chosing)
                {
                    ent.Color = System.Drawing.Color.Orange;
                }
                else
                {
                    ent.Color = System.Drawing.Color.DeepSkyBlue;
                }
            }
            else
            {
                ent.Color = System.Drawing.Color.DodgerBlue;
            }
            mTG.Show(ent);
        }
        /// <summary>
        /// Задать построенные швы
        /// </summary>
        /// <param name="data">Данные швов</param>
        public void SetWeldData(WeldData data)
        {
            // This stores the data, then records each pair of solids (i < j) whose boxes meet once
            // the first box is swollen by the seam width. The entity-pair BuildWeld accepts only
            // these pairs, so this call has to come before it.
            mEdditingWeld = data;
            for (int i = 0; i < mSolidIds.Count; i++)
            {
                // An id that does not resolve to an entity is skipped as the outer solid of a
                // pair.
                var obj = mSolidIds[i].GetObjectOfType<McDbEntity>();
                if (obj == null) continue;
                BoundBlock bbi = obj.BoundingBox;
                bbi.Swell(data.mWidth);
                for (int j = i + 1; j < mSolidIds.Count; j++)
                {
                    obj = mSolidIds[j].GetObjectOfType<McDbEntity>();
                    // Like the outer object, an id that does not resolve is skipped.
                    if (obj == null) continue;
                    BoundBlock bbj = obj.BoundingBox;
                    if (!bbi.IsDisjoint(bbj))
                    {
                        mIntersectedSolids.Add(new PairId(mSolidIds[i], mSolidIds[j]));
                    }
                }
            }
        }

        /// <summary>
        /// Метод проверяет является ли новый построенный шов одинаковым или перекрывающим с любым из существующих:
        /// 1) Если да, то возращается true и заданный шов удаляется
        /// 2) Если нет, то возращается false
        /// 3) Если новый шов перекрывает старый в индекс старого шва записывается в список индексов,
        /// по которым можно будет удалить старый шов
        /// </summary>
        /// <param name="welds">Список швов</param>
        /// <param name="newWeld">Новый шов</param>
        /// <param name="indices">Список индексов, по которым производит удаление старых швов</param>
        /// <returns>Перекрыт ли новый шов существующим</returns>
        public bool ExistIn(Dictionary<PairId, Weld> welds, Weld newWeld, out List<PairId> indices)
        {
            // The new seam's box, swollen by a quarter of the seam width, is compared with each
            // old seam's swollen box to skip seams that cannot be near it. For example, width 4
            // swells both boxes by 1.
            indices = new List<PairId>();
            BoundBlock nwbb;
            var interval = newWeld.WeldGeom.GetInterval();
            var steps = 5;
            bool newOverlapOld;
            bool oldOverlapNew;
            nwbb = newWeld.WeldGeom.boundBlock();
            nwbb.Swell(mEdditingWeld.mWidth / 4);
            foreach (var key in welds)
            {
                // The seam itself is skipped, and so are seams without geometry.
                Weld keyValW = key.Value;
                if (keyValW.Equals(newWeld))
                {
                    continue;
                }
                newOverlapOld = true;
                oldOverlapNew = true;
                if (keyValW.WeldGeom == null) continue;
                var oldbb = keyValW.WeldGeom.boundBlock();
                oldbb.Swell(mEdditingWeld.mWidth / 4);
                if (nwbb.IsDisjoint(oldbb)) continue;
                // Six evenly spaced points (steps 5, i = 0..5) are taken on each curve over its
                // own interval. A point farther than half the seam width from the other curve
                // clears the matching flag, and once both flags are cleared the loop stops early.
                var olInt = keyValW.WeldGeom.GetInterval();
                var dht = interval.Length / steps;
                var doverlap = olInt.Length / steps;
                for (int i = 0; i < steps + 1; i++)
                {
                    var offPoint = keyValW.WeldGeom.EvalPoint(olInt.Lower + i * doverlap);
                    if (newWeld.WeldGeom.DistanceTo(offPoint) > mEdditingWeld.mWidth / 2)
                    {
                        newOverlapOld = false;
                        if(!oldOverlapNew)
                        {
                            break;
                        }
                    }
                    offPoint = newWeld.WeldGeom.EvalPoint(interval.Lower + i * dht);
                    if (keyValW.WeldGeom.DistanceTo(offPoint) > mEdditingWeld.mWidth / 2)
                    {
                        oldOverlapNew = false;
                        if(!newOverlapOld)
                        {
                            break;
                        }
                    }
                }
                // If every point of the new seam lies near the old one, the new seam is covered
                // and the method returns true at once, with the indices found so far. Otherwise,
                // if the old seam lies fully along the new one, its key is recorded for removal.
                if (oldOverlapNew) return true;
                else if (newOverlapOld) indices.Add(key.Key);
            }
            return false;
        }

        /// <summary>
        /// This is a linear scan of the pairs recorded by SetWeldData; before that call the list is
        /// empty and the answer is false.
        /// </summary>
        private bool isIntersect(McObjectId id1, McObjectId id2)
        {
            foreach (var p in mIntersectedSolids)
            {
                if (p.Equal(id1, id2)) return true;
            }
            return false;
        }

        /// <summary>
        /// Editing state shared with the caller: the chosen seam, the choosing flag, and which end
        /// the mark was placed at.
        /// </summary>
        private EditingState mState;

        /// <summary>
        /// Holds the seams found or built by the last BuildWeldByLine; it is cleared at the start
        /// of each call.
        /// </summary>
        List<Weld> mFocusedWelds = new List<Weld>();

        /// <summary>
        /// Edge curves and faces of the solids, cached by the constructor with their subentity ids.
        /// </summary>
        List<EntityGeometry> mCurves = new List<EntityGeometry>();
        List<BoundedSurface> mSurfaces = new List<BoundedSurface>();
        List<McObjectId> mSolidIds;
        List<PairId> mIntersectedSolids;
        /// <summary>
        /// Every seam computed so far, keyed by parent pair and a per-pair index. It serves as a
        /// cache: a pair already present is reused rather than computed again, and BuildWeldByLine
        /// also caches curve–surface pairs that produced no seam.
        /// </summary>
        public Dictionary<PairId, Weld> mWelds = new Dictionary<PairId, Weld>();
        /// <summary>
        /// mCapturePoint is the point on the chosen seam nearest the pick line and is used by
        /// DrawMark. mCenterOfBlock and mRayLen come from the box around all cached geometry and
        /// shape the pick corridor.
        /// </summary>
        Point3d mCapturePoint, mCenterOfBlock;
        double mRayLen;
        /// <summary>
        /// The library's 3D tolerance, used for surface intersection, parameter lookup and
        /// curve-to-line distances.
        /// </summary>
        Tolerance mTol = Mc3D.Service.Tol3d;
        McTransientGraphics mTG;
        #endregion
        /// <summary>
        /// Each kLine entity linked to a solid becomes a curve in mCurves. Each entity returned for
        /// kAllEntities becomes a BoundedSurface whose boundary list holds that entity's own linked
        /// kLine entities. Clones are stored with their subentity ids set, so later lookups can
        /// match picked entities. All boxes merge into one block that fixes the pick centre and ray
        /// length.
        /// </summary>
        public WeldBuilder(ICollection<McObjectId> objIds, McTransientGraphics TG, EditingState state, WeldData data)
        {
            mTG = TG;
            mState = state;
            mEdditingWeld = data;
            mIntersectedSolids = new List<PairId>();
            mSolidIds = objIds.ToList();
            BoundBlock bndBlock = new BoundBlock();
            for (int i = 0; i < objIds.Count; i++)
            {
                var id = mSolidIds[i];
                var ids = Mc3D.Service.GetLinkedFEVsToObject(id, EntityGeomType.kLine, true);
                var faes = Mc3D.Service.GetLinkedFEVsToObject(id, EntityGeomType.kAllEntities, true);
                foreach (var idi in ids)
                {
                    var crv = Mc3D.Service.GetFEVGeometry(idi);
                    mCurves.Add(new EntityGeometry(crv.Clone() as EntityGeometry));
                    mCurves[mCurves.Count - 1].SubentId = idi;
                    bndBlock.MergeWith(mCurves[mCurves.Count - 1].OrthoBndBlock);
                }
                foreach (var faeId in faes)
                {
                    List<EntityGeometry> linearIds = new List<EntityGeometry>();
                    foreach (var idi in Mc3D.Service.GetLinkedFEVsToObject(faeId, EntityGeomType.kLine, false))
                    {
                        linearIds.Add(new EntityGeometry(Mc3D.Service.GetFEVGeometry(idi)));
                        linearIds[linearIds.Count - 1].SubentId = idi;
                    }
                    var srfc = Mc3D.Service.GetFEVGeometry(faeId);
                    mSurfaces.Add(new BoundedSurface(new EntityGeometry(srfc.Clone() as EntityGeometry), linearIds));
                    mSurfaces[mSurfaces.Count - 1].surfaseEnt.SubentId = faeId;
                    bndBlock.MergeWith(mSurfaces[mSurfaces.Count - 1].GetBound(true));
                }
            }
            mCenterOfBlock = bndBlock.Center;
            // Twice the diagonal makes a ray through the centre reach past the whole model in both
            // directions.
            mRayLen = bndBlock.Diagonal.Length * 2;
        }

        /// <summary>
        /// Сшить кривые, имеющие общие концевые точки, в одну кривую
        /// </summary>
        /// <param name="curves">Кривые швов</param>
        /// <returns>Сшитые кривые</returns>
        private List<NurbCurve3d> SewCurves(List<NurbCurve3d> curves)
        {
            // Fewer than two curves are returned as given. Neighbours are compared as i and (i+1)
            // mod count. With exactly two curves only one comparison is made, since a second would
            // pair them again in reverse; with more curves, the last is compared with the first.
            if (curves.Count < 2) return curves;
            Point3d pnt = new Point3d();
            List<Point3d> sewPnts = new List<Point3d>();
            List<NurbCurve3d> result = new List<NurbCurve3d>();
            bool addPnts = false;
            Interval ivl;
            int count;
            int ccount = curves.Count;
            int iter = ccount;
            if (curves.Count == 2)
                iter -= 1;
            for (int i = 0; i < iter; i++)
            {
                if (curves[i].Type == GeEntityId.geNurbCurve3d)
                {
                    ivl = curves[i].GetInterval();
                    Point3d crvFirst = curves[i].EvalPoint(ivl.Lower);
                    Point3d crvSecond = curves[i].EvalPoint(ivl.Upper);
                    ivl = curves[(i + 1) % ccount].GetInterval();
                    Point3d crv1First = curves[(i + 1) % ccount].EvalPoint(ivl.Lower);
                    Point3d crv1Second = curves[(i + 1) % ccount].EvalPoint(ivl.Upper);
                    // first: the curves share a start or share an end. second: an end of one meets
                    // the start of the other. Each curve's fit points are copied forward or
                    // backward so that the run passes through the actual joint.
                    var first = crvSecond.IsEqualTo(crv1Second) || crvFirst.IsEqualTo(crv1First);
                    var second = crvFirst.IsEqualTo(crv1Second) || crv1First.IsEqualTo(crvSecond);
                    var fromEnd = crvSecond.IsEqualTo(crv1First) || crvSecond.IsEqualTo(crv1Second);
                    var nextFromStart = crv1First.IsEqualTo(crvSecond) || crv1First.IsEqualTo(crvFirst);
                    // When the pair meets at an end, the current curve's fit points start a run
                    // only if none is open. They go forward when its end touches the next curve
                    // and backwards otherwise, and the next curve's points follow forward when its
                    // start touches the current curve. Example: A ending at P and B starting at P
                    // give one run of A's points then B's, with P twice.
                    if (first || second)
                    {
                        if (!addPnts)
                        {
                            count = curves[i].NumFitPoints;
                            if (fromEnd)
                            {
                                for (int j = 0; j < count; j++)
                                {
                                    curves[i].GetFitPointAt(j, ref pnt);
                                    sewPnts.Add(pnt);
                                }
                            }
                            else
                            {
                                for (int j = count - 1; j >= 0; j--)
                                {
                                    curves[i].GetFitPointAt(j, ref pnt);
                                    sewPnts.Add(pnt);
                                }
                            }

                            addPnts = true;
                        }
                        count = curves[(i + 1) % ccount].NumFitPoints;
                        if (nextFromStart)
                        {
                            for (int j = 0; j < count; j++)
                            {
                                curves[(i + 1) % ccount].GetFitPointAt(j, ref pnt);
                                sewPnts.Add(pnt);
                            }
                        }
                        else
                        {
                            for (int j = count - 1; j >= 0; j--)
                            {
                                curves[(i + 1) % ccount].GetFitPointAt(j, ref pnt);
                                sewPnts.Add(pnt);
                            }
                        }
                    }
                    else if (addPnts)
                    {
                        result.Add(new NurbCurve3d(sewPnts));
                        addPnts = false;
                    }
                    else
                    {
                        result.Add(curves[i]);
                    }
                }
            }
            // When no run is open, the last curve is added here only if the loop did not reach it,
            // that is with two curves.
            if (!addPnts)
            {
                if (iter < ccount)
                    result.Add(curves[curves.Count - 1]);
            }
            else result.Add(new NurbCurve3d(sewPnts));
            return result;
        }

        /// <summary>
        /// Rebuilds a seam from the two entities stored in an existing Weld, going through the
        /// entity-pair overload and so through its solid-pair check.
        /// </summary>
        public void BuildWeld(Weld weld, double weldWidth, Tolerance tol)
        {
            EntityGeometry ge1;
            EntityGeometry ge2;
            weld.GetEntities(out ge1, out ge2);
            BuildWeld(ge1, ge2, weld.Type, weldWidth);
        }
        /// <summary>
        /// Builds every seam touching one face: the face against each cached curve, each cached
        /// surface against the face, and each cached surface against the face's own boundary
        /// curves. It calls the six-argument BuildWeld directly, so the solid-pair list from
        /// SetWeldData is not consulted here.
        /// </summary>
        public void BuildBySurface(EntityGeometry surfEnt, double weldWidth)
        {
            Predicate<BoundedSurface> surfByIdFinder = (BoundedSurface surf) =>
            {
                return surf.surfaseEnt.SubentId == surfEnt.SubentId;
            };
            var bSurf = mSurfaces.Find(surfByIdFinder);
            // An id that matches none of the cached surfaces builds nothing.
            if (bSurf == null) return;
            foreach (var surfEv in mCurves)
            {
                BuildWeld(bSurf, null, surfEv, null, WeldType.CurveSurface, weldWidth);
            }
            foreach (var bsf in mSurfaces)
            {
                BuildWeld(bsf, bSurf, null, null, WeldType.SurfaceSurface, weldWidth);
            }
            foreach (var bsf in mSurfaces)
            {
                foreach (var ent in bSurf.curveEnts)
                {
                    BuildWeld(bsf, null, ent, null, WeldType.CurveSurface, weldWidth);
                }
            }
        }
        /// <summary>
        /// Построить шов между заданными кривыми и поверхностями
        /// </summary>
        public void BuildWeld(BoundedSurface surf1, BoundedSurface surf2, EntityGeometry curv1, EntityGeometry curv2, WeldType wtype, double weldWidth)
        {
            // The boxes of the two inputs are compared with the first swollen by the seam width,
            // and disjoint boxes end the call without a seam.
            BoundBlock bnd1;
            BoundBlock bnd2;
            switch (wtype)
            {
                case WeldType.CurveCurve:
                    bnd1 = curv1.OrthoBndBlock;
                    bnd2 = curv2.OrthoBndBlock;
                    break;
                case WeldType.CurveSurface:
                    bnd1 = curv1.OrthoBndBlock;
                    bnd2 = new BoundBlock(surf1.GetBound(true));
                    break;
                case WeldType.SurfaceSurface:
                    bnd1 = new BoundBlock(surf1.GetBound(true));
                    bnd2 = new BoundBlock(surf2.GetBound(true));
                    break;
                default:
                    bnd1 = new BoundBlock();
                    bnd2 = new BoundBlock();
                    surf1 = new BoundedSurface();
                    surf2 = new BoundedSurface();
                    curv1 = new EntityGeometry();
                    curv2 = new EntityGeometry();
                    break;
            }
            bnd1.Swell(weldWidth);
            if (bnd1.IsDisjoint(bnd2)) return;
            Weld weld = new Weld();
            switch (wtype)
            {
                case WeldType.CurveCurve:
                    weld.Set(WeldType.CurveCurve, curv1, curv2, weldWidth, 0);
                    // Entities of the same solid never get a seam; the check compares the parent
                    // ids of the subentities.
                    if (curv1.SubentId.ParentId == curv2.SubentId.ParentId) return;
                    break;
                case WeldType.CurveSurface:
                    weld.Set(WeldType.CurveSurface, curv1, surf1.surfaseEnt, weldWidth, 0);
                    if (curv1.SubentId.ParentId == surf1.surfaseEnt.SubentId.ParentId) return;
                    break;
                case WeldType.SurfaceSurface:
                    weld.Set(WeldType.SurfaceSurface, surf1.surfaseEnt, surf2.surfaseEnt, weldWidth, 0);
                    if (surf1.surfaseEnt.SubentId.ParentId == surf2.surfaseEnt.SubentId.ParentId) return;
                    break;
            }
            List<Weld> changeWelds = new List<Weld>();
            Weld finweld;
            int counter = 0;
            // Probes mWelds for this pair at index 0, 1, 2 and so on, advancing with SetId until
            // TryGetValue misses, and copies each hit into changeWelds. Any hit means the pair was
            // computed before, so it is reused instead of recomputed.
            while (mWelds.TryGetValue(weld.ParentsId, out finweld))
            {
                changeWelds.Add(new Weld(finweld));
                counter++;
                weld.SetId(counter);
            }
            if (changeWelds.Count == 0)
            {

                List<NurbCurve3d> twoCurveWelds;
                List<Curve3d> twoSurfsWelds;
                switch (wtype)
                {
                    case WeldType.CurveCurve:
                        WeldCurveCurve(curv1.AsCurve(), curv2.AsCurve(), weldWidth, out twoCurveWelds);
                        twoSurfsWelds = new List<Curve3d>();
                        break;
                    case WeldType.CurveSurface:
                        WeldCurveSurface(surf1, curv1.AsCurve(), weldWidth, out twoCurveWelds);
                        twoSurfsWelds = new List<Curve3d>();
                        break;
                    case WeldType.SurfaceSurface:
                        WeldSurfaceSurface(surf1, surf2, weldWidth, out twoSurfsWelds);
                        twoCurveWelds = new List<NurbCurve3d>();
                        break;
                    default:
                        twoCurveWelds = new List<NurbCurve3d>();
                        twoSurfsWelds = new List<Curve3d>();
                        break;
                }
                int thisCount;
                // Curve results are sewn at shared ends first; surface–surface pieces are used as
                // returned.
                if (wtype != WeldType.SurfaceSurface)
                {
                    twoCurveWelds = SewCurves(twoCurveWelds);
                    thisCount = twoCurveWelds.Count;
                }
                else thisCount = twoSurfsWelds.Count;
                for (int i = 0; i < thisCount; i++)
                {
                    // Each result gets index i within the pair, which is part of its key in
                    // mWelds.
                    weld.SetId(i);
                    if (wtype == WeldType.SurfaceSurface)
                    {
                        weld.WeldGeom = twoSurfsWelds[i];
                    }
                    else
                    {
                        // Curve seams are simplified with a tolerance of one hundredth of the
                        // width, so width 5 gives 0.05. The fitted curve itself is kept when
                        // simplification returns null.
                        var shortCrv = twoCurveWelds[i].Simplify(new Tolerance(weldWidth / 100));
                        if (shortCrv != null)
                        {
                            weld.WeldGeom = shortCrv;
                        }
                        else
                        {
                            weld.WeldGeom = twoCurveWelds[i];
                        }
                    }
                    // Every result is cached in mWelds. It reaches the edited data only if no
                    // accepted seam already covers it, and then the accepted seams it covers are
                    // removed by their keys.
                    mWelds.Add(new PairId(weld.ParentsId), new Weld(weld));
                    List<PairId> ind;
                    if (!ExistIn(mEdditingWeld.mWelds, weld, out ind))
                    {
                        if (!mEdditingWeld.mWelds.ContainsKey(weld.ParentsId))
                        {
                            mEdditingWeld.mWelds.Add(mWelds.Last().Key, mWelds.Last().Value);
                        }
                        foreach(var id in ind)
                        {
                            mEdditingWeld.mWelds.Remove(id);
                        }
                    }
                }
            }
            else
            {
                // For a cached pair, each stored seam is copied into the edited data unless its
                // key is already there.
                foreach (var wld in changeWelds)
                {
                    if (!mEdditingWeld.mWelds.ContainsKey(wld.ParentsId))
                    {
                        mEdditingWeld.mWelds.Add(new PairId(wld.ParentsId), new Weld(wld));
                    }
                }
            }
        }

        /// <summary>
        /// Построить шов исходя из геометрии двух выбранных объектов
        /// </summary>
        /// <param name="ent1">первый объект</param>
        /// <param name="ent2">второй объект</param>
        /// <param name="wtype">тип шва</param>
        /// <param name="weldWidth">толщина шва</param>
        public void BuildWeld(EntityGeometry ent1, EntityGeometry ent2, WeldType wtype, double weldWidth)
        {
            // Only entities whose solids form a pair recorded by SetWeldData are considered.
            if (!isIntersect(ent1.SubentId.ParentId, ent2.SubentId.ParentId)) return;
            McObjectId surfaceId = new McObjectId();
            BoundedSurface surf1;
            BoundedSurface surf2;
            EntityGeometry crv1;
            EntityGeometry crv2;

            // The predicate reads surfaceId when it runs, so reassigning surfaceId before each
            // Find looks up a different surface. For surface–surface pairs, the first Find uses
            // ent1's id and the second ent2's.
            Predicate<BoundedSurface> surfByIdFinder = (BoundedSurface surf) =>
            {
                return surf.surfaseEnt.SubentId == surfaceId;
            };
            switch (wtype)
            {
                case WeldType.CurveCurve:
                    crv1 = ent1;
                    crv2 = ent2;
                    surf1 = new BoundedSurface();
                    surf2 = new BoundedSurface();
                    break;
                case WeldType.CurveSurface:
                    // For curve–surface pairs ent1 is the surface and ent2 the curve.
                    crv1 = ent2;
                    surf2 = new BoundedSurface();
                    crv2 = new EntityGeometry();
                    surfaceId = ent1.SubentId;
                    surf1 = mSurfaces.Find(surfByIdFinder);
                    break;
                case WeldType.SurfaceSurface:
                    crv1 = new EntityGeometry();
                    crv2 = new EntityGeometry();
                    surfaceId = ent1.SubentId;
                    surf1 = mSurfaces.Find(surfByIdFinder);
                    surfaceId = ent2.SubentId;
                    surf2 = mSurfaces.Find(surfByIdFinder);
                    break;
                default:
                    surf1 = new BoundedSurface();
                    surf2 = new BoundedSurface();
                    crv1 = new EntityGeometry();
                    crv2 = new EntityGeometry();
                    break;
            }
            BuildWeld(surf1, surf2, crv1, crv2, wtype, weldWidth);
        }
        /// <summary>
        /// Направить луч с точки p1, перпендикулярно в заданой плоскости на заданое расстояние
        /// Перебрать все кривые, которые попали в выделенную область или в выделенную область поверхностей
        /// Построить шов
        /// </summary>
        /// <param name="seg">отрезок, обозначающий координаты выбранной точки на экране</param>
        /// <param name="checkWidth">ширина проверки на соприкосновение двух линий</param>
        /// <param name="maxCheckWidth">максимальная ширина проверки</param>
        public bool BuildWeldByLine(LineSeg3d seg, double checkWidth, double maxCheckWidth)
        {
            List<EntityGeometry> toCheckCurves = new List<EntityGeometry>();
            List<BoundedSurface> toCheckSurface = new List<BoundedSurface>();
            // The pick corridor is a segment through the point of the pick line nearest the model
            // centre, running mRayLen each way along the pick direction. Its axis-aligned box,
            // swollen by checkWidth, selects the candidate curves and surfaces.
            Point3d pnt = seg.Line.ClosestPointTo(mCenterOfBlock);
            BoundBlock nearestWay = new BoundBlock(new LineSeg3d(pnt - seg.Direction.GetNormal() * mRayLen, pnt + seg.Direction.GetNormal() * mRayLen).boundBlock());
            nearestWay.Swell(checkWidth);
            foreach (var crv in mCurves)
            {
                if (!crv.AsCurve().boundBlock().IsDisjoint(nearestWay))
                {
                    toCheckCurves.Add(crv);
                }
            }
            foreach (BoundedSurface srfc in mSurfaces)
            {
                if (!srfc.GetBound(false).IsDisjoint(nearestWay))
                {
                    toCheckSurface.Add(srfc);
                }
            }
            mFocusedWelds.Clear();
            // Too many curve–surface pairs end the pick with false; for example, 15 curves and 14
            // surfaces give 210.
            if (toCheckCurves.Count * toCheckSurface.Count > 200) return false;
            // With fewer than two candidates the corridor is widened by doubling checkWidth while
            // it is below maxCheckWidth. For example, 1 with a maximum of 5 tries 1, 2, 4 and then
            // searches with 8.
            if ((toCheckCurves.Count + toCheckSurface.Count < 2) && checkWidth < maxCheckWidth)
            {
                return BuildWeldByLine(seg, checkWidth * 2, maxCheckWidth);
            }

            for (int i = 0; i < toCheckCurves.Count; i++)
            {
                for (int j = 0; j < toCheckSurface.Count; j++)
                {
                    // A curve and surface from the same solid are skipped. For other pairs,
                    // existing seams are looked up by index as in BuildWeld and put in focus
                    // without recomputing.
                    if (toCheckSurface[j].surfaseEnt.SubentId.ParentId != toCheckCurves[i].SubentId.ParentId)
                    {
                        var twoWeld = new Weld();
                        twoWeld.Set(WeldType.CurveSurface, toCheckSurface[j].surfaseEnt, toCheckCurves[i], MadeWelds.mWidth, 0);
                        var toChange = new List<Weld>();
                        int counter = 0;
                        Weld fin;
                        while (mWelds.TryGetValue(twoWeld.ParentsId, out fin))
                        {
                            toChange.Add(new Weld(fin));
                            counter++;
                            twoWeld.SetId(counter);
                        }
                        if (toChange.Count > 0)
                        {
                            mFocusedWelds.AddRange(toChange);
                            continue;
                        }
                        BoundBlock nobb = new Pelvira.Geometry.BoundBlock(toCheckCurves[i].OrthoBndBlock);
                        BoundBlock ntbb = new Pelvira.Geometry.BoundBlock(toCheckSurface[j].GetBound(true));
                        nobb.Swell(MadeWelds.mWidth);
                        // When the boxes do not meet, with the curve box swollen by the seam
                        // width, no seam is built and nothing is cached for the pair.
                        if (nobb.IsDisjoint(ntbb))
                        {
                            continue;
                        }
                        List<NurbCurve3d> wel = new List<NurbCurve3d>();
                        WeldCurveSurface(toCheckSurface[j], toCheckCurves[i].AsCurve(), MadeWelds.mWidth, out wel);
                        wel = SewCurves(wel);
                        // An empty result still caches the pair's Weld as set up above, so later
                        // picks find the key and skip the computation.
                        if (wel.Count == 0)
                        {
                            mWelds.Add(new PairId(twoWeld.ParentsId), new Weld(twoWeld));
                            continue;
                        }
                        for (int k = 0; k < wel.Count; k++)
                        {
                            // Each seam is indexed, simplified as in BuildWeld, cached and put in
                            // focus.
                            twoWeld.SetId(k);
                            var shortCrv = wel[k].Simplify(new Tolerance(MadeWelds.mWidth / 100));
                            if (shortCrv != null)
                            {
                                twoWeld.WeldGeom = (shortCrv);
                            }
                            else
                            {
                                twoWeld.WeldGeom = wel[k];
                            }
                            mWelds.Add(new PairId(twoWeld.ParentsId), new Weld(twoWeld));
                            mFocusedWelds.Add(mWelds.Last().Value);
                        }
                    }
                }
            }
            // Surface pairs have their own limit on the squared surface count; 15 surfaces give
            // 225 and end the pick with false, after the curve–surface seams above were already
            // built.
            if (toCheckSurface.Count * toCheckSurface.Count > 200) return false;
            for (int i = 0; i < toCheckSurface.Count; i++)
            {
                for (int j = i + 1; j < toCheckSurface.Count; j++)
                {
                    if (toCheckSurface[j].surfaseEnt.SubentId.ParentId != toCheckSurface[i].surfaseEnt.SubentId.ParentId)
                    {
                        var twoWeld = new Weld();
                        twoWeld.Set(WeldType.SurfaceSurface, toCheckSurface[j].surfaseEnt, toCheckSurface[i].surfaseEnt, MadeWelds.mWidth, 0);
                        // Only index 0 of the pair is looked up, and a hit puts that seam in
                        // focus.
                        mWelds.TryGetValue(twoWeld.ParentsId, out Weld o);
                        if (o != null)
                        {
                            mFocusedWelds.Add(o);
                            continue;
                        }
                        BoundBlock nobb = new Pelvira.Geometry.BoundBlock(toCheckSurface[i].GetBound(true));
                        BoundBlock ntbb = new Pelvira.Geometry.BoundBlock(toCheckSurface[j].GetBound(true));
                        nobb.Swell(MadeWelds.mWidth);
                        if (nobb.IsDisjoint(ntbb))
                            continue;
                        List<Curve3d> wel = new List<Curve3d>();
                        WeldSurfaceSurface(toCheckSurface[j], toCheckSurface[i], MadeWelds.mWidth, out wel);
                        if (wel.Count == 0)
                        {
                            continue;
                        }
                        for (int k = 0; k < wel.Count; k++)
                        {
                            twoWeld.SetId(k);
                            twoWeld.WeldGeom = wel[k];
                            mWelds.Add(new PairId(twoWeld.ParentsId), new Weld(twoWeld));
                            mFocusedWelds.Add(mWelds.Last().Value);
                        }
                    }
                }
            }
            // The chosen seam is the one nearest the pick line among the focused seams, the
            // accepted seams and all cached seams. Seams without geometry or temporary interval
            // are skipped, and so is every seam when the pick segment has zero length. The result
            // is true only when a seam was chosen.
            bool result = false;
            double dist = double.MaxValue;
            Point3d tmpPnt = new Point3d();
            mState.ChooseWeld = null;
            List<Weld> focused = new List<Weld>(mFocusedWelds);
            focused.AddRange(mEdditingWeld.mWelds.Values);
            focused.AddRange(mWelds.Values);
            foreach (var weld in focused)
            {
                if (weld.WeldGeom == null || weld.mTempInterval == null || KmUtil.Equ(seg.Length, 0.0)) continue;
                var distTemp = weld.WeldGeom.DistanceTo(seg.Line, mTol);
                if (distTemp < dist)
                {
                    result = true;
                    dist = distTemp;
                    mState.ChooseWeld = weld;
                    // The capture point is kept so DrawMark can put the mark at the seam end
                    // nearer the pick.
                    mCapturePoint = weld.WeldGeom.ClosestPointTo(seg.Line, out tmpPnt, mTol);
                }
            }
            return result;
        }

        /// <summary>
        /// Задать шов по прямой, определить ближайший
        /// </summary>
        /// <param name="seg">отрезок, обозначающий координаты выбранной точки на экране</param>
        public void SetWeldByLine(LineSeg3d seg)
        {
            // This works like the last step of BuildWeldByLine but searches only the accepted
            // seams and builds nothing; ChooseWeld stays null when no seam qualifies.
            double dist = double.MaxValue;
            mState.ChooseWeld = null;
            Point3d tmpPnt = new Point3d();
            foreach (var welds in mEdditingWeld.mWelds)
            {
                if (welds.Value.WeldGeom == null || welds.Value.mTempInterval == null || KmUtil.Equ(seg.Length, 0.0)) continue;
                var distTemp = welds.Value.WeldGeom.DistanceTo(seg.Line, mTol);
                if (distTemp < dist)
                {
                    dist = distTemp;
                    mState.ChooseWeld = welds.Value;
                    mCapturePoint = welds.Value.WeldGeom.ClosestPointTo(seg.Line, out tmpPnt, mTol);
                }
            }
        }
        public bool ContainSurface(McObjectId id)
        {
            // A surface counts as contained when a cached surface has this subentity id and the id
            // is not the default McObjectId.
            var match = mSurfaces.Find(x => x.surfaseEnt.SubentId == id);
            return (match != null) && match.surfaseEnt.SubentId != new McObjectId();
        }
        public bool ContainCurve(McObjectId id)
        {
            // The same test for curves, so a default id is never reported as contained.
            var match = mCurves.Find(x => x.SubentId == id);
            return (match != null) && match.SubentId != new McObjectId();
        }
        public bool Contain(McObjectId id)
        {
            return ContainCurve(id) || ContainSurface(id);
        }
    }
}
