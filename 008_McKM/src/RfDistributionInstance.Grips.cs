/*
 * Builds the interactive grips of a reinforcement distribution instance and handles its transform,
 * explode, erase and placement. GetGripPoints takes a bound block in local coordinates and places
 * each grip through the ECS matrix or through a trajectory matrix at a start or end distance. Each
 * grip delegate then changes offsets, the source bar length or the entity position. OnTransform
 * accumulates every transform and moves the source entity unless IsCopySession reports a copy,
 * caching that session in m__iCopySession. OnExplode clones the source bar for each cut axis
 * polyline and registers a task that adds the clones to the project. The flagged PlaceObject
 * clones the bar of the object named by m__strID and runs a point jig, then the parameterless
 * overload wraps _PlaceObject in m__bInPlaceMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM
{
    public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Returns false only when there is no source entity; every other path returns true, even
        /// when only the context-menu grip has been added. Grip positions are worked out in local
        /// coordinates and then mapped by ecsTfm or by a trajectory matrix that already includes
        /// ecsTfm.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            McDbEntity entSrc = SourceDbEntity;
            if (entSrc == null)
            {
                return false;
            }
            Matrix3d ecsTfm;
            GetECS(out ecsTfm);
            BoundBlock bb;
            // The bound block of a linear bar is preferred; when that call yields null, the bound
            // block of the source objects in local coordinates is used instead.
            GetBoundBlockFromLinearBar(out bb);
            if (bb == null)
            {
                bb = GetSourceObjectsLocalBoundBlock();
            }
            Point3d pntBbCenter = bb.Center;
            Vector3d bbDir1 = bb.Direction1;

            {
                // The context-menu grip sits a quarter of Direction1 back from the center and is
                // lifted along local Y by 0.8 of the first diapason step; a step of 100 lifts it
                // by 80.
                Point3d pntSrcCenter = pntBbCenter -
                    bbDir1 * 0.25 + Vector3d.YAxis * FirstDiapason.StepLength * 0.8;
                Point3d pntSrcCenterEcs = pntSrcCenter.TransformBy(ecsTfm);
                var gri = GetContextMenuGrip(pntSrcCenterEcs);
                info.AppendGrip(gri);
            }
            {
                // Outside the front projection only a move grip at the world bounding box center
                // is offered, and the method returns before any offset, corner, length or mirror
                // grip is added.
                if (m_projection != RfProjectionView.Front)
                {
                    McSmartGrip<RfDistributionInstance> gr_pj
                        = new McSmartGrip<RfDistributionInstance>(this.DbEntity.BoundingBox.Center);
                    gr_pj.MoveGrip = (obj, _grip, offset) =>
                    {
                        obj.DbEntity.Transform(Matrix3d.Displacement(offset));
                    };
                    info.AppendGrip(gr_pj);
                    return true;
                }

                // In SourceObject presentation nothing beyond the context-menu grip is added.
                if (m_presentationMode == RfPresentationMode.SourceObject)
                {
                    return true;
                }
                Matrix3d ecsInv = ecsTfm.Inverse();
                // With a snap section, each range places its grips around the bound block center,
                // and the two offset grips sit on the trajectory at distance 0 and at the full
                // diapason length. Both pass true for bApplyToSnap, so a drag goes through the
                // clamped snap logic in GetOffsetGrip.
                if (ContainsSnapSection())
                {
                    foreach (var rfr in m_listRanges)
                    {
                        rfr.GetGripPoints(info, pntBbCenter, ecsTfm);
                    }

                    // offset at distance 0
                    Matrix3d matTrajectoryAtStart =
                        GetCurveTrajectoryMatrixAtDistance(0)
                            .PreMultiplyBy(ecsTfm);
                    // The start grip gets local Y through ecsTfm alone, while the end grip below
                    // gets negated local Y through the end trajectory matrix; a drag along the
                    // passed vector increases the offset.
                    Vector3d vecBbSecondDirTfm = Vector3d.YAxis.TransformBy(ecsTfm);
                    Point3d pntBbEdge = pntBbCenter + bbDir1 * 0.5;
                    info.AppendGrip(
                        GetOffsetGrip(pntBbEdge.TransformBy(matTrajectoryAtStart),
                        vecBbSecondDirTfm, true, true)
                        );
                    // offset at last distribution distance
                    double rDiapasonsLength = GetDiapasonsLength();
                    Matrix3d matTrajectoryAtEnd =
                        GetCurveTrajectoryMatrixAtDistance(rDiapasonsLength)
                            .PreMultiplyBy(ecsTfm);
                    Vector3d vecBbSecondDirTfmEnd = Vector3d.YAxis.TransformBy(matTrajectoryAtEnd);
                    Point3d pntBbEdgeEnd = pntBbCenter + bbDir1 * 0.5;
                    info.AppendGrip(GetOffsetGrip(pntBbEdgeEnd.TransformBy(matTrajectoryAtEnd), -vecBbSecondDirTfmEnd, false, true));
                }
                else
                {
                    // Without a snap section, ranges are anchored at the point of the source
                    // entity nearest the bound block center, found in ECS and brought back to
                    // local coordinates with ecsInv.
                    Point3d pntBbCenterEcs = pntBbCenter.TransformBy(ecsTfm);
                    Point3d pntNearestEcs = entSrc.GetNearestPoint(pntBbCenterEcs);
                    Point3d pntNearestLocal = pntNearestEcs.TransformBy(ecsInv);
                    foreach (var rfr in m_listRanges)
                    {
                        rfr.GetGripPoints(info, pntNearestLocal, ecsTfm);
                    }
                    // The start trajectory matrix is taken at a negative distance: the start
                    // offset, plus the absolute additional step when that step is negative; a
                    // start offset of 30 and a step of -20 give distance -50.
                    double rStartOffset = m_rStartOffset;
                    if (Util.FLT(m_rAdditionalStep, 0))
                    {
                        rStartOffset += Math.Abs(m_rAdditionalStep);
                    }
                    Matrix3d matTrajectoryAtStart = GetCurveTrajectoryMatrixAtDistance(-rStartOffset).PreMultiplyBy(ecsTfm);

                    // A positive vertical displacement moves the upper corner point along local X
                    // and a negative one moves the lower corner point the other way. With
                    // displacement 0 both stay half of Direction1 from the center.
                    Vector3d vecVerticalDisplacement = Vector3d.XAxis * Math.Abs(m_rVerticalDisplacement);
                    Point3d pntBbCenterMoved = pntBbCenter;
                    pntBbCenterMoved = pntBbCenter + bbDir1 * 0.5;
                    if (Util.FGT(m_rVerticalDisplacement, 0))
                    {
                        pntBbCenterMoved += vecVerticalDisplacement;
                    }
                    Point3d lowerPoint = pntBbCenter - bbDir1 * 0.5;
                    if (Util.FLT(m_rVerticalDisplacement, 0))
                    {
                        lowerPoint -= vecVerticalDisplacement;
                    }
                    // One range with zero steps counts as a single step; then the corner grips and
                    // the reverse button are left out, but both offset grips are still added.
                    bool bSingleStep = (m_listRanges.Count == 1 && FirstDiapason.StepsCount == 0);
                    if (!bSingleStep)
                    {
                        McSmartGrip<RfDistributionInstance> gripCenterFirst =
                        new McSmartGrip<RfDistributionInstance>(pntBbCenterMoved.TransformBy(matTrajectoryAtStart));
                        gripCenterFirst.MoveGrip += MoveCornerGrip;

                        McSmartGrip<RfDistributionInstance> gripLowerFirst =
                            new McSmartGrip<RfDistributionInstance>(lowerPoint.TransformBy(matTrajectoryAtStart));
                        gripLowerFirst.MoveGrip += MoveCornerGrip;

                        info.AppendGrip(gripCenterFirst);
                        info.AppendGrip(gripLowerFirst);

                        // setting reverse trajectory grip
                        Point3d pntReverseTrajPos = pntBbCenterMoved + Vector3d.XAxis * 50;
                        McSmartGrip<RfDistributionInstance> gripReverse =
                            new McSmartGrip<RfDistributionInstance>(pntReverseTrajPos.TransformBy(matTrajectoryAtStart));
                        gripReverse.Appearance = McBaseGrip.GripAppearance.SwitchOn;
                        gripReverse.Direction = -Vector3d.YAxis.TransformBy(ecsTfm);
                        gripReverse.Type = McBaseGrip.GripType.Button;
                        gripReverse.OnCommand = delegate (RfDistributionInstance obj, int commandId, McBaseGrip _grip)
                        {
                            obj.SetReverseTrajectroy(!obj.ReverseTrajectory);
                        };
                        info.AppendGrip(gripReverse);
                    }
                    {
                        // The start offset grip, a quarter of Direction1 below the center, passes
                        // -Y and false for bApplyToSnap, so a drag changes StartOffset directly.
                        var vecSwapDir = Vector3d.YAxis.TransformBy(ecsTfm);
                        Point3d lowerPointPlus = pntBbCenter - bbDir1 * 0.25;
                        info.AppendGrip(GetOffsetGrip(lowerPointPlus.TransformBy(matTrajectoryAtStart), -vecSwapDir, true, false));
                    }

                    // The end distance is the diapason length plus the end offset, plus the
                    // additional step only when it is positive; a length of 1000, an end offset of
                    // 30 and a step of 20 give 1050. A negative step is therefore spent at the
                    // start, a positive one at the end.
                    double rDiapasonsLength = GetDiapasonsLength();
                    double rEndOffset = rDiapasonsLength + m_rEndOffset;
                    if (Util.FGT(m_rAdditionalStep, 0))
                    {
                        rEndOffset += m_rAdditionalStep;
                    }
                    Matrix3d matTrajectoryAtEnd = GetCurveTrajectoryMatrixAtDistance(rEndOffset).PreMultiplyBy(ecsTfm);

                    // segment end angle grip
                    if (!bSingleStep)
                    {
                        McSmartGrip<RfDistributionInstance> gripCenterSecond =
                        new McSmartGrip<RfDistributionInstance>(pntBbCenterMoved.TransformBy(matTrajectoryAtEnd));
                        gripCenterSecond.MoveGrip += MoveCornerGrip;

                        McSmartGrip<RfDistributionInstance> gripLowerSecond =
                            new McSmartGrip<RfDistributionInstance>(lowerPoint.TransformBy(matTrajectoryAtEnd));
                        gripLowerSecond.MoveGrip += MoveCornerGrip;

                        info.AppendGrip(gripCenterSecond);
                        info.AppendGrip(gripLowerSecond);
                    }


                    {
                        Vector3d vecSwapDir = Vector3d.YAxis.TransformBy(matTrajectoryAtEnd);
                        Point3d pntBbEdge = pntBbCenter + bbDir1 * 0.25;
                        info.AppendGrip(GetOffsetGrip(pntBbEdge.TransformBy(matTrajectoryAtEnd), vecSwapDir, false, false));
                    }

                    {
                        // When a linear object exists, two length grips, one for each segment end,
                        // are placed at the trajectory midpoint, with the segment brought into
                        // local coordinates by ecsInv.
                        if (ContainsLinearObject(out var lsEcs))
                        {
                            var matEcsAtDistance = GetCurveTrajectoryMatrixAtDistance(rDiapasonsLength * 0.5)
                            .PreMultiplyBy(ecsTfm);
                            LineSeg3d lsLocal = new LineSeg3d(lsEcs);
                            lsLocal.TransformBy(ecsInv);
                            info.AppendGrip(GetLineLengthGrip(matEcsAtDistance, true, lsLocal, lsEcs));
                            info.AppendGrip(GetLineLengthGrip(matEcsAtDistance, false, lsLocal, lsEcs));
                        }
                    }
                }
            }
            {
                // The mirror button is offered only without a linear object; it sits 0.6 of
                // Direction1 below the center. Its command mirrors the object through OnTransform
                // about the line through the ECS origin along ECS Y, using the ecsTfm captured
                // when the grip was built.
                if (!ContainsLinearObject())
                {
                    Point3d pntCenter = pntBbCenter - bbDir1 * 0.6;
                    McSmartGrip<RfDistributionInstance> gripRotation = new McSmartGrip<RfDistributionInstance>(pntCenter.TransformBy(ecsTfm));
                    gripRotation.Appearance = McBaseGrip.GripAppearance.SwitchOn;
                    gripRotation.Direction = bbDir1.GetNormal().TransformBy(ecsTfm);
                    gripRotation.Type = McBaseGrip.GripType.Button;
                    gripRotation.OnCommand = (obj, commandId, grip) =>
                    {
                        Point3d pntOrigin = Point3d.Origin;
                        Vector3d vecYDir = Vector3d.YAxis;
                        Matrix3d matMirror = Matrix3d.Mirroring(new Line3d(pntOrigin.TransformBy(ecsTfm), vecYDir.TransformBy(ecsTfm)));
                        obj.OnTransform(matMirror);
                    };
                    info.AppendGrip(gripRotation);
                }
            }
            return true;
        }
        /// <summary>
        /// Creates an arrow grip at the start or end of the local segment, with the grip direction
        /// reversed for the start so it points away from the segment. The delegate measures each
        /// drag along that captured world direction.
        /// </summary>
        private McSmartGrip<RfDistributionInstance> GetLineLengthGrip(
            Matrix3d matOffset, bool startPoint, LineSeg3d lsLocal, LineSeg3d lsECS)
        {
            Point3d pntGripOriginWcsNoScale = startPoint ? lsLocal.StartPoint : lsLocal.EndPoint;
            Vector3d vecGripDirection = startPoint ? -lsLocal.Direction : lsLocal.Direction;
            Vector3d vecGripDirectionWcs = vecGripDirection.TransformBy(matOffset).GetNormal();
            McSmartGrip<RfDistributionInstance> grip =
                new McSmartGrip<RfDistributionInstance>(pntGripOriginWcsNoScale.TransformBy(matOffset));
            grip.Appearance = McBaseGrip.GripAppearance.Arrow;
            grip.Direction = vecGripDirectionWcs.GetPerpendicularVector();
            grip.MoveGrip = delegate (RfDistributionInstance obj, McBaseGrip mcgrip, Vector3d offset)
            {
                obj.TryModify();
                // bar position modification
                var bar = obj.SourceRfBar;
                // A resident object with a source bar projects the drag onto the grip direction in
                // the bar's own ECS and changes the bar length by that amount, passing the negated
                // startPoint flag to SetLength. A drag of 15 along the grip direction lengthens
                // the bar by 15; a near-zero projection returns before Update.
                if (!obj.ID.IsNull && bar != null)
                {
                    bar.GetECS(out var tfm);
                    Matrix3d invTfm = tfm.Inverse();
                    var u = vecGripDirectionWcs.TransformBy(invTfm).GetNormal();
                    Vector3d offsetScaled = offset.TransformBy(invTfm);
                    double dLengthSwap = u.DotProduct(offsetScaled);
                    if (Util.FEQ(dLengthSwap, 0))
                    {
                        return;
                    }
                    bar.SetLength(bar.Length + dLengthSwap, !startPoint);
                }
                else
                {
                    // Otherwise the drag stretches the segment about its opposite, fixed end: the
                    // projected drag divided by the segment length scales the axis vector. A
                    // length of 200 and a drag of 20 give rDeltaScale 0.1, so the axis maps to 1.1
                    // times itself while both perpendicular axes stay unchanged.
                    double rLinearBarLength = lsECS.Length;
                    if (Util.FEQ(rLinearBarLength, 0))
                    {
                        return;
                    }
                    Vector3d vecDirRotAxis = lsECS.Direction;
                    Vector3d vecDirPerpVec = lsECS.Direction.GetPerpendicularVector();
                    Vector3d vecDirPerpVec2 = vecDirRotAxis.CrossProduct(vecDirPerpVec).GetNormal();
                    Point3d pntFixed = startPoint ? lsECS.EndPoint : lsECS.StartPoint;

                    double rDeltaScale = (vecGripDirectionWcs.DotProduct(offset)) / rLinearBarLength;

                    Matrix3d tfm = Matrix3d.AlignCoordinateSystem(
                        pntFixed,
                        vecDirRotAxis,
                        vecDirPerpVec,
                        vecDirPerpVec2,
                        pntFixed,
                        vecDirRotAxis + vecDirRotAxis * rDeltaScale,
                        vecDirPerpVec,
                        vecDirPerpVec2);
                    // An object not yet in the database applies the stretch to each cached source
                    // geometry, conjugated by its ECS so it acts in local coordinates; a resident
                    // object transforms its source entity instead.
                    if (obj.ID.IsNull)
                    {
                        obj.GetECS(out var tfmEcs);
                        Matrix3d tfmEcsInverse = tfmEcs.PreMultiplyBy(tfm).PreMultiplyBy(tfmEcs.Inverse());
                        foreach (var gc in obj.m_listSourceObjectGeometries)
                        {
                            gc.TransformBy(tfmEcsInverse);
                        }
                    }
                    else
                    {
                        obj.TransformSourceObjectGeometry(tfm);
                    }
                }

                obj.DbEntity.Update();
            };
            return grip;
        }
        /// <summary>
        /// The drag and the tangent are both brought into local coordinates with the inverse ECS,
        /// and their dot product gives the signed offset change rLengthSwap.
        /// </summary>
        private McSmartGrip<RfDistributionInstance> GetOffsetGrip(Point3d position, Vector3d tangent, bool isStart, bool bApplyToSnap)
        {
            McSmartGrip<RfDistributionInstance> grip_offset =
                new McSmartGrip<RfDistributionInstance>(position);
            grip_offset.Appearance = McBaseGrip.GripAppearance.Arrow;
            grip_offset.Direction = tangent.GetPerpendicularVector();
            grip_offset.MoveGrip = delegate (RfDistributionInstance obj, McBaseGrip grip, Vector3d offset)
            {
                obj.GetInversedECS(out var tfm);
                Vector3d vecOffsetScaled = offset.TransformBy(tfm);
                Vector3d vecGripDistEcs = tangent.TransformBy(tfm);
                double rLengthSwap = vecOffsetScaled.DotProduct(vecGripDistEcs);
                // Without snap, the projection is simply added to StartOffset or EndOffset.
                if (!bApplyToSnap)
                {
                    if (isStart)
                    {
                        obj.StartOffset += rLengthSwap;
                    }
                    else
                    {
                        obj.EndOffset += rLengthSwap;
                    }
                }
                else
                {
                    // Snap changes need a resident object. The base distance is the length of the
                    // snap segment; it stays at -1 when no segment can be computed, which turns
                    // off both clamps below.
                    var dstObjId = obj.ID;
                    if(dstObjId.IsNull)
                    {
                        return;
                    }
                    double dBaseDistance = -1;
                    RfBarInstance bar = obj.SourceRfBar;
                    if (bar != null && 
                        bar.SnapParameter.CalculateSegment(out var crvSnap))
                    {
                        Interval intv = crvSnap.GetInterval();
                        dBaseDistance = crvSnap.Length(intv.Lower, intv.Upper, KmUtil.dTol);
                    }

                    // After the start moves, if the full distribution is longer than the snap
                    // segment, the end offset shrinks by the excess but not below 0. A full length
                    // of 1100 against a base of 1000 with an end offset of 60 gives an end offset
                    // of 0.
                    if (isStart)
                    {
                        double rNewStartOffset = obj.StartOffset + rLengthSwap;
                        obj.SetStartOffset(rNewStartOffset, true);

                        if (Util.FGT(dBaseDistance, 0))
                        {
                            // если сдвинули старт больше чем секция - 
                            // уменьшить дистанцию конца
                            double rFullLen = obj.GetFullDistributionLength();
                            if(Util.FGT(rFullLen, dBaseDistance))
                            {
                                double u = rFullLen - dBaseDistance;

                                obj.SetEndOffset(Math.Max(0,obj.EndOffset - u));
                            }
                        }


                    }
                    else
                    {
                        // Moving the end is clamped the other way: any excess over the snap
                        // segment is taken from the start offset, floored to a whole number and
                        // kept at 0 or more. An excess of 12.5 with a start offset of 40 gives 27.
                        double rNewEndOffset = obj.EndOffset + rLengthSwap;
                        obj.SetEndOffset(rNewEndOffset);
                        if (Util.FGT(dBaseDistance, 0))
                        {
                            // если выдвинули конец больше чем секция - 
                            // уменьшить дистанцию старта
                            double u = obj.GetFullDistributionLength() - dBaseDistance;
                            if (Util.FGT(u, 0))
                            {
                                double rNewStartOffset = Math.Floor(obj.StartOffset - u);
                                obj.SetStartOffset(Math.Max(0, rNewStartOffset), true);
                            }
                        }
                    }


                    // After a snap change the entities are refreshed, which FixHandlesForACAD does
                    // only under its platform check.
                    FixHandlesForACAD();
                }
            };
            return grip_offset;
        }
        /// <summary>
        /// Handler shared by all four corner grips: a drag only displaces the whole entity, then
        /// the platform-specific refresh runs.
        /// </summary>
        private void MoveCornerGrip(RfDistributionInstance obj, McBaseGrip grip, Vector3d offset)
        {
            obj.DbEntity.Transform(Matrix3d.Displacement(offset));
            obj.FixHandlesForACAD();
        }
        /// <summary>
        /// Acts only for a resident object on one of the two platform IDs tested. It updates the
        /// source entity, marks the geometry cache stale and updates this entity, in that order;
        /// elsewhere it does nothing.
        /// </summary>
        private void FixHandlesForACAD()
        {
            if (ID.IsNull)
            {
                return;
            }
            if ((int)McContext.PlatformID ==4096 ||
                (int)McContext.PlatformID == 262144)
                {
                SourceDbEntity?.Update();
                GeomCacheIsOld = true;
                DbEntity.Update();
            }
        }
        /// <summary>
        /// The popup grip lists each mode from GetActualPresentationModes, using the enum value as
        /// the item ID and checking the current mode. Choosing an item casts the ID back and
        /// assigns Presentation.
        /// </summary>
        private McSmartGrip<RfDistributionInstance> GetContextMenuGrip(Point3d pnt)
        {
            McSmartGrip<RfDistributionInstance> grip_context_menu
                = new McSmartGrip<RfDistributionInstance>(pnt);
            grip_context_menu.Type = McBaseGrip.GripType.PopupMenu;
            grip_context_menu.Appearance = McBaseGrip.GripAppearance.PopupMenu;
            grip_context_menu.GetContextMenu = delegate (RfDistributionInstance obj, McBaseGrip _, List<ContextMenuItem> itemsList)
            {
                foreach (var pair in GetActualPresentationModes())
                {
                    ContextMenuItem item = new ContextMenuItem();
                    item.DisplayName = pair.Value;
                    item.ID = (int)pair.Key;
                    item.IsChecked = (obj.m_presentationMode == pair.Key);
                    itemsList.Add(item);
                }
            };
            grip_context_menu.OnCommand = delegate (RfDistributionInstance obj, int commandId, McBaseGrip _)
            {
                obj.Presentation = (RfPresentationMode)commandId;
            };
            return grip_context_menu;
        }
        // Проверяет, объект в копировании или нет.
        private bool IsCopySession()
        {
            // Checks, in order, a cached session match, the source bar's last transform session,
            // copy processing of the source entity and copy processing of the origin named by
            // m__strID. The last two cache the session, so later calls in that session stop at the
            // first check.
            int iCurSession = McObjectManager.CurrentSession;
            // Обход случая когда могут быть два копирования на одном объекте (инстанс долой при загрузке из Ldr)
            if (m__iCopySession == iCurSession)
            {
                return true;
            }

            if (SourceRfBar?.LastTransformSession == iCurSession)
            {
                return true;
            }

            if (SourceDbEntity != null && KmMain.IsObjectInCopyProcessing(SourceDbEntity.ID))
            {
                m__iCopySession = iCurSession;
                return true;
            }

            if (KmMain.IsOriginObjectInCopyProcessing(McObjectId.Parse(m__strID)))
            {
                m__iCopySession = iCurSession;
                return true;
            }
            return false;
        }

        public override void OnTransform(Matrix3d tfm)
        {
            // The transform always accumulates into m_tfm; the source entity moves too unless a
            // copy session is detected. The projection transform accumulates only outside the
            // front projection, and resident objects are registered so that their dependents
            // update.
            TryModify(4);
            m_tfm = m_tfm.PreMultiplyBy(tfm);
            if (!IsCopySession())
            {
                TransformSourceObjectGeometry(tfm);
            }
            if (m_projection != RfProjectionView.Front)
            {
                m_projTfm = m_projTfm.PreMultiplyBy(tfm);
            }

            if (!ID.IsNull)
            {
                KmMain.RegObjectToUpdateAllDependedObjects(ID);
            }
        }
        /// <summary>
        /// Moves the source entity only when this object is resident, the source exists and the
        /// source is not in a group operation.
        /// </summary>
        private void TransformSourceObjectGeometry(Matrix3d tfm)
        {
            if (ID.IsNull)
            {
                return;
            }
            var srcEnt = SourceDbEntity;
            if (srcEnt == null)
            {
                return;
            }
            if (McObjectManager.IsInGroupOperation(srcEnt.ID))
            {
                return;
            }
            srcEnt.Transform(tfm);
        }
        public override List<McDbEntity> OnExplode()
        {
            // Without a source bar, outside the front projection or in schematic presentation, the
            // base explode is used, and the latter two clear the self contours first. Otherwise
            // each cut axis polyline yields a visible clone of the source bar reshaped to that
            // polyline.
            var rfBar = SourceRfBar;
            if(rfBar == null)
            {
                return base.OnExplode();
            }
            if (m_projection != RfProjectionView.Front 
                || m_presentationMode == RfPresentationMode.Schematic)
            {
                this.ClearSelfContoursList();
                return base.OnExplode();
            }

            List<RfBarInstance> listRfBar = new List<RfBarInstance>();

            foreach (var polyline in CutBarAxisBySelfContours())
            {
                McDbEntity entClone = rfBar.DbEntity.Clone(false);
                if (entClone != null)
                {
                    entClone.Visibility = 1;
                    RfBarInstance inst = entClone.Entity.Cast<RfBarInstance>();
                    inst.SetBaseShape(polyline);
                    listRfBar.Add(inst);
                }
            }

            // Добавляем таск на добавление объектов в проект
            // В таск включаем рабочую группу и рабочий вид

            AddRfBarsToProjectTask task = new AddRfBarsToProjectTask();
            RfMetaBar meta = rfBar.RfMetaObj;
            KmProject prj = KmProject.GetCurrent();
            // The host group comes from the meta object when there is one, else from the project's
            // working group.
            KmGroup group = (meta != null) ? meta.HostGroup
            : prj.GetWorkingGroup(false, KmProject.PrjType.ByContext);
            var sPartPosition = rfBar.GetPartPosition();
            var bUseInSpec = rfBar.UseInSpecification;
            int iBoundInsertionsCount = (meta != null) ? meta.GetBoundInsertionsCount(false) : 0;
            // The part position is passed on only when a meta object exists with at most one bound
            // insertion; otherwise the task gets an empty position.
            if ((meta != null) && iBoundInsertionsCount <= 1)
            {
                task.m_sPartPosition = sPartPosition;
            }
            else
            {
                task.m_sPartPosition = "";
            }
            task.m_rfBarInstances.AddRange(listRfBar.Select(b => b.ID));
            task.m_bUseInSpec = bUseInSpec;
            if (group != null)
            {
                task.m_hostGroupId = group.ID;
            }
            KmViewInstance view = HostViewInst;
            if (view != null)
            {
                task.m_hostViewId = view.ID;
            }
            // The task is registered rather than run here, and the clones' entities are returned
            // as the explode result.
            KmMain.RegTaskToAddRfBarsToProject(task);
            List<McDbEntity> listRes = new List<McDbEntity>();
            foreach (var rfBar2 in listRfBar)
            {
                listRes.Add(rfBar2.DbEntity);
            }
            return listRes;
        }

        private List<Polyline3d> CutBarAxisBySelfContours()
        {
            // An empty axis list returns at once. Otherwise the polylines are cut by the outside
            // contours and then by the inside ones, each contour brought into ECS first, with the
            // flag to CutPolylineSegments set to true and then to false.
            var plines = ExplodeToRfBarsAxis();
            if (plines.Count == 0) return plines;

            GetECS(out var ecsTfm);
            var outside = SelfOutsideContours;
            if (outside != null)
            {
                var outsideContours = outside.ToList();
                if (outsideContours.Count > 0)
                {
                    outsideContours.ForEach(x => x.TransformBy(ecsTfm));
                    plines = RfUtil.CutPolylineSegments(plines, outsideContours, true);
                }
            }

            var inside = SelfContours;
            if (inside != null)
            {
                var insideContours = inside.ToList();
                if (insideContours.Count > 0)
                {
                    insideContours.ForEach(x => x.TransformBy(ecsTfm));
                    plines = RfUtil.CutPolylineSegments(plines, insideContours, false);
                }
            }

            return plines;
        }
        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId,
            bool RigidGeomDependsOnly)
        {
            // Depends only on the source object and gives an empty list when its ID is null; both
            // flags are ignored.
            List<McObjectId> lstIds = new List<McObjectId>();
            if (!SourceObjectId.IsNull)
            {
                lstIds.Add(SourceObjectId);
            }
            return lstIds;
        }

        public override void OnErase()
        {
            SetProjectCount(1);


            // Unless the presentation is SourceObject or placement is running, the source object
            // is queued for erasing when it is not in a group operation, and its ID is cleared
            // either way.
            if (m_presentationMode != RfPresentationMode.SourceObject
                && !m__bInPlaceMode)
            {
                if (!m_sourceObjId.IsNull && !McObjectManager.IsInGroupOperation(m_sourceObjId))
                {
                    KmMain.RegObjectToEnsureErasing(m_sourceObjId);
                }
                m_sourceObjId = McObjectId.Null;
            }

            // During undo the method stops here, so the view redraw, the trajectory geometry erase
            // and the range erases are skipped.
            if ((McObjectManager.CurrentCommandMode &
                McObjectManager.CommandMode.Undo)
                != 0)
            {
                return;
            }

            KmViewInstance view = HostViewInst;
            if (null != view)
            {
                view.Redraw(false);
            }

            if (!m_distributionTrajectoryGeomId.IsNull && !McObjectManager.IsInGroupOperation(m_distributionTrajectoryGeomId))
            {
                McObjectManager.Erase(m_distributionTrajectoryGeomId);
            }
            foreach (var rng in m_listRanges)
            {
                rng.OnErase();
            }
        }

        /// <summary>
        /// Выполняет размещение объекта в интерактивном режиме.
        /// </summary>
        public override hresult PlaceObject(Pelvira.DatabaseServices.McEntity.PlaceFlags lInsertType)
        {
            // m__strID names the object to place from; placement fails when it is empty, equals
            // this object's own ID, is not a distribution or has no source bar.
            if (String.IsNullOrEmpty(m__strID)) return hresult.e_Fail;
            McObjectId id = McObjectId.Parse(m__strID);
            if (id == ID)
            {
                return hresult.e_Fail;
            }
            RfDistributionInstance arch = id.GetObjectOfType<RfDistributionInstance>();
            if (arch == null)
            {
                return hresult.e_Fail;
            }
            RfBarInstance arch_bar = arch.SourceRfBar;
            if (arch_bar == null)
            {
                return hresult.e_Fail;
            }
            RfBarInstance clone = ((McDbEntity)arch_bar.DbEntity.Clone()).Entity as RfBarInstance;
            if (clone == null)
            {
                return hresult.e_Fail;
            }
            // The cloned bar gets a meta object, and this instance is added to the document and
            // reset to one range, the front projection and full view before the jig starts.
            clone.TryCreateMetaObjectForAnalog();
            McObjectManager.Add2Document(DbEntity);
            SetObjectToDistribution(clone.ID);
            SetRangesCount(1);
            SetProjection(RfProjectionView.Front);
            SetPresentationMode(RfPresentationMode.FullView);

            using (InputJig jig = new InputJig())
            {
                // Each mouse move displaces the entity so that its ECS origin follows the cursor
                // and updates the view selection; Update runs only when the entity was modified.
                jig.MouseMove = (sender, e) =>
                {
                    GetECS(out Matrix3d matECS);
                    Point3d originPoint = Point3d.Origin.TransformBy(matECS);
                    DbEntity.Transform(Matrix3d.Displacement(e.Point - originPoint));
                    RfUtil.OnSelectView(e.Point);
                    if (DbEntity.IsModified)
                    {
                        DbEntity.Update();
                    }
                };
                jig.GetPoint(McKM.Resources.Strings.SpecifyBasePoint);
            }
            // After the point is picked, the view selected at the clone's section center becomes
            // the clone's host view.
            KmViewInstance viewInstance = RfUtil.OnEndSelectView(clone.GetSectionCenter());
            clone.SetHostView(viewInstance);
            // When mark flags are set, the mark note is flagged as changed before the final
            // placement.
            if (MarkFlags != RfDistributionMarkFlags.None)
            {
                TryModify();
                m_StateFlags |= RfStateFlags.MarkNoteChanged;
            }
            return PlaceObject();
        }
        // Метод выполняет размещение объекта в интерактивном режиме.
        public override hresult PlaceObject()
        {
            // m__bInPlaceMode is set only around _PlaceObject; OnErase reads it so that the source
            // object is kept during placement.
            m__bInPlaceMode = true;
            hresult hRes = _PlaceObject();
            m__bInPlaceMode = false;
            return hRes;
        }
    }
}
