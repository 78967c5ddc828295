/*
 * Builds the editing grips for a plate instance and applies grip drags back to the plate's
 * geometry. GetGripPoints picks a grip layout from the contour type and view side: vertex and hole
 * grips for custom contours, or origin, direction and size grips for rectangular plates. Each grip
 * carries a delegate that the grip framework calls with the owning instance and a world-space
 * offset. The handlers convert that offset into the plate's ECS or a rotation angle, then write
 * the result through _SetLoops_xy, Loops_xy, SetLength, SetWidth, OnTransform or
 * MakeContourAsRectByPoints. The static intersection helpers let a drag be rejected or limited
 * when the edited contour would cross itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using McKM;
using Pelvira.Mc3D;

namespace McKM
{
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, Pelvira.DataServices.IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Returning false here gives no grips at all, while every later path returns true, even
        /// when only the origin grip was added.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            if (Is2dExactProjection)
            {
                return false;
            }
            // Curved plates are handed entirely to GetGripForCurvedPlate; the rest of this method
            // handles only Custom and Rect contours.
            if (m_contourType == KmPlate.ContourType.Curved)
            {
                return GetGripForCurvedPlate(info);
            }

            // The ECS maps the plate's local xy contour into world space, so every grip position
            // below is built in local coordinates and then transformed by it.
            Matrix3d ecsMat;
            GetECS(out ecsMat);

            Point3d ecsOrigin = Point3d.Origin.TransformBy(ecsMat);
            // Custom contours get vertex grips only in the front view; any other view side gets
            // just the single origin grip that moves the whole plate.
            if (m_contourType == KmPlate.ContourType.Custom)
            {
                if (m_viewSide == KmPlate.OrientationType.Front)
                {
                    // The external contour is passed with index -1 and each hole with its own list
                    // index, which GetGripsForContour uses to tell them apart.
                    GetGripsForContour(info, m_polyExternalContour_xy, -1);
                    for (int i = 0; i < m_listPolyIntHoles_xy.Count; i++)
                    {
                        GetGripsForContour(info, m_listPolyIntHoles_xy[i], i);
                    }
                }
                else
                {
                    McSmartGrip<KmPlateInstance> gripOrigin = new McSmartGrip<KmPlateInstance>(ecsOrigin,
                        new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyOriginGrip));
                    info.AppendGrip(gripOrigin);
                }
                return true;
            }

            // Any contour type other than Custom and Rect falls through to the final return with
            // no grips.
            if (m_contourType == KmPlate.ContourType.Rect)
            {
                McSmartGrip<KmPlateInstance> gripOrigin = new McSmartGrip<KmPlateInstance>(ecsOrigin,
                         new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyOriginGrip));
                info.AppendGrip(gripOrigin);

                #region Find polyline
                // The rectangle outline is read back from the generated plate geometry; if the
                // first geometry is not a 4-point polyline, only the origin grip is offered.
                Polyline3d poly = null;
                List<EntityGeometry> geoms = MakePlateGeometry(true, true);
                if (geoms != null && geoms.Count > 0)
                {
                    if (geoms[0].GeometryType == EntityGeomType.kPolyline)
                    {
                        poly = geoms[0].Polyline;
                    }
                }

                if (poly == null || poly.Points.Count != 4)
                {
                    return true;
                }
                #endregion

                System.Drawing.Color appearColor = Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen;
                // 3D rectangular plates use their own alignment field for placing grips, so grip
                // positions follow m_alignTypeFor3dRectPlate there.
                KmObject.KmAlignmentType align = m_alignType;
                if (Is3d)
                {
                    align = m_alignTypeFor3dRectPlate;
                }

                #region Origin grip
                // The direction grip sits on the rectangle edge opposite the alignment anchor; an
                // EvalPoint parameter such as 1.5 lies halfway between vertices 1 and 2. An
                // alignment not listed leaves the point at the local origin.
                Point3d startPos = Point3d.Origin;
                switch(align)
                {
                    case KmObject.KmAlignmentType.kLeftBottom:
                    case KmObject.KmAlignmentType.kBottomMiddle:
                        startPos = poly.Points[1];
                        break;
                    case KmObject.KmAlignmentType.kCenter:
                    case KmObject.KmAlignmentType.kLeftMiddle:
                        startPos = poly.EvalPoint(1.5);
                        break;
                    case KmObject.KmAlignmentType.kTopMiddle:
                    case KmObject.KmAlignmentType.kLeftTop:
                        startPos = poly.Points[2];
                        break;
                    case KmObject.KmAlignmentType.kRightTop:
                        startPos = poly.Points[3];
                        break;
                    case KmObject.KmAlignmentType.kRightMiddle:
                        startPos = poly.EvalPoint(3.5);
                        break;
                    case KmObject.KmAlignmentType.kRightBottom:
                        startPos = poly.Points[0];
                        break;
                }
                // Only after the corner or mid-edge point is chosen in local coordinates is it
                // moved into world space.
                startPos = startPos.TransformBy(ecsMat);                
                #endregion
                McSmartGrip<KmPlateInstance> gripStart;
                // Front view gives two grips: an arrow that rotates the plate and a triangle that
                // resizes both sides. Top or bottom views resize length, and left or right views
                // resize width.
                if (m_viewSide == KmPlate.OrientationType.Front)
                {
                    gripStart = new McSmartGrip<KmPlateInstance>(startPos,
                        McBaseGrip.GripAppearance.Arrow, 0, "",
                        appearColor, new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyDirectionGrip));
                    // AltPosition holds the ECS origin; the move handlers use it as the fixed
                    // reference the dragged position is measured from.
                    gripStart.AltPosition = ecsOrigin;
                    gripStart.DrawRubber = true;
                    gripStart.AlignCamera = true;
                    info.AppendGrip(gripStart);

                    // The size grip goes on the corner diagonal from the anchor for corner and
                    // bottom alignments, so dragging it sets both extents at once.
                    Point3d endPos = Point3d.Origin;
                    switch(align)
                    {
                        case KmObject.KmAlignmentType.kCenter:
                        case KmObject.KmAlignmentType.kLeftMiddle:
                        case KmObject.KmAlignmentType.kLeftBottom:
                        case KmObject.KmAlignmentType.kBottomMiddle:
                            endPos = poly.Points[2];
                            break;
                        case KmObject.KmAlignmentType.kLeftTop:
                        case KmObject.KmAlignmentType.kTopMiddle:
                            endPos = poly.Points[1];
                            break;
                        case KmObject.KmAlignmentType.kRightTop:
                            endPos = poly.Points[0];
                            break;
                        case KmObject.KmAlignmentType.kRightMiddle:
                        case KmObject.KmAlignmentType.kRightBottom:
                            endPos = poly.Points[3];
                            break;
                    }
                    endPos = endPos.TransformBy(ecsMat);

                    // 3D plates resize through ModifyWidthLengthGripFor3dRectPlate, which projects
                    // the drag onto the plate plane before measuring.
                    McSmartGrip<KmPlateInstance>.MoveGripDelegate moveFunc = new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyWidthLengthGrip);
                    if (Is3d)
                    {
                        moveFunc = new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyWidthLengthGripFor3dRectPlate);
                    }
                    McSmartGrip<KmPlateInstance> gripEnd = new McSmartGrip<KmPlateInstance>(endPos,
                        McBaseGrip.GripAppearance.Triangle, 0, "",
                        appearColor, moveFunc);
                    gripEnd.AltPosition = ecsOrigin;
                    gripEnd.AlignCamera = true;
                    info.AppendGrip(gripEnd);
                }
                else if (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)
                {
                    // Top and bottom views show the rectangle edge-on, so one grip at startPos
                    // handles both rotation and length.
                    gripStart = new McSmartGrip<KmPlateInstance>(startPos, McBaseGrip.GripAppearance.Triangle, 0, "",
                        appearColor, new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyDirectionLengthGrip));
                    gripStart.AltPosition = ecsOrigin;
                    gripStart.DrawRubber = true;
                    gripStart.AlignCamera = true;
                    info.AppendGrip(gripStart);
                }
                else if (m_viewSide == KmPlate.OrientationType.Left || m_viewSide == KmPlate.OrientationType.Right)
                {
                    // Left and right views use a separate edge point; its grip handles rotation
                    // and width.
                    Point3d endPos = Point3d.Origin;
                    switch (align)
                    {
                        case KmObject.KmAlignmentType.kLeftMiddle:
                        case KmObject.KmAlignmentType.kLeftBottom:
                            endPos = poly.Points[3];
                            break;
                        case KmObject.KmAlignmentType.kCenter:
                        case KmObject.KmAlignmentType.kBottomMiddle:
                            endPos = poly.EvalPoint(2.5);
                            break;
                        case KmObject.KmAlignmentType.kRightMiddle:
                        case KmObject.KmAlignmentType.kRightBottom:
                            endPos = poly.Points[2];
                            break;
                        case KmObject.KmAlignmentType.kLeftTop:
                            endPos = poly.Points[0];
                            break;
                        case KmObject.KmAlignmentType.kTopMiddle:
                            endPos = poly.EvalPoint(0.5);
                            break;
                        case KmObject.KmAlignmentType.kRightTop:
                            endPos = poly.Points[1];
                            break;
                    }
                    endPos = endPos.TransformBy(ecsMat);

                    gripStart = new McSmartGrip<KmPlateInstance>(endPos, McBaseGrip.GripAppearance.Triangle, 0, "",
                        appearColor, new McSmartGrip<KmPlateInstance>.MoveGripDelegate(ModifyDirectionWidthGrip));
                    gripStart.AltPosition = ecsOrigin;
                    gripStart.DrawRubber = true;
                    gripStart.AlignCamera = true;
                    info.AppendGrip(gripStart);
                }

            }
            return true;
        }

        /// <summary>
        /// Формируются ручки на контуре.
        /// </summary>
        /// <param name="info">Список ручек. В этот список дописываются ручки на точки контура.</param>
        /// <param name="contour">Контур, для которого строятся ручки.</param>
        /// <param name="idxContour">Индекс контура.</param>
        private bool GetGripsForContour(GripPointsInfo info, Pelvira.Geometry.Polyline3d contour, int idxContour)
        {
            // The info list and the contour must both be present, otherwise no grips are added.
            if (info == null || null == contour)
            {
                return false;
            }

            // Only -1, meaning the external contour, or a valid index into the hole list is
            // accepted.
            if (idxContour < -1 || idxContour >= m_listPolyIntHoles_xy.Count)
            {
                return false;
            }

            Matrix3d ecsMat;
            GetECS(out ecsMat);

            // A clone is transformed so the stored xy contour stays in local coordinates.
            Polyline3d contourConst = contour.Clone() as Polyline3d;
            contourConst.TransformBy(ecsMat);

            // The number of grips already in the list is passed as the base count, so this
            // contour's grips are placed after the ones appended earlier.
            int countPointGrips = info.Grips.Count;
            var listGripsInfo = McContourSmartGrip<KmPlateInstance>.GetGrips4Contour(
                contourConst, idxContour, countPointGrips, MoveContourGrip);

            foreach (var item in listGripsInfo)
            {
                info.AppendGrip(item);
            }
            // Holes also get a move grip at the centre of their world bounding box; it is created
            // with vertex index -1, and ModifyHoleOriginGrip reads only the contour index.
            if (idxContour >= 0)
            {
                Point3d posGripHoleOrigin = contourConst.OrthoBoundBlock().Center;
                var gripHoleOrigin = new McContourSmartGrip<KmPlateInstance>(
                    idxContour, -1, countPointGrips, posGripHoleOrigin, ModifyHoleOriginGrip);
                info.AppendGrip(gripHoleOrigin);
            }
            return true;
        }

        /// <summary>
        /// Receives a world-space offset and moves the whole hole contour named by the grip's
        /// contour index.
        /// </summary>
        private void ModifyHoleOriginGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            McContourSmartGrip<KmPlateInstance> gripContour = grip as McContourSmartGrip<KmPlateInstance>;
            if (gripContour == null)
            {
                return;
            }
            Matrix3d ecs;
            plateInst.GetECS(out ecs);

            // The offset is taken into local coordinates with the inverse ECS, because the loops
            // are stored in local xy.
            offset = offset.TransformBy(ecs.Inverse());
            var loop = plateInst.Loops_xy;
            // The hole polyline inside the fetched loops is displaced in place; the loops are then
            // assigned back so the Loops_xy setter receives the change.
            loop.Internal[gripContour.IndexContour].TransformBy(Matrix3d.Displacement(offset));
            plateInst.Loops_xy = new LocationLoops(loop.External, loop.Internal);
            plateInst.UpdateAllInstances();
        }

        #region Grip Modify
        /// <summary>
        /// Перемещение ручки внешнего контура.
        /// </summary>
        /// <param name="grip"></param>
        /// <param name="offset"></param>
        private void ModifyPolyGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            // The edit is made on a clone, so the plate's contour changes only when the final
            // check passes.
            Polyline3d poly = plateInst.m_polyExternalContour_xy.Clone() as Polyline3d;
            Matrix3d ecs; plateInst.GetECS(out ecs); ecs = ecs.Inverse();
            Vector3d offsetEcs = offset.TransformBy(ecs);
            // Grip ids are one-based here, so grip.Id - 1 selects the polyline grip point; for
            // example, grip id 3 moves point index 2.
            poly.Points.MoveGripPointsAt(new int[] { grip.Id - 1 }, offsetEcs);
            // A moved vertex that makes the contour fail IsIntersectCurvedPlate is dropped without
            // any change to the plate.
            if (!IsIntersectCurvedPlate(poly))
            {
                plateInst._SetLoops_xy(new LocationLoops(poly), true, plateInst.m_contourType);
            }
        }

        /// <summary>
        /// Stretches the first or last segment of a primitive contour along its own direction
        /// (lines) or around its circle (arcs), rather than moving the vertex freely.
        /// </summary>
        private void ModifyPolyPrimitive(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (plateInst == null)
            {
                return;
            }
            Matrix3d mat2d;
            GetECS(out mat2d);
            mat2d = mat2d.Inverse();
            Vector3d offsetEcs = offset.TransformBy(mat2d);
            Polyline3d poly = (plateInst.m_polyExternalContour_xy.Clone()) as Polyline3d;
            Point3d gripPoint = Point3d.Origin;
            // Only an open primitive has an end grip, at the last grip point; for any other curved
            // type both indices are 1, so only the first grip is handled.
            int idxStartGrip = 1;
            List<Point3d> listAllPoints; 
            double val = 0;
            poly.Points.GetGripPoints(out listAllPoints);
            int idxEndGrip = listAllPoints.Count;
            if (m_curvedType != CurvedType.PrimitiveOpen)
            {
                idxEndGrip = idxStartGrip;
            }
            Vector3d dOffset = new Vector3d();
            // dOffset is only a holder here; the line branch overwrites it, and for other segment
            // types val stays 0, so the final move is zero.
            poly.IsClockWise(ref dOffset, KmUtil.Tol);

            // Grips that are neither the start nor the end grip are ignored.
            if (grip.Id == idxStartGrip || grip.Id == idxEndGrip)
            {// Вытягиваем линию или дугу
                gripPoint = listAllPoints[grip.Id - 1];

                // The start grip edits segment 0 and the end grip edits the last segment.
                int index = 0; if (grip.Id != idxStartGrip) { index = poly.Segments.Count - 1; }
                Curve3d crv = poly.Segments.GetSegAt((uint)index);
                
                if(crv is LineSeg3d)
                {
                    LineSeg3d seg = crv as LineSeg3d;
                    bool bInvert = false;
                    bool bEnd = grip.Id == idxEndGrip;
                    // A zero-length line has no direction to stretch along, so the drag is
                    // ignored.
                    var dir = seg.EndPoint - seg.StartPoint;
                    if (dir.IsZeroLength(KmUtil.Tol))
                    {
                        return;
                    }
                    // The dragged point is projected onto the line through the grip point, which
                    // keeps the edit on the segment's own direction.
                    Point3d apprPoint = gripPoint + offsetEcs;
                    Point3d crossPoint = new Line3d(gripPoint, dir).ClosestPointTo(apprPoint, KmUtil.Tol);
                    val = crossPoint.DistanceTo(gripPoint);
                    // dOffset and val split the projected move into a unit direction and a
                    // distance; for example, a 30-unit move along the line gives val 30.
                    dOffset = crossPoint - gripPoint;
                    if(dOffset.IsZeroLength(KmUtil.Tol))
                    {
                        return;
                    }
                    dOffset = dOffset.GetNormal(KmUtil.Tol);
                    // Moving the end grip against the segment direction, or the start grip along
                    // it, shortens the segment; bInvert marks that case.
                    var ang = dOffset.IsCodirectionalTo(dir);
                    if (bEnd && !ang)
                    {
                        bInvert = true;
                    }
                    else if (!bEnd && ang)
                    {
                        bInvert = true;
                    }

                    if (bInvert)
                    {
                        // If shortening passes beyond the segment and other segments remain, the
                        // whole segment is deleted instead of moved. A shortening that stays on
                        // the segment falls through to the plain vertex move below.
                        if (!seg.IsOn(crossPoint, KmUtil.Tol) && poly.Segments.Count > 1)
                        {
                            poly = RemoveSegmentByAt(poly, index);
                            plateInst._SetLoops_xy(new LocationLoops(poly), true, plateInst.m_contourType);
                            return;
                        }
                    }
                    else
                    {
                        // When lengthening, the proposed extension is tested against the rest of
                        // the contour.
                        LineSeg3d editLine = new LineSeg3d(gripPoint, crossPoint);
                        Point3d endPoint = Point3d.Origin;
                        Curve3d intrsct;
                        // On a hit, val becomes the distance from the grip point to the start
                        // point (end grip) or end point (start grip) of the segment that was hit,
                        // instead of the full drag.
                        if (IntersectWithLine(RemoveSegmentByAt(poly, index), out intrsct, editLine))
                        {
                            if (bEnd)
                                intrsct.HasStartPoint(ref endPoint);
                            else
                                intrsct.HasEndPoint(ref endPoint);
                            val = gripPoint.DistanceTo(endPoint);
                        }
                    }

                }
                else if (crv is CircArc3d)
                {
                    // For arcs, the dragged point sets a new start or end angle on the same
                    // circle.
                    Point3d apprPoint = gripPoint + offsetEcs;

                    var circleArc = crv as CircArc3d;
                    var CirlceArcClone = (crv.Clone()) as CircArc3d;
                    var bStart = CirlceArcClone.StartPoint.IsEqualTo(gripPoint);
                    var bEnd = CirlceArcClone.EndPoint.IsEqualTo(gripPoint);

                    // Widening the clone to a full circle lets ParamOf return an angle for any
                    // dragged point, even one past the arc's current ends.
                    CirlceArcClone.SetAngles(0.0, 2 * Math.PI);

                    double param = CirlceArcClone.ParamOf(apprPoint);

                    if (bStart)
                    {
                        // Only the end touching the grip point changes; the other angle is copied
                        // from the original arc.
                        CirlceArcClone.SetAngles(param, circleArc.EndAng);
                    }
                    else if (bEnd)
                    {
                        CirlceArcClone.SetAngles(circleArc.StartAng, param);
                    }

                    // The edited arc is appended after the remaining segments, so it ends up last
                    // in the new polyline even when it was segment 0.
                    Polyline3d newPoly = RemoveSegmentByAt(poly, index);

                    GeEntityId geId = new GeEntityId();
                    // A degenerate arc is not added back, so the segment is dropped from the
                    // contour.
                    if (!CirlceArcClone.IsDegenerate(out geId, KmUtil.Tol))
                    {
                        newPoly.Segments.AddSegment(CirlceArcClone);

                        CurveCurveInt3d cInt = new CurveCurveInt3d();
                        // The new polyline is tested against itself; any intersection point
                        // rejects the drag and leaves the plate unchanged.
                        cInt.Set(newPoly, newPoly, Vector3d.ZAxis, KmUtil.Tol);
                        if (cInt.NumIntPoints > 0)
                        {
                            return;
                        }
                    }

                    plateInst._SetLoops_xy(new LocationLoops(newPoly), true, plateInst.m_contourType);
                    plateInst.DbEntity.Update();
                    return;
                }


                
                // For a line this moves the grip point by val along dOffset, and the result is
                // kept only if it passes the curved-plate intersection check.
                poly.Points.MoveGripPointsAt(new int[] { grip.Id - 1 }, dOffset*val);
                if (!IsIntersectCurvedPlate(poly))
                {
                    plateInst._SetLoops_xy(new LocationLoops(poly), true, plateInst.m_contourType);
                }
            }
        }

        /// <summary>
        /// Returns a new polyline holding every segment except the one at index; an index out of
        /// range copies all segments.
        /// </summary>
        private Polyline3d RemoveSegmentByAt(Polyline3d oldPoly, int index)
        {
            Polyline3d newPoly = new Polyline3d();
            for (int i = 0; i < oldPoly.Segments.Count; i++)
            {
                if (i != index)
                {
                    newPoly.Segments.AddCurve(oldPoly.Segments[i]);
                }
            }
            return newPoly;
        }

        /// <summary>
        /// Поиск пересечения с полилинией дугой
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="crv"></param>
        /// <param name="intrsct"></param>
        public static bool IntersectWithCirc(Polyline3d poly, out Curve3d crv, CircArc3d intrsct)
        {
            // crv is set before the skip test, so on a false result it holds the last segment
            // looked at, or null for an empty polyline.
            crv = null;

            int intNumber = 0;
            Point3d firstIntPoint = new Point3d(0, 0, 0);
            Point3d lastIntPoint = new Point3d(0, 0, 0);

            var polyClone = poly.Clone() as Polyline3d;

            // The loop runs over a clone's segments. A segment equal to the test arc is skipped,
            // and the first segment that intersects makes the method return true.
            foreach (Curve3d pi in polyClone.Segments)
            {
                crv = pi;
                if (crv.IsEqualTo(intrsct))
                    continue;

                if(crv is CircArc3d)
                {
                    if ((crv as CircArc3d).IntersectWith(intrsct, out intNumber, out firstIntPoint, out lastIntPoint, KmUtil.Tol))
                    {
                        return true;
                    }
                    continue;
                }
                if(crv is LineSeg3d)
                {
                    LineSeg3d seg = crv as LineSeg3d;
                    if(intrsct.IntersectWith(seg, out intNumber, out firstIntPoint, out lastIntPoint, KmUtil.Tol))
                    {
                        return true;
                    }
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Поиск пересечения с полилинией линией
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="crv"></param>
        /// <param name="intrsct"></param>
        public static bool IntersectWithLine(Polyline3d poly, out Curve3d crv, LineSeg3d intrsct)
        {
            // crv is set only for segments that are not skipped; on true it is the segment that
            // was hit.
            crv = null;

            int intNumber = 0;
            Point3d firstIntPoint = new Point3d(0, 0, 0);
            Point3d lastIntPoint = new Point3d(0, 0, 0);

            var polyClone = poly.Clone() as Polyline3d;

            foreach (Curve3d pi in polyClone.Segments)
            {
                // A segment equal to the test line is skipped, so the line does not count as
                // crossing itself.
                if (pi.IsEqualTo(intrsct))
                    continue;

                crv = pi;
                if (crv is CircArc3d)
                {
                    if (!(crv as CircArc3d).IntersectWith(intrsct, out intNumber, out firstIntPoint, out lastIntPoint, KmUtil.Tol))
                    {
                        continue;
                    }
                    // An arc whose first intersection falls on either end of the test line counts
                    // as touching, not crossing, and is skipped.
                    if (intrsct.StartPoint.IsEqualTo(firstIntPoint))
                    {
                        continue;
                    }
                    if (intrsct.EndPoint.IsEqualTo(firstIntPoint))
                    {
                        continue;
                    }
                    return true;
                }
                if (crv is LineSeg3d)
                {
                    LineSeg3d seg = crv as LineSeg3d;
                    if (seg.IntersectWith(intrsct, out firstIntPoint, KmUtil.Tol))
                    {
                        return true;
                    }
                    // Collinear lines with no single intersection point still count as a hit when
                    // the distance between them is zero within tolerance, which covers overlapping
                    // segments.
                    if (seg.IsColinearTo(intrsct, KmUtil.Tol))
                    {
                        if (Pelvira.Util.FLE(seg.DistanceTo(intrsct, KmUtil.Tol), 0.0, KmUtil.dTol))
                        {
                            return true;
                        }
                    }
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Projects a world point onto the plate plane along the current view direction and returns
        /// whether that projection exists.
        /// </summary>
        public bool GetPointOnPlatePlane(Point3d pnt, out Point3d pointOnPlane)
        {
            Matrix3d mat;
            GetECS(out mat);

            Point3d origin = new Point3d(); Vector3d dirX = new Vector3d(), dirY = new Vector3d(), dirZ = new Vector3d();
            mat.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);
            // The plane passes through the ECS origin with the ECS Z axis as its normal.
            Plane3d platePlane = new Plane3d(origin, dirZ);

            Vector3d dir = KmUtil.GetLookDir(this.DbEntity);

            pointOnPlane = new Point3d();
            // The result is whatever the plane-line intersection reports, for example false when
            // the view direction is parallel to the plate.
            return platePlane.IntersectWith(new Line3d(pnt, dir), out pointOnPlane);
        }

        /// <summary>
        /// Перемещение ручки начала координат.
        /// </summary>
        /// <param name="grip"></param>
        /// <param name="offset"></param>
        private void ModifyOriginGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            // The in-place flag is set only for the duration of the displacement transform.
            plateInst.m__bInPlaceObject = true;
            plateInst.OnTransform(Matrix3d.Displacement(offset));
            plateInst.m__bInPlaceObject = false;
            plateInst.DbEntity.Update();
        }       

        /// <summary>
        /// Rotates the plate to face the drag and sets its length from the drag distance.
        /// </summary>
        private void ModifyDirectionLengthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            plateInst.m__bInPlaceObject = true;
            Point3d startPos = grip.AltPosition;
            Point3d pos = grip.Position;
            // The two pos terms cancel, so pos becomes AltPosition + offset and dir equals offset
            // itself.
            pos = pos + offset + (startPos - pos);
            Vector3d dir = pos - startPos;

            Matrix3d ecs;
            plateInst.GetECS(out ecs);

            Point3d origin = new Point3d(); Vector3d dirX = new Vector3d(), dirY = new Vector3d(), dirZ = new Vector3d();
            ecs.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);

            double scale = ecs.GetScale();
            // The angle is measured from the ECS X axis to the drag around ECS Z, and the plate is
            // rotated about the ECS origin.
            double ang = dirX.GetAngleTo(dir, dirZ);

            // For right-side alignments the grip lies on the negative X side, so the angle is
            // turned by half a turn to point the plate the right way.
            switch (m_alignType)
            {
                case (KmObject.KmAlignmentType.kRightMiddle):
                case (KmObject.KmAlignmentType.kRightTop):
                case (KmObject.KmAlignmentType.kRightBottom):
                    ang += Math.PI;
                    break;
            }

            plateInst.OnTransform(Matrix3d.Rotation(ang, dirZ, origin));

            // Length is given in local units, and for centred alignments the grip measures only
            // half the length. Example: a 500-unit drag at scale 1 with kCenter sets length 1000.
            double val = dir.Length / scale;
            switch (plateInst.AlignType)
            {
                case (KmObject.KmAlignmentType.kCenter):
                case (KmObject.KmAlignmentType.kLeftMiddle):
                case (KmObject.KmAlignmentType.kRightMiddle):
                    val *= 2;
                    break;
            }

            // The flag is cleared before SetLength, so the resize runs outside the in-place
            // transform.
            plateInst.m__bInPlaceObject = false;
            plateInst.SetLength(val, true);
        }

        /// <summary>
        /// The same as the length grip, but the angle is measured from the ECS Y axis and the
        /// result is written through SetWidth.
        /// </summary>
        private void ModifyDirectionWidthGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            plateInst.m__bInPlaceObject = true;
            Point3d startPos = grip.AltPosition;
            Point3d pos = grip.Position;
            pos = pos + offset + (startPos - pos);
            Vector3d dir = pos - startPos;

            Matrix3d ecs;
            plateInst.GetECS(out ecs);
            Point3d origin = new Point3d(); Vector3d dirX = new Vector3d(), dirY = new Vector3d(), dirZ = new Vector3d();
            ecs.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);

            double scale = ecs.GetScale();
            double ang = dirY.GetAngleTo(dir, dirZ);

            // Top alignments put the grip on the negative Y side, so the angle gets half a turn.
            switch (m_alignType)
            {
                case (KmObject.KmAlignmentType.kLeftTop):
                case (KmObject.KmAlignmentType.kRightTop):
                case (KmObject.KmAlignmentType.kTopMiddle):
                    ang += Math.PI;
                    break;
            }

            plateInst.OnTransform(Matrix3d.Rotation(ang, dirZ, origin));

            // Centred and middle alignments double the measured distance, as for length.
            double val = dir.Length / scale;
            switch (plateInst.AlignType)
            {
                case (KmObject.KmAlignmentType.kCenter):
                case (KmObject.KmAlignmentType.kLeftMiddle):
                case (KmObject.KmAlignmentType.kRightMiddle):
                    val *= 2;
                    break;
            }

            plateInst.m__bInPlaceObject = false;
            plateInst.SetWidth(val, true);
        }      

        /// <summary>
        /// Front-view arrow grip; it only rotates the plate within its own plane and leaves its
        /// size unchanged.
        /// </summary>
        private void ModifyDirectionGrip(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;
            
            plateInst.m__bInPlaceObject = true;
            Point3d startPos = grip.AltPosition;
            Point3d pos = grip.Position;
            pos = pos + offset + (startPos - pos);

            // The drag target is projected onto the plate plane along the view direction, so the
            // angle is taken within the plate's plane; if there is no projection, nothing is
            // changed.
            if (!plateInst.GetPointOnPlatePlane(pos, out pos))
            {
                return;
            }

            Vector3d dir = pos - startPos;

            Matrix3d ecs;
            plateInst.GetECS(out ecs);
            Point3d origin = new Point3d(); Vector3d dirX = new Vector3d(), dirY = new Vector3d(), dirZ = new Vector3d();
            ecs.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);

            // Curved plates rotate about the grip's reference point instead of the ECS origin.
            if (plateInst.ContourType == KmPlate.ContourType.Curved)
            {
                origin = grip.AltPosition;
            }

            // Right-side alignments put the grip on the negative X side, so the angle is offset by
            // half a turn, as in the length grip.
            double ang = dirX.GetAngleTo(dir, dirZ);
            switch (plateInst.AlignType)
            {
                case (KmObject.KmAlignmentType.kRightMiddle):
                case (KmObject.KmAlignmentType.kRightTop):
                case (KmObject.KmAlignmentType.kRightBottom):
                    ang += Math.PI;
                    break;
            }

            plateInst.OnTransform(Matrix3d.Rotation(ang, dirZ, origin));

            plateInst.m__bInPlaceObject = false;
            plateInst.UpdateAllInstances();
        }

        /// <summary>
        /// Front-view size grip for 3D rectangular plates; it sets both sides of the rectangle from
        /// one drag.
        /// </summary>
        private void ModifyWidthLengthGripFor3dRectPlate(KmPlateInstance plateInst, McBaseGrip grip, Vector3d offset)
        {
            if (offset.IsZeroLength())
                return;

            Point3d startPos = grip.AltPosition;
            Point3d pos = grip.Position;
            // As in the other handlers, this reduces to AltPosition + offset, which is then
            // projected onto the plate plane.
            pos = pos + offset + (startPos - pos);

            Point3d pointOnPlane;
            if (!plateInst.GetPointOnPlatePlane(pos, out pointOnPlane))
            {
                return;
            }

            Matrix3d ecs;
            plateInst.GetECS(out ecs);
            Point3d origin = new Point3d(); Vector3d dirX = new Vector3d(), dirY = new Vector3d(), dirZ = new Vector3d();
            ecs.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);

            // Each side is the distance from the reference point to the projected point measured
            // along one ECS axis. The distances have no sign, so dragging to the opposite side
            // gives the same size.
            Point3d ppx = new Line3d(startPos, dirX).ClosestPointTo(pointOnPlane);
            double x = startPos.DistanceTo(ppx);

            // Centred alignments double each side. Example: a point 300 along X and 200 along Y
            // from the reference with kCenter gives a 600 by 400 rectangle.
            switch (plateInst.AlignType)
            {
                case (KmObject.KmAlignmentType.kRightMiddle):
                case (KmObject.KmAlignmentType.kCenter):
                case (KmObject.KmAlignmentType.kLeftMiddle):
                    x *= 2;
                    break;
            }

            Point3d ppy = new Line3d(startPos, dirY).ClosestPointTo(pointOnPlane);
            double y = startPos.DistanceTo(ppy);

            switch (plateInst.AlignType)
            {
                case (KmObject.KmAlignmentType.kRightMiddle):
                case (KmObject.KmAlignmentType.kCenter):
                case (KmObject.KmAlignmentType.kLeftMiddle):
                    y *= 2;
                    break;
            }

            // A side at or below zero within tolerance would make an empty rectangle, so the drag
            // is ignored.
            Point3d len = new Point3d(x, y, 0.0);
            if (Pelvira.Util.FLE(len.X, 0.0, KmUtil.dTol) || Pelvira.Util.FLE(len.Y, 0.0, KmUtil.dTol))
            {
                return;
            }
            // The rectangle is rebuilt from the local origin to the (x, y) corner.
            plateInst.MakeContourAsRectByPoints(Point3d.Origin, len, true);
        }
        #endregion
    }
}
