/*
 * Handles interactive editing, contour changes, erase cleanup, point–parameter mapping, transforms
 * and grips for a plate instance. OnEdit shows a modeless dialog while a jig loop keeps the
 * command waiting, all inside one undo point that is rolled back unless the edit ends valid and
 * not escaped. ModifyContour builds a new contour on the plate's work plane and joins it to, or
 * cuts it from, the stored loops. OnGetParamAtPoint and OnGetPointAtParam share one parameter
 * encoding: Data 0 with Param 1.0 is the mark note point, Param 2.0 is the joint note point, and
 * Data from m__iContourStartTag upward indexes MakePlateGeometry. GetECS supplies the
 * local-to-world matrix that the geometry, transform and grip methods all rely on.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Services;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Mc3D;
using Pelvira.CustomObjectBase;
using Pelvira.Symbols;
using Pelvira.AplicationServices;
using McKM.UI.ViewModels;
using McKM.UI.Views;
using System.Xml.Linq;
using System.Linq;
using System.Windows;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using System.Windows.Controls;
using Microsoft.Win32;

namespace McKM
{

    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Checks run in this order: an external editor being active, the license, a node whose
        /// project cannot be resolved, and database reachability. Only then does the dialog open.
        /// The result is s_Ok only when the view model data is valid and the dialog was not
        /// escaped; otherwise the undo point reverts everything changed during the dialog.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_AccessDenied;
            if (!KmMain.IsKmLicensed(true))
                return hresult.e_AccessDenied;
            var proj = DbEntity.ProjectNode;
            // A null project node is allowed through; only a node that is present but cannot be
            // resolved to a KM project fails.
            if (proj != null && KmProject.ProjectFromNode(proj) == null)
                return hresult.e_Fail;

            bool bCanDialogOpen = true;
            // A positive StdPartUID ties the plate to a standard-part record, which is checked by
            // UID and m_sName; otherwise only the profiles folder has to be reachable.
            long stdpUid = StdPartUID;
            if (stdpUid > 0)
                bCanDialogOpen = KmUtil.CheckObjInDB(stdpUid, m_sName, null, true);
            else
                bCanDialogOpen = KmUtil.CheckFolderInDB("DB\\Profiles\\", true);
            if (!bCanDialogOpen)
            {
                // The abort is flagged as an escape-style close even though the dialog never
                // opened, so code reading the flag sees a cancelled edit.
                m__IsEditDlgClosedByEscape = true;
                return hresult.e_Abort;
            }

            // The note types are captured before editing so that, after a successful edit of an
            // existing plate, the mark note is rebuilt only if either value changed.
            KmObject.KmMarkNoteType kmMarkNoteType0 = this.MarkNoteType;
            KmObject.KmMarkContentType kmMarkContentType0 = this.MarkContentType;

            // Every change made through the dialog happens after Start, so the single Undo at the
            // end reverts them as one unit.
            using (McUndoPoint mcUndoPoint = new McUndoPoint())
            {
                mcUndoPoint.Start();

                // When active model state - inserted object or edited with option "Save as new" checked.
                KmMetaPlate metaplate_pristine = null;
                // The current metaplate is kept as the pristine reference only during initial
                // edit; if the dialog later switches the plate to another metaplate, this pristine
                // one is deleted.
                if (m__bInInitialEdit)
                    metaplate_pristine = MetaPlate;
                PlateEditDialog_ViewModel vm = new PlateEditDialog_ViewModel(this, metaplate_pristine, m__bInInitialEdit);

                using (var pwin = new PlateEditDialog(McContext.MainWindow().Handle, vm))
                {
                    var jigEdl = new InputJig();
                    // Runs when the dialog window closes on its own: it records the close and
                    // terminates the jig so the GetPoint loop can finish.
                    EventHandler whenDisposed = (o, eventArgs) =>
                    {
                        m__IsEditDialogClosed = true;
                        
                        if (jigEdl != null)
                            jigEdl.Terminate();
                    };
                    pwin.Closed += whenDisposed;
                                        
                    InputJig.PropertyInpector.SetSource(this);
                    InputJig.PropertyInpector.UpdateProperties();

                    // The edit-state flags are reset before showing; the Closed handler and the
                    // code after the loop set them from this edit's outcome.
                    m__IsEditDialogClosed = false;
                    m__IsEditDlgClosedByEscape = false;
                    m__IsCycleInsertion = false;
                    m__IsMultipleInsertion = false;

                    // Show is modeless, so control returns here at once and the jig loop below
                    // holds the command until input ends.
                    pwin.Show();

                    InputResult jigres;
                    // Results other than Enter or Cancel, such as a picked point, are discarded
                    // and input is requested again.
                    do
                    {
                        jigres = jigEdl.GetPoint();
                    }
                    while (jigres.Result != InputResult.ResultCode.Enter &&
                           jigres.Result != InputResult.ResultCode.Cancel &&
                           jigres.Result != InputResult.ResultCode.Cancel);
                    // Example: the dialog was not closed on Enter and the jig returned Enter gives
                    // escaped = true; a dialog closed on Enter, or a jig result of Cancel, gives
                    // false.
                    m__IsEditDlgClosedByEscape = !pwin.IsClosedOnEnter && jigres.Result != InputResult.ResultCode.Cancel;
                    // The dialog is closed here only if the handler has not already seen it close.
                    // The handler is then detached so later Closed events cannot touch these
                    // fields.
                    if (!m__IsEditDialogClosed)
                        pwin.Close();
                    pwin.Closed -= whenDisposed;

                    jigEdl.Dispose();
                    // Nulling the captured variable makes the handler's null check skip Terminate
                    // on the already disposed jig.
                    jigEdl = null;

                    bool ok = vm.DataIsValid && !m__IsEditDlgClosedByEscape;

                    // MetaPlate is read again because the dialog may have assigned a different
                    // metaplate.
                    var metaplate = MetaPlate;
                    if (metaplate != null)
                    {
                        if (m__bInInitialEdit && metaplate_pristine != null &&
                            metaplate.ID != metaplate_pristine.ID)
                        {
                            metaplate_pristine.Delete();
                        }
                        
                        if (ok)
                            metaplate.UpdateByTemplate(this, true);
                    }
                    if (ok)
                    {
                        vm.AddSelectedStdItemToHistory();

                        if (!m__bInInitialEdit)
                        {
                            KmObject.KmMarkNoteType kmMarkNoteType = this.MarkNoteType;
                            KmObject.KmMarkContentType kmMarkContentType = this.MarkContentType;
                            if (kmMarkNoteType != kmMarkNoteType0 || kmMarkContentType != kmMarkContentType0)
                            {
                                RebuildMarkNote();
                            }
                        }
                        // These insertion flags were reset to false before the dialog, so a failed
                        // edit leaves them false.
                        m__IsCycleInsertion = vm.IsLoopInsert;
                        m__IsMultipleInsertion = vm.MultipleInsert;

                        if (ok)
                        {
                            // In 3D, TryModify(false) runs only when the integer parameter is
                            // positive (default 0). In 2D, the entity color is taken from a color
                            // parameter, falling back to ByObject.
                            if (Is3d)
                            {
                                if (RfUtil.GetPMInt32ParamOrDefault(33211, 0) > 0)
                                    TryModify(false);
                            }
                            else
                                DbEntity.Color = RfUtil.GetPMColorParamOrDefault(33005, Pelvira.Constants.Colors.ByObject);
                        }
                    }
                    if (!ok)
                    {
                        mcUndoPoint.Undo();
                    }
                    return ok ? hresult.s_Ok : hresult.e_Abort;
                }
            }
        }

        /// <summary>
        /// Модифицирует контур плиты
        /// </summary>
        public hresult ModifyContour(KmContourOperationType operation, bool bCycle)
        {
            // Curved plates are rejected. The loop repeats while bCycle is true and ends when the
            // builder yields no contour, the external loop is empty, join/cut gives nothing, or
            // TryModify fails; all of these breaks still return s_Ok.
            if (m_contourType == KmPlate.ContourType.Curved)
                return hresult.e_Abort;

            do
            {
                // The last used build method is stored under "plateobj"; a missing or non-int
                // value falls back to Clean.
                ContourBuildMethod def_Method = ContourBuildMethod.Clean;
                object bldr_Method = KmUtil.RegGetValue("plateobj", "ContourBuilderLastMethod");
                if (bldr_Method is int)
                    def_Method = (ContourBuildMethod)bldr_Method;

                //вычисляем доступные методы построения
                List<ContourBuildMethod> enabledModes;
                List<string> disabledModes;
                GetContourBuildModes(out enabledModes, out disabledModes);

                //создаем построитель контура
                var bcontourBilder = new McContourBuilder();

                ContourBuildFlag cbFlags = ContourBuildFlag.Default;
                if (Is3d)
                    cbFlags |= ContourBuildFlag.Default;
                bcontourBilder.InitFlags(cbFlags);

                bcontourBilder.SetEnabledBuildModes(enabledModes, disabledModes);

                Matrix3d mtx_ecs;
                this.GetECS(out mtx_ecs);

                Plane3d pln;
                // The work plane is the plane of the external contour, mapped to world by the ECS;
                // in 3D it is shifted along its normal by m_rThickness onto the opposite face.
                m_polyExternalContour_xy.IsPlanar(out pln); // Let it be XY:Z
                pln =(Plane3d) pln.TransformBy(mtx_ecs);
                if (Is3d)
                    pln = (Plane3d)pln.TransformBy(Matrix3d.Displacement(pln.Normal*m_rThickness));

                //плоскость построения
                bcontourBilder.WorkPlane = pln;

                //задаем метод построения
                ContourBuildMethod build_meth = def_Method;
                LocationLoops ll_outcont = bcontourBilder.BuildContour(build_meth);
                // The method the builder actually used is saved, so the next call starts from it.
                build_meth = bcontourBilder.GetLastMethod();
                KmUtil.RegPutValue("plateobj", "ContourBuilderLastMethod", (int)build_meth);

                if (null == ll_outcont)
                    break;

                Polyline3d pl_external = ll_outcont.External;
                if (null == pl_external || pl_external.Points.Count == 0)
                    break;
                
                // The built contour is in world coordinates. Applying the inverse ECS and
                // subtracting the align offset puts it in the same local frame as Loops_xy.
                Matrix3d iECS = mtx_ecs.Inverse();
                pl_external.TransformBy(iECS);

                var orgTranslation = GetAlignOffset();
                if (!orgTranslation.IsZeroLength())
                {
                    pl_external.TransformBy(Matrix3d.Displacement(-orgTranslation));
                }

                // The cutter takes a list of loop sets; only the plate's current loops are passed.
                List<LocationLoops> barrel = new List<LocationLoops>();
                barrel.Add(Loops_xy);

                // Join or cut the new contour
                //------------------
                Vector3d cwNormal = Vector3d.ZAxis;
                // The winding of the current external loop about Z is recorded so the result can
                // be reversed to match it.
                var r_cw = barrel[0].External.IsClockWise(ref cwNormal);
                var cutter = new McHoledAreaCutter();
                IEnumerable< LocationLoops > new_loops = null;
                if (operation == KmContourOperationType.kJoin)
                    new_loops = cutter.Join(barrel, pl_external);
                else if (operation == KmContourOperationType.kCut)
                    new_loops = cutter.Cut(barrel, pl_external);
                // Because of short-circuit evaluation, TryModify(true) opens the object for write
                // only when join/cut produced a result.
                if (new_loops == null || new_loops.Count() == 0 || !TryModify(true))
                    break;
                // Only the first resulting loop set is kept.
                var nloial = new_loops.First();
                var n_cw = nloial.External.IsClockWise(ref cwNormal);
                if (n_cw != r_cw)
                    nloial.External.ReverseParam();

                // Correction of origin
                if (!orgTranslation.IsZeroLength())
                {
                    // Adds back the align offset subtracted earlier, to the external loop and to
                    // each internal loop.
                    var displ = Matrix3d.Displacement(orgTranslation);
                    nloial.External.TransformBy(displ);
                    foreach (var contour in nloial.Internal)
                    {
                        contour.TransformBy(displ);
                    }
                }
                Loops_xy = nloial;
                DbEntity.Update();
            }
            while (bCycle);

            return hresult.s_Ok;
        }

        /// <summary>
        /// The erased instance is registered even during undo. Resetting the metaplate area,
        /// removing the plate from the host view and erasing the mark note are skipped when the
        /// command mode includes Undo.
        /// </summary>
        public override void OnErase()
        {
            if (!IsProjectOk)
                return;

            KmMain.RegErasedKmObjInst(this);

            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo) != 0)
                return;
            
            var metaplate = MetaPlate;
            if (metaplate != null)
            {
                metaplate.ResetArea();
            }

            var hostView = HostViewInst;
            if (null != hostView)
            {
                hostView.Redraw(false);
                KmView v = hostView.KmV;
                if (v != null)
                    v.RemoveKmObjectById(this.ID, hostView);
            }
            if (!m_MarkNoteID.IsNull)
            {
                // The note entity is erased only when it is not in a group operation, but the
                // stored ID is cleared in both cases.
                if (!McObjectManager.IsInGroupOperation(m_MarkNoteID))
                {
                    var en = m_MarkNoteID.GetObject() as McEntity;
                    if (en != null)
                        en.DbEntity.Erase();
                }
                m_MarkNoteID = McObjectId.Null;
            }
        }

        /// <summary>
        /// 3D plates return an empty parameter. Otherwise matches are tried in this order: the mark
        /// note point, then the first polyline geometry containing the point, then a joint-hosted
        /// fallback with Param 2.0. Example: a point on geometry index 2 gives Data =
        /// m__iContourStartTag + 2 and GSMarker 2. With no match and no joint host, gp.ID stays
        /// null.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            if (Is3d)
                return new McGeomParam();
            Matrix3d matr;
            GetECS(out matr);
            Matrix3d imatr = matr.Inverse();
            // Matching is done in ECS, because MakePlateGeometry returns geometry in that frame
            // and the note point is brought into it as well.
            Point3d ecs_pnt = pnt.TransformBy(imatr);

            McGeomParam gp = new McGeomParam();
            Point3d np = this.GetMarkNotePoint_dcs().TransformBy(imatr);
            if (KmUtil.Equ(ecs_pnt, np))
            {
                gp.ID = this.ID;
                gp.Param = 1.0;
                gp.Data = 0;
                gp.GSMarker = -1;
            }
            if (gp.ID.IsNull)
            {
                List<EntityGeometry> geometries = MakePlateGeometry(true, true);
                for (int i = 0; i < geometries.Count; i++)
                {
                    double p;
                    if (geometries[i].GeometryType == EntityGeomType.kPolyline 
                        && geometries[i].GetParamAtPoint(ecs_pnt, out p))
                    {
                        gp.ID = ID;
                        gp.Param = p;
                        gp.Data = i + m__iContourStartTag;
                        gp.GSMarker = i;
                        break;
                    }
                }
            }

            if (gp.ID.IsNull && HostViewInst is KmJointInstance)
            {
                gp.ID = this.ID;
                gp.Param = 2.0;
                gp.Data = 0;
                gp.GSMarker = -1;
            }
            return gp;
        }

        
        /// <summary>
        /// Decodes the parameters produced by OnGetParamAtPoint back into a world point. When geom
        /// is non-null it is filled with either the note point or the single contour segment under
        /// the parameter.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            if (Is3d)
                return hresult.e_NotImplemented;

            if (param.ID != this.ID)
                return hresult.e_InvalidArg;

            Matrix3d ecs3d_to_wcs;
            GetECS(out ecs3d_to_wcs);

            List<EntityGeometry> geometries = MakePlateGeometry(true, true);

            Point3d npnt = GetMarkNotePoint_dcs();

            // The joint case is checked first; if no joint note point can be computed, the mark
            // note point is used instead.
            if (param.Data == 0 && param.Param == 2.0 && HostViewInst is KmJointInstance)
            {
                if (!GetPoint4NoteInJointIns_dcs(out pnt))
                    pnt = npnt;
                if (null != geom)
                    geom.Set(pnt);
            }
            else if (param.Data == 0 && param.Param == 1.0 && param.GSMarker == -1)
            {
                pnt = npnt;
                if (null != geom)
                    geom.Set(pnt);
            }
            else if (param.Data >= m__iContourStartTag && param.Data < geometries.Count + m__iContourStartTag)
            {
                // Example: Data = m__iContourStartTag + 1 selects geometries[1]; Param is the
                // parameter along that polyline.
                int ind = (int)param.Data - m__iContourStartTag;
                if (ind < 0 || ind >= geometries.Count)
                    return hresult.e_Fail;

                if (geometries[ind].GeometryType != EntityGeomType.kPolyline)
                    return hresult.e_Fail;

                Point3d p1 = default;
                if (!geometries[ind].GetPointAtParam(param.Param, ref p1))
                    return hresult.e_Fail;
                pnt = p1.TransformBy(ecs3d_to_wcs);

                if (null != geom)
                {
                    Polyline3d pl = geometries[ind].Polyline;
                    int[] indSeg = null;
                    pl.Segments.GlobalToLocalParam(new double[] { param.Param }, out indSeg);
                    if (indSeg != null && indSeg.Length > 0)
                    {
                        int ind1 = indSeg[0];
                        Curve3d seg = pl.Segments[ind1];
                        if (null != seg)
                        {
                            // The segment is cloned so that the world transform is applied to the
                            // copy, not to the polyline's own segment.
                            geom = new EntityGeometry(seg.Clone() as Curve3d);
                            geom.TransformBy(ecs3d_to_wcs);
                        }
                    }
                }
            }
            else
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Always returns true. In 2D, m_tfm is pre-multiplied by a scaling of 1/DScale about its
        /// own origin; for example, DScale 2 halves all ECS distances measured from that origin.
        /// </summary>
        private bool _GetTfm(out Matrix3d tfm)
        {
            tfm = this.m_tfm;

            // Учет масштабирования
            if (!Is3d)
            {
                Point3d origin = default;
                Vector3d vectorX = default, vectorY = default, vectorZ = default;
                this.m_tfm.GetCoordinateSystem(ref origin, ref vectorX, ref vectorY, ref vectorZ);
                var scaleT = Matrix3d.Scaling(1 / DbEntity.DScale, origin);
                tfm = tfm.PreMultiplyBy(scaleT);
            }
            return true;
        }

        public override bool GetECS(out Matrix3d tfm)
        {
            return _GetTfm(out tfm);
        }

        /// <summary>
        /// An identity matrix changes nothing. A matrix that is not uniformly scaled and orthogonal
        /// is replaced by identity and not applied. Exceptions are swallowed, and whatever matrix
        /// is left is then reported for copied objects.
        /// </summary>
        public override void OnTransform(Matrix3d tfm_arg)
        {
            if (!IsProjectOk)
                return;
            Matrix3d m_rTransform = tfm_arg;
            try
            {
                if (!m_rTransform.IsIdentity(KmUtil.Tol))
                {
                    if (!m_rTransform.IsUniscaledOrtho(KmUtil.Tol))
                        m_rTransform = Matrix3d.Identity;
                    else
                    {
                        // The object is opened for write before the 3D extension and m_tfm are
                        // changed.
                        TryModify((uint)McDbObject.ObjChangesType.Geom); //откроем обьект для записи
                        m_3dImpl.Extension3d?.OnTransform(m_rTransform);
                        this.m_tfm = this.m_tfm.PreMultiplyBy(m_rTransform);

                        var hostView = HostViewInst;

                        // Transform the mark note if exist.
                        if (!ID.IsNull && hostView != null && !McObjectManager.IsInGroupOperation(hostView.ID) &&
                            this.MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote &&
                            !m_MarkNoteID.IsNull && !McObjectManager.IsInGroupOperation(m_MarkNoteID))
                        {
                            var markNote = m_MarkNoteID.GetObjectOfType<McDbEntity>();
                            if (markNote != null)
                            {
                                markNote.Transform(m_rTransform);
                            }
                        }
                    }
                }
            }
            catch
            { }
            KmMain.ReportNewTfmForCopiedObject(this.ID, ref m_rTransform);
        }

        public override EntityGeometry GetAsPrimitive()
        {
            // The world-space primitive is a copy of the external contour moved by the ECS; if the
            // clone is not a Polyline3d, null is returned.
            Polyline3d pl = m_polyExternalContour_xy.Clone() as Polyline3d;
            if (null != pl)
            {
                Matrix3d tfm;
                GetECS(out tfm);
                pl.TransformBy(tfm);
                return pl;
            }
            return null;
        }

        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            return false;
        }
        
        public override List<Point3d> OnGetGripPoints()
        {
            // Only 2D custom or curved plates expose grips: the contour's grip points mapped to
            // world. Other plates return null, and a failed grip query returns an empty list.
            if (Is3d)
                return null;

            List<Point3d> pts = null;
            if (m_contourType == KmPlate.ContourType.Custom || m_contourType == KmPlate.ContourType.Curved)
            {
                Matrix3d ecs;
                GetECS(out ecs);
                pts = new List<Point3d>();
                List<Point3d> pts_xy;
                if (m_polyExternalContour_xy.Points.GetGripPoints(out pts_xy) && null != pts_xy)
                {
                    for (int i = 0; i < pts_xy.Count; i++)
                    {
                        pts.Add(pts_xy[i].TransformBy(ecs));
                    }
                }
            }

            return pts;
        }

        public override void OnMoveGripPoints(List<int> indices, Vector3d offset, bool bStretch)
        {
            // Non-stretch moves and 3D plates are ignored.
            if (!bStretch) return; 

            if (Is3d)
                return;

            if (m_contourType == KmPlate.ContourType.Custom || m_contourType == KmPlate.ContourType.Curved)
            {
                if (!TryModify(true))
                    return;
                Matrix3d ecs;
                GetECS(out ecs);

                // The grips are moved on a world-space copy and then mapped back, so the world
                // offset applies correctly whatever the ECS scale or rotation. The stored contour
                // is replaced only after the move succeeds.
                var polyExternalContour_xy = (Polyline3d)m_polyExternalContour_xy.Clone();
                polyExternalContour_xy.TransformBy(ecs);
                polyExternalContour_xy.Points.MoveGripPointsAt(indices.ToArray(), offset, bStretch);
                polyExternalContour_xy.TransformBy(ecs.Inverse());

                m_polyExternalContour_xy = polyExternalContour_xy;
                CalcSizes();
                DbEntity.Update();
            }

            // Any plate in the database that gets this far updates all its instances, including
            // plates whose contour type was not edited above.
            if (!ID.IsNull)
                UpdateAllInstances();
        }

        /// <summary>
        /// A line gives its direction. An arc gives the first vector of an order-1 evaluation at
        /// its end parameter. Any other curve gives Vector3d.Identity.
        /// </summary>
        private Vector3d GetVectorSegments(Curve3d seg)
        {
            Vector3d dir = Vector3d.Identity;

            if (seg is LineSeg3d)
            {
                dir = ((seg as LineSeg3d).Direction);
            }
            else if (seg is CircArc3d)
            {
                CircArc3d arc = seg as CircArc3d;
                double pr = seg.ParamOf(arc.EndPoint, KmUtil.Tol);
                List<Vector3d> listVect = default;
                seg.EvalPoint(pr, 1, ref listVect);
                dir = listVect[0];
            }
            return dir;
        }

        /// <summary>
        /// Adds an origin grip at the world center of the first curved geometry's bounding block.
        /// For Top/Bottom views it adds contour or end grips; for other views it adds a triangular
        /// direction grip. Returns false for non-curved plates.
        /// </summary>
        private bool GetGripForCurvedPlate(GripPointsInfo info)
        {
            if (m_contourType != KmPlate.ContourType.Curved)
                return false;

            Matrix3d mtx_ecs;
            GetECS(out mtx_ecs);
            var geom = GetCurvedPlateGeometry();
            var origin2d = geom[0].BndBlock.Center;
            var ptMove = origin2d.TransformBy(mtx_ecs);

            // Смещение базовой точки (для кривой по одном сегментный)
            if (m_polyExternalContour_xy.Segments.Count == 1)
            {
                // Проверим что это линия
                if (m_polyExternalContour_xy.Segments[0] is LineSeg3d line)
                {
                    var dir = (line).Direction.GetPerpendicularVector();
                    ptMove += dir * m_rThickness;
                }
            }
            var g = new McSmartGrip<KmPlateInstance>(0, ptMove, this.ModifyOriginGrip);
            info.AppendGrip(g);

            if (m_viewSide == KmPlate.OrientationType.Bottom ||
                m_viewSide == KmPlate.OrientationType.Top)
            {
                if (m_curvedType == KmPlateInstance.CurvedType.Poly)
                {
                    GetGripsForContour(info, this.m_polyExternalContour_xy, -1);
                }
                else
                {
                    List<Point3d> pts;
                    m_polyExternalContour_xy.Points.GetGripPoints(out pts, Pelvira.Geometry.Polyline3d.GripPointsMode.StartEnd_AllowTwoPoints);
                    var count = pts.Count;
                    // An open primitive whose first and last grip points coincide gets a single
                    // grip with ID 1 instead of two overlapping ones.
                    if (count > 1 && m_curvedType == KmPlateInstance.CurvedType.PrimitiveOpen)
                    {
                        if (pts.First().IsEqualTo(pts.Last(), KmUtil.Tol))
                        {
                            var lastSamePoint = pts.First();
                            pts.Clear();
                            pts.Add(lastSamePoint);
                            count = 1;
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        // Only the first and last grip points get grips, with IDs 1 and count,
                        // both handled by ModifyPolyPrimitive.
                        if (i == 0 || i == count - 1)
                        {
                            Point3d part = pts[i].TransformBy(mtx_ecs);
                            var g1 = new McSmartGrip<KmPlateInstance>(i + 1, part, this.ModifyPolyPrimitive);
                            info.AppendGrip(g1);
                        }
                    }
                }
            }
            else
            {
                System.Drawing.Color clr = McEntityComboBox.ColorGreen;
                var minMaxPoints = geom[0].BndBlock.GetMinMaxPoints();
                // Example: a box from (0,0) to (10,4) in ECS puts the grip at (10,0). Its
                // AltPosition is the world center moved by half the Y extent, (0,2), taken
                // unchanged from ECS.
                var vectX = new Vector3d(minMaxPoints[1].X - minMaxPoints[0].X, 0, 0);
                var vectY = new Vector3d(0, minMaxPoints[1].Y - minMaxPoints[0].Y, 0);
                ptMove = minMaxPoints[0] + vectX;
                ptMove = ptMove.TransformBy(mtx_ecs);
                var r = new McSmartGrip<KmPlateInstance>(ptMove, McBaseGrip.GripAppearance.Triangle, 0, "",
                    clr, ModifyDirectionGrip);

                r.AltPosition = geom[0].BndBlock.Center.TransformBy(mtx_ecs) - vectY / 2;
                r.DrawRubber = true;
                r.AlignCamera = true;
                info.AppendGrip(r);
            }

            return true;
        }

        /// <summary>
        /// Public entry point that passes the grip info to GetGripPoints.
        /// </summary>
        public void GetGrips(GripPointsInfo info)
        {
            GetGripPoints(info);
        }
    }
}
