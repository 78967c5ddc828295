/*
 * Drives interactive placement of a plate while the cursor moves. Each move is projected onto the
 * plate plane along the camera direction and, depending on the current placement step, places the
 * plate origin, sets length and width, rotates the plate, or extends a curved plate's centre
 * polyline. Curved plates grow segment by segment in local coordinates through
 * OnCurvedPlateCreate, which picks a straight, tangent-arc or three-point-arc extension from
 * m_commandID and rejects shapes whose offset sides would cross. Segments beyond m_segmentCount
 * count as the preview from the previous move and are replaced on the next one, and three-point
 * arcs keep their picked points in m_threePntArc between moves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.DataServices;
using Multicad.ApplicationServices;
using Pelvira;
using Pelvira.Symbols.DimStyle;
using Pelvira.Symbols.Attributes;
using static Pelvira.Objects.GenericObj;
using static Pelvira.Objects.GenericObjFactory;
using Multicad.PropsBinder;
using Pelvira.CustomObjectBase;
using Pelvira.Mc3D;

namespace McKM
{
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
    {
        /// <summary>
        /// Handles every cursor move of the placement jig. The ECS origin pax and axes ex, ey, ez
        /// are read once and serve as the fixed frame for all steps, so sizes are measured from the
        /// origin and rotations are taken about it.
        /// </summary>
        private void OnJigMouseMove(object _em, InputEventArgs args)
        {
            var step = m__stepPlace;
            // The thickness step does not react to the cursor at all.
            if (step == PlaceStep.step_SelectThickness) return;

            //get dimensions (from the entity)
            var length = this.Length;
            var width = this.Width;
            var alignType = this.m_alignType;

            //get tfm location and normal
            Point3d pax = new Point3d(); Vector3d ex = new Vector3d(), ey = new Vector3d(), ez = new Vector3d();
            // Captured before any branch changes the transform, so the size and angle calculations
            // use the frame as it stood when the move began.
            Matrix3d entEcs;
            ((McEntity)this).GetECS(out entEcs);
            entEcs.GetCoordinateSystem(ref pax, ref ex, ref ey, ref ez);

            //get point
            Plane3d platePlane = new Plane3d(pax, ez);
            // A stored plate plane replaces the default plane through the origin with normal ez.
            if (this.m_platePlane != null) { platePlane = this.m_platePlane; }
            var view = this.DbEntity.Document.ActiveView;
            var viewDir = view.GetCameraLookDir();
            Point3d pntTest = new Point3d();
            // The cursor ray runs along the camera look direction. If the ray misses the plane,
            // for example when it is parallel to it, the move is ignored.
            if (!platePlane.IntersectWith(new Line3d(args.Point, viewDir), ref pntTest)) { return; }

            if (step == PlaceStep.step_SelectInsertPoint)
            {
                // Until the contour has at least one point there is nothing to position, so the
                // move is skipped.
                if (this.m_polyExternalContour_xy.Points.Count == 0) return;
                if (!TryModify(false)) { return; }

                // First point
                OnPlate1stPointSelecting(args.Point);
                // In 3D the origin moves to the projected point and keeps the current axes. In 2D
                // the transform is rebuilt from the raw cursor point instead.
                if (Is3d)
                {
                    m_tfm = Matrix3d.SetCoordinateSystem(pntTest, ex, ey, ez);
                }
                else
                {
                    _InitTfmByPoint(args.Point);
                }
            }
            else if (step == PlaceStep.step_SelectLengthWidth)
            {
                if (this.m_polyExternalContour_xy.Points.Count == 0) return;
                // Grid snapping applies only to cursor input, not to computed points. The point is
                // projected onto the length and width axes, and each distance is cut to whole grid
                // steps. With a step of 100 and distances of 250 and 130, the point snaps to 200
                // along ex and 100 along ey. A distance shorter than one step makes nGL or nGM
                // zero, and the move is ignored.
                if(!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    double rGridStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);
                    Point3d pNewPoint = new Line3d(pax, ex).ClosestPointTo(pntTest);
                    Point3d mPoint = new Line3d(pax, ey).ClosestPointTo(pntTest);
                    Vector3d vLenSnap = pNewPoint - pax;
                    int nGL = (int)(vLenSnap.Length / rGridStep);
                    if (nGL == 0) return;
                    Vector3d vMouseM = mPoint - pax;
                    int nGM = (int)(vMouseM.Length / rGridStep);
                    if (nGM == 0) return;

                    pntTest = pax + vLenSnap.GetNormal() * rGridStep * nGL + vMouseM.GetNormal() * rGridStep * nGM;
                }
                // A cursor sitting on the origin would give zero sizes, so the move is dropped.
                if (pax.IsEqualTo(pntTest, KmUtil.Tol)) return;
                if (!TryModify(true)) { return; }

                // Length and width are the cursor's offsets along ex and ey, taken separately. A
                // diagonal drag therefore sets both sizes at once.
                Point3d pntOnLength = new Line3d(pax, ex).ClosestPointTo(pntTest);
                Point3d pntOnWidth = new Line3d(pax, ey).ClosestPointTo(pntTest);
                Vector3d vLength = pntOnLength - pax;
                Vector3d vWidth = pntOnWidth - pax;

                //set parameters
                double scale = entEcs.GetScale();
                if (step == PlaceStep.step_SelectLengthWidth)
                {
                    // Sizes are divided by the ECS scale. With scale 2 and a distance of 600, the
                    // stored length is 300.
                    length = pntOnLength.DistanceTo(pax) / scale;
                }
                width = pntOnWidth.DistanceTo(pax) / scale;

                // For alignments centred along the length, the origin sits mid-length, so the
                // cursor distance is half the length. With kCenter and the cursor 150 from the
                // origin along ex, the length becomes 300.
                if (m_alignType == KmObject.KmAlignmentType.kCenter || m_alignType == KmObject.KmAlignmentType.kTopMiddle
                    || m_alignType == KmObject.KmAlignmentType.kBottomMiddle)
                {
                    if (step == PlaceStep.step_SelectLengthWidth) length *= 2;
                }
                // The same doubling applies to the width when the alignment is centred across it.
                if (m_alignType == KmObject.KmAlignmentType.kCenter || m_alignType == KmObject.KmAlignmentType.kLeftMiddle
                    || m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                {
                    width *= 2;
                }

                // Every alignment except kLeftBottom only sets the size values. kLeftBottom
                // instead rebuilds the contour as a rectangle from the origin to the cursor in
                // local coordinates.
                if (m_alignType != KmObject.KmAlignmentType.kLeftBottom)
                {
                    this.SetLength(length, false);
                    this.SetWidth(width, false);
                }
                else
                {
                    Point3d pLudcs = pax.TransformBy(entEcs.Inverse());
                    Point3d pRdcs = pntTest.TransformBy(entEcs.Inverse());

                    // A local cursor coordinate above 50000 leaves the contour unchanged for this
                    // move.
                    if (Util.FGT(pRdcs.X, 50000) || Util.FGT(pRdcs.Y, 50000))
                    {
                        return;
                    }

                    Polyline3d pline = Polyline3d.CreateRectangle(pLudcs, pRdcs);
                    var normAxis = KmObject.KmAlignmentType.kLeftBottom;
                    // The alignment offset is computed from the absolute rectangle extents. The
                    // rectangle is then shifted back by that offset before it becomes the contour
                    // loop.
                    Vector3d offVector = KmObject.GetAlignmentProfileOffset(Pelvira.Objects.McParametricObject.ViewType.kRight,
                        normAxis, m_alignType, Math.Abs(pRdcs.X), Math.Abs(pRdcs.Y));
                    LocationLoops loops = new LocationLoops(pline.TransformBy(Matrix3d.Displacement(-offVector)) as Polyline3d);
                    this._SetLoops_xy(loops, true, m_contourType);

                }
                // Runs after the size change, so the designation reflects the new length and
                // width.
                UpdateDesignation();
            }
            else if (step == PlaceStep.step_SelectDirectionAlongLen
                || step == PlaceStep.step_SelectDirectionAlongWidth
                || step == PlaceStep.step_SelectDirectionAndChangeLength)
            {
                if (this.m_polyExternalContour_xy.Points.Count == 0) return;

                // Snapping here works on the straight distance from the origin. With a step of 100
                // and a distance of 370, the point moves to 300 along the same direction, and a
                // distance below one step is ignored.
                if (!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    double rStep=McParamManager.GetDoubleParam(KmUtil.IdGridStep);
                    Vector3d vLen = pntTest - pax;
                    int n = (int)(vLen.Length / rStep);
                    if (n == 0) return;
                    pntTest = pax + vLen.GetNormal() * rStep * n;
                }
                if (pax.IsEqualTo(pntTest, KmUtil.Tol)) return;

                // rotate
                if (!TryModify(!Is3d)) { return; }
                
                // This is the signed angle from ex to the cursor direction, measured about ez. The
                // width step subtracts a quarter turn so that ey, not ex, points at the cursor: a
                // cursor straight along ey gives 90° − 90° = 0, so there is no rotation.
                double angle = ex.GetAngleTo(pntTest - pax, ez);
                if(step == PlaceStep.step_SelectDirectionAlongWidth) angle -= Math.PI * 0.5;

                // Top-aligned plates on the width step, and right-aligned plates on the other
                // steps, get an extra half turn.
                if (step == PlaceStep.step_SelectDirectionAlongWidth && (m_alignType == KmObject.KmAlignmentType.kLeftTop 
                    || m_alignType == KmObject.KmAlignmentType.kRightTop || m_alignType == KmObject.KmAlignmentType.kTopMiddle))
                {
                    angle += Math.PI;
                }
                else if (step != PlaceStep.step_SelectDirectionAlongWidth && (m_alignType == KmObject.KmAlignmentType.kRightTop
                    || m_alignType == KmObject.KmAlignmentType.kRightMiddle || m_alignType == KmObject.KmAlignmentType.kRightBottom))
                {
                    angle += Math.PI;
                }
                // The rotation pivots about the origin, so pax stays fixed while the plate turns.
                OnTransform(Matrix3d.Rotation(angle, ez, pax));
                if (step == PlaceStep.step_SelectDirectionAndChangeLength)
                {
                    // Only this step also resizes. The length is the scaled cursor distance,
                    // doubled for alignments centred along the length, just as in the
                    // length-and-width step.
                    double scale = entEcs.GetScale();
                    length = pntTest.DistanceTo(pax) / scale;
                    if (m_alignType == KmObject.KmAlignmentType.kCenter || m_alignType == KmObject.KmAlignmentType.kTopMiddle
                    || m_alignType == KmObject.KmAlignmentType.kBottomMiddle)
                        length *= 2;
                }
                // The along-length step only rotates. On the along-width step, length still holds
                // the value read at the start, so it is written back unchanged.
                if (step != PlaceStep.step_SelectDirectionAlongLen)
                    this.SetLength(length, false);
                UpdateDesignation();
            }
            else if(PlaceStep.step_SelectDirectionAndChangeWidth == step)
            {
                if (this.m_polyExternalContour_xy.Points.Count == 0) return;
                if (!args.Computed && McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    double rStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);
                    Vector3d vLen = pntTest - pax;
                    int n = (int)(vLen.Length / rStep);
                    if (n == 0) return;
                    pntTest = pax + vLen.GetNormal() * rStep * n;
                }
                if (pax.IsEqualTo(pntTest, KmUtil.Tol)) return;

                // rotate
                if (!TryModify(true)) { return; }
                // The width is pointed at the cursor: a quarter turn is removed, and top
                // alignments get a half turn added.
                double angle = ex.GetAngleTo(pntTest - pax, ez) - Math.PI * 0.5;
                if(m_alignType == KmObject.KmAlignmentType.kLeftTop || m_alignType == KmObject.KmAlignmentType.kRightTop
                || m_alignType == KmObject.KmAlignmentType.kTopMiddle)
                    angle += Math.PI;
                
                OnTransform(Matrix3d.Rotation(angle, ez, pax));
                    double scale = entEcs.GetScale();
                // The width is the scaled cursor distance, doubled for alignments centred across
                // the width.
                width = pntTest.DistanceTo(pax) / scale;
                if (m_alignType == KmObject.KmAlignmentType.kCenter || m_alignType == KmObject.KmAlignmentType.kLeftMiddle
                    || m_alignType == KmObject.KmAlignmentType.kRightMiddle)
                    width *= 2;
                this.SetWidth(width, false);
                UpdateDesignation();
            }
            else if (step == PlaceStep.step_curvedPlate)
            {
                // These are the three command ids that OnCurvedPlateCreate handles. It receives
                // the point projected onto the plane, not the raw cursor.
                if (m_commandID == 1 || m_commandID == 2 || m_commandID == 10)
                {
                    OnCurvedPlateCreate(pntTest);
                }

            }
            else if (step == PlaceStep.step_curvedPlateFirstPoint)
            {
                if (!TryModify(false)) { return; }

                // The curved plate's start is set just as for the first point of a flat plate,
                // except that OnPlate1stPointSelecting gets the projected point.
                if (Is3d)
                {
                    m_tfm = Matrix3d.SetCoordinateSystem(pntTest, ex, ey, ez);
                }
                else
                {
                    _InitTfmByPoint(args.Point);
                }

                // First point
                OnPlate1stPointSelecting(pntTest);

                // The ECS is read again after the transform was reset, so the single vertex is
                // converted with the new frame rather than the one captured at the top.
                this.GetECS(out entEcs);
                Polyline3d polyLocal = new Polyline3d();
                polyLocal.Vertices.AddVertex(pntTest.TransformBy(entEcs.Inverse()));
                LocationLoops loops = new LocationLoops(polyLocal);
                // The contour becomes one vertex at the local start point, and m_splitPoint keeps
                // the world point.
                this._SetLoops_xy(loops, false, m_contourType);
                m_splitPoint = pntTest;
            }
            else
            {
                return;
            }
            // Only moves that a step actually handled reach this line. Ignored or rejected moves
            // return earlier and leave the instances untouched.
            UpdateAllInstances();
        }

        /// <summary>
        /// проверка на пересечение смещенных полилиний
        /// </summary>
        private bool IsIntersectCurvedPlate(Polyline3d centerPline)
        {
           // A polyline with fewer than two segments is never reported as intersecting.
           if(centerPline.Segments.Count < 2)
            {
                return false;
            }
            // The two side offsets depend on alignment. With thickness 10 they are +5 and −5 by
            // default, +10 and +5 for kInternal, and −10 and −5 for kExternal.
            double lenght = m_rThickness / 2;
            double rightWidth = -m_rThickness / 2;
            if (m_alignType == KmObject.KmAlignmentType.kInternal)
            {
                lenght *= 2;
                rightWidth = -rightWidth;
            }
            else if (m_alignType == KmObject.KmAlignmentType.kExternal)
            {
                lenght *= -2;
            }
            centerPline = new Polyline3d(centerPline);

            Polyline3d pline1 = OffsetPolyline(centerPline, lenght);
            Polyline3d pline2 = OffsetPolyline(centerPline, rightWidth);

            // An open centre line whose offset came back closed is treated as a crossing.
            if (pline1.Closed && !centerPline.Closed ||
                            pline2.Closed && !centerPline.Closed)
            {
                return true;
            }

            // All three polylines get the same start and end handling and are optimized before
            // their segment counts are compared. A differing count is treated as a crossing.
            AddStartEndPointsForCurvedPlate(centerPline, pline1, pline2);
            centerPline.Optimize();
            pline1.Optimize();
            pline2.Optimize();

            if (centerPline.Segments.Count != pline1.Segments.Count ||
                centerPline.Segments.Count != pline2.Segments.Count)
            {
                return true;
            }

            //проверка на касательные вect в начальной и конечных точках
            Vector3d pVect = new Vector3d(), pL1Vect = new Vector3d(), pL2Vect = new Vector3d();
            // At the end point, each side's tangent must run the same way as the centre line's
            // tangent. An opposite tangent on either side reports a crossing.
            if (centerPline.GetFirstDeriv(centerPline.EndPoint, ref pVect))
            {
                pline1.GetFirstDeriv(pline1.EndPoint, ref pL1Vect);
                pline2.GetFirstDeriv(pline2.EndPoint, ref pL2Vect);

                if (!pVect.IsCodirectionalTo(pL1Vect) || !pVect.IsCodirectionalTo(pL2Vect))
                {
                    return true;
                }
            }

            // Probe test. It takes the probe's last segment and the base segment nearest that
            // segment's end point, and reports a crossing if the two intersect. It also reports
            // one if the base polyline meets the probe at any point that is not one of the probe's
            // own vertices.
            Func<Polyline3d, Polyline3d, bool> isIntersect = (basePline, intersectPline) =>
            {
                Curve3d cur1 = intersectPline.Segments.GetSegAt((uint)(intersectPline.Segments.Count - 1), true);
                Curve3d cur2;
                basePline.Segments.GetNearestSegment(out cur2, cur1.EndPoint, KmUtil.Tol);

                CurveCurveInt3d inters = new CurveCurveInt3d();
                inters.Set(cur1, cur2, Vector3d.ZAxis, KmUtil.Tol);
                if (inters.NumIntPoints > 0)
                    return true;

                if (basePline.IntersectWith(cur1, out List<Point3d> inersected, KmUtil.Tol))
                {
                    foreach (Point3d p3d in inersected)
                    {
                        if (!intersectPline.Points.Contains(p3d))
                        {
                            return true;
                        }
                    }
                }
                return false;
            };
            //проверка lines
            var startEndPnts = GetStartEndsPntsForSidePlines(centerPline);

            Vector3d offsetVector = startEndPnts[0] - startEndPnts[1];
            
            // The start probe runs from point 0 to point 1, extended 0.1 past each end. It is also
            // moved 0.1 against the start tangent, so it lies just before the start of the centre
            // line.
            offsetVector = offsetVector.GetNormal() * 0.1;
            Vector3d pVectStart = new Vector3d();
            centerPline.GetFirstDeriv(centerPline.Points.FirstPoint, ref pVectStart);
            pVectStart=pVectStart.GetNormal() * 0.1;

            Polyline3d intersectPline = new Polyline3d();
            intersectPline.Vertices.AddVertex(startEndPnts[0] - offsetVector-pVectStart);
            intersectPline.Vertices.AddVertex(startEndPnts[1] + offsetVector-pVectStart);
            // The probe is checked against both sides and the centre line. The first hit stops the
            // test.
            if (isIntersect(pline2, intersectPline))
            {
                return true;
            }
            if(isIntersect(pline1, intersectPline))
            {
                return true;
            }
            if (isIntersect(centerPline, intersectPline))
            {
                return true;
            }

            offsetVector = startEndPnts[2] - startEndPnts[3];

            offsetVector = offsetVector.GetNormal() * 0.1;
            // The end probe is extended 0.1 past each end in the same way, then shifted 0.1
            // sideways by the cross product of its direction with the Z axis.
            Vector3d normal = offsetVector.CrossProduct(Vector3d.ZAxis);

            intersectPline = new Polyline3d();
            intersectPline.Vertices.AddVertex(startEndPnts[2] - offsetVector-normal);
            intersectPline.Vertices.AddVertex(startEndPnts[3] + offsetVector-normal);
            if (isIntersect(pline2, intersectPline))
            {
                return true;
            }
            if (isIntersect(pline1, intersectPline))
            {
                return true;
            }
            if (isIntersect(centerPline, intersectPline))
            {
                return true;
            }
            return false;
        }

        private void OnCurvedPlateCreate(Point3d pnt)
        {
            List<EntityGeometry> prevValue = new List<EntityGeometry>();
            Matrix3d entEcs;
            ((McEntity)this).GetECS(out entEcs);
            // Edits go to the clone of the contour, in entity-local coordinates. They are
            // committed by _SetLoops_xy only if every check below passes.
            Polyline3d poly = (Polyline3d)m_polyExternalContour_xy.Clone();
            Point3d lclPnt = pnt.TransformBy(entEcs.Inverse());
            int vertexCount = poly.Vertices.Count;
            m_curvedType = CurvedType.Poly;
            // Command 2 extends the polyline with a straight segment. The preview segment from the
            // previous move is removed first: either the last segment, when there are more than
            // m_segmentCount, or the second vertex, when no segment is committed yet.
            if (m_commandID == 2)
            {
                if (poly.Segments.Count > 1 && poly.Segments.Count > m_segmentCount)
                {
                    poly.Segments.RemoveLastSegment();
                }
                else if (m_segmentCount == 0 && poly.Vertices.Count > 1)
                {
                    poly.Vertices.RemoveVertexAt(1);
                }
                LineSeg3d line = new LineSeg3d(poly.Points[poly.Points.Count - 1], lclPnt);

                // A cursor on the last point would produce a zero-length line, so the move is
                // ignored.
                if (line.Degenerated)
                {
                    return;
                }

                // A polyline reduced to one vertex has no segment to append to, so it is rebuilt
                // from two vertices instead.
                if (poly.Vertices.Count == 1)
                {
                    Point3d pnt1 = poly.Vertices[0].Point;
                    poly.Vertices.RemoveVertexAt(0);
                    poly.Vertices.AddVertex(pnt1);
                    poly.Vertices.AddVertex(lclPnt);
                }
                else
                {
                   poly.Segments.AddSegment(line);
                }

                // The new segment is rejected if the offset sides would cross. The stored contour
                // then stays as it was.
                if (IsIntersectCurvedPlate(poly))
                {
                    return;
                }

                DrawDimensionsForLine(line);
            }
            else if (m_commandID == 1)
            {
                // Command 1 adds a tangent arc. A removed preview segment is kept in seg so it can
                // be put back if no arc can be built.
                bool reverseLastSeg = false;
                Curve3d seg = null;
                if (poly.Segments.Count > 1 && poly.Segments.Count > m_segmentCount)
                {
                    seg = poly.Segments[poly.Segments.Count - 1];
                    poly.Segments.RemoveLastSegment();
                    reverseLastSeg = true;
                }
                if (poly.Vertices.Count > 1 && m_segmentCount == 0)
                {
                    poly.Vertices.RemoveVertexAt((uint)(poly.Vertices.Count - 1));
                }

                Point3d p0 = poly.Points[poly.Points.Count - 1];
                Vector3d v0 = Vector3d.XAxis;
                Curve3d curve3d = poly.Segments[poly.Segments.Count - 1];
                if (curve3d != null)
                {
                    // v0 is the tangent direction of the last segment. If it has zero length, no
                    // arc can be oriented, and the move is abandoned.
                    v0 = GetVectorSegments(curve3d);
                    if (v0.IsZeroLength(KmUtil.Tol))
                    {
                        if (reverseLastSeg && seg != null)
                        {
                            poly.Segments.AddCurve(seg, 1, 1);
                        }
                        return;
                    }
                }
                Vector3d v1 = lclPnt - p0;
                // The centre of an arc tangent at p0 lies on the line through p0 along the
                // tangent's normal.
                Vector3d v0Norm = v0.RotateBy(Math.PI / 2, Vector3d.ZAxis);//ортонормаль векторов
                if (v1.IsZeroLength(KmUtil.Tol))
                {
                    return;
                }
                    Line3d nLine = new Line3d(p0, v0Norm);
                    double angle = v0Norm.GetAngleTo(v1, Vector3d.ZAxis);
                    // The chord is turned by the normal-to-chord angle a second time. The line
                    // through the cursor along that direction crosses the normal line at a point
                    // equidistant from p0 and the cursor, which is used as the centre.
                    Vector3d v1roteted = v1.RotateBy(angle, Vector3d.ZAxis);

                    Line3d lLine = new Line3d(lclPnt, v1roteted);
                    Point3d cPnt = new Point3d();

                    // Parallel lines have no crossing, so the midpoint of p0 and the cursor is
                    // used as the centre.
                    if (nLine.IsParallelTo(lLine, KmUtil.Tol))
                    {
                        //LineCreate
                        cPnt = (p0 + lclPnt.GetAsVector()) / 2d;
                    }
                    else
                    {
                        if (!nLine.IntersectWith(lLine, ref cPnt, KmUtil.Tol))
                        {
                            if (reverseLastSeg && seg != null)
                            {
                                poly.Segments.AddCurve(seg);
                            }

                            return;
                        }
                    }

                    double arcAngle = (-lLine.Direction).GetAngleTo(nLine.Direction);

                    double pRadius = cPnt.DistanceTo(p0);

                    double tmpVar = 0;
                    double tmpVar2 = arcAngle;
                    bool acute = false;
                    // acute is set when the chord turns more than 90° away from the tangent. It is
                    // passed on to DrawDimensionsForArc.
                    if (v1.GetAngleTo(v0) > Math.PI / 2) acute = true;
                    Vector3d v3 = cPnt - p0;

                    // A radius set by the user wins: the centre is placed m_dRadius along the
                    // normal, on the side where the computed centre lay. Otherwise the computed
                    // radius is stored rounded to two places, so 12.3456 becomes 12.35, and the
                    // "rad" property is refreshed.
                    if (m_userRadiusChanged)
                    {
                        Vector3d vTemp = v0Norm.GetNormal(KmUtil.Tol);
                        if (!vTemp.IsCodirectionalTo(v3)) vTemp = -vTemp;
                        cPnt = p0 + vTemp * m_dRadius;
                        pRadius = m_dRadius;

                    }
                    else
                    {
                        m_dRadius = Math.Round(pRadius, 2);
                    }

                    InputJig.PropertyInpector.UpdateProperty("rad");

                    // After this flip, v0Norm points from the centre toward p0, so an arc built on
                    // it starts at p0.
                    if (v3.IsCodirectionalTo(v0Norm)) v0Norm = -v0Norm;
                    var tol = KmUtil.Tol;
                    Point3d lastPoint = poly.Points.LastPoint;
                    Vector3d vMouse = lclPnt - lastPoint, temp = new Vector3d();

                    if (!poly.GetFirstDeriv(lastPoint, ref temp, tol)) temp = Vector3d.XAxis;

                    // The Z sign of this cross product tells whether the cursor lies left or right
                    // of the tangent.
                    var perpVect = temp.CrossProduct(vMouse);

                    if (m_userRadiusChanged)
                    {
                        // The arc sweep is twice the angle between the tangent and the chord. A
                        // 30° tangent-chord angle gives a 60° arc.
                        tmpVar2 = temp.GetAngleTo(vMouse);

                        CircArc3d arc2 = new CircArc3d(cPnt, perpVect.GetNormal(tol), v0Norm, pRadius, tmpVar, tmpVar2 * 2);
                        if (poly.Vertices.Count == 1)
                        {
                            poly.Vertices.RemoveVertexAt(0);
                        }
                        poly.Segments.AddSegment(arc2,
                            1, 1, tol);
                    }
                    else
                    {
                        double sigm = RfUtil.SignD(perpVect.Z);
                        double modAngle = temp.GetAngleTo(vMouse);
                        if (KmUtil.Equ(modAngle, Math.PI)) return;
                        // The bulge is tan of half the tangent-chord angle, which is tan of a
                        // quarter of the sweep. A 90° angle gives bulge 1, a half circle. An angle
                        // of π, with the cursor straight back, is skipped.
                        double value = Math.Tan(modAngle / 2);

                        double vtMod = sigm * value;
                        
                        poly.Segments.SetBulgeAt((uint)(poly.Points.Count - 1), vtMod);
                     
                        poly.Points.Add(lclPnt);   
                    }
                    // The segment nearest the cursor is taken as the new arc and passed to
                    // DrawDimensionsForArc.
                    poly.Segments.GetNearestSegment(out Curve3d newCurve, lclPnt);
                    if (IsIntersectCurvedPlate(poly))
                    {
                        return;
                    }

                    DrawDimensionsForArc(newCurve as CircArc3d, lclPnt, acute);
            }
            else if (m_commandID == 10)
            {
                // Command 10 builds an arc through three picked points; see ThreePointArc.
                ThreePointArc(poly, lclPnt);
            }

            CurveCurveInt3d inter = new CurveCurveInt3d();
            // The polyline is also intersected with itself. Any intersection point found here
            // blocks the update.
            inter.Set(poly, poly, Vector3d.ZAxis, KmUtil.Tol);

            if (inter.NumIntPoints > 0)
            {
                return;
            }

            // The contour is stored only after every check has passed, and the database entity is
            // then refreshed.
            this._SetLoops_xy(new LocationLoops(poly), false, m_contourType);
            this.DbEntity.Update();
        }

        private void ThreePointArc(Polyline3d poly, Point3d lclPnt)
        {
            if (m_threePntArc == null) m_threePntArc = new List<Point3d>();

            // The preview is removed as in the other commands. If the stored second point is the
            // current end, it is dropped as well, so the second pick keeps following the cursor
            // until m_segmentCount grows.
            if (poly.Segments.Count > 1 && poly.Segments.Count > m_segmentCount)
            {
                if (m_threePntArc.Count == 2 && poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
                    m_threePntArc.RemoveAt(1);

                poly.Segments.RemoveLastSegment();
            }
            else if (poly.Vertices.Count > 1 && m_segmentCount == 0)
            {
                if (m_threePntArc.Count == 2 && poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
                    m_threePntArc.RemoveAt(1);

                poly.Vertices.RemoveVertexAt((uint)(poly.Vertices.Count - 1));
                // A lone remaining vertex is rebuilt without its bulge.
                if (poly.Vertices.Count == 1)
                {
                    var vertex = poly.Vertices[0];
                    if (!KmUtil.Equ(vertex.Bulge, 0))
                    {
                        var pnt = vertex.Point;
                        poly.Vertices.RemoveVertexAt(0);
                        poly.Vertices.AddVertex(pnt);
                    }
                }

            }

            // The number of stored picks selects the stage. With none, the current end becomes the
            // arc start and nothing is added, but the caller still checks and stores the trimmed
            // polyline.
            if (m_threePntArc.Count < 1)
            {
                Point3d pLast = poly.Points[poly.Points.Count - 1];
                m_threePntArc.Add(pLast);
                return;
            }
            else if (m_threePntArc.Count == 1)
            {
                // The cursor becomes the second point, and a straight preview line is drawn to it.
                m_threePntArc.Add(lclPnt);

                if (poly.Segments.Count == 0)
                {
                    poly.Vertices.AddVertexAt(1, lclPnt);
                    DrawDimensionsForLine(new LineSeg3d(poly.Points[0], poly.Points[1]));
                }
                else
                {
                    LineSeg3d line = new LineSeg3d(poly.Points[poly.Points.Count - 1], lclPnt);
                    poly.Segments.AddSegment(line);

                    DrawDimensionsForLine(line);
                }
            }
            else if (m_threePntArc.Count == 2)
            {
                // The end still sits on the second point, so the preview line is removed,
                // m_segmentCount is reduced and the start vertex is restored if none is left. No
                // arc is added on this move.
                if (poly.Points[poly.Points.Count - 1] == m_threePntArc[1])
                {
                    poly.Segments.RemoveLastSegment();
                    m_segmentCount--;
                    if (poly.Vertices.Count < 1)
                    {
                        poly.Vertices.AddVertex(m_threePntArc[0]);
                    }
                    return;
                }

                // The arc runs from the first pick through the second pick to the cursor.
                var newArc = new CircArc3d(m_threePntArc[0], m_threePntArc[1], lclPnt);
                poly.Segments.AddSegment(newArc,1, 1, KmUtil.Tol);
                DrawDimensionsForArc(newArc, lclPnt, false);
            }
        }

        private void DrawDimensionsForLine(LineSeg3d line)
        {
            if (line == null)
            {
                return;
            }
        }

        private void DrawDimensionsForArc(CircArc3d arc, Point3d pntForAngle_lcs, bool bAngl)
        {
            if (arc == null)
            {
                return;
            }
        }
    }
}
