/*
 * Connects a bar object to the host's entity callbacks: rebuild, scale, copy and add events,
 * transfer between documents, mapping between points and parameters, erasure of dependent objects,
 * interactive editing, property matching and the dynamic property list. Several handlers do not
 * recompute anything inline. They set GeometryChanged in m_StateFlags and register the ID with
 * KmMain so that dependent objects are updated later. OnGetParamAtPoint and OnGetPointAtParam must
 * agree on one encoding per projection: Data = 1 with an arc parameter for Section, GSMarker with
 * a curve parameter for other non-Side projections, and a fraction of polyline length for Side.
 * m__strID holds an ID string that is refreshed after Duplicated, ConvertedFrom and Transfered, so
 * KmMain receives the previous string together with the current ID.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;
using McKM.UI.ViewModels;
using McKM.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using static Pelvira.DatabaseServices.InputResult;
using static Pelvira.DatabaseServices.McEntity;

namespace McKM
{
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region Коды возврата

        /// <summary>
        /// These codes are returned in place of 0 by OnEventEx and OnEdit. unchecked keeps the
        /// negative constants from being rejected at compile time if hresult's underlying type is
        /// unsigned.
        /// </summary>
        private static readonly hresult HResultAbort = unchecked((hresult)(-2147467260));
        private static readonly hresult HResultAccessDenied = unchecked((hresult)(-2147024891));
        /// <summary>
        /// OnEdit returns this value when the user cancels or the data is invalid. Callers can
        /// therefore tell it apart from 0 (accepted) and from the access-denied result.
        /// </summary>
        private static readonly hresult HResultFalse = (hresult)1;

        #endregion

        #region Методы

        /// <summary>
        /// Applies tfm to the linked mark note only when the bar has moved completely off its
        /// previous footprint. boxBefore is the bounding box taken before the transform.
        /// </summary>
        private void TryTransformMarkNote(BoundBlock boxBefore, Matrix3d tfm)
        {
            if (ID.IsNull || DbEntity.DocumentID.IsNull)
                return;
            if ((m_markNoteId.IsNull) || (boxBefore == null))
                return;
            var hostView = HostViewInst;
            if (hostView == null)
                return;

            // Objects already taking part in a group operation are left to that operation, so the
            // note is not also moved here.
            if (McObjectManager.IsInGroupOperation(m_markNoteId) || McObjectManager.IsInGroupOperation(hostView.ID))
                return;

            var boxAfter = DbEntity.BoundingBox.GetOrthogonal();
            // Example: the old box spans X 0..10 and the bar moves 5 along X, so the new box spans
            // 5..15. The boxes overlap and the method returns. A move of 20 gives 20..30, which is
            // disjoint, so the note is transformed.
            if (!boxBefore.IsDisjoint_XOY(boxAfter, 0.0001))
                return;

            if (m_markNoteId.GetObjectOfType<McNotePosition>() is { } notePosition)
                notePosition.DbEntity.Transform(tfm);
        }

        public override hresult OnEvent(Events ev, object param)
        {
            // Events for an object without an ID are rejected before any state is touched.
            if (ID.IsNull)
                return hresult.e_Fail;

            switch (ev)
            {
                // Rebuild only marks the geometry as changed and queues the dependent-object
                // update. Returning 0 means the base handler does not run.
                case Events.Rebuild:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    KmMain.RegObjectToUpdateAllDependedObjects(ID); //регистрируем объект для обновления привязанных объектов
                    return 0;
                case Events.ScaleChanged:
                    {
                        m_StateFlags |= RfStateFlags.GeometryChanged;
                        KmMain.RegObjectToUpdateAllDependedObjects(ID);
                        // On a scale change the linked mark note also receives the bar's new
                        // scale, so both stay at the same scale.
                        McNotePosition note = m_markNoteId.GetObjectOfType<McNotePosition>();
                        if (null != note)
                            note.DbEntity.Scale = DbEntity.Scale;
                    }
                    return 0;
                // A duplicated or converted object has a new ID. Refreshing m__strID makes later
                // Transfered handling start from this object's own ID string.
                case Events.Duplicated:
                case Events.ConvertedFrom:
                    m__strID = ID.ToString();
                    return 0;
                case Events.AfterAdd:
                    // Only an object not yet placed in the project tree tries to attach to the
                    // nearest view of the current project. The host view ID is cleared first. If
                    // there is no project or no view is found, the event falls through to the base
                    // handler.
                    if (DbEntity.ProjectNode == null)
                    {
                        KmProject curProject = KmProject.TryGetCurrent();
                        if (null != curProject)
                        {
                            m_IdHostView = McObjectId.Null;
                            if (TrySetNearestView(curProject, null))
                                return 0;
                        }
                    }
                    break;
            }
            return base.OnEvent(ev, param);
        }

        public override hresult OnEventEx(EventsEx ev, object param1, object param2)
        {
            switch (ev)
            {
                case EventsEx.Transfered:
                    // At this point m__strID still holds the ID string from before the transfer.
                    // On a project mismatch the object is queued for erasure and HResultAbort is
                    // returned, so no further transfer handling runs.
                    if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))  // копирование в другой проект при копировании в спецификацию
                    {
                        KmMain.RegObjectToEnsureErasing(ID);
                        return HResultAbort;
                    }
                    // The transfer is handled here only while a command is running or when the
                    // object's document is the active sheet. Otherwise the base handler runs.
                    if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.None
                        || McDocumentsManager.GetActiveSheet() == DbEntity.Document)
                    {
                        // An object with no project node counts as a copy. An object that has a
                        // node but no stored host view ID is looked up through HostViewInst. It
                        // also counts as a copy if no view is found or the view lives in another
                        // document. Example: the view is in document A while the bar is now in B,
                        // so isCopied is true.
                        bool isCopied = DbEntity.ProjectNode == null;
                        KmViewInstance hostView = null;
                        if (!isCopied && m_IdHostView.IsNull)
                        {
                            hostView = HostViewInst;
                            isCopied = hostView == null || hostView.DbEntity.DocumentID != DbEntity.DocumentID;
                        }

                        if (isCopied)
                        {
                            if (DbEntity.ProjectNode != null)
                            {
                                McInsertionNode _parent = DbEntity.ProjectNode.Parent;
                                if (_parent != null)
                                    _parent.Erase(false); // это пришло из спецификации, в которую аннулировали ввод объектов, такие объекты надо удалить
                                else
                                    DbEntity.ProjectNode.Erase(false); // такие объекты можно найти в Менеджере проекта
                            }
                            // A copy loses its host view and is registered with an identity matrix
                            // under the old ID string and the new ID.
                            m_IdHostView = McObjectId.Null;
                            var mx = Matrix3d.Identity;
                            KmMain.RegCopiedObject(m__strID, ID, ref mx); // регистрируется на создание!
                        }
                        else
                        {
                            // In the non-copy branch with no stored host view ID, hostView is
                            // never null. isCopied can only be false in that case when the lookup
                            // above found a view in the same document.
                            if (!m_IdHostView.IsNull)
                            {
                                if (TryModify())
                                    m_StateFlags |= RfStateFlags.GeometryChanged;
                            }
                            else
                                hostView.Redraw(false);
                            KmMain.RegCutObject(m__strID, ID); // регистрируется на обновление!
                        }
                        // m__strID is updated only after KmMain has been given the old string, so
                        // registration can match the object to its source.
                        m__strID = ID.ToString();
                        return 0; //код возврата 0 - отменяет выполнение стандартного метода
                    }
                    break;
            }
            return base.OnEventEx(ev, param1, param2);
        }

        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            // Param defaults to 0 and Data is left unset. Callers therefore get a usable result
            // even when no geometry matches.
            McGeomParam param = new McGeomParam();
            param.ID = base.ID;     //Для инициализации m_objId        
            param.Param = 0.0;

            // The world point is converted into the bar's local system, because all shape geometry
            // below is local.
            GetInversedECS(out Matrix3d reverseECS);
            Point3d point = pnt.TransformBy(reverseECS);

            // In Section view the choice is between the section centre and the circle of radius
            // m_rRadius. Example: with radius 10, a point 3 from the centre is 7 from the circle,
            // so the centre is kept and Data stays unset. A point 8 from the centre is 2 from the
            // circle, which is less than 8, so Data = 1 and the arc parameter is stored.
            if (m_projection == RfProjectionView.Section)
            {
                Point3d center = GetSectionCenterWithTrimmedOffsetLocal();

                CircArc3d circArc3d = new CircArc3d(center, Vector3d.ZAxis, m_rRadius);
                Point3dOnCurve uGetClosestPointTo = circArc3d.GetClosestPointTo(point, KmUtil.Tol);

                double distToCenter = center.DistanceTo(point);
                if (Pelvira.Util.FLT(uGetClosestPointTo.Pnt3d.DistanceTo(point), distToCenter)) // object section point or circle arc point?
                {
                    param.Data = 1;                       
                    param.Param = uGetClosestPointTo.Parameter;
                }

                return param;
            }
            else if (m_projection != RfProjectionView.Side)
            {
                List<EntityGeometry> entityGeoms = GetProjectionViewGeometry();
                if (entityGeoms.Count == 0)
                    return param;
                // The nearest geometry wins. FLT is a strict comparison, so on equal distances the
                // earlier index is kept.
                var dMin = double.MaxValue;
                var iMin = -1;
                for (int i = 0; i < entityGeoms.Count; ++i)
                {
                    var d = entityGeoms[i].DistanceTo(point);
                    if (Pelvira.Util.FLT(d, dMin))
                    {
                        dMin = d;
                        iMin = i;
                    }
                }
                if (iMin > -1)
                {
                    var eg = entityGeoms[iMin];
                    var pt = eg.GetClosestPointTo(point);
                    if (eg.GetParamAtPoint(pt, out var prm))
                    {
                        param.Param = prm;
                        // GSMarker is stored alongside the curve parameter because
                        // OnGetPointAtParam finds the same piece of geometry by this marker.
                        param.GSMarker = entityGeoms[iMin].GSMarker;
                    }
                }
                return param;
            }

            // In Side view the parameter is the distance along the result polyline divided by its
            // length. A point off the polyline is first pulled onto it. Example: a length of 200
            // and a distance of 50 give 0.25.
            Tolerance tol = KmUtil.Tol;
            Polyline3d? polyInRes = GetResultShapeLocalPolyline();
            if (polyInRes != null && polyInRes.Segments.Count > 0)
            {
                if (!polyInRes.IsOn(point, tol))
                    point = polyInRes.ClosestPointTo(point, KmUtil.Tol);
                if (polyInRes.GetDistAtPoint(point, out var dist, tol))
                    param.Param = dist / polyInRes.Length;
            }
            return param;
        }

        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry? geom)
        {
            // A parameter that belongs to another object, or a null parameter, is rejected.
            if (param == null || param.ID != ID)
                return hresult.e_Fail;

            GetECS(out Matrix3d transform);

            if (m_projection == RfProjectionView.Section)
            {
                Point3d point = GetSectionCenterWithTrimmedOffsetLocal();

                // This mirrors OnGetParamAtPoint: Data == 1 evaluates on the circle, and any other
                // value returns the section centre.
                if (param.Data == 1)
                {
                    CircArc3d circArc3d = new CircArc3d(point, Vector3d.ZAxis, m_rRadius);
                    point = circArc3d.EvalPoint(param.Param);
                }

                pnt = point.TransformBy(transform);

                return 0;
            }
            else if (m_projection != RfProjectionView.Side)
            {
                var entityGeoms = GetProjectionViewGeometry();
                if (entityGeoms.Count == 0)
                    return hresult.e_Fail;

                Point3d pt = default;
                foreach (var eg in entityGeoms)
                {
                    // The first geometry with a matching marker that can evaluate the parameter is
                    // used. geom is replaced by a clone only when the caller passed a non-null
                    // value in.
                    if (eg.GSMarker == param.GSMarker && eg.GetPointAtParam(param.Param, ref pt))
                    {
                        pnt = pt.TransformBy(transform);
                        if (null != geom)
                            geom = (EntityGeometry)eg.Clone();
                        return 0;
                    }
                }
                pnt = m_plBaseShape.Points.FirstPoint.TransformBy(transform); // во всякой непонятной ситуации "стаскиваем" точку к базовой точке
                return 0;
            }

            Tolerance tol = KmUtil.Tol;
            Polyline3d? polyInRes = GetResultShapeLocalPolyline();
            if (polyInRes == null)
                return hresult.e_Fail;

            Point3d pointAtDist = default;
            // The stored fraction is scaled back by the current length. Example: 0.25 × 200 gives
            // a point 50 along the polyline.
            if (!polyInRes.GetPointAtDist(param.Param * polyInRes.Length, ref pointAtDist, tol))
                return hresult.e_Fail;
            pnt = pointAtDist.TransformBy(transform);

            // When the host is a joint, the point is replaced by the nearest point on the cut
            // polylines. The call fails if there are none. The strict < keeps the first polyline
            // on a tie.
            if (HostViewInst is KmJointInstance jointInstance)
            {
                List<Polyline3d> cutPolylines = GetCutPolylinesInJointIns();
                if (cutPolylines.Count == 0)
                    return hresult.e_Fail;

                var dMin = double.MaxValue;
                var ptDone = Point3d.Origin;
                foreach (var polyline in cutPolylines)
                {
                    var pt = polyline.ClosestPointTo(pnt);
                    var d = pt.DistanceTo(pnt);
                    if (d < dMin)
                    {
                        dMin = d;
                        ptDone = pt;
                    }
                }
                pnt = ptDone;
                return 0;
            }

            return 0;
        }

        public override void OnErase()
        {
            if (!IsProjectOk)
                return;

            // The meta object is registered with KmMain before any dependent objects are removed.
            RfMetaBar metaBar = RfMetaObj;  // сохраняем состояние перед удалением, потом отвяжем спецификацию

            KmMain.RegErasedRfMetaObject(metaBar);

            // During block operations only that registration happens. The host view, dimensions
            // and mark note are left untouched.
            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.BlockOp) != 0)
                return;

            var hostView = HostViewInst;
            if (null != hostView)
            {
                hostView.Redraw(false);
                hostView.KmV?.RemoveKmObjectById(ID, hostView);
            }

            if (metaBar != null)
            {
                McObjNode objNode = DbEntity.ProjectNode;
                // If this bar's node is the one that supplies the meta object's length, the length
                // is overridden from that node and the link is cleared. The meta object then no
                // longer points at a node being erased.
                if (objNode != null && metaBar.LengthObjectId == objNode.ID)
                {
                    metaBar.TrySetOverridedLength(objNode);
                    metaBar.SetLengthObjectID(McObjectId.Null);
                }
            }

            // Dimensions and the mark note are erased unless they are in a group operation. The
            // list and the note ID are then cleared, so a repeated OnErase finds nothing left to
            // erase.
            foreach (var dimId in m_listDimensionsIds)
            {
                if (!dimId.IsNull && !McObjectManager.IsInGroupOperation(dimId))
                    McObjectManager.Erase(dimId);
            }
            m_listDimensionsIds.Clear();

            if (!m_markNoteId.IsNull && !McObjectManager.IsInGroupOperation(m_markNoteId))
                McObjectManager.Erase(m_markNoteId);
            m_markNoteId = McObjectId.Null;
        }

        public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
        {
            // Editing is refused while an external editor is active or the licence check fails.
            if (McNativeGate.IsExternalEditorActive())
                return HResultAccessDenied;

            if (!KmMain.IsRfLicensed(true))
                return HResultAccessDenied;

            // The whole edit runs inside an undo point. The main dialog path rolls back rejected
            // input with Undo.
            using (var undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                var dataIsValid = false;

                // The bend-radius dialog is offered only outside the initial edit, and only when
                // the picked point lies on an arc of the bent shape.
                if (!m__bInInitialEdit)
                {
                    if (IsEditKnotPoint(pnt, out var knot))
                    {
                        var vm = new RfBar_BendRadius_DialogViewModel((uint)knot.Idx) { BendValue = knot.GetActualStrBendRadius() };

                        var dlg = new RfBar_BendRadius_Dialog(McContext.MainWindow().Handle, vm);
                        dataIsValid = false;
                        var dialogResult = dlg.ShowDialog();
                        // ShowDialog returns a nullable bool. A null result leaves the data
                        // invalid, and closing with Escape overrides even a true result.
                        if (dialogResult is bool dialogAccepted)
                        {
                            dataIsValid = dialogAccepted;
                            if (dlg.IsClosedOnEscape)
                                dataIsValid = false;
                        }

                        if (dataIsValid)
                            knot.SetUserBend(vm.BendValue);

                        return dataIsValid ? 0 : HResultFalse;
                    }
                }

                var vmBarEdit = new RfBar_EditDialogViewModel(instance: this, isInitial: m__bInInitialEdit);

                var wndBarEdit = new RfBarf_EditDialog(McContext.MainWindow().Handle, vmBarEdit);

                // A jig is created if none exists and is disposed and cleared after the loop, so
                // each edit works with a fresh one. The closed and escape flags are reset before
                // the modeless window is shown.
                m_jig ??= new InputJig();
                wndBarEdit.Closed += EditDialog_Closed;
                InputJig.PropertyInpector.SetSource(this);
                InputJig.PropertyInpector.UpdateProperties();
                m_IsEditDialogClosed = false;
                m_IsEditDlgClosedByEscape = false;
                m_IsCycleInsertion = false;
                m_IsMultipleInsertion = false;
                wndBarEdit.Show();

                InputResult result;
                // Point input repeats until the result is Command, Normal or Cancel. Any other
                // result code keeps the dialog active.
                do
                {
                    result = m_jig.GetPoint();
                } while (result.Result != ResultCode.Command && (result.Result != ResultCode.Normal && result.Result != ResultCode.Cancel));

                // Example: Cancel without pressing Enter counts as Escape. Pressing Enter counts
                // as accepted even if the input result was Cancel.
                m_IsEditDlgClosedByEscape = !wndBarEdit.IsClosedOnEnter && result.Result != InputResult.ResultCode.Normal;

                if (!m_IsEditDialogClosed)
                    wndBarEdit.Close();

                // The handler is detached before the jig is released, so later closes of this
                // window do not reach this object.
                wndBarEdit.Closed -= EditDialog_Closed;
                m_jig.Dispose();
                m_jig = null;

                dataIsValid = vmBarEdit.DataIsValid && !m_IsEditDlgClosedByEscape;

                if (dataIsValid)
                {
                    vmBarEdit.AddSelectedStdItemToHistory();

                    if (dataIsValid)
                        DbEntity.Color = RfUtil.GetPMColorParamOrDefault(30021, Colors.ByObject);
                }

                // The loop and multiple insertion choices are stored even when the edit was
                // rejected.
                m_IsCycleInsertion = vmBarEdit.IsLoopInsert;
                m_IsMultipleInsertion = vmBarEdit.MultipleInsert;

                if (!dataIsValid)
                    undoPoint.Undo();

                return dataIsValid ? 0 : HResultFalse;
            }
        }

        private bool IsEditKnotPoint(Point3d pnt, out RfBarInstance.Knot knot)
        {
            // The check requires at least three base points. The nearest segment of the bent local
            // polyline must be an arc, and the knot index is read from the vertex data at that
            // segment's index.
            knot = null!;

            if (m_plBaseShape.Points.Count < 3)
                return false;

            GetInversedECS(out var matrixInverse);

            var localPolyline = GetBendedResultShapePolyline(KmUtil.Tol);

            if (localPolyline == null)
                return false;

            var point = pnt.TransformBy(matrixInverse);

            var segIndex = localPolyline.Segments.GetNearestSegment(point, KmUtil.Tol);

            if (segIndex >= 0 && segIndex < localPolyline.Segments.Count)
            {
                var arc = localPolyline.Segments[segIndex] as CircArc3d;
                if (arc == null)
                    return false;

                var uptr = localPolyline.Vertices.GetVertexData((uint)segIndex);
                // Zero vertex data is treated as "no knot". If the conversion fails, idx stays -1
                // and the result depends on what GetKnot returns for it.
                if (uptr == UIntPtr.Zero)
                    return false;

                int idx = -1;
                try
                {
                    idx = (int)uptr;
                }
                catch
                {
                }

                knot = GetKnot(idx!);
                return knot != null;
            }

            return false;
        }

        public override bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
        {
            // A bar matched to itself succeeds without changes. Matching requires the ObjectType
            // flag and a successful TryModify.
            if (EntFrom == null)
                return false;

            if (!(EntFrom is RfBarInstance barInstFrom))
                return false;
            if (barInstFrom == this)
                return true;
            if (!IsProjectOk)
                return false;
            if (!TryModify())
                return false;
            if ((matchPropFlags & MatchPropEnum.ObjectType) == 0)
                return false;

            var metaFrom = barInstFrom.RfMetaObj;
            if (metaFrom == null)
                return false;

            var standardFrom = barInstFrom.Standard;
            var classFrom = barInstFrom.StandardClass;
            var diameterFrom = barInstFrom.Diameter;
            // Standard, class, diameter and node bend are set directly. These names, together with
            // position, length, type, specification length, calculation mode and synchronised
            // geometry, are skipped in the generic copy loop below.
            SetStandard(standardFrom);
            SetStandardClass(classFrom);
            SetDiameterByGost(diameterFrom);
            SetNodeBendMode(barInstFrom.NodeBend);

            var propertiesFrom = barInstFrom.GetProperties(out _);
            foreach (var prop in propertiesFrom)
            {
                if (prop.IsReadOnly)
                    continue;
                if (prop.Name == "prtpos" || prop.Name == "barStandard" || prop.Name == "barDiameter" || prop.Name == "barClass"
                    || prop.Name == "rfBarStrLength" || prop.Name == "rfObjType" || prop.Name == "rfSpecLng" || prop.Name == "rfCalcMode" || prop.Name == "rfUseSyncGeom")
                    continue;

                var p = GetProperty(prop.Name);
                p?.SetValue(prop.GetValue()!);
            }
            // The length is copied explicitly after the loop. The use-in-specification setting is
            // read before the meta object binds this bar's node and is written back after the
            // binding.
            SetLength(barInstFrom.Length);
            var useInSpec = barInstFrom.GetUseInSpecification();

            if (!metaFrom.BindObject(DbEntity.ProjectNode, false))
                return false;

            SetUseInSpecification(useInSpec);

            return true;
        }

        #endregion

        #region IMcDynamicProperties

        // Возвращает коллекцию динамических свойств
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // exclusive is always set to true. The hatch property is added only when the view type
            // is Hatch, and null entries are removed before the list is returned.
            exclusive = true;
            var prop = new List<McDynamicProperty>();

            prop.Add(GetProperty("Designation")); // Устанавливаем пользовательское обозначение неименованного объекта 
            prop.Add(GetProperty("barStandard")); // Устанавливаем ГОСТ
            prop.Add(GetProperty("barClass")); // Устанавливаем Класс арматуры
            prop.Add(GetProperty("barDiameter")); // Диаметр арматуры по госту и классу
            prop.Add(GetProperty("rfProtLayer")); // Задаём величину защитного слоя
            prop.Add(GetProperty("rfProtLayerFromC")); // Защитный слой от бетона
            prop.Add(GetProperty("rfStrBendRadius")); // Радиус внутренней изогнутости (узла) арматуры стержня  
            prop.Add(GetProperty("rfCalcMass")); // Масса арматуры стержня (вычисляемое, кг.) 
            prop.Add(GetProperty("rfBarStrLength")); // Длина арматуры стержня (онлайн работа)
            prop.Add(GetProperty("rfSpecLng")); // Длина спецификационная (видимая длина при учете нахлестов и загибов, проекций) меняем только для метообъекта
            prop.Add(GetProperty("SectionArea"));
            prop.Add(GetProperty("SectionAreaTotal"));
            prop.Add(GetProperty("CutMode")); // Режим сращивания // Только для пространства модели и листа
            prop.Add(GetProperty("Projection")); // Отображение (видимость) отдельных сегментов
            prop.Add(GetProperty("View"));
            if (m_viewType == RfBarInstance.ViewType.Hatch)
                prop.Add(GetProperty("HatchProp")); // свойства штриховки (шаг, сдвиг, угол)
            prop.Add(GetProperty("ShowProtectiveLayer")); // Отображать защитный слой  
            prop.Add(GetProperty("prtpos"));
            prop.Add(GetProperty("rfMarkType"));
            prop.Add(GetProperty("rfObjType")); // Вид позиции

            prop.Add(GetProperty("rfUseInSpec"));
            prop.Add(GetProperty("rfAnkLeftOver"));
            prop.Add(GetProperty("rfAnkRightOver"));
            prop.Add(GetProperty("rfAnkLeftBA"));
            prop.Add(GetProperty("rfAnkRightBA"));
            prop.Add(GetProperty("rfAnkLeftLng")); // Длина нахлеста анкеровки слева
            prop.Add(GetProperty("rfAnkRightLng")); // Длина нахлеста анкеровки справа
            prop.Add(GetProperty("rfAnkLeftRad")); // Радимус внутренней кривизны анкеровки слева
            prop.Add(GetProperty("rfAnkRightRad")); // Радиус внутренней кривизны анкеровки справа
            prop.Add(GetProperty("rfCalcMode"));
            prop.RemoveAll(x => (x == null)); // Может не быть ни одного свойства

            return prop;
        }

        // Возвращает определенное свойство по имени
        public McDynamicProperty GetProperty(string name)
        {
            // Listeners are attached only when both the property and the listener set exist. The
            // result can still be null despite the null-forgiving operator.
            var result = _GetProperty(name);
            if (result != null && m__listeners != null)
                result.SetPropertiesListeners(m__listeners);
            return result!;
        }

        #endregion
    }
}
