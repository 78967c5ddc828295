/*
 * Places a plate instance in the drawing by binding it to a working view, its group, a meta plate
 * and a plate object, then running interactive input to define its contour and transform.
 * PlaceObject wraps __PlaceObject, keeping m__bInPlaceObject set for the duration and hiding m_TG
 * afterwards. __PlaceObject reuses or creates the bindings and runs initialEdit unless kNoUISource
 * is given. It then chooses a placing branch by contour type, view side and 3D mode: a contour
 * builder, Place3dCustomPlate, a two-point rectangle jig, or PlaceCurvedPlate. After a jig branch,
 * _AdjustTfmByContour rebases m_tfm on the contour, and the host view and registry settings are
 * then updated; m__stepPlace records which prompt the jig is on while OnJigMouseMove is attached.
 */
using McUnits;
using Pelvira;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using static Pelvira.DatabaseServices.InputJig;
using static McKM.KmPlate;
using static McKM.KmObject;
using Pelvira.Objects;
using McGeometry = Pelvira.Geometry;

namespace McKM
{
    /// <summary>
    /// Экземпляр объекта "пластина"
    /// </summary>
    public partial class KmPlateInstance
    {
        /// <summary>
        /// Подгоняет матрицу tfm так, чтобы ось X была как можно ближе параллельна стороне контура PnExtConour_xy.
        /// </summary>
        public bool _AdjustTfmByContour()
        {
            // Rebasing applies only to planar 2D plates whose contour is not curved. The first
            // edge defines the new X axis, so the contour needs at least two points and one
            // segment.
            if (Is3d) 
                return false;
            if (m_contourType == ContourType.Curved) return false;
            if (m_polyExternalContour_xy == null)
                return false;
            if (m_polyExternalContour_xy.Points.Count < 2 || m_polyExternalContour_xy.Segments.Count == 0)
                return false;
            // Works on a clone transformed into global coordinates by the current m_tfm, so the
            // stored local contour stays untouched until the new matrix is accepted and TryModify
            // succeeds.
            var pnc = m_polyExternalContour_xy.Clone() as Pelvira.Geometry.Polyline3d;
            if (pnc == null)
                return false;
            pnc.TransformBy(m_tfm);
            Pelvira.Geometry.Plane3d p;
            // The global contour must lie in a plane within KmUtil.Tol; that plane supplies the
            // default origin and axes, and its normal becomes the new Z.
            if (!pnc.IsPlanar(out p, KmUtil.Tol))
                return false;
            Pelvira.Geometry.Point3d ptNew = default;
            Pelvira.Geometry.Vector3d dcNew = default, ecNew = default;
            p.GetCoordSystem(ref ptNew, ref dcNew, ref ecNew);
            Pelvira.Geometry.Vector3d normNew = dcNew.CrossProduct(ecNew);
            bool adjustBase = true;
            // A custom contour parallel to world XY keeps world-aligned axes: only the origin
            // moves to the first contour point, and the first-edge alignment below is skipped.
            if (m_contourType == ContourType.Custom && p.IsParallelTo(Pelvira.Geometry.Plane3d.XYPlane))
            {
                adjustBase = false;
                ptNew = pnc.Points[0];
                dcNew = Pelvira.Geometry.Vector3d.XAxis;
                ecNew = Pelvira.Geometry.Vector3d.YAxis;
                normNew = Pelvira.Geometry.Vector3d.ZAxis;
            }
            if (adjustBase)
            {
                // Otherwise X runs along the first edge and Y = normal × X. Example: first points
                // (0,0,0) and (0,5,0) with normal Z give X = (0,1,0) and Y = (-1,0,0). If the two
                // points coincide, the plane's own origin and axes are used unchanged.
                Pelvira.Geometry.Vector3d dca = pnc.Points[1] - pnc.Points[0];
                if (!dca.IsZeroLength())
                {
                    ptNew = pnc.Points[0];
                    dcNew = dca.GetNormal();
                    ecNew = normNew.CrossProduct(dcNew);
                }
            }
            var newTfm = Pelvira.Geometry.Matrix3d.RecalcFromLocalToGlobalCoordinateSystem(ptNew, dcNew, ecNew, normNew);
            // A matrix equal to the current one within tolerance means nothing to do; the method
            // returns false without calling TryModify.
            if (newTfm.IsEqualTo(m_tfm, KmUtil.Tol))
                return false;
            if (!TryModify(false))
                return false;
            var tfmCur = m_tfm;
            m_tfm = newTfm;
            var invNewTfm = newTfm.Inverse();
            // Combines the previous transform with the inverse of the new one and applies the
            // result to the local contours, re-expressing them against the new m_tfm.
            var deltaTfm = tfmCur.PreMultiplyBy(invNewTfm);
            // The external contour is transformed in place, while holes are replaced by
            // transformed clones; a hole whose clone is not a Polyline3d is left out of the new
            // list.
            m_polyExternalContour_xy.TransformBy(deltaTfm);
            if (m_listPolyIntHoles_xy.Count > 0)
            {
                List<Pelvira.Geometry.Polyline3d> lres = new List<Pelvira.Geometry.Polyline3d>();
                foreach (var pl in m_listPolyIntHoles_xy)
                {
                    var pnh = pl.Clone() as Pelvira.Geometry.Polyline3d;
                    if (pnh != null)
                    {
                        pnh.TransformBy(deltaTfm);
                        lres.Add(pnh);
                    }
                }
                m_listPolyIntHoles_xy = lres;
            }
            return true;
        }
        /// <summary>
        /// Задание начальной точки вставки. Меняет матрицу tfm.
        /// </summary>
        public bool _InitTfmByPoint(Pelvira.Geometry.Point3d pt)
        {
            if (!TryModify(false))
                return false;
            // Replaces any rotation with a pure translation to pt. The rectangle branch of
            // __PlaceObject uses this in 2D to move the origin to the rectangle's lower corner.
            m_tfm = Pelvira.Geometry.Matrix3d.Displacement(pt.GetAsVector());
            return true;
        }

        /// <summary>
        /// Предлагает пользователю выбрать тип контура пластины:
        /// стандартная прямоугольная, произвольная, гнутая
        /// </summary>
        hresult SelectContourType()
        {
            // Points the property inspector at this plate and refreshes it before the keyword
            // prompt is shown.
            PropertyInpector.SetSource(this);
            PropertyInpector.UpdateProperties();
            var jig = new InputJig();
            InputJig.CommandBuilder cmd = jig.BuildCommand();
            cmd.Reset();
            // Keyword ids are cast straight to ContourType below, so 1, 2 and 3 must keep matching
            // the rectangular, arbitrary and curved enum values.
            cmd.Add(1, McKM.Resources.Strings.Rectangular, "R");
            cmd.Add(2, McKM.Resources.Strings.ArbitraryContour, "A");
            cmd.Add(3, McKM.Resources.Strings.Curved, "C");
            cmd.State(-1, -1);
            cmd.Complete();


            jig.SelectKeyword(McKM.Resources.Strings.SelectContourType);
            // A non-positive id (no keyword chosen) leaves the contour type unchanged and returns
            // e_Fail.
            var key = jig.GetCommand().CommandID;
            if (key > 0)
            {
                _SetContourType((ContourType)key, true);
                return hresult.s_Ok;
            }
            return hresult.e_Fail;
        }

        internal hresult initialEdit()
        {
            // m__bInInitialEdit is true only while the edit runs. Values read from the registry
            // here are stored back by WriteToRegistry at the end of a successful __PlaceObject.
            m__bInInitialEdit = true;

            ReadFromRegistry();

            hresult res = hresult.s_Ok;
            // A boolean parameter, true by default, chooses between the full edit at the origin
            // and only the contour type prompt.
            var bEditProfile = RfUtil.GetPMBoolParamOrDefault(33122, true);
            if(bEditProfile)
                res = OnEdit(Pelvira.Geometry.Point3d.Origin, EditFlags.EditByPoint );
            else
                res = SelectContourType();
            m__bInInitialEdit = false;
            // Abort is folded into e_Fail because __PlaceObject checks only for e_Fail to stop
            // placement.
            if(res == hresult.e_Abort)
                res = hresult.e_Fail;
            return res;
        }

        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            // The flag and the m_TG cleanup run whatever __PlaceObject returns. A 3D rectangular
            // plate gets kCustBottom alignment only after placement.
            m__bInPlaceObject = true;
            hresult retVal = __PlaceObject(lInsertType);
            m_TG.HideAll();
            m__bInPlaceObject = false;
            if(Is3d && m_contourType == ContourType.Rect)
                AlignType = KmAlignmentType.kCustBottom;
            return retVal;
        }

        hresult __PlaceObject(PlaceFlags lInsertType)
        {
            Initialize();
            hresult hr = hresult.s_Ok;
            // Both flags are cleared before initialEdit runs; the branch choice and the jig step
            // selection below read them afterwards.
            m__bInitialLengthIsSet = false;
            m__bInitialWidthIsSet = false;
            // An entity that is not yet in a document is added to the current one first; placement
            // fails if that is not possible.
            if (DbEntity.DocumentID.IsNull)
            {
                if (!DbEntity.AddToCurrentDocument())
                    return hresult.e_Fail;
            }

            KmProject kmProject = KmProject.GetCurrent();
            // The working view for the current project supplies the host group when the plate has
            // none. A plate already bound to a different group than that view's fails.
            var tvi = kmProject.GetOrCreateWorkingViewInstance(null , Pelvira.Geometry.Point3d.Origin, kmProject.Is3dMode, true, null, kmProject.CorrectProjType(KmProject.PrjType.KM));

            KmGroup hostGroup = HostGroup;
            bool bHostGroupPresented = hostGroup != null;
            if (hostGroup == null)
                hostGroup = tvi.HostKmGroup; 
            else if(hostGroup != tvi.HostKmGroup)
            {
                KmUtil.DbgErrMsg("Plate.PlaceObject: The active group isn't the same as the plate's group that it's bound to");
                return hresult.e_Fail;
            }

            // pass is the name handed to CreateMetaPlate when the plate has no meta plate yet.
            string pass = "Plate";
            KmMetaPlate metaPlate = MetaPlate;
            if (metaPlate == null)
                metaPlate = hostGroup.Project.CreateMetaPlate( hostGroup, pass );
            if (null == metaPlate) 
                return hresult.e_Fail;

            KmPlate plateObj = PlateObj;
            if(plateObj == null)
                plateObj = hostGroup.Project.CreatePlateInGroup( hostGroup);
            if (null == plateObj) 
                return hresult.e_Fail;

            string	prjnode = "pri";
            McInsertionNode	prjnodeObject;

            // An entity with no project node gets an insertion under the plate object's PrjNode,
            // named by prjnode and bound to the entity.
            if( DbEntity.ProjectNode == null )
            {
                prjnodeObject = plateObj.PrjNode.CreateInsertion( DbEntity.Document, prjnode	);
                if( prjnodeObject == null ) 
                    return hresult.e_Fail;
                if( ! prjnodeObject.SetObject(DbEntity) )
                    return hresult.e_Fail;
            }
            // Only a plate that had no host group before updates the meta plate from itself as a
            // template and binds the meta plate to the plate object.
            if( ! bHostGroupPresented )
            { 
                if(!metaPlate.UpdateByTemplate( this, false))
                    return hresult.e_Fail;
                if(!KmGenericObjects.BindKmObject(metaPlate, plateObj, false))
                    return hresult.e_Fail;
            }

            SetHostView(tvi);

            PropertyInpector.SetSource(this);
            // With UI the plate is hidden during initial edit; closing the edit dialog with Escape
            // cancels placement.
            if ((lInsertType & PlaceFlags.kNoUISource) != PlaceFlags.kNoUISource)
            {
                DbEntity.Visibility = 0.0;
                PropertyInpector.UpdateProperties();
                hr = initialEdit();
                if (hr == hresult.e_Fail)
                    return hr;
                if (IsEditDlgClosedByEscape)
                    return hresult.e_Fail;
            }
            // The jig runs only with UI, and then only in 3D or when the plate still references
            // the meta plate found or created above.
            bool bJigActive = (lInsertType & PlaceFlags.kNoUISource) != PlaceFlags.kNoUISource && (Is3d || MetaPlate == metaPlate);

            // The candidate views and this plate are excluded from the jig so that picking and
            // snapping skip them.
            m__targetViewInstancesCandidates = HostGroup.GetViewsInstancesByDoc(null, true, true);
            InputJig jig = new InputJig();
            PropertyInpector.UpdateProperties();
            jig.SnapOverrideMode = OsnapOverrideMode.Override;


            List<McObjectId> lTmp = new List<McObjectId>();
            foreach (var o in m__targetViewInstancesCandidates)
                lTmp.Add(o.ID);
            lTmp.Add(this.ID);
            jig.ExcludeObjects(lTmp);

            m__stepPlace = PlaceStep.step_Undefined;
            if (bJigActive)
            {
                // ask to select view and plate's insertion point
                if (!m__bInitialLengthIsSet && m_contourType == ContourType.Custom && m_viewSide == OrientationType.Front && !Is3d)
                {
                    var method = ContourBuildMethod.Polyline;
                    object val = KmUtil.RegGetValue("plateobj", "ContourBuilderLastMethod");
                    if (val is int)
                        method = (ContourBuildMethod)(int)val;

                    List<ContourBuildMethod> enabledMethods;
                    List<string> recommendedMethods;
                    GetContourBuildModes(out enabledMethods, out recommendedMethods);
                    var contourBuilder = new McContourBuilder();
                    var fl = ContourBuildFlag.Default | ContourBuildFlag.Default | ContourBuildFlag.Default;
                    contourBuilder.InitFlags(fl);
                    contourBuilder.SetEnabledBuildModes(enabledMethods, recommendedMethods);
                    contourBuilder.FirstPointSelecting += OnCntBuilder1stPtSelecting;
                    contourBuilder.FirstPointSelected += OnCntBuilder1stPtSelected;
                    contourBuilder.SnapOverrideMode = OsnapOverrideMode.Override;

                    var nodePLJoint = contourBuilder.BuildContour(method);
                    if (nodePLJoint == null) 
                        return hresult.e_Fail;

                    var cnt = nodePLJoint.External;
                    if (cnt == null || cnt.Points.Count == 0)
                        return hresult.e_Fail;

                    if (Util.FLT(DbEntity.Visibility, 1.0))
                        DbEntity.Visibility = 1.0;

                    // The built loops become the local contour, and CalcSizes derives the plate
                    // sizes from them.
                    _SetLoops_xy(nodePLJoint, false, m_contourType);

                    method = contourBuilder.GetLastMethod();
                    KmUtil.RegPutValue("plateobj", "ContourBuilderLastMethod", (int)method);

                    CalcSizes();

                    // set old thickness
                    var oldThick = m_rThickness;
                    // Reapplies the previous thickness through SetThickness after the contour
                    // changed, starting from -1 rather than from the same value.
                    m_rThickness = -1.0;
                    SetThickness(oldThick, true, false);
                }
                else if (Is3d && m_contourType == ContourType.Custom)
                {
                    if (Util.FLT(DbEntity.Visibility, 1.0))
                        DbEntity.Visibility = 1.0;

                    if (Place3dCustomPlate() != hresult.s_Ok)
                        return hresult.e_Fail;
                }
                else if ((m__bInitialLengthIsSet && m_contourType == ContourType.Custom) || (m_contourType == ContourType.Rect))
                {
                    if (Util.FLT(DbEntity.Visibility, 1.0))
                        DbEntity.Visibility = 1.0;

                    // MakeContourAsRect may change m_contourType, so the type is saved beforehand
                    // and restored afterwards.
                    var ct = m_contourType;
                    if (!MakeContourAsRect(false))
                        return hresult.e_Fail;
                    m_contourType = ct;
                    UpdateDesignation();
                    Pelvira.Geometry.Plane3d plne = Pelvira.Geometry.Plane3d.XYPlane;
                    // In 3D the plate plane comes from GetPlaneFor3dRectanglePlate and is stored
                    // in m_platePlane; in 2D world XY is used.
                    if (Is3d)
                    {
                        if(GetPlaneFor3dRectanglePlate(out plne) != hresult.s_Ok)
                            return hresult.e_Fail;
                        m_platePlane = plne;
                    }
                    Pelvira.Geometry.Point3d ptBase = default;
                    Pelvira.Geometry.Vector3d vecAlongLen = default, vecAlongWidth = default;
                    plne.GetCoordSystem(ref ptBase, ref vecAlongLen, ref vecAlongWidth);
                    var pNormal = plne.Normal;
                    // vec0 is a vector perpendicular to the plane normal and vec1 = normal × vec0.
                    // In 3D they form the plate axes, first at the plane's base point and then at
                    // the picked point.
                    var vec0 = pNormal.GetPerpendicularVector();
                    var vec1 = plne.Normal.CrossProduct(vec0);
                    if (Is3d)
                        m_tfm = Pelvira.Geometry.Matrix3d.SetCoordinateSystem(ptBase, vec0, vec1, plne.Normal);

                    {
                        jig.AutoHighlight = false;
                        jig.For3d = Is3d;
                        jig.MouseMove += OnJigMouseMove;

                        m__stepPlace = PlaceStep.step_SelectInsertPoint;
                        // With neither dimension preset the plate stays hidden until the insert
                        // point is picked.
                        if(!m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                            DbEntity.Visibility = 0.0;
                        var res = jig.GetPoint(McKM.Resources.Strings.PlateSpecifyInsertPoint);
                        if (res.Result != InputResult.ResultCode.Normal)
                            return hresult.e_Fail;

                        Pelvira.Geometry.Point3d point2d;
                        // The picked point is projected onto the plate plane before use.
                        GetPointOnPlatePlane(res.Point, out point2d);
                        if (Is3d)
                        {
                            m_tfm = Pelvira.Geometry.Matrix3d.SetCoordinateSystem(point2d, vec0, vec1, plne.Normal);

                        }
                        OnPlate1stPointSelected(point2d);
                        DbEntity.Visibility = 1.0;
                        m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;

                        // Step table: in the front view, no presets gives LengthWidth; width only
                        // gives direction and length; length only gives direction and width; both
                        // keep DirectionAlongLen. Top and bottom views set length unless it is
                        // preset, and left and right views set width. Other contour types keep
                        // DirectionAlongLen.
                        if (m_contourType == ContourType.Rect)
                        {
                            if (m_viewSide == OrientationType.Front)
                            {
                                if (!m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                                    m__stepPlace = PlaceStep.step_SelectLengthWidth;
                                else if (!m__bInitialLengthIsSet && m__bInitialWidthIsSet)
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeLength;
                                else if (m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeWidth;
                            }
                            else if (m_viewSide == OrientationType.Top || m_viewSide == OrientationType.Bottom)
                            {
                                if (!m__bInitialLengthIsSet)
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeLength;
                                else
                                    m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;
                            }
                            else if (m_viewSide == OrientationType.Left || m_viewSide == OrientationType.Right)
                            {
                                if (!m__bInitialWidthIsSet)
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeWidth;
                                else
                                    m__stepPlace = PlaceStep.step_SelectDirectionAlongWidth;
                            }

                        }
                            jig.AutoHighlight = false;
                        // The direction point is rubber-banded from the first point.
                        res = jig.GetPoint( McKM.Resources.Strings.PlateSpecifyDirection, res.Point);
                        if (res.Result != InputResult.ResultCode.Normal)
                            return hresult.e_Fail;
                        
                        // When neither size was preset and alignment is not centred, the rectangle
                        // is rebuilt from the two points. ptFixJig1 is the ECS origin in world
                        // space, and a second point that differs from it means the jig changed the
                        // plate.
                        if ((!m__bInitialLengthIsSet && !m__bInitialWidthIsSet) && !(m_alignType == KmAlignmentType.kCenter || m_alignType == KmAlignmentType.kBottomMiddle || m_alignType == KmAlignmentType.kTopMiddle))
                        {
                            Matrix3d ecs;
                            GetECS(out ecs);
                            var ptFixJig1 = Pelvira.Geometry.Point3d.Origin.TransformBy(ecs);
                            Pelvira.Geometry.Point3d ptFixJig;
                            GetPointOnPlatePlane(res.Point, out ptFixJig);
                            if (!KmUtil.Equ(ptFixJig1, ptFixJig))
                            {
                                // there was editing in the jig
                                var ptFixJig1Loc = ptFixJig1.TransformBy(ecs.Inverse());
                                var ptFixJigLoc = ptFixJig.TransformBy(ecs.Inverse());
                                var ptMin = new Point3d(Math.Min(ptFixJigLoc.X, ptFixJig1Loc.X), 
                                                                        Math.Min(ptFixJigLoc.Y, ptFixJig1Loc.Y),
                                                                        Math.Min(ptFixJigLoc.Z, ptFixJig1Loc.Z));
                                var ptMax = new Point3d(Math.Max(ptFixJigLoc.X, ptFixJig1Loc.X), 
                                                                        Math.Max(ptFixJigLoc.Y, ptFixJig1Loc.Y),
                                                                        Math.Max(ptFixJigLoc.Z, ptFixJig1Loc.Z));
                                // edit alignment type
                                const KmAlignmentType alignmentType = KmAlignmentType.kLeftBottom;
                                // Subtracts the offset between the current alignment and
                                // left-bottom alignment for the present length and width, so the
                                // corners refer to the left-bottom reference.
                                var offs = GetAlignmentProfileOffset(McParametricObject.ViewType.Front, alignmentType, m_alignType, Length, Width);
                                ptMin -= offs;
                                ptMax -= offs;
                                // fix small deltaX changing
                                var ptFrom = ptMin.TransformBy(ecs);
                                var ptTo = ptMax.TransformBy(ecs);
                                var vecAlongLengthDelta = ptTo - ptFrom;
                                // If the diagonal runs against vec0 beyond tolerance, vec0 is
                                // reversed so the length axis points towards ptTo. 2D plates only
                                // move their origin to ptFrom.
                                if(Util.FLT(vecAlongLengthDelta.DotProduct(vec0), 0.0, KmUtil.dTol))
                                    vec0 = vec0.Negate();
                                if (Is3d)
                                    m_tfm = Pelvira.Geometry.Matrix3d.SetCoordinateSystem(ptFrom, vec0, vec1, plne.Normal);
                                else
                                    _InitTfmByPoint(ptFrom);
                                Matrix3d ecs1;
                                GetECS(out ecs1);
                                // The far corner is expressed in the new ECS, and the rectangle
                                // from the origin to it becomes the external contour.
                                var ptSecondPoint1 = ptTo.TransformBy(ecs1.Inverse());
                                LocationLoops ll = new LocationLoops(Pelvira.Geometry.Polyline3d.CreateRectangle(Point3d.Origin, ptSecondPoint1));
                                _SetLoops_xy(ll, true, m_contourType);
                            }
                        }
                    }
                }
                else if (m_contourType == ContourType.Curved)
                {
                    if (Util.FLT(DbEntity.Visibility, 1.0))
                        DbEntity.Visibility = 1.0;

                    if (PlaceCurvedPlate() != hresult.s_Ok)
                        return hresult.e_Fail;
                }
                else
                {
                    return hresult.e_Fail;
                }
                // The result is ignored: false only means the matrix stayed as it was.
                _AdjustTfmByContour();
            }
            else if ((lInsertType & PlaceFlags.kNoJig) != PlaceFlags.kNoJig)
            {
                // only add to KmGroup. Don't change position
                if (Util.FLT(DbEntity.Visibility, 1.0))
                    DbEntity.Visibility = 1.0;

                // Without the UI source and without kNoJig, only the insert point, plus a
                // direction for rectangles, is asked, with the entity refreshed after each pick.
                jig.For3d = Is3d;
                jig.MouseMove+=OnJigMouseMove;

                m__stepPlace = PlaceStep.step_SelectInsertPoint;
                var res = jig.GetPoint(McKM.Resources.Strings.PlateSpecifyInsertPoint);
                if(res.Result != InputResult.ResultCode.Normal)
                    return hresult.e_Fail;

                DbEntity.Update();
                if(m_contourType == ContourType.Rect)
                {
                    m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;
                    res = jig.GetPoint( McKM.Resources.Strings.PlateSpecifyDirection, res.Point);
                    if(res.Result != InputResult.ResultCode.Normal)
                        return hresult.e_Fail;
                    DbEntity.Update();
                }
            }
            var tviOld = m__targetViewInstForPlacing;
            // Clears the highlight and the placing references that the jig used.
            if (m__targetViewInstForPlacing != null)
                m__targetViewInstForPlacing.DbEntity.Highlight(false);
            m__targetViewInstForPlacing = null;
            m__targetViewInstancesCandidates = null;

            var tvi1 = tviOld;
            // When a target view was recorded or there is no UI source, the host view is looked up
            // again at the plate's ECS origin.
            if (tvi1 != null || ((lInsertType & PlaceFlags.kNoUISource) == PlaceFlags.kNoUISource))
            {
                // в случае, когда мы устанавливаем плиту после выбора опорного контура
                // из коллекции через DuplicateBaseContourJigFactory.
                Pelvira.Geometry.Point3d ptFindWV = new Pelvira.Geometry.Point3d(0.0,0.0,0.0);
                Pelvira.Geometry.Matrix3d ecs;
                GetECS(out ecs);
                ptFindWV = ptFindWV.TransformBy(ecs);
                KmProject project = KmProject.GetCurrent();
                tvi1 = project.GetOrCreateWorkingViewInstance(null , ptFindWV, Is3d, true, null, project.CorrectProjType(KmProject.PrjType.KM));
            }
            if(tvi1 != null)
            {
                
                SetHostView(tvi1);
                // A positive m__iIncludeInSpec includes the plate in the specification, a negative
                // one excludes it, and zero keeps the current setting.
                if (m__iIncludeInSpec != 0)
                    SetIncludeInSpecification(m__iIncludeInSpec>0);
                // The meta plate is refreshed from this plate only when the plate still references
                // it.
                if(MetaPlate == metaPlate)
                {
                    if(!metaPlate.UpdateByTemplate( this, false))
                        return hresult.e_Fail;
                }
                // A joint instance host takes the plate as an add-on object, and the plate copies
                // the joint's object scale.
                KmJointInstance kmJointInstance = tvi1 as KmJointInstance;
                if (kmJointInstance != null)
                {
                    kmJointInstance.AppendAddonObject(this.ID);
                    //Scale BUG#101
                    this.DbEntity.Scale = kmJointInstance.ObjectScale;
                }
            }
            // Only the successful path rebuilds the mark note, saves settings to the registry and
            // resets the step.
            RebuildMarkNote();
            WriteToRegistry();
            m__stepPlace = PlaceStep.step_Undefined;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Построение пластины в 3д по контуру, заданному в jig. Строит в плоскости, в которой был задан первый полигон контура.
        /// </summary>
        private hresult Place3dCustomPlate()
        {
            List<ContourBuildMethod> enabledMethods;
            List<string> recommendedMethods;
            // Works like the 2D builder branch, but always starts with the polyline method and
            // neither reads nor stores the last method.
            GetContourBuildModes(out enabledMethods, out recommendedMethods);
            var contourBuilder = new McContourBuilder();
            var fl = ContourBuildFlag.Default | ContourBuildFlag.Default | ContourBuildFlag.Default
                | ContourBuildFlag.Default | ContourBuildFlag.Default | ContourBuildFlag.Default;
            contourBuilder.InitFlags(fl);
            contourBuilder.SetEnabledBuildModes(enabledMethods, recommendedMethods);
            contourBuilder.FirstPointSelecting += OnCntBuilder1stPtSelecting;
            contourBuilder.FirstPointSelected += OnCntBuilder1stPtSelected;
            contourBuilder.SnapOverrideMode = OsnapOverrideMode.Override;

            var nodePLJoint = contourBuilder.BuildContour(ContourBuildMethod.Polyline);
            if (nodePLJoint == null)
                return hresult.e_Fail;

            var cnt = nodePLJoint.External;
            if (cnt == null || cnt.Points.Count == 0)
                return hresult.e_Fail;

            Pelvira.Geometry.Vector3d dc = default, ec = default;
            Pelvira.Geometry.Point3d pt = default;
            // The builder's work plane supplies the axes, and the origin is the contour's start
            // point. Applying the inverse matrix moves the contour into local coordinates, so the
            // loops lie in local XY.
            var plne = contourBuilder.WorkPlane;
            plne.GetCoordSystem(ref pt, ref dc, ref ec);
            m_tfm = Pelvira.Geometry.Matrix3d.SetCoordinateSystem(nodePLJoint.External.StartPoint, dc, ec, plne.Normal);
            nodePLJoint = nodePLJoint.TransformBy(m_tfm.Inverse());

            if (Util.FLT(DbEntity.Visibility, 1.0))
                DbEntity.Visibility = 1.0;

            _SetLoops_xy(nodePLJoint, false, m_contourType);

            CalcSizes();

            // set old thickness
            var oldThick = m_rThickness;
            m_rThickness = -1.0;
            SetThickness(oldThick, true, false);

            return hresult.s_Ok;
        }
    }
}
