/*
 * Builds the drawable form of a plate instance and feeds it to a GeometryBuilder. It also answers
 * the host's reactor, update, dependency and context-menu calls. OnDraw picks one of three paths:
 * in 3d it only colours the solid body; in exact-projection mode it draws geometry that the host
 * view projects from the 3d model; otherwise it calls MakePlateGeometry, which takes curved plates
 * through GetCurvedPlateGeometry and GetStartEndLinesForCurvedPlate. MakePlateGeometry and
 * OnDrawExactProjection also refill the shared Contours and SelfContours lists, which OnDraw
 * empties first. OnUpdate rebuilds the rectangular contour and the solid body when their flags are
 * set, and then clears m_bGeomChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Services;
using Pelvira.Mc3D;
using Pelvira.Constants;
using System.Linq;
using static McKM.KmPlate;
using McKM.Resources;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using static McKM.KmObject;
using Pelvira;

namespace McKM
{
    /// <summary>
    /// Представляет экземпляр заливки, вырезов и отверстий.
    /// </summary>
    public partial class KmPlateInstance : McOverlappedBase,
        Pelvira.Mc3D.I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst,
        IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        // Получить список исходных плиний по которым построен контур
        private List<Polyline3d> GetBasePolyInZeroCoords(List<Polyline3d> basePlines, out BoundBlock srcBound)
        {
            // Moves the given polylines so the base point of the curved plate's bound lands at the
            // origin, and returns them along with that bound.
            List<Polyline3d> result = new List<Polyline3d>();
            List<EntityGeometry> baseGeoms = new List<EntityGeometry>();
            foreach (var pline in basePlines)
            {
                baseGeoms.Add(new EntityGeometry(pline));
            }
            srcBound = KmUtil.GetOrthoBounds(baseGeoms, true);
            // The bound given back to the caller and used for the shift is the one from
            // GetBoundsCurvedPlate, which is the bound of the plate itself.
            srcBound = GetBoundsCurvedPlate();
            double dx = 0, dy = 0;

            // A coordinate within KmUtil.Equ tolerance of zero is not shifted. For example, a base
            // point (250, 0.0000001) gives dx = 250 and dy = 0, so the displacement is (-250, 0,
            // 0).
            if (!KmUtil.Equ(srcBound.BasePoint.X, 0))
            {
                dx = srcBound.BasePoint.X;
            }
            if (!KmUtil.Equ(srcBound.BasePoint.Y, 0))
            {
                dy = srcBound.BasePoint.Y;
            }
            Vector3d deltaX = (-Vector3d.XAxis) * dx;
            Vector3d deltaY = (-Vector3d.YAxis) * dy;

            Matrix3d mat = Matrix3d.Displacement(deltaX + deltaY);
            // Each entry of the caller's list is replaced by its transformed copy, so the caller's
            // list and the returned list hold the same moved polylines.
            for (int i = 0; i < basePlines.Count; i++)
            {
                basePlines[i] = basePlines[i].TransformBy(mat) as Polyline3d;
                result.Add(basePlines[i]);
            }
            return result;
        }

        /// <summary>
        /// Учитываем — при создании надо поворачивать для правого вида.
        /// 
        /// Итог: в сторону уходящих линий уходят большие части. 
        /// Наоборот короткие.
        /// 
        /// Не делал enum на правый и левый вид. Надо только смотреть на при создании 
        /// мировые координаты осей.
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        private List<EntityGeometry> GetStartEndLinesForCurvedPlate(Polyline3d sidePline, OrientationType viewType)
        {
            List<EntityGeometry> result = new List<EntityGeometry>();
            // Nothing is produced for non-curved contours or for top and bottom views; the end
            // lines only exist on side and front projections of a curved plate.
            if (m_contourType != ContourType.Curved || viewType == OrientationType.Top || viewType == OrientationType.Bottom)
            {
                return result;
            }
            if (sidePline == null)
            {
                return result;
            }
            // When the projection option for geometry lines is off, no end lines are drawn.
            if (!ShowGeomLineOnProjection)
            {
                return result;
            }
            // Half the thickness is offset to each side, which gives the centre line plus the
            // outer and inner faces.
            double offsetThickness = m_rThickness / 2;
            // The clone is taken so that the rotation below leaves the stored contour unchanged.
            Polyline3d pline = m_polyExternalContour_xy.Clone() as Polyline3d;
            if (viewType == OrientationType.Right)
            {
                // For the right view the contour is turned 180° about Y around the side polyline's
                // bounding centre, which mirrors it to match the view.
                var matl = Matrix3d.Rotation(Math.PI, Vector3d.YAxis, sidePline.boundBlock().Center);
                pline.TransformBy(matl);
            }

            // Intersects a line with the side polyline. Only when there are exactly two hits does
            // it return a segment between them, carrying the given line type; in every other case
            // it returns null, and the caller skips null.
            Func<Polyline3d, Line3d, int, EntityGeometry> funcIntersPoints = (plineParam, intersectLine, iLineType) =>
            {
                EntityGeometry outGeom = null;
                List<Point3d> outPoints;
                bool bIntersects = plineParam.IntersectWith(intersectLine, out outPoints, KmUtil.Tol);
                if (bIntersects && outPoints.Count == 2)
                {
                    outGeom = new EntityGeometry(new LineSeg3d(outPoints[0], outPoints[1]))
                    {
                        LineType = iLineType
                    };
                }
                return outGeom;
            };

            // Casts a segment from a face end point along the given vector. It returns 5 if any of
            // the polylines crosses that segment at a point other than the start point, and 0
            // otherwise; the result becomes the line type of the drawn end line.
            Func<List<Polyline3d>, Point3d, Vector3d, int> funcIsUnderPline = (basePlines, pointOnPline, vectorDir) =>
            {
                LineSeg3d lineDir = new LineSeg3d(pointOnPline, vectorDir);
                int resType = 0;
                foreach (Polyline3d plineBase in basePlines)
                {
                    List<Point3d> ipsBase2;
                    bool bIntersectsBase =
                        plineBase.IntersectWith(lineDir, out ipsBase2, KmUtil.Tol);
                    if (bIntersectsBase)
                    {
                        // A single hit equal to the start point is the polyline the point lies on,
                        // so that polyline does not count as covering the segment.
                        if (ipsBase2.Count == 1 && ipsBase2.Contains(pointOnPline))
                        {
                            continue;
                        }
                        else if (ipsBase2.Count > 0)
                        {
                            resType = 5;
                            break;
                        }
                    }
                }
                return resType;
            };

            Polyline3d pline1 = OffsetPolyline(pline, offsetThickness);
            Polyline3d pline2 = OffsetPolyline(pline, -offsetThickness);
            // The order matters: index 1 and index 2 are the two offset faces, and their end
            // points are read below.
            List<Polyline3d> basePlines = new List<Polyline3d>() { pline, pline1, pline2 };
            basePlines = GetBasePolyInZeroCoords(basePlines, out BoundBlock bound);
            double xSize = bound.SizeByX;
            double ySize = bound.SizeByY;
            List<Polyline3d> plinesMod = new List<Polyline3d>();
            // For side views the copies are moved along X by the bound width plus 100. For
            // example, xSize 800 gives a shift of 900.
            if (viewType != OrientationType.Front)
            {
                Vector3d delta = Vector3d.XAxis * xSize + Vector3d.XAxis * 100;
                Matrix3d mat = Matrix3d.Displacement(delta);
                foreach (var item in basePlines)
                {
                    Polyline3d plineMod = item.TransformBy(mat) as Polyline3d;
                    plinesMod.Add(plineMod);
                }
            }
            else
            {
                // For the front view the copies are moved along Y by the bound height plus 100
                // instead.
                Vector3d delta1 = Vector3d.YAxis * ySize + Vector3d.YAxis * 100;
                Matrix3d mat = Matrix3d.Displacement(delta1);
                foreach (var item in basePlines)
                {
                    Polyline3d plineMod = item.TransformBy(mat) as Polyline3d;
                    plinesMod.Add(plineMod);
                }
            }
            Point3d[] pointsStart = new[] { plinesMod[1].StartPoint, plinesMod[2].StartPoint };
            Point3d[] pointsEnd = new[] { plinesMod[1].EndPoint, plinesMod[2].EndPoint };
            // The test vector points back along -X and is as long as the contour. In the front
            // view it points along -Y with length ySize + 100; for example, ySize 300 gives 400.
            Vector3d dirVector = -Vector3d.XAxis * pline.Length;
            if (viewType == OrientationType.Front)
            {
                dirVector = -Vector3d.YAxis * (ySize + 100);
            }
            // The lines start at the start point of each face and run in the unit test direction.
            // Intersecting them with sidePline gives the segment that is drawn for that face end.
            Line3d line = new Line3d(pointsStart[0], dirVector.Normal);
            Line3d line2 = new Line3d(pointsStart[1], dirVector.Normal);
            // The line type for each end line is decided by whether the shifted face polylines
            // cover that end point along the test direction.
            int lineType = funcIsUnderPline(plinesMod, pointsStart[0], dirVector);
            EntityGeometry outGeom = funcIntersPoints(sidePline, line, lineType);
            if (outGeom != null)
            {
                result.Add(outGeom);
            }

            lineType = funcIsUnderPline(plinesMod, pointsStart[1], dirVector);
            EntityGeometry outGeom2 = funcIntersPoints(sidePline, line2, lineType);
            if (outGeom2 != null)
            {
                result.Add(outGeom2);
            }

            // The same test is repeated for the end points of both faces, so up to four segments
            // are returned in the order start-face1, start-face2, end-face1, end-face2.
            Line3d line3 = new Line3d(pointsEnd[0], dirVector.Normal);
            Line3d line4 = new Line3d(pointsEnd[1], dirVector.Normal);
            lineType = funcIsUnderPline(plinesMod, pointsEnd[0], dirVector);
            EntityGeometry outGeom3 = funcIntersPoints(sidePline, line3, lineType);
            if (outGeom3 != null)
            {
                result.Add(outGeom3);
            }
            lineType = funcIsUnderPline(plinesMod, pointsEnd[1], dirVector);
            EntityGeometry outGeom4 = funcIntersPoints(sidePline, line4, lineType);
            if (outGeom4 != null)
            {
                result.Add(outGeom4);
            }
            return result;
        }


        /// <summary>
        /// Получить отверстие в 2d из отверстий, заданных в 3d.
        /// </summary>
        /// <param name="arrGeoms"></param>
        /// <returns></returns>
        internal bool Get2dProjectionFrom3dModel(out List<EntityGeometry> arrGeoms)
        {
            // Метод получения контура в 2d проекции этого же вида плиты по 3d solid.
            arrGeoms = new List<EntityGeometry>();
            // The method returns false with an empty list unless exact-projection mode is on and
            // the instance has a host view.
            var bApplyFlag = Is2dExactProjection;
            if (!bApplyFlag)
                return false;
            var hostedView = HostViewInst;
            if (hostedView == null)
                return false;
            // Перенести в ЛСК
            // получить лск вида.
            arrGeoms = hostedView.Get2dProjectionFrom3dModel(ID);
            GetECS(out Matrix3d lscMatrix);
            foreach (var item in arrGeoms)
            {
                item.TransformBy(lscMatrix.Inverse());
            }
            // Returns true even when the host view gave an empty list.
            return true;
        }

        /// <summary>
        /// Получить сгенерированную поверхность цилиндрической/конической заливки,
        /// </summary>
        private List<EntityGeometry> GetCurvedPlateGeometry()
        {
            // Non-curved plates get an empty list, so MakePlateGeometry adds nothing from this
            // path.
            List<EntityGeometry> result = new List<EntityGeometry>();
            if (m_contourType != ContourType.Curved)
                return result;
            // m_rWidth is the distance between the outer and inner surfaces. In the front view it
            // is the rectangle height, and in side views it is the rectangle width along X.
            double rectHeight = m_rWidth; //расстояние между наружной и внутренней цилиндрами.
            if (m_viewSide == OrientationType.Top || m_viewSide == OrientationType.Bottom)
            {
                //вид сверху - простое отображение копией контуров без апроксимации.
                result.Add(new EntityGeometry(m_polyExternalContour_xy));
                List<EntityGeometry> geoms = GetContour();
                result.AddRange(geoms);
            }
            else if (m_viewSide == OrientationType.Left || m_viewSide == OrientationType.Right)
            {
                //вид сбоку для цилиндрической плиты
                BoundBlock bbLocal = GetBoundsCurvedPlate();
                Point3d basePoint = Point3d.Origin;
                // The side view is a rectangle from the origin to Direction2 plus the width along
                // X. For example, Direction2 (0,600,0) and width 150 give the corner (150,600).
                Point3d basePoint2 = basePoint + bbLocal.Direction2 + Vector3d.XAxis * m_rWidth;
                Polyline3d rectLine = Polyline3d.CreateRectangle(basePoint, basePoint2);
                result.Add(new EntityGeometry(rectLine));
            }
            else
            {
                //вид спереди для цилиндрической плиты
                BoundBlock bbLocal = GetBoundsCurvedPlate();
                // The front view is a rectangle from the origin to Direction1 plus the height
                // along Y. For example, Direction1 (1200,0,0) and height 150 give the corner
                // (1200,150).
                Point3d basePoint2 = Point3d.Origin + bbLocal.Direction1 + Vector3d.YAxis * rectHeight;
                Polyline3d rectLine = Polyline3d.CreateRectangle(Point3d.Origin, basePoint2);
                result.Add(new EntityGeometry(rectLine));
            }
            return result;
        }

        /// <summary>
        /// Генерировать контуры для заливки на основе контура. Внешнего и внутренних отверстий.
        /// </summary>
        /// <param name="bApplyAlignment">Применять ли выравнивание.</param>
        /// <param name="bApply2dOrientation">Создавать контур для построения на виде</param>
        /// <returns></returns>
        public List<EntityGeometry> MakePlateGeometry(bool bApply2dOrientation, bool bApplyAlignment)
        {
            // Collects the drawable outlines in result and the contours for hatching and selection
            // in arrTemp. It then refills Contours and SelfContours and appends a hatch when a
            // fill is set.
            List<EntityGeometry> result = new List<EntityGeometry>();
            // An empty external contour is first rebuilt as a rectangle, so the branches below
            // always have points to work with.
            if (m_polyExternalContour_xy.Points.Count == 0)
                MakeContourAsRect(false);

            List<Polyline3d> arrTemp = new List<Polyline3d>();
            if (m_contourType == ContourType.Curved)
            {
                result.AddRange(GetCurvedPlateGeometry());
                ContourBuilder cb = new ContourBuilder();
                // For curved plates the outer contour is traced from the generated geometry within
                // KmUtil.dTol.
                Polyline3d extContour = cb.GetOuterContour(result, KmUtil.dTol);
                if (extContour != null)
                    arrTemp.Add(extContour);
                if (m_curvedType == CurvedType.PrimitiveClosed || m_curvedType == CurvedType.PrimitiveOpen)
                {
                    //У окружности - ищем еще внутреннюю дугу кольца.
                    var bound = KmUtil.GetOrthoBounds(result);
                    Polyline3d intContour = cb.GetInnerContour(bound.Center, result);
                    if (intContour != null)
                        arrTemp.Add(intContour);
                }
            }
            else if (!bApply2dOrientation || (bApply2dOrientation && m_viewSide == OrientationType.Front))
            {
                result.Add(new EntityGeometry(m_polyExternalContour_xy));
                foreach (var item in m_listPolyIntHoles_xy)
                {
                    result.Add(new EntityGeometry(item));
                }
            }
            else if (bApply2dOrientation)
            {
                double[] XINTmin_max = new double[2];
                double[] YINTmin_max = new double[2];
                CalcContourLWSizes(out double rLength, out double rHeight, XINTmin_max, YINTmin_max);
                if (m_viewSide == OrientationType.Left || m_viewSide == OrientationType.Right)
                {
                    // Длину у нас ограничил вызывающий код - т.к. не знаем размер hostGroup.
                    Polyline3d rect = Polyline3d.CreateRectangle(new Point3d(0, YINTmin_max[0], 0),
                                                                new Point3d(m_rThickness, YINTmin_max[1], 0));
                    result.Add(new EntityGeometry(rect));
                }
                else if (m_viewSide == OrientationType.Top || m_viewSide == OrientationType.Bottom)
                {
                    // Top and bottom views span the X extremes and the thickness along Y. For
                    // example, X from 100 to 900 with thickness 10 gives the rectangle
                    // (100,0)-(900,10).
                    Polyline3d rect = Polyline3d.CreateRectangle(new Point3d(XINTmin_max[0], 0, 0),
                                                                new Point3d(XINTmin_max[1], m_rThickness, 0));
                    result.Add(new EntityGeometry(rect));
                }
            }
            // END IF bApply2dOrientation

            // смещаем
            if (bApplyAlignment)
            {
                // The alignment offset moves only the entries of result. In the curved case the
                // contours in arrTemp were found before this shift.
                var vOffsetAlign = GetAlignOffset();
                if (!vOffsetAlign.IsZeroLength())
                {
                    var matrixMove = Matrix3d.Displacement(vOffsetAlign);
                    foreach (var item in result)
                    {
                        item.TransformBy(matrixMove);
                    }
                }
            }
            Contours.Clear();
            // Contours is rebuilt on every call and only for 2d. If no contour was traced, the
            // first geometry's polyline is used.
            if (!Is3d && result.Count > 0)
            {
                if (arrTemp.Count < 1)
                    arrTemp.Add(result[0].Polyline);
                foreach (var pline in arrTemp)
                    Contours.Add(pline);
            }
            SelfContours.Clear();
            // Holes become self-contours only in the front 2d view, the only view that draws them.
            if (m_viewSide == OrientationType.Front && !Is3d && m_listPolyIntHoles_xy.Count > 0)
            {
                foreach (var pline in m_listPolyIntHoles_xy)
                {
                    SelfContours.Add(pline);
                }
            }
            if (m_fillingType != FillingType.None)
            {
                bool bIsGradient = m_fillingType == FillingType.Gradient;
                // The hatch settings are cloned, so each call gets its own geometry and the stored
                // template keeps its contours.
                EntityGeometry hatchGeometry = m_hatchSettings.Clone() as EntityGeometry;
                hatchGeometry.HatchGeom.ObjType = bIsGradient ? ObjectType.Gradient : ObjectType.Hatch;
                // The hatch is bounded by arrTemp. In 3d without a curved contour, arrTemp stays
                // empty at this point.
                hatchGeometry.HatchGeom.Contours = arrTemp;
                result.Add(hatchGeometry);
            }
            return result;
        }
        /// <summary>
        /// Применить цвета для 3d-solid-грани плиты.
        /// </summary>
        /// <param name="sb"></param>
        /// <returns>результат</returns>
        public bool ApplyColorsTo3dSolidBody(SolidBody sb)
        {
            // Nothing is applied outside 3d or when no body is given, and the method returns false
            // in those cases.
            bool bApplyFlag = Is3d;
            if (!bApplyFlag || sb == null)
                return false;
            // Этот проект - будем брать цвета из подгруппы или группы.
            Color edgesColor = Colors.ByObject, facesColor = Colors.ByObject;

            KmProject project = KmProj;
            KmGroup group = HostGroup;
            if (project != null && group != null)
            {
                group.GetFacesEdgesColorFor3dObjects(ObjTypeID, out facesColor, out edgesColor);
            }

            sb.FacesColor = facesColor;
            sb.EdgesColor = edgesColor;
            return true;
        }
        #region Методы рисования
        private void OnDrawExactProjection(GeometryBuilder dc)
        {
            // Плита только перспектива с контуром и с заливкой и с вырезами.
            int idx = 0;
            // сначала контур внешний и внутренний, затем вырезы.
            // построить только точное положение, чтоб вычеркивались невидимые грани.
            List<EntityGeometry> pline_geoms;
            // The projected geometry is drawn with each item's own colour, line type and weight,
            // with running indices.
            Get2dProjectionFrom3dModel(out pline_geoms);
            foreach (var item in pline_geoms)
            {
                dc.Color = item.Color;
                dc.LineType = item.LineType;
                dc.LineWidth = item.Weight;
                dc.DrawGeometry(item, idx++);
            }
            // The projection is asked for again with the extra flag to trace the outer contour.
            // That contour is moved into local coordinates and added to Contours, which OnDraw has
            // already cleared.
            pline_geoms = HostViewInst.Get2dProjectionFrom3dModel(ID, true);
            var outerCont = new ContourBuilder().GetOuterContour(pline_geoms, KmUtil.dTol);
            if (outerCont != null)
            {
                GetECS(out Matrix3d lscMatrix);
                outerCont = outerCont.TransformBy(lscMatrix.Inverse()) as Polyline3d;
                Contours.Add(outerCont);
            }
        }
        /// <summary>
        /// Методот для MulticADOnDraw для примитива.
        /// </summary>
        /// <param name="dc"></param>
        public override void OnDraw(GeometryBuilder dc)
        {
            // Nothing is drawn unless the object is in-place or hosted by a view.
            if (!m__bInPlaceObject && (HostViewInst == null))
                return;
            // Contours is cleared here because MakePlateGeometry or OnDrawExactProjection refill
            // it during drawing.
            Contours.Clear();
            dc.Clear();
            dc.Is3d = Is3d;
            dc.Color = Colors.ByObject;
            dc.LineType = LineTypes.ByObject;
            dc.LineWidth = LineWeights.ByObject;
            // In 3d only the solid body colours are set; no 2d geometry is sent to the builder.
            if (Is3d)
            {
                var sb = GetSolidBody();
                ApplyColorsTo3dSolidBody(sb);
            }
            else
            {
                if (Is2dExactProjection)
                {
                    OnDrawExactProjection(dc);
                }
                else
                {
                    // In the schematic presentation inside a projection, the plate draws nothing.
                    if (IsShematicPresentTypeInProj)
                    {
                        return;
                    }
                    int idx = 0;
                    // Top and bottom views of curved plates skip the alignment shift, because
                    // their geometry already sits at the contour position.
                    bool bTopBottomCurved = m_contourType == ContourType.Curved &&
                        (m_viewSide == OrientationType.Bottom || m_viewSide == OrientationType.Top);
                    List<EntityGeometry> geoms = MakePlateGeometry(true, !bTopBottomCurved);
                    //  начало рисования контура.
                    if (bTopBottomCurved)
                    {
                        int idxConvLine, idxMainLine, _;
                        // индекс главной оси определяется по вычислению - на самом деле, а потом отсекается.
                        // индекс оси симметрии
                        GetIdxPline4CurvedTopBottomPlate(out idxMainLine, out idxConvLine, out _);
                        // The index is checked against the list size before use, so a shorter list
                        // skips both drawing and removal.
                        bool bLinesIndices = geoms.Count > idxMainLine;
                        if (m_bMainCentralAxes && bLinesIndices)
                        {
                            Color col = dc.Color;
                            // The axis is drawn with line type 4, with colour and width taken from
                            // the line type and scaled by the entity scale. All changed settings
                            // are restored afterwards.
                            dc.LineType = 4;
                            dc.Color = Colors.ByLineType;
                            dc.LineTypeScale = DbEntity.Scale;
                            dc.LineWidth = LineWeights.ByLineType;
                            dc.DrawGeometry(geoms[idxMainLine], idx++);
                            
                            dc.LineWidth = LineWeights.ByObject;
                            dc.LineType = 0;
                            dc.LineTypeScale = 0;
                            dc.Color = col;
                        }
                        // Removing the axis keeps the loop below from drawing it a second time
                        // with ordinary settings.
                        if (bLinesIndices)
                            geoms.RemoveAt(idxMainLine);
                        // A closed primitive gets a green square at the split point, sized 1.2
                        // times the thickness in ECS, when the command ID is above the
                        // create-primitive command. For example, thickness 10 gives a 12-unit
                        // square.
                        if (m_curvedType == CurvedType.PrimitiveClosed && (m_commandID > (int)KmUtil.MCLDK_CMD_ID.CREATE_PLATE_PRIMITIVE))
                        {
                            Color col1 = McEntityComboBox.ColorGreen;
                            GetECS(out Matrix3d lscMatrix);
                            Color col = dc.Color;
                            dc.Color = col1;
                            dc.DrawGeometry(SquareGeom(m_splitPoint, m_rThickness * 1.2, lscMatrix, col1));
                            dc.Color = col;
                        }
                    }
                    else
                    {
                        // Other views add the curved-plate end lines built against the first
                        // geometry's polyline. For non-curved plates this list is empty.
                        var arr = GetStartEndLinesForCurvedPlate(geoms[0].Polyline, m_viewSide);
                        foreach (var item in arr)
                        {
                            dc.LineType = item.LineType;
                            dc.DrawGeometry(item, idx++);
                        }
                        dc.LineType = 0;
                    }
                    // Geometries whose type equals this constant are drawn with their own colour,
                    // weight and line type under the fixed id 2000 instead of the running index.
                    // After each one, the settings are reset to ByObject.
                    const int gradientGeometryType = 67108864;
                    foreach (var eGeom in geoms)
                    {
                        if ((int)eGeom.GeometryType == gradientGeometryType)
                        {
                            dc.LineWidth = 40;
                            dc.Color = eGeom.Color;
                            dc.LineWidth = eGeom.Weight;
                            dc.LineType = eGeom.LineType;
                            dc.LineTypeScale = eGeom.LineTypeScale;
                            int exId = 2000;
                            dc.DrawGeometry(eGeom, exId);
                            dc.LineWidth = LineWeights.ByObject;
                            dc.Color = Colors.ByObject;
                            dc.LineType = LineTypes.ByObject;
                            continue;
                        }
                        // All other geometries take their own line type and scale, and keep the
                        // colour already set on the builder.
                        dc.LineType = eGeom.LineType;
                        dc.LineTypeScale = eGeom.LineTypeScale;
                        dc.DrawGeometry(eGeom, idx++);
                    }
                }
            }
        }
        #endregion
        #region Реакторы и обновления
        /// <summary>
        /// Определяет список объектов, от которых зависит геометрия экземпляра
        /// </summary>
        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
        {
            // The base list is extended with the cutting service's sources when that service
            // exists, and always with the 3d implementation's sources.
            List<McObjectId> ret = base.GetDependsOn(AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
            if (m_3dCuttingService != null)
            {
                m_3dCuttingService.GetDependsOn(ref ret);
            }
            m_3dImpl.AppendDependsOn(ref ret, AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
            return ret;
        }

        /// <summary>
        /// Определяет список объектов, зависящих от экземпляра
        /// </summary>
        public override List<McObjectId> GetDependent()
        {
            // The base list of dependents is extended by the 3d implementation.
            List<McObjectId> ret = base.GetDependent();
            m_3dImpl.AppendDependent(ref ret);
            return ret;
        }

        /// <summary>
        ///  Переопределяемый метод реактора для примитива. Переопределен тут.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            // The base reactor runs first. The cutting service is notified only for 3d instances.
            base.OnPersistentReactor(ent, Erased);
            if (Is3d)
            {
                if (m_3dCuttingService != null)
                {
                    m_3dCuttingService.OnReactor(ent, Erased);
                }
            }

            // When the linked mark note is erased, TryModify is called before the note type is set
            // to none and its id is cleared.
            if (ent.ID == m_MarkNoteID & Erased)
            {
                TryModify();
                MarkNoteType = KmMarkNoteType.kNone;
                m_MarkNoteID = McObjectId.Null;
            }
        } //end OnPersistentReactor(...)

        /// <summary>
        /// Реактор
        /// </summary>
        /// <returns>Код завершения.</returns>
        public override hresult OnUpdate()
        {

            // The string form of the ID is cached once, on the first update after an ID exists.
            if (!ID.IsNull && m__strID == null)
            {
                m__strID = ID.ToString();
            }
            m__bDumbObject = false;
            hresult res;
            if (!ID.IsNull)
            {
                var view = HostViewInst;
                // 11-07-21 На всякий случай - при создании объекта внутри группы перерисую.
                if (view != null && !(view is KmJointInstance))
                {
                    view.Redraw(false);
                }
            }
            res = default(hresult);
            if (Is3d)
            {
                // The rectangular contour is rebuilt once per request, and the flag is cleared so
                // later updates skip it.
                if (m_bNeedRecalcRectContour)
                {
                    MakeContourAsRect(false);
                    m_bNeedRecalcRectContour = false;
                }
                // The solid body is rebuilt only when geometry changed. The meta plate's area is
                // then reset, because it depends on that geometry.
                if (m_bGeomChanged)
                {
                    SolidBody sb = GetSolidBody();
                    if (sb != null)
                    {
                        BuildSolidBody(sb);
                    }
                    if (!ID.IsNull)
                    {
                        // Для примитивов объект обновляется, когда изменяется 3d-geometry.
                        KmMetaPlate metaPlate = MetaPlate;
                        if (metaPlate != null)
                            metaPlate.ResetArea();
                    }
                }
                res = default(hresult);
            }
            else
            {
                if (m_bNeedRecalcRectContour)
                {
                    MakeContourAsRect(false);
                    m_bNeedRecalcRectContour = false;
                }
                res = default(hresult);
            }
            // In both modes a geometry change resets the meta plate area, and the change flag is
            // cleared afterwards.
            if (m_bGeomChanged)
            {
                if (!ID.IsNull)
                {
                    // Для примитивов объект обновляется, когда изменяется 3d-geometry.
                    KmMetaPlate metaPlate = MetaPlate;
                    if (metaPlate != null)
                        metaPlate.ResetArea();
                }
            }

            m_bGeomChanged = false;

            // When bit 256 of the entity's change mask is set, the mark note content is refreshed.
            if ((DbEntity.ChangesMask & 256u) != 0)
            {
                SetMarkNoteContent();
            }
            // The 3d extension, when present, gets its own update last. Every path returns the
            // default hresult.
            m_3dImpl.Extension3d?.OnUpdate();
            return res;
        }

        /// <summary>
        /// These flags are plain wrappers over the matching fields.
        /// </summary>
        internal bool IsCycleInsertion { get => m__IsCycleInsertion; set => m__IsCycleInsertion = value; }
        internal bool IsMultipleInsertion { get => m__IsMultipleInsertion; set => m__IsMultipleInsertion = value; }
        internal bool IsEditDlgClosedByEscape { get => m__IsEditDlgClosedByEscape; set => m__IsEditDlgClosedByEscape = value; }
        /// <summary>
        /// Определяет командой контекстное меню
        /// </summary>
        /// <returns></returns>
        public override List<ContextMenuItem> GetContextMenu()
        {
            List<ContextMenuItem> result = new List<ContextMenuItem>();
            // The first three menu entries are always offered.
            result.Add(new ContextMenuItem(Strings.ReassingView, "stChangeView", (int)KmContextCodeBlock.OnOffCodeView, false, false));
            result.Add(new ContextMenuItem(Strings.CreateAssemblyOccurrence, "stMakeAsmOccFromObjs", (int)KmContextCodeBlock.CreateAsmBasedOnPlate, true, false));
            result.Add(new ContextMenuItem(Strings.RemoveHole, "stRemoveHole", (int)KmContextCodeBlock.RemoveHoleBlock, true, false));
            // Chamfer and fillet entries are offered only for non-curved contours.
            if (m_contourType != ContourType.Curved)
            {
                result.Add(new ContextMenuItem(Strings.CreateChamfer, "stCreateChamfer", (int)KmContextCodeBlock.CreateChamferBlock, true, false));
                result.Add(new ContextMenuItem(Strings.MakeFilletAtPlate, "stMakeFilletAtPlate", (int)KmContextCodeBlock.CreateFillets, true, false));
            }
            return result;
        }
        #endregion
    }
}
