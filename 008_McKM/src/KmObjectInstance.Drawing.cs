/*
 * Builds the graphics of one structural member instance, choosing how it is drawn from the host
 * view's mode and the instance's presentation type. OnDraw is the entry point: it clears the
 * builder and the shared Contours list, then takes one branch: an exact 2D projection taken from
 * the 3D model, a schematic view, a simple view, a 3D body, or an exploded standard part. In the
 * schematic branch, 2D geometry is cut by the cutting fragments, a cutting line is added, and
 * central axes are placed from the bounding box and shifted toward the mass center. One
 * selection-marker counter passes between the steps, so each drawn piece gets the next marker in
 * drawing order.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Services;

namespace McKM
{   
    /// <summary>
    ///  Класс пользовательской прокладки
    /// </summary>
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Рисовать линию разреза.
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="allSectionBounds"></param>
        /// <param name="iGSMarker"></param>
        private void DrawCuttingLine(GeometryBuilder dc, List<BoundBlock> allSectionBounds, ref int iGSMarker)
        {
            // Returns without drawing anything when the cutter polyline has no segments.
            if (m_cutterPoly.Segments.Count < 1)
            {
                return; //нет ломанной линии разреза.
            }

            // An instance whose ID is null gets a fixed white color and a special line width
            // instead of the builder's current settings.
            if (ID.IsNull)
            {
                dc.Color = System.Drawing.Color.White;
                dc.LineWidth = -10;
            }

            ICollection<EntityGeometry> arrWithCutterGeoms = new List<EntityGeometry>();

            //построить два перпендикулярных отрезка.
            List<Point3d> arrPoints;
            // The grip points of the cutter polyline supply the ends of the two strokes, so at
            // least four are needed.
            m_cutterPoly.Points.GetGripPoints(out arrPoints);
            if (arrPoints != null)
            {
                if (arrPoints.Count < 4)
                {
                    return;
                }
            }

            // Grip points P0..P3 give the strokes P0–P3 and P1–P2. Both go into one collection so
            // that the clipping below can treat them together.
            LineSeg3d segA = new LineSeg3d(arrPoints[0], arrPoints[3]);
            LineSeg3d segB = new LineSeg3d(arrPoints[1], arrPoints[2]);

            arrWithCutterGeoms.Add(segB);
            arrWithCutterGeoms.Add(segA);

            // With these defaults the half length stays 0, so the FGT check further down fails and
            // the strokes are drawn unclipped. That happens unless exactly two disjoint section
            // bounds are supplied.
            double rContourHalfLength = 0.0;
            Point3d ptCenter = Point3d.Origin;
            Vector3d vContourDir = Vector3d.Identity;

            // Clipping is only attempted for exactly two bounds; with any other count the strokes
            // are drawn whole.
            if (allSectionBounds != null && allSectionBounds.Count == 2)
            {
                BoundBlock blockL = allSectionBounds[0];
                BoundBlock blockR = allSectionBounds[1];

                if (blockL != null && blockR != null && blockL.IsDisjoint(blockR))
                {
                    Vector3d vecL = blockL.Direction2 / 2.0;
                    Vector3d vecR = blockR.Direction2 / 2.0;

                    Point3d ptLCenter = blockL.Center;
                    Point3d ptRCenter = blockR.Center;
                    // Flipping makes the two picked points face each other across the gap.
                    // Example: left center (0,10) and right center (0,0), each with Direction2
                    // (0,4), give half vectors (0,-2). Then ptLTop is (0,8), ptRBottom is (0,2),
                    // the center is (0,5) and the half length is 3. Without the flip the points
                    // would be (0,12) and (0,-2), the outer extents of the two bounds.
                    if (Util.FGT(ptLCenter.Y, ptRCenter.Y))
                    {
                        vecL = -vecL;
                        vecR = -vecR;
                    }

                    Point3d ptLTop = ptLCenter + vecL;
                    Point3d ptRBottom = ptRCenter - vecR;

                    Vector3d vecTB = ptLTop - ptRBottom;

                    ptCenter = ptLTop - vecTB / 2.0;
                    rContourHalfLength = ptLTop.DistanceTo(ptRBottom) / 2.0;
                    // The rectangle's horizontal size is the left block's Direction1 plus one unit
                    // along X.
                    vContourDir = blockL.Direction1 + Vector3d.XAxis;
                }
            }

            if (Util.FGT(rContourHalfLength, 0.0))
            {
                // The opposite corners sit rContourHalfLength + 0.1 above and below the center. In
                // the example this means y = 8.1 and y = 1.9, slightly wider than the gap.
                Point3d ptM = ptCenter - (vContourDir / 2.0) + Vector3d.YAxis * (rContourHalfLength + 0.1);
                Point3d ptN = ptCenter + (vContourDir / 2.0) - Vector3d.YAxis * (rContourHalfLength + 0.1);

                Polyline3d contourRect = Polyline3d.CreateRectangle(ptM, ptN);
                // Only geometry outside the rectangle is kept, so the parts of the strokes that
                // cross the gap between the two sections are removed.
                CutterParameters poCutterParams = new CutterParameters();
                poCutterParams.CreateInside = false;
                poCutterParams.CreateOutside = true;

                McCutter cutterOuter = new McCutter(poCutterParams);

                hresult retCode = cutterOuter.Cut(arrWithCutterGeoms, contourRect);

                // If the cut fails, the method returns without drawing, so not even the unclipped
                // strokes appear.
                if (retCode != hresult.s_Ok)
                {
                    return;
                }
                arrWithCutterGeoms = cutterOuter.GetOuterGeometry();
            }

            // Each remaining piece gets the next marker. The caller's counter is advanced through
            // ref, so geometry drawn later continues the sequence.
            foreach (EntityGeometry oEG in arrWithCutterGeoms)
            {
                dc.DrawGeometry(oEG, iGSMarker++);
            }
        }


        /// <summary>
        /// Получить осевую линию для корректировки состава графики.
        /// </summary>
        /// <param name="arrGeoms"></param>
        /// <param name="dataDraw"></param>
        /// <returns></returns>
        private LineSeg3d GetCentralAxis(List<EntityGeometry> arrGeoms, KmDrawInstData dataDraw)
        {
            // Returns a horizontal axis across the bounding box of the given geometry, moved
            // vertically toward the mass center when the mass center is known. OnDraw uses it when
            // cutting fragments exist, so that the axis is cut together with the geometry. The
            // same placement is repeated in OnDraw for the uncut case.
            KmObject.KmSchematicDrawType schDrawType = GetSchematicInstanceDrawType();
            //параметры габаритного прямоугольника.
            BoundBlock bbBounds = KmUtil.GetOrthoBounds(arrGeoms, false);
            // ptL is the lower-left corner and ptR the upper-right. ptU (upper-left) and ptD
            // (lower-right) are built with Z forced to 0.
            Point3d ptLL = bbBounds.GetMinimumPoint();
            Point3d ptUR = bbBounds.GetMaximumPoint();

            Point3d ptC = ptLL + (ptUR - ptLL) * 0.5; //центр геометирческого препятствия.
            Point3d ptL = ptLL;
            Point3d ptR = ptUR;
            Point3d ptU = new Point3d(ptLL.X, ptUR.Y, 0.0);
            Point3d ptD = new Point3d(ptUR.X, ptLL.Y, 0.0);

            //параметры центра масс.
            Point3d  ptM = ptC;
            // In profile mode the box center moves by the difference between mass center and
            // geometric center. A single-part section also subtracts its own Y offset and passes
            // on its success flag.
            if (schDrawType == KmObject.KmSchematicDrawType.kProfile)
            {
                ptM += dataDraw.m_ptMassCenter - dataDraw.m_ptGeomCenter;
                if (dataDraw.m_dataOnePart != null)
                {
                    ptM.Y -= dataDraw.m_dataOnePart.m_vCenterMassOffset.Y;
                    dataDraw.m_bGetCenterMassOk = dataDraw.m_dataOnePart.m_bGetCenterMassOk;
                }
            }
            else if (schDrawType == KmObject.KmSchematicDrawType.kLine)
            {
                // In line mode a Section view is built only to read the mass-center offsets from
                // its draw data; the returned geometry is discarded. For a single part, the Y
                // offset is negated and the X offset is ignored.
                KmDrawInstData oTmpDataDraw;
                MakeInstance2DGeometry(m_presentType, McParametricObject.ViewType.Section, m_sectionType, false, out oTmpDataDraw, null, null);
                double deltaY = oTmpDataDraw.m_vCenterMassOffset.Y;
                double deltaX = oTmpDataDraw.m_vCenterMassOffset.X;
                if (oTmpDataDraw.m_dataOnePart != null)
                {
                    deltaY = -oTmpDataDraw.m_dataOnePart.m_vCenterMassOffset.Y;
                    deltaX = 0.0;
                    dataDraw.m_bGetCenterMassOk = oTmpDataDraw.m_dataOnePart.m_bGetCenterMassOk;
                }
                // The view side picks the offset component: Right and Front add Y, Back subtracts
                // X, and Left adds X. Any other side leaves ptM on the box center. Only ptM.Y ever
                // changes.
                switch (m_viewSide)
                {
                    case McParametricObject.ViewType.Right:
                    case McParametricObject.ViewType.Front:
                        ptM.Y += deltaY;
                        break;
                    case McParametricObject.ViewType.Back:
                        ptM.Y -= deltaX;
                        break;
                    case McParametricObject.ViewType.Left:
                        ptM.Y += deltaX;
                        break;
                    default:
                        break;
                }
            }

            // By default the axis ends are the edge midpoints. For a box from (0,0) to (10,4), the
            // left point is (0,2), the right is (10,2), the top is (5,4) and the bottom is (5,0).
            Point3d ptLeftSide = ptL + (ptU - ptL) * 0.5;
            Point3d ptRightSide = ptD + (ptR - ptD) * 0.5;
            Point3d ptUpSide = ptU + (ptR - ptU) * 0.5;
            Point3d ptDownSide = ptL + (ptD - ptL) * 0.5;

            // When the mass center is known and lies more than 0.0001 from the box center, the
            // edge points become its projections. In the example, ptM (5,1) moves the left and
            // right ends to (0,1) and (10,1).
            if (dataDraw.m_bGetCenterMassOk && !ptM.IsEqualTo(ptC, new Tolerance(0.0001)))
            {
                //Используем проекцию точки центра масс.
                ptC = ptM;

                //находим центры граней.
                ptLeftSide = new LineSeg3d(ptL, ptU).ClosestPointTo(ptC);
                ptRightSide =  new LineSeg3d(ptD, ptR).ClosestPointTo(ptC);
                ptUpSide = new LineSeg3d(ptU, ptR).ClosestPointTo(ptC);
                ptDownSide = new LineSeg3d(ptL, ptD).ClosestPointTo(ptC);
            }

            // Only the left-to-right segment is returned.
            return new LineSeg3d(ptLeftSide, ptRightSide);
        }


        /// <summary>
        /// Получить массив геометрических данных на случай, частичной прокладки.
        /// </summary>
        /// <param name="arrGeoms">Итоговое 2D представление.</param>
        /// <returns>Выполнил или нет данную операцию.</returns>
        internal bool Get2dProjectionFrom3dModel(out List<EntityGeometry> arrGeoms)
        {
            // The list is created before any return, so a caller that ignores the false result
            // still iterates an empty list.
            arrGeoms = new List<EntityGeometry>();

            // The projection is used only when the instance is flagged for exact 2D projection and
            // has a host view.
            if (!Is2dExactProjection)
            {
                return false;
            }

            KmViewInstance viewInst = HostViewInst;
            if (viewInst == null)
            {
                return false;
            }

            arrGeoms = viewInst.Get2dProjectionFrom3dModel(ID, false);
            
            Matrix3d mxECS;
            // Each returned geometry is transformed in place by the inverse of the instance's ECS
            // matrix.
            GetECS(out mxECS);
            
            foreach (EntityGeometry oGeom in arrGeoms)
            {
                oGeom.TransformBy(mxECS.Inverse()); //Перевод в МСК.
            }
            return true;
        }

        private void OnDrawExactProjection(GeometryBuilder dc)
        {
            // Draws the exact projection with each geometry's own color, line type and weight. It
            // then builds one outer contour from a second projection query, records it in
            // Contours, and hatches it if hatching is on.
            int iGSMarker = 0;

            List<EntityGeometry> gen;
            // The result flag is ignored. On failure gen is empty and the loop draws nothing, but
            // the contour step below still runs.
            Get2dProjectionFrom3dModel(out gen);
            
            foreach (EntityGeometry geom in gen)
            {
                dc.Color = geom.Color;
                dc.LineType = geom.LineType;
                dc.LineWidth = geom.Weight;
                dc.DrawGeometry(geom, iGSMarker++);
            }

            //Обработать информацию для фрагмента.
            KmViewInstance viewInst = HostViewInst;
            // HostViewInst is not re-checked here; OnDraw returns before calling this method when
            // the view is null.
            List<EntityGeometry> all2dSections = viewInst.Get2dProjectionFrom3dModel(ID, true);
            var contourBuilder = new ContourBuilder();

            // When no outer contour can be built within KmUtil.dTol, nothing is stored or hatched.
            var saveContour = contourBuilder.GetOuterContour(all2dSections, KmUtil.dTol);

            if (saveContour != null)
            {
                Matrix3d mat;
                GetECS(out mat);

                // The contour is moved into the same coordinate space as the drawn projection
                // before being stored.
                saveContour = saveContour.TransformBy(mat.Inverse()) as Polyline3d;
                // Contours is cleared at the start of OnDraw, so after a draw it holds only this
                // contour.
                Contours.Add(saveContour);

                if (ShowHatch)
                {
                    var contours = new List<Polyline3d> { saveContour };
                    // The hatch template is cloned, so assigning contours does not change the
                    // stored settings.
                    EntityGeometry geom = (EntityGeometry)m_hatchSettings.Clone();
                    geom.HatchGeom.Contours = contours;
                    dc.DrawGeometry(geom, iGSMarker++);
                }
            }
        }


        /// <summary>
        /// Переопределить.
        /// </summary>
        /// <param name="dc"></param>
        public override void OnDraw(GeometryBuilder dc)
        {
            // While the edit flag is set, the graphics are left empty.
            if (m__bInEdit)
            {
                dc.Clear();
                return;
            }

            KmViewInstance viewInst = HostViewInst;
            if (viewInst == null)
            {
                return;
            }

            // Contours and the builder are reset on every draw, so results of earlier draws do not
            // accumulate.
            Contours.Clear();
            dc.Clear();
            dc.Color = Pelvira.Constants.Colors.ByObject;
            dc.Is3d = Is3d;

            // The exact-projection branch applies only to 2D, exact-presentation instances with
            // the flag set. Returning here skips the base-level square at the end.
            if (!Is3d && Is2dExactProjection && m_presentType == KmObject.KmPresentType.kExact)
            {
                OnDrawExactProjection(dc);
                return;
            }

            if (viewInst.IsSchematic)
            {
                dc.Color = Pelvira.Constants.Colors.ByObject;
                dc.LineType = Pelvira.Constants.LineTypes.ByObject;
                dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;

                KmDrawInstData dataDraw;
                List<BoundBlock> allSectionBounds = new List<BoundBlock>();
                // The same bounds list is later handed to DrawCuttingLine, which clips only when
                // it holds exactly two entries.
                List<EntityGeometry> arrGeoms = MakeInstance2DGeometry(m_presentType, m_viewSide, m_sectionType, true, out dataDraw, null, allSectionBounds);

                // This counter is shared with DrawCuttingLine through ref so that markers stay
                // unique across both.
                int iGSMarker = 0;

                // Cutting and the cutting line apply only to 2D, non-Top, non-schematic
                // presentations that are not in-place objects.
                if (!Is3d && m_viewSide != McParametricObject.ViewType.Top && m_presentType != KmObject.KmPresentType.kSchematic && !m__bInPlaceObject)
                {
                    // With a null ID, the uncut geometry is drawn first in gray with no markers,
                    // beneath the cut result.
                    if (ID.IsNull)
                    {
                        dc.Color = System.Drawing.Color.Gray;
                        dc.LineWidth = -15;
                        foreach (EntityGeometry oEG in arrGeoms)
                        {
                            dc.DrawGeometry(oEG);
                        }
                    }
                    arrGeoms = GetCutGeom(arrGeoms);
                    // With fragments, the central axis is added before cutting so that it is cut
                    // like the rest. Without fragments, it is drawn after the loop below instead.
                    if (m_2DCuttingFragments.Count > 0)
                    {
                        if (m_bMainCentralAxes)
                        {
                            if (m_presentType == KmObject.KmPresentType.kExact || m_presentType == KmObject.KmPresentType.kSimple)
                            {
                                LineSeg3d centralAxis = GetCentralAxis(arrGeoms, dataDraw);
                                arrGeoms.Add(new EntityGeometry(centralAxis));
                            }
                        }
                        List<EntityGeometry> arrCutterGeoms = arrGeoms;

                        // Each fragment cuts the output of the previous one in sequence. A null
                        // final result keeps the geometry from before the fragments.
                        foreach (ObjInsCutterFragment fragment in m_2DCuttingFragments)
                        {
                            arrCutterGeoms = fragment.Cut(arrCutterGeoms);
                        }
                        if (arrCutterGeoms != null)
                        {
                            arrGeoms = arrCutterGeoms;
                        }
                    }
                    //рисуем линию разреза.
                    DrawCuttingLine(dc, allSectionBounds, ref iGSMarker);
                }

                // Null geometry falls through to a non-printing point at the start point.
                if (arrGeoms != null)
                {
                    foreach (EntityGeometry geom in arrGeoms)
                    {
                        // In hidden-contour mode, geometry with line type 5 or 51 is drawn with
                        // color and width by line type, and type 51 is drawn as type 1. By-object
                        // settings are restored afterwards.
                        if (m_bLinesOfHiddenContour)
                        {
                            if (geom.LineType == 5 || geom.LineType == 51)
                            {
                                if (geom.LineType == 51)
                                {
                                    dc.LineType = 1;
                                }
                                else
                                {
                                    dc.LineType = geom.LineType;
                                }
                                dc.Color = Pelvira.Constants.Colors.ByLineType;
                                dc.LineWidth = Pelvira.Constants.LineWeights.ByLineType;
                                dc.DrawGeometry(geom, iGSMarker++);

                                dc.Color = Pelvira.Constants.Colors.ByObject;
                                dc.LineType = Pelvira.Constants.LineTypes.ByObject;
                                dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;
                                continue;
                            }
                        }
                        // Geometry whose color name equals this fixed value is drawn in its own
                        // color, which is then reset to by-object.
                        if (geom.Color.Name == "ffff00ff")
                        {
                            dc.Color = geom.Color;
                            dc.DrawGeometry(geom, iGSMarker++);
                            dc.Color = Pelvira.Constants.Colors.ByObject;
                            continue;
                        }

                        // Points are drawn with their own properties under the fixed marker 2000
                        // and do not advance the counter.
                        if (geom.GeometryType == EntityGeomType.kPoint)
                        {
                            dc.LineWidth = 40;
                            dc.Color = geom.Color;
                            dc.LineWidth = geom.Weight;
                            dc.LineType = geom.LineType;
                            dc.LineTypeScale = geom.LineTypeScale;
                            int preferIndex = 2000;
                            dc.DrawGeometry(geom, preferIndex);
                            dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;
                            dc.Color = Pelvira.Constants.Colors.ByObject;
                            dc.LineType = Pelvira.Constants.LineTypes.ByObject;
                            continue;
                        }
                        dc.DrawGeometry(geom, iGSMarker++);
                    }

                    // This block places the axes only when there are no cutting fragments; with
                    // fragments, GetCentralAxis added them before cutting.
                    if (m_bMainCentralAxes && (m_presentType == KmObject.KmPresentType.kExact || m_presentType == KmObject.KmPresentType.kSimple)
                        && m_2DCuttingFragments.Count < 1)
                    {
                        dc.LineType = 4; //center2
                        dc.Color = Pelvira.Constants.Colors.ByLineType;
                        dc.LineWidth = Pelvira.Constants.LineWeights.ByLineType;
                        // The line type scale follows the entity scale.
                        dc.LineTypeScale = DbEntity.Scale;

                        KmObject.KmSchematicDrawType schDrawType = GetSchematicInstanceDrawType();
                        //параметры габаритного прямоугольника.

                        BoundBlock bbBounds = KmUtil.GetOrthoBounds(arrGeoms, false);
                        Point3d ptLL = bbBounds.GetMinimumPoint();
                        Point3d ptUR = bbBounds.GetMaximumPoint();

                        Point3d ptC = ptLL + (ptUR - ptLL) * 0.5; //центр геометирческого препятствия.
                        Point3d ptL = ptLL;
                        Point3d ptR = ptUR;
                        Point3d ptU = new Point3d(ptLL.X, ptUR.Y, 0.0);
                        Point3d ptD = new Point3d(ptUR.X, ptLL.Y, 0.0);

                        //параметры центра масс.
                        Point3d ptM = ptC;
                        // Profile placement matches GetCentralAxis, with one addition: with a
                        // standard item present, a missing part or a listed plate class puts the
                        // mass point back on the box center.
                        if (schDrawType == KmObject.KmSchematicDrawType.kProfile)
                        {
                            ptM += dataDraw.m_ptMassCenter - dataDraw.m_ptGeomCenter;
                            if (dataDraw.m_dataOnePart != null)
                            {
                               ptM.Y -= dataDraw.m_dataOnePart.m_vCenterMassOffset.Y;
                               dataDraw.m_bGetCenterMassOk = dataDraw.m_dataOnePart.m_bGetCenterMassOk;
                            }

                            if (m_stdItem != null)
                            {
                                McParametricObject sp = m_stdItem.StdPart_RO;
                                if (sp == null || sp.ClassName == "PSH" || sp.ClassName == "PSH 40") //для пластин центральная ось не корректируется, тк центр масс не лежит на чертежной плоскости.
                                {
                                    ptM = ptC;
                                }
                            }

                        } else if (schDrawType == KmObject.KmSchematicDrawType.kLine)
                        {
                            KmDrawInstData oTmpDataDraw;
                            // Line-mode offsets come from a throwaway Section build, exactly as in
                            // GetCentralAxis.
                            MakeInstance2DGeometry(m_presentType, McParametricObject.ViewType.Section, m_sectionType, false, out oTmpDataDraw, null, null);
                            double deltaY = oTmpDataDraw.m_vCenterMassOffset.Y;
                            double deltaX = oTmpDataDraw.m_vCenterMassOffset.X;
                            if (oTmpDataDraw.m_dataOnePart != null)
                            {
                                deltaY = -oTmpDataDraw.m_dataOnePart.m_vCenterMassOffset.Y;
                                deltaX = 0.0;
                                dataDraw.m_bGetCenterMassOk = oTmpDataDraw.m_dataOnePart.m_bGetCenterMassOk;
                            }
                            switch (m_viewSide)
                            {
                            case McParametricObject.ViewType.Right:
                            case McParametricObject.ViewType.Front:
                                ptM.Y += deltaY;
                                break;
                            case McParametricObject.ViewType.Back:
                                ptM.Y -= deltaX;
                                break;
                            case McParametricObject.ViewType.Left:
                                ptM.Y += deltaX;
                                break;
                            default:
                                break;
                            }
                        }

                        Point3d ptLeftSide = ptL + (ptU - ptL) * 0.5;
                        Point3d ptRightSide = ptD + (ptR - ptD) * 0.5;
                        Point3d ptUpSide = ptU + (ptR - ptU) * 0.5;
                        Point3d ptDownSide = ptL + (ptD - ptL) * 0.5;

                        // A known mass center away from the box center moves all four edge points
                        // onto its projections.
                        if (dataDraw.m_bGetCenterMassOk && !ptM.IsEqualTo(ptC, new Tolerance(0.0001)))
                        {
                            //Используем проекцию точки центра масс.
                            ptC = ptM;

                            //находим центры граней.
                            ptLeftSide = new LineSeg3d(ptL, ptU).ClosestPointTo(ptC);
                            ptRightSide =  new LineSeg3d(ptD, ptR).ClosestPointTo(ptC);
                            ptUpSide = new LineSeg3d(ptU, ptR).ClosestPointTo(ptC);
                            ptDownSide = new LineSeg3d(ptL, ptD).ClosestPointTo(ptC);
                        }
                                                    
                        if (schDrawType == KmObject.KmSchematicDrawType.kLine) //Не используем проекцию. Вместо этого принудительно производим корректировку в пределах габарита.
                        {
                            if (dataDraw.m_bGetCenterMassOk)
                            {
                                // For a single channel or angle in line mode with a known mass
                                // center, the axis is rebuilt from the box minimum plus a vertical
                                // offset and runs along Direction1. Example: minimum (0,0),
                                // Direction1 (10,0) and offset Y 1.5 give (0,1.5)–(10,1.5). Back
                                // starts at minimum + Direction2 with −X, and Left uses +X.
                                if (m_sectionType == KmObject.KmCompositeSectionType.k1Channel ||
                                    m_sectionType == KmObject.KmCompositeSectionType.k1AngleDiff ||
                                    m_sectionType == KmObject.KmCompositeSectionType.k1AngleEqual)
                                {
                                    Point3d ptTemp0 = bbBounds.MinPoint; //масштаб 1:1
                                    Vector3d vTemp2 = new Vector3d(0, dataDraw.m_rCenterMassOffsetY, 0);
                                    if (m_viewSide == McParametricObject.ViewType.Back)
                                    {
                                        ptTemp0 += bbBounds.Direction2;
                                        vTemp2 = new Vector3d(0, -dataDraw.m_rCenterMassOffsetX, 0);
                                    } else if (m_viewSide == McParametricObject.ViewType.Left)
                                    {
                                        vTemp2 = new Vector3d(0, dataDraw.m_rCenterMassOffsetX, 0);
                                    }
                                    ptLeftSide = ptTemp0 + vTemp2;
                                    ptRightSide = ptLeftSide + bbBounds.Direction1;
                                }
                            }

                            // Line mode draws a single axis.
                            dc.DrawLine(new LineSeg3d(ptLeftSide, ptRightSide), iGSMarker++);
                        } else if (schDrawType == KmObject.KmSchematicDrawType.kProfile)
                        {
                            // Profile mode draws a horizontal and a vertical axis. Each shift is 5
                            // units along the axis divided by DScale, so with DScale 2 the ends
                            // extend 2.5 units past the box.
                            Vector3d scaleShift = (ptRightSide - ptLeftSide).GetNormal() * 5.0 / DbEntity.DScale;
                            Vector3d scaleShiftVert = (ptDownSide - ptUpSide).GetNormal() * 5.0 / DbEntity.DScale;
                            switch (m_sectionType)
                            {
                                // For tees, the vertical axis is extended and the horizontal one
                                // is rebuilt around the center with half length 5/DScale +
                                // s/2/DScale. With s = 10 and DScale 1 it reaches 10 units each
                                // side. A missing "s" leaves 0.
                                case KmObject.KmCompositeSectionType.k1Tee:
                                case KmObject.KmCompositeSectionType.k1DoubleTee:
                                    ptUpSide -= scaleShiftVert;
                                    ptDownSide += scaleShiftVert;

                                    //Смещение за счет толщины полки.
                                    double s = 0.0;
                                    dataDraw.m_mapMainParams.TryGetValue("s", out s);
                                    double dblDeltX = (s  * 0.5) / DbEntity.DScale;
                                    ptLeftSide = ptC - scaleShift - (scaleShift.GetNormal() * dblDeltX);
                                    ptRightSide = ptC + scaleShift + (scaleShift.GetNormal() * dblDeltX);
                                    break;
                                // Paired angles use the full s: with s = 8 and DScale 2, the half
                                // length is 2.5 + 4 = 6.5.
                                case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
                                case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                                case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
                                    ptUpSide -= scaleShiftVert;
                                    ptDownSide += scaleShiftVert;

                                    //Смещение за счет толщины полки.
                                    double dblS = 0.0;
                                    dataDraw.m_mapMainParams.TryGetValue("s", out dblS);
                                    dblS = dblS / DbEntity.DScale;

                                    ptLeftSide = ptC - scaleShift - (scaleShift.GetNormal() * dblS);
                                    ptRightSide = ptC + scaleShift + (scaleShift.GetNormal() * dblS);
                                    break;
                                // A single channel extends only its left end. The vertical axis is
                                // re-centered on the box center Y with half length 5/DScale +
                                // h/2/DScale.
                                case KmObject.KmCompositeSectionType.k1Channel:
                                    ptLeftSide -= scaleShift;
                                    double Vh = 0.0;
                                    dataDraw.m_mapMainParams.TryGetValue("h", out Vh);
                                    double deltY = (Vh * 0.5) / DbEntity.DScale;
                                    ptC.Y = bbBounds.Center.Y;
                                    ptUpSide = ptC - scaleShiftVert - (scaleShiftVert.GetNormal() * deltY);
                                    ptDownSide = ptC + scaleShiftVert + (scaleShiftVert.GetNormal() * deltY);
                                    break;
                                // Paired channels extend both horizontal ends. The vertical axis
                                // is sized by h around ptC, which is not re-centered.
                                case KmObject.KmCompositeSectionType.k2OpenedChannels:
                                case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
                                    ptLeftSide -= scaleShift;
                                    ptRightSide += scaleShift;
                                    double Vheigth = 0.0;
                                    dataDraw.m_mapMainParams.TryGetValue("h", out Vheigth);
                                    double deltaY = (Vheigth * 0.5) / DbEntity.DScale;
                                    ptUpSide = ptC - scaleShiftVert - (scaleShiftVert.GetNormal() * deltaY);
                                    ptDownSide = ptC + scaleShiftVert + (scaleShiftVert.GetNormal() * deltaY);
                                    break;
                                // The remaining listed types just extend all four ends by the
                                // shift.
                                case KmObject.KmCompositeSectionType.k1AngleDiff:
                                case KmObject.KmCompositeSectionType.k1AngleEqual:
                                case KmObject.KmCompositeSectionType.k1Rectangular:
                                case KmObject.KmCompositeSectionType.k1Square:
                                case KmObject.KmCompositeSectionType.k1Circular:
                                case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
                                case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
                                case KmObject.KmCompositeSectionType.k1BentProfile:
                                    ptLeftSide -= scaleShift;
                                    ptRightSide += scaleShift;
                                    ptUpSide -= scaleShiftVert;
                                    ptDownSide += scaleShiftVert;
                                    break;
                                // Unlisted section types draw the edge points unchanged.
                                default:
                                    break;
                            }

                            dc.DrawLine(new LineSeg3d(ptLeftSide, ptRightSide), iGSMarker++);
                            dc.DrawLine(new LineSeg3d(ptUpSide, ptDownSide), iGSMarker++);
                        }
                    }
                }
                else
                {
                    dc.PointNotPrinted(m_Start_dcs, 1);
                }
            }
            else if (viewInst.IsSimple)
            {
                bool bBlockType = false;
                List<EntityGeometry> arrGeoms = null;

                // A simple section is built when the instance is perpendicular to the view, or is
                // a column in a top-oriented view. Otherwise arrGeoms stays null and the
                // start-to-end line below is drawn.
                if (bBlockType || isPerpToView() || (IsColumn && !bBlockType && HostViewInst.IsTopOrientation))
                {
                    _getSimple2dSection(out arrGeoms, true);
                }

                if (arrGeoms != null && arrGeoms.Count > 0)
                {
                    int iCurGs;
                    // Markers in this branch start at 1 and advance per drawn geometry.
                    int nPreferredPos = 1;
                    List<Point3d> arrVEndPointStart = new List<Point3d>();

                    for (iCurGs = 0; iCurGs < arrGeoms.Count; iCurGs++)
                    {
                        EntityGeometry egCur = arrGeoms[iCurGs];

                        // In block mode, the distinct start and end points of each curve are
                        // collected to anchor the connecting segments.
                        if (bBlockType)
                        {
                            Curve3d curveInstance = egCur.AsCurve();
                            Point3d ptEnd = new Point3d();
                            if (curveInstance != null)
                            {
                                if (curveInstance.HasStartPoint(ref ptEnd))
                                {
                                    KmUtil.AddDistinctPointToList(arrVEndPointStart, ptEnd); //Это точки для создания параллельных отрезков.
                                }

                                if (curveInstance.HasEndPoint(ref ptEnd))
                                {
                                    KmUtil.AddDistinctPointToList(arrVEndPointStart, ptEnd); //Это точки для создания параллельных отрезков.
                                }
                            }
                        }
                        dc.DrawGeometry(egCur, nPreferredPos);
                        nPreferredPos++;
                    }
                    if (bBlockType)
                    {
                        // The copies are displaced by end minus start, so each section is repeated
                        // at the far end of the axis.
                        Matrix3d oEndMat = Matrix3d.Displacement(GetEnd() - GetStart());
                        List<Point3d> arrEndPoints = new List<Point3d>();

                        for (iCurGs = 0; iCurGs < arrGeoms.Count; iCurGs++)
                        {
                            EntityGeometry egCur = new EntityGeometry(arrGeoms[iCurGs]);
                            //сместить на значение длины оси.
                            egCur.TransformBy(oEndMat);
                            Point3d ptEnd = new Point3d();
                            Curve3d curveInstance = egCur.AsCurve();
                            if (curveInstance != null)
                            {
                                if (curveInstance.HasStartPoint(ref ptEnd))
                                {
                                    KmUtil.AddDistinctPointToList(arrEndPoints, ptEnd);
                                }

                                if (curveInstance.HasEndPoint(ref ptEnd))
                                {
                                    KmUtil.AddDistinctPointToList(arrEndPoints, ptEnd);
                                }
                            }

                            dc.DrawGeometry(egCur, nPreferredPos);
                            nPreferredPos++;

                        }
                        //Вот нужно пройти по элементам в arrEndPoints и arrVEndPointStart с индексами 
                        //от 0 до min. попарно соединить точки и получить отрезки.

                        int nCount = Math.Min(arrVEndPointStart.Count, arrEndPoints.Count);

                        for (iCurGs = 0; iCurGs < nCount; iCurGs++)
                        {
                            dc.DrawLine(new LineSeg3d(arrVEndPointStart[iCurGs], arrEndPoints[iCurGs]), nPreferredPos);
                            nPreferredPos++;
                        }

                    }
                    // Returning here skips the base-level square at the end.
                    return;
                }
                else
                {
                    // With no section geometry, the member is shown as its start-to-end line.
                    dc.DrawLine(GetStart(), GetEnd());
                }
            }
            else if (Is3d) //Ветка исполнения для отрисовки 3d объекта.
            {
                // A schematic 3D presentation shows only the extrusion path.
                if (KmObject.KmPresentType.kSchematic == m_presentType)
                {
                    Polyline3d arrCurve = GetPath4Extrude_lcs(GetLengthOfThisInstance(false));
                    dc.DrawPolyline(arrCurve);
                }
                else
                {
                    // After the body, the axis is drawn only when the instance belongs to a group.
                    // It goes to external storage in the assembly color.
                    _Draw3D(dc);
                    if (m_bMainCentralAxes)
                    {
                        KmGroup poGroup = HostGroup;
                        if (poGroup != null)
                        {
                            dc.AddGraphicsToExtStorage = true;
                            dc.LineType = 4;
                            dc.Color = poGroup.AsmColor; //Цвет асмблеи за неимением другового цвета.
                            dc.LineWidth = LineWeights.ByLineType;
                            dc.LineTypeScale = DbEntity.Scale;

                            // A profile bent along X or Y, or one with an explicit path, uses the
                            // extrusion path as its axis. Otherwise the axis is the start-to-end
                            // segment mapped by the inverse ECS.
                            if (ProfileWithBendByXOrY || m_pathForExtrude_lcs != null)
                            {
                                Polyline3d arrCurve = GetPath4Extrude_lcs(GetLengthOfThisInstance(false));
                                dc.DrawPolyline(arrCurve);
                            }
                            else
                            {
                                Matrix3d mxECS;
                                GetECS(out mxECS);
                                Matrix3d mxTemp = mxECS.Inverse();
                                Point3d ptStart = GetStart().TransformBy(mxTemp);
                                Point3d ptEnd = GetEnd().TransformBy(mxTemp);
                                LineSeg3d oCentralLineSeg = new LineSeg3d(ptStart, ptEnd);
                                dc.DrawLine(oCentralLineSeg);
                            }
                        }
                    }
                }
            }
            else //Если не попали в ветки куда-то еще, то пробуем рисовать блок.
            {
                // As a fallback, the standard part's entity is exploded and its pieces are drawn
                // with 1-based markers.
                McParametricObject obj = m_stdItem.StdPart_RO;
                if (obj != null)
                {
                    List<EntityGeometry> gm = obj.DbEntity.Explode();
                    for (int i = 0; i < gm.Count; ++i)
                    {
                        dc.DrawGeometry(gm[i], i + 1);
                    }
                }
            }

            // In-place columns outside Top views get the base-level square after any branch that
            // does not return early.
            if (m__bInPlaceObject && IsColumn && m_viewSide != McParametricObject.ViewType.Top)
            {
                DrawBaseLevelSquare(dc);
            }
        }


        /// <summary>
        /// Схематический тип рисования для данного инстанса. Как он рисуется, в виде отрезка, или в виде
        /// проекции.
        /// </summary>
        /// <returns></returns>
        public KmObject.KmSchematicDrawType GetSchematicInstanceDrawType()
        {
            // Uses the instance's current view side.
            return GetSchematicInstanceDrawType(m_viewSide);
        }

        /// <summary>
        /// Схематический тип рисования для данного инстанса. Как он рисуется, в виде отрезка, или в виде
        /// проекции.
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public static KmObject.KmSchematicDrawType GetSchematicInstanceDrawType(McParametricObject.ViewType viewType)
        {
            // Top and Bottom views draw the cross-section profile; every other view draws the
            // member as a line.
            if (viewType == McParametricObject.ViewType.Top ||
                viewType == McParametricObject.ViewType.Bottom)
            {
                return KmObject.KmSchematicDrawType.kProfile;
            }
            return KmObject.KmSchematicDrawType.kLine;
        }
    }
}
