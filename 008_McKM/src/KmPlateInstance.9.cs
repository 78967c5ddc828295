/*
 * Places a plate object into the current document and project through interactive input.
 * __PlaceObject adds the entity to the document and resolves the working view and its group. It
 * makes sure a meta-plate and a plate record exist and are bound, and can run an initial edit
 * dialog first. It then runs one input flow chosen by contour type, view side and insert flags:
 * the contour builder for 2D composite curves, a point-and-direction jig for rectangles, or
 * Place3dCustomPlate, GetPlaneFor3dRectanglePlate and PlaceCurvedPlate for 3D and curved plates.
 * m__stepPlace is set before each prompt and reset at the end; the plate is then hosted by the
 * view under its origin and its mark note and registry settings are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Multicad.Customization;
using Pelvira.Geometry;

using McKM.Plates;

namespace McKM
{
    /*************************************************/

    #region KmPlateObj and KmTypePlateObj implementation

    public partial class KmPlateInstance : Pelvira.CustomObjectBase.McOverlappedBase,
        Pelvira.Mc3D.I3dQueryable,
        Pelvira.IMcDynamicProperties,
        Pelvira.DataServices.IAreaObject,
        IKmGenericObjInst,
        IKmObjectWithSolidBody,
        Pelvira.CustomObjectBase.IMcParameterRedefinitions,
        Pelvira.Mc3D.IKmPlate
    {
        #region Overrides

        /// <summary>
        /// Returns s_Ok on success, e_Abort when the user cancels or a creation or binding step
        /// returns null or false, and e_Fail when a 3D or curved placement helper fails or the
        /// contour type matches none of the handled branches.
        /// </summary>
        private hresult __PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            Initialize();
            hresult hr = hresult.s_Ok;
            // The initial length and width flags are cleared after Initialize, so any value they
            // hold later in this method comes from the steps below, such as the initial edit, and
            // not from an earlier placement.
            m__bInitialLengthIsSet = false;
            m__bInitialWidthIsSet = false;
            // An entity that belongs to no document is added to the current one first, because the
            // insertion created below needs DbEntity.Document; if adding fails, placement aborts.
            if (DbEntity.DocumentID.IsNull)
            {
                if (!DbEntity.AddToCurrentDocument())
                {
                    return hresult.e_Abort;
                }
            }

            var proj = KmProject.GetCurrent();
            // Gets or creates the working view at the origin for the corrected project type; its
            // host group is where a new plate and meta-plate are created.
            var viewJointForPlace = proj.GetOrCreateWorkingViewInstance(null, Point3d.Origin, Is3d, true, null, proj.CorrectProjType(KmProject.PrjType.KM));
            var group = HostGroup;
            // bUseExisted is true when the plate is already bound to a group. That group must
            // equal the working view's group or placement aborts, and in that case the template
            // update and binding below are skipped.
            bool bUseExisted = group != null;
            if (group == null)
            {
                group = viewJointForPlace.HostKmGroup;
            }
            else if (group != viewJointForPlace.HostKmGroup)
            {
                KmUtil.DbgErrMsg("Plate.PlaceObject: The active group isn't the same as the plate's group that it's bound to");
                return hresult.e_Abort;
            }
            var strProject = group.Project;
            string strPlateName = "Plate";
            // An existing MetaPlate and PlateObj are reused; otherwise new ones are created in the
            // group, the meta-plate under the name "Plate". A null from either creation aborts
            // placement.
            var metaPlateWork = MetaPlate ?? strProject.CreateMetaPlate(group, strPlateName);
            if (null == metaPlateWork)
            {
                return hresult.e_Abort;
            }
            var kmPlate = PlateObj ?? strProject.CreatePlateInGroup(group);
            if (null == kmPlate)
            {
                return hresult.e_Abort;
            }

            {
                // Only an entity with no project node gets a new insertion under the plate's
                // project node, with the prefix "pri", and is then set as that insertion's object;
                // failure of either step aborts.
                if (DbEntity.ProjectNode == null)
                {
                    string sPrefix;
                    sPrefix = "pri";
                    var insrl = kmPlate.PrjNode.CreateInsertion(DbEntity.Document, sPrefix);
                    if (insrl == null)
                    {
                        return hresult.e_Abort;
                    }
                    if (!insrl.SetObject(DbEntity))
                    {
                        return hresult.e_Abort;
                    }
                }

                if (!bUseExisted)
                {
                    // For a new binding the meta-plate is first refreshed from this instance's
                    // current parameters and only then bound to the plate record.
                    if (!metaPlateWork.UpdateByTemplate(this))
                    {
                        return hresult.e_Abort;
                    }

                    if (!KmGenericObjects.BindKmObject(metaPlateWork, kmPlate))
                    {
                        return hresult.e_Abort;
                    }
                }

                SetHostView(viewJointForPlace);

                // The property inspector is pointed at this plate for the whole placement, and its
                // properties are refreshed again before the jig starts.
                InputJig.PropertyInpector.SetSource(this);

                // When kPlace is not set, the plate is hidden (visibility 0) and the initial edit
                // dialog runs; an e_Abort from it or a dialog closed with Escape ends placement
                // with e_Abort.
                if ((lInsertType & PlaceFlags.kPlace) == 0)
                {
                    DbEntity.Visibility = 0.0;
                    InputJig.PropertyInpector.UpdateProperties();
                    hr = initialEdit();
                    if (hr == hresult.e_Abort)
                    {
                        return hr;
                    }
                    if (IsEditDlgClosedByEscape)
                    {
                        // Если диалог закрыли нажатием ESC, то деталь не создаем.
                        return hresult.e_Abort;
                    }
                }

                // bIsMetaPlate selects the full geometry input flow below: it needs kPlace clear
                // and either a 3D plate or a MetaPlate equal to the working meta-plate. Otherwise
                // the shorter point-and-direction flow may run instead.
                bool bIsMetaPlate = ((lInsertType & PlaceFlags.kPlace) == 0) && ((Is3d || MetaPlate == metaPlateWork));

                // The host group's view instances are collected as candidates and, together with
                // this plate's own ID, excluded from jig picking, so input does not land on the
                // plate itself or on those views.
                m__targetViewInstancesCandidates = HostGroup.GetViewsInstancesByDoc(null, true, true);

                InputJig jig = new InputJig();
                InputJig.PropertyInpector.UpdateProperties();
                jig.SnapOverrideMode = InputJig.OsnapOverrideMode.OsModeCenter1;
                List<McObjectId> exempt = new List<McObjectId>();
                foreach (KmViewInstance viewInst in m__targetViewInstancesCandidates)
                {
                    exempt.Add(viewInst.ID);
                }
                exempt.Add(this.ID);
                jig.ExcludeObjects(exempt);

                m__stepPlace = PlaceStep.step_Undefined;

                if (bIsMetaPlate)
                {
                    // A 2D front-view composite plate whose length the dialog did not fix gets its
                    // contour drawn with the contour builder. The method offered first is read
                    // from the registry key plateobj/ContourBuilderLastMethod; if that value is
                    // not an int, PolylineVertexByVertex is used.
                    if (!m__bInitialLengthIsSet && (m_contourType == Mc3D.KmContourType.kCompositeCurve) && (m_viewSide == KmPlate.OrientationType.Front) && !Is3d)
                    {
                        Services.ContourBuildMethod useMethod = Services.ContourBuildMethod.PolylineVertexByVertex;
                        var lastMethVal = KmUtil.RegGetValue("plateobj", "ContourBuilderLastMethod");
                        if (lastMethVal is int)
                        {
                            useMethod = (Services.ContourBuildMethod)(int)lastMethVal;
                        }
                        List<Services.ContourBuildMethod> listMethods;
                        List<string> listNames;
                        GetContourBuildModes(out listMethods, out listNames);


                        // The builder takes its plane from the first point, uses custom plane
                        // snaps and keeps intermediate points in the result; the two first-point
                        // handlers are hooked before BuildContour starts.
                        var builder = new Services.McContourBuilder();
                        builder.InitFlags(Services.ContourBuildFlag.FirstPointPlane 
                            | Services.ContourBuildFlag.UseCustomPlaneSnaps
                            | Services.ContourBuildFlag.IncludeIntermediatePointsInResult);
                        builder.SetEnabledBuildModes(listMethods, listNames);
                        builder.FirstPointSelecting += OnCntBuilder1stPtSelecting;
                        builder.FirstPointSelected += OnCntBuilder1stPtSelected;
                        builder.SnapOverrideMode = InputJig.OsnapOverrideMode.OsModeCenter1;
                        var locLoops = builder.BuildContour(useMethod);
                        // A cancelled build (null loops) or an external contour with no points
                        // aborts placement.
                        if (locLoops == null)
                        {
                            return hresult.e_Abort;
                        }
                        var externalContour = locLoops.External;
                        if (externalContour == null || externalContour.Points.Count == 0)
                        {
                            return hresult.e_Abort;
                        }
                        // The plate was hidden by the initial edit; when Util.FLT reports
                        // visibility below 1.0 it is made fully visible now that it has a real
                        // contour.
                        if (Util.FLT(DbEntity.Visibility, 1.0))
                        {
                             DbEntity.Visibility = 1.0; 
                        }
                        _SetLoops_xy(locLoops, false, m_contourType);
                        // Запоминаем последний использованный способ построения контура, чтобы предлагать его же при следующей вставке.
                        useMethod = builder.GetLastMethod();
                        KmUtil.RegPutValue("plateobj", "ContourBuilderLastMethod", (int)useMethod);
                        // Sizes are recomputed from the new contour. The thickness is saved,
                        // cleared to -1 and then passed back to SetThickness with true, so it ends
                        // at its old value while the setter still runs.
                        CalcSizes();
                        double thisth = m_rThickness;
                        m_rThickness = -1.0;
                        SetThickness(thisth, true); // чтобы не делал перерасчет, только флаг расчетности
                    }
                    else if (Is3d && (m_contourType == Mc3D.KmContourType.kCompositeCurve))
                    {
                        if (Util.FLT(DbEntity.Visibility, 1.0))
                        {
                            DbEntity.Visibility = 1.0;
                        }
                        if (Place3dCustomPlate() != hresult.s_Ok)
                        {
                            return hresult.e_Fail;
                        }
                    }
                    else if ((m__bInitialLengthIsSet && (m_contourType == Mc3D.KmContourType.kCompositeCurve))
                             || (m_contourType == Mc3D.KmContourType.kRect))
                    {
                        if (Util.FLT(DbEntity.Visibility, 1.0))
                        {
                            DbEntity.Visibility = 1.0;
                        }

                        Mc3D.KmContourType useCntType = m_contourType;
                        if (!MakeContourAsRect(false))
                        {
                            return hresult.e_Abort;
                        }

                        m_contourType = useCntType;
                        UpdateDesignation();

                        // The placing plane is XY by default; a 3D plate asks the user for a plane
                        // first and keeps it in m_platePlane.
                        Plane3d placingPlane = Plane3d.XYPlane;
                        if (Is3d)
                        {
                            if (GetPlaneFor3dRectanglePlate(out placingPlane) != hresult.s_Ok)
                            {
                                return hresult.e_Fail;
                            }
                            m_platePlane = placingPlane;
                        }
                        Point3d refPnt = new Point3d();
                        Vector3d xAxis = new Vector3d();
                        Vector3d yAxis = new Vector3d();
                        placingPlane.GetCoordSystem(ref refPnt, ref xAxis, ref yAxis);
                        // The in-plane axes form a right-handed frame: X is a vector perpendicular
                        // to the normal and Y is normal × X. For normal (0,0,1) and X (1,0,0), Y
                        // comes out as (0,1,0). refPnt, the plane's origin, becomes the first
                        // frame origin.
                        Vector3d ux3dPerp = placingPlane.Normal.GetPerpendicularVector();
                        Vector3d uXAlong = ux3dPerp;
                        Vector3d uYAlong = placingPlane.Normal.CrossProduct(ux3dPerp);

                        // In 3D the transform is set on the chosen plane before any point is
                        // picked, so the plate already lies in that plane during the first prompt.
                        if (Is3d)
                        {
                            m_tfm = Matrix3d.SetCoordinateSystem(refPnt, uXAlong, uYAlong, placingPlane.Normal);
                        }

                        jig.AutoHighlight = false;
                        jig.For3d = Is3d;
                        // OnJigMouseMove is attached here and runs during both GetPoint calls
                        // below, while m__stepPlace shows which step is active.
                        jig.MouseMove += new EventHandler<InputEventArgs>(OnJigMouseMove);

                        m__stepPlace = PlaceStep.step_SelectInsertPoint;

                        // With neither length nor width fixed, the plate stays hidden while the
                        // insert point is picked, because it has no size yet; it is shown again
                        // right after.
                        if (!m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                        {
                            DbEntity.Visibility = 0.0;
                        }

                        InputResult inpRes = jig.GetPoint(Resources.Strings.PlateSpecifyInsertPoint);
                        if (inpRes.Result != InputResult.ResultCode.Normal)
                        {
                            return hresult.e_Abort;
                        }
                        Point3d pnt;
                        // The picked point is projected onto the plate plane; in 3D the frame is
                        // moved there with the same axes before OnPlate1stPointSelected gets the
                        // point.
                        GetPointOnPlatePlane(inpRes.Point, out pnt);
                        if (Is3d)
                        {
                            m_tfm = Matrix3d.SetCoordinateSystem(pnt, uXAlong, uYAlong, placingPlane.Normal);
                        }
                        OnPlate1stPointSelected(pnt);

                        DbEntity.Visibility = 1.0;

                        // The default second step is a direction along the length. Rectangles
                        // refine it from the view side and the fixed sizes: the front view with
                        // neither size fixed drags both, with only width fixed sets direction and
                        // length, and with only length fixed sets direction and width. Top and
                        // bottom views depend on length only, left and right on width only.
                        m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;

                        if (m_contourType == Mc3D.KmContourType.kRect)
                        {
                            if (m_viewSide == KmPlate.OrientationType.Front)
                            {
                                if (!m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                                {
                                    m__stepPlace = PlaceStep.step_SelectLengthWidth;
                                }
                                else if (!m__bInitialLengthIsSet && m__bInitialWidthIsSet)
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeLength;
                                }
                                else if (m__bInitialLengthIsSet && !m__bInitialWidthIsSet)
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeWidth;
                                }
                            }
                            else if (m_viewSide == KmPlate.OrientationType.Top || m_viewSide == KmPlate.OrientationType.Bottom)
                            {
                                if (!m__bInitialLengthIsSet)
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeLength;
                                }
                                else
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;
                                }
                            }
                            else if (m_viewSide == KmPlate.OrientationType.Left || m_viewSide == KmPlate.OrientationType.Right)
                            {
                                if (!m__bInitialWidthIsSet)
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAndChangeWidth;
                                }
                                else
                                {
                                    m__stepPlace = PlaceStep.step_SelectDirectionAlongWidth;
                                }
                            }
                        }

                        jig.AutoHighlight = false;
                        // The direction point is taken relative to the first point; any result
                        // other than Normal aborts.
                        inpRes = jig.GetPoint(Resources.Strings.PlateSpecifyDirection, inpRes.Point);
                        if (inpRes.Result != InputResult.ResultCode.Normal)
                        {
                            return hresult.e_Abort;
                        }

                        // bAlignMiddle is true for the center, bottom-middle and top-middle
                        // alignments; | on bools evaluates every test and gives the same result as
                        // ||.
                        bool bAlignMiddle = m_alignType == KmObject.KmAlignmentType.kCenter
                                            | m_alignType == KmObject.KmAlignmentType.kBottomMiddle
                                            | m_alignType == KmObject.KmAlignmentType.kTopMiddle;
                        // When both sizes are free and the alignment is not a middle one, the two
                        // picked points are opposite corners of the rectangle. Both go into ECS,
                        // and min and max corners are built axis by axis; for example (0,0,0) and
                        // (-300,200,0) give min (-300,0,0) and max (0,200,0). Identical points
                        // leave the plate unchanged.
                        if (!m__bInitialLengthIsSet && !m__bInitialWidthIsSet && !bAlignMiddle)
                        {
                            Matrix3d ecsPlace;
                            this.GetECS(out ecsPlace);
                            Point3d pntBase = Point3d.Origin.TransformBy(ecsPlace);
                            Point3d pnt2;
                            GetPointOnPlatePlane(inpRes.Point, out pnt2);
                            
                            if (!KmUtil.Equ(pntBase, pnt2))
                            {
                                Point3d pntpl1 = pnt2.TransformBy(ecsPlace.Inverse());
                                Point3d pntpl0 = pntBase.TransformBy(ecsPlace.Inverse());
                                Point3d pntblMin = new Point3d(Math.Min(pntpl1.X, pntpl0.X), Math.Min(pntpl1.Y, pntpl0.Y),
                                    Math.Min(pntpl1.Z, pntpl0.Z));
                                Point3d pntblMax = new Point3d(Math.Max(pntpl1.X, pntpl0.X), Math.Max(pntpl1.Y, pntpl0.Y),
                                    Math.Max(pntpl1.Z, pntpl0.Z));
                                KmObject.KmAlignmentType alignTypeProf = KmObject.KmAlignmentType.kLeftBottom;
                                // The corners are shifted by the profile offset between
                                // left-bottom alignment and m_alignType for the current Length and
                                // Width, so the dragged box fits the plate's own alignment point
                                // before going back to world coordinates.
                                var vecProfOffset = KmObject.GetAlignmentProfileOffset(Pelvira.Objects.McParametricObject.ViewType.kTopView
                                    , alignTypeProf, m_alignType
                                    , Length, Width);
                                pntblMin = pntblMin - vecProfOffset;
                                pntblMax = pntblMax - vecProfOffset;

                                Point3d pnt3d = pntblMin.TransformBy(ecsPlace);
                                Point3d pnt3d2 = pntblMax.TransformBy(ecsPlace);
                                var vecALble = pnt3d2 - pnt3d;
                                // If the diagonal runs against uXAlong, with the dot product below
                                // zero within KmUtil.dTol, the X axis is flipped so the plate's X
                                // grows toward the second corner; Y is left as it is.
                                if (Util.FLT(vecALble.DotProduct(uXAlong), 0.0, KmUtil.dTol))
                                {
                                    uXAlong = uXAlong.Negate();
                                }
                                // The new frame starts at the min corner: in 3D through
                                // SetCoordinateSystem with the current axes, in 2D through
                                // _InitTfmByPoint.
                                if (Is3d)
                                {
                                    m_tfm = Matrix3d.SetCoordinateSystem(pnt3d, uXAlong, uYAlong, placingPlane.Normal);
                                }
                                else
                                {
                                    this._InitTfmByPoint(pnt3d);
                                }
                                // The max corner is taken into the new ECS and a rectangle from
                                // the local origin to it becomes the contour. For example, with a
                                // 2D frame at (100,50) and max corner (400,250), the local corner
                                // is (300,200), giving a 300 by 200 rectangle.
                                Matrix3d ecsTempCntr;
                                this.GetECS(out ecsTempCntr);
                                Point3d pnt3dCntr = pnt3d2.TransformBy(ecsTempCntr.Inverse());
                                var locLoopsProf = new Symbols.LocationLoops(Polyline3d.CreateRectangle(Point3d.Origin, pnt3dCntr));
                                _SetLoops_xy(locLoopsProf, true, m_contourType);
                            }
                        }
                    }
                    else if (m_contourType == Mc3D.KmContourType.kCurved)
                    {
                        if (Util.FLT(DbEntity.Visibility, 1.0))
                        {
                            DbEntity.Visibility = 1.0;
                        }
                        if (PlaceCurvedPlate() != hresult.s_Ok)
                        {
                            return hresult.e_Fail;
                        }
                    }
                    else
                    {
                        return hresult.e_Fail;
                    }

                    // After every successful geometry flow, the transform is adjusted to the
                    // contour that was just set.
                    _AdjustTfmByContour();
                }
                else if (((lInsertType & PlaceFlags.kLocate) == 0) && !m__bCreateByContour)
                {
                    if (Util.FLT(DbEntity.Visibility, 1.0))
                    {
                        DbEntity.Visibility = 1.0;
                    }
                    jig.For3d = Is3d;
                    jig.MouseMove += new EventHandler<InputEventArgs>(OnJigMouseMove);

                    m__stepPlace = PlaceStep.step_SelectInsertPoint;
                    var res = jig.GetPoint(Resources.Strings.PlateSpecifyInsertPoint);
                    if (res.Result != InputResult.ResultCode.Normal)
                    {
                        return hresult.e_Abort;
                    }

                    DbEntity.Update();

                    if (m_contourType == Mc3D.KmContourType.kRect)
                    {
                        m__stepPlace = PlaceStep.step_SelectDirectionAlongLen;
                        res = jig.GetPoint(Resources.Strings.PlateSpecifyDirection, res.Point);
                        if (res.Result != InputResult.ResultCode.Normal)
                        {
                            return hresult.e_Abort;
                        }

                        DbEntity.Update();
                    }
                }

                // The view picked during the jig is kept in a local before the fields are cleared;
                // its highlight is removed, so no view stays highlighted or referenced after
                // placement.
                KmViewInstance viewJointPlace = m__targetViewInstForPlacing;
                if (m__targetViewInstForPlacing != null)
			    {
				    m__targetViewInstForPlacing.DbEntity.Highlight(false);
			    }
                m__targetViewInstForPlacing = null;
                m__targetViewInstancesCandidates = null;

                // When a view was picked or kPlace is set, the working view is looked up again at
                // the plate's ECS origin. That result replaces the picked view and may be a newly
                // created one.
                if (viewJointPlace != null || (lInsertType & PlaceFlags.kPlace) != 0)
                {
                    Point3d pnt;
                    pnt = new Point3d(0.0, 0.0, 0.0);
                    Matrix3d ecs; this.GetECS(out ecs);
                    pnt = pnt.TransformBy(ecs);

                    var prj = KmProject.GetCurrent();
                    viewJointPlace = prj.GetOrCreateWorkingViewInstance(null, pnt, Is3d, true, null, prj.CorrectProjType(KmProject.PrjType.KM));
                }
                if (viewJointPlace != null)
                {
                    SetHostView(viewJointPlace);
                    // m__iIncludeInSpec is a three-way switch: zero leaves the specification
                    // setting alone, a positive value includes the plate and a negative one
                    // excludes it.
                    if (m__iIncludeInSpec != 0)
                    {
                        SetIncludeInSpecification(m__iIncludeInSpec > 0);                    
                    }
                    // When this plate's meta-plate is the working one, it is refreshed from the
                    // final parameters; a failed update aborts even though the geometry is already
                    // placed.
                    if (MetaPlate == metaPlateWork && !metaPlateWork.UpdateByTemplate(this))
                    {
                        return hresult.e_Abort;
                    }

                    // If the host view is a joint instance, the plate is added to it as an add-on
                    // object and takes the joint's object scale.
                    KmJointInstance jointPlace = (viewJointPlace as KmJointInstance);
                    if (jointPlace != null)
                    {
                        jointPlace.AppendAddonObject(this.ID);
                        DbEntity.Scale = jointPlace.ObjectScale;
                    }
                }

                // The mark note is rebuilt and the settings are saved to the registry; the step
                // goes back to undefined so later mouse moves are not treated as placement input.
                RebuildMarkNote();
                WriteToRegistry();
                m__stepPlace = PlaceStep.step_Undefined;
                return hresult.s_Ok;
            }
        }

        /// <summary>
        /// Draws a 3D custom contour with the contour builder, always starting in
        /// PolylineVertexByVertex without reading the registry. Besides the 2D flags, the first
        /// point is repeated automatically, input is scaled to 3D, and the plane can come from a
        /// plane or face base. Returns e_Abort on cancel or an empty external contour, otherwise
        /// s_Ok.
        /// </summary>
        private hresult Place3dCustomPlate()
        {
            List<Services.ContourBuildMethod> listMethods;
            List<string> listNames;
            GetContourBuildModes(out listMethods, out listNames);
            var builder = new Services.McContourBuilder();
            Services.ContourBuildFlag flags = Services.ContourBuildFlag.FirstPointPlane
                                              | Services.ContourBuildFlag.AutoRepeatFirstPoint
                                              | Services.ContourBuildFlag.AutoScaleTo3d
                                              | Services.ContourBuildFlag.ByPlaneOrFaceBase
                                              | Services.ContourBuildFlag.UseCustomPlaneSnaps
                                              | Services.ContourBuildFlag.IncludeIntermediatePointsInResult;
            builder.InitFlags(flags);
            builder.SetEnabledBuildModes(listMethods, listNames);
            builder.FirstPointSelecting += OnCntBuilder1stPtSelecting;
            builder.FirstPointSelected += OnCntBuilder1stPtSelected;
            builder.SnapOverrideMode = InputJig.OsnapOverrideMode.OsModeCenter1;
            var locLoops = builder.BuildContour(Services.ContourBuildMethod.PolylineVertexByVertex);
            if (locLoops == null)
            {
                return hresult.e_Abort;
            }
            var externalContour = locLoops.External;
            if (externalContour == null || externalContour.Points.Count == 0)
            {
                return hresult.e_Abort;
            }

            // A frame is built from the builder's work-plane axes, with its origin at the
            // contour's start point. The loops are moved through its inverse into local
            // coordinates, so _SetLoops_xy gets planar loops whose start point is at (0,0).
            Vector3d xaxis = new Vector3d(), yaxis = new Vector3d();
            Point3d origin = new Point3d();
            Plane3d plane = builder.WorkPlane;
            plane.GetCoordSystem(ref origin, ref xaxis, ref yaxis) ;

            m_tfm = Matrix3d.SetCoordinateSystem(externalContour.StartPoint
                , xaxis, yaxis, plane.Normal);
            locLoops = locLoops.TransformBy(m_tfm.Inverse());
            if (Util.FLT(DbEntity.Visibility, 1.0))
            {
                DbEntity.Visibility = 1.0;
            }

            _SetLoops_xy(locLoops, false, m_contourType);
            CalcSizes();
            double thisth = m_rThickness;
            m_rThickness = -1.0;
            SetThickness(thisth, true); // чтобы не делал перерасчет, только флаг расчетности
            return hresult.s_Ok;
        }

        /// <summary>
        /// Asks the user for the plane of a 3D rectangle plate in a loop. Option 1 takes three
        /// points, option 2 takes a planar face and is the starting mode, and options 3 to 5 choose
        /// XY, YZ or ZX at once. Returns s_Ok with the plane, or e_Fail after a cancel, which also
        /// erases the entity.
        /// </summary>
        private hresult GetPlaneFor3dRectanglePlate(out Plane3d plane)
        {
            plane = Plane3d.XYPlane;
            Polyline3d planeContour = new Polyline3d();

            InputJig jig = new InputJig();
            jig.For3d = true;
            InputJig.PropertyInpector.UpdateProperties();
            InputJig.CommandBuilder commPlane = jig.BuildCommand();
            commPlane.Reset();
            commPlane.Add(1, Resources.Strings.PlaneByThreePoints, "by3Point");
            commPlane.Add(2, Resources.Strings.PlaneByObject, "byObject");
            commPlane.Add(3, "XOY", "xoy");
            commPlane.Add(4, "YOZ", "yoz");
            commPlane.Add(5, "ZOX", "zox");
            commPlane.State(-1, 2);
            commPlane.Complete();
            // commPlID holds the active option, starting at 2, the face mode; nPnt counts distinct
            // points collected in three-point mode.
            int commPlID = 2;
            int nPnt = 0;
            while (true)
            {
                string strPromptPoint = Resources.Strings.SpecifyFirstPoint;
                // Three-point mode turns snapping off and changes the prompt by how many points
                // are collected: first, second, then third.
                if (commPlID == 1)
                {
                    jig.SnapOverrideMode = InputJig.OsnapOverrideMode.OsModeNone;
                    jig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.Os3dModeNone;
                    if (nPnt == 1)
                    {
                        strPromptPoint = Resources.Strings.SpecifySecondPoint;
                    }
                    else if (nPnt == 2)
                    {
                        strPromptPoint = Resources.Strings.SelectThirdPoint;
                    }
                }
                else
                {
                    jig.SnapOverrideMode = InputJig.OsnapOverrideMode.OsModeEndpoint;
                    jig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.Os3dModeFace;
                    strPromptPoint = Resources.Strings.SpecifyPlanarFace_Prompt;
                }
                InputResult inpRes;
                // Three-point mode asks for a point relative to the last collected vertex; face
                // mode asks for an entity filtered to face sub-objects, with highlighting on.
                if (commPlID == 1)
                {
                    jig.AutoHighlight = false;
                    inpRes = jig.GetPoint(strPromptPoint, planeContour.Points.LastPoint);
                }
                else
                {
                    jig.AutoHighlight = true;
                    inpRes = jig.GetEntity(strPromptPoint, (uint)Pelvira.Mc3D.SubObjTypes.SubObjFace);
                }
                // Switching options resets the point count, the collected contour and the
                // temporary graphics. The fixed planes end the loop at once, while the other two
                // modes replace the jig's mouse-move handler with their own preview or filter.
                if (inpRes.Result == InputResult.ResultCode.Command)
                {
                    var comm = jig.GetCommand();
                    commPlID = comm.CommandID;

                    commPlane.State(-1, commPlID);
                    commPlane.Complete();
                    nPnt = 0;
                    planeContour = new Polyline3d();
                    m_TG.HideAll();
                    if (commPlID == 3)
                    {
                        plane = Plane3d.XYPlane;
                        break;
                    }
                    else if (commPlID == 4)
                    {
                        plane = Plane3d.YZPlane;
                        break;
                    }
                    else if (commPlID == 5)
                    {
                        plane = Plane3d.ZXPlane;
                        break;
                    }
                    else if (commPlID == 1)
                    {
                        // The three-point preview shows a copy of the collected points with the
                        // cursor point appended, so the contour in progress follows the mouse
                        // without changing planeContour.
                        jig.MouseMove = (s, e) =>
                        {
                            m_TG.HideAll();                            
                            Polyline3d clonePline = planeContour.Clone() as Polyline3d;
                            if (clonePline.Vertices.Count > 2 && nPnt == 2 )
                            {
                                clonePline.Vertices.RemoveVertexAt((uint)(clonePline.Vertices.Count - 1));   
                            }
                            clonePline.Vertices.AddVertex(e.Point);
                            m_TG.Show(clonePline);
                        };
                    }
                    else
                    {
                        // In face mode, hover is accepted only when something is snapped and its
                        // geometry is a plane, so non-planar faces cannot be chosen.
                        jig.MouseMove = (s, e) =>
                        {
                            e.Accept = false;
                            if (e.SnapedObjectId.IsNull)
                            {
                                return;
                            }
                            var geomEnt = Mc3D.Service.GetFEVGeometry(e.ObjectId);
                            if (geomEnt != null && geomEnt.GeometryType == EntityGeometryType.Plane)
                            {
                                e.Accept = true;
                            }                           
                        };
                    }
                }
                else if (inpRes.Result == InputResult.ResultCode.Cancel)
                {
                    // Cancelling erases the plate entity and returns e_Fail, which __PlaceObject
                    // passes on as e_Fail.
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                else if (inpRes.Result == InputResult.ResultCode.Normal)
                {
                    if (commPlID == 1)
                    {
                        // A point within Mc3D.Service.Tol3d of a collected vertex is ignored. From
                        // the third point on, IsPlanar is tried; if it returns false, the loop
                        // keeps asking and each new point joins the contour.
                        if (planeContour.Vertices.ToList().Find(x => x.Point.IsEqualTo(inpRes.Point, Mc3D.Service.Tol3d)) != null)
                        {
                            continue;
                        }
                        planeContour.Vertices.AddVertex(inpRes.Point);
                        if (++nPnt > 2)
                        {
                            if (planeContour.IsPlanar(out plane))
                            {
                                break;
                            }
                        }
                                            
                    }
                    else
                    {
                        // A picked entity ends the loop only when its geometry is a plane;
                        // otherwise the prompt repeats.
                        EntityGeometry geomEnt = Mc3D.Service.GetFEVGeometry(inpRes.ObjectId);
                        if (geomEnt != null && geomEnt.GeometryType == EntityGeometryType.Plane)
                        {
                            plane = geomEnt.Plane;
                            break;
                        }
                    }

                }
            }
            // Temporary graphics are hidden on every exit from the loop, whatever mode ended it.
            m_TG.HideAll();

            if (plane == null)
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }


        /// <summary>
        /// Preview handler for a 3D custom plate: the last vertex of the external contour is
        /// replaced by the cursor point and the polyline is shown as temporary graphics. For
        /// example, vertices A, B, C become A, B, cursor; an empty polyline only gets the cursor
        /// point.
        /// </summary>
        private void OnJigMouseMoveFor3dCustomPlate(object _em, InputEventArgs args)
        {
            m_TG.HideAll();
            if (m_polyExternalContour_xy.Vertices.Count > 0)
            {
                 m_polyExternalContour_xy.Vertices.RemoveVertexAt((uint) m_polyExternalContour_xy.Vertices.Count - 1);
            }
            m_polyExternalContour_xy.Vertices.AddVertex(args.Point);
            m_TG.Show(m_polyExternalContour_xy);
        }

        #endregion Overrides
    }
    #endregion KmPlateObj and KmTypePlateObj implementation

}
