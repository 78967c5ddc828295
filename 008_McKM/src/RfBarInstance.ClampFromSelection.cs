/*
 * Builds one or more clamp bars around reinforcement bar sections while the user drags the cursor
 * in an interactive jig. Clamps come either from picked bar sections, trying a welded clamp, then
 * an eight-section double clamp, then a convex-hull clamp, or from a single circular distribution.
 * Each variant sets a MouseMove handler on m_jig that reorders sections by the cursor position and
 * rewrites the clamp's knots, then waits on GetPoint; keyword commands switch m_currentClampType.
 * The variants share m_bbSections, m_currentClampType, the cached m_sortedSections or
 * m_sortedPoints, m_bDouble and m_listAddedClamps. On cancel the clamps are erased; otherwise the
 * extra clamps are registered in the host group and bound to meta bars by length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM
{
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        private partial class ClampFromSelectionPlacementMode
        {
            /// <summary>
            /// Returns false only when fewer than two bar sections are selected or when no shape
            /// applies; after a cancel it returns true because the input was handled, even though
            /// the clamps were erased.
            /// </summary>
            private bool _TryCreateFromSelection()
            {
                // Only selected objects that GetBarSections accepts are used; a selection with one
                // section or none leaves the clamp untouched and lets the caller try another mode.
                List<RfBarInstance> sections = RfBarInstance.GetBarSections(McObjectManager.SelectionSet.CurrentSelection);
                if (sections.Count < 2)
                    return false;

                Point3d[] sectsCenters = sections.Select(sec => sec.GetSectionCenterWithTrimmedOffsetECS()).ToArray();
                // The merged bounds of the section centers give m_bbSections, whose Center the
                // mouse handlers use to decide which side of the clamp the cursor is on.
                m_bbSections = BoundBlock.Merge(sectsCenters, true);
                List<McObjectId> viewIds = new List<McObjectId>();
                foreach (var viewInst in m_rfBar.HostGroup.GetViewsInstancesByDoc(null, true, true))
                    viewIds.Add(viewInst.ID);
                viewIds.Add(m_rfBar.ID);
                // The host group's view instances and the clamp itself are excluded from the jig,
                // so the jig does not take them into account while the cursor moves.
                m_jig.ExcludeObjects(viewIds);

                InputResult ir = null;
                // With exactly two sections the welded attempt succeeds and the later attempts are
                // skipped; with any other count it returns false and leaves ir null.
                bool bResult = TryCreateSingleWeldedClamp(sections, out ir);
                // Only m_rfBar exists at this point, because the welded path creates no extra
                // clamps, so only it is erased.
                if (ir != null && ir.Result == InputResult.ResultCode.Cancel)
                {
                    m_rfBar.DbEntity.Erase();
                    return true;
                }

                // The attempts are chained: eight sections go to the double clamp, and any count
                // of three or more that the double clamp rejected goes to the convex-hull clamp.
                if (!bResult)
                    bResult = TryCreateEightDotsDoubleClamp(sections, out ir);
                if (!bResult)
                    bResult = TryCreateSingleConvexClamp(sections, out ir);
                // The double clamp may already have created extra clamps, so each entry of
                // m_listAddedClamps is erased as well as m_rfBar.
                if (ir != null && ir.Result == InputResult.ResultCode.Cancel)
                {
                    m_rfBar.DbEntity.Erase();
                    foreach (RfBarInstance rfbr in m_listAddedClamps)
                        rfbr.DbEntity.Erase();
                    return true;
                }

                // The main clamp's meta bar gets the "PartRod" subtype whenever the user ended in
                // the welded type, whichever attempt produced it.
                if (m_currentClampType == ClampType.Welded)
                {
                    RfMetaBar metaRfBar = m_rfBar.RfMetaObj;
                    if (metaRfBar != null)
                        metaRfBar.SetSubTypeId("PartRod");
                }

                // Registration must happen before the loop below, so the extra clamps already
                // belong to the project when they are rebuilt.
                AddClampsToProject();

                // Clearing the in-place flag before TryModify lets each extra clamp recompute its
                // shape as a finished object.
                foreach (RfBarInstance rfbr in m_listAddedClamps)
                {
                    rfbr.m__bInPlaceMode = false;
                    rfbr.TryModify();
                    rfbr.DbEntity.Update();
                }

                // The selection is cleared so the picked sections are not reused by the next
                // command.
                McObjectManager.SelectionSet.RemoveFromSelection(McObjectManager.SelectionSet.CurrentSelection);
                return bResult;
            }
            /// <summary>
            /// Registers the extra clamps in the main clamp's host group. Clamps whose lengths
            /// match within tolerance share one meta bar; for example, with the main clamp at 1200
            /// and extras at 1200 and 900, the first extra binds to the main clamp's meta bar and
            /// the second gets a new meta bar of the same subtype.
            /// </summary>
            private void AddClampsToProject()
            {
                if (m_listAddedClamps.Count == 0)
                    return;
                if (m_rfBar.DbEntity.DocumentID.IsNull)
                    return;
                RfMetaBar metaRfBar = m_rfBar.RfMetaObj;
                if (metaRfBar == null)
                    return;
                
                KmGroup group = metaRfBar.HostGroup;
                if (group == null)
                    return;

                // Holds one clamp per distinct length, starting with the main clamp, and serves as
                // the lookup of meta bars by length.
                List<RfBarInstance> orderedListWithoutDubl = new List<RfBarInstance>();
                orderedListWithoutDubl.Add(m_rfBar);
                bool bUseInSpecification = m_rfBar.GetUseInSpecification();
                foreach (RfBarInstance othClamp in m_listAddedClamps)
                {
                    group.CreateRfObjInsertion(othClamp.DbEntity);
                    try
                    {
                        // FEQ compares lengths with a tolerance, so nearly equal lengths count as
                        // duplicates.
                        RfBarInstance metaDownbar = orderedListWithoutDubl.FirstOrDefault(rb => rb.Length.FEQ(othClamp.Length));
                        if (metaDownbar != null)
                        {
                            metaDownbar.RfMetaObj!.BindObject(othClamp.DbEntity.ProjectNode, false);
                        }
                        else
                        {
                            // A clamp is added to the lookup only if its meta bar was created, so
                            // later clamps of the same length bind to it.
                            if (othClamp.CreateMetaBarAndBindObject(group, metaRfBar.SubTypeID))
                                orderedListWithoutDubl.Add(othClamp);
                        }
                        // Each extra clamp inherits the main clamp's use-in-specification flag.
                        othClamp.SetUseInSpecification(bUseInSpecification);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one clamp is only logged, and the loop goes on with the
                        // next clamp.
                        KmUtil.DbgErrMsg(ex.ToString());
                    }
                }
            }
            /// <summary>
            /// Builds an arc clamp through the distinct positions of a circular distribution. It
            /// needs exactly one selected distribution whose seed bar is a section and whose
            /// trajectory is a Polyline3d starting with a CircArc3d; otherwise it returns false and
            /// the caller may try another mode.
            /// </summary>
            private bool TryCreateFromCircleDistribution()
            {
                List<McObjectId> selection = McObjectManager.SelectionSet.CurrentSelection;
                if (selection.Count > 1 || selection.Count == 0)
                    return false;
                RfDistributionInstance? rfDistr = selection[0].GetObjectOfType<RfDistributionInstance>();
                if (rfDistr == null)
                    return false;
                RfBarInstance? seed = rfDistr.SourceRfBar;
                if (seed == null)
                    return false;
                if (!seed.IsSection)
                    return false;
                Polyline3d? trajCurve = rfDistr.TrajectoryCurve as Polyline3d;
                if (trajCurve == null)
                    return false;
                if (trajCurve.Segments.Count == 0)
                    return false;
                if ((trajCurve.Segments[0] as CircArc3d) == null)
                    return false;

                rfDistr.GetECS(out Matrix3d mxDistrECS);
                Matrix3d inverceMx = mxDistrECS.Inverse();
                Point3d ptSeedWcs = seed.GetSectionCenterWithTrimmedOffsetECS();
                // The seed center is mapped by the inverse of the distribution's ECS, so the
                // distribution matrices are applied in that frame; the points are mapped back in
                // the loop further down.
                Point3d ptSeed = ptSeedWcs.TransformBy(inverceMx);
                // Copies closer than 0.5 count as one point, so positions that overlap on the
                // trajectory are not added twice.
                Tolerance tol = new Tolerance(0.5);
                List<Point3d> pointsList = new List<Point3d>();
                foreach (Matrix3d matrix in rfDistr.GetTrajectoryDistributionMatrices(false))
                {
                    Point3d pt = ptSeed.TransformBy(matrix);
                    if (!pointsList.Any(pt1 => pt.IsEqualTo(pt1, tol)))
                        pointsList.Add(pt);
                }

                // An arc needs at least three distinct points; two points would not define a
                // circular shape.
                if (pointsList.Count < 3)
                    return false;

                for (int i = 0; i < pointsList.Count; ++i)
                    pointsList[i] = pointsList[i].TransformBy(mxDistrECS);

                m_bbSections = BoundBlock.Merge(pointsList.ToArray(), true);
                m_currentClampType = ClampType.Arc;
                // On each cursor move the points are sorted by their angle from the cursor
                // direction around the bounds center, and the clamp is rebuilt only when that
                // order changed.
                m_jig.MouseMove = (sender, e) =>{
                    Point3d ptControl = e.Point;
                    pointsList.GetMin(pt => (pt - ptControl).LengthSqrd);
                    var sortedSections0 = SortCounterClockwice(pointsList, m_bbSections.Center, ptControl: ptControl, tol);
                    if (sortedSections0.SequenceEqual(m_sortedPoints))
                        return;
                    m_sortedPoints = sortedSections0;
                    SetArcPoints(m_rfBar, sortedSections0, rfDistr, bClockwice: false);
                };
                InputResult? ir = null;
                while (true)
                {
                    // The keyword list offers Arc while another type is current and ClosedArc
                    // while Arc is current, so the same key area toggles between the two.
                    var builder = m_jig.BuildCommand();
                    if (m_currentClampType != ClampType.Arc)
                        builder.Add((int)ClampType.Arc, Resources.Strings.Arc, "A");
                    else
                        builder.Add((int)ClampType.ClosedArc, Resources.Strings.ClosedArc, "L");
                    builder.Complete();

                    ir = m_jig.GetPoint(Resources.Strings.SpecifyDirection);

                    // Any result other than a keyword command, whether a picked point or a cancel,
                    // ends the loop with ir holding that result.
                    if (ir.Result != InputResult.ResultCode.Command)
                        break;
                    var cea = m_jig.GetCommand();
                    // When the type changes, m_sortedPoints is cleared so the next mouse move
                    // cannot match the cached order and rebuilds the clamp in the new type.
                    if (cea.CommandID > 0)
                    {
                        ClampType ct = (ClampType)cea.CommandID;
                        if (ct != m_currentClampType)
                        {
                            m_currentClampType = ct;
                            m_sortedPoints.Clear();
                        }
                    }
                }

                // A cancel erases the clamp but still returns true, because the distribution was
                // recognised and the mode consumed the input.
                if (ir != null && ir.Result == InputResult.ResultCode.Cancel)
                {
                    m_rfBar.DbEntity.Erase();
                    return true;
                }

                // clear selection
                McObjectManager.SelectionSet.RemoveFromSelection(McObjectManager.SelectionSet.CurrentSelection);
                return true;
            }
            /// <summary>
            /// Needs exactly two sections. It shapes the clamp with SetSectionsForWeldedClamp, then
            /// asks for one point; the mouse handler only flips the knots toward the cursor side.
            /// </summary>
            private bool TryCreateSingleWeldedClamp(List<RfBarInstance> sections, out InputResult? ir)
            {
                ir = null;
                if (sections.Count != 2)
                    return false;

                SetSectionsForWeldedClamp(m_rfBar, sections[0], sections[1]);
                m_currentClampType = ClampType.Welded;
                m_jig.MouseMove = (sender, e) =>{
                    Polyline3d plbar = m_rfBar.GetResultShapeECSPolyline();
                    // The perpendicular of the clamp's first-to-last chord is the reference normal
                    // for deciding the side.
                    Vector3d vDirBar = (plbar.Points.LastPoint - plbar.Points.FirstPoint).GetPerpendicularVector();
                    // A negative dot product of that normal with the cursor offset from the bounds
                    // center inverts every knot; a positive one keeps them as they are.
                    bool bClockwice = Util.FLT(vDirBar.DotProduct(e.Point - m_bbSections.Center));

                    foreach (RfBarInstance.Knot knot in m_rfBar.GetKnots())
                        knot.SetInvert(bClockwice);
                    m_rfBar.DbEntity.Update();
                };
                // One GetPoint call suffices because this path offers no keyword commands.
                ir = m_jig.GetPoint(Resources.Strings.SpecifyDirection);
                return true;
            }
            /// <summary>
            /// Builds two clamps over eight sections that CanCreateWeldedClamp splits into left and
            /// right groups, unless all eight lie on one circle; m_bDouble marks the pair for
            /// RunSelectClampType and the later steps.
            /// </summary>
            private bool TryCreateEightDotsDoubleClamp(List<RfBarInstance> sections, out InputResult? ir)
            {
                ir = null;
                if (sections.Count != 8)
                    return false;
                if (!CanCreateWeldedClamp(sections, out var left, out var right))
                    return false;
                if (IsAllSectionsOnCircle(sections))
                    return false;

                // The axis runs from the last left section to the first one; its perpendicular
                // decides on which side the cursor is.
                Vector3d vAxis = left[0].GetSectionCenterWithTrimmedOffsetECS() - left.Last().GetSectionCenterWithTrimmedOffsetECS();
                m_bDouble = true;
                // One extra clamp is created so that m_listAddedClamps[0] exists for the second
                // clamp of the pair.
                CreateAdditionalClamps(1);
                m_jig.MouseMove = (sender, e) => {
                    if (m_currentClampType == ClampType.Welded)
                    {
                        OnWeldedClampsMouseMove(sender, e);
                        return;
                    }

                    Vector3d vDistRes = vAxis.GetPerpendicularVector();
                    double dPos = vDistRes.DotProduct(e.Point - m_bbSections.Center);
                    bool bClockwice = false;
                    // With the cursor on the positive side, right is the leading group; a negative
                    // distance swaps the groups and flips the winding.
                    List<RfBarInstance> res = right, add = left;
                    if (dPos.FLT())
                    {
                        bClockwice = true;
                        res = left;
                        add = right;
                    }
                    List<RfBarInstance> sortedSec = new(res);
                    sortedSec.AddRange(add);
                    // The combined order of both groups is cached, so both clamps are rebuilt only
                    // when the cursor crosses to the other side.
                    if (sortedSec.SequenceEqual(m_sortedSections))
                        return;
                    m_sortedSections = sortedSec;

                    // The main clamp takes indices 0 and 2 from both groups and the second clamp
                    // takes 3 and 1, so each group must hold at least four sections; the two
                    // clamps are wound in opposite directions.
                    SetSections(m_rfBar, new List<RfBarInstance> { res[0], add[0], add[2], res[2] },
                        bClockwice: !bClockwice);
                    SetSections(m_listAddedClamps[0], new List<RfBarInstance> { res[3], add[3], add[1], res[1] },
                        bClockwice: bClockwice);
                };

                RunSelectClampType(sections, out ir);
                return true;
            }
            /// <summary>
            /// Needs at least three sections that are not all on one line, and builds a single
            /// clamp through the convex hull of their centers.
            /// </summary>
            private bool TryCreateSingleConvexClamp(List<RfBarInstance> sections, out InputResult? ir)
            {
                ir = null;
                if (sections.Count < 3)
                    return false;
                Tolerance tol = KmUtil.Tol;
                if (IsAllOnLine(sections, tol))
                    return false;

                // The hull is computed once; the mouse handler only adds one or two sections to it
                // before sorting.
                List<RfBarInstance> convexSections = GetConvexHull(sections);
                m_jig.MouseMove = (sender, e) =>{
                    if (m_currentClampType == ClampType.Welded)
                    {
                        OnWeldedClampsMouseMove(sender, e);
                        return;
                    }

                    HashSet<RfBarInstance> tmpLst = new HashSet<RfBarInstance>(convexSections);
                    Point3d ptControl = e.Point;
                    // For closed-style types, the section nearest the cursor joins the hull set
                    // and becomes the control point, so it has angle zero and starts the sorted
                    // order.
                    if (m_currentClampType != ClampType.Open)
                    {
                        RfBarInstance nearestSec = sections.GetMin(sec => (sec.GetSectionCenterWithTrimmedOffsetECS() - ptControl).LengthSqrd);
                        ptControl = nearestSec.GetSectionCenterWithTrimmedOffsetECS();
                        tmpLst.Add(nearestSec);
                    }
                    else
                    {
                        // For the open type all sections are sorted from the cursor direction, and
                        // the first and last, the angular neighbours on either side of the cursor,
                        // become the open ends.
                        List<RfBarInstance> sortedBySection = SortCounterClockwice(sections, m_bbSections.Center, ptControl: ptControl, tol);
                        tmpLst.Add(sortedBySection.First());
                        tmpLst.Add(sortedBySection.Last());
                    }
                    // tmpLst is a HashSet, so a section already on the hull is not added twice.
                    List<RfBarInstance> sortedSections0 = SortCounterClockwice(tmpLst, m_bbSections.Center, ptControl: ptControl, tol);
                    if (sortedSections0.SequenceEqual(m_sortedSections))
                        return;
                    m_sortedSections = sortedSections0;
                    SetSections(m_rfBar, sortedSections0, false);
                };
                RunSelectClampType(sections, out ir);
                return true;
            }
            /// <summary>
            /// Shared handler for the welded type in the double and convex modes. The sign of the
            /// main clamp's first-to-last chord against the cursor offset sets the knot inversion
            /// of the extra clamps from index 2 up to but not including the last one, and then the
            /// anchors of every clamp are fixed.
            /// </summary>
            private void OnWeldedClampsMouseMove(object? sender, InputEventArgs e)
            {
                Polyline3d plbar = m_rfBar.GetResultShapeECSPolyline();
                Vector3d vDirBar = plbar.Points.LastPoint - plbar.Points.FirstPoint;
                bool bClockwice = Util.FLT(vDirBar.DotProduct(e.Point - m_bbSections.Center));

                for (int i = 2; i < m_listAddedClamps.Count - 1; ++i)
                {
                    RfBarInstance rfbr = m_listAddedClamps[i];
                    foreach (RfBarInstance.Knot knot in rfbr.GetKnots())
                        knot.SetInvert(bClockwice);
                    rfbr.DbEntity.Update();
                }
                foreach (RfBarInstance rfbr in m_listAddedClamps)
                    FixAnkersForWeldedClamp(rfbr);
                FixAnkersForWeldedClamp(m_rfBar);
            }
            /// <summary>
            /// Repeats the prompt until a point or a cancel ends it; keyword commands change the
            /// clamp type through SetClampType and the prompt is rebuilt with options that fit the
            /// new type. ir always holds the last GetPoint result, because the loop runs at least
            /// once.
            /// </summary>
            private void RunSelectClampType(List<RfBarInstance> sections, out InputResult? ir)
            {
                while (true)
                {
                    var builder = m_jig.BuildCommand();
                    // In the welded type the only option leads back to the open type, labelled
                    // Dual or Single after m_bDouble.
                    if (m_currentClampType == ClampType.Welded)
                    {
                        string strShortcut = m_bDouble ? Resources.Strings.Dual : Resources.Strings.Single;
                        builder.Add((int)ClampType.Open, strShortcut, "S");
                    }
                    else
                    {
                        // The welded option appears only when CanCreateWeldedClamp accepts the
                        // current sections.
                        if (CanCreateWeldedClamp(sections))
                            builder.Add((int)ClampType.Welded, Resources.Strings.Welded, "W");
                        if (m_currentClampType != ClampType.Open)
                            builder.Add((int)ClampType.Open, Resources.Strings.Opened, "O");
                        else
                            builder.Add((int)ClampType.Closed, Resources.Strings.Closed, "C");
                        if (m_currentClampType != ClampType.Torsion)
                            builder.Add((int)ClampType.Torsion, Resources.Strings.Torsion, "T");
                        else
                            builder.Add((int)ClampType.Closed, Resources.Strings.Closed, "C");

                        // Arc types are offered only for a single clamp, not for the double pair.
                        if (!m_bDouble)
                        {
                            if (m_currentClampType != ClampType.Arc)
                                builder.Add((int)ClampType.Arc, Resources.Strings.Arc, "A");
                            else
                                builder.Add((int)ClampType.ClosedArc, Resources.Strings.ClosedArc, "L");
                        }
                    }
                    builder.Complete();


                    ir = m_jig.GetPoint(Resources.Strings.SpecifyDirection);
                    if (ir.Result != InputResult.ResultCode.Command)
                        break;

                    var ca = m_jig.GetCommand();
                    // Only positive command IDs are treated as clamp types.
                    if (ca.CommandID > 0)
                        SetClampType((ClampType)ca.CommandID, sections);
                }
            }
            /// <summary>
            /// Rebuilds a clamp as straight segments through the section centers in the given
            /// order.
            /// </summary>
            private void SetLinearSections(RfBarInstance clamp, List<RfBarInstance> sections, bool bClockwice)
            {
                List<RfBarInstance> sorted = new List<RfBarInstance>(sections);
                // The Closed type repeats the first section at the end, while Torsion keeps the
                // list and sets the clamp's closed flag instead.
                if (m_currentClampType == ClampType.Closed)
                    sorted.Add(sections.First());

                clamp.RemoveAllPoints();
                foreach (RfBarInstance section in sorted)
                    AddSectionToClamp(clamp, section);
                clamp.SetClosed(m_currentClampType == ClampType.Torsion);

                UpdateAnkersAngles(clamp, m_currentClampType, bClockwice);

                clamp.DbEntity.Update();
            }
            /// <summary>
            /// Rebuilds the clamp through the sections like SetLinearSections, and then bends the
            /// segments whose ends both lie on the fitted arc.
            /// </summary>
            private void SetArcSections(RfBarInstance clamp, List<RfBarInstance> sections, bool bClockwice)
            {
                List<RfBarInstance> sorted = new List<RfBarInstance>(sections);
                if (m_currentClampType == ClampType.ClosedArc)
                    sorted.Add(sections.First());

                clamp.RemoveAllPoints();
                // The arc is fitted on the list without the repeated closing section.
                var arc = GetOverlapArc(sections);
                for (int i = 0; i < sorted.Count; ++i)
                {
                    var section = sorted[i];
                    Point3d ptCur = section.GetSectionCenterWithTrimmedOffsetECS();
                    AddSectionToClamp(clamp, section);

                    if (i > 0)
                    {
                        Point3d pt0 = sorted[i - 1].GetSectionCenterWithTrimmedOffsetECS();
                        if (arc.IsOn(pt0, KmUtil.Tol) && arc.IsOn(ptCur, KmUtil.Tol))
                        {
                            Vector3d v0 = ptCur - arc.Center;
                            Vector3d v1 = pt0 - arc.Center;
                            double a = v1.GetAngleTo(v0, Vector3d.ZAxis);
                            // Segments of 180 degrees or more stay straight; smaller ones get
                            // bulge tan(a/4), so a 90 degree step gives tan(22.5°), about 0.414,
                            // set on the segment that starts at the previous knot.
                            if (!Util.RtoA(a).FGE(180))
                            {
                                double bulge = Math.Tan(a / 4);
                                uint idx = (uint)(i - 1);
                                clamp.SetBulgeAt(idx, bulge);
                            }
                        }
                    }
                }

                UpdateAnkersAngles(clamp, m_currentClampType, bClockwice);
                clamp.DbEntity.Update();
            }
            /// <summary>
            /// Same bulge rule as SetArcSections, but it works on plain points, takes the
            /// trajectory's first arc as the circle and skips the on-arc check.
            /// </summary>
            private void SetArcPoints(RfBarInstance clamp, List<Point3d> points, RfDistributionInstance rfDistr, bool bClockwice)
            {
                List<Point3d> sorted = new List<Point3d>(points);
                clamp.RemoveAllPoints();
                if (m_currentClampType == ClampType.ClosedArc)
                    sorted.Add(points.First());

                RfBarInstance seedBar = rfDistr.SourceRfBar!;
                CircArc3d arc = (rfDistr.TrajectoryCurve as Polyline3d)!.Segments[0] as CircArc3d;
                for (int i = 0; i < sorted.Count; ++i)
                {
                    Point3d ptCur = sorted[i];
                    clamp.AddPoint(ptCur);
                    var lastKnot = clamp.GetLastKnot();
                    if (lastKnot != null)
                    {
                        // Each knot is snapped to the distribution itself, with the seed bar's
                        // radius and the point's position, because there is no separate section
                        // bar to snap to.
                        lastKnot.SetSnapedBarRadius(seedBar.Radius);
                        lastKnot.SetSnapedBarId(rfDistr.ID, ptCur);
                    }
                    if (i > 0)
                    {
                        Point3d pt0 = sorted[i - 1];
                        Vector3d v0 = ptCur - arc.Center;
                        Vector3d v1 = pt0 - arc.Center;
                        double a = v1.GetAngleTo(v0, Vector3d.ZAxis);
                        if (!Util.RtoA(a).FGE(180))
                        {
                            double bulge = Math.Tan(a / 4);
                            uint idx = (uint)(i - 1);
                            clamp.SetBulgeAt(idx, bulge);
                        }
                    }
                }

                UpdateAnkersAngles(clamp, m_currentClampType, bClockwice);
                clamp.DbEntity.Update();
            }

            /// <summary>
            /// The arc types go to SetArcSections; every other type goes to the straight builder.
            /// </summary>
            private void SetSections(RfBarInstance clamp, List<RfBarInstance> sections, bool bClockwice)
            {
                if (m_currentClampType == ClampType.Arc || m_currentClampType == ClampType.ClosedArc)
                {
                    SetArcSections(clamp, sections, bClockwice);
                    return;
                }
                SetLinearSections(clamp, sections, bClockwice);
            }
            /// <summary>
            /// Adds one knot at the section center and snaps it to that section's ID and radius; if
            /// no last knot is returned, the point stays unsnapped.
            /// </summary>
            private static void AddSectionToClamp(RfBarInstance clamp, RfBarInstance section)
            {
                clamp.AddPoint(section.GetSectionCenterWithTrimmedOffsetECS());
                var lastKnot = clamp.GetLastKnot();
                if (lastKnot != null)
                {
                    lastKnot.SetSnapedBarRadius(section.Radius);
                    lastKnot.SetSnapedBarId(section.ID);
                }
            }
            /// <summary>
            /// Lists of fewer than three sections are returned in their input order, since there is
            /// nothing to orient; larger ones are ordered by the angle about the Z axis from the
            /// control direction to each center.
            /// </summary>
            private static List<RfBarInstance> SortCounterClockwice(ICollection<RfBarInstance> sections, Point3d ptCenter, Point3d ptControl, Tolerance tol)
            {
                if (sections.Count < 3)
                    return new List<RfBarInstance>(sections);
                Vector3d vFrom = ptControl - ptCenter;
                // A cursor on the center gives no direction, so the Y axis is used to keep the
                // order defined.
                if (vFrom.IsZeroLength(tol))
                    vFrom = Vector3d.YAxis;
                return sections.OrderBy(sec => vFrom.GetAngleTo(sec.GetSectionCenterWithTrimmedOffsetECS() - ptCenter, Vector3d.ZAxis)).ToList();
            }
            /// <summary>
            /// Point version of the ordering above, used for distribution points.
            /// </summary>
            private static List<Point3d> SortCounterClockwice(ICollection<Point3d> points, Point3d ptCenter, Point3d ptControl, Tolerance tol)
            {
                if (points.Count < 3)
                    return new List<Point3d>(points);
                Vector3d vFrom = ptControl - ptCenter;
                if (vFrom.IsZeroLength(tol))
                    vFrom = Vector3d.YAxis;
                return points.OrderBy(sec => vFrom.GetAngleTo((sec - ptCenter), Vector3d.ZAxis)).ToList();
            }
            /// <summary>
            /// Fits the circle used for bulges: null for one section or none, and for two sections
            /// a circle centered midway between them with radius v.Length.
            /// </summary>
            private static CircArc3d? GetOverlapArc(List<RfBarInstance> sections)
            {
                if (sections.Count <= 1)
                    return null;
                else if (sections.Count == 2)
                {
                    Point3d pt0 = sections[0].GetSectionCenterWithTrimmedOffsetECS();
                    Vector3d v = sections[1].GetSectionCenterWithTrimmedOffsetECS() - pt0;
                    return new CircArc3d(pt0 + v * 0.5, Vector3d.ZAxis, v.Length);
                }

                //if 3 or more use overlap arc.
                List<Tuple35<RfBarInstance, Point3d>> points = new List<Tuple35<RfBarInstance, Point3d>>();
                foreach (RfBarInstance section in sections)
                    points.Add(new Tuple35<RfBarInstance, Point3d>(section, section.GetSectionCenterWithTrimmedOffsetECS()));
                Tuple35<RfBarInstance, Point3d>? maxPfirst = null, maxPsecond = null;
                double dMax = 0;
                // Points already used as the outer element are skipped as partners, so each pair
                // is measured once.
                HashSet<Tuple35<RfBarInstance, Point3d>> second = new HashSet<Tuple35<RfBarInstance, Point3d>>();
                foreach (var first in points)
                {
                    foreach (var sec in points)
                    {
                        if (first == sec || second.Contains(sec))
                            continue;
                        double d0 = first.Second.DistanceTo(sec.Second);
                        // The strict FGT comparison keeps the first pair found when distances tie.
                        if (d0.FGT(dMax))
                        {
                            dMax = d0;
                            maxPfirst = first;
                            maxPsecond = sec;
                        }
                    }
                    second.Add(first);
                }

                
                LineSeg3d line = new LineSeg3d(maxPfirst!.Second, maxPsecond!.Second);
                // The point farthest from the longest chord is the third point that defines the
                // arc.
                var third = points.GetMax(x => line.DistanceTo(x.Second));
                var arc = new CircArc3d(line.StartPoint, third.Second, line.EndPoint);
                // Only the center, normal and radius of the three-point arc are kept, so the
                // result is a full circle on which the callers test points.
                return new CircArc3d(arc.Center, arc.Normal, arc.Radius);
                
            }
        }
    }
}
