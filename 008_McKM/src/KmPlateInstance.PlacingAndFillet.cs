/*
 * Runs the interactive steps for placing and editing a plate: choosing a working plane for a 3D
 * plate, drawing a curved plate contour node by node, removing holes, and filleting a vertex of
 * the outer contour. PlaceCurvedPlate first calls GetPlaneFor3dRectanglePlate when Is3d and builds
 * m_tfm from the chosen plane. It then loops on GetPoint, while OnCommand and UpdateJigCommand
 * change m_commandID, m_segmentCount and m_polyExternalContour_xy between prompts. Previews go
 * through the shared m_TG transient graphics. The static cmd_ entry points find one plate from the
 * current selection or a prompt and call the instance editors, and the fillet command is wrapped
 * in an undo point.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Runtime;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Controls;

namespace McKM
{
    public partial class KmPlateInstance : Pelvira.CustomObjectBase.McOverlappedBase,
      I3dQueryable,
      IMcDynamicProperties,
      IAreaObject,
      IKmGenericObjInst,
      IKmObjectWithSolidBody,
      IMcParameterRedefinitions
    {
        /// <summary>
        /// Asks the user for a plane in a loop until a mode yields one. Mode 1 takes three distinct
        /// points, mode 2 takes a planar face, and modes 3 to 5 return a standard plane at once.
        /// Cancel erases the entity being placed and returns e_Fail.
        /// </summary>
        private hresult GetPlaneFor3dRectanglePlate(out Plane3d plane)
        {
            // Preset so the out parameter holds a plane on every exit path, including the cancel
            // path.
            plane = Plane3d.XYPlane;
            var planeContour = new Polyline3d();

            var jig = new InputJig();
            jig.For3d = true;
            InputJig.PropertyInpector.UpdateProperties();

            var commands = jig.BuildCommand();
            commands.Reset();
            commands.Add(1, McKM.Resources.Strings.PlaneByThreePoints, "by3Point");
            commands.Add(2, McKM.Resources.Strings.PlaneByObject, "byObject");
            commands.Add(3, "XOY", "xoy");
            commands.Add(4, "YOZ", "yoz");
            commands.Add(5, "ZOX", "zox");
            // Passes the same id 2 that command_ID starts with below, so the loop begins in
            // face-picking mode.
            commands.State(-1, 2);
            commands.Complete();

            int command_ID = 2; // by default

            // Counts accepted distinct points in three-point mode. It picks the prompt text and
            // starts the planarity test from the third point on.
            int nPnt = 0;
            while (true)
            {
                string prompt = McKM.Resources.Strings.SpecifyFirstPoint;
                if (command_ID == 1)
                {
                    // Three-point mode keeps the current object snap settings, while face picking
                    // overrides them.
                    jig.SnapOverrideMode = InputJig.OsnapOverrideMode.Current;
                    jig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.All;
                    if (nPnt == 1)
                        prompt = McKM.Resources.Strings.SpecifySecondPoint;
                    else if (nPnt == 2)
                        prompt = McKM.Resources.Strings.SelectThirdPoint;
                }
                else
                {
                    jig.SnapOverrideMode = InputJig.OsnapOverrideMode.Override;
                    jig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.All;
                    prompt = McKM.Resources.Strings.SpecifyPlanarFace_Prompt;
                }

                InputResult ir;
                if (command_ID == 1)
                {
                    jig.AutoHighlight = false;
                    ir = jig.GetPoint(prompt, planeContour.Points.LastPoint);
                }
                else
                {
                    jig.AutoHighlight = true;
                    ir = jig.GetEntity(prompt, 65537u);
                }

                // A mode switch resets the point count, the collected contour and the preview, so
                // points from an earlier mode never mix into the new one.
                if (ir.Result == InputResult.ResultCode.Command)
                {
                    command_ID = jig.GetCommand().CommandID;
                    commands.State(-1, command_ID);
                    commands.Complete();
                    nPnt = 0;
                    planeContour = new Polyline3d();
                    m_TG.HideAll();
                    // The fixed-plane commands end the loop at once without any picking.
                    if (command_ID == 3)
                    {
                        plane = Plane3d.XYPlane;
                        break;
                    }
                    else if (command_ID == 4)
                    {
                        plane = Plane3d.YZPlane;
                        break;
                    }
                    else if (command_ID == 5)
                    {
                        plane = Plane3d.ZXPlane;
                        break;
                    }
                    else
                    {
                        if (command_ID == 1)
                        {
                            // The preview adds the cursor point to a clone of the picked points
                            // and shows it, so planeContour itself only grows on confirmed clicks.
                            // The lambda captures the variable, so it sees the new contour
                            // assigned on a later mode switch.
                            jig.MouseMove = (s, e) =>
                            {
                                m_TG.HideAll();
                                Polyline3d tg = (planeContour.Clone() as Polyline3d)!;
                                if (tg.Vertices.Count > 2 && nPnt == 2)
                                    tg.Vertices.RemoveVertexAt((uint)tg.Vertices.Count - 1);
                                tg.Vertices.AddVertex(e.Point);
                                m_TG.Show(tg);
                            };
                        }
                        else
                        {
                            // Hover is rejected by default and accepted only when the snapped
                            // object's geometry is a planar face segment, which limits picks to
                            // usable faces.
                            jig.MouseMove = (_, e) =>
                            {
                                e.Accept = false;
                                if (e.SnapedObjectId.IsNull)
                                    return;
                                var geom = Service.GetFEVGeometry(e.ObjectId);
                                if (geom != null && geom.GeometryType == EntityGeomType.kPlaneSegment)
                                    e.Accept = true;
                            };
                        }
                    }
                }
                else if (ir.Result == InputResult.ResultCode.Cancel)
                {
                    // Cancelling drops the plate entity being created, so nothing half-placed
                    // stays in the drawing.
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                else if (ir.Result == InputResult.ResultCode.Normal)
                {
                    if (command_ID == 1)
                    {
                        // A point within Service.Tol3d of an existing vertex is ignored without
                        // counting, so clicking the same spot twice cannot produce a degenerate
                        // plane.
                        if (planeContour.Vertices.ToList().Find(x => x.Point.IsEqualTo(ir.Point, Service.Tol3d)) != null)
                            continue;
                        planeContour.Vertices.AddVertex(ir.Point);
                        ++nPnt;
                        // From the third point on, the plane comes from IsPlanar. While it reports
                        // false, the loop keeps asking, and each further point is added to the
                        // contour.
                        if (nPnt > 2)
                        {
                            if (planeContour.IsPlanar(out plane))
                                break;
                        }
                    }
                    else
                    {
                        // An entity that is not a planar face just repeats the prompt.
                        var geom = Service.GetFEVGeometry(ir.ObjectId);
                        if (geom != null && geom.GeometryType == EntityGeomType.kPlaneSegment)
                        {
                            plane = geom.Plane;
                            break;
                        }
                    }
                }
            }

            // Clears the preview on every successful exit before returning.
            m_TG.HideAll();
            if (plane == null)
                return hresult.e_Fail;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Makes the last contour vertex follow the cursor by replacing it with the current point.
        /// On an empty contour, the point is only added.
        /// </summary>
        private void OnJigMouseMoveFor3dCustomPlate(object _em, InputEventArgs args)
        {
            m_TG.HideAll();

            if (m_polyExternalContour_xy.Vertices.Count > 0)
                m_polyExternalContour_xy.Vertices.RemoveVertexAt((uint)m_polyExternalContour_xy.Vertices.Count - 1);
            m_polyExternalContour_xy.Vertices.AddVertex(args.Point);

            m_TG.Show(m_polyExternalContour_xy);
        }

        /// <summary>
        /// Places a curved plate. The first prompt either takes a point or switches to polyline
        /// mode (command 3). Otherwise nodes are collected until the user ends input. A segment
        /// beyond m_segmentCount is the one still following the cursor and is dropped before the
        /// loops are stored. Too few points erase the entity and return e_Abort.
        /// </summary>
        private hresult PlaceCurvedPlate()
        {
            if (Is3d)
            {
                // Plane selection already erases the entity on cancel, so only the failure code is
                // passed on here.
                if (GetPlaneFor3dRectanglePlate(out Plane3d plane) != hresult.s_Ok)
                    return hresult.e_Fail;
                m_platePlane = plane;

                Point3d origin = default;
                Vector3d axisX = default, axisY = default;
                // m_tfm maps the plate's local xy into the chosen plane. The origin is the plane
                // origin, x comes from GetPerpendicularVector of the normal, y is normal × x and z
                // is the normal, giving a right-handed frame.
                plane.GetCoordSystem(ref origin, ref axisX, ref axisY);
                var v1 = plane.Normal.GetPerpendicularVector();
                var v2 = plane.Normal.CrossProduct(v1);
                m_tfm = Matrix3d.SetCoordinateSystem(origin, v1, v2, plane.Normal);
            }

            var jig = new InputJig();
            jig.For3d = Is3d;
            // OnCommand changes m_commandID while a prompt is active, and the loop below reads it
            // after each GetPoint returns.
            jig.OnCommand += OnCommand;
            jig.MouseMove += OnJigMouseMove;
            jig.AutoHighlight = false;
            jig.SnapOverrideMode = InputJig.OsnapOverrideMode.Override;

            InputJig.PropertyInpector.UpdateProperties();
            // Before the first node, the only command offered is 3, which switches to picking an
            // existing polyline.
            jig.BuildCommand(-1, -1)
                .Add(3, McKM.Resources.Strings.Polyline, "P")
                .Complete();
            // Keeps the plate being drawn out of the jig's picking, so its own preview geometry is
            // not used as input.
            jig.ExcludeObject(ID);

            m__stepPlace = PlaceStep.step_curvedPlateFirstPoint;
            var result = jig.GetPoint(McKM.Resources.Strings.SpecifyFirstPoint);
            // Anything but a point or a command ends placement with e_Abort. The entity is not
            // erased on this path.
            if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.Command)
                return hresult.e_Abort;

            m__stepPlace = PlaceStep.step_curvedPlate;

            // If the first prompt did not switch to polyline mode, node drawing starts in mode 2.
            if (m_commandID != 3)
            {
                m_commandID = 2;
                bool stop = true;
                // The loop runs while stop is true and ends only when a prompt returns something
                // other than a point or a command.
                while (stop)
                {
                    jig.ExcludeObject(ID);
                    UpdateJigCommand(jig);

                    // Bug CC_MK-9498 without this string, the point was two times added
                    int idx = m_polyExternalContour_xy.Points.Count - 1;
                    if (idx > 0 && m_polyExternalContour_xy.Segments.Count > m_segmentCount)
                        idx--;

                    // The stored contour is in plate coordinates, so the base point is moved into
                    // world space with m_tfm.
                    Point3d prompt = m_polyExternalContour_xy.Points[idx].TransformBy(m_tfm);
                    result = jig.GetPoint(McKM.Resources.Strings.Rf_SpecNextNode, prompt);

                    m_TG.HideAll();
                    if (result.Result != InputResult.ResultCode.Normal && result.Result != InputResult.ResultCode.Command)
                        stop = false;
                    else
                    {
                        if (result.Result != InputResult.ResultCode.Command)
                        {
                            // A confirmed point commits the tentative segment by incrementing
                            // m_segmentCount and resets the user radius. Mode 8 is excluded
                            // because its own handler already adjusted the count.
                            if (m_commandID != 8)
                            {
                                m_userRadiusChanged = false;
                                ++m_segmentCount;
                            }
                            // In three-point arc mode, the stored arc points are discarded once
                            // the contour's last point no longer matches the second stored point,
                            // so the next arc starts from scratch.
                            if (m_commandID == 10)
                            {
                                //  Bug CC_MK-9468
                                if (m_threePntArc != null && m_threePntArc.Count > 1 && m_polyExternalContour_xy.Points[m_polyExternalContour_xy.Points.Count - 1] != m_threePntArc[1])
                                    m_threePntArc.Clear();
                            }
                        }

                        // Bug CC_MK-9599 [MCC Plates] - The "Dynamic Modification Points" and "Change Segment" commands don't work correctly
                        if (m_commandID == 1 && result.Result == InputResult.ResultCode.Command  && m_polyExternalContour_xy.Points.Count == 2 && m_segmentCount == 0)
                        {
                            // Switching to mode 1 with two points and no committed segment removes
                            // vertex 1, the tentative segment, so only the first node stays in the
                            // loops.
                            Polyline3d cropped = new Polyline3d(m_polyExternalContour_xy);
                            if (cropped.Segments.Count > m_segmentCount)
                            {
                                cropped.Vertices.RemoveVertexAt(1);
                                _SetLoops_xy(new LocationLoops(cropped), false, m_contourType);
                            }
                        }
                    }
                }

                if (!stop)
                {
                    // An empty contour means nothing was drawn, so the entity is erased.
                    if (m_polyExternalContour_xy.Points.Count < 1)
                    {
                        DbEntity.Erase();
                        return hresult.e_Abort;
                    }

                    Polyline3d cropped = new Polyline3d(m_polyExternalContour_xy);

                    // Drops the tentative segment that followed the cursor when input ended,
                    // keeping only committed segments.
                    if (cropped.Segments.Count > m_segmentCount)
                        cropped.Segments.RemoveLastSegment();

                    // At least one committed segment is required. A single node erases the plate.
                    if (cropped.Segments.Count < 1)
                    {
                        DbEntity.Erase();
                        return hresult.e_Abort;
                    }

                    _SetLoops_xy(new LocationLoops(cropped), false, m_contourType);
                }

                // Sizes are recalculated after the new loops are stored, on both the drawing path
                // and the polyline path.
                CalcSizes();
            }
            else if (m_commandID == 3) // Polyline
            {
                // Polyline mode takes the contour from OnPolylineSelectCommand, and a failure
                // there erases the plate.
                if (OnPolylineSelectCommand(jig) != hresult.s_Ok)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                CalcSizes();
            }

            return hresult.s_Ok;
        }//of PlaceCurvedPlate()

        /// <summary>
        /// Jig command handler that stores the new mode in m_commandID and keeps the previous one,
        /// which only the undo case uses. The mode is stored even when the sender is not an
        /// InputJig.
        /// </summary>
        private void OnCommand(object sender, CommandEventArgs e)
        {
            e.Continue = false;
            var oldCmd = m_commandID;
            m_commandID = e.CommandID;

            if (!(sender is InputJig jig)) return;
            switch (m_commandID)
            {
                case 1: //Line
                case 2: //arc
                    UpdateJigCommand(jig);
                    break;
                case 4: //External Contour
                    {
                        // Case 4 resets the contour to a copy of m_primitivePoly. Cases 5 and 6
                        // offset it by plus or minus half the thickness; with m_rThickness 10, the
                        // offsets are 5 and -5.
                        Polyline3d fromLocationPl = (Polyline3d)m_primitivePoly.Clone();
                        _SetLoops_xy(new LocationLoops(fromLocationPl), false, m_contourType);
                    }
                    break;
                case 5: //Change to internal
                    {
                        Polyline3d fromLocationPl = OffsetPolyline(m_primitivePoly, m_rThickness / 2);
                        _SetLoops_xy(new LocationLoops(fromLocationPl), false, m_contourType);
                    }
                    break;
                case 6: //Change to external
                    {
                        Polyline3d fromLocationPl = OffsetPolyline(m_primitivePoly, -m_rThickness / 2);
                        _SetLoops_xy(new LocationLoops(fromLocationPl), false, m_contourType);
                    }
                    break;
                case 8: //Remove previous point
                    {
                        // Removes the last segment from a copy and stores it, decrementing
                        // m_segmentCount to match. It then restores the previous mode so undo
                        // never stays the current mode. With one segment or fewer, nothing changes
                        // and m_commandID stays 8.
                        Polyline3d polyCopy = new Polyline3d(m_polyExternalContour_xy);
                        if (polyCopy.Segments.Count > 1)
                        {
                            polyCopy.Segments.RemoveLastSegment();
                            --m_segmentCount;
                            _SetLoops_xy(new LocationLoops(polyCopy), false, m_contourType);

                            m_commandID = oldCmd;
                            UpdateJigCommand(jig);
                        }
                    }
                    break;
                case 9: //Radius
                    {
                        UpdateJigCommand(jig);
                        // The typed distance becomes m_dRadius whatever the result code. A value
                        // that Util.FLE matches against 0 clears m_userRadiusChanged, and any
                        // other value sets it. Drawing then continues in mode 1.
                        InputResult rr = jig.GetDistance(McKM.Resources.Strings.SpecifyRadius);
                        m_dRadius = rr.Value;

                        if (Util.FLE(m_dRadius, 0))
                            m_userRadiusChanged = false;
                        else
                            m_userRadiusChanged = true;

                        m_commandID = 1;
                    }
                    break;
                case 10: //three point arc
                    UpdateJigCommand(jig);
                    // Starting a new three-point arc discards any points stored for the previous
                    // one.
                    if (m_threePntArc != null)
                        m_threePntArc.Clear();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the command list offered by the jig from the current mode and the contour's
        /// progress. In mode 1 the list grows with the contour: only 2 when empty, 2/9/10 once a
        /// vertex exists, and 8 as well once a segment exists. Modes 9 and 10 rebuild only with
        /// more than one segment and otherwise keep the previous list.
        /// </summary>
        private void UpdateJigCommand(InputJig jig)
        {
            switch (m_commandID)
            {
                case 1: //Line
                    if (m_polyExternalContour_xy.Segments.Count > 0)
                        jig.BuildCommand(-1, -1)
                           .Add(2, McKM.Resources.Strings.LineSegment, "A")
                           .Add(8, McKM.Resources.Strings.RemovePreviousSegment, "U")
                           .Add(9, McKM.Resources.Strings.Radius, "R")
                           .Add(10, McKM.Resources.Strings.ThreePnt, "P")
                           .Complete();
                    else if (m_polyExternalContour_xy.Vertices.Count > 0)
                        jig.BuildCommand(-1, -1)
                           .Add(2, McKM.Resources.Strings.LineSegment, "A")
                           .Add(9, McKM.Resources.Strings.Radius, "R")
                           .Add(10, McKM.Resources.Strings.ThreePnt, "P")
                           .Complete();
                    else
                        jig.BuildCommand(-1, -1)
                           .Add(2, McKM.Resources.Strings.LineSegment, "A")
                           .Complete();
                    break;
                case 2: //Arc
                    // Undo is offered only when segments exist and all of them are committed, that
                    // is, when no tentative cursor segment is present.
                    if (m_polyExternalContour_xy.Segments.Count > 0 && m_polyExternalContour_xy.Segments.Count == m_segmentCount)
                        jig.BuildCommand(-1, -1)
                           .Add(1, McKM.Resources.Strings.ArcSegment, "R")
                           .Add(8, McKM.Resources.Strings.RemovePreviousSegment, "U")
                           .Complete();
                    else
                        jig.BuildCommand(-1, -1)
                           .Add(1, McKM.Resources.Strings.ArcSegment, "R")
                           .Complete();
                    break;
                case 9: //Radius
                    if (m_polyExternalContour_xy.Segments.Count > 1) // Bug CC_MK-9559 [CUSTOM PLATES]
                        jig.BuildCommand(-1, -1)
                           .Add(1, McKM.Resources.Strings.ArcSegment, "R")
                           .Add(8, McKM.Resources.Strings.RemovePreviousSegment, "U")
                           .Complete();
                    break;
                case 10:
                    if (m_polyExternalContour_xy.Segments.Count > 1)
                    {
                        // Bug CC_MK-9544: [Plates] - The mover and crash detection doesn't work correctly with 3 points arc
                        jig.BuildCommand(-1, -1)
                        .Add(2, McKM.Resources.Strings.LineSegment, "A")
                        .Add(1, McKM.Resources.Strings.ArcSegment, "R")
                        .Complete();
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes one hole, or all holes, from a single front-view plate. Holes are moved into
        /// world space for hover testing, the hole whose bounding box is nearest the cursor is
        /// highlighted, and the pick either removes that hole or, through the command, all of them.
        /// Cancel keeps every hole. Any exception is swallowed, so the command ends silently.
        /// </summary>
        public static void cmd_cmRemoveHoleInPlate()
        {
            try
            {
                ICollection<McObjectId> selIDs = McObjectManager.SelectionSet.CurrentSelection;
                if (selIDs is null || selIDs.Count == 0)
                {
                    McObjectId id = McObjectManager.SelectObject(McKM.Resources.Strings.SelectPlate, TypeID);
                    if (!id.IsNull)
                    {
                        if (selIDs == null)
                            selIDs = new List<McObjectId>();
                        selIDs.Add(id);
                    }
                }
                // Exactly one selected object is required. A multi-selection is not narrowed down.
                if (selIDs is null || selIDs.Count != 1)
                    return;

                McObjectId selId = selIDs.First();
                KmPlateInstance plateInst = selId.GetObjectOfType<KmPlateInstance>();
                if (plateInst is null) return;
                // Only plates viewed from the front are handled. Other view sides return without
                // changes.
                if (plateInst.ViewSide != KmPlate.OrientationType.Front)
                    return;

                LocationLoops loops = plateInst.Loops_xy;
                List<Polyline3d> holes = loops.Internal;
                if (holes.Count < 1)
                    return;

                plateInst.m_TG.HideAll();
                // Holes are stored in plate xy and are moved into world space so they can be
                // compared with cursor points.
                plateInst.GetECS(out Matrix3d tfm);
                foreach (Polyline3d p in holes)
                    p.TransformBy(tfm);

                var jig = new InputJig();
                var commands = jig.BuildCommand(-1, -1);
                commands.Add(1, McKM.Resources.Strings.RemoveAll, "A");
                commands.Complete();

                jig.SnapOverrideMode = InputJig.OsnapOverrideMode.Override;
                int iNearest = -1;
                var hlClr = McParamManager.GetColorParam(4);

                jig.MouseMove += (_em, args) =>
                {
                    plateInst.m_TG.HideAll();
                    // The distance starts huge so that the first valid box wins. Invalid boxes are
                    // skipped, and if none is valid iNearest stays -1 and nothing is highlighted.
                    double minDist = 1e100;
                    iNearest = -1;
                    for (int i = 0; i < holes.Count; ++i)
                    {
                        BoundBlock bb = KmUtil.GetOrthoBounds(
                            new List<EntityGeometry>() { holes[i] },
                            false);
                        if (bb.IsValid)
                        {
                            double d = bb.DistanceTo(args.Point);
                            if (d < minDist)
                            {
                                iNearest = i;
                                minDist = d;
                            }
                        }
                    }

                    if (iNearest >= 0)
                    {
                        EntityGeometry tmpPolyline = holes[iNearest];
                        tmpPolyline.Color = hlClr;
                        tmpPolyline.Weight = 100;
                        plateInst.m_TG.Show(tmpPolyline);
                    }
                };

                // The hole chosen is the one highlighted by the last mouse move. The command
                // (RemoveAll) clears the list, and cancel leaves it unchanged.
                var jigRes = jig.GetPoint(McKM.Resources.Strings.SelectHole);
                if (jigRes.Result == InputResult.ResultCode.Command)
                    holes.Clear();
                else if (jigRes.Result != InputResult.ResultCode.Cancel && iNearest >= 0)
                    holes.RemoveAt(iNearest);

                plateInst.m_TG.HideAll();

                // The inverse ECS returns the remaining holes to plate xy before they are written
                // back.
                tfm = tfm.Inverse();
                foreach (Polyline3d p in holes)
                    p.TransformBy(tfm);

                // The external loop is reused as is, and only the hole list changes.
                plateInst.Loops_xy = new LocationLoops(loops.External, holes);
                plateInst.UpdateAllInstances();
            }
            catch { }
        }

        /// <summary>
        /// Makes a fillet on the selected plate inside an undo point. The point is stopped only
        /// when CreateFillet returns true, and otherwise undone, including after an exception.
        /// </summary>
        public static void cmd_cmMakeFillet()
        {
            using var undo = new McUndoPoint();
            bool ok = false;
            try
            {
                undo.Start();
                KmPlateInstance s = GetSelKmPlate();
                if (!(s is null))
                    ok = s.CreateFillet();
            }
            catch { ok = false; }
            finally
            {
                if (ok)
                    undo.Stop();
                else
                    undo.Undo();
            }
        }

        /// <summary>
        /// Finds the two segments at a vertex: curve1 ends at it and curve2 starts at it. Example:
        /// for vertex 2 of a closed square, curve1 is segment 1→2 and curve2 is 2→3. An index past
        /// the end or a null polyline gives nulls, and an open end leaves one of them null.
        /// </summary>
        private void FindCurvedsAtVertex(Polyline3d pline, int idxVertex, out Curve3d curve1, out Curve3d curve2)
        {
            curve1 = curve2 = null!;
            if (pline is null || idxVertex >= pline.Vertices.Count)
                return;
            Point3d vPnt = pline.Vertices[idxVertex].Point;

            foreach (Curve3d cur in pline.Segments)
            {
                if (KmUtil.Equ(cur.StartPoint, vPnt))
                    curve2 = cur;
                if (KmUtil.Equ(cur.EndPoint, vPnt))
                    curve1 = cur;
                if (curve1 != null && curve2 != null)
                    break;
            }
        }

        /// <summary>
        /// Fillets one vertex of the outer contour. The contour is moved into world space (ECS,
        /// then the alignment offset), the user hovers to pick a vertex and then sets a radius by
        /// cursor distance or typed value. The fillet is applied, the transforms are undone, and
        /// the loops are rebuilt with cloned holes. Returns false without changing the loops when
        /// any step is cancelled or fails.
        /// </summary>
        public bool CreateFillet()
        {
            // m_TG may have been set to null by an earlier cancelled radius prompt, so it is
            // created again here.
            if (m_TG == null)
                m_TG = new McTransientGraphics();
            else
                m_TG.HideAll();

            LocationLoops po = Loops_xy;
            Polyline3d plateExPline = po.External;

            var jig = new InputJig();
            jig.For3d = true;
            GetECS(out Matrix3d tfm);
            plateExPline = plateExPline.TransformBy(tfm) as Polyline3d;

            Vector3d ofsVector = GetAlignOffset();
            if (!ofsVector.IsZeroLength())
            {
                var mtrx = Matrix3d.Displacement(ofsVector);
                plateExPline = plateExPline.TransformBy(mtrx) as Polyline3d;
            }

            int idxVertices = 0;
            var hlClr = McParamManager.GetColorParam(4);
            hlClr = System.Drawing.Color.Cyan;
            Point3d nearestVerticesPoint = Point3d.Origin;

            List<int> idxNotSuitable = new List<int>();
            // Vertices where a line meets an arc are recorded as unsuitable. Vertices missing a
            // neighbouring segment are not added to the list.
            for (int i = 0; i < plateExPline.Vertices.Count; i++)
            {
                Curve3d curve1 = null!;
                Curve3d curve2 = null!;
                FindCurvedsAtVertex(plateExPline, i, out curve1, out curve2);

                if (curve1 != null && curve2 != null)
                {
                    if (curve1.Type != curve2.Type)
                    {
                        idxNotSuitable.Add(i);
                    }
                    curve1 = null!;
                    curve2 = null!;
                }
            }

            jig.MouseMove += (_em, args) =>
            {
                m_TG.HideAll();
                // idxVertices is updated on each hover, and unsuitable vertices get no highlight
                // marker.
                nearestVerticesPoint = GetNearestPointOfPlineVertex(plateExPline, args.Point, out idxVertices, idxNotSuitable);

                if (idxNotSuitable.Contains(idxVertices))
                    return;

                EntityGeometry tmpArc = SquareGeom(nearestVerticesPoint, 9.6 /* 30 * 0.32*/, tfm, hlClr, true, true);
                m_TG.Show(tmpArc);
            };

            InputResult jigRes = jig.GetPoint(McKM.Resources.Strings.SelectVertex);
            m_TG.HideAll();
            // Anything but a picked point ends without changes.
            if (jigRes.Result != InputResult.ResultCode.Normal)
                return false;

            m_TG.HideAll();

            Double dRadius = 0;
            Point3d pntVertices = Point3d.Origin;

            // Uses the index from the last hover, which is 0 if no mouse move occurred.
            pntVertices = plateExPline.Vertices[idxVertices].Point;

            jig.MouseMove = (_em, args) =>
            {
                m_TG.HideAll();

                // The radius follows the cursor only while the jig accepts the point. Otherwise
                // the previous value stays.
                if (args.Accept)
                {
                    dRadius = FindRadius4Fillet(args.Point, pntVertices, plateExPline, idxVertices);
                }

                Polyline3d newPolyline = (plateExPline.Clone() as Polyline3d)!;

                // The preview fillets a clone, so plateExPline is only changed once the radius is
                // confirmed. A failed fillet shows nothing.
                if (!newPolyline.Vertices.MakeFilletAtVertex(idxVertices, dRadius))
                    return;

                // After filleting, the new arc is read at the vertex's index, and the preview
                // shows it together with a dashed center-to-midpoint line.
                CircArc3d arc2show = newPolyline.Segments.GetArcSegAt((uint)idxVertices);

                if (arc2show != null)
                {
                    m_TG.Show(arc2show);

                    LineSeg3d lineSeg = new LineSeg3d(arc2show.Center, arc2show.MidPoint);
                    EntityGeometry tmpArc = new EntityGeometry(lineSeg);
                    tmpArc.LineType = 5; //dash
                    m_TG.Show(tmpArc);

                    double px = KmUtil.getPixelSizeAtPoint(McObjectId.Null, args.Point);

                    TextGeom tg = new TextGeom();
                    // The radius label is rounded to two decimals and sized at 10 screen pixels at
                    // the cursor, so it stays readable at any zoom.
                    tg.Text = Math.Round(dRadius, 2).ToString();
                    tg.Origin = lineSeg.MidPoint;
                    tg.Height = 10 * px;
                    tg.HorizAlign = HorizTextAlign.Center;
                    tg.MaskBackground = true;
                    tg.AlignedToCamera = true;
                    m_TG.Show(tg);
                }
            };

            // The distance prompt is based at the picked vertex, so the rubber band starts there.
            InputResult jigRadiusRes = jig.GetDistance(McKM.Resources.Strings.SetFilletRadius, nearestVerticesPoint);
            if (jigRadiusRes.Result != InputResult.ResultCode.Normal)
            {
                m_TG.HideAll();
                // Setting m_TG to null here is why the method re-creates it on its next call.
                m_TG = null!;
                return false;
            }

            // A typed number replaces the radius derived from the cursor.
            if (Util.ToDoubleEx(jig.GetCommand().UserInput, out double userInputRes))
                dRadius = userInputRes;

            // A failed fillet returns false, leaving Loops_xy unchanged, and the caller then rolls
            // back the undo point.
            if (!plateExPline.Vertices.MakeFilletAtVertex(idxVertices, dRadius))
                return false;

            // The alignment offset applied earlier is removed, then the inverse ECS transform is
            // applied.
            if (!ofsVector.IsZeroLength())
                plateExPline = plateExPline.TransformBy(Matrix3d.Displacement(-ofsVector)) as Polyline3d;
            plateExPline = plateExPline.TransformBy(tfm.Inverse()) as Polyline3d;

            var t_listPolyIntHoles = new List<Polyline3d>();

            // Holes are cloned so the new loops do not share polyline objects with
            // m_listPolyIntHoles_xy.
            foreach (Polyline3d pl in m_listPolyIntHoles_xy)
            {
                t_listPolyIntHoles.Add((pl.Clone() as Polyline3d)!);
            }

            LocationLoops locationLoops = new LocationLoops(plateExPline, t_listPolyIntHoles);

            Loops_xy = locationLoops;

            m_TG.HideAll();

            return true;
        }

        /// <summary>
        /// Derives a fillet radius from the cursor. The cursor is projected onto the plate plane,
        /// and a line is run from the vertex along the outgoing direction rotated by half the angle
        /// between the two segments. The point on that line nearest the cursor is measured to the
        /// vertex, and the distance is scaled by 2.4. Example: a distance of 5 returns 12. Returns
        /// 0 when projection fails, the contour is not planar, or either segment is not a line.
        /// </summary>
        private double FindRadius4Fillet(Point3d argPnt_dcs, Point3d verticesPnt_dcs, Polyline3d plateExPline, int idxVertex)
        {
            if (!GetPointOnPlatePlane(argPnt_dcs, out Point3d argPnt_plate))
                return 0;

            Curve3d curve1 = null!;
            Curve3d curve2 = null!;
            FindCurvedsAtVertex(plateExPline, idxVertex, out curve1, out curve2);
            LineSeg3d lineSeg1 = curve1 as LineSeg3d;
            LineSeg3d lineSeg2 = curve2 as LineSeg3d;

            if (!plateExPline.IsPlanar(out Plane3d plane))
                return 0;

            // Both segments at the vertex must be lines; arc-line vertices are filtered out
            // before this call, and a vertex between two arcs gives no radius from the cursor.
            if (lineSeg1 == null || lineSeg2 == null)
                return 0;
            double angle = lineSeg1.Direction.GetAngleTo(lineSeg2.Direction, plane.Normal);

            Vector3d twoPlinesAngle = lineSeg2.Direction.RotateBy((angle / 2), plane.Normal);

            // curve1 ends at the vertex, so this line starts at the vertex point.
            Line3d lin = new Line3d(curve1.EndPoint, twoPlinesAngle);
            Point3d tanPnt = lin.ClosestPointTo(argPnt_plate, KmUtil.Tol);

            double radius = tanPnt.DistanceTo(verticesPnt_dcs);

            return radius * 2.4;
        }

        /// <summary>
        /// Returns the single selected object as a KmPlateInstance, prompting with the plate TypeID
        /// filter when nothing is selected. Returns null unless exactly one object is selected.
        /// </summary>
        public static KmPlateInstance GetSelKmPlate()
        {
            ICollection<McObjectId> selIDs = McObjectManager.SelectionSet.CurrentSelection;
            if (selIDs == null || selIDs.Count == 0)
            {
                McObjectId id = McObjectManager.SelectObject(McKM.Resources.Strings.SelectPlate, TypeID);
                if (!id.IsNull)
                {
                    if (selIDs == null)
                        selIDs = new List<McObjectId>();
                    selIDs.Add(id);
                }
            }
            if (selIDs == null || selIDs.Count != 1)
                return null!;
            return selIDs.First().GetObjectOfType<KmPlateInstance>();
        }

        /// <summary>
        /// Runs CreateChamfer on the selected plate, without the undo point that the fillet command
        /// uses.
        /// </summary>
        public static void cmd_cmCreateChamfer()
        {
            KmPlateInstance s = GetSelKmPlate();
            if (s is null)
                return;

            s.CreateChamfer();
        }
    }//of KmPlateInstance
}//of NS McKM
