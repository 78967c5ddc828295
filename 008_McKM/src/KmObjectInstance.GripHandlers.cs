/*
 * Builds the editing grips of a structural member instance and applies the drags made on them.
 * GetGripPoints chooses a grip set from the 2D or 3D presentation, the view side and the schematic
 * draw type, and gives each grip a delegate from the handlers below. A 3D member with an extrusion
 * path is handed to GetProfileWithBendGrips instead. Grip Id values tell the handlers which grip
 * moved: 1 and 4 mark a start, 2 an end or the bend point, 3 the column base-level grip, and 5000
 * the axis-rotation command. The 3D arrow grips store the true end point in AltPosition, and
 * StretchGripHandler measures each drag from it.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using McKM.Resources;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.CustomObjectBase;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Symbols;
using Pelvira.Constants;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase,
                                    I3dQueryable, IMcDynamicProperties, 
                                    IKmCompoundParametricObject, IKmGenericObjInst,
                                    IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        #region Profile by bend by X or Y

        /// <summary>
        /// Returns true once the grips are appended. Every early exit and any exception returns
        /// false, and grips appended before a failure stay in info. The order of the checks
        /// matters: a 3D member with an extrusion path returns the bent-profile grips before any
        /// straight-member grip is built, and a 2D profile-drawn schematic returns right after its
        /// move and turn grips.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            try
            {
                if (!canBeMoved())
                    return false;
            
                if (Is2dExactProjection)
                    return false;

                KmViewInstance instView = HostViewInst;
                if (instView == null)
                    return false;
                var is3d = Is3d;
                if (m_pathForExtrude_lcs != null && is3d )
                    return GetProfileWithBendGrips(info);
            
                // Trim and cut-fragment grips are added only for a 2D instance whose view side is
                // not View3d and whose presentation is not schematic.
                if (!is3d && m_viewSide != McParametricObject.ViewType.View3d 
                    && m_presentType != KmObject.KmPresentType.kSchematic)
                {
                    //добавляем грипы для редактирования формы и размера секущего контура
                    SetTrimGrips(info);
              
                    // добавить грипы распила разъединенных фрагментов
                    if (m_2DCuttingFragments.Count > 0)
                        SetCutFragmentsGrips(info);
                }

                Point3d pntPbox1 = GetStart();
                Point3d pntPbox2 = GetEnd();
                var schematicDrawType = this.GetSchematicInstanceDrawType();
                double dScale = DbEntity.DScale;
                // In a 2D schematic line drawing with a scale other than 1, the end grip is pulled
                // toward the start by that scale: start (0,0,0), end (100,0,0) and DScale 2 give
                // an end at (50,0,0).
                if (Util.FNE(dScale, 1.0))
                    if (!is3d && instView.IsSchematic 
                             && schematicDrawType == KmObject.KmSchematicDrawType.kLine)
                        pntPbox2 = pntPbox1 + (pntPbox2 - pntPbox1) / dScale;
                // The start is carried into assembly space, projected orthogonally onto the host
                // view plane and brought back. This keeps grp1 on the view plane even when the
                // stored point lies off it.
                Point3d asmPntb1 = instView.DocToAsm(pntPbox1);
                Point3d asmPntb2 = instView.DocToAsm(pntPbox2);
                Plane3d pln = HostViewInst.ViewPlane_acs;
                Point3d asmPbox1 = asmPntb1.OrthoProject(pln);
                Point3d asmPbox2 = asmPntb2.OrthoProject(pln);
                Point3d grp1 = instView.AsmToDoc(asmPbox1);
                instView.AsmToDoc(asmPbox2);

                //Грипы поворота в плане и в сторону колонны
                if ((is3d && IsColumn) || (!is3d && IsColumn && m_viewSide != McParametricObject.ViewType.View3d))
                {
                    // The column base-level grip, Id 3, is added only when PointBaseLevel finds a
                    // point. It shares the MoveStartEndGripHandler delegate with the end grips.
                    Point3d pnt2Grip;
                    if (PointBaseLevel(out pnt2Grip))
                    {
                        var altGr = new McSmartGrip<KmObjectInstance>(3, pnt2Grip, new McSmartGrip<KmObjectInstance>.MoveGripDelegate(MoveStartEndGripHandler));
                        info.AppendGrip(altGr);
                    }
                }
                // A 2D profile-drawn schematic gets only a whole-object move grip at the projected
                // start. Turn grips are added as well unless the section is k1Circular or the view
                // is not schematic.
                if (!is3d && schematicDrawType == KmObject.KmSchematicDrawType.kProfile)
                {
                    info.AppendGrip(new McSmartGrip<KmObjectInstance>(grp1,
                                                                      new McSmartGrip<KmObjectInstance>
                                                                          .MoveGripDelegate(MoveGripHandler)));
                    if (m_sectionType != KmObject.KmCompositeSectionType.k1Circular && instView.IsSchematic)
                        Set2dTurnGrips(info, grp1);
                    return true;
                }
                Matrix3d ecs;
                GetECS(out ecs);
                Point3d grip1 = pntPbox1;
                Point3d grip2 = pntPbox2;
                // In 3D the stretch arrows sit outside the member. The start arrow is pushed back
                // along directions[0] and the end arrow forward along directions[2], each by five
                // grid steps. With a grid step of 10 and unit directions, each arrow sits 50 units
                // beyond its end.
                if (is3d)
                {
                    Vector3d[] directions;
                    GetStartEndDirections(out directions);
                    Vector3d vectDer1 = directions[0];
                    Vector3d vectDer2 = directions[2];
                    vectDer1 = vectDer1 * info.GripGridStep * 5;
                    vectDer2 = vectDer2 * info.GripGridStep * 5;
                    grip1 = pntPbox1 - vectDer1;
                    grip2 = pntPbox2 + vectDer2;
                }

                McSmartGrip<KmObjectInstance> grip3;
                McSmartGrip<KmObjectInstance> grip4;
                // 2D end grips drag directly through MoveStartEndGripHandler. 3D arrows send their
                // mouse moves to StretchGripHandler, which first projects the cursor onto the
                // member axis.
                if (!is3d)
                {
                    grip3 = new McSmartGrip<KmObjectInstance>(1, grip1,
                        new McSmartGrip<KmObjectInstance>.MoveGripDelegate(MoveStartEndGripHandler));
                    grip4 = new McSmartGrip<KmObjectInstance>(2, grip2,
                        new McSmartGrip<KmObjectInstance>.MoveGripDelegate(MoveStartEndGripHandler));
                }
                else
                {
                    grip3 = new McSmartGrip<KmObjectInstance>(1, grip1, McBaseGrip.GripAppearance.Arrow, Math.PI, "", Colors.ByObject);
                    grip3.MouseMove += StretchGripHandler;
                    grip3.Type = McBaseGrip.GripType.Simple;
                    grip4 = new McSmartGrip<KmObjectInstance>(2, grip2, McBaseGrip.GripAppearance.Arrow, Math.PI, "", Colors.ByObject);
                    grip4.MouseMove += StretchGripHandler;
                    grip4.Type = McBaseGrip.GripType.Simple;
                }

                // AltPosition keeps the real end points because the 3D arrows are drawn away from
                // them. StretchGripHandler measures the drag from AltPosition, not from where the
                // arrow is drawn.
                grip3.AltPosition = pntPbox1;
                grip4.AltPosition = pntPbox2;
                var assocColorGreen = McEntityComboBox.ColorGreen;
                // Green marks an end fixed by an association; an association on the axis marks
                // both ends.
                if (HasAssocAtStart || HasAssocOnAxis)
                    grip3.Color = assocColorGreen;

                if (HasAssocAtEnd || HasAssocOnAxis)
                    grip4.Color = assocColorGreen;

                Vector3d grDirOfAction = Vector3d.YAxis;
                // In 2D both triangles start from the ECS Y axis. The start triangle is turned by
                // pi, and the end triangle by 2 pi, which leaves it unchanged. A mirroring ECS
                // reverses both directions.
                if (!is3d)
                {
                    //Грипам на концах металлических балок присвоим вид стрелочки
                    var mirr = ecs.IsMirroring();
                    Vector3d zAxis = Vector3d.ZAxis.TransformBy(ecs); 
                    grip3.Appearance = McBaseGrip.GripAppearance.Triangle;
                    grip3.Direction = grDirOfAction.TransformBy(ecs).RotateBy(Math.PI, zAxis);
                    if (mirr)
                        grip3.Direction = -grip3.Direction;
                    grip4.Appearance = McBaseGrip.GripAppearance.Triangle;
                    grip4.Direction = grDirOfAction.TransformBy(ecs).RotateBy(2 * Math.PI, zAxis);
                    if (mirr)
                        grip4.Direction = -grip4.Direction;

                }
                else
                {
                    // In 3D each triangle is turned from its end direction about that end's
                    // normal, by 90 degrees at the end and 270 degrees at the start, and it takes
                    // that normal as its own.
                    Vector3d[] directions;
                    GetStartEndDirections(out directions);
                    grDirOfAction = directions[2];
                    Vector3d n = directions[3];
                    grDirOfAction = grDirOfAction.GetNormal(KmUtil.Tol);

                    grip4.Appearance = McBaseGrip.GripAppearance.Triangle;
                    grip4.Direction = grDirOfAction.RotateBy(Math.PI / 2.0, n);
                    grip4.Normal = n;
                    grDirOfAction = directions[0];
                    n = directions[1];
                    grDirOfAction = grDirOfAction.GetNormal();
                    grip3.Appearance = McBaseGrip.GripAppearance.Triangle;
                    grip3.Direction = grDirOfAction.RotateBy(3 * Math.PI / 2.0, n);
                    grip3.Normal = n;
                }

                info.AppendGrip(grip3);
                info.AppendGrip(grip4);
                // A green interactive square, ten grid steps along the ECS X axis from the start,
                // runs the stRotateProfile command. Its Id of 5000 keeps it apart from the
                // end-grip Ids.
                if (is3d && m_presentType != KmObject.KmPresentType.kSchematic)
                {
                    Vector3d gripOffsetDirection = Vector3d.XAxis.TransformBy(ecs);
                    Point3d gripXShape = pntPbox1 + gripOffsetDirection * (10 * info.GripGridStep);
                    var grip1R = new McSmartGrip<KmObjectInstance>(McBaseGrip.GripType.Interactive, 1, gripXShape,
                        McBaseGrip.GripAppearance.Square, 0,
                        Strings.RotationAroundAxis,
                        McEntityComboBox.ColorGreen)
                    {
                        OnCommand = (obj, commandId, grip) => McContext.ExecuteCommand("stRotateProfile"),
                        Id = 5000
                    };
                    info.AppendGrip(grip1R);
                }

                // Plain 3D point grips are added only for ends that no association fixes. A column
                // start uses Id 4, which MoveStartEndGripHandler3d also counts as a start.
                if (is3d && !HasAssocAtStart && !HasAssocOnAxis)
                {
                    var startGrip = new McSmartGrip<KmObjectInstance>(IsColumn ? 4 : 1, pntPbox1, MoveStartEndGripHandler);
                    startGrip.AltPosition = pntPbox1;
                    info.AppendGrip(startGrip);
                }

                if (is3d && !HasAssocAtEnd && !HasAssocOnAxis)
                {
                    var endGrip = new McSmartGrip<KmObjectInstance>(2, pntPbox2, MoveStartEndGripHandler);
                    endGrip.AltPosition = pntPbox2;
                    info.AppendGrip(endGrip);
                }
                Set3dTrimGrips(info);
                // Only a non-empty plane cutting that is not tied to a 3D joint counts, and the
                // loop stops at the first one found. The remove-cut context menu lists the same
                // kind of cuttings.
                var anyCutExists = false;
                foreach (var cut in CuttingService.Cuttings)
                {
                    var cutting = cut as Km3dCuttingByPlane;
                    if (cutting != null && !cutting.IsEmpty)
                        if (cutting.IdJoint3d.IsNull)
                        {
                            anyCutExists = true;
                            break;
                        }
                }

                // The remove-cut grip sits ten grid steps along both the ECS X and Y axes from the
                // end. Choosing a menu entry calls GripRemoveCutsOnCommandHandler with that item's
                // ID.
                if (is3d && anyCutExists)
                {
                    Vector3d gripOffsetDirection = Vector3d.XAxis.TransformBy(ecs);
                    Vector3d gripOffsetDirectionY = Vector3d.YAxis.TransformBy(ecs);
                    Point3d gripXShape = pntPbox2 + gripOffsetDirection * (10 * info.GripGridStep) + gripOffsetDirectionY * (10 * info.GripGridStep);
                    var grip1R = new McSmartGrip<KmObjectInstance>(McBaseGrip.GripType.Simple, 1, gripXShape,
                        McBaseGrip.GripAppearance.Plus, 0,
                        Strings.RemoveCutting,
                        McEntityComboBox.ColorGreen)
                    {
                        AlignCamera = true,
                        GetContextMenu = GripRemoveCutsContextMenuHandler,
                        OnCommand = GripRemoveCutsOnCommandHandler
                    };
                    info.AppendGrip(grip1R);
                }

                // The bend grip is placed at the bend point computed in local coordinates for the
                // current length, then moved into world space by the ECS.
                if (is3d)
                {
                    double length = GetLengthOfThisInstance(false);
                    Point3d bendPoint = GetBendPoint_lcs(length);
                    bendPoint = bendPoint.TransformBy(ecs);
                    var grip = new McSmartGrip<KmObjectInstance>(2, bendPoint, BendGripHandler);
                    grip.AltPosition = bendPoint;
                    info.AppendGrip(grip);
                }
                return true;
            }
            catch { }
            
            return false;
        }

        /// <summary>
        /// Places a grip beside the member. It starts at the midpoint between start and end and
        /// steps along a vector perpendicular to the axis, scaled by the larger side of the 2D
        /// section bounds plus 150. A 200 by 100 section gives a factor of 350.
        /// </summary>
        private Point3d GetPointFor3DGrip90Turn()
        {
            Point3d start = GetStart();
            var half = (GetEnd() - start) / 2.0;
            Point3d mid = start + half;
            double y = 0;
            Vector3d perpendicular = half.GetPerpendicularVector();
            KmDrawInstData drawData;
            List<EntityGeometry> obj2d = MakeInstance2DGeometry(m_presentType, McParametricObject.ViewType.View3d, m_sectionType, false, out drawData);
            BoundBlock bl2d = KmUtil.GetOrthoBounds(obj2d, false);
            y = Util.Max(bl2d.SizeByX, bl2d.SizeByY);
            Point3d gripPnt = mid + perpendicular * (y + 150.0);
            return gripPnt;
        }
        
        /// <summary>
        /// Re-sweeps the first arc of a bent path so the dragged end follows the cursor. The cursor
        /// is the grip's AltPosition plus the offset, cast along the camera look direction onto the
        /// arc plane. Nothing changes if the path has no arc at index 0, there is no active
        /// document, or the ray misses the plane.
        /// </summary>
        public void StretchBendingProfileGripHandler(KmObjectInstance obj, InputEventArgs entInfo, McBaseGrip grip, Vector3d offset)
        {
            var isFirstGrip = grip.Id == 1;
            obj.GetECS(out var ecs);
            Matrix3d mec = ecs;
            var oldPath = obj.GetPath4Extrude_lcs(obj.GetLengthOfThisInstance(false)).TransformBy(mec) as Polyline3d;
            var oldArc = oldPath.Segments.GetArcSegAt(0);
            if (oldArc == null)
                return;
            var plane = oldArc.Plane;
            var doc = McDocument.ActiveDocument;
            if (doc == null)
                return;
            var camDir = doc.ActiveView.GetCameraLookDir();
            var pnt = new Point3d();
            var gripStartPoint = grip.AltPosition + offset;
            if (!plane.IntersectWith(new Line3d(gripStartPoint, camDir), ref pnt))
                return;
            var vFirst = oldArc.StartPoint - oldArc.Center;
            var vSecond = pnt - oldArc.Center;
            // The angle is measured from the arc's start vector to the cursor point. For grip 1 it
            // is taken about the reversed normal and negated into the new start angle, and the end
            // angle is kept. Any other grip keeps the start angle and uses the angle as the new
            // end angle.
            var ang = vFirst.GetAngleTo(vSecond, isFirstGrip ? -oldArc.Normal : oldArc.Normal);
            var newStartAngle = isFirstGrip ? -ang : oldArc.StartAng;
            var newEndAngle = isFirstGrip ? oldArc.EndAng : ang;
            var newArc = new CircArc3d(oldArc.Center, oldArc.Normal, oldArc.RefVector, oldArc.Radius, newStartAngle, newEndAngle);
            // Once the ends move, VectorXInDcs is rotated by the same turn that maps the old ends
            // onto the new ones. The ECS is then read again so the arc is stored in the updated
            // local frame.
            obj.SetStartEnd(newArc.StartPoint, newArc.EndPoint, true, true);
            var rotateMat = obj.CalculateRotateMatrixByNewPoints(oldArc.StartPoint, oldArc.EndPoint, newArc.StartPoint, newArc.EndPoint);
            obj.VectorXInDcs = obj.VectorXInDcs.TransformBy(rotateMat);
            obj.GetECS(out ecs);
            mec = ecs;
            var newTransformedArc = newArc.TransformBy(Matrix3d.Invert(mec)) as CircArc3d;
            var newPath = new Polyline3d(newTransformedArc);
            obj.SetPathForExtrude(newPath);
            obj.DbEntity.Update();
        }
        
        #endregion

        #region Grips interaction

        /// <summary>
        /// Turns a drag of a 3D arrow grip into a move along the member axis. 2D instances and zero
        /// offsets are ignored, and bent profiles go to StretchBendingProfileGripHandler.
        /// </summary>
        private void StretchGripHandler(KmObjectInstance obj, InputEventArgs entInfo, McBaseGrip grip, Vector3d offset)
        {
            if (!obj.Is3d || offset.IsZeroLength())
                return;

            if (obj.ProfileWithBendByXOrY)
            {
                obj.StretchBendingProfileGripHandler(obj, entInfo, grip, offset);
                return;
            }

            Point3d start = obj.GetStart();
            Point3d end = obj.GetEnd();
            var instLine = new Line3d(start, end);
            Point3d grippedPoint = grip.AltPosition;
            Point3d newGripPos = grippedPoint + offset;
            // When the cursor is snapped to another object, it is projected onto the axis line
            // along the ECS Y axis, which is held in mcAxisZ. Otherwise the code uses the nearest
            // point between the axis and a line through the cursor along the view direction.
            Point3d newGripPosProject = new Point3d();
            // курсор на другой объект
            if (!entInfo.SnapedObjectId.IsNull)
            {
                obj.GetECS(out var ecs);
                Point3d ecsOrigin = Point3d.Origin;
                Vector3d ecsX = Vector3d.XAxis, mcAxisZ = Vector3d.YAxis, ecsZ = Vector3d.ZAxis;
                ecs.GetCoordinateSystem(ref ecsOrigin, ref ecsX, ref mcAxisZ, ref ecsZ);
                // в системе координат объекта
                newGripPosProject = instLine.ProjClosestPointTo(newGripPos, mcAxisZ);
            }
            else
            {
                var look = KmUtil.GetLookDir(this.DbEntity);
                new Line3d(newGripPos, look).ClosestPointTo(instLine, out newGripPosProject);
            }

            // The offset is measured from AltPosition, the true end point, so the end lands on the
            // projected point. For example, an end at (0,0,0) and a projection at (0,0,-200) give
            // an offset of (0,0,-200).
            Vector3d vec = newGripPosProject - grippedPoint;
            MoveStartEndGripHandler(obj, grip, vec);
        }

        /// <summary>
        /// Adds one entry for each non-empty plane cutting not tied to a 3D joint. Each item's ID
        /// is its index in Cuttings plus one, so index 0 becomes ID 1.
        /// </summary>
        private void GripRemoveCutsContextMenuHandler(KmObjectInstance obj, McBaseGrip grip, List<ContextMenuItem> itemsList)
        {
            for (var i = 0; i < obj.CuttingService.Cuttings.Count; i++)
            {
                var cutting = obj.CuttingService.Cuttings[i];
                if (cutting.IdJoint3d.IsNull)
                    if (cutting is Km3dCuttingByPlane cuttingByPlane)
                    {
                        if (!cuttingByPlane.IsEmpty)
                        {
                            var id = i + 1;
                            var item = new ContextMenuItem();
                            item.DisplayName = obj.CuttingService.GetPropertyCategory(cutting, i);
                            item.ID = id;
                            itemsList.Add(item);
                        }
                    }
            }
        }

        /// <summary>
        /// Maps the menu ID back to a Cuttings index and removes that cutting by its own ID; an ID
        /// out of range does nothing. The mapping holds only while Cuttings keeps the order it had
        /// when the menu was built.
        /// </summary>
        private void GripRemoveCutsOnCommandHandler(KmObjectInstance obj, int commandId, McBaseGrip grip)
        {
            var id = commandId - 1;
            if (id < 0 || id >= obj.CuttingService.Cuttings.Count)
                return;
            var cutting = obj.CuttingService.Cuttings[id];
            obj.CuttingService.RemoveCuttingTool(cutting.ID);
        }

        /// <summary>
        /// An object with a null ID is simply displaced. Otherwise a schematic view shifts both
        /// ends by the whole offset, and other views shift them by the offset passed through
        /// OrthoProjectTo with the axis direction. A text-only mark note is then displaced by the
        /// full offset.
        /// </summary>
        private static void MoveGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
        {
            if (obj.ID.IsNull)
            {
                obj.DbEntity.Transform(Matrix3d.Displacement(offset));
                obj.DbEntity.Update();
                return;
            }
            var instView = obj.HostViewInst;
            if (instView == null)
                return;

            Point3d start = obj.GetStart();
            Point3d end = obj.GetEnd();
            if (instView.IsSchematic)
                obj.SetStartEnd(start + offset, end + offset, true, true);
            else
            {
                var dirVect = (end - start).GetNormal();
                var offsetProjected = offset.OrthoProjectTo(dirVect);
                obj.SetStartEnd(start + offsetProjected, end + offsetProjected, true, true);
            }
            if (!obj.ID.IsNull
                && obj.MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote
                && obj.MarkNoteID.GetObjectOfType<KmOnlyTextNote>() is KmOnlyTextNote txtNot)
                txtNot.DbEntity.Transform(Matrix3d.Displacement(offset));
            obj.DbEntity.Update();
        }

        /// <summary>
        /// Edits the bent extrusion path through a contour grip. The path is cloned and moved into
        /// world space, so SmartMouseMove edits only a copy. If it reports no change, or the result
        /// is not planar, the stored path stays as it was. Otherwise the start and end come from
        /// the edited path, the ECS is read again, and the path is taken back to local coordinates
        /// before being stored and the lengths refreshed.
        /// </summary>
        private void MoveBendingPathGripHandler(KmObjectInstance objInst, McBaseGrip grip, Vector3d offset)
        {
            var smartGrip = grip as McContourSmartGrip<KmObjectInstance>;
            if (smartGrip == null)
                return;
            var oldPath = (objInst.m_pathForExtrude_lcs.Clone() as Polyline3d);
            objInst.GetECS(out var ecs);
            oldPath = oldPath.TransformBy(ecs) as Polyline3d; ;
            if (!smartGrip.SmartMouseMove(objInst, oldPath, offset))
                return;
            if (!oldPath.IsPlanar(out var _, KmUtil.Tol))
                return;
            // есть модификации, нужно обновить и пересчитать остальные свойства
            objInst.SetStartEnd(oldPath.StartPoint, oldPath.EndPoint, false, true);
            objInst.GetECS(out ecs);
            oldPath = oldPath.TransformBy(Matrix3d.Invert(ecs)) as Polyline3d; ;
            objInst.SetPathForExtrude(oldPath);
            objInst.UpdateStdItemsLength_ForDimType(true);
        }

        /// <summary>
        /// Handles start grips (Id 1 or 4), end grips (Id 2) and the floor-insert grip (Id 3); any
        /// other Id or a zero offset does nothing. A start grip on an axis-fixed member, or an end
        /// fixed by its own association, is refused with a notification.
        /// </summary>
        private void MoveStartEndGripHandler3d(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
        {
            var isGripStart = grip.Id == 1 || grip.Id == 4;
            var isGripEnd = grip.Id == 2;
            var isMidFloorInsertGrip = grip.Id == 3;
            if (!isGripStart && !isGripEnd && !isMidFloorInsertGrip)
                return;
            if (offset.IsZeroLength(KmUtil.Tol))
                return;
            if (isGripStart && obj.HasAssocOnAxis)
            {
                McContext.ShowNotification(Strings.DragTheObjectProhibited);
                return;
            }

            if (isGripStart && obj.HasAssocAtStart || isGripEnd && obj.HasAssocAtEnd)
            {
                McContext.ShowNotification(Strings.MovePointSame);
                return;
            }

            Point3d oldStart = obj.GetStart();
            Point3d oldEnd = obj.GetEnd();

            KmMetaObject metaObj = obj.MetaObject;
            // Length is synchronised with the meta object only when one exists, has SyncLength set
            // and this object has a database ID. UpdateByTemplate runs only while
            // KmProjAdapter.IsSyncPropsNow is false.
            var isSyncLengthWith = metaObj != null && metaObj.SyncLength && !obj.ID.IsNull;
            var mat = Matrix3d.Identity;
            if (isGripStart || isMidFloorInsertGrip)
            {
                // A column is translated as a whole. Only grip 1 then resets the length, to the
                // distance from the moved start to the old end: old start (0,0,0), old end
                // (0,0,3000) and offset (0,0,500) give 2500. Grips 3 and 4 only translate the
                // column.
                if (obj.IsColumn)
                {
                    mat = Matrix3d.Displacement(offset);
                    obj.DbEntity.Transform(mat);
                    if (grip.Id == 1)
                    {
                        var gripStart = oldStart + offset;
                        double lenNew = gripStart.DistanceTo(oldEnd);
                        object val = null;
                        obj.SetPropertyValue("prtGeomLength", lenNew, ref val);
                        if (isSyncLengthWith)
                        {
                            obj.SetLengthForSyncMO(lenNew);
                            if (!KmProjAdapter.IsSyncPropsNow)
                                metaObj.UpdateByTemplate(this, true);
                        }
                    }
                }
                else
                {
                    // Other members, grip 3 included, turn about the old end until the axis points
                    // at the new start. They then shift so the start lands on it, and the distance
                    // to the old end becomes the new length.
                    var gripStart = oldStart + offset;
                    var v1only = gripStart - oldEnd;
                    var plane = new Plane3d(oldEnd, oldStart, gripStart);
                    var v2 = oldStart - oldEnd;
                    var rotMat = Matrix3d.Rotation(v2.GetAngleTo(v1only, plane.Normal), plane.Normal, oldEnd);
                    obj.DbEntity.Transform(rotMat);
                    var start = obj.GetStart();
                    mat = Matrix3d.Displacement(gripStart - start);
                    obj.DbEntity.Transform(mat);
                    double lenNew = gripStart.DistanceTo(oldEnd);
                    object val = null;
                    obj.SetPropertyValue("prtGeomLength", lenNew, ref val);
                    if (isSyncLengthWith)
                    {
                        obj.SetLengthForSyncMO(lenNew);
                        if (!KmProjAdapter.IsSyncPropsNow)
                            metaObj.UpdateByTemplate(this, true);
                    }
                }
            }
            // For the end, the whole body turns about the old start toward the new end, then
            // SetEnd places the end exactly. The synchronised length is the distance from the
            // start to the new end.
            if (isGripEnd)
            {
                var gripEnd = oldEnd + offset;
                var v1 = gripEnd - oldStart;
                var plane = new Plane3d(oldStart, oldEnd, gripEnd);
                var v2 = oldEnd - oldStart;
                var rotMat = Matrix3d.Rotation(v2.GetAngleTo(v1, plane.Normal), plane.Normal, oldStart);
                obj.DbEntity.Transform(rotMat);
                obj.SetEnd(gripEnd, true, true);
                if (isSyncLengthWith)
                {
                    double lenNew = oldStart.DistanceTo(gripEnd);
                    obj.SetLengthForSyncMO(lenNew);
                    if (!KmProjAdapter.IsSyncPropsNow)
                        metaObj.UpdateByTemplate(this, true);
                }
            }
        }
        #endregion
    }
}
