/*
 * Computes the reinforcing bar's geometry and keeps its annotations in step with it. It builds the
 * bar's shape polyline, with anchors attached at the ends, and turns snap parameters into world
 * points and normals. It also builds the trimmed offset and overlap contours used for drawing. It
 * keeps the mark note and the sketch dimensions matched to that shape. Snap resolution and the
 * mark note both start from GetOverhangingResultShapePolyline and move local results to world
 * space with the matrix from GetECS. Dimensions are kept as an id list parallel to the shape's
 * segments, so RebuildDimensions must run whenever the segment count changes, before
 * UpdateDimension pairs them by index.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Dimensions;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Symbols;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    /// <summary>
    /// Стержневой арматурный элемент
    /// </summary>
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {

        #region Methods

        /// <summary>
        /// Получить параметры привязки для точки, расположенной на объекте RfBarInstance
        /// </summary>
        /// <param name="point">Точка, которая располагается на объекте RfBarInstance</param>
        /// <param name="normal">Нормаль к объекту RfBarInstance в данной точке</param>
        /// <param name="param">Выходной параметр - привязка, соответствующая точки.</param>
        /// <param name="segment">Выходной параметр - ссылка на участок, на котором расположена точка</param>
        /// <returns>Возвращает true при успешном выполнении, false при ошибке</returns>
        public bool GetPointAtSnapParameter(out Point3d point, out Vector3d normal, RfBarSnapParameter param, out Curve3d segment)
        {
            // The outputs are set to defaults first, so every false return still leaves them
            // assigned; callers should ignore them when the method returns false.
            point = Point3d.Origin;
            normal = Vector3d.Identity;
            segment = null;

            if (param == null)
            {
                return false;
            }
            Polyline3d shapePolyline = GetOverhangingResultShapePolyline(KmUtil.Tol);
            if (shapePolyline == null)
            {
                return false;
            }
            // Segment indices stored in the snap parameter are read against this optimized
            // polyline, so any change to the optimization shifts which segment m_iSegmIdx selects.
            shapePolyline.Optimize();
            Polyline3d shapePline = shapePolyline;
            if(param.m_segmType != RfBarSnapParameter.SegmentType.Base)
            {
                // The parameter is cloned because its index and distance may be overwritten below;
                // the caller's object stays unchanged.
                param = param.GetClone();
                // The attachment gets a new Polyline3d built from the shape, and only the left and
                // right anchor outputs are kept here.
                AttachAnkersToPolyline(new Polyline3d(shapePolyline), KmUtil.Tol, out Polyline3d leftPline, out Polyline3d rightPline);
                int iIdx = 0;
                double rDistance = 0;
                if (param.m_segmType == RfBarSnapParameter.SegmentType.LeftAnker)
                {
                    shapePline = leftPline;
                    iIdx = 0;
                    rDistance = 0;
                }
                else if (param.m_segmType == RfBarSnapParameter.SegmentType.RightAnker)
                {
                    shapePline = rightPline;
                    // Fallback target when there is no right-anchor polyline: the last base
                    // segment with distance -0.01. For the left anchor it is segment 0 with
                    // distance 0.
                    iIdx = shapePolyline.Segments.Count-1;
                    rDistance = -0.01;
                }
                // This is reached when the chosen anchor has no polyline. For example, on a
                // 3-segment shape with no right anchor, the base polyline is used with segment
                // index 2 and distance -0.01. Segment types other than the two anchors keep
                // shapePline as the base polyline.
                if(shapePline == null)
                {
                    shapePline = shapePolyline;
                    param.m_iSegmIdx = iIdx;
                    param.m_rDist = rDistance;
                }
            }
            if (shapePline == null)
            {
                return false;
            }
            // The stored index is clamped to the last segment. Index 7 on a 3-segment polyline
            // picks segment 2. A polyline with no segments gives -1 and returns false, and so does
            // a negative stored index.
            int segmIdx = Math.Min(param.m_iSegmIdx, shapePline.Segments.Count - 1);
            if (segmIdx < 0)
            {
                return false;
            }
            Curve3d curve = shapePline.Segments[segmIdx];
            Point3d pnt = Point3d.Origin;
            Vector3d nrm = Vector3d.Identity;
            bool res = param.GetSnapPointByDist(curve, out pnt, out nrm);
            if (res)
            {
                GetECS(out Matrix3d tr);

                // The snap normal is turned perpendicular in the shape's plane. Left moves the
                // point by Radius along it, Right flips it and moves the same distance, and any
                // other side leaves the point on the axis. With Radius 6, a Left snap lands 6
                // units off the axis.
                normal = nrm.GetPerpendicularVector();
                switch (param.m_side)
                {
                    case RfBarSnapParameter.ShapSide.Left:
                        pnt += normal * Radius;
                        break;
                    case RfBarSnapParameter.ShapSide.Right:
                        normal = normal * -1;
                        pnt += normal * Radius;
                        break;
                }
                segment = curve;
                // The returned segment is the polyline's own curve object, moved in place into
                // world coordinates.
                segment.TransformBy(tr);
                // The normal is renormalized after the transform, because the ECS matrix may carry
                // a scale.
                normal = normal.TransformBy(tr).GetNormal();
                point = pnt.TransformBy(tr);
            }
            return res;
        }
        /// <summary>
        /// Разобрать строку со значением, выраженным в единицах диаметра. Если строка 
        /// содержит запись вида "2d" или "1.5d", то задано значение в единицах диаметра.
        /// При этом метод установит флаг in_diameter и вернёт коэффициент относительно диаметра.
        /// Иначе флаг in_diameter будет сброшен, а метод попытается распарсить строку как число.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public double ParseDiameterFactor(string sValue)
        {
            // A string that cannot be parsed yields 0.0, so callers treat it as a zero offset.
            if (!RfUtil.TryParseDiameterFactor(sValue, out double factor, out bool bIsInDiameter))
            {
                return 0.0;
            }
            if (!bIsInDiameter)
            {
                return factor;
            }
            // A diameter-relative value is scaled by this bar's Diameter. With Diameter 12, "2d"
            // gives 24, while a plain "25" is returned as 25.
            return factor * Diameter;
        }

        /// <summary>
        /// Создать метаданную из объекта
        /// </summary>
        /// <param name="hostGroup"></param>
        /// <param name="sSubTypeId"></param>
        /// <returns></returns>
        internal bool CreateMetaBarAndBindObject(KmGroup hostGroup, string sSubTypeId)
        {
            // Same as the overload below; the created meta object is discarded.
            return CreateMetaBarAndBindObject(hostGroup, sSubTypeId, out RfMetaBar _);
        }
        /// <summary>
        /// Создать метаданную из объекта
        /// </summary>
        /// <param name="hostGroup"></param>
        /// <param name="sSubTypeId"></param>
        /// <param name="metaBar"></param>
        /// <returns></returns>
        internal bool CreateMetaBarAndBindObject(KmGroup hostGroup, string sSubTypeId, out RfMetaBar metaBar)
        {
            metaBar = null;
            if (hostGroup == null)
            {
                return false;
            }
            // The cast yields null when the group creates an object that is not an RfMetaBar, and
            // that case returns false.
            metaBar = hostGroup.CreateRfMetaObject(1, sSubTypeId) as RfMetaBar;
            if (metaBar == null)
            {
                return false;
            }
            // The bar's data is copied into the meta object before it is bound to the project
            // node. The result of the binding is the method's result.
            metaBar.SyncWithObject(this);
            return metaBar.BindObject(DbEntity.ProjectNode, false);
        }
        /// <summary>
        /// Сравнивает данный объект с другимо по имени класса стержня, диаметру и длине
        /// </summary>
        /// <param name="other"></param>
        /// <returns>true если объект совпадает по параметрам</returns>
        public bool IsEqualByStandard(RfBarInstance other)
        {
            // Standard and class are compared exactly, while diameter and length use the tolerant
            // FNE comparison. Both lengths are recomputed through GetLength.
            if (other == null)
            {
                return false;
            }
            if(other.Standard != Standard)
            {
                return false;
            }
            if(other.StandardClass != StandardClass)
            {
                return false;
            }
            if (Util.FNE(other.Diameter, Diameter))
            {
                return false;
            }
            if (Util.FNE(other.GetLength(), GetLength()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Получить список доступных видов для данной проекции
        /// </summary>
        /// <param name="projection"></param>
        /// <returns></returns>
        public static List<ViewType> GetViewsForProjection(RfProjectionView projection)
        {
            // A new list is built on every call, so callers may modify it. Section offers only two
            // views, Front offers six, and every other projection falls to the default set of
            // four.
            List<ViewType> views = new List<ViewType>();
            switch (projection)
            {
                case RfProjectionView.Section:
                    views.Add(ViewType.SimpleContour);
                    views.Add(ViewType.Fill);
                    break;
                case RfProjectionView.Front:
                    views.Add(ViewType.AxisContour);
                    views.Add(ViewType.Fill);
                    views.Add(ViewType.Line);
                    views.Add(ViewType.SimpleContour);
                    views.Add(ViewType.Sketch);
                    views.Add(ViewType.Hatch);
                    break;
                default:
                    views.Add(ViewType.AxisContour);
                    views.Add(ViewType.SimpleContour);
                    views.Add(ViewType.Fill);
                    views.Add(ViewType.Line);
                    break;
            }
            return views;
        }

        /// <summary>
        /// Перерезать полилинии / геометрию полилинией.
        /// </summary>
        /// <param name="pline">полилиния, для утилизации как временного объекта (оригинал сохраняется)</param>
        /// <param name="rRadius">радиус смещения</param>
        /// <param name="overlaps">выходная информация о местах перехлёстов</param>
        /// <param name="tol"></param>
        /// <returns>геометрия после перерезания - 
        /// в случае если вернулся пустой коллекция (создаём новую коллекцию хранения)
        /// или с проблемами - состояние вернувшейся коллекции не определенно</returns>
        static private List<EntityGeometry> GetCutContour(Polyline3d pline, double rRadius,
                                            out List<Polyline3d> overlaps, Tolerance tol, bool bAsHatch = false)
        {
            // The clone is needed because segments of the copy are offset in place below.
            pline = (Polyline3d)pline.Clone(); //Будем модифицировать - делаем копию
            overlaps = new List<Polyline3d>();
            //Вывод результатов может осуществляться в разные коллекции, менять местами не получится
            ICollection<EntityGeometry> cutGeoms = new List<EntityGeometry>(); //перерезанные контуры
            ICollection<EntityGeometry> satelliteGeoms = new List<EntityGeometry>(); //фоновые контуры

            McCutter cutter = new McCutter();

            // The end caps are taken from the clone before any segment is altered. Each cap is
            // 2*rRadius long, the width of one strip.
            LineSeg3d[] capSegments = GetCapSegments(pline, rRadius, tol);
            int i = 0;
            // Each segment becomes a closed strip of width 2*rRadius centred on it. The strip's
            // sides go into satelliteGeoms, and each new strip trims away whatever of the earlier
            // sides lies inside it.
            foreach (Curve3d seg in pline.Segments)
            {
                Polyline3d foreground = new Polyline3d(); //передний контур - тот, что обрезаем по остальным
                if(seg is CircArc3d)
                {
                    CircArc3d arc = (CircArc3d)seg;
                    // Outer side of the arc strip. For an arc of radius 10 with rRadius 6, this
                    // arc becomes 16.
                    arc.Radius = arc.Radius + rRadius;
                    satelliteGeoms.Add(arc);
                    foreground.AddGeometry(arc);

                    // This is the inner radius, (R + rRadius) - 2*rRadius = R - rRadius. With R 10
                    // and rRadius 6 it is 4; with R 5 it is -1.
                    double r = arc.Radius - rRadius * 2;
                    if (Util.FLE(r, 0))//если радиус дуги меньше радиуса круга, то дуга превращается в круг
                    {
                        // When the inner radius is zero or negative there is no inner arc. The
                        // strip closes at one point on the line from the arc's middle through the
                        // centre, |r| beyond the centre. With r = -1 that point is 1 unit past the
                        // centre.
                        Point3d pnt = RfUtil.GetCurveMiddlePoint(arc);
                        Vector3d dir = (arc.Center - pnt).GetNormal();
                        foreground.Points.Add(arc.Center + (dir * Math.Abs(r)));
                    }
                    else
                    {
                        // The same arc object is shrunk to the inner radius, then added as the
                        // closing side of the strip.
                        arc.Radius = r;
                        satelliteGeoms.Add(arc);
                        foreground.Points.Add(arc.EndPoint);
                        foreground.AddGeometry(arc);
                    }
                    
                }
                else if(seg is LineSeg3d)
                {
                    LineSeg3d ls = (LineSeg3d)seg;
                    Vector3d v = ls.Direction.GetPerpendicularVector();
                    // The line is shifted by -v*rRadius to form one side, then shifted by
                    // +2*rRadius to form the opposite side.
                    ls.TransformBy(Matrix3d.Displacement(-v * rRadius));
                    satelliteGeoms.Add(ls);
                    foreground.AddGeometry(ls);

                    ls.TransformBy(Matrix3d.Displacement(v * rRadius * 2));
                    satelliteGeoms.Add(ls);
                    // End point then start point are added, so the strip's outline runs back along
                    // the opposite side and forms a rectangle.
                    foreground.Points.Add(ls.EndPoint);
                    foreground.Points.Add(ls.StartPoint);
                }
                foreground.SetClosed(true);
                // Existing side curves are cut by the closed strip, and only the parts outside it
                // are kept.
                cutter.Cut(satelliteGeoms, foreground);
                satelliteGeoms = cutter.GetOuterGeometry();
                if (!bAsHatch)
                {
                    // Unless for a hatch, earlier overlap contours are also trimmed by the current
                    // one before it is added. This keeps the stored contours from overlapping each
                    // other. For a hatch, each raw contour is returned as is.
                    cutter.Cut(cutGeoms, foreground);
                    cutGeoms = cutter.GetOuterGeometry();
                    // The current strip is added after the trim, so it is not cut by itself.
                    cutGeoms.Add(foreground);
                }
                else
                {
                    // In hatch mode each raw strip becomes an overlap contour directly.
                    overlaps.Add(foreground);
                }
                // The start cap is added after the first strip's cut, so that strip never trims
                // it. Later strips can still trim it.
                if (i == 0 && capSegments[0] != null)
                {
                    satelliteGeoms.Add(capSegments[0]);
                }
                i++;
            }
            // The end cap is added after the loop, so no strip trims it.
            if (capSegments[1] != null)
            {
                satelliteGeoms.Add(capSegments[1]);
            }
            if(!bAsHatch)
            {
                // Only pieces that have a polyline become overlap contours, and each is forced
                // closed before it is added.
                foreach (EntityGeometry eg in cutGeoms)
                {
                    Polyline3d pl = eg.Polyline;
                    if(pl==null)
                    {
                        continue;
                    }
                    if(!pl.IsClosed())
                    {
                        pl.SetClosed(true);
                    }
                    overlaps.Add(pl);
                }
            }
            // The trimmed side curves form the visible outline. The strips, trimmed or raw, are
            // returned through overlaps.
            return satelliteGeoms.ToList();
        }
        /// <summary>
        /// Возвращает смещение конуров, относительно закреплённого слоя арматуры
        /// </summary>
        /// <returns></returns>
        public double GetProtectiveLayerOffsetValue()
        {
            // The stored value is parsed relative to this bar's diameter, and unparsable text
            // gives 0.
            double prtctLayer = ParseDiameterFactor(m_sProtectiveLayer);
            // When measured from the bar centre, the parsed value is used as is.
            if(m_bProtLayerFromCenter)
            {
                return prtctLayer;
            }
            if (Util.FEQ(prtctLayer, 0))
            {
                return 0.0;
            }
            // Otherwise the bar radius is added away from zero. With 30 and radius 6 the result is
            // 36; with -20 it is -26. Zero stays 0 whatever the radius.
            double signed = Math.Sign(prtctLayer);
            return prtctLayer + m_rRadius * signed;            
        }
        /// <summary>
        /// Из offset-ов и исходной полилинии формирует результирующую.
        /// </summary>
        /// <param name="pline">исходная полилиния</param>
        /// <param name="offsetDistance">результат смещения в положительную или отрицательную сторону сдвигать нельзя</param>
        /// <param name="tol"></param>
        /// <returns>новая замкнутая полилиния или null при ошибке</returns>
        private static Polyline3d GetLongestTrimmedOffset(Polyline3d pline, double offsetDistance, Tolerance tol)
        {
            //Обрабатываем вырожденный случай заранее
            if (Util.FEQ(offsetDistance, 0))
            {
                // A zero offset returns a clone. A logically closed clone is opened and the first
                // point is appended, so the closing edge becomes an explicit final segment.
                Polyline3d clone = (Polyline3d)pline.Clone();
                if(clone.ClosedLogically)
                {
                    clone.SetClosed(false);
                    clone.Points.Add(clone.Points.FirstPoint);
                }
                return clone;
            }
            // Non-planar input returns null, because the offset needs the plane normal.
            if (!pline.IsPlanar(out Plane3d plane, tol))
            {
                return null;
            }
            // The offset is made in the polyline's plane, and its gaps are closed with fillets.
            Polyline3d.PolylineOffsetData polylineOffsetData = new Polyline3d.PolylineOffsetData
            {
                Distance = offsetDistance,
                ExtensionType = GeOffsetCrvExtType.Fillet,
                Tolerance = tol,
                Normal = plane.Normal
            };
            // A failed or empty offset gives a clone of the input rather than null.
            if (!pline.GetTrimmedOffset(polylineOffsetData) || polylineOffsetData.Result.Count == 0)
            {
                //При работе спираль сметает всё начисто, если это не вышло(это не тоже, что "не удалось создать")
                //то создаём результирующую полилинию из исходной полилинии
                return (Polyline3d)pline.Clone();
            }
            // Of all offset pieces, only the longest is kept.
            Polyline3d maxPLine = polylineOffsetData.Result.GetMax(p => p.Length);
            if (!maxPLine.IsClosed())//Какой-то избыток, но сомнительно что может быть открытым
            {
                return maxPLine;
            }
            // Closed results are reordered so that segments traced back to source curves come
            // first.
            return RebuildPolylineByAssocData(maxPLine, polylineOffsetData);
        }
        private static Polyline3d RebuildPolylineByAssocData(Polyline3d pline, Polyline3d.PolylineOffsetData offsData)
        {
            if(pline == null)
            {
                return null;
            }
            if(offsData == null)
            {
                return pline;
            }
            // The index of the chosen piece among the offset results is needed to filter the
            // association data.
            int iIdx = offsData.Result.IndexOf(pline);
            if(iIdx < 0)
            {
                return pline;
            }
            List<int> segments = new List<int>();
            // The sorted copy visits ResultAssoc in ascending key order. That order fixes the
            // order in which sub-curve indices of this piece are collected, and duplicates are
            // skipped.
            foreach (var item in new SortedDictionary<int, Polyline3d.PolylineOffsetData.CurveIndex[]>(offsData.ResultAssoc))
            {
                foreach (int num in item.Value.Where(ci => ci.IdxCurve == iIdx).Select(ci => ci.IdxSubCurve))
                {
                    if (!segments.Contains(num))
                    {
                        segments.Add(num);
                    }
                }
            }
            if (segments.Count == 0)
            {
                return pline;
            }
            // Associated segments form the first group, in collected order. All remaining segments
            // follow in their original order.
            List<Curve3d> begRebuilded = new List<Curve3d>();
            List<Curve3d> endRebuilded = new List<Curve3d>();
            foreach (var num in segments)
            {
                // Indices outside the polyline are ignored.
                if(num<0 || num >= pline.Segments.Count)
                {
                    continue;
                }
                begRebuilded.Add(pline.Segments[num]);
            }
            for (int n = 0; n < pline.Segments.Count; n++)
            {
                if (!segments.Contains(n))
                {
                    endRebuilded.Add(pline.Segments[n]);
                }
            }
            Polyline3d rebuilded = new Polyline3d();
            // The cnt passes bound the loop. Each pass adds at most one curve: the first one from
            // the first group that AddGeometry accepts, otherwise the first accepted from the
            // second group. For a 4-segment piece with associated indices [2, 3], the order tried
            // is 2, 3, 0, 1. Curves never accepted are left out of the result.
            int cnt = begRebuilded.Count + endRebuilded.Count;
            int d = 0;
            while (d < cnt)
            {
                d++;
                bool bAdded = false;
                foreach (var curve in begRebuilded.ToArray())
                {
                    if (rebuilded.AddGeometry(curve))
                    {
                        begRebuilded.Remove(curve);
                        bAdded = true;
                        break;
                    }
                }
                if (!bAdded)
                {
                    foreach (var curve in endRebuilded.ToArray())
                    {
                        if (rebuilded.AddGeometry(curve))
                        {
                            endRebuilded.Remove(curve);
                            break;
                        }
                    }
                }
            }

            return rebuilded;
        }
        /// <summary>
        /// Получить нормали, отстоящие друг от друга на величину it на концах переданной полилинии.
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="offsetDist"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        private static LineSeg3d[] GetCapSegments(Polyline3d fromPline, double offsetDist, Tolerance tol)
        {
            // The array always has two slots: [0] at the start parameter and [1] at the end. A
            // slot stays null when its segment cannot be built, and both do when the polyline is
            // not planar.
            LineSeg3d[] res = new LineSeg3d[2];
            if (!fromPline.IsPlanar(out Plane3d plane, tol))
            {
                return res;
            }
            Interval interval = fromPline.GetInterval();
            if (GetPerpendicularLineSegment(fromPline, interval.Lower, offsetDist, plane.Normal, out LineSeg3d seg, tol))
            {
                res[0] = seg;
            }
            if (GetPerpendicularLineSegment(fromPline, interval.Upper, offsetDist, plane.Normal, out seg, tol))
            {
                res[1] = seg;
            }
            return res;
        }
        /// <summary>
        /// Возвращает перпендикуляр к полилинии в данной точке.
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="param"></param>
        /// <param name="segLength"></param>
        /// <param name="normal"></param>
        /// <param name="seg"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        private static bool GetPerpendicularLineSegment(Polyline3d pline, double param, double segLength, Vector3d normal,
                                out LineSeg3d seg, Tolerance tol)
        {
            seg = null;
            if (!pline.GetFirstDeriv(param, out Vector3d deriv, tol))
            {
                return false;
            }
            if (!pline.GetPointAtParam(param, out Point3d point, tol))
            {
                return false;
            }
            // The tangent crossed with the plane normal gives the in-plane perpendicular, scaled
            // to segLength. The segment runs from point+perp to point-perp, so its length is
            // 2*segLength, centred on the curve.
            Vector3d perp = deriv.CrossProduct(normal).GetNormal() * segLength;
            seg = new LineSeg3d(point + perp, point - perp);
            return true;
        }
        /// <summary>
        /// Сформировать OverhangingResultShape, добавив к полилинии вроде замыкающие концы.
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        private Polyline3d AttachAnkersToPolyline(Polyline3d pline, Tolerance tol)
        {
            // Only the shape itself is returned; the separate anchor polylines are discarded.
            return AttachAnkersToPolyline(pline, tol, out _, out _);
        }
        private Polyline3d AttachAnkersToPolyline(Polyline3d pline, Tolerance tol,
                                    out Polyline3d leftAnkPline, out Polyline3d rightAnkPline)
        {
            leftAnkPline = null;
            rightAnkPline = null;
            if (pline == null)
            {
                return null;
            }
            // Empty or non-planar shapes are returned without anchors, and both anchor outputs
            // stay null.
            if (pline.Segments.Count == 0)
            {
                return pline;
            }
            if (!pline.IsPlanar(out Plane3d plane, tol))
            {
                return pline;
            }
            // The right anchor is attached first, with true, and then the left with false. Both
            // receive the plane normal so that the anchor geometry lies in the shape's plane.
            m_rightAnker.AttachToPolyline(pline, plane.Normal, true, tol, out rightAnkPline);
            m_leftAnker.AttachToPolyline(pline, plane.Normal, false, tol, out leftAnkPline);
            if (leftAnkPline != null)
            {
                // The left anchor polyline's parameter direction is reversed before it is
                // returned.
                leftAnkPline.ReverseParam();
            }
            return pline;
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Сформировать MarkNote.
        /// </summary>
        public void RebuildMarkNote()
        {
            // No note is built in in-place mode, or when the entity is not in a document.
            if (m__bInPlaceMode)
            {
                return;
            }
            if (this.DbEntity.DocumentID.IsNull)
            {
                //Авторассчёт MarkValue не имеем возможности использовать
                return;
            }
            Polyline3d pline = GetOverhangingResultShapePolyline(KmUtil.Tol);
            if (pline == null || pline.Segments.Count == 0)
            {
                return;
            }
            // The bar must be modifiable before its stored note id and state flags are changed.
            if (!TryModify())
            {
                return;
            }
            // The old note is erased and MarkNoteValid is cleared before NoNote is checked, so
            // switching to NoNote removes an existing note.
            if (!m_markNoteId.IsNull)
            {
                McObjectManager.Erase(m_markNoteId);
                m_markNoteId = McObjectId.Null;
            }
            m_StateFlags = m_StateFlags & ~RfStateFlags.MarkNoteValid;
            if (m_markType == RfBarMarkType.NoNote)
            {
                return;
            }

            double scale = DbEntity.Scale;
            McNotePosition note = new McNotePosition();
            note.Arrow = Arrows.None;
            note.DbEntity.Scale = scale;
            Matrix3d ecs;
            GetECS(out ecs);
            Point3d tmpPnt = Point3d.Origin;
            // Anchor point of the note. In a joint view it is the middle of the first shape piece
            // inside the joint frame, or the origin if there is none. For a section it is the
            // section centre. Otherwise it is the middle of the first shape segment moved to world
            // coordinates.
            if (HostViewInst is KmJointInstance)
            {
                List<Polyline3d> cutPlines = GetCutPolylinesInJointIns();
                if (cutPlines.Count != 0)
                {
                    tmpPnt = RfUtil.GetCurveMiddlePoint(cutPlines[0]);
                }
            }
            else if (m_projection == RfProjectionView.Section)
            {
                tmpPnt = GetSectionCenterWithTrimmedOffsetECS();
            }
            else
            {
                tmpPnt = RfUtil.GetCurveMiddlePoint(pline.Segments[0]).TransformBy(ecs);
            }

            // The anchor is moved onto the entity when a geometric parameter is found there. That
            // parameter also ties the leader to the bar.
            McGeomParam gp = DbEntity.GetParamAtPoint(tmpPnt);
            if (gp != null)
            {
                tmpPnt = DbEntity.GetPointAtParam(gp);
            }
            double dbl1 = RfUtil.GetPMDoubleParamOrDefault(30024, 10);
            double dbl2 = RfUtil.GetPMDoubleParamOrDefault(30025, 10);
            // The note is offset from the anchor by two settings read by id, each defaulting to 10
            // and multiplied by the drawing scale. With scale 2 the defaults give an offset of
            // (20, 20, 0).
            Point3d newPnt = tmpPnt + new Vector3d(dbl1 * scale, dbl2 * scale, 0);
            note.Origin = newPnt;
            if(gp != null)
            { 
                note.Leader.AddSegmentToObject(tmpPnt, gp);
            }

            this.SetStringPropertyForNote(note, "String1", "rfMarkValue");
            // The note is added to the document before its ID is stored and referenced. This bar's
            // ID is registered as a reactor on the note.
            DbEntity.Document.AddObject(note.DbEntity);
            note.DbEntity.AddReactor(ID, true);
            m_markNoteId = note.ID;
            KmViewInstance viewInstance = this.HostViewInst;
            viewInstance?.ReferenceDesignObject(m_markNoteId);
            // The second reference is enabled only for the NotePositionDiameterClass mark type.
            this.UpdateMarkNoteSecondReference(m_markNoteId, "rfSecMarkValue", m_markType == RfBarMarkType.NotePositionDiameterClass);
            note.DbEntity.Update();
        }
        /// <summary>
        /// Обновить данные в выноске.
        /// </summary>
        private bool UpdateMarkNote()
        {
            if (m_markNoteId.IsNull)
            {
                return false;
            }
            // The result is false when the note is missing, has no leader child, or was not
            // modified.
            McNotePosition markNote = m_markNoteId.GetObjectOfType<McNotePosition>();
            if (markNote == null)
            {
                return false;
            }
            if(markNote.Leader.Childs.Count == 0)
            {
                return false;
            }
            McGeomParam companion = markNote.Leader.Childs[0].Companion;
            // Only a leader with no companion is re-linked. Its start is moved onto the entity,
            // and the found parameter is stored as its companion.
            if(companion == null || companion.IsNull)
            {
                Point3d tmpPnt = markNote.Leader.Childs[0].Start;
                McGeomParam gp = DbEntity.GetParamAtPoint(tmpPnt);
                if (gp != null)
                {
                    gp.CalculatePoint(ref tmpPnt);
                    markNote.Leader.Childs[0].Start = tmpPnt;
                    markNote.Leader.Childs[0].Companion = gp;
                }
            }
            return markNote.DbEntity.IsModified;
        }
        /// <summary>
        /// Возвращает полилинии, подрезанные по рамке узла - если HostViewInst является узлом
        /// </summary>
        /// <returns></returns>
        private List<Polyline3d> GetCutPolylinesInJointIns()
        {
            List<Polyline3d> cutPlines = new List<Polyline3d>();
            
            KmJointInstance jointViewInst = HostViewInst as KmJointInstance;
            if (jointViewInst == null)
            {
                return cutPlines;
            }
            // The joint frame is cloned before being moved by the joint's ECS, so the joint's own
            // frame is not transformed.
            Polyline3d jointFrame = jointViewInst.Frame.Clone() as Polyline3d;
            jointViewInst.GetECS(out Matrix3d ecs);
            jointFrame = jointFrame.TransformBy(ecs) as Polyline3d;
            Polyline3d resShapePline = GetResultShapeECSPolyline();
            if (resShapePline == null)
            {
                return cutPlines;
            }
            McCutter cutter = new McCutter();
            // The parts of the shape that lie inside the frame are kept. Any failure gives an
            // empty list instead of null.
            if (cutter.Cut(new EntityGeometry[] { resShapePline }, jointFrame) != hresult.s_Ok)
            {
                return cutPlines;
            }
            foreach (var item in cutter.GetInnerGeometry())
            {
                Polyline3d pline = item.Polyline;
                if (pline == null)
                {
                    continue;
                }
                cutPlines.Add(pline);
            }
            return cutPlines;
        }
        /// <summary>
        /// Проверить, что количество размеров соответствует количеству сегментов полилинии
        /// </summary>
        /// <param name="pline"></param>
        /// <returns></returns>
        private bool IsPolylineActualForDimensions(Polyline3d pline)
        {
            if(pline == null && m_listDimensionsIds.Count > 0)
            {
                return false;
            }
            // There must be one dimension id per segment, because UpdateDimensions pairs segment i
            // with dimension i.
            if(pline.Segments.Count != m_listDimensionsIds.Count)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Обновить устройства указания размера
        /// </summary>
        private bool UpdateDimensions()
        {
            // Dimensions are kept only for the Sketch view of a bar that is in a document.
            if (m_viewType != ViewType.Sketch || DbEntity.DocumentID.IsNull)
            {
                return false;
            }
            Polyline3d pline = GetResultShapeLocalPolyline();
            if (pline == null)
            {
                return false;
            }
            if (!IsPolylineActualForDimensions(pline))
            {
                RebuildDimensions(pline);
            }

            List<McDimension> dims = Dimensions;
            // Only as many pairs as the shorter list holds are updated. Using |= still evaluates
            // every UpdateDimension, so every dimension is refreshed.
            int sz = Math.Min(pline.Segments.Count, dims.Count);
            Matrix3d ecs;
            GetECS(out ecs);
            bool changed = false;
            for (int i = 0; i < sz; i++)
            {
                changed |= UpdateDimension(pline.Segments[i], dims[i], ecs);
            }
            return changed;
        }
        private void RebuildDimensions(Polyline3d pline)
        {
            // Old dimensions are cleared first so that the id list restarts at index 0.
            ClearDimensions();

            if (pline == null || DbEntity.DocumentID.IsNull)
            {
                return;
            }
            foreach (Curve3d seg in pline.Segments)
            {
                McDimension dim = CreateDimension(seg);
                if (dim == null)
                {
                    // A null id holds the failed segment's slot, so later ids keep their segment
                    // index.
                    m_listDimensionsIds.Add(McObjectId.Null);
                    continue;
                }
                m_listDimensionsIds.Add(dim.ID);
            }
        }
        private bool UpdateDimension(Curve3d crv, McDimension dim, Matrix3d tfm)
        {
            if (dim == null || dim.DbEntity.DocumentID.IsNull)
            {
                return false;
            }
            // The curve is moved in place into world coordinates by the matrix passed in.
            crv.TransformBy(tfm);
            bool changed = false;
            if(crv is LineSeg3d && dim is McLinearDimension)
            {
                LineSeg3d ls = crv as LineSeg3d;
                McLinearDimension ld = dim as McLinearDimension;

                Vector3d dir = ls.Direction;
                Point3d start = ls.StartPoint;
                Point3d end = ls.EndPoint;
                Point3d mid = ls.MidPoint;

                double scale = DbEntity.Scale;
                // The dimension scale cancels the ECS scale. An ECS with scale 2 gives 0.5.
                double dscale = 1.0 / tfm.GetScale();

                // When nothing differs, nothing is written, so the dimension is not marked
                // modified. A line paired with a radial dimension, or an arc paired with a linear
                // one, falls through and returns false.
                if (KmUtil.Equ(ld.Direction, dir)
                    && KmUtil.Equ(ld.GetPosition(0), start)
                    && KmUtil.Equ(ld.GetPosition(1), end)
                    && KmUtil.Equ(ld.LinePosition, mid)
                    && KmUtil.Equ(ld.TextPosition, mid)
                    && KmUtil.Equ(ld.DbEntity.Scale, scale)
                    && KmUtil.Equ(ld.DbEntity.DScale, dscale))
                {
                    return false;
                }
                ld.Direction = dir;
                ld.SetPosition(0, start);
                ld.SetPosition(1, end);
                ld.LinePosition = mid;
                ld.TextPosition = mid;
                ld.DbEntity.Scale = scale;
                ld.DbEntity.DScale = dscale;
                changed = ld.DbEntity.IsModified;
            }
            else if(crv is CircArc3d && dim is McRadialDimension)
            {
                CircArc3d arc = crv as CircArc3d;
                McRadialDimension rd = dim as McRadialDimension;

                Point3d center = arc.Center;
                Point3d mid = RfUtil.GetCurveMiddlePoint(arc);
                Vector3d offs = (mid - center).GetNormal();
                double scale = DbEntity.Scale;
                double dscale = 1.0 / tfm.GetScale();
                // The radial text sits one drawing-scale unit beyond the arc's middle, along the
                // radius.
                Point3d txtPos = mid + offs * scale;

                if (KmUtil.Equ(rd.Center, center)
                    && KmUtil.Equ(rd.Position, mid)
                    && KmUtil.Equ(rd.TextPosition, txtPos)
                    && KmUtil.Equ(rd.DbEntity.Scale, scale)
                    && KmUtil.Equ(rd.DbEntity.DScale, dscale))
                {
                    return false;
                }
                rd.Center = center;
                rd.Position = mid;
                rd.TextPosition = txtPos;
                rd.DbEntity.Scale = scale;
                rd.DbEntity.DScale = dscale;
                changed = rd.DbEntity.IsModified;
            }
            return changed;
        }
        private bool UpdateKnotsByID(McObjectId objId)
        {
            // A knot is selected when either its snap bar id or its assembly occurrence id
            // matches. Each selected knot is updated, and true is returned if any of them changed.
            List<Knot> lList = m_listKnots.FindAll(x => x.SnapBarId == objId || x.AsmOccId == objId);            
            if(lList.Count == 0)
            {
                return false;
            }
            bool changed = false;
            foreach (Knot knot in lList)
            {
                changed |= knot.UpdateSnapParameters();
            }
            return changed;
        }
        #endregion Private Methods

    }
}
