/*
 * Builds the end hooks of a reinforcing bar and runs the interactive command that draws the bar's
 * base shape. The nested Anker class keeps one hook as an arc angle plus text-valued length,
 * overhang and radius, and stores them through named-value or stream serialization. It turns those
 * values into geometry by trimming or extending a bar polyline and then adding a bend arc and a
 * straight tail at either end. Grip handlers write back to its Overhang and AnkerAngle.
 * CommonBarPlacementMode loops on jig input, adding points, arcs or snapped curves to its own
 * polyline until the user exits, then hands that polyline to the bar as its base shape.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using static McKM.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace McKM
{
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region Ankers

        public partial class Anker : IMcSerializable, IMcStreamSerializable
        {
            /// <summary>
            /// Rounds a free arc angle to a standard hook angle, with the names and arc values
            /// swapped: an arc near 45 gives r135 and one near 135 gives r45. Util.FEQ is called
            /// with a 22.5 tolerance against 45, 90 and 135, in that order. The sign picks the M
            /// variant. For example, -100 has magnitude 100 and falls in the 90 band, so it gives
            /// rM90. Any value that matches no band, including 0, gives r180 or rM180, and a zero
            /// sign counts as positive.
            /// </summary>
            private static StandardAnkerAngle ArcAngleToStandardAnkerAngle(double arcAngle)
            {
                const double quantizationError = 22.5;
                int sign = Math.Sign(arcAngle);
                double absArcAngle = Math.Abs(arcAngle);

                if (Util.FEQ(absArcAngle, 45, quantizationError))
                    return sign >= 0 ? StandardAnkerAngle.r135 : StandardAnkerAngle.rM135;
                if (Util.FEQ(absArcAngle, 90, quantizationError))
                    return sign >= 0 ? StandardAnkerAngle.r90 : StandardAnkerAngle.rM90;
                if (Util.FEQ(absArcAngle, 135, quantizationError))
                    return sign >= 0 ? StandardAnkerAngle.r45 : StandardAnkerAngle.rM45;
                return sign >= 0 ? StandardAnkerAngle.r180 : StandardAnkerAngle.rM180;
            }

            /// <summary>
            /// Inverse of ArcAngleToStandardAnkerAngle, so r90 round-trips to 90 and back to r90.
            /// None and unknown values give 0, which HasAnker reads as having no hook, while
            /// feeding that 0 back through the forward mapping gives r180.
            /// </summary>
            private static double StandardAnkerAngleToArcAngle(StandardAnkerAngle ankerAng)
            {
                switch (ankerAng)
                {
                    case StandardAnkerAngle.None:     return 0;
                    case StandardAnkerAngle.r45:      return 135;
                    case StandardAnkerAngle.r90:      return 90;
                    case StandardAnkerAngle.r135:     return 45;
                    case StandardAnkerAngle.r180:     return 180;
                    case StandardAnkerAngle.rM45:     return -135;
                    case StandardAnkerAngle.rM90:     return -90;
                    case StandardAnkerAngle.rM135:    return -45;
                    case StandardAnkerAngle.rM180:    return -180;
                    default:                          return 0;
                }
            }

            /// <summary>
            /// Writes format 2.0 under fixed keys, and OnMcDeserialization reads the same keys
            /// back. The overhang field is stored under the key "sOffset".
            /// </summary>
            public hresult OnMcSerialization(McSerializationInfo info)
            {
                if (info == null)
                    return hresult.e_InvalidArg;

                info.Add("Major",                                       2);
                info.Add("Minor",                                       0);
                info.Add("arcAngle",                                    m_rArcAngle);
                info.Add("sLength",                                     m_sLength);
                info.Add("sOffset",                                     m_sOverhang);
                info.Add("sRadius",                                     m_sRadius);

                return hresult.s_Ok;
            }

            /// <summary>
            /// Any missing key fails the whole read. Minor must be present, but its value is never
            /// compared. A major version other than 2 asks the caller to keep the object as a proxy
            /// instead of failing.
            /// </summary>
            public hresult OnMcDeserialization(McSerializationInfo info)
            {
                int major;
                if (!info.GetValue("Major", out major))
                    return hresult.e_Fail;

                int minor;
                if (!info.GetValue("Minor", out minor))
                    return hresult.e_Fail;

                if (major != 2)
                    return hresult.e_MakeMeProxy;

                if (!info.GetValue("arcAngle", out m_rArcAngle))
                    return hresult.e_Fail;

                if (!info.GetValue("sLength", out m_sLength))
                    return hresult.e_Fail;

                if (!info.GetValue("sOffset", out m_sOverhang))
                    return hresult.e_Fail;

                if (!info.GetValue("sRadius", out m_sRadius))
                    return hresult.e_Fail;

                return hresult.s_Ok;
            }

            /// <summary>
            /// Accepts stream versions 3 and 4 and reads the four fields in the same order write
            /// puts them. Only version 4 ends with a version-block marker, so the marker is read
            /// only for that version. Any other version, or an unreadable header, makes the object
            /// a proxy.
            /// </summary>
            public hresult read(McStream S)
            {
                short version, minor;
                if (!S.GetVersion(out version, out minor))
                    return hresult.e_MakeMeProxy;
                if (version != 3 && version != 4)
                    return hresult.e_MakeMeProxy;

                S.GetDouble(out m_rArcAngle);
                S.GetString(out m_sLength);
                S.GetString(out m_sOverhang);
                S.GetString(out m_sRadius);

                if (version == 4)
                    S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            /// <summary>
            /// Always writes version 4 with its block-end marker, matching the version-4 branch of
            /// read.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(4, 0);
                S.PutDouble(m_rArcAngle);
                S.PutString(m_sLength);
                S.PutString(m_sOverhang);
                S.PutString(m_sRadius);
                S.WriteVersionBlockEnd();

                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            /// <summary>
            /// A hook exists exactly when the arc angle differs from zero. The other hook fields do
            /// not count.
            /// </summary>
            public bool HasAnker()
            {
                return Util.FNE(m_rArcAngle, 0);
            }


            /// <summary>
            /// Evaluates the polyline and its first derivative at the lower or upper parameter. At
            /// the end, the derivative is negated so the tangent points back into the bar at both
            /// ends. The bend radius is the hook's Radius plus the parent bar's m_rRadius. Returns
            /// false without a hook or when no derivative comes back.
            /// </summary>
            internal bool AttachToPolyline(Polyline3d pline, Vector3d normal, bool fromEnd, Tolerance tol, out Polyline3d ankerGeom)
            {
                ankerGeom = null;
                if (!HasAnker())
                    return false;

                Interval plInterval = pline.GetInterval();
                double param = fromEnd ? plInterval.Upper : plInterval.Lower;

                List<Vector3d> derivs = default;
                Point3d point = pline.EvalPoint(param, 1, ref derivs);
                if (derivs == null || derivs.Count == 0)
                    return false;
                Vector3d tangent = derivs[0];
                if (fromEnd)
                    tangent = -tangent;

                double arcRadius = Radius + m_parentBar.m_rRadius;
                return AttachAnkerByArcAngle(pline, m_rArcAngle, arcRadius, Length, point, tangent, fromEnd, normal, tol, out ankerGeom);
            }

            /// <summary>
            /// endPoint is point shifted by arcRadius along tangent×normal, flipped to the side
            /// given by the angle's sign. It serves as the centre: the vector from it back to point
            /// is rotated by the arc angle to find the hook's end. The bulge is tan(angle/4), so a
            /// 90-degree hook gets about 0.414. ankerGeom collects the arc and any tail as a
            /// separate copy of the hook.
            /// </summary>
            private static bool AttachAnkerByArcAngle(Polyline3d pline, double arcAngle, double arcRadius, double segmentLength, Point3d point, Vector3d tangent, bool fromEnd, Vector3d normal, Tolerance tol, out Polyline3d ankerGeom)
            {
                Vector3d arcRadiusVec = (tangent.CrossProduct(normal).GetNormal() * Math.Sign(arcAngle));
                arcRadiusVec *= arcRadius;
                Point3d endPoint = point + arcRadiusVec;
                arcRadiusVec = -arcRadiusVec;

                double arcAngleRad = Util.AtoR(arcAngle);
                Vector3d endPointVec = arcRadiusVec.RotateBy(arcAngleRad, normal);
                Point3d ankerEndPoint = endPoint + endPointVec;
                double bulge = Math.Tan(arcAngleRad / 4);

                CircArc3d arc = CircArc3d.MakeArcWithBulge(point, ankerEndPoint, normal, bulge, tol);
                ankerGeom = null;
                // If the arc cannot join the polyline, nothing more is added and ankerGeom stays
                // null.
                if (!pline.AddGeometry(arc))
                    return false;

                ankerGeom = new Polyline3d(arc);

                // The tail uses the magnitude of Length, so a negative length still gives a
                // forward tail. A length within EqualPoint of zero gives an arc-only hook.
                double segmLenAbs = Math.Abs(segmentLength);
                if (Util.FGT(segmLenAbs, 0, tol.EqualPoint))
                {
                    // The tail leaves the arc's end along the reversed tangent turned by the same
                    // angle, so it continues the arc smoothly.
                    Vector3d segmentTanVect = -tangent.RotateBy(arcAngleRad, normal).GetNormal();
                    LineSeg3d segment = new LineSeg3d(ankerEndPoint, ankerEndPoint + segmentTanVect*segmLenAbs);

                    // At the end, the tail is appended explicitly after the last segment. At the
                    // start, it goes through AddGeometry like the arc.
                    if (fromEnd)
                        pline.Segments.AddSegmentAt((uint)pline.Segments.Count, segment);
                    else
                        pline.AddGeometry(segment);

                    ankerGeom.AddGeometry(segment);
                }

                return true;
            }

            /// <summary>
            /// With a hook, the bend radius (hook Radius plus the bar's m_rRadius) is taken off the
            /// overhang. For example, Overhang 50, Radius 10 and m_rRadius 6 give 34. Without a
            /// hook, the overhang is used as is.
            /// </summary>
            private double GetOverhangWithAnkerRadius(Tolerance tol)
            {
                if (!HasAnker())
                    return Overhang;

                return Overhang - (Radius + m_parentBar.m_rRadius);
            }

            /// <summary>
            /// A positive net overhang extends the start in place by inserting a point. A negative
            /// one trims the start. A value within EqualPoint of zero leaves the polyline
            /// untouched. Trimming yields a different polyline object, so callers must use the
            /// returned value.
            /// </summary>
            internal Polyline3d GetPolylineWithOverhangFromStart(Polyline3d pline, Tolerance tol)
            {
                double offset = GetOverhangWithAnkerRadius(tol);
                if (Util.FGT(offset, 0, tol.EqualPoint))
                {
                    ExpandPolylineFromStart(pline, offset, tol);
                }
                else if (Util.FLT(offset, 0, tol.EqualPoint))
                {
                    pline = TrimPolylineFromStart(pline, offset, tol);
                }

                return pline;
            }

            /// <summary>
            /// End-side counterpart of GetPolylineWithOverhangFromStart, with the same rules for
            /// positive, negative and near-zero overhang and the same need to use the return value.
            /// </summary>
            internal Polyline3d GetPolylineWithOverhangFromEnd(Polyline3d pline, Tolerance tol)
            {
                double offset = GetOverhangWithAnkerRadius(tol);
                if (Util.FGT(offset, 0, tol.EqualPoint))
                {
                    ExpandPolylineFromEnd(pline, offset, tol);
                }
                else if (Util.FLT(offset, 0, tol.EqualPoint))
                {
                    pline = TrimPolylineFromEnd(pline, offset, tol);
                }

                return pline;
            }

            /// <summary>
            /// Inserts a point at index 0, moved against the start tangent, so the bar grows
            /// backwards from its first point.
            /// </summary>
            protected static bool ExpandPolylineFromStart(Polyline3d pline, double dist, Tolerance tol)
            {
                Interval plineInterval = pline.GetInterval();
                return TryExpandPolylineInPoint(pline, -Math.Abs(dist), plineInterval.Lower, 0, tol);
            }

            /// <summary>
            /// Appends a point after the last one, moved along the end tangent, so the bar grows
            /// forwards.
            /// </summary>
            protected static bool ExpandPolylineFromEnd(Polyline3d pline, double dist, Tolerance tol)
            {
                Interval plineInterval = pline.GetInterval();
                return TryExpandPolylineInPoint(pline, Math.Abs(dist), plineInterval.Upper, pline.Points.Count, tol);
            }

            /// <summary>
            /// Places the new point at the evaluated point plus the unit first derivative times
            /// dist, so the sign of dist chooses the direction. For example, a start at (0,0,0)
            /// with tangent +X and dist -20 inserts (-20,0,0) at index 0. A near-zero distance or a
            /// missing derivative adds nothing and returns false.
            /// </summary>
            protected static bool TryExpandPolylineInPoint(Polyline3d pline, double dist, double param, int pointId, Tolerance tol)
            {
                if (Util.FLE(Math.Abs(dist), 0, tol.EqualPoint))
                    return false;

                List<Vector3d> derivs = default;
                Point3d pt = pline.EvalPoint(param, 1, ref derivs);
                if (derivs == null || derivs.Count == 0)
                    return false;
                Vector3d dir = derivs[0];

                return pline.Points.AddAt(pointId, pt + dir.GetNormal(tol) * dist);
            }

            /// <summary>
            /// Keeps the part after |dist| from the start. If the split fails or yields no second
            /// polyline, the input comes back unchanged.
            /// </summary>
            protected static Polyline3d TrimPolylineFromStart(Polyline3d pline, double dist, Tolerance tol)
            {
                Polyline3d pl1, pl2;
                if (!TrySplitPolylineByDist(pline, Math.Abs(dist), tol, out pl1, out pl2) || pl2 == null)
                    return pline;

                return pl2;
            }

            /// <summary>
            /// Splits at Length minus |dist| and keeps the first part. For example, a length of 100
            /// and dist -15 split at 85. If the split fails, the input comes back unchanged.
            /// </summary>
            protected static Polyline3d TrimPolylineFromEnd(Polyline3d pline, double dist, Tolerance tol)
            {
                Polyline3d pl1, pl2;
                if (!TrySplitPolylineByDist(pline, pline.Length - Math.Abs(dist), tol, out pl1, out pl2) || pl1 == null)
                    return pline;

                return pl1;
            }

            /// <summary>
            /// Refuses split distances at or below zero or at or beyond the full length, within
            /// EqualPoint, and refuses when no parameter is found at that distance. Each piece is
            /// null when the split curve is not a Polyline3d, so callers check the one they keep.
            /// </summary>
            protected static bool TrySplitPolylineByDist(Polyline3d pline, double dist, Tolerance tol, out Polyline3d pl1, out Polyline3d pl2)
            {
                pl1 = null;
                pl2 = null;
                if (Util.FLE(dist, 0, tol.EqualPoint) || Util.FGE(dist, pline.Length, tol.EqualPoint))
                    return false;

                var plineInterval = pline.GetInterval();
                var param = 0.0;
                if (!pline.GetParamAtDist(dist, out param, tol))
                    return false;

                Curve3d pl1Curve, pl2Curve;
                pline.GetSplitCurves(param, out pl1Curve, out pl2Curve);
                pl1 = pl1Curve as Polyline3d;
                pl2 = pl2Curve as Polyline3d;

                return true;
            }

            /// <summary>
            /// Overhang is first raised by the drag length in bar units, rounded up, before the
            /// overhanging shape is fetched and moved into world coordinates. The dragged point is
            /// then projected onto that shape. The distance from the start, or from the end when
            /// isOffsetFromBack is set, is converted back by the scale and subtracted. The net
            /// change is ceil(|offset|/scale) minus that distance. The distance is rounded to a
            /// whole number unless the cursor snapped to an object.
            /// </summary>
            internal void OnMoveOverhangGrip(McBaseGrip grip, InputEventArgs ea, Vector3d offset, bool isOffsetFromBack, Tolerance tol)
            {
                Matrix3d ecsMatr;
                m_parentBar.GetECS(out ecsMatr);
                double scale = ecsMatr.GetScale();
                Overhang += Math.Ceiling(offset.Length / scale);
                Polyline3d allPline = m_parentBar.GetOverhangingResultShapePolyline(tol);
                allPline.TransformBy(ecsMatr);

                Point3dOnCurve sp = allPline.GetClosestPointTo(grip.Position + offset, tol);
                double dist;
                allPline.GetDistAtParam(sp.Parameter, out dist, tol);
                double addToOverhang = isOffsetFromBack ? (allPline.Length - dist) / scale : dist / scale;
                if (ea.SnapedObjectId.IsNull)
                    addToOverhang = Math.Round(addToOverhang);
                Overhang -= addToOverhang;

                m_parentBar.DbEntity.Update();
            }

            /// <summary>
            /// Works in the bar's ECS: the grip's new position minus attachPoint gives a unit
            /// radius direction. Its angle to the reversed tangent is measured in degrees. The side
            /// comes from the sign of the cross product against -normal. The signed angle is
            /// snapped to a standard hook angle, so a drag at right angles to the bar gives r90 or
            /// rM90.
            /// </summary>
            internal void OnMoveAnkerAngleGrip(McBaseGrip grip, Vector3d offset, Point3d attachPoint, Vector3d normal, Vector3d tangent, Tolerance tol)
            {
                Matrix3d ecsInv;
                m_parentBar.GetInversedECS(out ecsInv);
                tangent = -tangent.GetNormal();
                Vector3d anchorRadius = ((grip.Position + offset).TransformBy(ecsInv) - attachPoint).GetNormal();
                Vector3d crossedVector = anchorRadius.CrossProduct(tangent);
                double sign = Math.Sign(crossedVector.DotProduct(-normal));
                double angle = Util.RtoA(anchorRadius.GetAngleTo(tangent));
                AnkerAngle = ArcAngleToStandardAnkerAngle(angle * sign);

                m_parentBar.DbEntity.Update();
            }
        }

        #endregion Ankers

        partial class CommonBarPlacementMode
        {
            /// <summary>
            /// Polyline gathered from user input during the command. It is handed to the bar by
            /// SetBaseShape when the loop ends or when Distribute is chosen.
            /// </summary>
            readonly Polyline3d m_basePline;
            readonly DbGeometry m_basePlineGeom;
            readonly RfBarInstance m_bar;
            /// <summary>
            /// Protective layer held from the start of a protective-layer prompt, so that Esc can
            /// put it back.
            /// </summary>
            private double m_savedProtectiveLayer;

            readonly InputJig m_jig = new InputJig();
            readonly Pelvira.Graphics.McTransientGraphics m_transientGraphics = new Pelvira.Graphics.McTransientGraphics();

            /// <summary>
            /// Written by command callbacks. Arc or Default decides how the next picked point joins
            /// the polyline, and Exit ends the input loop.
            /// </summary>
            CommandMode m_currentMode = CommandMode.Default;

            public CommonBarPlacementMode(RfBarInstance bar)
            {
                m_bar = bar;

                m_basePline = new Polyline3d();
                m_basePlineGeom = new DbGeometry();
            }

            /// <summary>
            /// Once _RunMode returns by any path, the helper polyline entity is erased and
            /// transient graphics are hidden.
            /// </summary>
            public void RunMode()
            {
                m_bar.UpdateWithProperties();
                _RunMode();

                m_basePlineGeom.DbEntity.Erase();
                m_transientGraphics.HideAll();
            }

            /// <summary>
            /// The bar and all of its group's views are excluded from snapping, so the cursor never
            /// snaps to the bar being drawn. When s_bLengthInitByUser is set, a separate
            /// length-based placement runs instead of the loop, and the bar is erased if that
            /// placement does not succeed.
            /// </summary>
            private void _RunMode()
            {
                List<McObjectId> exludeObjectIds = new List<McObjectId>();
                foreach (var v in m_bar.HostGroup.GetViewsInstancesByDoc(null, true, true))
                {
                    exludeObjectIds.Add(v.ID);
                }
                exludeObjectIds.Add(m_bar.ID);
                m_jig.ExcludeObjects(exludeObjectIds);

                m_bar.Projection = RfProjectionView.Front;

                if (s_bLengthInitByUser)
                {
                    if (m_bar.LengthInitByUserPlace(m_jig) != hresult.s_Ok)
                        m_bar.DbEntity.Erase();

                    return;
                }

                do
                {
                    // Handlers are set again on each pass because the view, analog, polyline and
                    // protective-layer commands replace or clear them.
                    m_jig.OnCommand = OnSelectModeCommand;
                    m_jig.MouseMove = OnBarBuildMouseMove;

                    InputResult ir = null;
                    // The first pick has no base point. Later picks rubber-band from the
                    // polyline's last point and offer the build options.
                    if (m_basePline.Vertices.Count == 0)
                    {
                        SetDefaultModeCommands();
                        ir = m_jig.GetPoint(Rf_SpecifyBarPoint);
                    }
                    else
                    {
                        SetOnBuildBarCommands();
                        ir = m_jig.GetPoint(Rf_SpecifyBarPoint, m_basePline.Points.LastPoint);
                    }

                    // Cancel or Enter leaves the loop even when the mode is not Exit. The points
                    // entered so far still become the base shape below.
                    if (ir.Result == InputResult.ResultCode.Cancel ||
                        ir.Result == InputResult.ResultCode.Enter)
                    {
                        break;
                    }

                    if (ir.Result == InputResult.ResultCode.Normal)
                    {
                        OnGetPoint(ir);
                        continue;
                    }

                    // Any other result comes from a command keyword that OnSelectModeCommand has
                    // already stored in m_currentMode. Arc and Default have no case here; they
                    // only change how later points are added.
                    switch (m_currentMode)
                    {
                        case CommandMode.PolylineSelect:
                            OnPolylineSelectCommand();
                            break;
                        case CommandMode.ViewSelect:
                            OnViewCommand();
                            break;
                        case CommandMode.AnalogSelect:
                            OnAnalogSelectCommand();
                            break;
                        case CommandMode.Undo:
                            OnUndo();
                            break;
                        case CommandMode.Distribute:
                            OnDistiribute();
                            break;
                        case CommandMode.ProtectiveLayerSetup:
                            OnProtectiveLayerSetupCommand();
                            break;
                    }
                }
                while (m_currentMode != CommandMode.Exit);

                m_bar.SetBaseShape(m_basePline);
            }

            private void SetDefaultModeCommands()
            {
                m_jig.BuildCommand()
                    .Add((int)CommandMode.PolylineSelect,   Polyline,   "P")
                    .Add((int)CommandMode.ViewSelect,       Resources.Strings.View, "V")
                    .Add((int)CommandMode.AnalogSelect,     Analog,     "A")
                    .Complete();
            }

            /// <summary>
            /// Offers Line while in arc mode and Arc otherwise, so the same slot toggles.
            /// Protective layer and Distribute appear only once at least one segment exists.
            /// </summary>
            private void SetOnBuildBarCommands()
            {
                var jcb = m_jig.BuildCommand();

                if (m_currentMode == CommandMode.Arc)
                    jcb.Add((int)CommandMode.Default, Line, "L");
                else
                    jcb.Add((int)CommandMode.Arc, Arc, "A");

                if (m_basePline.Segments.Count > 0)
                {
                    jcb.Add((int)CommandMode.ProtectiveLayerSetup, Rf_ProtectiveLayer, "PL");
                    jcb.Add((int)CommandMode.Distribute, Distribute, "D");
                }

                jcb.Add((int)CommandMode.Undo, Rf_BarUndo, "U");
                jcb.Add((int)CommandMode.ViewSelect, Resources.Strings.View, "V");

                jcb.Complete();
            }

            /// <summary>
            /// Uses the tangent at the last point, or the X axis when none is available, against
            /// the chord to that point. The sign of their cross product's Z component chooses the
            /// bend side, and holding Ctrl flips it. Since the tangent-chord angle is half the
            /// arc's sweep, tan of half of it is the bulge: a chord at 90 degrees to the tangent
            /// gives bulge 1, a semicircle. The bulge is set on the segment that starts at the last
            /// point, before the new point is added.
            /// </summary>
            private void AddArcSegmentToPolyline(Polyline3d pline, Point3d point)
            {
                if (pline.Points.Count == 0)
                    return;

                Tolerance tol = KmUtil.Tol;

                Point3d lastPoint = pline.Points.LastPoint;
                Vector3d curVect = point - lastPoint;
                Vector3d dir = new Vector3d();
                if (!pline.GetFirstDeriv(lastPoint, ref dir, tol))
                    dir = Vector3d.XAxis;
                Vector3d normal = dir.CrossProduct(curVect);

                double sign = RfUtil.SignD(normal.Z);
                if (m_jig.IsKeyPressed((int)System.Windows.Forms.Keys.ControlKey))
                    sign *= -1;

                double bulge = Math.Tan(dir.GetAngleTo(curVect) / 2);
                pline.Segments.SetBulgeAt((uint)(pline.Points.Count - 1), sign * bulge);
                pline.Points.Add(point);
            }

            /// <summary>
            /// Stops the current input call and records the chosen keyword as the mode, which the
            /// loop in _RunMode then acts on.
            /// </summary>
            private void OnSelectModeCommand(object sender, CommandEventArgs e)
            {
                e.Continue = false;
                m_currentMode = (CommandMode)e.CommandID;
            }

            /// <summary>
            /// A snapped curve is added whole when allowed. Otherwise, or if adding it fails, the
            /// picked point is added as an arc or a straight segment depending on the mode.
            /// </summary>
            private void OnGetPoint(InputResult ir)
            {
                bool geometryAdded = false;
                if (CanAddOsnapGeometry(ir))
                {
                    geometryAdded = m_basePline.AddGeometry(ir.Geometry.AsCurve());
                }

                if (!geometryAdded)
                {
                    if (m_currentMode == CommandMode.Arc)
                        AddArcSegmentToPolyline(m_basePline, ir.Point);
                    else
                        m_basePline.Points.Add(ir.Point);
                }

                UpdateBasePlineGeometry();
                RedrawBaseShapeBar();
            }

            /// <summary>
            /// Rejects snaps with no geometry, snaps to this bar or its helper polyline, snaps to
            /// any bar, and curves that IsAcceptableCurve rejects. It also rejects a pick that
            /// lands on the curve's start or end point, so picking an endpoint adds just that
            /// point.
            /// </summary>
            public bool CanAddOsnapGeometry(InputEventArgs ir)
            {
                if (ir.Geometry == null)
                    return false;

                if (ir.SnapedObjectId == m_bar.ID || ir.SnapedObjectId == m_basePlineGeom.ID)
                    return false;

                if (ir.SnapedObjectId.IdentifiesObjectOfType<RfBarInstance>())
                    return false;

                Curve3d curve = ir.Geometry.AsCurve();
                if (!IsAcceptableCurve(curve))
                    return false;

                Point3d nearPoint = new Point3d();
                curve.HasStartPoint(ref nearPoint);
                if (KmUtil.Equ(nearPoint, ir.Point))
                    return false;

                curve.HasEndPoint(ref nearPoint);
                if (KmUtil.Equ(nearPoint, ir.Point))
                    return false;

                return true;
            }

            /// <summary>
            /// Input handlers are cleared while this prompt runs, and the current view is offered
            /// as the preselected option. A failed prompt or a command id of -1 leaves the view
            /// unchanged.
            /// </summary>
            private void OnViewCommand()
            {
                m_jig.OnCommand = null;
                m_jig.MouseMove = null;

                m_jig.BuildCommand(-1, ViewTypeToCommandId(m_bar.View))
                    .Add(ViewTypeToCommandId(ViewType.Line), Line, "L")
                    .Add(ViewTypeToCommandId(ViewType.Fill), Fill, "F")
                    .Add(ViewTypeToCommandId(ViewType.AxisContour), ContourWithAxis, "C")
                    .Add(ViewTypeToCommandId(ViewType.Sketch), Outline, "O")
                    .Add(ViewTypeToCommandId(ViewType.SimpleContour), Rf_ContourWithoutAxis, "CWA")
                    .Add(ViewTypeToCommandId(ViewType.Hatch), Resources.Strings.Hatch, "H")
                    .Complete();

                if (!m_jig.GetTextInput(Rf_SelectViewType))
                    return;

                CommandEventArgs cea = m_jig.GetCommand();
                if (cea == null || cea.CommandID == -1)
                    return;

                ViewType resultViewType = CommandIdToViewType(cea.CommandID);
                m_bar.SetView(resultViewType);
                m_bar.UpdateWithProperties();
            }

            /// <summary>
            /// Must stay in step with CommandIdToViewType. A view with no mapping gives -1, the id
            /// treated as no choice.
            /// </summary>
            private static int ViewTypeToCommandId(ViewType viewType)
            {
                switch (viewType)
                {
                    case ViewType.Line:             return 1;
                    case ViewType.Fill:             return 2;
                    case ViewType.AxisContour:      return 3;
                    case ViewType.Sketch:           return 4;
                    case ViewType.SimpleContour:    return 5;
                    case ViewType.Hatch:            return 6;
                    default:                        return -1;
                }
            }

            /// <summary>
            /// Inverse of ViewTypeToCommandId. An unknown id falls back to AxisContour.
            /// </summary>
            private static ViewType CommandIdToViewType(int cmdId)
            {
                switch (cmdId)
                {
                    case 1: return ViewType.Line;
                    case 2: return ViewType.Fill;
                    case 3: return ViewType.AxisContour;
                    case 4: return ViewType.Sketch;
                    case 5: return ViewType.SimpleContour;
                    case 6: return ViewType.Hatch;
                    default: return ViewType.AxisContour;
                }
            }

            /// <summary>
            /// Copies the picked bar's settings into this bar, then removes all its points so only
            /// properties carry over. If the pick is not a bar, nothing changes.
            /// </summary>
            private void OnAnalogSelectCommand()
            {
                m_jig.MouseMove = null;
                m_jig.SetCommands("");

                InputResult ir = m_jig.SelectObject(Rf_SelectSourceObject);
                RfBarInstance sourceBar = ir.SnapedObjectId.GetObjectOfType<RfBarInstance>();
                if (sourceBar == null)
                    return;

                m_bar.Set(sourceBar);
                m_bar.RemoveAllPoints();
                m_bar.UpdateWithProperties();
            }

            /// <summary>
            /// Only a normal pick ends the loop. Once a pick is made, the mode becomes Exit even if
            /// the curve is then rejected. An accepted curve goes on to the protective-layer
            /// prompt, and a Yes answer to the next prompt erases the source entity.
            /// </summary>
            private void OnPolylineSelectCommand()
            {
                m_jig.MouseMove = null;
                m_jig.SetCommands("");

                InputResult ir = m_jig.SelectObject(Rf_SpecifyBarContour);
                if (ir.Result != InputResult.ResultCode.Normal)
                    return;

                m_currentMode = CommandMode.Exit;

                McDbEntity entity;
                Curve3d curve = GetCurveFromInputResult(ir, out entity);
                if (IsAcceptableCurve(curve))
                {
                    if (m_basePline.AddGeometry(curve))
                    {
                        UpdateBasePlineGeometry();

                        OnProtectiveLayerSetupCommand();
                        m_jig.BuildCommand(2, -1).Add(1, Yes, "Y").Add(2, No, "N").Complete();
                        if (!m_jig.GetTextInput(Rf_RemoveSourceObject))
                            return;
                        if (m_jig.GetCommand()?.CommandID == 1)
                            entity.Erase();
                    }
                }
            }

            /// <summary>
            /// A typed value is parsed with invariant culture, so the decimal separator is always a
            /// dot. Unparsable text is swallowed and leaves ProtectiveLayer as it stands. Esc
            /// restores the value saved on entry.
            /// </summary>
            private void OnProtectiveLayerSetupCommand()
            {
                m_savedProtectiveLayer = m_bar.ProtectiveLayer;

                m_jig.SetInputOptions(InputJig.InputReturnMode.Other);
                m_jig.ForceInputNumbers = true;
                m_jig.OnCommand = null;
                m_jig.MouseMove = OnProtectiveLayerSetupMouseMove;
                m_jig.SetCommands("");

                InputResult jir = m_jig.GetPoint(Rf_SpecifyProtectiveLayer, m_basePline.Points.LastPoint);
                if (jir.Result == InputResult.ResultCode.Cancel) //Esc pressed
                {
                    m_bar.ProtectiveLayer = m_savedProtectiveLayer;
                    m_bar.UpdateWithProperties();
                }
                else if (jir.Result == InputResult.ResultCode.Normal)
                {
                    CommandEventArgs cea = m_jig.GetCommand();
                    cea.Continue = false;
                    try
                    {
                        m_bar.ProtectiveLayer = double.Parse(cea.UserInput, System.Globalization.CultureInfo.InvariantCulture);
                        m_bar.UpdateWithProperties();
                    }
                    catch
                    { }
                }

                RedrawBaseShapeBar();
            }

            /// <summary>
            /// Commits the current shape before leaving the loop. The static source id is set
            /// before PlaceObject so the new linear distribution uses this bar.
            /// </summary>
            private void OnDistiribute()
            {
                m_bar.SetBaseShape(m_basePline);
                m_bar.DbEntity.Update();

                m_currentMode = CommandMode.Exit;

                RfDistributionInstance distr = new RfDistributionInstance();
                distr.SetTrajectoryByType(RfDistributionTrajectoryType.Linear);
                RfDistributionInstance.s_sourceObjectID = m_bar.ID;
                distr.PlaceObject();
            }

            /// <summary>
            /// Removes the last vertex. An empty polyline, or a failed removal, leaves everything
            /// as it was.
            /// </summary>
            private void OnUndo()
            {
                int idx = m_basePline.Vertices.Count;
                if (idx == 0)
                    return;
                
                if (!m_basePline.Vertices.RemoveVertexAt((uint)(idx-1)))
                    return;
                
                UpdateBasePlineGeometry();
            }

            /// <summary>
            /// Previews the bar with the cursor position added, without touching m_basePline. In
            /// arc mode, the arc is built on a copy of the bar's ECS polyline. While the bar has no
            /// points, the cursor position is used to pick the view.
            /// </summary>
            private void OnBarBuildMouseMove(object sender, InputEventArgs e)
            {
                RedrawBaseShapeBar();

                if (m_bar.PointsCount == 0)
                {
                    RfUtil.OnSelectView(e.Point);
                }

                bool geometryAdded = false;
                if (CanAddOsnapGeometry(e))
                {
                    geometryAdded = m_bar.AddCurve(e.Geometry.AsCurve());
                }

                if (!geometryAdded)
                {
                    if (m_currentMode == CommandMode.Arc)
                    {
                        Polyline3d pline = m_bar.GetBaseShapeECSPolyline();
                        AddArcSegmentToPolyline(pline, e.Point);
                        m_bar.SetBaseShape(pline);
                    }
                    else
                        m_bar.AddPoint(e.Point);
                }

                m_bar.UpdateWithProperties();
            }
        }
    }
}
