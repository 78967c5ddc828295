/*
 * Places a KM object instance interactively and keeps its 2D cut outline in step with its
 * geometry. PlaceObject sets the in-placement flag and, for an insert, adds the entity to the
 * current document and prepares its project data through InitializeDataFromMetaObject; it then
 * calls __PlaceObject. __PlaceObject runs an input jig that calls OnPlace_1stPoint and then
 * OnPlace_2ndPoint on every mouse move for preview, and calls each once more with a null sender
 * after its point is accepted, which is when host-view and snap-parameter bindings are committed.
 * The remaining methods build the bounding and cutter polylines, apply 3D cuttings to the 2D
 * outline, clip 2D geometry, and color or mark the 3D body.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Win32;
using McObjectId = Pelvira.McObjectId;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using McEntity = Pelvira.DatabaseServices.McEntity;
using McObjectManager = Pelvira.DatabaseServices.McObjectManager;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Services;
using Pelvira.Symbols;
using McKM.Resources;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase
        , I3dQueryable
        , IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst
        , IKmObjectWithSolidBody
        , IMcParameterRedefinitions
       
    {
        /// <summary>
        /// Handles the first placement point. With a non-null sender it only previews; with a null
        /// sender it also switches the host view and binds snap parameters. Returns at the two
        /// Accept checks skip the final DbEntity.Update.
        /// </summary>
        private void OnPlace_1stPoint(object _em, InputEventArgs args)
        {
            // Any exception, including the one thrown when SetHostView fails, is swallowed here,
            // and the entity is still updated at the end.
            try
            {
                Point3d locPt;
                McGeomParam param;

                // The host group is the current project's working group for the KM project type,
                // and it is also used to snap the point.
                KmGroup hostGroup = KmProject.TryGetCurrent()
                    .GetWorkingGroup(true, KmProject.TryGetCurrent().CorrectProjType(KmProject.PrjType.KM));

                // поправили точку, прокинули под собачку
                KmUtil.OnPlace_processArg(args, out locPt, out param, Is3d, hostGroup);

                // The argument processing can reject the point; nothing else is then evaluated for
                // this move.
                if (!args.Accept)
                    return;

                /////// определяем уже задействованное видовое
                var curInstView = this.HostViewInst;

                // Stays null when the snap parameter already names a host view, so the grid/axis
                // check below falls back to the current view.
                KmViewInstance targetInstView = null;

                //////// определили по параметру видовое
                var idHVFromParam = KmUtil.GetAssocHostView(param.ID, curInstView.ID);

                ///////// не определили видовое - выбираем подходящее
                if (idHVFromParam.IsNull)
                {
                    // The candidate views are cached across mouse moves and only fetched when the
                    // cache is null or empty; __PlaceObject clears it when placement ends.
                    if (m__targetViewInstancesCandidates == null
                        || m__targetViewInstancesCandidates.Count == 0)
                        m__targetViewInstancesCandidates = hostGroup
                            .GetViewsInstancesByDoc(null, true, true);

                    // Picks or creates a working view instance at the raw cursor point, choosing
                    // among the cached candidates.
                    targetInstView = KmProj.GetOrCreateWorkingViewInstance
                    (
                        null, args.Point,
                        Is3d, true,
                        m__targetViewInstancesCandidates, KmProj.CorrectProjType(KmProject.PrjType.KM)
                    );

                    if (targetInstView != null)
                        idHVFromParam = targetInstView.ID;
                }

                ////// определяем объект, указанный в параметре
                McEntity placeAtObj = param.ID.GetObject() as McEntity;
                //////// избегаем вхождения компоунда в компоунд
                if (placeAtObj != null)
                {
                    var pBeam = placeAtObj as KmObjectInstance;
                    var pPlate = placeAtObj as KmPlateInstance;

                    // Snapping to another beam or plate is never rejected here; any other object
                    // is accepted only if it is a grid rectangle or an axis.
                    if (pBeam == null && pPlate == null)
                    {
                        var pGridRect = placeAtObj as McSpdsGridRect;
                        var pAxis = placeAtObj as McAxisEntity;
                        if (pGridRect == null && pAxis == null)
                        {
                            args.Accept = false;
                        }
                        else
                        {
                            // Prefers the view just chosen for the cursor and falls back to the
                            // instance's current host view.
                            var hostView = targetInstView;
                            if (hostView == null)
                                hostView = curInstView;

                            if (hostView != null)
                            {
                                // Grid rectangles and axes are accepted only in 3D, schematic or
                                // side-orientation views; in other views the point is rejected.
                                if (!hostView.Is3d && !hostView.IsSchematic && !hostView.IsSideOrientation)
                                    args.Accept = false;
                            }
                        }
                    }
                }

                if (!args.Accept)
                    return;

                /////// подсвечиваем видовое
                if (m__bInHostViewSelMode && !idHVFromParam.IsNull && curInstView.ID != idHVFromParam)
                {
                    // Resolves the candidate host view; a null result or a 2D/3D mismatch with
                    // this instance cancels the switch below.
                    var ixView = idHVFromParam.GetObject() as McEntity as KmViewInstance;

                    // The snap is dropped: the parameter is purged, the raw cursor point is used,
                    // and the host-view id is cleared so no view change follows.
                    if (ixView == null || ixView.Is3d != Is3d)
                    {
                        param.Purge();
                        locPt = args.Point;
                        idHVFromParam = McObjectId.Null;
                    }
                    else
                    {
                        // Moves the highlight from the current host view to the candidate and
                        // remembers the candidate in m__IdTempHostView.
                        if (curInstView != null)
                            curInstView.DbEntity.Highlight(false);

                        m__IdTempHostView = idHVFromParam;
                        ixView.DbEntity.Highlight(true);
                    }
                }

                // The host view is changed only on the committing call with a null sender, never
                // during mouse-move previews.
                if (_em == null && !idHVFromParam.IsNull && idHVFromParam != curInstView.ID)
                {
                    KmViewInstance viewHost = idHVFromParam.GetObject() as McEntity as KmViewInstance;

                    if (!SetHostView(viewHost, true))
                        throw new InvalidOperationException();

                    // A joint instance registers this object as an add-on and passes its object
                    // scale to it.
                    if (viewHost is KmJointInstance)
                    {
                        KmJointInstance obj = (KmJointInstance)viewHost;
                        obj.AppendAddonObject(this.ID);
                        this.DbEntity.Scale = obj.ObjectScale;
                    }
                }

                // Re-read because SetHostView above may have replaced the host view.
                curInstView = this.HostViewInst;

                //////// для схематичного видового очищаем параметр,
                //////// а точку берём указанную

                if (!param.IsNull)
                {
                    // In a schematic host view the snap parameter is discarded and the cursor
                    // point is used as given.
                    if (curInstView != null || !idHVFromParam.IsNull)
                    {
                        if (curInstView != null && curInstView.IsSchematic)
                        {
                            param.Purge();
                            locPt = args.Point;
                        }
                    }
                }

                // When binding the snap parameter succeeds, the start or axis comes from the
                // parameter and the point-based sketch below is skipped.
                bool bCreateSketch = true;

                if (!param.IsNull && _em == null)
                {
                    if (IsColumn)
                        bCreateSketch = !SetAxisParam(param);
                    else
                        bCreateSketch = !SetStartParam(param);
                }

                Point3d pByWs_1 = locPt;
                Point3d endPt;

                // Column case: the start is the raw cursor point shifted by the start level, and
                // the end lies m_geomLen further along the same direction.
                if (IsColumn)
                {
                    curInstView.DocToWorld( pByWs_1);
                    // The snapped point is replaced by the raw cursor point here.
                    pByWs_1 = args.Point;
                    var offset = KmObj.GetStartLevel();
                    // In 3D the column runs along the host view's normal converted from assembly
                    // to document coordinates. For a start level of 200 and a length of 3000 along
                    // +Z from z = 0, start is z = 200 and end is z = 3200.
                    if (Is3d)
                    {
                        var vdir = curInstView.AsmToDoc(curInstView.Normal_acs);
                        pByWs_1 +=  vdir  *offset;
                        endPt = pByWs_1 + vdir * m_geomLen;
                    }
                    else
                    {
                        // In a section view the start level is ignored, so the column starts at
                        // the cursor and rises along +Y.
                        if (m_viewSide == McParametricObject.ViewType.Section)
                            offset = 0;
                        pByWs_1 += Vector3d.YAxis * offset;
                        endPt = pByWs_1 + Vector3d.YAxis * m_geomLen;
                    }
                }
                else
                {
                    // Non-column case: end equals start unless a preset length exceeds the point
                    // tolerance. A preset of 6000 puts the end 6000 along the view's direction
                    // vector.
                    Vector3d vDir;
                    Vector3d vRD;
                    curInstView.GetViewDirs_dcs(out vDir, out vRD);

                    endPt = pByWs_1;
                    if (m__rPreSetedLength > KmUtil.Tol.EqualPoint)
                        endPt = pByWs_1 + m__rPreSetedLength * vDir;
                }

                if (bCreateSketch)
                {
                    if (Is3d)
                    {
                        // The 3D profile placement offset moves both points by the same vector, so
                        // the length is unchanged.
                        var offset = GetOffsetFor3dProfileInPlacement();
                        pByWs_1 += offset;
                        endPt += offset;
                    }

                    SetStartEnd(pByWs_1, endPt, true, true);
                    // The transform becomes a pure displacement to the start point.
                    m_tfm = Matrix3d.Displacement(pByWs_1.GetAsVector());

                }
            }
            catch
            {
            }

            DbEntity.Update();
        }
       

        /// <summary>
        /// Handles the second placement point, adjusting it for host view, snap parameter, fixed
        /// length, grid step or drawing scale before setting the end. Early returns skip the final
        /// DbEntity.Update.
        /// </summary>
        private void OnPlace_2ndPoint(object _em, InputEventArgs args)
        {
            Point3d locPt;
            McGeomParam param;

            try
            {
                // нормализация точки, прилипание
                KmUtil.OnPlace_processArg(args, out locPt, out param, Is3d, HostGroup);

                if (!args.Accept)
                    return;

                // A failed TryModify stops the move before any geometry is changed.
                if (!TryModify(true))
                    return;

                if (!param.IsNull)
                {
                    // A snap made in a view other than the current host view, or any snap in a
                    // schematic view, is replaced by the raw cursor point.
                    var idHV = KmUtil.GetAssocHostView(param.ID, McObjectId.Null);
                    var idCurHostView = HostViewInst.ID;

                    if (!idCurHostView.IsNull && idHV != idCurHostView)
                    {
                        param.Purge();
                        locPt = args.Point;
                    }
                    else
                    {
                        var ihv = HostViewInst;
                        if (ihv != null && ihv.IsSchematic)
                        {
                            param.Purge();
                            locPt = args.Point;
                        }
                    }
                }
                else if (Is3d && !IsColumn)
                {
                    // In 3D without a snap, the cursor is projected along the view normal onto the
                    // horizontal plane through the start, so the beam stays level with its start
                    // point.
                    var lineOnPoint = new Line3d(locPt, args.ViewPlane.Normal);

                    Plane3d zeroPlane = new Plane3d(GetStart(), Vector3d.ZAxis);
                    Point3d pOnLine = new Point3d();
                    if (zeroPlane.IntersectWith(lineOnPoint, out pOnLine))
                        locPt = pOnLine;
                }

                bool bCreateSketch = true;

                // Only the committing call binds the end to the snap parameter; success skips
                // setting the end from a point.
                if (!param.IsNull && _em == null)
                {
                    bCreateSketch = !SetEndParam(param);
                }
                
                double dScale = DbEntity.DScale;

                // задана фиксированная длина
                if (m__rPreSetedLength > KmUtil.Tol.EqualPoint)
                {
                    // Fixed length: only the cursor direction is kept. Start (0,0,0), cursor
                    // (3,4,0), preset 1000 gives end (600,800,0); a zero-length direction falls
                    // back to +Y.
                    Vector3d vdir = locPt - m_Start_dcs;
                    if (vdir.IsZeroLength(KmUtil.Tol))
                        vdir = Vector3d.YAxis;
                    else
                        vdir = vdir.GetNormal();

                    locPt = m_Start_dcs + vdir * m__rPreSetedLength;
                }
                else if (!args.Computed &&
                         McParamManager.GetBoolParam(KmUtil.IdGridEnabled))
                {
                    // задана привязка к сетке установки

                    double dGridStep = McParamManager.GetDoubleParam(KmUtil.IdGridStep);

                    // Grid snapping applies only to cursor input, not to computed input, and only
                    // when the grid is enabled.
                    Vector3d vDir = locPt - m_Start_dcs;

                    if (!vDir.IsZeroLength(KmUtil.Tol) && Util.FGT(dGridStep, 0.0))
                    {
                        // Steps are counted in scaled units and truncated. Distance 250, step 100,
                        // scale 1 gives 2 steps and an end 200 from the start; fewer than one step
                        // leaves the end where it was.
                        int nStep = (int)(vDir.Length / dGridStep / (1.0 / dScale));

                        if (nStep == 0)
                            return;

                        double dGridLongDist = dGridStep * nStep;
                        locPt = m_Start_dcs + vDir.GetNormal() * dGridLongDist;
                    }
                }
                else
                {
                    /// задана обычная автоматическая длина согласно экранному отношению
                    var vDir = locPt - m_Start_dcs;
                    // Free placement multiplies the cursor distance by the drawing scale: a
                    // distance of 10 at scale 100 gives an end 1000 from the start.
                    if (!vDir.IsZeroLength(KmUtil.Tol))
                    {
                        var vLen = vDir.Length * dScale;
                        locPt = m_Start_dcs + vDir.GetNormal() * vLen;
                    }
                }

                if (bCreateSketch)
                {
                    // An end more than 50000 units from the start is ignored, and the previous end
                    // is kept.
                    if (Util.FGT(locPt.DistanceTo(m_Start_dcs), 50000))
                    {
                        return;
                    }
                    SetEnd(locPt, true, true);
                }
            }
            catch
            {
            }

            DbEntity.Update();
        }
       
        /// <summary>
        /// Makes sure the instance has project data: host group, KM object, project-node insertion,
        /// host view and meta object. It returns false if the existing host group differs from the
        /// working view's group, or if creating the object or insertion fails.
        /// </summary>
        private bool InitializeDataFromMetaObject()
        {
            var locPt = Point3d.Origin;
            KmProject kmPrj = KmProject.GetCurrent();


            // A working view instance is found or created at the origin in 2D mode; its group is
            // used when the instance has none.
            KmViewInstance viewInst = kmPrj.GetOrCreateWorkingViewInstance(
                null, locPt, false, true, null, kmPrj.CorrectProjType(KmProject.PrjType.KM));


            KmGroup hostgroup = HostGroup;
            if (hostgroup == null)
            {
                hostgroup = viewInst.HostKmGroup;
            }
            else
            {
                if (hostgroup != viewInst.HostKmGroup)
                    return false;
            }

            KmObject kmObj = KmObj;
            if (kmObj == null)
            {
                // A new KM object is created in the host group only when the instance has none.
                kmObj = hostgroup.Project.CreateObjectInGroup(hostgroup, true, null);
            }

            if (null == kmObj)
                return false;

            // The entity is inserted into the object's project node only once; a later call finds
            // ProjectNode set.
            if (DbEntity.ProjectNode == null)
            {
                const string strType = "pri";

                McInsertionNode inode = kmObj.PrjNode
                    .CreateInsertion(DbEntity.Document, strType);

                if (inode == null)
                    return false;

                if (!inode.SetObject(DbEntity))
                    return false;
            }

            SetHostView(viewInst, false);

            // A missing meta object is created in the working group for this object type, filled
            // from this instance and bound to it.
            if (MetaObject == null)
            {
                var kmProj = KmProj;
                if (kmProj != null)
                {
                    var workGroup = kmProj.GetWorkingGroup(true, kmProj.CorrectProjType(KmProject.PrjType.KM));
                    if (workGroup != null)
                    {
                        var metaObj = kmProj.CreateMetaObject(workGroup, ObjTypeID);
                        if (metaObj != null)
                        {
                            metaObj.UpdateByTemplate(this, false);
                            KmGenericObjects.BindKmObjectInstance(metaObj, this, true);
                        }
                    }
                }
            }

            // Clears the standard item before reading stored settings from the registry.
            m_stdItem = null;
            ReadFromRegistry();
            // In 3D mode simple-2D mode is switched off and then set back, so the variable ends
            // with the value it had on entry.
            var vIsSimple2dMode = (bool)McNativeGate.GetSystemVariable(SystemVariable.kSimple2dMode);
            if (kmPrj.Is3dMode && vIsSimple2dMode)
                McNativeGate.SetSystemVariable(SystemVariable.kSimple2dMode, false);
            McNativeGate.SetSystemVariable(SystemVariable.kSimple2dMode, vIsSimple2dMode);
            return true;
        }


        /// <summary>
        /// Entry point for placement. The flag is raised for the whole call, and for an insert the
        /// entity is added to the current document before its data objects are created.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            m__bInPlaceObject = true;

            if (lInsertType == McEntity.PlaceFlags.kInsert)
            {
                if (DbEntity.DocumentID.IsNull)
                {
                    if (!DbEntity.AddToCurrentDocument())
                        return hresult.e_Abort;
                }

                // создать объекты данных, если их нет
                InitializeDataFromMetaObject();
            }

            var hr = __PlaceObject(lInsertType);
            m__bInPlaceObject = false;

            return hr;
        }

        /// <summary>
        /// Runs the interactive placement. It returns s_Ok when placed; a cancelled input or any
        /// exception lands in the catch, which erases the entity and returns e_Fail.
        /// </summary>
        public hresult __PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            try
            {
                if (KmProj == null)
                {
                    return hresult.e_Fail;
                }
                McObjectId docId = DbEntity.DocumentID;

                if (docId.IsNull)
                {
                    if (!DbEntity.AddToCurrentDocument())
                    {
                        return hresult.e_Fail;
                    }
                }

                m__bInPlaceObject = true;

                // Thrown below to leave the try block when point input is not completed normally.
                Exception ex = new Exception();
                // A schematic column starts without schematic end offsets.
                if (IsColumn && m_presentType == KmObject.KmPresentType.kSchematic)
                {
                    m_rSchematicOffsetStart = 0.0;
                    m_rSchematicOffsetEnd = 0.0;
                }

                /// Длина экземпляра уже могла сохраниться после переключения вида
                m__rPreSetedLength = GetLengthOfThisInstance(false);

                /// обработка экземпляра 3d - балки
                if (m_bCreateByPrimitive && Is3d)
                {
                    // A 3D profile built from a primitive skips point input, is made visible,
                    // marked placed, and saved to the registry.
                    if (!CreateProfileByPrimitive())
                        return hresult.e_Abort;

                    DbEntity.Visibility = 1.0;
                    McObjectManager.UpdateAll();

                    SetIsPlaced(true);
                    m__bInPlaceObject = false;
                    m__targetViewInstancesCandidates = null;

                    WriteToRegistry();

                    return hresult.s_Ok;
                }

                // For a repeated multiple insert of a non-column with no set length, any stored
                // length is dropped so the next object is drawn by the cursor.
                if (!IsColumn && KMCommands.IsInsertNextMultipleObject() && !m_IsLengthSet)
                {
                    m__rPreSetedLength = -1;
                    m_geomLen = 0.0;

                    UpdateStdItemsLength_ForGraphics();
                }

                InputJig inputJig = new InputJig();
                inputJig.For3d = Is3d;
                inputJig.AutoHighlight = false;
                inputJig.SnapOverrideMode = InputJig.OsnapOverrideMode.Override |
                                            InputJig.OsnapOverrideMode.Override;

                // Every view instance of the host group and the instance itself are excluded from
                // snapping.
                List<McObjectId> arrExcludesIds = new List<McObjectId>();
                foreach (KmViewInstance hostViewInstance in HostGroup.GetViewsInstancesByDoc(null, true, true))
                    arrExcludesIds.Add(hostViewInstance.ID);

                arrExcludesIds.Add(ID);
                inputJig.ExcludeObjects(arrExcludesIds);

                inputJig.MouseMove = OnPlace_1stPoint;

                InputJig.PropertyInpector.SetSource(this);
                InputJig.PropertyInpector.UpdateProperties();

                /////// выделили видовое - чтобы по нему можно было рисовать
                if (HostViewInst != null)
                    HostViewInst.DbEntity.Highlight(true);

                /////// форсируем видимость
                if (Util.FLT(DbEntity.Visibility, 1.0))
                    DbEntity.Visibility = 1.0;

                // Enables host-view switching and highlighting in OnPlace_1stPoint while the first
                // point is requested.
                m__bInHostViewSelMode = true;

                string strHeadLine = IsColumn
                    ? Strings.SpecColumnInsPoint
                    : Strings.Spec1stObjPt;

                InputResult res;
                if (Is3d)
                    res = GetFirstPointFor3dProfile(inputJig, strHeadLine);
                else
                {
                    res = inputJig.GetPoint(strHeadLine);
                }

                m__bInHostViewSelMode = false;
                m__IdTempHostView = McObjectId.Null;

                if (HostViewInst != null)
                    HostViewInst.DbEntity.Highlight(false);

                // Any result other than Normal, such as a cancel, goes to the catch and the entity
                // is erased.
                if (res.Result != InputResult.ResultCode.Normal)
                {
                    throw ex;
                }

                // The committing call with a null sender applies the host view and snap bindings
                // for the accepted point.
                OnPlace_1stPoint(null, res);
                m_offsetInPlacement = Vector3d.Identity;
                // Despite its name, this flag decides whether a second point is requested:
                // non-columns need one and columns do not, except that in a schematic view a
                // column drawn as a line needs one and a non-column drawn as a profile does not.
                var needPlaceFirstPoint = !IsColumn;

                var viewInstance = HostViewInst;
                if (viewInstance != null && viewInstance.IsSchematic)
                {
                    if (!needPlaceFirstPoint && GetSchematicInstanceDrawType() ==
                        KmObject.KmSchematicDrawType.kLine)
                        needPlaceFirstPoint = true;
                    else if (needPlaceFirstPoint && GetSchematicInstanceDrawType() ==
                             KmObject.KmSchematicDrawType.kProfile)
                        needPlaceFirstPoint = false;
                }

                // Placement into a joint registers this object with the joint and takes the
                // joint's object scale.
                KmJointInstance jointInst = viewInstance as KmJointInstance;
                if (jointInst != null)
                {
                    jointInst.AppendAddonObject(this.ID);
                    DbEntity.Scale = jointInst.ObjectScale;
                }


                if (needPlaceFirstPoint)
                {
                    inputJig.MouseMove = OnPlace_2ndPoint;

                    // The second point is requested with the first point as the base point.
                    res = inputJig.GetPoint(Strings.Spec2ndObjPt, res.Point);
                    if (res.Result != InputResult.ResultCode.Normal)
                    {
                        throw ex;
                    }

                    OnPlace_2ndPoint(null, res);
                    UpdateStdItemsLength_ForDimType(true);
                }

                SetIsPlaced(true);
                RebuildMarkNote();

                // For 3D the X direction and transform are taken from the entity coordinate system
                // after both points are set.
                if (Is3d)
                {
                    // установка Ecs3d
                    GetECS(out var eyeActive);
                    m_VecX_dcs = Vector3d.XAxis.TransformBy(eyeActive);

                    m_tfm = GetEcs3d();
                }

                m__bInPlaceObject = false;

                // Columns outside section views get one more modify pass.
                if (IsColumn && m_viewSide != McParametricObject.ViewType.Section) TryModify(true);

                m__targetViewInstancesCandidates = null;
                UpdateCutterPolyline();
                WriteToRegistry();
                // A bent-profile section gets a fixed assigned-standard parameter.
                if (m_sectionType == KmObject.KmCompositeSectionType.k1BentProfile)
                    this.DbEntity.Params.SetParam(KmUtil.IdAssignedStandard, "ГОСТ 14918-2020");
                MetaObject.UpdateByTemplate(this, true);
                return hresult.s_Ok;
            }
            catch
            {
            }

            // Failure path: flags and preset length are reset and the unplaced entity is erased.
            m__bInPlaceObject = false;
            m__rPreSetedLength = -1;

            DbEntity.Erase();
            return hresult.e_Fail;
        }


        /// <summary>
        /// Returns the axis-aligned bounding rectangle of the 2D geometry as a closed polyline, or
        /// an empty polyline when there is no geometry. The vertices go from pnts[0] plus both
        /// spans to pnts[0] plus the Y span, then pnts[0], then pnts[0] plus the X span, so
        /// segments 0 and 2 are the edges parallel to X.
        /// </summary>
        private Polyline3d GetBoundingPolyline()
        {
            KmDrawInstData drawInstData;
            var entityGeometries = MakeInstance2DGeometry(
                m_presentType, m_viewSide, m_sectionType
                , false, out drawInstData, null, null);
            if (entityGeometries == null)
                return new Polyline3d();
            var bb = KmUtil.GetOrthoBounds(entityGeometries, false);
            var pnts = bb.GetMinMaxPoints();
            Vector3d vec2x = new Vector3d(pnts[1].X - pnts[0].X, 0, 0);
            Vector3d vec2y = new Vector3d(0, pnts[1].Y - pnts[0].Y, 0);
            var proverka = pnts[0];	
            var locPntp0 = pnts[0] + vec2x;
            var locPntp2 = locPntp0 + vec2y;
            
            var locPntp3 = pnts[0] + vec2y;
            Polyline3d polyline = new Polyline3d();
            polyline.Vertices.Reset();
            polyline.Vertices.AddVertex(locPntp2);
            polyline.Vertices.AddVertex(locPntp3);
            polyline.Vertices.AddVertex(proverka);
            polyline.Vertices.AddVertex(locPntp0);
            polyline.SetClosed(true);
            return polyline;
        }

        /// <summary>
        /// Transfers one 3D plane cutting to the 2D outline by moving two corners of m_cutterPoly
        /// onto where the cut plane crosses the bounding box's long edges. m_cutterPoly must
        /// already hold four points.
        /// </summary>
        private void Create2dCutFrom3d(Km3dCuttingByPlane cutByPlane)
        {
            if (cutByPlane == null || cutByPlane.IsEmpty)
                return;
            if (m_viewSide == McParametricObject.ViewType.Section)
                return;
            KmDrawInstData drawInstData;
            var bbox = KmUtil.GetOrthoBounds(
                MakeInstance2DGeometry(
                    m_presentType, m_viewSide, m_sectionType
                    , false, out drawInstData, null, null), false);
            // Cut values are divided by the drawing scale to get drawing units.
            double dbCoef = 1.0 / DbEntity.DScale;
            var CutFromEnd = cutByPlane.CutFromEnd;
            var pBeg = !CutFromEnd ? bbox.BasePoint : bbox.BasePoint + bbox.Direction1;
            var pEnd = CutFromEnd ? (bbox.BasePoint + bbox.Direction1) + bbox.Direction2 :
                bbox.BasePoint + bbox.Direction2;
            // The helper contour is extended 100 scaled units down along Z so it spans a plane,
            // not a line.
            var pBeg2Z = pEnd - Vector3d.ZAxis * 100 * dbCoef;
            var pEnd2Z = pBeg - Vector3d.ZAxis * 100 * dbCoef;

            Polyline3d pl = new Polyline3d();
            pl.Vertices.AddVertex(pBeg);
            pl.Vertices.AddVertex(pEnd);
            pl.Vertices.AddVertex(pBeg2Z);
            pl.Vertices.AddVertex(pEnd2Z);
            pl.SetClosed(true);

            double rotAngle = cutByPlane.RotationAngleInRadians;
            
            // The cut angle is corrected for the view side: Top adds π/2, Back π, Left 3π/2.
            if (m_viewSide == McParametricObject.ViewType.Top)
                rotAngle += (Math.PI / 2);
            else if (m_viewSide == McParametricObject.ViewType.Back) rotAngle += Math.PI;
            else if (m_viewSide == McParametricObject.ViewType.Left) rotAngle += (2 * Math.PI) - (Math.PI / 2);

            // The angle is brought into about (−π, π]: for example 0.3 rad in the Left view gives
            // about 5.01, which exceeds π and becomes about −1.27.
            if (Util.FGT(rotAngle, (2 * Math.PI), KmUtil.dTol))
                rotAngle -= (2 * Math.PI);

            if (Util.FGT(rotAngle, Math.PI, KmUtil.dTol))
                rotAngle = -Math.PI + (rotAngle - Math.PI);
            
            var mat = Matrix3d.Rotation(-rotAngle, Vector3d.XAxis,
                pl.OrthoBoundBlock().Center);
            pl = pl.TransformBy(mat) as Polyline3d;
            // The contour is shifted along X by offset plus cut depth, using separate depths for
            // its two sides; cuts from the end shift the other way.
            var vecTo1 = Vector3d.XAxis * (cutByPlane.Offset * dbCoef + cutByPlane.DepthOfCut1 * dbCoef);
            var vecTo2 = Vector3d.XAxis *
                         (cutByPlane.Offset * dbCoef + cutByPlane.DepthOfCut2 * dbCoef);
            if (CutFromEnd)
            {
                vecTo1 = -vecTo1;
                vecTo2 = -vecTo2;
            }

            pl.Points[0] = pl.Points[0] + vecTo1;
            pl.Points[1] = pl.Points[1] + vecTo2;
            pl.Points[2] = pl.Points[2] + vecTo2;
            pl.Points[3] = pl.Points[3] + vecTo1;

            Plane3d planeCut = new Plane3d(pl.OrthoBoundBlock().Center, pl.Points[1] - pl.Points[0],
                pl.Points[2] - pl.Points[1]);

            LineSeg3d line1 = new LineSeg3d(bbox.BasePoint + bbox.Direction1 + bbox.Direction2,
                bbox.BasePoint + bbox.Direction2);
            LineSeg3d line2 = new LineSeg3d(bbox.BasePoint, bbox.BasePoint + bbox.Direction1);

            Point3d pnt1 = new Point3d(), pnt2 = new Point3d();
            // A cut from the start moves corners 1 and 2; a cut from the end moves corners 0 and
            // 3.
            var ind0 = !CutFromEnd ? 1 : 0;
            var ind2 = CutFromEnd ? 3 : 2;

            // If the plane does not cross an edge within tolerance, that corner keeps its previous
            // position.
            if (planeCut.IntersectWith(line1, out pnt1, KmUtil.Tol))
                m_cutterPoly.Points[ind0] = pnt1;

            if (planeCut.IntersectWith(line2, out pnt2, KmUtil.Tol))
                m_cutterPoly.Points[ind2] = pnt2;
        }


        /// <summary>
        /// Keeps the 2D cutter contour in step with the current geometry. It does nothing for 3D,
        /// schematic, section or exact-projection instances, or during grip stretching.
        /// </summary>
        private void UpdateCutterPolyline()
        {
            if (Is3d)
            {
                return;
            }
            
            if (m_presentType == KmObject.KmPresentType.kSchematic)
                return;
            
            if (m_viewSide == McParametricObject.ViewType.Section)
                return;

            if (Is2dExactProjection)
                return;

            if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.GripStretch)
                return;

            if (m_cutterPoly.Segments.Count > 0)
            {
                // An existing contour keeps its cut positions along the length: corners 0 and 1
                // are snapped to bounding segment 0, corners 2 and 3 to segment 2, fitting the new
                // cross height.
                var pl = m_cutterPoly.Clone() as Polyline3d;
                var pBounding = GetBoundingPolyline();
                if (pBounding.Points.Count < 4)
                    return;

                var line1 = pBounding.Segments[0];
                var line2 = pBounding.Segments[2];
                Point3d ut0 = pl.Points[0];
                Point3d ut1 = pl.Points[1];
                Point3d ut2 = pl.Points[2];
                Point3d ut3 = pl.Points[3];
                ut0 = line1.ClosestPointTo(ut0, KmUtil.Tol);
                ut1 = line1.ClosestPointTo(ut1, KmUtil.Tol);
                ut2 = line2.ClosestPointTo(ut2, KmUtil.Tol);
                ut3 = line2.ClosestPointTo(ut3, KmUtil.Tol);
                
                m_cutterPoly.Vertices.Reset();
                m_cutterPoly.Vertices.AddVertex(ut0);
                m_cutterPoly.Vertices.AddVertex(ut1);
                m_cutterPoly.Vertices.AddVertex(ut2);
                m_cutterPoly.Vertices.AddVertex(ut3);
                m_cutterPoly.SetClosed(true);

                // In a simple-projection host view the contour is rebuilt from the bounding
                // rectangle and every 3D cutting is reapplied.
                if (HostViewInst.ViewType == KmView.KmViewType.k2dSimpleProj)
                {
                    m_cutterPoly = GetBoundingPolyline();
                    if (m_3dCuttingService != null)
                    {
                        foreach (var cutting in CuttingService.Cuttings)
                            Create2dCutFrom3d(cutting as Km3dCuttingByPlane);
                    }
                }
            }
            else
                m_cutterPoly = GetBoundingPolyline();
        }

        /// <summary>
        ///     обновляет 2d порез экземпляра по порезам 3d
        /// </summary>
        internal void UpdateCuttingOf2dClone()
        {
            if (m_presentType == KmObject.KmPresentType.kSchematic)
                return;
            
            if (m_viewSide == McParametricObject.ViewType.Section)
                return;

            if (Is2dExactProjection)
                return;
            if (m_3dCuttingService != null)
            {
                // Modify mode is entered before the contour is rebuilt from the bounding rectangle
                // and the 3D cuttings.
                TryModify();
                m_cutterPoly = GetBoundingPolyline();
                foreach (var cutting in CuttingService.Cuttings)
                    Create2dCutFrom3d(cutting as Km3dCuttingByPlane);
            }
        }

        /// <summary>
        /// обрезает двухмерное представление по контуру отсечения
        /// </summary>
        /// <param name="arrGeoms"></param>
        /// <returns></returns>
        internal List<EntityGeometry> GetCutGeom(List<EntityGeometry> arrGeoms = null)
        {
            // Uses the supplied geometry or builds the 2D geometry, then clips it with
            // m_cutterPoly. If there is no geometry or cutting fails, the uncut list, possibly
            // null, is returned.
            List<EntityGeometry> res = null;
            if (arrGeoms == null)
            {
                KmDrawInstData entgdraw;
                 res = MakeInstance2DGeometry(
                    m_presentType, m_viewSide, m_sectionType
                    , true, out entgdraw, null, null);
            }
            else
            {
                res = arrGeoms;
            }

            var cutter = new McCutter();
            bool bCut = res != null;
            if (bCut)
                bCut = cutter.Cut(res, m_cutterPoly) == hresult.s_Ok;

            return bCut ? new List<EntityGeometry>(cutter.GetInnerGeometry()) : res;
        }

        /// <summary>
        /// Fills the list with the standard item's simple 2D section, left empty when there is no
        /// item, and optionally moves it into the entity coordinate system. It always returns true.
        /// </summary>
        private bool _getSimple2dSection(out List<EntityGeometry> sectionGeom, bool bAlsoTransformIt)
        {
            sectionGeom = new List<EntityGeometry>();
            if (m_stdItem != null)
            {
                var simpleSection = m_stdItem.Get2dSimpleSection(true);
                sectionGeom.AddRange(simpleSection);
            }

            if (bAlsoTransformIt)
            {
                Matrix3d ecs = GetEcs3d();
                foreach (EntityGeometry geom in sectionGeom)
                    geom.TransformBy(ecs);
            }

            return true;
        }

        /// <summary>
        /// Применяет цвета граней и рёбер к 3D телу экземпляра
        /// </summary>
        /// <param name="sb">3D тело</param>
        /// <returns></returns>
        public bool ApplyColorsTo3dSolidBody(SolidBody sb)
        {
            if (!Is3d || sb == null)
                return false;

            // Faces and edges are colored by object unless the host group defines colors for this
            // object type.
            var colorFaces = Colors.ByObject;
            var colorEdges = Colors.ByObject;

            var kmProj = KmProj;
            var group = HostGroup;
            if (kmProj != null && group != null)
            {
                group.GetFacesEdgesColorFor3dObjects(ObjTypeID,
                    out colorFaces, out colorEdges);
            }

            sb.FacesColor = colorFaces;
            sb.EdgesColor = colorEdges;

            return true;
        }

        /// <summary>
        /// Draws nothing into the builder; it only applies face and edge colors to the current
        /// solid body.
        /// </summary>
        private void _Draw3D(GeometryBuilder dc)
        {
            ApplyColorsTo3dSolidBody(GetSolidBody());
        }

        /// <summary>
        ///     Рисует квадрат уровня
        /// </summary>
        private void DrawBaseLevelSquare(GeometryBuilder dc)
        {
            // Nothing is drawn when there is no base-level point.
            if (!PointBaseLevel(out var locPntBL_dcs))
                return;

            dc.DrawGeometry(GetBaseLvlSquare(locPntBL_dcs));
        }

        /// <summary>
        ///     Строит квадрат уровня
        /// </summary>
        private EntityGeometry GetBaseLvlSquare(Point3d pntBL_dcs)
        {
            // The point is converted from document to entity coordinates with the inverse of the
            // entity matrix.
            GetECS(out var mat); // dcsToEcs
            var locPntBL_ecs = pntBL_dcs.TransformBy(mat.Inverse());
            var dPixelSz = KmUtil.getPixelSizeAtPoint(McObjectId.Null, locPntBL_ecs);
            // Half-side is five screen pixels at that point, so the square stays about ten pixels
            // wide at any zoom; a pixel size of 0.2 gives a 2 by 2 square.
            var locVecX = Vector3d.YAxis * (dPixelSz * 5);
            var locVecY = Vector3d.ZAxis.CrossProduct(locVecX);

            Polyline3d pline1 = new Polyline3d();
            
            pline1.Vertices.AddVertex(locPntBL_ecs - locVecX - locVecY);
            pline1.Vertices.AddVertex(locPntBL_ecs + locVecX - locVecY);
            pline1.Vertices.AddVertex(locPntBL_ecs + locVecX + locVecY);
            pline1.Vertices.AddVertex(locPntBL_ecs - locVecX + locVecY);
            pline1.SetClosed(true);

            // The square is filled with a solid hatch colored black.
            Hatch hatch = new Hatch(new List<Polyline3d>() { pline1 }, "SOLID"
                , 0, 0, false, HatchStyle.Normal, PatternType.UserDefined, 1);
            EntityGeometry pnt1Geom = hatch;
            pnt1Geom.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            return pnt1Geom;
        }
    }
}
