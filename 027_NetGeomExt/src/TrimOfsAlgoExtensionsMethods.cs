using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetGeomExt
{
    /// <summary>
    /// Множество функций-расширений, используемых для реализации алгоритмов контейнера TrimOfsAlgoExt
    /// по построению замкнутого смещения полилинии.
    /// </summary>
    public static class TrimOfsAlgoExtensionsMethods
    {
        #region 3d

        #region private_extensions

        // не enternal, а internal - в нашей dll может использоваться в расширениях, но снаружи нам расширения не нужны
        internal static double GetMiddleParameter(this Interval interval)
        {
            // Midpoint is computed as Lower plus half the width, not (Lower + Upper) / 2; for
            // Lower 2 and Upper 6 it gives 4.
            double p_mid_par = interval.Lower + (interval.Upper - interval.Lower) / 2;
            return p_mid_par;
        }

        #endregion


        #region culture_methods

        /** @brief Проверка прилегания двух отрезков на одной прямой
        * @return true - если отрезки прилегают
        * @param other - 2-й отрезок
        */
        public static bool TolerancedOverlap(this LineSeg3d seg, LineSeg3d other, Tolerance tol)
        {
            // Segments that are not colinear cannot overlap along a line, so parameter comparison
            // below is meaningful only after this check.
            if (!seg.IsColinearTo(other))
                return false;

            // Endpoints of other are projected onto seg's parameter space, so both segments are
            // compared as ranges on one axis.
            double par_0 = seg.ParamOf(other.StartPoint, tol);
            double par_1 = seg.ParamOf(other.EndPoint, tol);


            Interval pl_range = seg.GetInterval();


            // Order the two parameters so the interval below is well formed whatever direction
            // other runs in.
            double par_min, par_max;
            if (par_0 < par_1)
            {
                par_min = par_0;
                par_max = par_1;
            }
            else
            {
                par_min = par_1;
                par_max = par_0;
            }


            // The third constructor argument is a tolerance of zero, so containment against this
            // range is exact.
            Interval mr_range = new Interval(par_min, par_max, 0);
            // приняли EqualPoint как минимальный интервал
            pl_range.Set(pl_range.Lower + tol.EqualPoint, pl_range.Upper - tol.EqualPoint);

            // если хотя бы 1 параметр other'а содержится в диапазоне seg'а - есть пересечение
            if (pl_range.Contains(par_0) || pl_range.Contains(par_1))
                return true;
            // если один отрезок внутри другого
            if (pl_range.Contains(mr_range) || mr_range.Contains(pl_range))
                return true;

            // Touching at a single shared endpoint falls here, because seg's range was narrowed by
            // EqualPoint at both ends.
            return false;
        }

        /// <summary>
        /// Проверка близости точки к начальной или конечной точке полилинии
        /// </summary>
        /// <param name="pline">Полилиния</param>
        /// <param name="point">3d-точка</param>
        /// <param name="tol">Набор допусков</param>
        /// <returns>true - если точка близка к граничным точкам полилинии</returns>
        public static bool IsPointCloseToPolylinePoints(this Polyline3d pline, Point3d point, Tolerance tol)
        {
            // Only the end points are tested; a point near an interior vertex still yields false.
            // The comparison is strict, so a distance exactly equal to EqualPoint is not close.
            if (point.DistanceTo(pline.Points.FirstPoint) < tol.EqualPoint)
                return true;
            if (point.DistanceTo(pline.Points.LastPoint) < tol.EqualPoint)
                return true;

            return false;
        }

        #endregion


        #region menagment common

        /// <summary>
        /// Преобразование коллекции элементов Curve3d в коллекцию полилиний,
        /// по одной полилинии на каждый элемент Curve3d.
        /// </summary>
        /// <param name="curvesList">Коллекция элементов Curve3d</param>
        /// <returns>Коллекция полилиний</returns>
        public static List<Polyline3d> ToPolylines(this IEnumerable<Curve3d> curvesList)
        {
            // One polyline per input curve, in input order; an empty input gives an empty list,
            // never null.
            List<Polyline3d> res = new List<Polyline3d>();
            foreach (Curve3d curve in curvesList)
                res.Add(new Polyline3d(curve));
            return res;
        }

        /// <summary>
        /// Преобразование коллекции элементов Curve3d в полилинию,
        /// в которую все элементы Curve3d добавляются как геометрия.
        /// </summary>
        /// <param name="curvesList">Коллекция элементов Curve3d</param>
        /// <returns>Полилиния</returns>
        private static Polyline3d ToPolyline(this IEnumerable<Curve3d> curvesList)
        {
            // All curves go into one polyline, so they are expected to follow one another end to
            // end.
            Polyline3d res = new Polyline3d();
            foreach (Curve3d curve in curvesList)
                res.AddGeometry(curve);
            return res;
        }

        #endregion
        #region untrim_offsets

        /// <summary>
        /// Построение смещения кривой.
        /// Возвращает первую кривую из построенного смещения или null, если смещение не построено.
        /// </summary>
        /// <param name="curve">исходная кривая, смещение которой строится</param>
        /// <param name="distance">Величина смещения</param>
        /// <param name="planeNormal">Нормаль плоскости смещения</param>
        /// <param name="tol">Набор допусков</param>
        /// <returns>Первая кривая смещения или null</returns>
        public static Curve3d GetUntrimmedOffset(this Curve3d curve, double distance, Vector3d planeNormal, Tolerance tol)
        {
            // Uses the trimmed offset with smoothed arcs and keeps only the first piece; a result
            // that splits into several curves loses the rest.
            List<Curve3d> phantomRepres = curve.GetTrimmedOffset(distance, planeNormal, GeOffsetCrvExtType.smoothed_arc, tol);
            if (phantomRepres != null && phantomRepres.Count > 0)
                return phantomRepres[0];
            return null;
        }


        /// <summary>
        /// Построение смещения дуги окружности.
        /// </summary>
        /// <param name="circArc">исходная дуга окружности, смещение которой строится</param>
        /// <param name="distance">Величина смещения с учетом направления нормали дуги</param>
        /// <param name="tol">Набор допусков</param>
        /// <returns>Дуга смещения</returns>
        public static CircArc3d GetUntrimmedOffset(this CircArc3d circArc, double distance, Tolerance tol)
        {
            // Offset is built by moving both arc end points radially from the center, so the
            // offset arc keeps the same center and sweep.
            Point3d center = circArc.Center;
            Vector3d r1 = circArc.StartPoint - center;
            Vector3d startPntNormalRadius = r1.GetNormal();
            Vector3d r2 = circArc.EndPoint - center;
            Vector3d endPntNormalRadius = r2.GetNormal();

            // The distance sign is flipped by the arc normal's Z, so a clockwise arc (Z = -1)
            // grows where a counter-clockwise one shrinks. For radius 10, distance 2, Z = 1 the
            // new radius is 8; with Z = -1 it is 12. A result of zero or below is not guarded
            // against.
            distance = circArc.Radius - distance * circArc.Normal.Z;
            double arc_length = startPntNormalRadius.GetAngleTo(endPntNormalRadius, circArc.Normal);
            // Bulge is tan of a quarter of the sweep angle; a half circle (pi) gives tan(pi/4) =
            // 1.
            double b = Math.Tan(arc_length / 4.0);
            return CircArc3d.MakeArcWithBulge(center + startPntNormalRadius * distance, center + endPntNormalRadius * distance, circArc.Normal, b, tol);
        }
        #endregion


        /// <summary>
        /// Проверка пересечения кривых: расстояние между ними меньше tol.EqualPoint.
        /// </summary>
        public static bool IntersectsWith(this Curve3d curve1, Curve3d curve2, Vector3d planeNormal, Tolerance tol)
        {
            // planeNormal is accepted but not used; only the minimal distance between the curves
            // is compared, strictly below EqualPoint.
            return curve1.DistanceTo(curve2) < tol.EqualPoint;
        }

        /// <summary>
        /// Поиск точек пересечения кривых curve1 и curve2
        /// </summary>
        /// <param name="points">Найденные точки пересечения на curve1</param>
        public static bool IntersectsWith(this Curve3d curve1, Curve3d curve2, out List<Point3dOnCurve> points, Vector3d planeNormal, Tolerance tol)
        {
            CurveCurveInt3d intPoints = new CurveCurveInt3d(curve1, curve2, planeNormal, tol);
            int pointsCount = intPoints.NumIntPoints;
            // points stays null, not empty, when the curves do not intersect, so callers must
            // check the return value first.
            points = null;
            if (pointsCount == 0)
                return false;
            points = new List<Point3dOnCurve>();
            for (int i = 0; i < pointsCount; i++)
                points.Add(intPoints.GetPointOnCurve1(i));
            return true;
        }

        /// <summary>
        /// Проверка попадания начальной или конечной точки полилинии pline в полилинию pl1.
        /// </summary>
        /// <param name="pline">Полилиния</param>
        public static bool IsPolylinePointsIn(this Polyline3d pl1, Polyline3d pline, Tolerance tol)
        {
            // tol is not passed on; IsIn uses its own tolerance.
            return pl1.IsIn(pline.Points.FirstPoint) || pl1.IsIn(pline.Points.LastPoint);
        }

        /// <summary>
        /// Проверка на равенство точек curve1 и curve2 у которых HasStartPoint и HasEndPoint возвращает true
        /// </summary>
        public static bool IsCurvePointsEquals(this Curve3d curve1, Curve3d curve2, Tolerance tol)
        {
            // Points default to the origin; if a curve has no start or end point the origin is
            // compared instead, which can give a false match.
            Point3d startPnt1 = new Point3d(), endPnt1 = new Point3d(),
                    startPnt3 = new Point3d(), endPnt3 = new Point3d();
            curve1.HasStartPoint(ref startPnt1);
            curve1.HasEndPoint(ref endPnt1);
            curve2.HasStartPoint(ref startPnt3);
            curve2.HasEndPoint(ref endPnt3);
            // начальные и конечные точки совпадают
            if (startPnt1.DistanceTo(startPnt3) < tol.EqualPoint && endPnt1.DistanceTo(endPnt3) < tol.EqualPoint)
                return true;
            // точки совпадают в обратном порядке
            if (startPnt1.DistanceTo(endPnt3) < tol.EqualPoint && endPnt1.DistanceTo(startPnt3) < tol.EqualPoint)
                return true;
            return false;
        }

        #endregion
    }
}
