/*
 * Drives a linear object instance through grip drags, platform entity events, modification
 * flagging, reactions to associated objects, and the mapping between snap points and parameter
 * codes. A grip drag enters MoveStartEndGripHandler, which derives new start and end points, keeps
 * a minimum length, writes them back with SetStartEnd and re-aims VectorXInDcs with a rotation
 * matrix. The event handlers and _processReactor mark the object dirty through the TryModify
 * overloads, and every overload shown ends in TryModify(uint, int). OnGetParamAtPoint turns a
 * picked point into a parameter: codes 1–8 name special points, and Data 1000 with a GSMarker
 * names a place on a before-cut geometry piece. OnGetPointAtParam turns such a parameter back into
 * a point.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;
using static Pelvira.DatabaseServices.McEntity;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Returned from the Transfered event to reject a transfer whose source project check
        /// fails, after the object has been registered for erasing.
        /// </summary>
        private const hresult HResultAbort = (hresult)unchecked((int)0x80004004);

        /// <summary>
        /// Moves the start, the end or both points of obj from a grip drag, keeping association
        /// rules and a minimum length of 10 units. If this instance is 3d, the work goes to
        /// MoveStartEndGripHandler3d. The branch is chosen by this instance's Is3d, while later
        /// steps also read obj.Is3d.
        /// </summary>
        private void MoveStartEndGripHandler(KmObjectInstance obj, McBaseGrip grip, Vector3d offset)
        {
            if (null == obj || null == grip)
            {
                return;
            }

            if (Is3d)
            {
                MoveStartEndGripHandler3d(obj, grip, offset);
                return;
            }

            // Grip ids 1 and 4 move the start, 2 moves the end and 3 moves both points. Any other
            // id leaves the object unchanged.
            bool bStart = grip.Id == 1 || grip.Id == 4;
            bool bEnd = grip.Id == 2;
            bool bCenter = grip.Id == 3;
            if (!bStart && !bEnd && !bCenter)
            {
                return;
            }

            // Min/max limits are lifted only when the end is dragged on an axis-associated object.
            // Every SetStartEnd call below passes this value as its last argument.
            bool bBlockMinMax = !(bEnd && obj.HasAssocOnAxis);

            // An axis association fixes the start, so dragging it is refused with a notification.
            // Dragging the end of such an object is still allowed.
            if (bStart && obj.HasAssocOnAxis)
            {
                McContext.ShowNotification(Resources.Strings.DragTheObjectProhibited);
                return;
            }

            // A point that is tied to an associated object cannot be moved on its own.
            if ((bStart && obj.HasAssocAtStart) || (bEnd && obj.HasAssocAtEnd))
            {
                McContext.ShowNotification(Resources.Strings.MovePointSame);
                return;
            }

            // The outline before the move is kept so that the shift of its first vertex can later
            // be written as the cutting length.
            Polyline3d originalBoundingPolyline = null;
            if (!Is3d)
                originalBoundingPolyline = obj.GetBoundingPolyline();

            Point3d pt0 = obj.GetStart();
            Point3d pt1 = obj.GetEnd();

            // 3d objects are not scaled. For 2d objects the drawing scale is used to convert
            // between stored and displayed lengths.
            double dscale = obj.Is3d ? 1 : obj.DbEntity.DScale;

            // для схемы для лини точки лежат в проекции. их нужно пересчитать в MCS
            if (!bCenter)
            {
                KmViewInstance hostView = obj.HostViewInst;
                if (hostView is not null && hostView.IsSchematic && !obj.Is3d &&
                    Util.FNE(dscale, 1.0)
                    && KmObject.KmSchematicDrawType.kLine == obj.GetSchematicInstanceDrawType())
                {
                    // On a schematic line the stored end lies dscale times farther from the start
                    // than the drawn end. For example, start (0,0), stored end (200,0) and dscale
                    // 2 give a drawn end of (100,0), so the offset is applied to what the user
                    // sees.
                    pt1 = pt0 + (pt1 - pt0) / dscale;
                }
            }

            Point3d newPt0 = pt0;
            Point3d newPt1 = pt1;
            // The center grip moves both points. A 3d column also moves both points when it is
            // dragged by grip 4.
            if (bCenter || bStart)
            {
                newPt0 = pt0 + offset;
                if (bCenter || (obj.Is3d && obj.IsColumn && grip.Id == 4))
                {
                    newPt1 = pt1 + offset;
                }
                else if (!Is3d)
                {
                    // A 2d start drag keeps the drawn end fixed and scales it back out from the
                    // new start. For example, newPt0 (10,0), drawn end (100,0) and dscale 2 give a
                    // stored end of (10,0)+(90,0)*2 = (190,0).
                    newPt1 = newPt0 + (pt1 - newPt0) * dscale;
                }
            }
            else if (bEnd)
            {
                newPt1 = pt1 + offset;
                if (!Is3d)
                {
                    newPt1 = pt0 + (newPt1 - pt0) * dscale;
                }
            }

            // The old length is measured between the stored points, which are not de-scaled, so
            // that deltaLen compares like with like.
            double oldLength = obj.GetStart().DistanceTo(obj.GetEnd());
            bool isCentreGripTakePlace = true;
            const double rMinLen = 10.0;
            // If the points come closer than 10 units, the dragged point is pushed out to exactly
            // 10 units from the fixed one, in the direction it came from. For example, end fixed
            // at (0,0) and start dragged to (3,0) gives newPt0 = (10,0). Coincident points give no
            // direction, so the drag is dropped. A center drag is not adjusted.
            if (Util.FLT(newPt1.DistanceTo(newPt0), rMinLen, KmUtil.dTol))
            {
                // точки накладываются
                Vector3d delta = new Vector3d();
                if (bStart)
                {
                    delta = newPt0 - newPt1;
                    // The vector is normalized before the zero-length test here, while the end
                    // branch tests first. A zero result means the points coincide.
                    delta = delta.GetNormal(KmUtil.Tol);
                    if (delta.IsZeroLength()) return;

                    newPt0 = newPt1 + (delta * rMinLen);
                }
                else if (bEnd)
                {
                    delta = newPt1 - newPt0;
                    if (delta.IsZeroLength()) return;

                    delta = delta.GetNormal(KmUtil.Tol);
                    newPt1 = newPt0 + (delta * rMinLen);
                }
            }

            // A positive value means the object got longer. It is used below to shift the start
            // level by the same amount in unscaled units.
            double deltaLen = newPt0.DistanceTo(newPt1) - oldLength;
            // An object without a database id takes the geometry path below instead of the
            // stored-object path.
            if (obj.ID.IsNull)
            {
                // The ECS is recorded before and after a trial SetStartEnd. invEcs becomes ecs2 ×
                // ecs⁻¹, the transform that carries the old frame onto the new one.
                var ecs = obj._GetECS();

                obj.SetStartEnd(newPt0, newPt1, true, bBlockMinMax);
                obj.UpdateStdItemsLength_ForDimType(false);

                var ecs2 = obj._GetECS();
                var invEcs = ecs.Inverse();
                invEcs = invEcs.PreMultiplyBy(ecs2);

                obj.SetStartEnd(pt0, pt1, true, true);

                // контрл-графика
                obj.DbEntity.Transform(invEcs);

                obj.SetStartEnd(newPt0, newPt1, true, bBlockMinMax);

                // The X direction in DCS turns by the same rotation that takes the old segment
                // onto the new one, so the orientation follows the drag.
                var m = obj.CalculateRotateMatrixByNewPoints(pt0, pt1, newPt0, newPt1, bStart);
                obj.VectorXInDcs = obj.VectorXInDcs.TransformBy(m);
            }
            else
            {
                // Only for a stored 2d object dragged at its start: a nonzero start level is
                // reduced by the length gained, in unscaled units. For example, level 50, deltaLen
                // 20 and dscale 1 give a level of 30, and the start is then moved 20 units along
                // the reverse axis direction.
                if (bStart && !Is3d)
                {
                    var kmObj = obj.KmObj;
                    if (kmObj is not null)
                    {
                        double rStartLevel = kmObj.GetStartLevel();
                        if (!KmUtil.Equ(rStartLevel, 0))
                        {
                            double rDelta = rStartLevel - (deltaLen * (1/dscale));
                            if (kmObj.SetStartLevel(rDelta))
                            {
                                Vector3d vec = obj.GetEnd() - obj.GetStart();
                                vec = vec.GetNormal();
                                var pt = obj.GetStart();
                                pt = pt - (vec * (rStartLevel - rDelta));
                                obj.SetStart(pt, true, true);
                            }
                        }
                    }
                }

                // The new points are written after any start-level change, so they decide the
                // final start and end.
                obj.SetStartEnd(newPt0, newPt1, true, bBlockMinMax);
                var m = obj.CalculateRotateMatrixByNewPoints(pt0, pt1, newPt0, newPt1, bStart);
                obj.VectorXInDcs = obj.VectorXInDcs.TransformBy(m);
                obj.DbEntity.Update();
                obj.UpdateStdItemsLength_ForDimType(false);
            }

            // The cutting length becomes the X shift of the outline's first vertex. This runs only
            // in 2d, because originalBoundingPolyline is filled only there, and both outlines need
            // at least two points.
            if (originalBoundingPolyline is not null
                    && originalBoundingPolyline.Points.Count > 1
                    && isCentreGripTakePlace)
            {
                var newBoundingPolyline = obj.GetBoundingPolyline();
                if (newBoundingPolyline.Points.Count > 1)
                {
                    Vector3d lengthShift = newBoundingPolyline.Points[0] - originalBoundingPolyline.Points[0];
                    obj.SetCuttingLength(lengthShift.X);
                }
            }

            obj.DbEntity.Update();
        }

        /// <summary>
        /// Gives the object as a plain line segment from start to end, but only for 3d objects or
        /// schematic line drawing. Other draw types return null.
        /// </summary>
        public override EntityGeometry GetAsPrimitive()
        {
            Point3d startPt, endPt;
            startPt = GetStart();
            endPt = GetEnd();
            if(KmObject.KmSchematicDrawType.kLine == GetSchematicInstanceDrawType() || Is3d)
                return new LineSeg3d(startPt, endPt);
            else
                return null;
        }

        /// <summary>
        /// Setting the geometry from a primitive is not supported: false is returned whatever is
        /// passed in.
        /// </summary>
        public override bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            return false;
        }

        #region Override interface methods

        /// <summary>
        /// Handles extended events. A contour change marks the object modified. A transfer (copy or
        /// move between documents) rebinds the ids and host view. Any case not handled here goes to
        /// the base class.
        /// </summary>
        public override hresult OnEventEx(Pelvira.DatabaseServices.McEntity.EventsEx ev, object param1, object param2)
        {
            switch (ev)
            {
                case Pelvira.DatabaseServices.McEntity.EventsEx.ModifyContoursChanged:
                    {
                        TryModify();
                        return hresult.s_Ok;
                    }

                case Pelvira.DatabaseServices.McEntity.EventsEx.Transfered:
                    {
                        // m__strID still holds the id of the source object at this point, so the
                        // project check compares the current project with the source's project.
                        if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                        {
                            KmMain.RegObjectToEnsureErasing(ID);
                            return HResultAbort;
                        }

                        // The transfer handling runs only while a command is active or when this
                        // entity's document is the active sheet. Otherwise the event goes on to
                        // the base class.
                        if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.None ||
                            Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet() == this.DbEntity.Document)
                        {
                            // param1 is taken as the old-to-new id map of the transfer. A mark
                            // note that was not copied with the object is dropped.
                            if (!((Dictionary<McObjectId, McObjectId>)param1).ContainsValue(m_MarkNoteID))
                                m_MarkNoteID = McObjectId.Null;
                            bool bNotInMs = this.DbEntity.ProjectNode == null;
                            KmViewInstance hostView = null;
                            // The host view is looked up only when there is no stored view id. So
                            // in the else branch below, a non-null hostView means the stored id
                            // was null and the view was found in this document.
                            if (!bNotInMs && m_IdHostView.IsNull)
                            {
                                hostView = this.HostViewInst;
                                if (hostView is null || hostView.DbEntity.DocumentID != this.DbEntity.DocumentID)
                                    bNotInMs = true;
                            }
                            // An object outside the model tree loses its project node (or that
                            // node's parent) and both host view ids. It is then registered as a
                            // copy with an identity transform.
                            if (bNotInMs)
                            {
                                if (this.DbEntity.ProjectNode is not null)
                                {
                                    var node = this.DbEntity.ProjectNode.Parent;
                                    if (node is not null)
                                        node.Erase(false);
                                    else
                                        this.DbEntity.ProjectNode.Erase(false);
                                }
                                this.m__IdTempHostView = McObjectId.Null;
                                m_IdHostView = McObjectId.Null; // не в модели!
                                Matrix3d tm = Matrix3d.Identity;

                                KmMain.RegCopiedObject(m__strID, ID, ref tm);
                            }
                            else
                            {
                                // If the host view is known here, it is redrawn. Otherwise only
                                // this object is marked modified, without a geometry change.
                                if (hostView is not null)
                                    hostView.Redraw();
                                else
                                    TryModify(false);

                                // cut copied object
                                KmMain.RegCutObject(m__strID, ID);

                                KmMetaObject meta = this.MetaObject;
                                if (meta is not null)
                                {
                                    // If the template meta took its length from the source object,
                                    // that link is cleared, so the copy does not keep pointing at
                                    // the source.
                                    McObjectId id = McObjectId.Parse(m__strID);
                                    if (meta.IdActualObjInstLengthIsSetFrom == id || meta.IdObjInstGetLengthFrom == id)
                                        meta.SetIdObjInstGetLengthFrom(McObjectId.Null);
                                }

                                if ((McContext.ConfigurationID & ConfigurationID.BricsCAD) != 0)
                                {
                                    RebuildMarkNote(null, m_rSpecialMarkParam);
                                }
                            }

                            //update assocObj handle
                            m__strID = this.ID.ToString();
                            //###Удаление cuttings##
                            //Взять коллекцию всех reactorObjects для данного cuttingService
                            //Проверить каждое. Если такой объект отсутствует, значит, нужно удалить данный Cutting.
                            Km3dCuttingService serv = this.CuttingService;
                            // Part cuttings whose cutting object id is null are collected first
                            // and removed afterwards, so the collection is not changed while it is
                            // being enumerated.
                            List<McObjectId> toRemove = new List<McObjectId>();
                            foreach (var obj in this.CuttingService.Cuttings)
                            {
                                if (obj is Km3dCuttingByPart ob)
                                {
                                    if (ob.CuttingObjectId.IsNull)
                                        toRemove.Add(obj.ID);
                                }
                            }
                            foreach (McObjectId id in toRemove)
                                serv.RemoveCuttingTool(id);

                            return hresult.s_Ok;
                        }

                        break;
                    }
            }

            return base.OnEventEx(ev, param1, param2);
        }

        /// <summary>
        /// Handles the basic entity events. Each handled case returns s_Ok, and any other event
        /// goes to the base class.
        /// </summary>
        public override hresult OnEvent(Pelvira.DatabaseServices.McEntity.Events ev, object param)
        {
            switch (ev)
            {
                case Events.Rebuild:
                    {
                        UpdateStdItemsLength_ForGraphics();
                        TryModify();

                        // After a global change of standard material, the meta gets this
                        // instance's standard. This is skipped when the parameter with id 22001 is
                        // redefined on the instance, or when no redefinition list is available.
                        if (KmMain.IsStdMaterialChanged)
                        {
                            var changes = this.DbEntity.Params.GetRedefined();
                            if (changes is not null)
                                if (changes.Count < 1 || !changes.Contains(22001))
                            {
                                var meta = MetaObject;
                                if (meta is not null)
                                    meta.SetStdOfMaterial(StandardOfMaterial);
                            }
                        }

                        return hresult.s_Ok;
                    }

                case Events.Regenerate:
                    {
                        KmViewInstance hostView = HostViewInst;
                        if (hostView is not null)
                            hostView.Redraw();

                        KmOnlyTextNote.UpdateScale(m_MarkNoteID);

                        return hresult.s_Ok;
                    }

                case Events.ScaleChanged:
                    {
                        TryModify();
                        // The template is re-applied to other instances only when the scale change
                        // comes from the "pr" or "mcpr" command. The name is compared in lower
                        // case.
                        string command = KmMain.CurrentCommandName.ToLower();
                        if (command == "pr" || command == "mcpr")
                        {
                            KmMetaObject meta = this.MetaObject;
                            if (meta is not null)
                            {
                                meta.UpdateByTemplate(this, true);
                            }
                        }

                        return hresult.s_Ok;
                    }
                case Events.AfterAdd:
                    {
                        // The object type id is cached from KmObj on load. An instance added
                        // before it is attached to the project (a new or cloned one) has no KmObj
                        // yet and keeps the id it has.
                        KmObject kmObj = KmObj;
                        if (kmObj != null)
                            m_StrObjTypeID = kmObj.ObjType;

                        return hresult.s_Ok;
                    }


                // After a drawing scale change, every host view except a joint is redrawn, and the
                // cutting length is set to the unscaled length. For example, a stored length of
                // 400 with dscale 2 gives 200.
                case Events.DScaleChanged:
                    {
                        var hostView = HostViewInst;
                        if (hostView is not null
                            && !(hostView is KmJointInstance))
                            hostView.Redraw();

                        Point3d startPt, endPt;
                        startPt = GetStart();
                        endPt = GetEnd();
                        double lengthValue = Math.Abs(startPt.DistanceTo(endPt));
                        double dscale = this.DbEntity.DScale;
                        lengthValue = lengthValue * (1 / dscale);

                        {
                            SetCuttingLength(lengthValue);
                        }

                        KmOnlyTextNote.UpdateScale(m_MarkNoteID);

                        return hresult.s_Ok;
                    }

                case Events.Duplicated:
                    // A duplicate gets its own id as the stored id, so later transfers and
                    // reactors compare against the right object.
                    m__strID = this.ID.ToString();
                    return hresult.s_Ok;

            }

            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Shorthand that always reports a geometry change for the whole object and always returns
        /// true.
        /// </summary>
        public bool TryModify()
        {
            TryModify(true, -1);
            return true;
        }

        public override void TryModify(uint changesMask)
        {
            TryModify(changesMask, -1);
        }

        /// <summary>
        /// Bit value 2 in changesMask means geometry changed. For 3d objects the solid is flagged
        /// before the base call. With idSubObj &gt;= 0 the standard item is also marked as having
        /// changed properties. Every overload shown ends here, and each returns true.
        /// </summary>
        public bool TryModify(uint changesMask, int idSubObj)
        {
            var bGeomChanged = (0 != (changesMask & 2));
            if (Is3d && bGeomChanged)
            {
                //Для 3д размерного случая меткка topoID 
                m_3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;
            }
            base.TryModify(changesMask);

            // While the constructor is still running there is no standard item yet. The call then
            // returns before the geometry flags and the perimeter reset.
            if (idSubObj >= 0 && m_stdItem == null)// при инициализации конструктором, не пытаемся дополнять стд€лементы
                return true;

            if (bGeomChanged)
            {
                // общие изменения
                m_bGeomChanged = true;
                this.DbEntity.AddChangesFlags(2);
                // The cached perimeter is dropped on every geometry change, so it is worked out
                // again from the new shape.
                ResetPerimeter();
            }
            if (idSubObj >= 0)
                m_stdItem.SetPropModified();
            return true;
        }

        public bool TryModify(bool bGeomChanged)
        {
            TryModify(bGeomChanged, -1);
            return true;
        }

        public bool TryModify(bool bGeomChanged, int idSubObj)
        {
            // Translates the bool into the mask form: true becomes 2 and false becomes 0.
            TryModify((uint)(bGeomChanged ? 2 : 0), idSubObj);
            return true;
        }

        public void SetGeomModified()
        {
            TryModify(true);
        }
        #endregion

        /// <summary>
        /// Stores a clearance value through a ref, so one routine can serve several fields. An
        /// equal value changes nothing. Values below zero within tolerance are clamped, so -0.5
        /// becomes 0. The mark note is reattached afterwards, and the value is pushed to the other
        /// instances through the meta, but not during the initial edit.
        /// </summary>
        private bool SetClearance(ref double dObjField, double dNewVal, bool bUpdateAllInstances)
        {
            if (KmUtil.Equ(dObjField, dNewVal))
                return true;

            // The object is marked modified before the field changes.
            TryModify();

            dObjField = dNewVal;

            if (Util.FLT(dObjField, 0, KmUtil.dTol))
            {
                dObjField = 0;
            }
            ReattachMarkNote();

            if (bUpdateAllInstances)
            {
                KmMetaObject meta = MetaObject;
                if (meta is not null && !m__bInInitialEdit)
                    meta.UpdateByTemplate(this, true);
            }

            return true;
        }

        /// <summary>
        /// Reacts to a change of a linked object. It finds the linked point in DCS and gives up if
        /// that fails or the point is at the origin. For a start or end link it turns VectorXInDcs
        /// by the rotation from the old segment to the segment with the moved point. An axis link
        /// only marks the object modified.
        /// </summary>
        private void _processReactor(McGeomParam gp, Point3d pt)
        {
            if (gp is null) return;

            Point3d pt_dcs;
            pt_dcs = new Point3d();
            Point3d zp = Point3d.Origin;

            if (!_calcLinkedPoint(gp, out pt_dcs))
                return;

            if (pt_dcs.IsEqualTo(zp, KmUtil.Tol))
                return;

            // объект не связан со сложным объектом используемым, дл¤ строительства проекции
            // выполн¤ем перепривязку от мировой точки линкованной точки
            if (!gp.Equals(m_LinkPrmAxis))
            {
                // Any link other than the start link is taken as the end link here, so the new
                // point replaces m_End_dcs.
                bool bStart = gp.Equals(m_LinkPrmStart);

                Point3d newStart_dcs;
                Point3d newEnd_dcs;
                if (bStart)
                {
                    newStart_dcs = pt_dcs;
                    newEnd_dcs = m_End_dcs;
                }
                else
                {
                    newStart_dcs = m_Start_dcs;
                    newEnd_dcs = pt_dcs;
                }

                Matrix3d m = CalculateRotateMatrixByNewPoints(m_Start_dcs, m_End_dcs, newStart_dcs, newEnd_dcs, bStart);
                VectorXInDcs = VectorXInDcs.TransformBy(m);
            }
            TryModify();
        }

        /// <summary>
        /// The first three menu items are always present. Cutting items appear only in 3d, or in 2d
        /// when the view is not Left and is not an exact projection. The cut-grips item shows or
        /// hides the grips depending on IsShowCutGrips, and 2d adds a cut-fragment item.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            var MenuItems = new List<ContextMenuItem>();

            // получить длину от объекта
            ContextMenuItem getLengthItem = new(Resources.Strings.GetLengthFromObject, "stGetLength", 0);
            MenuItems.Add(getLengthItem);

            // переназначить вид
            ContextMenuItem changeViewItem = new(Resources.Strings.ReassingView, "stChangeView", 0, false);
            MenuItems.Add(changeViewItem);

            // создать сборочную единицу
            ContextMenuItem createAsmItem = new(Resources.Strings.CreateAssemblyOccurrence, "stMakeAsmOccFromObjs", 1);
            MenuItems.Add(createAsmItem);

            if ((m_viewSide != McParametricObject.ViewType.Left &&
                !Is2dExactProjection) || Is3d)
            {
                if (!Is3d)
                {
                    ContextMenuItem cutItem = new(Resources.Strings.CutFragment, "stCutFragment", 2);
                    MenuItems.Add(cutItem);

                    ContextMenuItem cutViewMode = new(this.IsShowCutGrips ? Resources.Strings.HideCutGrps : Resources.Strings.ShowCutGrps, "stShowCutGripsForProfile", 3);
                    MenuItems.Add(cutViewMode);
                }
                else
                {
                    ContextMenuItem cutViewMode = new(this.IsShowCutGrips ? Resources.Strings.HideCutGrps : Resources.Strings.ShowCutGrps, "stShowCutGripsForProfile", 3);
                    MenuItems.Add(cutViewMode);
                }

            }

            return MenuItems;
        }

        /// <summary>
        /// Forwards reactor calls with bInternalCall false, so the guard in _OnPersistentReactor
        /// applies to them.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            _OnPersistentReactor(ent, Erased);
        }

        public void _OnPersistentReactor(McDbObject ent, bool Erased, bool bInternalCall = false)
        {
            // This reads as (!bInternalCall && ent is another instance) || this entity is already
            // modified. In those cases only erasures go on and plain modifications are ignored.
            if (!bInternalCall && ent.Entity is KmObjectInstance || this.DbEntity.IsModified)
            {
                // пропускаем модификацию присоединенных объектов
                if (!Erased)
                    return;
            }

            try
            {
                // An axis link matches first: erasing it drops all links, and changing it
                // reprocesses the axis. Start and end are checked only when the axis does not
                // match. Both can match the same entity.
                if (ent.ID == m_LinkPrmAxis.ID)
                {
                    if (Erased)
                    {
                        _removeAssocLinks(true, true, true);
                    }
                    else
                    {
                        _processReactor(m_LinkPrmAxis, m_CachedLinkedAxisPt_dcs);
                    }
                }
                else
                {
                    if (ent.ID == m_LinkPrmStart.ID)
                    {
                        if (Erased)
                        {
                            _removeAssocLinks(true, false, true);
                        }
                        else
                        {
                            _processReactor(m_LinkPrmStart, m_CachedLinkedStartPt_dcs);
                        }
                    }

                    if (ent.ID == m_LinkPrmEnd.ID)
                    {
                        if (Erased)
                        {
                            _removeAssocLinks(false, true, true);
                        }
                        else
                        {
                            _processReactor(m_LinkPrmEnd, m_CachedLinkedEndPt_dcs);
                        }

                    }
                }

                // 3d-наложение геометрий
                if (Is3d && m_3dCuttingService != null)
                {
                    // In 3d the cutting service also sees the notification, so cuttings tied to
                    // ent can react to its change or erasure.
                    CuttingService.OnReactor(ent, Erased);
                }
            }
            catch { }
        }

        /// <summary>
        /// Transforms each piece of the list from BeforeCutGeometry by this object's ECS and
        /// returns that same list. Hit tests and point lookups below use it as DCS geometry.
        /// </summary>
        List<EntityGeometry> GetCachedBeforeCutGeometry_dcs()
        {
            var beforeCutGeometry = BeforeCutGeometry;
            this.GetECS(out Matrix3d ecs);

            foreach (var part in beforeCutGeometry)
            {
                part.TransformBy(ecs);
            }
            return beforeCutGeometry;
        }

        /// <summary>
        /// Returns the parameter for a picked point. The checks run in this order: 5 profile
        /// center, 4 special mark, 1 start, 2 end, 3 mark-note point, 7 and 8 offset points, 6
        /// joint or projection note point, then a hit on a geometry piece. Each check runs only
        /// while ID is still null, so the first match wins. With no match, ID stays null and Data
        /// stays 0.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            McGeomParam param = new();
            param.Data = 0;
            param.GSMarker = -1;

            Point3d start = GetStart();
            Point3d end = GetEnd();
            double dscale = this.DbEntity.DScale;
            KmViewInstance scaleHostView = HostViewInst;
            if (Util.FNE(dscale, 1.0) && !Is3d && scaleHostView is not null && scaleHostView.IsSchematic
                && KmObject.KmSchematicDrawType.kLine == GetSchematicInstanceDrawType())
            {
                end = start + (end - start) / dscale;
            }

            Point3d textNotePoint = GetPoint4MarkNote(start, end);
            Point3d middlePointOffset = start + VecForLinearMarkNote();
            Point3d endPointOffset = end + VecForLinearMarkNote();

            //ContextMenu==5
            var vecs = GetCachedBeforeCutGeometry_dcs();
            if (this.GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kProfile
                && KmUtil.Equ(pnt, KmUtil.GetOrthoBounds(vecs, false).Center))
            {
                param.ID = this.ID;
                param.Param = 5;
            }

            //Special Note==4
            if (param.ID.IsNull && Util.FGE(m_rSpecialMarkParam, 0.0))
            {
                Point3d onSpline = new LineSeg3d(start, end).EvalPoint(m_rSpecialMarkParam);

                if (KmUtil.Equ(pnt, onSpline))
                {
                    param.ID = this.ID;
                    param.Param = 4;
                }
            }

            if (param.ID.IsNull && KmUtil.Equ(pnt, start))
            {
                param.ID = this.ID;
                param.Param = 1;
            }
            if (param.ID.IsNull && KmUtil.Equ(pnt, end))
            {
                param.ID = this.ID;
                param.Param = 2;
            }
            if (param.ID.IsNull && KmUtil.Equ(pnt, textNotePoint))
            {
                param.ID = this.ID;
                param.Param = 3;
            }
            if (param.ID.IsNull && KmUtil.Equ(pnt, middlePointOffset))
            {
                param.ID = this.ID;
                param.Param = 7;
            }
            if (param.ID.IsNull && KmUtil.Equ(pnt, endPointOffset))
            {
                param.ID = this.ID;
                param.Param = 8;
            }

            KmViewInstance vInst = HostViewInst;

            if (param.ID.IsNull)
            {
                // доп.точка засечки (ProfileGrips) для размерной надписи в обрамлениях и проекциях
                bool bJointOrProjByXBound = vInst is KmJointInstance || (vInst is not null && vInst.IsProjectionView);
                Point3d pt4Note;
                if (bJointOrProjByXBound)
                {
                    if (GetPoint4NoteInJointOrProj_dcs(out pt4Note))
                    {
                        bool bContainsInInBBox = vInst.DbEntity.BoundingBox.Contains(pnt, KmUtil.dTol);

                        if (KmUtil.Equ(pt4Note, pnt) || !bContainsInInBBox)
                        {
                            param.ID = this.ID;
                            param.Param = 6;
                        }
                    }
                }
            }

            if (param.ID.IsNull)
            {
                // проверка на геометрические параметры объекта
                double param1 = 0;
                // A geometry hit stores the curve parameter, and Data 1000 with the piece's
                // GSMarker, so OnGetPointAtParam can find the same piece again.
                for (int i = 0; i < vecs.Count; i++)
                {
                    if (vecs[i].GetParamAtPoint(pnt, out param1))
                    {
                        param.ID = this.ID;
                        param.Data = 1000;
                        param.Param = param1;
                        param.GSMarker = vecs[i].GSMarker;

                        break;
                    }
                }
            }

            return param;
        }

        /// <summary>
        /// Inverse of OnGetParamAtPoint. It fails unless the parameter belongs to this object and a
        /// host view exists. Codes are used when GSMarker is -1 or Data is 0. Otherwise the piece
        /// with the matching GSMarker is evaluated.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            Point3d boundParamPoint = new();
            if (param.ID != this.ID) // для проверки адекватности
                return hresult.e_Fail;

            KmViewInstance pViewInst = HostViewInst;
            if (pViewInst is null)
                return hresult.e_Fail;

            if (param.GSMarker == -1 || param.Data == 0)
            {
                if (param.Param == 1)
                {
                    if (Is3d)
                    {
                        pnt = GetStart();
                    }
                    else
                    {
                        // In 2d the start is taken as the low end of the before-cut bounding box
                        // along Direction1, in world space, rather than the stored start. For
                        // example, center (50,0) and Direction1 (100,0) give (0,0).
                        var bbox = KmUtil.GetOrthoBounds(this.BeforeCutGeometry, false);
                        this.GetECS(out Matrix3d m);
                        bbox = bbox.TransformBy(m);
                        pnt = bbox.Center - bbox.Direction1 / 2;
                    }
                }
                else if (param.Param == 2)
                {
                    if (Is3d)
                    {
                        pnt = GetEnd();
                    }
                    else
                    {
                        var bbox = KmUtil.GetOrthoBounds(this.BeforeCutGeometry, false);
                        this.GetECS(out Matrix3d m);
                        bbox = bbox.TransformBy(m);
                        pnt = bbox.Center + bbox.Direction1 / 2;
                    }

                    var drawType = this.GetSchematicInstanceDrawType();
                    double dscale = this.DbEntity.DScale;
                    // On a scaled schematic line the end snaps to the drawn end, overriding the
                    // bounding-box point above.
                    if (Util.FNE(dscale, 1.0) && !Is3d && pViewInst.IsSchematic && drawType == KmObject.KmSchematicDrawType.kLine)
                    {
                        Point3d ptStart = GetStart();
                        Point3d ptEnd = GetEnd();
                        pnt = ptStart + (ptEnd - ptStart) / dscale;
                    }
                }
                else if (param.Param == 3)
                {
                    Point3d ptStart = GetStart();
                    Point3d ptEnd = GetEnd();
                    var drawType = this.GetSchematicInstanceDrawType();
                    double dscale = this.DbEntity.DScale;
                    if (Util.FNE(dscale, 1.0) && !Is3d && pViewInst.IsSchematic && drawType == KmObject.KmSchematicDrawType.kLine)
                    {
                        ptEnd = ptStart + (ptEnd - ptStart) / dscale;
                    }

                    Point3d textNotePoint = GetPoint4MarkNote(ptStart, ptEnd);
                    pnt = textNotePoint;
                }
                else if (param.Param == 4 && Util.FGE(m_rSpecialMarkParam, 0.0))
                {
                    Point3d ptStart = GetStart();
                    Point3d ptEnd = GetEnd();
                    Point3d onSpline = new LineSeg3d(ptStart, ptEnd).EvalPoint(m_rSpecialMarkParam);
                    pnt = onSpline;
                }
                else if (param.Param == 5 && this.GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kProfile)
                {
                    //Профильная позиция: возвращаем середину onlytextnote.
                    //Так как грипсы соединения теперь работают как в BeforeCutGeom(т.е. могут сочетаться), здесь нужно найти середину всей области.
                    var vecs = GetCachedBeforeCutGeometry_dcs();
                    pnt = KmUtil.GetOrthoBounds(vecs, false).Center;
                }
                else if (param.Param == 6 && (pViewInst is KmJointInstance || pViewInst.IsProjectionView))
                {
                    if (GetPoint4NoteInJointOrProj_dcs(out pnt))
                    {
                        // если ok уже установ.
                    }
                    else
                    {
                        var beforeCutGeometry = GetCachedBeforeCutGeometry_dcs();
                        pnt = KmUtil.GetOrthoBounds(beforeCutGeometry, false).Center;
                    }

                }
                // >>> 2d exc projection
                else if (param.Param == 7)
                {
                    if (Is3d)
                    {
                        pnt = GetStart();
                    }
                    else
                    {
                        var bbox = KmUtil.GetOrthoBounds(this.BeforeCutGeometry, false);
                        this.GetECS(out Matrix3d m);
                        bbox = bbox.TransformBy(m);
                        pnt = bbox.Center - bbox.Direction1 / 2;
                        // Codes 7 and 8 are the start and end shifted by the mark-note offset
                        // vector. In 3d that vector is not added.
                        pnt += VecForLinearMarkNote();
                    }
                }
                else if (param.Param == 8)
                {
                    if (Is3d)
                    {
                        pnt = GetEnd();
                    }
                    else
                    {
                        var bbox = KmUtil.GetOrthoBounds(this.BeforeCutGeometry, false);
                        this.GetECS(out Matrix3d m);
                        bbox = bbox.TransformBy(m);
                        pnt = bbox.Center + bbox.Direction1 / 2;
                    }

                    var drawType = this.GetSchematicInstanceDrawType();
                    double dscale = this.DbEntity.DScale;
                    if (Util.FNE(dscale, 1.0) && !Is3d && pViewInst.IsSchematic && drawType == KmObject.KmSchematicDrawType.kLine)
                    {
                        Point3d ptStart = GetStart();
                        Point3d ptEnd = GetEnd();
                        pnt = ptStart + (ptEnd - ptStart) / dscale;
                    }

                    pnt += VecForLinearMarkNote();
                }
                // <<< 2d exc projection
                else
                    return hresult.e_Fail;


                // The caller's geometry becomes the start-end segment, or a single point when the
                // segment has zero length.
                if (null != geom)
                {
                    Point3d start, end;
                    start = GetStart();
                    end = GetEnd();
                    if (KmUtil.Equ(start, end))
                        geom.Set(start);
                    else
                        geom.Set(new LineSeg3d(start, end));
                }
            }
            else if (param.GSMarker != -1 || param.Data == 1000)
            {
                var pieces = GetCachedBeforeCutGeometry_dcs();
                hresult res = hresult.e_Fail;
                for (int i = 0; i < pieces.Count; i++)
                {
                    // The first piece whose GSMarker matches and that can evaluate the parameter
                    // gives the point. A copy of that piece becomes the geometry when one was
                    // passed in.
                    if (pieces[i].GSMarker == param.GSMarker && pieces[i].GetPointAtParam(param.Param, ref boundParamPoint))
                    {
                        pnt = boundParamPoint;
                        if (null != geom)
                        {
                            geom = (EntityGeometry)pieces[i].Clone();
                        }

                        res = hresult.s_Ok;
                        break;
                    }
                }

                return res;
            }
            else // !!! проекции
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }
    }
}
