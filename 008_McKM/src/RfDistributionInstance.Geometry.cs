/*
 * Places a distribution object interactively and builds the geometry it draws: the main view for
 * each presentation mode, the projection views of a bar source, the schematic borders and the
 * bound outline. The trajectory is either a straight segment (LineSeg) or a polyline, and most
 * builders branch on which one is set. GetTrajectoryDistributionMatrices turns m_listRanges, the
 * offsets, m_rAdditionalStep and m_rVerticalDisplacement into one transform per distributed copy.
 * The view and projection builders clone the cached source geometries and contours, or points
 * derived from them, through those transforms. _PlaceObject must add the entity to the document
 * before the source object is chosen and a placement mode runs.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using McKM.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using McUnits = Pelvira.Units;

namespace McKM
{
    public partial class RfDistributionInstance
        : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Adds the entity to the document and picks a source object: a preset static id first,
        /// then the first item of the current selection, then an interactive pick. It then runs the
        /// linear or polyline placement mode. Returns e_Fail if the entity cannot be added, if
        /// there is no trajectory, if the pick is cancelled, or if the entity is left without a
        /// document id.
        /// </summary>
        private hresult _PlaceObject()
        {
            // When this check fails, the method returns without erasing anything.
            if (!McObjectManager.Add2Document(DbEntity) ||
                m_distributionTrajectoryGeom.IsNull())
                return hresult.e_Fail;

            InputJig inputJig = new InputJig();
            // The static id is used once and reset to Null, so a later placement does not reuse
            // it. The selection is cleared so the branch below does not pick it up again.
            // Exceptions from SetObjectToDistribution are swallowed here, so if SourceObjectId is
            // still null the code falls through to the selection or pick path.
            if (s_sourceObjectID != McObjectId.Null)
            {
                try { SetObjectToDistribution(s_sourceObjectID); }
                catch { }

                s_sourceObjectID = McObjectId.Null;
                McObjectManager.SelectionSet.ClearSelection();
            }
            if (SourceObjectId.IsNull)
            {
                List<McObjectId> curSel = McObjectManager.SelectionSet.CurrentSelection;

                McObjectId id2Dist = McObjectId.Null;
                // With nothing selected the user is prompted. A cancelled or empty pick erases the
                // entity that was just added, so no half-placed object stays in the document.
                if (curSel.Count == 0)
                {
                    InputResult result = inputJig.SelectObject(Strings.Rf_SelectDistribElement);
                    if (result.Result != InputResult.ResultCode.Normal || result.ObjectId.IsNull)
                    {
                        DbEntity.Erase();
                        return hresult.e_Fail;
                    }

                    id2Dist = result.ObjectId;
                }
                else
                    id2Dist = curSel[0];

                // Unlike the call in the preset-id branch, exceptions from this call are not
                // caught.
                SetObjectToDistribution(id2Dist);
            }

            if (!SourceObjectId.IsNull)
            {
                // The inspector is given this instance and refreshed before the placement mode
                // starts.
                InputJig.PropertyInpector.SetSource(this);
                InputJig.PropertyInpector.UpdateProperties();

                // A straight trajectory takes priority over a polyline. If neither is set, no mode
                // runs and the entity stays in the document.
                if (m_distributionTrajectoryGeom.LineSeg != null)
                {
                    LinearPlacementMode linearPlacementMode = new LinearPlacementMode(this, inputJig);
                    linearPlacementMode.RunMode();
                }
                else if (m_distributionTrajectoryGeom.Polyline != null)
                {
                    PolylinePlacementMode polylinePlacementMode = new PolylinePlacementMode(this, inputJig);
                    polylinePlacementMode.RunMode();
                }
            }
            else
                DbEntity.Erase();

            // A missing document id after placement counts as failure. The source object's
            // visibility is set back to 1.0 before returning.
            if (DbEntity.DocumentID.IsNull)
            {
                SetSourceObjectVisibility(1.0);
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// FiniteBars and FullView both use the trajectory copies; only FiniteBars passes true,
        /// which thins the copies as GetTrajectoryDistributionMatrices describes. SourceObject
        /// gives only a gray outline and leaves contours null. Any mode not listed returns null for
        /// both outputs.
        /// </summary>
        private List<EntityGeometry> GetDistributionViewGeometry(out List<Polyline3d> contours)
        {
            List<EntityGeometry> result = null;
            contours = null;

            switch (m_presentationMode)
            {
                case RfPresentationMode.SourceObject:
                    result = GetDistributionBoundGeometry(Color.Gray);
                    break;

                case RfPresentationMode.FiniteBars:
                    result = GetTrajectoryDictributedGeometry(true, out contours);
                    break;

                case RfPresentationMode.FullView:
                    result = GetTrajectoryDictributedGeometry(false, out contours);
                    break;

                case RfPresentationMode.Schematic:
                    result = GetSchematicGeometry(out contours);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Dispatches on the source bar's own Projection. Section bars become cut segments, and
        /// Line bars become projected copies, but only on a straight trajectory. No source bar, or
        /// any other projection, gives null with null contours.
        /// </summary>
        private List<EntityGeometry> GetProjectionGeometry(RfProjectionView projection, out List<Polyline3d> contours)
        {
            contours = null;
            RfBarInstance sourceBar = SourceRfBar;
            if (sourceBar is null)
                return null;

            if (sourceBar.Projection == RfProjectionView.Section)
                return GetSectionsProjectionGeometry(projection, out contours);

            if (sourceBar.Projection == RfProjectionView.Line)
            {
                if (m_distributionTrajectoryGeom.LineSeg == null)
                    return null;

                return GetBarProjectionGeometry(projection, out contours);
            }

            return null;
        }

        /// <summary>
        /// Above and Below differ only in the sign of the Z vector. Left and Right share the Y
        /// vector and differ in the sign of the Z vector. Any other projection gives null, which
        /// the caller treats as nothing to draw.
        /// </summary>
        private Plane3d GetPlaneForProjection(RfProjectionView projection)
        {
            switch (projection)
            {
                case RfProjectionView.Above:
                    return new Plane3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis);

                case RfProjectionView.Below:
                    return new Plane3d(Point3d.Origin, -Vector3d.ZAxis, Vector3d.XAxis);

                case RfProjectionView.Left:
                    return new Plane3d(Point3d.Origin, Vector3d.YAxis, -Vector3d.ZAxis);

                case RfProjectionView.Right:
                    return new Plane3d(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The source bar is projected onto the view plane once. A copy of that view is then
        /// translated onto each visible distribution point. Unless m_bProjFromCenter is set, the
        /// whole set is shifted so its lower edge lines up with the source bound.
        /// </summary>
        private List<EntityGeometry> GetBarProjectionGeometry(RfProjectionView projection, out List<Polyline3d> contours)
        {
            contours = null;
            RfBarInstance sourceBar = SourceRfBar;
            if (sourceBar is null || sourceBar.Projection != RfProjectionView.Line)
                return null;

            Plane3d plane = GetPlaneForProjection(projection);
            if (plane is null)
                return null;

            bool bFinite = m_presentationMode == RfPresentationMode.FiniteBars;
            // The plane is transformed by m_projTfm before its normal is used, so the point
            // selection and visibility test see the transformed view direction.
            plane.TransformBy(m_projTfm);
            List<Point3d> points = GetPointsForProjection(plane.Normal, bFinite);
            GetECS(out Matrix3d ecs);
            Matrix3d ecsInverse = ecs.Inverse();
            List<Polyline3d> origContours;
            List<EntityGeometry> barView = sourceBar.GetBarProjectionGeometry(plane, out origContours,
                Colors.ByObject, LineWeights.ByObject, LineTypes.ByObject);
            // The inverse ECS brings the bar view into the same local frame as the points from
            // GetPointsForProjection, which are built from the local source bound.
            foreach (EntityGeometry eg in barView) { eg.TransformBy(ecsInverse); }

            if (origContours != null)
                foreach (Polyline3d pl in origContours) { pl.TransformBy(ecsInverse); }

            List<EntityGeometry> visibleView = new List<EntityGeometry>();
            contours = new List<Polyline3d>();

            // Each copy is moved by (pt - merged centre), so its centre lands on pt. For example,
            // centre (0,5,0) and pt (100,5,0) give a displacement of (100,0,0).
            BoundBlock bndBlock = BoundBlock.Merge(barView.Select(g => g.OrthoBndBlock).ToArray(), true);
            foreach (Point3d pt in points)
            {
                Matrix3d tfm = Matrix3d.Displacement(pt - bndBlock.Center);
                foreach (EntityGeometry barGeom in barView)
                {
                    EntityGeometry newBarGeom = barGeom.Clone() as EntityGeometry;
                    newBarGeom.TransformBy(tfm);
                    visibleView.Add(newBarGeom);
                }

                if (origContours != null)
                    foreach (Polyline3d origCont in origContours)
                    {
                        Polyline3d newCont = origCont.Clone() as Polyline3d;
                        newCont.TransformBy(tfm);
                        contours.Add(newCont);
                    }
            }

            // With no copies there is nothing to align, so the bound merge below is skipped.
            if (visibleView.Count == 0)
                return visibleView;

            // In from-centre mode the copies stay centred on their points.
            if (m_bProjFromCenter)
                return visibleView;

            BoundBlock sourceBndBB = GetSourceObjectsLocalBoundBlock();

            BoundBlock actualBB = BoundBlock.Merge(visibleView.Select(g => g.OrthoBndBlock).ToArray(), true);
            // Both anchors keep their bound centre's X and Z but take the bound's minimum Y, so
            // the shift matches lower edges. A negative additional step lowers the source anchor
            // by its magnitude; for example, min Y 0 with step -150 gives anchor Y -150.
            Point3d sourcePt = sourceBndBB.Center;
            sourcePt.Y = sourceBndBB.MinPoint.Y;
            Point3d actualPt = actualBB.Center;
            actualPt.Y = actualBB.MinPoint.Y;
            if (Util.FLT(m_rAdditionalStep, .0))
                sourcePt.Y += m_rAdditionalStep;

            Matrix3d displMatrix = Matrix3d.Displacement(sourcePt - actualPt);
            foreach (EntityGeometry visEntGeom in visibleView)
                visEntGeom.TransformBy(displMatrix);

            foreach (Polyline3d contour in contours)
                contour.TransformBy(displMatrix);

            return visibleView;
        }

        /// <summary>
        /// Each visible point becomes a segment of the bar's length, centred on the point along the
        /// view direction. RfUtil.SegmentsToRfBarsView turns these segments into bar views using
        /// the bar's diameter and view. The directions are Above -Y, Below +Y, Left +X and Right
        /// -X; any other projection returns null.
        /// </summary>
        private List<EntityGeometry> GetSectionsProjectionGeometry(RfProjectionView projection, out List<Polyline3d> contours)
        {
            contours = null;
            RfBarInstance sourceBar = SourceRfBar;
            if (sourceBar is null || sourceBar.Projection != RfProjectionView.Section)
                return null;

            Vector3d nProjDir = -Vector3d.YAxis;
            switch (projection)
            {
                case RfProjectionView.Above:
                    nProjDir = -Vector3d.YAxis;
                    break;

                case RfProjectionView.Below:
                    nProjDir = Vector3d.YAxis;
                    break;

                case RfProjectionView.Left:
                    nProjDir = Vector3d.XAxis;
                    break;

                case RfProjectionView.Right:
                    nProjDir = -Vector3d.XAxis;
                    break;

                default:
                    return null;
            }

            bool bFinite = m_presentationMode == RfPresentationMode.FiniteBars;
            // GetPointsForProjection applies the inverse ECS to its own copy of the direction.
            // Here the direction is converted again after that call, so the segments are built in
            // the same local frame as the points.
            nProjDir = nProjDir.TransformBy(m_projTfm);
            List<Point3d> points = GetPointsForProjection(nProjDir, bFinite);

            GetInversedECS(out Matrix3d ecsInverse);
            nProjDir = nProjDir.TransformBy(ecsInverse);

            List<LineSeg3d> cutLineSegList = new List<LineSeg3d>();
            // For example, a length of 1200 gives a segment from pt - 600·dir to pt + 600·dir.
            double halfLenght = sourceBar.Length * 0.5;
            foreach (Point3d pt in points)
            {
                LineSeg3d lseg = new LineSeg3d(
                pt - nProjDir * halfLenght,
                pt + nProjDir * halfLenght);

                cutLineSegList.Add(lseg);
            }

            return RfUtil.SegmentsToRfBarsView(cutLineSegList, sourceBar.Diameter,
                sourceBar.View, out contours);
        }

        /// <summary>
        /// Moves the local source-bound centre through every distribution matrix and joins the
        /// results into a polyline in trajectory order. Points hidden behind that polyline along
        /// the view direction are dropped. Each remaining point is slid along the direction to the
        /// level of the merged centre, and points that then coincide within KmUtil.Equ are kept
        /// once.
        /// </summary>
        private List<Point3d> GetPointsForProjection(Vector3d vProjectionDir, bool bFinite)
        {
            List<Matrix3d> matrices = GetTrajectoryDistributionMatrices(bFinite);
            Point3d sourceBndCenter = GetSourceObjectsLocalBoundBlock().Center;

            GetECS(out Matrix3d ecs);
            Matrix3d ecsInverse = ecs.Inverse();
            vProjectionDir = vProjectionDir.TransformBy(ecsInverse);
            List<Point3d> result1 = new List<Point3d>();
            foreach (Matrix3d tfm in matrices)
                result1.Add(sourceBndCenter.TransformBy(tfm));

            BoundBlock bb = BoundBlock.Merge(result1.ToArray(), true);
            Polyline3d trajectory = new Polyline3d();
            foreach (Point3d pt in result1)
                trajectory.Points.Add(pt);

            List<Point3d> result2 = new List<Point3d>();
            for (int i = 0; i < result1.Count; i++)
            {
                Point3d pt = result1[i];
                if (IsNotVisibleForProjection(pt, vProjectionDir, trajectory))
                    continue;//ignore points that can't be visible for current projection

                // For a unit-length direction, this sets the point's component along the direction
                // to the merged centre's. For example, dir (0,1,0), centre Y 50 and pt (100,20,0)
                // give dDist 30 and pt (100,50,0).
                double dDist = vProjectionDir.DotProduct(bb.Center - pt);
                pt += vProjectionDir * dDist;

                if (!result2.Any(p => KmUtil.Equ(pt, p)))
                    result2.Add(pt);
            }

            return result2;
        }

        /// <summary>
        /// pt is a vertex of pline, so a line through it along vProjDir meets the polyline at pt
        /// itself. The point counts as hidden only when there are at least two intersections and
        /// one of them lies on the negative side of the direction, where the dot product with (p -
        /// pt) is below zero.
        /// </summary>
        private static bool IsNotVisibleForProjection(Point3d pt, Vector3d vProjDir, Polyline3d pline)
        {
            Line3d projLine = new Line3d(pt, vProjDir);
            pline.IntersectWith(projLine, out List<Point3d> intersPoints, KmUtil.Tol);
            if (intersPoints is null || intersPoints.Count < 2)
                return false;

            foreach (Point3d p in intersPoints)
            {
                if (Util.FLT(vProjDir.DotProduct(p - pt), .0))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Schematic view for straight trajectories only; a curve gives null. Optional border lines
        /// cross the bound width at each boundary along Y and are joined by two side lines. One
        /// copy of the source geometry is then placed per range.
        /// </summary>
        private List<EntityGeometry> GetSchematicGeometry(out List<Polyline3d> contours)
        {
            if (m_distributionTrajectoryGeom.LineSeg == null)
            {
                contours = null;
                return null;
            }

            BoundBlock bb = GetSourceObjectsLocalBoundBlock();

            List<EntityGeometry> result = new List<EntityGeometry>();
            if (m_bShowSchematicBorders)
            {
                // line0 spans the bound width along X through its centre. The vertical
                // displacement extends the start when negative and the end when positive. For
                // example, width 400, centre X 0 and displacement -50 give a line from -250 to
                // 200.
                Vector3d vXSize = Vector3d.XAxis * bb.SizeByX * 0.5;
                Point3d minPt = bb.Center - vXSize;
                Point3d maxPt = bb.Center + vXSize;
                if (Util.FLT(m_rVerticalDisplacement, .0))
                    minPt += Vector3d.XAxis * m_rVerticalDisplacement;

                if (Util.FGT(m_rVerticalDisplacement, .0))
                    maxPt += Vector3d.XAxis * m_rVerticalDisplacement;

                LineSeg3d line0 = new LineSeg3d(minPt, maxPt);

                List<LineSeg3d> lines = new List<LineSeg3d>();
                double dCurDispl = 0.0;

                // Negative positions are built backwards. A negative additional step is placed at
                // -|step|, then the start offset is inserted at index 0 beyond it, so lines[0] is
                // always the farthest back. For example, step -100 and offset 50 give lines at
                // -150 and -100, in that order.
                if (Util.FLT(m_rAdditionalStep, .0))
                {
                    dCurDispl += Math.Abs(m_rAdditionalStep);
                    lines.Add(GetDisplacementLine(line0, -Vector3d.YAxis * dCurDispl));
                }

                if (!Util.FEQ(m_rStartOffset, .0))
                {
                    dCurDispl += m_rStartOffset;
                    lines.Insert(0, GetDisplacementLine(line0, -Vector3d.YAxis * dCurDispl));
                }

                lines.Add(new LineSeg3d(line0));
                double dMaxDispl = .0;

                // Boundaries accumulate forward. Each range's margin adds a line, except for the
                // first range, and each range's length adds another. For example, ranges (len
                // 1000) and (margin 200, len 500) give lines at 1000, 1200 and 1700.
                for (int i = 0; i < m_listRanges.Count; i++)
                {
                    RfRange range = m_listRanges[i];

                    if (i != 0 && !Util.FEQ(range.Margin, .0))
                    {
                        dMaxDispl += range.Margin;
                        lines.Add(GetDisplacementLine(line0, Vector3d.YAxis * dMaxDispl));
                    }

                    dMaxDispl += range.Length;
                    lines.Add(GetDisplacementLine(line0, Vector3d.YAxis * dMaxDispl));
                }

                if (Util.FGT(m_rAdditionalStep, .0))
                {
                    dMaxDispl += m_rAdditionalStep;
                    lines.Add(GetDisplacementLine(line0, Vector3d.YAxis * dMaxDispl));
                }

                if (!Util.FEQ(m_rEndOffset, .0))
                {
                    dMaxDispl += m_rEndOffset;
                    lines.Add(GetDisplacementLine(line0, Vector3d.YAxis * dMaxDispl));
                }

                // The two side lines join the start and end points of the first and last lines to
                // close the frame. line0 is always present, so any offset or range makes the count
                // greater than one.
                if (lines.Count > 1)
                {
                    LineSeg3d l0 = lines[0];
                    LineSeg3d last = lines[lines.Count - 1];
                    lines.Add(new LineSeg3d(l0.StartPoint, last.StartPoint));
                    lines.Add(new LineSeg3d(l0.EndPoint, last.EndPoint));
                }

                // The border style is read from numbered parameters, falling back to ByObject and
                // an empty line type name.
                Color color = RfUtil.GetPMColorParamOrDefault(30026, Colors.ByObject);
                int weight = RfUtil.GetPMInt32ParamOrDefault(30027, LineWeights.ByObject);
                string lineTypeStr = RfUtil.GetPMStringParamOrDefault(30028, "");
                foreach (LineSeg3d lineSeg in lines)
                {
                    EntityGeometry egLine = new EntityGeometry(lineSeg);
                    egLine.Color = color;
                    egLine.Weight = weight;
                    egLine.LineTypeName = lineTypeStr;

                    result.Add(egLine);
                }
            }

            // Bar copies use the same margin and length accumulation as the borders, but ignore
            // the start offset and additional step. Each copy sits at its range start plus
            // SchematicBarOffset and is shifted in X by the vertical displacement. With the ranges
            // above and zero offsets, the copies sit at Y 0 and 1200.
            contours = new List<Polyline3d>();
            double curBarsDispl = 0.0;
            for (int i = 0; i < m_listRanges.Count; i++)
            {
                RfRange range = m_listRanges[i];

                if (i != 0 && !Util.FEQ(range.Margin, .0))
                    curBarsDispl += range.Margin;

                Matrix3d tfm = Matrix3d.Displacement(Vector3d.YAxis * (curBarsDispl + range.SchematicBarOffset) +
                    Vector3d.XAxis * m_rVerticalDisplacement);

                foreach (EntityGeometry barGeom in m_listSourceObjectGeometries)
                {
                    EntityGeometry newBarGeom = barGeom.Clone() as EntityGeometry;
                    newBarGeom.TransformBy(tfm);
                    result.Add(newBarGeom);
                }

                foreach (Polyline3d origCont in m_listSourceObjectsContours)
                {
                    Polyline3d newCont = origCont.Clone() as Polyline3d;
                    newCont.TransformBy(tfm);
                    contours.Add(newCont);
                }

                curBarsDispl += range.Length;
            }

            return result;
        }

        /// <summary>
        /// Works on a copy, so line0 stays unchanged for the next call.
        /// </summary>
        private LineSeg3d GetDisplacementLine(LineSeg3d originSeg, Vector3d vDispl)
        {
            LineSeg3d seg = new LineSeg3d(originSeg);
            seg.TransformBy(Matrix3d.Displacement(vDispl));
            return seg;
        }

        /// <summary>
        /// Straight case: corners 0 and 1 of the 2D bound move back along Y by the start offset
        /// plus the magnitude of a negative additional step. Corners 2 and 3 move forward by the
        /// ranges' total length plus the end offset plus a positive step. For example, start offset
        /// 50 with step -100 moves corners 0 and 1 back by 150.
        /// </summary>
        private List<EntityGeometry> GetDistributionBoundGeometry(Color boundColor)
        {
            List<EntityGeometry> result = new List<EntityGeometry>();
            BoundBlock bb = GetSourceObjectsLocalBoundBlock();
            if (m_distributionTrajectoryGeom.LineSeg != null)
            {
                Vector3d vDispl = Vector3d.YAxis;
                double dMinDispl = m_rStartOffset;
                if (Util.FLT(m_rAdditionalStep, .0))
                    dMinDispl += Math.Abs(m_rAdditionalStep);

                Point3d[] pts = bb.Get2dCorners();
                pts[0] -= vDispl * dMinDispl;
                pts[1] -= vDispl * dMinDispl;

                double dMaxDispl = GetDiapasonsLength() + m_rEndOffset;
                if (Util.FGT(m_rAdditionalStep, .0))
                    dMaxDispl += m_rAdditionalStep;

                pts[2] += vDispl * dMaxDispl;
                pts[3] += vDispl * dMaxDispl;

                Vector3d vecVert = Vector3d.XAxis * m_rVerticalDisplacement;
                // A negative displacement moves corners 0 and 3, and a positive one moves corners
                // 1 and 2, matching the line0 extension in the schematic view.
                if (Util.FLT(m_rVerticalDisplacement, .0))
                {
                    pts[0] += vecVert;
                    pts[3] += vecVert;
                }

                if (Util.FGT(m_rVerticalDisplacement, .0))
                {
                    pts[1] += vecVert;
                    pts[2] += vecVert;
                }

                Polyline3d pl = new Polyline3d(pts);
                pl.SetClosed(true);
                result.Add(new EntityGeometry(pl) { Color = boundColor });
            }
            else
            {
                // Curve case: the matrix list always contains Identity, so matrices[0] exists. One
                // chain takes corner 0 of the first copy, then corner 3 of each later copy; the
                // other takes corner 1, then corner 2. The first chain then takes the other's last
                // point, has the other chain appended, and is closed.
                List<Matrix3d> matrices = GetTrajectoryDistributionMatrices(false);
                Polyline3d plns1 = new Polyline3d();
                Polyline3d plns2 = new Polyline3d();
                BoundBlock bbBlock = new BoundBlock(bb);
                bbBlock.TransformBy(matrices[0]);
                Point3d[] bbPts = bbBlock.Get2dCorners();
                plns1.Points.Add(bbPts[0]);
                plns2.Points.Add(bbPts[1]);
                for (int i = 1; i < matrices.Count; i++)
                {
                    BoundBlock b = new BoundBlock(bb);
                    b.TransformBy(matrices[i]);
                    Point3d[] pts = b.Get2dCorners();
                    plns1.Points.Add(pts[3]);
                    plns2.Points.Add(pts[2]);
                }
                plns1.Points.Add(plns2.Points.LastPoint);
                plns1.AddGeometry(plns2);
                plns1.SetClosed(true);

                result.Add(new EntityGeometry(plns1) { Color = boundColor });
            }

            return result;
        }

        /// <summary>
        /// Produces one clone of every cached source geometry and contour per matrix, in matrix
        /// order; onlyFinite is passed straight through.
        /// </summary>
        private List<EntityGeometry> GetTrajectoryDictributedGeometry(bool onlyFinite, out List<Polyline3d> contours)
        {
            List<EntityGeometry> result = new List<EntityGeometry>();
            contours = new List<Polyline3d>();

            List<Matrix3d> matrices = GetTrajectoryDistributionMatrices(onlyFinite);
            for (int i = 0; i < matrices.Count; ++i)
            {
                foreach (EntityGeometry barGeom in m_listSourceObjectGeometries)
                {
                    EntityGeometry newBarGeom = barGeom.Clone() as EntityGeometry;
                    newBarGeom.TransformBy(matrices[i]);
                    result.Add(newBarGeom);
                }

                foreach (Polyline3d origCont in m_listSourceObjectsContours)
                {
                    Polyline3d newCont = origCont.Clone() as Polyline3d;
                    newCont.TransformBy(matrices[i]);
                    contours.Add(newCont);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one transform per copy, in trajectory order: an optional copy before the start
        /// for a negative additional step, Identity for the start, one copy per non-first margin,
        /// the step copies, and an optional copy after the end for a positive step. On a straight
        /// segment the copies alternate: even ones subtract vecVert, odd ones subtract
        /// GetNextDisplacement's other vector.
        /// </summary>
        public List<Matrix3d> GetTrajectoryDistributionMatrices(bool onlyFinite)
        {
            List<Matrix3d> result = new List<Matrix3d>();

            if (m_distributionTrajectoryGeom.LineSeg != null)
            {
                Vector3d dir = m_distributionTrajectoryGeom.LineSeg.Direction.GetNormal();
                Vector3d vecVert = dir.GetPerpendicularVector() * m_rVerticalDisplacement;
                // This copy always subtracts vecVert and does not advance the parity.
                if (Util.FLT(m_rAdditionalStep, .0))
                    result.Add(Matrix3d.Displacement(dir * m_rAdditionalStep - vecVert));

                result.Add(Matrix3d.Identity);
                bool bEven = true;
                double curDispl = .0;

                for (int i = 0; i < m_listRanges.Count; i++)
                {
                    RfRange range = m_listRanges[i];
                    if (i != 0 && !Util.FEQ(range.Margin, .0))
                    {
                        curDispl += range.Margin;
                        result.Add(Matrix3d.Displacement(dir * curDispl - GetNextDisplacement(vecVert, ref bEven)));
                    }

                    int lastStep = range.StepsCount - 1;
                    for (int j = 0; j < range.StepsCount; ++j)
                    {
                        curDispl += range.StepLength;
                        // With onlyFinite, only the last step of each range is kept, but skipped
                        // steps still flip the parity. For example, 3 steps of 200 reach 200, 400
                        // and 600; only 600 is added, and it has the same parity as in the full
                        // view.
                        if (!onlyFinite || lastStep == j)
                            result.Add(Matrix3d.Displacement(dir * curDispl - GetNextDisplacement(vecVert, ref bEven)));
                        else
                            bEven = !bEven;
                    }
                }

                if (Util.FGT(m_rAdditionalStep, .0))
                    result.Add(Matrix3d.Displacement(dir * (curDispl + m_rAdditionalStep) - GetNextDisplacement(vecVert, ref bEven)));
            }
            else
            {
                // On a curve, distances are arc lengths handled by
                // GetCurveTrajectoryMatrixAtDistance. Here onlyFinite adds one copy at each range
                // end, using range.Length, instead of one per step.
                if (Util.FLT(m_rAdditionalStep, .0))
                    result.Add(GetCurveTrajectoryMatrixAtDistance(m_rAdditionalStep));

                result.Add(Matrix3d.Identity);
                double curDispl = .0;

                for (int i = 0; i < m_listRanges.Count; i++)
                {
                    RfRange range = m_listRanges[i];
                    if (i != 0 && !Util.FEQ(range.Margin, .0))
                    {
                        curDispl += range.Margin;
                        result.Add(GetCurveTrajectoryMatrixAtDistance(curDispl));
                    }

                    if (onlyFinite)
                    {
                        curDispl += range.Length;
                        result.Add(GetCurveTrajectoryMatrixAtDistance(curDispl));
                    }
                    else
                    {
                        for (int j = 0; j < range.StepsCount; ++j)
                        {
                            curDispl += range.StepLength;
                            result.Add(GetCurveTrajectoryMatrixAtDistance(curDispl));
                        }
                    }
                }

                if (Util.FGT(m_rAdditionalStep, .0))
                    result.Add(GetCurveTrajectoryMatrixAtDistance(curDispl + m_rAdditionalStep));
            }

            return result;
        }

        /// <summary>
        /// Returns vDispl on an even turn and Vector3d.Identity otherwise, flipping the flag each
        /// call.
        /// </summary>
        private Vector3d GetNextDisplacement(Vector3d vDispl, ref bool bEven)
        {
            Vector3d vD = bEven ? vDispl : Vector3d.Identity;
            bEven = !bEven;
            return vD;
        }

        /// <summary>
        /// Translates from the curve start to the point at arc length distance. A negative distance
        /// extends along the start tangent, and a distance past the total length extends along the
        /// end tangent. For example, total length 1000 and distance 1100 give the end point plus
        /// 100 times the end tangent. A null curve gives Identity.
        /// </summary>
        private Matrix3d GetCurveTrajectoryMatrixAtDistance(double distance)
        {
            Curve3d curve = m_distributionTrajectoryGeom.AsCurve();
            if (curve is null)
                return Matrix3d.Identity;

            Interval range = curve.GetInterval();
            Point3d ptStart = curve.EvalPoint(range.Lower, 1, out var derivatives);
            // Falls back to the Y axis when no derivative is returned.
            Vector3d vYAxis = derivatives.Count > 0 ? derivatives[0].GetNormal() : Vector3d.YAxis;

            Point3d endPt;
            Vector3d tangent;
            double totalLength = curve.Length(range.Lower, range.Upper);
            if (Util.FLT(distance, .0))
            {
                tangent = vYAxis;
                endPt = ptStart + tangent * distance;
            }
            else if (Util.FGT(distance, totalLength))
            {
                Point3d ptEnd = curve.EvalPoint(range.Upper, 1, ref derivatives);
                tangent = derivatives.Count > 0 ? derivatives[0].GetNormal() : vYAxis;
                endPt = ptEnd + tangent * (distance - totalLength);
            }
            else
            {
                double parameter = curve.ParamAtLength(range.Lower, distance);
                endPt = curve.EvalPoint(parameter, 1, ref derivatives);
                tangent = derivatives.Count > 0 ? derivatives[0].GetNormal() : vYAxis;
            }

            Matrix3d matrix = Matrix3d.Displacement(endPt - ptStart);

            // With m_bRotatePerpendicularly set, the copy also turns with the curve. It is rotated
            // about endPt, around the cross product of the start and local tangents, by the angle
            // between them.
            if (m_bRotatePerpendicularly)
            {
                double angle = tangent.GetAngleTo(vYAxis);
                // A near-zero angle skips the rotation, which also avoids normalizing an almost
                // zero cross product.
                if (!Util.FEQ(Math.Abs(angle), .0))
                {
                    Matrix3d rotation = Matrix3d.Rotation(angle, vYAxis.CrossProduct(tangent).GetNormal(), endPt);
                    return matrix.PreMultiplyBy(rotation);
                }
            }

            return matrix;
        }
    }
}
