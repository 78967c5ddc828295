/*
 * Lets the user cut a reinforcement object with contours and saves the protective-layer thickness
 * (overhang) between runs. RunCommand first restores the overhang from register storage. It then
 * collects cutter geometries, asks for a grid, area or distribution object, saves the overhang and
 * sends everything to CutObject. The pick point passed to CutObject acts as a control point: the
 * side of the cut that contains it is the part that gets removed. For areas, the cutters are
 * closed, offset by the overhang, merged with Xor and subtracted from the area; for bars, CutRfBar
 * splits the curve recursively and keeps pieces by a crossing-parity test.
 * RfCutGridCommandProperties exposes the overhang as a dynamic property whose getter and setter
 * call back into the command instance.
 */
using Renlelia ;
using Renlelia.Settings ;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using McKM.Resources;
using Pelvira.Geometry;

using Pelvira.Services;
using Pelvira.Symbols ;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices ;

namespace McKM
{
    [Guid("95E4EB90-14BD-45A8-BAB1-880F4E4D943C")]
    public class RfCutGridCommand : McCustomBase, IMcDynamicProperties
    {
        //Толщина защитного слоя бетона
        private double m_rBarsOverhang;

        /// <summary>
        /// Толщина защитного слоя бетона г
        /// </summary>
        public double BarsOverhang 
        {
            // The setter goes through SetBarsOverhang, so a value equal to the current one within
            // Util.FEQ tolerance is ignored.
            get { return m_rBarsOverhang; }
            set { SetBarsOverhang(value);}  
        }

        private RfCutGridCommandProperties m_dynamicProperties;
        private InputJig m_jig;

        public RfCutGridCommandProperties DynamicProperties
        {
            get { return m_dynamicProperties; }
        }

        public RfCutGridCommand() : base()
        {
            // Passing this lets the property's getter and setter lambdas read and write this
            // instance's overhang.
            m_dynamicProperties = new RfCutGridCommandProperties(this);
            m_jig = new InputJig();
        }

        /// <summary>
        /// Returns false when the value is unchanged within tolerance and true after storing a new
        /// one; this bool-returning signature is the setter delegate handed to RfDoubleProperty.
        /// </summary>
        public bool SetBarsOverhang(double value)
        {
            if (Util.FEQ(value, m_rBarsOverhang))
                return false;
            m_rBarsOverhang = value;
            return true;
        }

        public void RunCommand()
        {
            // Reading the settings before the inspector is filled means the restored overhang is
            // what the user sees while selecting.
            var registerStorage = RfUtil.GetCurrentStorage("CutGridCommand");
            ReadFromRegister(registerStorage);

            InputJig.PropertyInpector.SetSource(this) ;
            InputJig.PropertyInpector.UpdateProperties() ;

            var cutters = new List<EntityGeometry>() ;
            // SelectCutters returns true even when no selected object gave usable geometry, for
            // example a bar not in the Outlooker projection, so the prompt repeats; a cancelled or
            // empty selection returns false and ends the command.
            while (cutters.Count == 0)
            {
                if (!SelectCutters(ref cutters))
                    return;
            }

            Point3d ptCursor = Point3d.Origin ;
            McObjectId idToCut = McObjectId.Null ;
            // A false result here, whether from a cancel, an empty pick or an unsupported object
            // type, ends the command without cutting. A true result always comes with a non-null
            // id.
            while (idToCut.IsNull)
            {
                if (!SelectObjectToCut(out ptCursor, out idToCut))
                    return;
            }

            // Settings are saved only after both selections succeed, so cancelling leaves the
            // stored overhang unchanged.
            WriteToRegister(registerStorage);

            McObjectManager.SetOperationGroup(new [] {idToCut}) ;
            // The pick point of the target object becomes the control point that decides which
            // side of the cut is removed.
            CutObject(idToCut, cutters, ptCursor, m_rBarsOverhang);
        }
        
        private bool SelectCutters(ref List<EntityGeometry> geoms)
        {
            var cutIds = m_jig.SelectObjects(Strings.SpecifyCuttingContours);
            if (cutIds == null || cutIds.Count == 0)
                return false;

            // Cutters are appended to the caller's list. DbGeometry objects contribute their own
            // geometry, and bars contribute their ECS base-shape polyline only when shown in the
            // Outlooker projection; all other objects are skipped.
            foreach (var item in cutIds)
            {
                if (item.IdentifiesObjectOfType<DbGeometry>())
                {
                    var geom = item.GetObjectOfType<DbGeometry>().Geometry;
                    if (geom != null)
                        geoms.Add(geom);
                }
                else if (item.IdentifiesObjectOfType<RfBarInstance>())
                {
                    var bar = item.GetObjectOfType<RfBarInstance>();
                    if (bar.Projection == RfProjectionView.Outlooker)
                    {
                        var cutter = bar.GetBaseShapeECSPolyline();
                        if (cutter != null)
                            geoms.Add(cutter);
                    }
                }
            }

            return true;
        }

        private bool SelectObjectToCut(out Point3d ptCursor, out McObjectId idToCut)
        {
            var inputResult = m_jig.SelectObject(Strings.SpecifyGridForCutting);

            idToCut = McObjectId.Null ;

            // The point is copied before the result is checked, so the out parameter is assigned
            // on every path.
            ptCursor = inputResult.Point;

            if (inputResult.Result != InputResult.ResultCode.Normal)
                return false;

            if (inputResult.ObjectId.IsNull)
                return false;

            // Only grid, area and distribution instances are accepted as targets; any other type
            // returns false.
            if (inputResult.ObjectId.IdentifiesObjectOfType<RfGridInstance>())
            {
                idToCut = inputResult.ObjectId;
                return true;
            }
            else if (inputResult.ObjectId.IdentifiesObjectOfType<RfAreaInstance>())
            {
                idToCut = inputResult.ObjectId;
                return true;
            }
            else if (inputResult.ObjectId.IdentifiesObjectOfType<RfDistributionInstance>())
            {
                idToCut = inputResult.ObjectId;
                return true;
            }
            return false;
        }

        private static void CutObject(McObjectId idToCut, List<EntityGeometry> cutters, Point3d pnt, double rOverhang)
        {
            if (idToCut.IdentifiesObjectOfType<RfGridInstance>())
            {
                idToCut.GetObjectOfType<RfGridInstance>().AddCuttersGeometry(cutters, pnt, rOverhang);
            }
            else if (idToCut.IdentifiesObjectOfType<RfDistributionInstance>())
            {
            }
            else if (idToCut.IdentifiesObjectOfType<RfAreaInstance>())
            {
                SetAreaCutGeometry(idToCut.GetObjectOfType<RfAreaInstance>(), cutters, pnt, rOverhang);
            }
        }

        /// <summary>
        /// Replaces the area's contours with the part that remains after the cut. Returns false
        /// without changing anything when the area is null or there are no cutters.
        /// </summary>
        public static bool SetAreaCutGeometry(RfAreaInstance rfArea, List<EntityGeometry> cutters, Point3d pnt, double rOverhang)
        {
            if (rfArea == null)
                return false;
            if (cutters == null || cutters.Count == 0)
                return false;

            var areaContours = rfArea.GetECSContours();
            BoundBlock bBox = areaContours.GetBoundBlock();
            List<Polyline3d> offsetedCutters = new List<Polyline3d>();
            foreach (var item in cutters)
            {
                // Each cutter is turned into a closed polyline, using the bounding box of the
                // area's contours; cutters for which this gives null are skipped.
                var closedPolyline = RfUtil.MakeClosedPolyline(item, bBox);
                if (closedPolyline == null)
                    continue;

                List<Polyline3d> cutterOffseted = null;
                // The offset sign depends on whether the pick point lies inside the closed cutter:
                // -rOverhang when it does, +rOverhang when it does not. If the offset fails, the
                // closed polyline itself is used.
                if (closedPolyline.IsIn(pnt, KmUtil.Tol))
                    cutterOffseted = closedPolyline.GetTrimmedOffset(-rOverhang);
                else
                    cutterOffseted = closedPolyline.GetTrimmedOffset(rOverhang);
                if (cutterOffseted != null)
                    offsetedCutters.AddRange(cutterOffseted);
                else
                    offsetedCutters.Add(closedPolyline);
            }

            var holedAreaCutter = new McHoledAreaCutter();
            ICollection<LocationLoops> cutContours = new List<LocationLoops>();
            // Xor-ing the cutters one by one into an empty collection merges them into holed
            // loops. A region covered by an even number of cutters ends up outside the result.
            foreach (Polyline3d cntr in offsetedCutters)
            {
                cutContours = holedAreaCutter.Xor(cutContours, cntr);
            }

            ICollection<LocationLoops> areasContours = new List<LocationLoops>();
            // The area's own contours go through the same Xor accumulation, so contours nested
            // inside others become holes of their outer loops.
            foreach (var item in areaContours)
            {
                areasContours = holedAreaCutter.Xor(areasContours, item);
            }

            var areasCut = new List<LocationLoops>();
            var areasIntersected = new List<LocationLoops>();
            // For each area loop, areasCut gets the area minus all cutters and areasIntersected
            // gets the area's overlap with each cutter loop, so the two lists split the area along
            // the cut.
            foreach (LocationLoops areaContour in areasContours)
            {
                areasCut.AddRange(CutHoledArea(areaContour, cutContours));
                areasIntersected.AddRange(IntersectHoledArea(areaContour, cutContours));
            }

            var resultContours = new List<Polyline3d>();

            bool isInCutArea = false;
            List<Polyline3d> tempList = new List<Polyline3d>();
            // If any cut piece contains the pick point, the loop breaks and none of the cut pieces
            // are kept, including those collected before it. If no piece contains the point, all
            // of them are kept.
            foreach (LocationLoops area in areasCut)
            {
                tempList.Add(area.External);
                tempList.AddRange(area.Internal);
                if (IsHoledAreaContainsPoint(area, pnt))
                {
                    isInCutArea = true;
                    break;
                }
            }
            if (!isInCutArea)
            {
                resultContours.AddRange(tempList);
            }

            bool isInUsedArea = false;
            List<Polyline3d> tempListUsedAreas = new List<Polyline3d>();
            // The same all-or-nothing rule applies to the intersected pieces. Picking inside the
            // cutters drops the overlap and keeps the remainder, and picking outside does the
            // reverse; if neither group contains the point, both are kept.
            foreach (LocationLoops intersectedArea in areasIntersected)
            {
                tempListUsedAreas.Add(intersectedArea.External);
                tempListUsedAreas.AddRange(intersectedArea.Internal);
                if (IsHoledAreaContainsPoint(intersectedArea, pnt))
                {
                    isInUsedArea = true;
                    break;
                }

            }
            if (!isInUsedArea)
            {
                resultContours.AddRange(tempListUsedAreas);
            }
            rfArea.SetContours(resultContours);
            return true;
        }

        /// <summary>
        /// Starts from the single area and subtracts each contour in turn; each Cut may split or
        /// remove pieces, so the result can hold several loops or none.
        /// </summary>
        private static ICollection<LocationLoops> CutHoledArea(LocationLoops item, ICollection<LocationLoops> contours)
        {
            var cutter = new McHoledAreaCutter();
            ICollection<LocationLoops> res = new List<LocationLoops>();
            res.Add(item);
            foreach (var cutcontour in contours)
            {
                res = cutter.Cut(res, cutcontour);
            }
            return res;
        }

        /// <summary>
        /// Intersects the area with each contour separately and collects every resulting piece.
        /// </summary>
        private static List<LocationLoops> IntersectHoledArea(LocationLoops area, ICollection<LocationLoops> areas)
        {
            var cutter = new McHoledAreaCutter();
            var res = new List<LocationLoops>();
            foreach (var item in areas)
            {
                res.AddRange(cutter.Intersect(area, item));
            }
            return res;
        }

        /// <summary>
        /// A point counts as inside only if it is inside the external loop and not inside any
        /// internal (hole) loop.
        /// </summary>
        private static bool IsHoledAreaContainsPoint(LocationLoops area, Point3d pnt)
        {
            if (!area.External.IsIn(pnt, KmUtil.Tol))
                return false;

            foreach (var item in area.Internal)
            {
                if (item.IsIn(pnt, KmUtil.Tol))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Обрезать арматуру
        /// </summary>
        /// <param name="bar">Обрезаемый стержень</param>
        /// <param name="contours">Список контуров для обрезки</param>
        /// <param name="barSegments">Полученные стержни в результате обрезки</param>
        /// <param name="ptControl">Контрольная точка, по которой определяется, в какой части обрезайлось</param>
        /// <param name="rOverhang">Толщина защитного слоя</param>
        /// <returns></returns>
        public static bool CutRfBar(RfBarInstance bar, 
            ICollection<EntityGeometry> contours, 
            Point3d ptControl, 
            out List<RfBarInstance> barSegments,
            double rOverhang)
        {
            // barSegments is created before any check, so callers always get a non-null list.
            barSegments = new List<RfBarInstance>();
            if (bar == null)
                return false;

            var barCurve = bar.GetResultShapeECSPolyline() as Curve3d;

            // When there is no interior crossing, including when the bar's shape is not a Curve3d,
            // the bar is kept whole only if it lies on the other side from the control point.
            // Returning false signals that no split took place.
            if (!SplitCurve(barCurve, contours, out var pieces))
            {
                if (!IsOnSameSide(ptControl, barCurve, contours))
                    barSegments.Add(bar);
                return false;
            }

            List<Curve3d> piecesAtTargetSide = new List<Curve3d>();
            // Pieces on the same side as the control point are discarded; the rest become new
            // bars.
            foreach (var piece in pieces)
            {
                if (!IsOnSameSide(ptControl, piece, contours))
                    piecesAtTargetSide.Add(piece);
            }

            List<Polyline3d> res = new List<Polyline3d>();
            foreach (var piece in piecesAtTargetSide)
            {
                // Pieces that are not already polylines are wrapped in a new Polyline3d so they
                // can be used as a base shape.
                var newPol = piece as Polyline3d;
                if (newPol == null)
                    newPol = new Polyline3d(piece);
                res.Add(newPol);
            }

            foreach (var item in res)
            {
                // Each kept piece becomes a clone of the original bar, so the bar's other settings
                // carry over to the new one.
                var newbar = bar.DbEntity.Clone(false);
                var newRfBar = newbar.Entity.Cast<RfBarInstance>();

                var startOverhang = 0.0;
                var endOverhang = 0.0;

                // A piece end that lies on a cutter gets the overhang as its anchor overhang, and
                // any other end gets 0. For example, with rOverhang 25, a piece whose first point
                // is on a contour and whose last point is the original bar end gets LeftAnker 25
                // and RightAnker 0.
                if (IsOnAnyGeometry(item.Points.FirstPoint, contours))
                    startOverhang = rOverhang;
                if (IsOnAnyGeometry(item.Points.LastPoint, contours))
                    endOverhang = rOverhang;

                newRfBar.LeftAnker.Overhang = startOverhang;
                newRfBar.RightAnker.Overhang = endOverhang;

                newRfBar.SetBaseShape(item);
                barSegments.Add(newRfBar);
            }
            return true;
        }

        /// <summary>
        /// Geometries that cannot be treated as curves are skipped; the first curve that passes
        /// through the point within KmUtil.Tol makes the result true.
        /// </summary>
        public static bool IsOnAnyGeometry(Point3d pnt, ICollection<EntityGeometry> geoms)
        {
            var tol = KmUtil.Tol;
            foreach (var geom in geoms)
            {
                var curve = geom.AsCurve();
                if (curve == null)
                    continue;
                if (curve.IsOn(pnt, tol))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Определить, находится ли арматура с той же стороны от обреза,
        /// что и контрольная точка
        /// </summary>
        /// <returns></returns>
        private static bool IsOnSameSide(Point3d ptControl, Curve3d curve, ICollection<EntityGeometry> geoms)
        {
            if (curve == null)
                return false;
            var param = curve.GetInterval();
            // The test point is the parameter midpoint of the curve, and a straight segment is
            // drawn from it to the control point.
            var ptOnCurve = curve.EvalPoint(param.Lower + param.Length * 0.5);
            LineSeg3d perpendicular = new LineSeg3d(ptControl, ptOnCurve);

            var tol = KmUtil.Tol;
            var perpendicularGeom = new EntityGeometry(perpendicular);
            List<Point3d> crossPoints = new List<Point3d>();
            List<Point3d> pnts = null;
            // Crossings that coincide within KmUtil.Equ tolerance are counted once. Each
            // geom.IntersectBy call refills pnts, and its points are only read when it reports an
            // intersection.
            foreach (var geom in geoms)
            {
                if (geom.IntersectBy(perpendicularGeom, ref pnts, tol))
                {
                    foreach (var ptCross in pnts)
                    {
                        //Избавиться от совпадающих точек
                        if (!crossPoints.Any(pt => KmUtil.Equ(pt, ptCross)))
                            crossPoints.Add(ptCross);
                    }
                }
            }

            // This is a parity test: an even number of crossings means no net change of side. For
            // example, a control point inside a closed contour and a piece outside it give one
            // crossing, which is odd, so the result is false and the piece is kept by CutRfBar. A
            // null curve also gives false.
            if (crossPoints.Count % 2 == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Разбить кривую на части
        /// </summary>
        /// <param name="curve">Разбиваемая кривая</param>
        /// <param name="cutters">Линии, по которым разбиваем кривую</param>
        /// <param name="pieces">Список кусков полученной кривой</param>
        public static bool SplitCurve(Curve3d curve, ICollection<EntityGeometry> cutters, out List<Curve3d> pieces)
        {
            Point3d ptStart = default, ptEnd = default;

            pieces = new List<Curve3d>();
            if (curve == null)
                return false;

            var tol = KmUtil.Tol;
            var curveGeom = new EntityGeometry(curve);
            List<Point3d> crossPoints = new List<Point3d>();
            List<Point3d> pnts = null;

            // Crossing points from all cutters are gathered and duplicates within tolerance are
            // dropped.
            foreach (var geom in cutters)
            {
                if (geom.IntersectBy(curveGeom, ref pnts, tol))
                {
                    foreach (var ptCross in pnts)
                    {
                        //Избавиться от совпадающих точек
                        if (!crossPoints.Any(pt => KmUtil.Equ(pt, ptCross)))
                            crossPoints.Add(ptCross);
                    }
                }
            }

            curve.HasStartPoint(ref ptStart);
            curve.HasEndPoint(ref ptEnd);

            // Crossings at the curve's own ends are discarded. Without this, a piece produced by a
            // split would keep finding the split point at its end and the recursion would never
            // stop.
            crossPoints.RemoveAll(pt => KmUtil.Equ(pt, ptStart));
            crossPoints.RemoveAll(pt => KmUtil.Equ(pt, ptEnd));

            // With no interior crossing the method returns false and leaves pieces empty; callers
            // then use the original curve.
            if (crossPoints.Count == 0)
                return false;

            // Splits at the first crossing and recurses into both halves until no half has an
            // interior crossing. For example, a segment crossed at interior points A and B first
            // splits at A; the half that contains B splits again, giving three pieces in total.
            var param = curve.ParamOf(crossPoints[0], tol);
            var newCurves = new Curve3d[2];
            curve.GetSplitCurves(param, out newCurves[0], out newCurves[1]);
            foreach (var piece in newCurves)
            {
                if (SplitCurve(piece, cutters, out var splittedPieces) == false)
                    pieces.Add(piece);
                else
                    pieces.AddRange(splittedPieces);
            }
            return true;
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // The returned collection comes from the companion properties object and holds its
            // single overhang entry.
            exclusive = true;
            return m_dynamicProperties.GetProperties();
        }


        public McDynamicProperty GetProperty(string name)
        {
            return m_dynamicProperties.GetProperty(name);
        }

        public void WriteToRegister(RegStorage rs)
        {
            if (rs == null)
                return;
            try
            {
                // Stored under the key "m_rBarsOverhang", which ReadFromRegister reads back;
                // exceptions are only written to debug output, so a failed save does not stop the
                // command.
                rs["m_rBarsOverhang"] = m_rBarsOverhang;
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }
        public void ReadFromRegister(RegStorage rs)
        {
            if (rs == null)
                return;
            try
            {
                // A missing entry reads as 0, and the value goes through SetBarsOverhang like any
                // user edit.
                SetBarsOverhang(rs.GetDoubleOrDefault("m_rBarsOverhang", 0));
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

    }

    /// <summary>
    /// Holds the command's dynamic properties in insertion order, keyed by property name; currently
    /// only "BarOverhang".
    /// </summary>
    public class RfCutGridCommandProperties
    {
        private readonly RfCutGridCommand m_owner;

        public readonly RfDoubleProperty m_barOverhangPropetry;


        private readonly OrderedDictionary<string, McDynamicProperty>
            m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

        public RfCutGridCommandProperties(RfCutGridCommand owner)
        {
            m_owner = owner;
            // The getter reads owner.BarsOverhang and the setter is owner.SetBarsOverhang, so
            // edits in the inspector change the command instance directly.
            m_barOverhangPropetry = new RfDoubleProperty("BarOverhang", Strings.Rf_OverhangOfBars, "",
                    () => owner.BarsOverhang,
                    owner.SetBarsOverhang);
            
            m_dicDynamicProperties.Add(m_barOverhangPropetry.Name, m_barOverhangPropetry);

        }

        internal ICollection<McDynamicProperty> GetProperties()
        {
            // ToArray returns a copy of the values, so callers cannot change the dictionary
            // through the returned collection.
            return m_dicDynamicProperties.Values.ToArray();
        }

        internal McDynamicProperty GetProperty(string name)
        {
            // Returns null for an unknown name instead of throwing.
            if (!m_dicDynamicProperties.TryGetValue(name, out var res))
                return null;
            return res;
        }
    }

}
