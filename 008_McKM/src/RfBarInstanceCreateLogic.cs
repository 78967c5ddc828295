/*
 * Implements placement, per-update processing, reactions to referenced objects, grip editing,
 * object snap points and transforms for a reinforcement bar entity, as one part of a partial
 * class. Placement enters through PlaceObject(PlaceFlags): it resolves a meta object and a
 * placement mode, then _PlaceObject runs the interactive mode, binds a host view and registers
 * this object as a reactor on each knot's snap bar. _PlaceObject and OnTransform set
 * GeometryChanged in m_StateFlags, and OnUpdate later consumes it by redrawing the host view and
 * either scheduling dependents or clearing dimensions. The m__bSnapUpdate field is shared between
 * OnUpdate, OnMoveGripPoints and OnTransform, so that a position derived from the snap parameter
 * is not written back into it.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace McKM
{
    public partial class RfBarInstance
    {
        /// <summary>
        /// Runs in a fixed order: cache the id, re-snap a section bar, rebuild the mark note if
        /// flagged, then process pending geometry changes.
        /// </summary>
        public override hresult OnUpdate()
        {
            // m__strID is filled only while it is null. TryCreateMetaObjectForAnalog parses it
            // back to find a bar whose meta subtype and specification flag are reused.
            if(!ID.IsNull)
                if (m__strID == null)
                    m__strID = ID.ToString();
            if (IsSection)
            {
                // Places the section centre at the snapped point, shifted by m_rRadius along the
                // returned normal. For example, with point (100,0,0), normal (0,1,0) and radius 6,
                // the centre becomes (100,6,0).
                if (m_snapParameter.CalculatePoint(out Point3d pt, out Vector3d dirNorm, out _))
                {
                    // OnTransform reads this flag and skips RecalculateParameter while it is true.
                    // This keeps a centre that was derived from the snap parameter from being fed
                    // back into that parameter.
                    m__bSnapUpdate = true;
                    SetSectionCenter(pt + dirNorm * m_rRadius);
                    m__bSnapUpdate = false;
                }
            }
            // PlaceObject sets this flag when the bar has a mark type, so the note is built on the
            // first update after placement.
            if (m_StateFlags.HasFlag(RfStateFlags.MarkNoteChanged))
                RebuildMarkNote();
            // GeometryChanged is set by _PlaceObject and by OnTransform.
            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0)
            {
                DbEntity.AddChangesFlags(2);

                // The host view is redrawn only if the entity is visible (fuzzy greater than zero)
                // and already has an id. Joint views are excluded.
                if (DbEntity.Visibility.FGT(0.0) && ID.IsNull == false)
                {
                    var hostView = HostViewInst;
                    if (hostView is not null and not (KmJointInstance))
                        hostView.Redraw(false);
                }
                // In sketch views every dependent object is scheduled for update; in all other
                // views the dimensions are cleared instead.
                if (m_viewType == ViewType.Sketch)
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                else
                    ClearDimensions();

                TryModify();
                // Clearing the flag means later updates skip this branch until another placement
                // or transform sets it again.
                m_StateFlags &= ~RfStateFlags.GeometryChanged;
            }
            return hresult.s_Ok;
        }
        /// <summary>
        /// Reacts to a referenced object being modified or erased. The early returns mean only the
        /// first matching role of that object is handled: mark note or dimension, then snap target,
        /// then knots.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            // Objects without an id are ignored, because every role is matched by id.
            if (ent is null || ent.ID.IsNull)
                return;
            if (erased == false)
            {
                // A modified mark note or dimension is scheduled for update as a dependent of this
                // bar, rather than changing the bar itself.
                if (ent.ID == m_markNoteId || m_listDimensionsIds.Contains(ent.ID))
                {
                    KmMain.RegObjectToUpdateDependedObject(ID, ent.ID);
                    return;
                }
                // If the object this bar snaps to changes, the bar is only marked as modified.
                if (ent.ID == m_snapParameter.m_barId || ent.ID == m_snapParameter.m_asmOccId)
                {
                    TryModify();
                    return;
                }
                // There is no early exit, so several knots attached to the same object each
                // register the update.
                foreach (var knot in m_listKnots)
                {
                    if (knot.SnapBarId == ent.ID || knot.AsmOccId == ent.ID)
                        KmMain.RegObjectToUpdateDependedObject(ID, ent.ID);
                }
            }
            else
            {
                if (ent.ID == m_markNoteId)
                {
                    // If the mark note is erased, the mark type is reset so the bar no longer
                    // expects a note.
                    MarkType = RfBarMarkType.None;
                    return;
                }
                if (ent.ID == m_snapParameter.m_barId || ent.ID == m_snapParameter.m_asmOccId)
                {
                    // If the snap bar or its assembly occurrence is erased, the snap parameter is
                    // reset.
                    ResetSnapParameter();
                    return;
                }
                foreach (var knot in m_listKnots)
                {
                    // Knots snapped to an erased object are detached by giving them a null snap
                    // bar id.
                    if (knot.SnapBarId == ent.ID || knot.AsmOccId == ent.ID)
                        knot.SetSnapedBarId(McObjectId.Null);
                }
            }
        }
        #region PlaceObject
        /// <summary>
        /// Defaults to subtype "PartRod" with specification use on. If m__strID resolves to an
        /// existing bar, that bar's meta subtype (when it has a meta object) and its specification
        /// flag are copied instead. Returns false if there is no working group or binding fails.
        /// </summary>
        internal bool TryCreateMetaObjectForAnalog()
        {
            string strSubType = "PartRod";
            bool useInSpec = true;
            if (string.IsNullOrEmpty(m__strID) == false)
            {
                var id = McObjectId.Parse(m__strID);
                var baseRf = id.GetObjectOfType<RfBarInstance>();
                if (baseRf is not null)
                {
                    var meta = baseRf.RfMetaObj;
                    if (meta is not null)
                        strSubType = meta.SubTypeID;
                    useInSpec = baseRf.UseInSpecification;
                }
            }
            // Requests the current project's working group for the RF project type. The true
            // argument is passed as given; a null result aborts.
            var prj = KmProject.GetCurrent();
            var _gr = prj.GetWorkingGroup(true, prj.CorrectProjType(KmProject.PrjType.RF));
            if (_gr is null)
                return false;
            // The entity must be in a document before an insertion can be created for it in the
            // group.
            if (DbEntity.Document is null)
            {
                McObjectManager.Add2Document(DbEntity);
            }
            _gr.CreateRfObjInsertion(DbEntity);
            // The specification flag is applied only after the meta bar has been created and bound
            // successfully.
            if (CreateMetaBarAndBindObject(_gr, strSubType) == false)
                return false;
            SetUseInSpecification(useInSpec);
            return true;
        }
        /// <summary>
        /// Only an entity without a project node gets a meta object, a placement mode and a
        /// projection view here. Entities that already have one go straight to interactive
        /// placement.
        /// </summary>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            if (DbEntity.ProjectNode is null)
            {
                if (false == TryCreateMetaObjectForAnalog())
                    return hresult.e_Fail;
                // Chooses the mode. A section projection gives Section. Rounding bends map by meta
                // subtype: "Claw" gives Staple, "Stud" gives Pin, and anything else gives Clamp,
                // including a missing meta object. Every other case gives Common. All non-section
                // modes set the projection to Front.
                if (Projection == RfProjectionView.Section)
                    SetPlaceMode(BarPlaceMode.Section);
                else if (NodeBend == NodeBendMode.Rounding)
                {
                    switch (RfMetaObj is null ? "Clamp" : RfMetaObj.SubTypeID)
                    {
                        case "Claw":
                            SetPlaceMode(BarPlaceMode.Staple);
                            break;
                        case "Stud":
                            SetPlaceMode(BarPlaceMode.Pin);
                            break;
                        default:
                            SetPlaceMode(BarPlaceMode.Clamp);
                            break;
                    }
                    SetProjectionView(RfProjectionView.Front);
                }
                else
                {
                    SetPlaceMode(BarPlaceMode.Common);
                    SetProjectionView(RfProjectionView.Front);
                }
                // Flags the mark note for rebuilding on the next OnUpdate.
                if (MarkType != RfBarMarkType.None)
                {
                    TryModify();
                    m_StateFlags |= RfStateFlags.MarkNoteChanged;
                }
            }
            return PlaceObject();
        }
        public override hresult PlaceObject()
        {
            // m__bInPlaceMode stays true for the whole interactive placement and is cleared after
            // _PlaceObject returns.
            m__bInPlaceMode = true;
            hresult ret = _PlaceObject();
            m__bInPlaceMode = false;
            return ret;
        }
        /// <summary>
        /// Runs the interactive placement for m_placeMode, then validates the result, attaches the
        /// bar to the view chosen at the section centre, and subscribes to knot snap bars.
        /// </summary>
        private hresult _PlaceObject()
        {
            if (McObjectManager.Add2Document(DbEntity) == false)
                return hresult.e_Fail;

            // s_bLengthInitByUser is static. When it is false, old points are dropped so the mode
            // starts from an empty shape. When it is true, the points are kept and a Clamp request
            // becomes a Pin placement.
            if (s_bLengthInitByUser == false)
                RemoveAllPoints();
            // Points the property inspector at this bar so properties can be edited during the
            // interactive mode.
            InputJig.PropertyInpector.SetSource(this);
            InputJig.PropertyInpector.UpdateProperties();
            ClampFromSelectionPlacementMode? clampFromSelectionMode = null;
            SetPlacementVersion(1);
            switch (m_placeMode)
            {
                case BarPlaceMode.Section:
                    var sectionMode = new SectionPlacementMode(this);
                    sectionMode.RunMode();
                    break;
                case BarPlaceMode.Clamp:
                        {
                            if (s_bLengthInitByUser)
                            {
                                // m_placeMode itself is changed to Pin, so the bar stays in Pin
                                // mode after placement.
                                m_placeMode = BarPlaceMode.Pin;
                                var nailMode = new LinearClampPlacementMode(this);
                                nailMode.RunMode();
                            }
                            else
                            {
                                // First tries to build clamps from the current selection and falls
                                // back to interactive clamp placement if that fails. The selection
                                // mode object is kept so the clamps it added can get the host view
                                // later.
                                clampFromSelectionMode = new ClampFromSelectionPlacementMode(this);
                                if (!clampFromSelectionMode.TryCreateFromSelection())
                                {
                                    clampFromSelectionMode = null;
                                    var clampMode = new ClampPlacementMode(this);
                                    clampMode.RunMode();
                                }
                            }
                            break;
                        }
                case BarPlaceMode.Pin:
                case BarPlaceMode.Staple:
                    {
                        var nailMode = new LinearClampPlacementMode(this);
                        nailMode.RunMode();
                        break;
                    }
                default:
                    var commonMode = new CommonBarPlacementMode(this);
                    commonMode.RunMode();
                    break;
            }
            // Property listeners are removed once the interactive mode has finished.
            ClearPropertiesListeners();
            // If the entity has no document id after the mode, placement fails.
            if (DbEntity.DocumentID.IsNull == true)
                return hresult.e_Fail;
            // A bar that ended with zero segments is erased so no empty entity remains, and
            // placement reports failure.
            if (SegmentsCount == 0)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }

            // The host view is chosen from the section centre. A joint view also records this bar
            // as an addon and passes on its object scale.
            var selView = RfUtil.OnEndSelectView(GetSectionCenter());
            SetHostView(selView);
            if (selView is KmJointInstance jointView)
            {
                jointView.AppendAddonObject(ID);
                DbEntity.Scale = jointView.ObjectScale;
            }
            if (clampFromSelectionMode is not null)
            {
                foreach (var item in clampFromSelectionMode.AddedClamps)
                {
                    item.SetHostView(selView);
                }
            }
            // Each knot's snap bar gets this object as a persistent reactor, so
            // OnPersistentReactor is called when that bar changes or is erased.
            foreach (var knot in m_listKnots)
            {
                knot.SnapBarId.AddReactor(ID, false);
            }
            TryModify();
            // Setting GeometryChanged makes the next OnUpdate redraw the host view and update
            // dependents or dimensions.
            m_StateFlags |= RfStateFlags.GeometryChanged;

            return hresult.s_Ok;
        }
        #endregion PlaceObject
        #region GripPoints
        /// <summary>
        /// Returns false for a bar with no segments, a null info, or an invalid projection. A front
        /// view collects bend, protective layer, anchor, contour and length grips. Other views get
        /// a single centre grip that moves the whole bar through OnTransform.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (SegmentsCount == 0)
                return false;
            if (info is null)
                return false;
            if (IsProjectOk == false)
                return false;

            DbEntity.Entity.GetECS(out Matrix3d ecsTfm);
            if (m_projection == RfProjectionView.Front)
            {
                var baseScaledPline = GetBaseShapeECSPolyline();
                GetRoundingDirectionGripPoints(info, baseScaledPline);
                GetProtectiveLayerAndDistributionGripPoints(info, baseScaledPline);
                GetAnkersGripPoints(info, ecsTfm);
                var resultContourGrips = McContourSmartGrip<RfBarInstance>.GetGrips4Contour(baseScaledPline, 0, 0, MoveContourGrip);
                var lengthSettable = IsLengthSettable;
                foreach (var resultContourGrip in resultContourGrips)
                {
                    // When the length can be set, contour grips with a vertex index of zero or
                    // more are dropped and only the negative-index ones are kept. The two discrete
                    // length grips then take over vertex editing.
                    if (!lengthSettable || resultContourGrip.IndexVertex < 0)
                        info.AppendGrip(resultContourGrip);
                }
                if (lengthSettable)
                {
                    info.AppendGrip(GetDiscreteLengthGrip(baseScaledPline, true));
                    info.AppendGrip(GetDiscreteLengthGrip(baseScaledPline, false));
                }

            }
            else
            {
                var centerGrip = new McSmartGrip<RfBarInstance>(GetSectionCenter());
                centerGrip.MoveGrip = (obj, grip, offset) =>
                {
                    obj.OnTransform(Matrix3d.Displacement(offset));
                };
                info.AppendGrip(centerGrip);
            }
            return true;
        }

        /// <summary>
        /// bFromStart selects vertex 1 and false selects vertex 0. The same index also picks the
        /// knot that follows the grip.
        /// </summary>
        private McSmartGrip<RfBarInstance> GetDiscreteLengthGrip(Polyline3d pline, bool bFromStart)
        {
            var idx = (bFromStart ? 1 : 0);
            var discLengthGrip = new McSmartGrip<RfBarInstance>(pline.Points[idx]);
            discLengthGrip.AltPosition = pline.Points[idx];
            discLengthGrip.Type = McBaseGrip.GripType.Simple;
            discLengthGrip.MouseMove = (obj, ea, grip, offset) =>
            {
                // Each drag rebuilds the polyline from the object and shifts the chosen vertex.
                // The shape is applied only if the scaled length is not below 5. Unsnapped drags
                // then round the length to a whole number, for example 1234.6 becomes 1235. The
                // knot is moved or detached only if either step succeeded.
                var pline = obj.GetBaseShapeECSPolyline();
                pline.Points[idx] += offset;
                double length = pline.Length * obj.DbEntity.DScale;
                bool ok = false;
                if (!length.FLT(5))
                    ok |= obj.SetBaseShape(pline);
                if (ea.SnapedObjectId.IsNull)
                {
                    double roundVal = Math.Round(obj.Length);
                    ok |= obj.SetLength(roundVal, bFromStart);
                }
                if (ok)
                {
                    var knot = obj.GetKnot(idx);
                    MoveKnotOrDetachFromObject(knot, grip, offset);
                }
            };
            return discLengthGrip;
        }

        /// <summary>
        /// Only for rounding bends: one circle grip per vertex, offset by (-1,-1,0) times three
        /// grid steps so it does not cover the vertex. Clicking it inverts the knot with the same
        /// index.
        /// </summary>
        private bool GetRoundingDirectionGripPoints(GripPointsInfo info, Polyline3d baseScaledPline)
        {
            if (m_nodeBendMode != NodeBendMode.Rounding)
                return false;
            if (baseScaledPline.Segments.Count == 0)
                return false;
            for (int i = 0; i < baseScaledPline.Points.Count; i++)
            {
                var gripPoint = new McSmartGrip<RfBarInstance>(
                    baseScaledPline.Points[i] + new Vector3d(-1, -1, 0) * 3 * info.GripGridStep);
                gripPoint.Appearance = McBaseGrip.GripAppearance.Circle;
                gripPoint.Type = McBaseGrip.GripType.Simple;
                // The loop variable is copied because a for loop shares one i across iterations.
                // Without the copy every handler would see i equal to Count, and the bounds check
                // would reject it.
                int idxVertex = i;
                gripPoint.OnCommand = (obj, commandId, grip) =>
                {
                    // The knot count can differ from the vertex count, so out-of-range indices are
                    // ignored.
                    if (idxVertex < 0 || idxVertex > obj.m_listKnots.Count - 1)
                        return;
                    obj.m_listKnots[idxVertex].SetInvert(!obj.m_listKnots[idxVertex].Invert);
                };
                info.AppendGrip(gripPoint);
            }
            return true;
        }
        /// <summary>
        /// Only for offset bends on a planar shape. The protective layer grip sits at 40% of the
        /// first segment's parameter interval, for example parameter 4 on [0,10]. It is offset in
        /// the plane by the protective layer value divided by DScale.
        /// </summary>
        private bool GetProtectiveLayerAndDistributionGripPoints(GripPointsInfo info, Polyline3d baseScaledPline)
        {
            if (NodeBend != NodeBendMode.Offset)
                return false;

            if (baseScaledPline.Segments.Count == 0)
                return false;
            if (!baseScaledPline.IsPlanar(out var plane))
                return false;
            const double koefPoint = 0.4;
            var segment = baseScaledPline.Segments[0];
            var interval = segment.GetInterval();
            var param = interval.Lower + interval.Length * koefPoint;

            var segmentPoint = segment.EvalPoint(param, 1, out var vecs);
            // dirNorm is the negated first derivative at that parameter, or the Y axis if no
            // derivative is returned. crossNormal is perpendicular to it within the bar's plane.
            var dirNorm = vecs.Count > 0 ? -vecs[0].GetNormal() : Vector3d.YAxis;
            var crossNormal = dirNorm.CrossProduct(plane.Normal).GetNormal();
            var point = segmentPoint + crossNormal *
                (GetProtectiveLayerOffsetValue() * (1 / DbEntity.DScale));

            var plGrip = new McSmartGrip<RfBarInstance>(point);
            plGrip.Appearance = McBaseGrip.GripAppearance.Circle;
            plGrip.Direction = dirNorm;
            plGrip.Type = McBaseGrip.GripType.Simple;
            // The drag is taken into ECS and projected onto crossNormal, and the result is added
            // to ProtectiveLayer. Unsnapped drags are rounded, so 12.4 along crossNormal adds 12.
            plGrip.MouseMove = (obj, ea, grip, offset) =>
            {
                obj.GetInversedECS(out Matrix3d ecs);
                offset = offset.TransformBy(ecs);
                var dis = offset.DotProduct(crossNormal);

                if (ea.SnapedObjectId.IsNull)
                {
                    dis = Math.Round(dis);
                }
                obj.ProtectiveLayer += dis;
                obj.DbEntity.Update();
            };
            info.AppendGrip(plGrip);

            // The distribution grip is omitted when the bar has a parent object whose host
            // document id is set.
            if (!m_parentObjectId.IsNull && !m_parentObjectId.IdHostDoc.IsNull) return true;
            var offsetDistribution = dirNorm.GetPerpendicularVector();
            var distGrip = new McSmartGrip<RfBarInstance>(
                point - crossNormal * 7 * info.GripGridStep);
            distGrip.Appearance = McBaseGrip.GripAppearance.Congruence;
            distGrip.Direction = offsetDistribution;
            distGrip.Type = McBaseGrip.GripType.Simple;
            distGrip.Color = System.Drawing.Color.Green;
            distGrip.OnCommand = (obj, commandId, grip) =>
            {
                // The source id is passed to the command through a static field, which must be set
                // before the command runs.
                RfDistributionInstance.s_sourceObjectID = ID;
                McContext.ExecuteCommand("rfDistribution");
            };
            distGrip.Id = 1000;
            info.AppendGrip(distGrip);

            return true;
        }

        /// <summary>
        /// Overhang grips appear at an end only when that end's overhang is non-zero. Angle grips
        /// appear at the ends of the polyline with anchors attached. Grip positions go through the
        /// ECS transform, while the tangents and plane normal passed to handlers stay in polyline
        /// coordinates.
        /// </summary>
        private void GetAnkersGripPoints(GripPointsInfo info, Matrix3d tfm)
        {
            var tol = KmUtil.Tol;
            var resultPolylineBase = GetOverhangingResultShapePolyline(tol);

            //это может быть, если метод вызван для объекта, который еще не проецировался
            if (resultPolylineBase == null) return;
            if (resultPolylineBase.IsPlanar(out var plane, tol) == false) return;
            var firstPoint = resultPolylineBase.Points.FirstPoint;
            var lastPoint = resultPolylineBase.Points.LastPoint;
            resultPolylineBase.GetFirstDeriv(firstPoint, out var firstTangent, tol);
            resultPolylineBase.GetFirstDeriv(lastPoint, out var lastTangent, tol);
            if (m_leftAnker.Overhang.FNE(0))
            {
                var overhRevDirGrip = GetOverhangGripPoint(firstPoint.TransformBy(tfm), firstTangent, plane.Normal, tol);
                overhRevDirGrip.MouseMove = (obj, ea, grip, offset) =>
                    obj.m_leftAnker.OnMoveOverhangGrip(grip, ea, offset, false, tol);
                info.AppendGrip(overhRevDirGrip);
            }
            if (m_rightAnker.Overhang.FNE(0))
            {
                var overhDirGrip = GetOverhangGripPoint(lastPoint.TransformBy(tfm), lastTangent, -plane.Normal, tol);
                overhDirGrip.MouseMove = (obj, ea, grip, offset) =>
                    obj.m_rightAnker.OnMoveOverhangGrip(grip, ea, offset, true, tol);
                info.AppendGrip(overhDirGrip);
            }
            // The anchored polyline is needed only for angle grips, so it is not built when
            // neither end has an anchor.
            if (!m_leftAnker.HasAnker() && !m_rightAnker.HasAnker())
                return;
            var overhangPoline = AttachAnkersToPolyline(resultPolylineBase, tol);
            if (m_leftAnker.HasAnker())
            {
                var grip = new McSmartGrip<RfBarInstance>(overhangPoline.Points.FirstPoint.TransformBy(tfm));
                grip.Appearance = McBaseGrip.GripAppearance.Circle;
                grip.MoveGrip = (obj, grip, offset) =>
                    obj.m_leftAnker.OnMoveAnkerAngleGrip(grip, offset, firstPoint, plane.Normal, firstTangent, tol);
                info.AppendGrip(grip);
            }
            if (m_rightAnker.HasAnker())
            {
                var grip = new McSmartGrip<RfBarInstance>(overhangPoline.Points.LastPoint.TransformBy(tfm));
                grip.Appearance = McBaseGrip.GripAppearance.Circle;
                // The last tangent is negated so that, like the first tangent on the left, it
                // points from the end into the bar.
                grip.MoveGrip = (obj, grip, offset) =>
                    obj.m_rightAnker.OnMoveAnkerAngleGrip(grip, offset, lastPoint, plane.Normal, -lastTangent, tol);
                info.AppendGrip(grip);
            }
        }

        /// <summary>
        /// The direction is the third argument crossed with the second, normalised and negated.
        /// Callers pass the end tangent second and the plane normal third (negated for the right
        /// end), so the left and right grips point to opposite sides of their tangents.
        /// </summary>
        private static McSmartGrip<RfBarInstance> GetOverhangGripPoint(Point3d point, Vector3d normal, Vector3d tangent, Tolerance tol)
        {
            var gripDir = tangent.CrossProduct(normal).GetNormal();
            var gripPoint = new McSmartGrip<RfBarInstance>(point);
            gripPoint.Appearance = McBaseGrip.GripAppearance.Circle;
            gripPoint.Direction = -gripDir;
            gripPoint.Type = McBaseGrip.GripType.Simple;
            return gripPoint;
        }
        /// <summary>
        /// Null knots are ignored. A knot snapped to a grid object stays snapped, with a new index,
        /// only while the dragged position, mapped back through the inverse assembly alignment,
        /// lies inside that object's bounding box. Otherwise it is detached. Knots of any other
        /// kind are always detached.
        /// </summary>
        private void MoveKnotOrDetachFromObject(Knot? knot, McBaseGrip grip, Vector3d offset)
        {
            if (knot == null)
                return;
            if (knot.IsSnapToGridObject())
            {
                var obj = knot.SnapBarId.GetObjectOfType<McDbEntity>();
                if (obj is not null)
                {
                    var alignTfm = knot.AlignTransformToAsmOcc().Inverse();
                    var npoint = (grip.Position + offset).TransformBy(alignTfm);
                    if (obj.BoundingBox.Contains(npoint))
                        knot.SetSnapBarIdx(npoint);
                    else
                        knot.SetSnapedBarId(McObjectId.Null);
                }
            }
            else
                knot.SetSnapedBarId(McObjectId.Null);
        }
        /// <summary>
        /// Only end-point snapping in the front view is answered. Every vertex of m_plBaseShape,
        /// including the interior ones, is offered in world coordinates via the ECS transform.
        /// </summary>
        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            if (osnapMode == OsnapMode.EndPoint)
            {
                if (Projection == RfProjectionView.Front)
                {
                    DbEntity.Entity.GetECS(out Matrix3d ecsTfm);
                    foreach (var item in m_plBaseShape.Points)
                    {
                        var pt = item.TransformBy(ecsTfm);
                        osnapPoints.Add(pt);
                    }
                    return true;
                }
                else
                    return false;
            }
            return false;
        }
        #endregion GripPoints
        /// <summary>
        /// Returns null for an invalid projection. A front view gives the base shape vertices in
        /// world coordinates, a section view gives the centre, and other views give an empty list.
        /// OnMoveGripPoints receives indices into this list.
        /// </summary>
        public override List<Point3d>? OnGetGripPoints()
        {
            if (IsProjectOk == false)
                return null;
            var retPoints = new List<Point3d>();
            switch (m_projection)
            {
                case RfProjectionView.Front:
                    retPoints.AddRange(m_plBaseShape.Points);
                    DbEntity.Entity.GetECS(out Matrix3d tfm);
                    for (int i = 0; i < retPoints.Count; i++)
                    {
                        retPoints[i] = retPoints[i].TransformBy(tfm);
                    }
                    break;
                case RfProjectionView.Section:
                    retPoints.Add(GetSectionCenter());
                    break;
                default:
                    break;
            }
            return retPoints;
        }
        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool bStretch)
        {
            // Only stretch moves are handled; an empty or null index list does nothing.
            if (bStretch == false)
                return;
            if (indexes is null || indexes.Count == 0)
                return;
            var pline = GetBaseShapeECSPolyline();
            switch (m_projection)
            {
                case RfProjectionView.Front:
                    foreach (var item in indexes)
                    {
                        // Indices outside the polyline are skipped, and the edited polyline then
                        // replaces the base shape in one call.
                        if (item >= 0 && item < pline.Points.Count)
                            pline.Points[item] += offset;
                    }
                    SetBaseShape(pline);
                    break;
                case RfProjectionView.Section:
                    {
                        // The flag is set around the displacement as in OnUpdate, so OnTransform
                        // leaves the snap parameter unchanged.
                        m__bSnapUpdate = true;
                        DbEntity.Transform(Matrix3d.Displacement(offset));
                        m__bSnapUpdate = false;
                        break;
                    }
                default:
                    break;
            }
        }

        //Интерфейс IMcGeometricalAccess
        public override EntityGeometry? GetAsPrimitive()
        {
            // In the front view the geometry exchanged is the ECS base shape polyline. Other views
            // defer to the base class for reading and refuse writes.
            if (m_projection != RfProjectionView.Front)
                return base.GetAsPrimitive();
            return GetBaseShapeECSPolyline();
        }
        public override bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            if (m_projection != RfProjectionView.Front)
                return false;
            if (ent is null)
                return false;
            var curve = ent.AsCurve();
            return SetBaseShape(curve);
        }

        /// <summary>
        /// The transform is pre-multiplied into m_tfm. The bounding box is read beforehand so the
        /// mark note can be moved relative to its old position. Identity transforms skip this but
        /// still mark the bar changed and schedule dependents once it has an id.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (IsProjectOk == false)
                return;

            try
            {
                if (tfm.IsIdentity() == false)
                {
                    //считываем ограничивающий параллелепипед до трансформации
                    BoundBlock? mnOriginalOrthoBlock = null;
                    if (!m_markNoteId.IsNull)
                        mnOriginalOrthoBlock = DbEntity.BoundingBox.GetOrthogonal();

                    TryModify();
                    m_tfm = m_tfm.PreMultiplyBy(tfm);
                    // The snap parameter is recomputed from the new centre only for section bars
                    // that were not moved by the snap itself. It is also skipped while the snap
                    // bar or its occurrence is in a group operation.
                    if (IsSection
                        && m__bSnapUpdate == false
                        && McObjectManager.IsInGroupOperation(m_snapParameter.m_barId) == false
                        && McObjectManager.IsInGroupOperation(m_snapParameter.m_asmOccId) == false
                        )
                        m_snapParameter.RecalculateParameter(GetSectionCenter());

                    //может быть вызвано, когда объект еще не анализировался на предмет создания маркировочной полки
                    TryTransformMarkNote(mnOriginalOrthoBlock, tfm);
                }

                if (ID.IsNull == false)
                {
                    TryModify();
                    // Records the session of the last transform together with the GeometryChanged
                    // flag that OnUpdate consumes.
                    m__iLastTransformSession = McObjectManager.CurrentSession;
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                }
            }
            catch
            {
                //интерфейс IMcGeometricalAccess содержит методы, вызывающиеся при время жизни объекта в системе Multicad
                //Важно обработать любые исключения, чтобы не снизить стабильность программы 
            }
            // This call is outside the try block, so it runs even when the transform steps above
            // throw.
            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }
    }
}
