/*
 * Implements interactive chamfering of one vertex of a plate's outer contour, cutting the plate by
 * a closed contour, reading and setting the plate's standard from the parametric cache, and
 * building its dynamic property list. CreateChamfer moves the external loop through the ECS matrix
 * and the align offset, lets the user pick a vertex, then runs a distance-input loop. In that loop
 * ChamferOfssetHandler measures the leg lengths and DrawCamferSize previews them, both through the
 * shared transient graphics in m_TG. Afterwards the transforms are undone in reverse order and
 * Loops_xy is rebuilt with cloned holes. Cut applies the inverse matrix, runs McHoledAreaCutter,
 * and restores loop orientation and offset before storing the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Documents;
using Pelvira;
using Multicad.ApplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Runtime;
using Pelvira.Runtime.Undo;
using Pelvira.Services;
using Pelvira.Symbols;
using Multicad.TopologyBase;


namespace McKM
{
    public partial class KmPlateInstance
    {
        /// <summary>
        /// Returns true only after a chamfer is built and Loops_xy is replaced. It returns false on
        /// cancel at either prompt, when the picked vertex lacks a segment on both sides, or when
        /// MakeChamferAtVertex fails.
        /// </summary>
        public bool CreateChamfer()
        {
            Matrix3d tfm;     //локальная СК пластины
            // m_TG is shared with DrawCamferSize, which also creates it lazily, so markers from an
            // earlier run are hidden rather than leaked.
            if (m_TG == null)
                m_TG = new McTransientGraphics();
            else
                m_TG.HideAll();

            // Only the external loop is chamfered; holes are cloned unchanged when the new loops
            // are built.
            var outerContour = Loops_xy;
            Polyline3d platePl = outerContour.External;

            Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();
            jig.For3d = true;



            // The contour is moved through the ECS matrix so that picked points and the contour
            // share one frame. The inverse is applied near the end, after the offset is removed,
            // which reverses the order of the steps.
            GetECS(out tfm);
            platePl = platePl.TransformBy(tfm) as Polyline3d;

            // The align offset is applied after the ECS transform, so it has to be undone before
            // the inverse matrix.
            Vector3d offsetVector = GetAlignOffset();
            if (! offsetVector.IsZeroLength())
            {
                var displacement = Matrix3d.Displacement(offsetVector);
                platePl = platePl.TransformBy(displacement) as Polyline3d;
            }

            int idxVertex = 0;
            Color hlClr = McParamManager.GetColorParam(4/* highlight*/);
            hlClr = Color.Cyan;

            //вычисляем ближайший узел 
            Point3d nearestVertexPoint = Point3d.Origin;
            // On each mouse move the nearest vertex is found again and a 9.6-size square marker is
            // drawn there. The closure writes nearestVertexPoint and idxVertex, so the accepted
            // vertex is the last highlighted one and not a recomputation from the returned point.
            jig.MouseMove = (_em, args) =>
            {
                m_TG.HideAll();
                nearestVertexPoint = this.GetNearestPointOfPlineVertex(platePl, args.Point, out idxVertex);
                var blip = this.SquareGeom(nearestVertexPoint, 9.6, tfm, hlClr, true, true);
                m_TG.Show(blip);
            };
            var res = jig.GetPoint(McKM.Resources.Strings.SelectVertex);
            if (res.Result != InputResult.ResultCode.Ok)
            {
                m_TG.HideAll();
                return false;
            }

            // curve1 is the segment ending at the vertex (incoming) and curve2 the one starting
            // there (outgoing). Either way curve1.EndPoint and curve2.StartPoint are the vertex
            // itself.
            Curve3d curve1 = null, curve2 = null;
            foreach (var seg in platePl.Segments)
            {
                if (KmUtil.Equ(seg.StartPoint, nearestVertexPoint))
                    curve2 = seg;
                if (KmUtil.Equ(seg.EndPoint, nearestVertexPoint))
                    curve1 = seg;
            }
            // A vertex with a segment on only one side, such as the end of an open contour, cannot
            // take a chamfer.
            if (curve1 == null || curve2 == null)
                return false;

            //создаем команды для запроса размера фаски в симметричном и асимметричном варианте
            var cmdBuilder = jig.BuildCommand();
            cmdBuilder.Reset();
            cmdBuilder.Add(1, Resources.Strings.SymmetricalChamfer, "S");
            cmdBuilder.Add(2, Resources.Strings.NotSymmetrical, "N");
            cmdBuilder.State(-1, 1);
            cmdBuilder.Complete();
                
            // The loop recomputes bIsSymmetrical from this value on every pass, and the mouse
            // handler captures the variable, so a mode change is seen there as well.
            var iResComChamferType= 1;
            bool bIsSymmetrical = iResComChamferType == 1 ? true : false; //true - создавать симметричную фаску
            // -1 means not yet set. In the symmetric branch a value of zero or less on both legs
            // makes the typed distance be used instead.
            double dDist1 = -1, dDist2 = -1; //Расстояния для фаски на каждом катете (меняются при перемещении)
            int iNumCurve = -1;
            bool bFirstDistCalculated = false; //Было рассчитано расстояние на первом катете
            bool bSecondDistCalculated = false; //Было рассчитано расстояние на втором катете
            // Replaces the vertex-pick handler. Only an accepted point goes to
            // ChamferOfssetHandler, which records the nearest leg (1 or 2) in iNumCurve. Otherwise
            // any distance not yet fixed is reset to -1, so a merely hovered value is not kept.
            jig.MouseMove = (_em, args) =>
            {
                if (args.Accept) //При нажатии окончания задания расстояния, в переменной point будет находиться конечная точка ([value]), полученная в GetDistance
                    iNumCurve = ChamferOfssetHandler(args.Point, curve1, curve2, bIsSymmetrical, ref dDist1, ref dDist2, ref bFirstDistCalculated, ref bSecondDistCalculated);
                else
                {
                    if (!bFirstDistCalculated)
                        dDist1 = -1;
                    if (!bSecondDistCalculated)
                        dDist2 = -1;
                }                     
            };

            var sPromptStr = Resources.Strings.SetOffset;
            while (true)
            {
                bIsSymmetrical = iResComChamferType == 1 ? true : false;
                // In asymmetric mode, once one leg has been fixed, the prompt asks for the next
                // offset.
                if (!bIsSymmetrical && (bFirstDistCalculated | bSecondDistCalculated))
                {
                    sPromptStr = Resources.Strings.SetFollowingOffset;
                }

                // The distance is measured from the chosen vertex, which is curve1.EndPoint.
                res = jig.GetDistance(sPromptStr, curve1.EndPoint);
 
                // A mode change clears both flags, so both legs have to be entered again under the
                // new mode.
                if (res.Result == InputResult.ResultCode.ChangeCommand) //Если нажали команду смена режима
                {
                    iResComChamferType = jig.GetCommand().CommandID;
                    cmdBuilder.State(-1, iResComChamferType);
                    cmdBuilder.Complete();
                    bSecondDistCalculated = false;
                    bFirstDistCalculated = false;
                    continue;
                }

                if (res.Result == InputResult.ResultCode.Ok) //Задано расстояние
                {
                    if (bIsSymmetrical)
                    {
                        //Фаска уже была задана и необходимо применить ее как симметричную
                        double dChamferDist = dDist1;
                        // Example: the user types 15 before any accepted point, so both distances
                        // are -1 and the chamfer is 15. If an accepted point had set dDist1 to 12,
                        // then 12 is used and the typed value is ignored.
                        if (Pelvira.Util.FLE(dDist1, 0, KmUtil.dTol) && Pelvira.Util.FLE(dDist2, 0, KmUtil.dTol)) 
                            dChamferDist = res.Value;

                        //Временная геометрия нужна только на время команды
                        m_TG.HideAll();
                        // On failure only the local copy platePl has changed; Loops_xy is left as
                        // it was.
                        if (!platePl.Vertices.MakeChamferAtVertex(idxVertex, dChamferDist))
                            return false;
                        break;
                    }
                    else //Вызван из команды установки фаски в ассиметричном варианте
                    {
                        // iNumCurve is the leg nearest the last accepted point, and a typed value
                        // fills that leg only if the mouse gave none. Example: accept near leg 1
                        // (dDist1 fixed), then near leg 2 (dDist2 fixed), then chamfer with both.
                        // While iNumCurve is still -1 neither flag is set and the prompt repeats.
                        if (iNumCurve == 1)
                        {
                            if (Pelvira.Util.FLE(dDist1, 0, KmUtil.dTol) && !bFirstDistCalculated) //Если начали задавать фаску не через команду установки фаски
                                dDist1 = res.Value;
                            bFirstDistCalculated = true;
                        }
                        if (iNumCurve == 2)
                        {
                            if (Pelvira.Util.FLE(dDist2, 0, KmUtil.dTol) && !bSecondDistCalculated)
                                dDist2 = res.Value;
                            bSecondDistCalculated = true;
                        }
                        if (bFirstDistCalculated & bSecondDistCalculated)
                        {
                            if (platePl.Vertices.MakeChamferAtVertex(idxVertex, dDist1, dDist2))
                                break;
                            return false;
                        }
                    }
                }
                else // Были нажаты Esc | RightBtn
                {
                    // After a cancel m_TG is dropped; the next chamfer or preview creates a new
                    // one.
                    m_TG.HideAll();
                    m_TG = null;
                    return false;
                }
            }

            // Undoes the align offset first, then the ECS matrix, the exact reverse of the steps
            // applied before picking.
            if (!offsetVector.IsZeroLength())
            {
                var dispBegin = Matrix3d.Displacement(-offsetVector);
                platePl = platePl.TransformBy(dispBegin) as Polyline3d;
            }
            
            var invLoc = tfm.Inverse();
            platePl = platePl.TransformBy(invLoc) as Polyline3d;

            List<Pelvira.Geometry.Polyline3d> holes = new List<Polyline3d>();
            // Holes are cloned so the new LocationLoops does not share polyline instances with
            // m_listPolyIntHoles_xy.
            foreach (var hole in m_listPolyIntHoles_xy)
                holes.Add(hole.Clone() as Polyline3d);

            var outContur = new Pelvira.Symbols.LocationLoops(platePl, holes);

            // Assigning Loops_xy is the only step that changes the plate; everything before it
            // works on copies.
            Loops_xy = outContur;
            m_TG.HideAll();

            return true;
        }

        /// <summary>
        /// Вычисляет установленные расстояния для фаски, фиксирует их и выделяет катет и размер графически
        /// </summary>
        /// <param name="pnt">Точка, определяющая расстояние</param>
        /// <param name="curve1">Первый катет</param>
        /// <param name="curve2">Второй катет</param>
        /// <param name="bIsSymmetrical">Установлен ли симметричный режим создания фаски</param>
        /// <param name="dDist1">Ссылка на расстояния для первого катета</param>
        /// <param name="dDist2">Ссылка на расстояния для второго катета</param>
        /// <param name="bFirstDistCalculated">Ссылка на флаг расчета первого расстояния</param>
        /// <param name="bSecondDistCalculated">Ссылка на флаг расчета второго расстояния</param>
        /// <returns>Номер выбранного катета</returns>
        private int ChamferOfssetHandler(Point3d pnt, Curve3d curve1, Curve3d curve2, bool bIsSymmetrical, ref double dDist1, ref double dDist2, ref bool bFirstDistCalculated, ref bool bSecondDistCalculated)
        {
            // The two legs are put into one polyline so that GetNearestSegment returns index 0 for
            // curve1 and 1 for curve2. The cursor is first projected onto the plate plane.
            Polyline3d plEnds = new Polyline3d(curve1);
            plEnds.Segments.AddCurve(curve2);

            Point3d pntProj;
            this.GetPointOnPlatePlane(pnt, out pntProj);
            Curve3d nearestSegment;
            int idx = plEnds.Segments.GetNearestSegment(out nearestSegment, pntProj, KmUtil.Tol); //Первый катет либо второй
            Point3d pClosest = nearestSegment.ClosestPointTo(pntProj, KmUtil.Tol);
            // The distance is measured from the vertex along the nearest leg, using
            // curve1.EndPoint or curve2.StartPoint, both of which are the vertex. A fixed distance
            // is never overwritten.
            if (idx == 0)
            {
                if (!bFirstDistCalculated)
                    dDist1 = pClosest.DistanceTo(curve1.EndPoint);
                if (!bIsSymmetrical)
                {
                    // In asymmetric mode a leg with no value yet is previewed as 0, so only the
                    // measured side is shown.
                    if (!bSecondDistCalculated)
                        dDist2 = 0;
                }
                else
                {
                    // Symmetric mode clamps to the other leg's length. Example: curve2 is 30 long
                    // and the cursor gives 40 on curve1, so dDist1 = 40 and dDist2 = 40. Since 30
                    // < 40, both become 30.
                    dDist2 = dDist1;
                    //Проверка что длина второго катета не будет меньше фаски
                    double dCatetLength = curve2.StartPoint.DistanceTo(curve2.EndPoint);
                    if (Pelvira.Util.FLT(dCatetLength, dDist2, KmUtil.dTol))
                        dDist2 = dDist1 = dCatetLength;
                }
                DrawCamferSize(curve1.EndPoint, curve1, curve2, dDist1, dDist2, true);
            }
            else if (idx == 1)
            {
                if (!bSecondDistCalculated)
                    dDist2 = pClosest.DistanceTo(curve2.StartPoint);
                if (!bIsSymmetrical)
                {
                    if (!bFirstDistCalculated)
                        dDist1 = 0;
                }
                else
                {
                    dDist1 = dDist2;
                    //Проверка что длина первого катета не будет меньше фаски
                    double dCatetLength = curve1.StartPoint.DistanceTo(curve1.EndPoint);
                    if (Pelvira.Util.FLT(dCatetLength, dDist1, KmUtil.dTol))
                        dDist1 = dDist2 = dCatetLength;
                }
                DrawCamferSize(curve1.EndPoint, curve1, curve2, dDist1, dDist2, false);
            }
            
            // Returns 1 or 2 for the legs; any other index from GetNearestSegment gives no preview
            // and is returned shifted by one.
            return idx + 1;
        }

        /// <summary>
        /// Наглядность для вычисления фаски: отображает размер выделенного катета в его середине
        /// и линию фаски между точками на катетах (тип линии 4)
        /// </summary>
        /// <param name="vertexPnt">Точка вершины, в которой устанавливается фаска</param>
        /// <param name="firstSeg">Первый катет</param>
        /// <param name="secondSeg">Второй катет</param>
        /// <param name="dDist1">Размер фаски для первого катета</param>
        /// <param name="dDist2">Размер фаски для второго катета</param>
        /// <param name="bIsFirstCurveSelected">Какой катет выделен</param>
        private void DrawCamferSize(Point3d vertexPnt, Curve3d firstSeg, Curve3d secondSeg, double dDist1, double dDist2, bool bIsFirstCurveSelected)
        {
            if (firstSeg == null || secondSeg == null)
                return;
            if (m_TG == null)
                m_TG = new McTransientGraphics();

            // Each leg's direction is scaled to its distance. Subtracting along curve1 moves back
            // from the vertex and adding along curve2 moves forward. Example: curve1 runs from
            // (0,0) to (100,0), the vertex is (100,0) and dDist1 = 10, so fPerpSegPnt = (90,0).
            Vector3d segVec = firstSeg.EndPoint - firstSeg.StartPoint;
            segVec = segVec.GetNormal(KmUtil.Tol) * dDist1;
            Vector3d segVec2 = secondSeg.EndPoint - secondSeg.StartPoint;
            segVec2 = segVec2.GetNormal(KmUtil.Tol) * dDist2;
            Point3d fPerpSegPnt = vertexPnt - segVec;
            Point3d sPerpSegPnt = vertexPnt + segVec2;

            // The label sits at the midpoint of the chamfer part of the selected leg.
            Vector3d middlePerpSegVec = bIsFirstCurveSelected ? -segVec : segVec2;
            // The text height is 10 pixels converted to world size at the vertex, so the label
            // keeps its size on screen at any zoom.
            double dPixelSizeWorld = KmUtil.getPixelSizeAtPoint(McObjectId.Null, vertexPnt);
            Point3d middlePoint = vertexPnt + middlePerpSegVec / 2;

            m_TG.HideAll();
            TextGeom txt = new TextGeom();
            // The label shows the selected leg's distance rounded to two decimals.
            txt.Text = Math.Round(bIsFirstCurveSelected ? dDist1 : dDist2, 2).ToString();
            txt.Origin = middlePoint;
            txt.Height = 10 * dPixelSizeWorld;
            txt.HorizAlign = HorizTextAlign.Center;
            txt.MaskBackground = true;
            txt.AlignedToCamera = true;
            m_TG.Show(txt);

            // The chamfer line is drawn between the two points on the legs, in line type 4 and
            // black.
            var perpLine = new EntityGeometry(new LineSeg3d(fPerpSegPnt, sPerpSegPnt));
            perpLine.LineType = 4;
            perpLine.Color = Color.Black;
            m_TG.Show(perpLine);
        }

        /// <summary>
        /// Scans every vertex and measures from the cursor's projection onto the plate plane, not
        /// from the cursor itself. Indices in idxNotSuitable are skipped. The comparison is strict
        /// with tolerance, so on a tie the earlier vertex wins. If no vertex is accepted, the
        /// default vertex point is returned with idx 0.
        /// </summary>
        private Point3d GetNearestPointOfPlineVertex(Polyline3d pline, Point3d point, out int idx, List<int> idxNotSuitable = null)
        {
            idx = 0;

            Point3d pntSearchPlate; //Проекция точки на пластину
            this.GetPointOnPlatePlane(point, out pntSearchPlate);

            // Sentinel larger than any real distance, so the first eligible vertex always replaces
            // it.
            double minRange = 1e+100;
            Pline3dVertex vertex = new Pline3dVertex();
            for (int i = 0; i < pline.Vertices.Count; i++)
            {
                var curVertex = pline.Vertices[i];
                var range = pntSearchPlate.DistanceTo(curVertex.Point);
                if (Pelvira.Util.FLT(range, minRange, KmUtil.dTol))
                {
                    if (idxNotSuitable != null)
                    {
                        if (idxNotSuitable.Contains(i))
                            continue;
                    }
                    vertex = curVertex;
                    idx = i;
                    minRange = range;
                }
            }

            Point3d vertPnt = vertex.Point;

            Curve3d nearestSegment;
            int idxSeg = pline.Segments.GetNearestSegment(out nearestSegment, pntSearchPlate, KmUtil.Tol);

            return vertPnt;
        }

        public List<Polyline3d> GetArea()
        {
            // Only the external contour is returned; holes are not part of the area list.
            return new List<Polyline3d>() { m_polyExternalContour_xy };
        }

        public List<McObjectId> GetInsideObjects()
        {
            // Returns null, not an empty list, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Обрезает пластину, полученную в локальной системе координат, полученным контуром. В случае успешной обрезки возвращает true
        /// </summary>
        /// <param name="contour">Контур, в локальной СК пластины.</param>
        /// <param name="bInside">если Истина, то в область контура, если Ложь - из области</param>
        public bool Cut(Polyline3d contour, bool bInside)
        {
            // Needs a closed contour with at least two points; anything else returns false with no
            // change.
            if (null == contour || contour.Points.Count < 2 || !contour.IsClosed())
                return false;

            Matrix3d localCSpl;
            GetECS(out localCSpl);
            Matrix3d localCSpl2glob = localCSpl.Inverse();
            // The contour is cloned, so the caller's polyline is never moved by the inverse matrix
            // or the offset.
            var contourCloned = contour.Clone() as Polyline3d;
            if (null == contourCloned)
                return false;
            contourCloned.TransformBy(localCSpl2glob);

            Vector3d offsetVector = GetAlignOffset();
            if (!offsetVector.IsZeroLength())
                contourCloned.TransformBy(Matrix3d.Displacement(-offsetVector));

            List<LocationLoops> loops = new List<LocationLoops>();
            loops.Add(GetLoopForCurrentView());
            Vector3d normal = new Vector3d();
            // The orientation of the current external loop is recorded so that the result can be
            // reversed to match it.
            bool IsAreaClockWise = loops[0].External.IsClockWise(ref normal);

            var pCutter = new Pelvira.Services.McHoledAreaCutter();
            IEnumerable<LocationLoops> resultLoops = null;
            // bInside picks Cut, otherwise Intersect, on the loops for the current view.
            if (bInside)
                resultLoops = pCutter.Cut(loops, contourCloned);
            else
                resultLoops = pCutter.Intersect(loops, contourCloned);

            /*Бывает, что CutAreaByPline не сработал, а CutAreaByInvPline или CutAreaByPlines сработал и вернул пустой список.
             * Вот на случай такой ерунды список должен быть проверен на сформированность.
             * */
            if (resultLoops == null || resultLoops.Count() == 0)
                return false;

            // TryModify is called only after a non-empty result exists, so a failed cut never
            // opens the object for change.
            if (!TryModify())
                return false;

            // Only the first resulting loop set is kept; any further pieces the cutter returns are
            // dropped.
            LocationLoops outC = resultLoops.First();
            if (outC.External.IsClockWise(ref normal) != IsAreaClockWise)
                outC.External.ReverseParam();

            // The offset removed from the contour is added back to the external loop and to every
            // hole of the result.
            if (!offsetVector.IsZeroLength())
            {
                var displacement = Matrix3d.Displacement(offsetVector);
                outC.External.TransformBy(displacement);
                foreach (var hole in outC.Internal)
                    hole.TransformBy(displacement);
            }

            // Curved plates store the result through SetLoopsForCurvedPlate; other plates assign
            // Loops_xy directly.
            if (m_contourType == KmContourType.Curved)
                SetLoopsForCurvedPlate(outC);
            else
                Loops_xy = outC;

            return true;
        }

        /// <summary>
        /// Функция возвращает имя сортамента, если не найдено, то возвращает пустую строку
        /// </summary>
        public string GetStdStandard()
        {
            // The standard is looked up by m_uidStdPart in the cache for TechFilterIndex only.
            var symAssCache = KmMain.ParametricCache.GetElements4Section(TechFilterIndex);
            //Поиск по стандартному изделию только здесь в кэше, но не в UI
            KmDbElementInfo foundInfo = null;
            symAssCache.TryGetValue(m_uidStdPart, out foundInfo);

            //Вернется пустая строка, если ничего не подойдет
            if (foundInfo == null)
                return "";

            return foundInfo.Description;
        }

        /// <summary>
        /// Установить сортамент у пластины. Возвращает true, если сортамент установлен, или false, если установить не удалось
        /// </summary>
        public bool SetStdStandard(string NewStandard, bool bUpdateAllInstances)
        {
            if (null == NewStandard)
                return false;

            var symAssCache = KmMain.ParametricCache.GetElements4Section(TechFilterIndex); //получаем кэш по сечениям стали
            // The first cache entry whose description matches exactly is used; if none matches,
            // false is returned.
            foreach (var el in symAssCache)
            {
                var sStandardInCache = el.Value.Description;
                if (sStandardInCache == NewStandard)
                {
                    string sDesignation = "";
                    // The designation row is chosen only for an initialized plate; otherwise
                    // Initialize gets an empty designation.
                    if (IsInitialized())
                    {
                        List<string> valuesOfThickness = KmMain.ParametricCache.GetElementParamValuesList(el.Key, "t"/*"толщина"*/, McParametricCache.ListMode.Total_NoSort);
                        List<string> valuesOfWidth = KmMain.ParametricCache.GetElementParamValuesList(el.Key, "B"/*"ширина"*/, McParametricCache.ListMode.Total_NoSort);
                        List<string> valuesOfDesignation = KmMain.ParametricCache.GetElementParamValuesList(el.Key, "Designation", McParametricCache.ListMode.Total_NoSort);

                        if (valuesOfThickness == null || valuesOfWidth == null || valuesOfDesignation == null)
                        {
                            KmUtil.DbgErrMsg("Не удалось получить списки обязательных параметров пластины");
                            return false;
                        }

                        //Списки обязательных параметров (их количество строк должно совпадать)
                        if (valuesOfThickness.Count != valuesOfWidth.Count || valuesOfThickness.Count != valuesOfDesignation.Count)
                        {
                            KmUtil.DbgErrMsg("Размер списков не совпадает!");
                            return false;
                        }

                        int i = 0;
                        int indThicknessToUse = -1;
                        double deltaThickness = 1e+308;
                        double thicknessValue = -1;
                        double deltaElementThickness = 0;

                        //cначала найти indThicknessToUse - ближайшее значение по толщине
                        for (i = 0; i < valuesOfThickness.Count; i++)
                        {
                            double valuesOfThicknessValue = Pelvira.Util.ToDoubleEx(valuesOfThickness[i]);
                            if (Pelvira.Util.FEQ(valuesOfThicknessValue, m_rThickness))
                            {
                                indThicknessToUse = i;
                                thicknessValue = valuesOfThicknessValue;
                                break;
                            }
                            deltaElementThickness = Math.Abs(valuesOfThicknessValue - m_rThickness);
                            if (Pelvira.Util.FLT(deltaElementThickness, deltaThickness))
                            {
                                deltaThickness = deltaElementThickness;
                                thicknessValue = valuesOfThicknessValue;
                                indThicknessToUse = i;
                            }
                        }

                        //Затем найти ближайшее значение по ширине, чтобы сечение было максимально "похоже" на пластину
                        double deltaWidth = 1e+308;
                        int indWidthToUse = indThicknessToUse;
                        
                        // From that row on, only rows with the same thickness are compared by
                        // Width. Continuing the example with widths [100,100,120,100] and Width
                        // 115, row 1 gives delta 15 and row 2 gives delta 5; row 3 is skipped, so
                        // row 2 is used. For empty lists indWidthToUse stays -1 and the
                        // designation stays empty.
                        for (i = Math.Max(indThicknessToUse, 0); i < valuesOfWidth.Count; ++i)
                        {
                            if (Pelvira.Util.FNE(Pelvira.Util.ToDoubleEx(valuesOfThickness[i]), thicknessValue))
                                continue;
                            double valuesOfWidthTarget = Width;

                            double valuesOfWidthSource = Pelvira.Util.ToDoubleEx(valuesOfWidth[i]);
                            if (Pelvira.Util.FEQ(valuesOfWidthSource, valuesOfWidthTarget))
                            {
                                indWidthToUse = i;
                                break;
                            }
                            deltaElementThickness = Math.Abs(valuesOfWidthSource - valuesOfWidthTarget);
                            if (Pelvira.Util.FLT(deltaElementThickness, deltaWidth))
                            {
                                deltaWidth = deltaElementThickness;
                                indWidthToUse = i;
                            }
                        }
                        if (indWidthToUse > -1)
                        {
                            sDesignation = valuesOfDesignation[indWidthToUse];
                        }
                    }
                    // The change flag is set before Initialize; UpdateAllInstances runs only when
                    // Initialize succeeds.
                    this.DbEntity.AddChangesFlags(256u);

                    if (!Initialize(el.Key, sDesignation, true))
                        return false;
                                        
                    if (bUpdateAllInstances)
                        UpdateAllInstances();

                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Marks the named properties read-only; all other properties keep their state.
        /// </summary>
        private void SettingPropsFor2dProjection(List<McDynamicProperty> listProps)
        {
            var arrReadOnlyProps = new List<string>() {"plateStdStandard", "plDes", "plateMaterial", "plateMStandard","plateLength", "plateWidth", "plateThickness", "plateArea", "plateView", "plateCntTyp",
                                                "objInsAlignType", "prtMainCentralAxes", "prtpos", "plateMass", "unitsMeas", "allProfilesArea"};
            foreach (var itemProp in listProps)
            {
                if (arrReadOnlyProps.Contains(itemProp.Name))
                    ((itemProp as KmProp)!).SetReadOnly(1);
            }
        }

        public override void Invalidate()
        {
            // The 3D cache is cleared before the base invalidation so no stale geometry is reused.
            m_3dImpl.Clear();
            base.Invalidate();
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // An empty list, not null, is returned when the project is not ready.
            exclusive = true;
            String[] props = PublicPropertySystemNames;

            var result = new List<McDynamicProperty>();

            bool prjOk = IsProjectOk;
            if (!prjOk)
            {
                return result;
            }

            foreach (var Ps in props)
            {
                // Names for which _GetProperty returns null are skipped.
                var tt = _GetProperty(Ps);
                if (tt != null)
                    result.Add(tt);
            }

            if (m_3dCuttingService != null)
                m_3dCuttingService.GetProperties(result);

            // The read-only pass runs last, so it also covers properties added by the cutting
            // service whose names are in the list.
            if (Is2dExactProjection)
                SettingPropsFor2dProjection(result);

            return result;
        }

        public McDynamicProperty GetProperty(String name)
        {
            // Gives null for any name while the project is not ready.
            if (!IsProjectOk)
                return null;

            return _GetProperty(name);
        }

    }
}
