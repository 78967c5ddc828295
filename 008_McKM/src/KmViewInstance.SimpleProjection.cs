/*
 * Builds 2D projected geometry of 3D model objects for a view instance, places the finished view
 * by dragging it, and keeps track of which model objects are left out of the projection. Both
 * projection getters follow the same path: prepare the drawing view from the source ids, rebuild
 * it for the stored direction, collect visible and optional hidden geometry, move it onto the
 * view-cube plane, map it into the entity's ECS and divide it by the drawing scale.
 * Get2DSimpleProjFrame supplies the frame rectangle used for clipping, for choosing a sheet scale
 * and for the on-screen frame. The placement methods hide the view, drag exploded copies with
 * transient graphics, then move the entity and show it again. Shared state includes
 * m_idObjInViewCubeForCloneObj (source id to clone id), m_idExlcludedObjsForProj and m_viewDir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Services;
using Mc3D = Pelvira.Mc3D;

namespace McKM;

public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject
{
    /// <summary>
    /// Returns projected geometry for the source object behind a cloned object. The list is empty
    /// if the clone has no source, if the drawing view cannot be prepared, if the source is not in
    /// it, or if projection yields nothing. With bOnlyOneObj only the source object goes into the
    /// drawing view; otherwise every source id in the clone map does.
    /// </summary>
    public List<EntityGeometry> Get2dProjectionFrom3dModel(McObjectId clonedObjId, bool bOnlyOneObj = false)
    {
        List<EntityGeometry> vRes = new List<EntityGeometry>();
        // The drawing view is built from source ids (the map keys), so the clone id must be
        // resolved to its source before any lookup.
        McObjectId idSrcObj = GetSrc3dObjIDByClonedObj(clonedObjId);
        if (idSrcObj.IsNull)
            return vRes;

        // Если выводится болтовое соединение, то необходимо скрыть 3d стержни и поместить на его место болтовое соединение (только для objInstId).
        List<McObjectId> vBindingElementObjIds = null;

        if (clonedObjId.IdentifiesObjectOfType<KmBoltedConnectionInstance>())
        {
            clonedObjId.GetObjectOfType<KmBoltedConnectionInstance>(); // clone bolted connection object
            // When bolted connections are shown, the binding-element list is the result of
            // ExcludeBoltedConnection over all source ids, plus this connection's own source. It
            // goes to PrepareDrawingView together with the object list.
            if (m_bShowBoltedConnection)
            {
                // the basic stiffners object ids of the bolting connection
                vBindingElementObjIds = ExcludeBoltedConnection(m_idObjInViewCubeForCloneObj.Keys.ToList());
                // The Contains check keeps the source id from being listed twice.
                if (!vBindingElementObjIds.Contains(idSrcObj))
                    vBindingElementObjIds.Add(idSrcObj);
            }
        }

        List<McObjectId> vObjIds;
        if (bOnlyOneObj)
            vObjIds = new List<McObjectId> {idSrcObj};
        else
            vObjIds = m_idObjInViewCubeForCloneObj.Keys.ToList();

        // A failed preparation ends the method with an empty result, so nothing further is read
        // from m_drawView.
        if (!PrepareDrawingView(vObjIds, vBindingElementObjIds))
            return vRes;

        // UpdateDrawingView is called only for directions other than Front; for Front the prepared
        // view is used as it is.
        if (m_viewDir != Mc3D.ViewDirection.Front)
            UpdateDrawingView(m_viewDir);

        // The source can be missing from the drawing view, for example when the object set passed
        // in above did not include it.
        if (!m_drawView.Contains3dEnt(idSrcObj))
            return vRes;

        // The third argument picks visible (true) or hidden (false) geometry, which matches the
        // flag later passed to SettingGeometry for each set.
        List<EntityGeometry> vEntGeoms = m_drawView.GetProjectedGeometryForObject(idSrcObj, true, true);
        SettingGeometry(vEntGeoms, true);
        if (vEntGeoms != null)
            vRes.AddRange(vEntGeoms);
        // Hidden-line geometry is added only when ShowHiddenLines is set, and it comes after the
        // visible geometry in the result.
        if (ShowHiddenLines)
        {
            List<EntityGeometry> vEntGeomsHide = m_drawView.GetProjectedGeometryForObject(idSrcObj, true, false);
            if (vEntGeomsHide != null)
            {
                SettingGeometry(vEntGeomsHide, false);
                vRes.AddRange(vEntGeomsHide);
            }
        }

        if (vRes.Count < 1)
            return vRes;

        // The view-cube transform for m_viewDir sets the projection plane: its origin and its X
        // and Y axes. The center of all 3D entities is dropped onto that plane along the normal.
        // The offset from the plane origin to that foot point is the shift. Example: plane origin
        // (0,0,0) with normal Z and center (50,20,100) give a foot (50,20,0) and an offset of
        // (50,20,0) before it is converted.
        Get3dViewCubeDir4SimpleProj(out Vector3d vDummy, out Matrix3d tfmModelInViewCube, m_viewDir);
        Point3d pt = new Point3d();
        Vector3d vx = new Vector3d(), vy = new Vector3d(), vz = new Vector3d();
        tfmModelInViewCube.GetCoordinateSystem(ref pt, ref vx, ref vy, ref vz);
        Plane3d plViewPlane = new Plane3d(pt, vx, vy);
        Point3d ptCrossViewPlaneAndCenterLine = new Point3d();
        plViewPlane.IntersectWith(new Line3d(m_drawView.CenterPointOf3dEnts, plViewPlane.Normal), ref ptCrossViewPlaneAndCenterLine);
        Point3d ptPlaneBasePnt = plViewPlane.Origin;
        Vector3d vMove = ptCrossViewPlaneAndCenterLine - ptPlaneBasePnt;
        GetECS(out Matrix3d tfmECS);
        // The offset is measured in view-cube coordinates, so GetMatrixFromTo re-expresses it
        // relative to the entity's ECS before the displacement is built.
        Matrix3d tfmCurrentWcsInBaseViewWcs = KmUtil.GetMatrixFromTo(tfmModelInViewCube, tfmECS);
        vMove = vMove.TransformBy(tfmCurrentWcsInBaseViewWcs);
        Matrix3d tfmMove = Matrix3d.Displacement(vMove);
        foreach (EntityGeometry g in vRes)
            g.TransformBy(tfmMove);

        // A non-unit drawing scale shrinks the geometry toward the ECS origin by 1/DScale; with
        // DScale 2 a 100-unit edge becomes 50. KmUtil.Equ decides whether the scale counts as 1.
        if (!KmUtil.Equ(DbEntity.DScale, 1))
        {
            Matrix3d tfmScale = Matrix3d.Scaling(1 / DbEntity.DScale, Point3d.Origin.TransformBy(tfmECS));
            foreach (var vGeom in vRes)
                vGeom.TransformBy(tfmScale);
        }

        return vRes;
    }

    /// <summary>
    /// Same pipeline as Get2dProjectionFrom3dModel, but for a weld segment id. It always prepares
    /// the view with all source ids and no binding elements, and it checks membership with
    /// ContainsCustom3dEnt.
    /// </summary>
    public List<EntityGeometry> Get2dWeldProjection(McObjectId segmentId)
    {
        List<EntityGeometry> vRes = new List<EntityGeometry>();
        if (segmentId.IsNull)
            return vRes;
        if (!PrepareDrawingView( m_idObjInViewCubeForCloneObj.Keys.ToList(), null))
            return vRes;
        if (m_viewDir != Mc3D.ViewDirection.Front)
            UpdateDrawingView(m_viewDir);
        if (!m_drawView.ContainsCustom3dEnt(segmentId))
            return vRes;
        List<EntityGeometry> vEntGeoms = m_drawView.GetProjectedGeometryForObject(segmentId, true, true);
        SettingGeometry(vEntGeoms, true);
        if (vEntGeoms != null)
            vRes.AddRange(vEntGeoms);
        if (ShowHiddenLines)
        {
            List<EntityGeometry> vEntGeomsHide = m_drawView.GetProjectedGeometryForObject(segmentId, true, false);
            if (vEntGeomsHide != null)
            {
                SettingGeometry(vEntGeomsHide, false);
                vRes.AddRange(vEntGeomsHide);
            }
        }
        if (vRes.Count < 1)
            return vRes;

        // The same plane shift, ECS mapping and scale division as the object projection, so weld
        // lines line up with the projected parts.
        Get3dViewCubeDir4SimpleProj(out Vector3d vDummy, out Matrix3d tfmModelInViewCube, m_viewDir);
        Point3d pt = new Point3d();
        Vector3d vx = new Vector3d(), vy = new Vector3d(), vz = new Vector3d();
        tfmModelInViewCube.GetCoordinateSystem(ref pt, ref vx, ref vy, ref vz);
        Plane3d plViewPlane = new Plane3d(pt, vx, vy);
        Point3d ptCrossViewPlaneAndCenterLine = new Point3d();
        plViewPlane.IntersectWith(new Line3d(m_drawView.CenterPointOf3dEnts, plViewPlane.Normal), ref ptCrossViewPlaneAndCenterLine);
        Point3d ptPlaneBasePnt = plViewPlane.Origin;
        Vector3d vMove = ptCrossViewPlaneAndCenterLine - ptPlaneBasePnt;
        GetECS(out Matrix3d tfmECS);
        Matrix3d tfmCurrentWcsInBaseViewWcs = KmUtil.GetMatrixFromTo(tfmModelInViewCube, tfmECS);
        vMove = vMove.TransformBy(tfmCurrentWcsInBaseViewWcs);
        Matrix3d tfmMove = Matrix3d.Displacement(vMove);
        foreach (EntityGeometry g in vRes)
            g.TransformBy(tfmMove);

        if (!KmUtil.Equ(DbEntity.DScale, 1))
        {
            Matrix3d tfmScale = Matrix3d.Scaling(1 / DbEntity.DScale, Point3d.Origin.TransformBy(tfmECS));
            foreach (var vGeom in vRes)
                vGeom.TransformBy(tfmScale);
        }

        return vRes;
    }

    /// <summary>
    /// Finds every source object whose meta object's ObjectTypeID equals strObjType. Each one is
    /// recorded as excluded and its clone is removed. A null or empty type does nothing.
    /// </summary>
    public void ExcludeAllObjsByTypeForProj(string strObjType)
    {
        if (string.IsNullOrEmpty(strObjType))
            return;
        // Matches are gathered into a set and removed only after the loop, so the clone map is not
        // changed while it is being enumerated.
        HashSet<McObjectId> vObjsForRemove = new HashSet<McObjectId>();
        foreach (var pair in m_idObjInViewCubeForCloneObj)
        {
            McObjectId vObjId = pair.Key;
            IKmGenericMetaObj vMetaObj = GetGenericMetaObjFromObjInstID(vObjId);
            // The double negation is a plain ordinal string-equality test on the type id.
            if (vMetaObj != null && !(vMetaObj.ObjectTypeID != strObjType))
            {
                vObjsForRemove.Add(vObjId);
                if (!m_idExlcludedObjsForProj.Contains(vObjId))
                {
                    // TryModify is called only when an id is newly added, so ids that were already
                    // excluded cause no modification.
                    TryModify();
                    m_idExlcludedObjsForProj.Add(vObjId);
                }
            }
        }

        RemoveClonedObj(vObjsForRemove, false);
    }

    /// <summary>
    /// Brings back objects of one type. It scans every object in the view cube rather than the
    /// clone map, so objects that currently have no clone can still be found. Matches leave the
    /// excluded set and get new clones through AddNewClonedObj.
    /// </summary>
    public void IncludeAllObjsByTypeForProj(string strObjTypeID)
    {
        if (string.IsNullOrEmpty(strObjTypeID))
            return;
        Km3dViewCube viewcube = ViewCube;
        if (viewcube == null)
            return;
        List<McObjectId> vObjId = viewcube.GetObjectsInViewCube();
        HashSet<McObjectId> vObjsForAdding = new HashSet<McObjectId>();
        foreach (McObjectId v in vObjId)
        {
            IKmGenericMetaObj vMetaObj = GetGenericMetaObjFromObjInstID(v);
            if (vMetaObj != null && !(vMetaObj.ObjectTypeID != strObjTypeID))
            {
                vObjsForAdding.Add(v);
                if (m_idExlcludedObjsForProj.Contains(v))
                {
                    TryModify();
                    m_idExlcludedObjsForProj.Remove(v);
                }
            }
        }

        AddNewClonedObj(vObjsForAdding);
    }

    /// <summary>
    /// Returns null when the entity is not an IKmGenericObjInst or has no KmO; callers treat null
    /// as "no type match".
    /// </summary>
    private IKmGenericMetaObj GetGenericMetaObjFromObjInstID(McObjectId objInstID)
    {
        IKmGenericObjInst vObjInst = objInstID.GetObjectOfType<McEntity>() as IKmGenericObjInst;
        if (vObjInst == null || vObjInst.KmO == null)
            return null;
        return vObjInst.KmO.MetaObj;
    }

    /// <summary>
    /// Bounds of the clones (map values), not of the sources, built from each clone's object
    /// geometry. With bApplySwell the box grows by 10/DScale; for example, DScale 2 gives a swell
    /// of 5.
    /// </summary>
    BoundBlock GetBoundAllClonedObjs(bool bApplySwell = false)
    {
        List<EntityGeometry> vGeoms = new List<EntityGeometry>();
        foreach (McObjectId v in m_idObjInViewCubeForCloneObj.Values)
        {
            IKmGenericObjInst vObjInst = v.GetObjectOfType<McEntity>() as IKmGenericObjInst;
            if (vObjInst != null)
                vGeoms.AddRange(KmGenericObjects.GetKmObjectGeoms(vObjInst, false));
        }

        BoundBlock vRes = KmUtil.GetOrthoBounds(vGeoms, false);
        if (bApplySwell)
        {
            double dScale = DbEntity.DScale;
            double dSwell = 10 * (1 / dScale);
            vRes.Swell(dSwell);
        }
        return vRes;
    }

    /// <summary>
    /// Returns the view frame moved by the instance's ECS. A joint uses a copy of its own Frame and
    /// its own ECS; other views use Get2DSimpleProjFrame. A null frame is returned untouched.
    /// </summary>
    public Polyline3d GetViewFrame_dcs()
    {
        Polyline3d pl = null;

        Matrix3d tm = Matrix3d.Identity;

        if (this is KmJointInstance)
        {
            KmJointInstance view_joint = this as KmJointInstance;
            pl = view_joint.Frame.Clone() as Polyline3d;
            view_joint.GetECS(out tm);
        }
        else if (this is KmViewInstance)
        {
            pl = Get2DSimpleProjFrame();
            GetECS(out tm);
        }

        if (pl != null)
            pl = pl.TransformBy(tm) as Polyline3d;

        return pl;
    }

    /// <summary>
    /// Builds the frame rectangle in local coordinates from view-cube sizes divided by DScale.
    /// Example: Width 100, BottomHigth 20, TopHigth 30 and DScale 2 give w 50, h1 10 and h2 15. A
    /// Front view then spans (0,-10) to (50,15). Without a view cube an empty polyline is returned.
    /// </summary>
    public Polyline3d Get2DSimpleProjFrame()
    {
        Km3dViewCube viewcube = ViewCube;
        if (viewcube == null)
            return new Polyline3d();

        Point3d pt1 = Point3d.Origin;
        Point3d pt2 = Point3d.Origin;

        double dScale = DbEntity.DScale;
        double w = viewcube.Width * 1 / dScale;
        double h1 = viewcube.BottomHigth * 1 / dScale;
        double h2 = viewcube.TopHigth * 1 / dScale;
        double dep = viewcube.HalfDepthPlus * 1 / dScale;

        Mc3D.ViewDirection viewDir = ViewDir;

        // Isometric directions are folded to Left or Right here, the same way
        // Get3dViewCubeDir4SimpleProj folds them. Any direction not handled below leaves both
        // corners at the origin.
        if (viewDir == Mc3D.ViewDirection.IsoTopLeft || viewDir == Mc3D.ViewDirection.IsoTopRight)
            viewDir = Mc3D.ViewDirection.Left;
        else if (viewDir == Mc3D.ViewDirection.IsoBottomRight || viewDir == Mc3D.ViewDirection.IsoBottomLeft)
            viewDir = Mc3D.ViewDirection.Right;
                
            
        if (viewDir == Mc3D.ViewDirection.Front || viewDir == Mc3D.ViewDirection.Back)
        {
            pt1 = Point3d.Origin - Vector3d.YAxis * h1;
            pt2 = Point3d.Origin + Vector3d.XAxis * w + Vector3d.YAxis * h2;
        }
        else if (viewDir == Mc3D.ViewDirection.Top || viewDir == Mc3D.ViewDirection.Bottom)
        {
            // Top and Bottom use the half depth on both sides of the X axis, so the height is
            // 2*dep.
            pt1 = Point3d.Origin - Vector3d.YAxis * dep;
            pt2 = Point3d.Origin + Vector3d.XAxis * w + Vector3d.YAxis * dep;
        }
        else if (viewDir == Mc3D.ViewDirection.Left || viewDir == Mc3D.ViewDirection.Right)
        {
            double w_iso = 0; // ISO
            double h_iso = 0; // ISO

            // Side views are centered at (dep,0). dW is applied on both sides of the center, so
            // the frame is 2*dW wide and dH tall.
            Point3d ptCener = Point3d.Origin + Vector3d.XAxis * dep;

            // For isometric projections with valid clone bounds, the center and sizes come from
            // those bounds taken into local coordinates. Each size is used only if it is larger
            // than the cube value. Example: dep 40 and w_iso 60 give dW 60 and a width of 120.
            if (IsIsometricProj())
            {
                BoundBlock vBound = GetBoundAllClonedObjs(false);
                if (vBound.IsValid) // можно брать текущую проекцию 3D Вид
                {
                    GetECS(out Matrix3d mtxUCS);
                    BoundBlock pb = vBound.TransformBy(mtxUCS.Inverse());

                    ptCener = pb.Center;
                    w_iso = pb.SizeByX;
                    h_iso = pb.SizeByY;
                }
            }

            double dW = Math.Max(w_iso, dep);
            double dH = Math.Max(h_iso, h1 + h2);

            pt1 = ptCener - Vector3d.XAxis * dW - Vector3d.YAxis * (dH / 2);
            pt2 = ptCener + Vector3d.XAxis * dW + Vector3d.YAxis * (dH / 2);
        }

        return Polyline3d.CreateRectangle(pt1, pt2);
    }
    /// <summary>
    /// Explodes the view entity and all contained objects. If the view entity explodes to null,
    /// null is returned. When clipping is requested for a projection view, only the parts of the
    /// contained geometry inside the frame are kept. If the cut fails, the unclipped geometry is
    /// added instead.
    /// </summary>
    List<EntityGeometry> GetGeoms(bool bCutObjGeoms)
    {
        List<EntityGeometry> vExplodeViewFrame = DbEntity.Explode();
        if (vExplodeViewFrame == null)
            return vExplodeViewFrame;
        List<EntityGeometry> vExplodeClonedObjs = new List<EntityGeometry>();
        List<McObjectId> vIdClonedObjs = GetAllContainedObjIds();
        foreach (McObjectId v in vIdClonedObjs)
        {
            McDbEntity vdbEnt = v.GetObjectOfType<McDbEntity>();
            if (vdbEnt != null)
            {
                List<EntityGeometry> vListExpl = vdbEnt.Explode();
                if (vListExpl != null)
                    vExplodeClonedObjs.AddRange(vListExpl);
            }
        }

        if (bCutObjGeoms && IsProjectionView)
        {
            McCutter vCutter = new McCutter(new CutterParameters { CreateInside = true, CreateOutside = true });
            Polyline3d pl = Get2DSimpleProjFrame();
            if (pl == null)
                return vExplodeViewFrame;
            hresult hr = vCutter.Cut(vExplodeClonedObjs, pl);
            if (hr == hresult.s_Ok)
                vExplodeViewFrame.AddRange(vCutter.GetInnerGeometry());
            else
                vExplodeViewFrame.AddRange(vExplodeClonedObjs);
        }
        else
            vExplodeViewFrame.AddRange(vExplodeClonedObjs);

        return vExplodeViewFrame;
    }

    /// <summary>
    /// Picks a sheet scale for a projection view placed on a sheet. Model space, a missing document
    /// or invalid bounds give 1.
    /// </summary>
    public double CalculateScaleInSheet()
    {
        double dScale = 1;
        if (!IsProjectionView)
            return dScale;
        McDocument doc = DbEntity.Document;
        if (doc == null || doc.IsModel)
            return dScale;
        BoundBlock bbSheet = doc.SpaceBounds;
        BoundBlock bbEnt = Get2DSimpleProjFrame().OrthoBoundBlock();
        if (!bbSheet.IsValid || !bbEnt.IsValid)
            return dScale;
        // The axis where the frame fills more of the sheet (the smaller ratio) decides the target,
        // so that the frame takes one third of that sheet size. Example: sheet 420x297 and frame
        // 280x99 give ratios 1.5 and 3, so width decides and the target is 280/140 = 2.
        double entWidth = bbSheet.SizeByX;
        double entHight = bbSheet.SizeByY;
        double frameWidth = bbEnt.SizeByX;
        double frameHight = bbEnt.SizeByY;
        double m_CoeffWidth = entWidth / frameWidth;
        double m_CoeffHight = entHight / frameHight;
        if (m_CoeffWidth < m_CoeffHight)
            dScale = frameWidth / (entWidth / 3);
        else
            dScale = frameHight / (entHight / 3);
        // The chosen scale is the smallest style measure scale strictly above the target. For a
        // target of 2 among 1, 2, 2.5 and 5 that is 2.5, because an exact 2 is not picked. If no
        // scale is larger, the result is 1.
        List<string> stl = McObjectManager.CurrentStyle.GetMeasureScales();
        double fS = double.MaxValue;
        double nM = 0;
        for (int i = 0; i < stl.Count; i++)
        {
            double sc = McObjectManager.CurrentStyle.NameToMeasureScale(stl[i]);
            double nDelta = sc - dScale;

            if (nDelta > 0 && nDelta < fS)
            {
                nM = sc;
                fS = nDelta;
            }
        }

        if (nM != 0) dScale = nM;
        else dScale = 1;

        return dScale;
    }

    /// <summary>
    /// Lets the user drag the view without a parent. The view is hidden, and its clipped, exploded
    /// geometry follows the cursor as transient graphics. When otherProj is given, the view snaps
    /// to the line through that view's bounding-box center. On accept the entity moves by the total
    /// drag, is shown again and its text note is rebuilt. Cancel returns e_Fail before any move.
    /// </summary>
    public hresult Place2DSimpleProjwithoutParentView(KmViewInstance otherProj)
    {
        InputJig currentView = new InputJig();
        currentView.ExcludeObject(ID);
        Point3d basePnt = Point3d.Origin;
        List<EntityGeometry> geoms4Placement = GetGeoms(true);
        basePnt = KmUtil.GetOrthoBounds(geoms4Placement, false).Center;
        Point3d ptPlacement = basePnt;

        InputJig currentView1 = new InputJig();
        currentView1.For3d = true;
        currentView1.ExcludeObject(ID);
        var TG = new McTransientGraphics();

        int iGraphics = 0;
        SetVisibilityView(false);
        var box = DbEntity.BoundingBox;
        // The snap distance is a tenth of the view's bounding-box height, or of its width for Top
        // and Bottom; a height of 200 gives 20.
        var dDist4Stick = box.SizeByY;
        if (ViewDir == Mc3D.ViewDirection.Top || ViewDir == Mc3D.ViewDirection.Bottom)
            dDist4Stick = box.SizeByX;
        dDist4Stick /= 10;

        Point3d pnt4Align = Point3d.Origin;

        // The snap line runs along X through the other view's center, or along Y for Top and
        // Bottom. pnt4Align is written only when true is returned, so it must be read right after
        // a true result.
        Func<KmViewInstance, Point3d, bool> funcNeedAlign = (KmViewInstance frontProj, Point3d pnt) =>
        {
            if (frontProj == null)
                return false;

            Vector3d vDir = Vector3d.XAxis;
            if (ViewDir == Mc3D.ViewDirection.Top || ViewDir == Mc3D.ViewDirection.Bottom)
                vDir = Vector3d.YAxis;

            Point3d ptCros = new Line3d(frontProj.DbEntity.BoundingBox.Center, vDir).ClosestPointTo(pnt);

            // No snapping happens when Util.FGE holds for the cursor's distance to the line and
            // dDist4Stick; otherwise the cursor is moved onto the line.
            if (Util.FGE(pnt.DistanceTo(ptCros), dDist4Stick))
                return false;
            pnt4Align = ptCros;

            return true;
        };


        currentView1.MouseMove += new EventHandler<InputEventArgs>((object _em, InputEventArgs args) =>
        {
            Point3d newPos = args.Point;

            if (funcNeedAlign(otherProj, newPos))
            {
                newPos = pnt4Align;
            }

            // The geometry moves by the change since the last event, so ptPlacement always matches
            // where the preview sits. ptPlacement - basePnt is then the total drag.
            Matrix3d vMove = Matrix3d.Displacement(newPos - ptPlacement);
            ptPlacement = ptPlacement.TransformBy(vMove);
            foreach (var geom in geoms4Placement)
                geom.TransformBy(vMove);
            // The previous transient set is hidden before the moved copy is shown, so only one
            // preview is on screen.
            TG.Hide(iGraphics);
            iGraphics = TG.Show(geoms4Placement);
        });
        string strDirectionOfView = String.Empty;
        ViewDirection2String(m_viewDir, out strDirectionOfView);
        string sMsg = string.Format("{0} ({1})", McKM.Resources.Strings.SpecViewPosition, strDirectionOfView);
        InputResult ipRes = currentView1.GetPoint(sMsg);
        TG.HideAll();
        if (ipRes.Result == InputResult.ResultCode.Cancel)
            return hresult.e_Fail;

        Matrix3d vMatr = Matrix3d.Displacement(ptPlacement - basePnt);
        DbEntity.Transform(vMatr);
        SetVisibilityView(true);
        RebuildTextNote();
        return hresult.s_Ok;
    }

    /// <summary>
    /// Places a new view by dragging. For a child view the cursor position picks the view direction
    /// through GetViewDirection. When the direction changes, every clone is set up again for it and
    /// the preview geometry is rebuilt. A click inside the parent frame is rejected and the prompt
    /// repeats. On accept the direction, position and matching projection settings are stored.
    /// </summary>
    public hresult Place2DSimpleProj(bool bChildView, List<ProjectionSettings> projParamsList)
    {
        InputJig currentView = new InputJig();
        currentView.ExcludeObject(ID);
        Point3d basePnt = Point3d.Origin;

        // Returns the first settings entry for the direction, or null if there is none.
        Func<List<ProjectionSettings>, Mc3D.ViewDirection, ProjectionSettings> GetCurProjectionSettings = (List<ProjectionSettings> ParamsList, Mc3D.ViewDirection vd) =>
        {
            foreach (var l in ParamsList)
                if (l.ViewDirection == vd)
                    return l;
            return null;
        };


        List<EntityGeometry> geoms4Dragg = GetGeoms(true);
        List<EntityGeometry> geoms4Align = new List<EntityGeometry>();
        if (bChildView)
        {
            List<McObjectId> vView = new List<McObjectId>();
            vView.Add(m_parentId);
            KmViewInstance vParentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (vParentView != null && vParentView.m_childsIds != null)
                vView.AddRange(vParentView.m_childsIds);

            foreach(var vId in vView)
            {
                if (vId == ID)
                    continue;
                KmViewInstance vInstView = vId.GetObjectOfType<KmViewInstance>();
                if (vInstView != null)
                {
                    geoms4Align.AddRange(vInstView.DbEntity.Explode());
                    var vGuidOfCreatedViews = vInstView.GetAllContainedObjIds();
                    foreach (var vCreateObj in vGuidOfCreatedViews)
                    {
                        McDbEntity vEnt = vCreateObj.GetObjectOfType<McDbEntity>();
                        if (vEnt != null)
                            geoms4Align.AddRange(vEnt.Explode());
                    }
                }
            }
        }

        basePnt = KmUtil.GetOrthoBounds(geoms4Dragg, false).Center;
        Point3d ptPlacement = basePnt;

        InputJig currentView1 = new InputJig();
        currentView1.For3d = true;
        currentView1.ExcludeObject(ID);
        var TG = new McTransientGraphics();

        int iGraphics = 0;
        SetVisibilityView(false);

        // Starts at Front, so the first cursor position that maps to another direction starts a
        // rebuild.
        Mc3D.ViewDirection viewDir = Mc3D.ViewDirection.Front;
        bool bDraw = true;

        currentView1.MouseMove += new EventHandler<InputEventArgs>((object _em, InputEventArgs args) =>
        {
            if (bChildView)
            {
                bDraw = true;
                Mc3D.ViewDirection curViewDir = GetViewDirection(args.Point);
                if (curViewDir != viewDir)
                {
                    // Необходимо перестроить.
                    // 1. Установить свойства 3d объекта дочернего вида, куда попадает указатель. В первую очередь это направление взгляда.
                    // 2. Перестроить заклонированные объекты.
                    Get3dViewCubeDir4SimpleProj(out Vector3d vx, out Matrix3d tfm_cube4Dir, curViewDir);
                    viewDir = curViewDir;
                    // For each source and clone pair, m_viewDir is set and CloneSetup reconfigures
                    // the clone for the new cube direction before the measure scale, profile cut
                    // and draw order are applied. basePnt is reset to the center of the rebuilt
                    // geometry, so the final move is measured from it.
                    foreach (var pair in m_idObjInViewCubeForCloneObj)
                    {
                        IKmGenericObjInst objOrigin = pair.Key.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                        IKmGenericObjInst objClone = pair.Value.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                        if (objOrigin != null && objClone != null)
                        {
                            TryModify();
                            m_viewDir = curViewDir;
                            DbEntity.Update();
                            KmGenericObjects.CloneSetup(objOrigin, objClone, vx, tfm_cube4Dir);
                            // Заклонируем и обновим свойства объекта
                            SetMeasureScaleOfObject(objClone as McEntity, false);
                            UpdateCuttingOfProfile(objClone as KmObjectInstance);
                            SetZOrderOfClonedObjects(vx, tfm_cube4Dir);
                            DbEntity.Update();
                            geoms4Dragg = GetGeoms(true);
                            ptPlacement = KmUtil.GetOrthoBounds(geoms4Dragg, false).Center;
                            basePnt = ptPlacement;
                        }
                    }
                }
            }


            #region Align to crossing point

            Point3d newPos = args.Point;

            // The parent's frame is taken into world coordinates through the parent's ECS. A
            // cursor inside it turns off the preview; outside it the point is aligned for the
            // child through GetAlignPnt4ChildView.
            KmViewInstance vParentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (vParentView != null)
            {
                BoundBlock vViewBox = vParentView.Get2DSimpleProjFrame().OrthoBoundBlock();
                vParentView.GetECS(out Matrix3d vDCStoParentWCS);
                vViewBox = vViewBox.TransformBy(vDCStoParentWCS);
                if (vViewBox.Contains(args.Point))
                    bDraw = false;
                if (bDraw)
                    newPos = GetAlignPnt4ChildView(args.Point, viewDir);
            }
            #endregion Align to crossing point

            Matrix3d vMove = Matrix3d.Displacement(newPos - ptPlacement);
            ptPlacement = ptPlacement.TransformBy(vMove);
            foreach (var geom in geoms4Dragg)
                geom.TransformBy(vMove);
            TG.Hide(iGraphics);
            if (bDraw)
                iGraphics = TG.Show(geoms4Dragg);
        });

        InputResult ipRes;
        // The prompt repeats while the last accepted point left bDraw false, meaning it fell
        // inside the parent frame, until the user cancels.
        do
        {
            ipRes = currentView1.GetPoint(McKM.Resources.Strings.SpecViewPosition);
        }
        while (!bDraw && ipRes.Result != InputResult.ResultCode.Cancel);


        TG.HideAll();
        if (ipRes.Result == InputResult.ResultCode.Cancel)
            return hresult.e_Fail;

        // The direction reached while dragging becomes the stored direction. The entity is moved
        // by the total drag from the latest base point, and the settings for that direction set
        // the presentation type and auto-update.
        m_viewDir = viewDir;
        Matrix3d vMatr = Matrix3d.Displacement(ptPlacement - basePnt);
        DbEntity.Transform(vMatr);
        ProjectionSettings vCurrentSettings = GetCurProjectionSettings.Invoke(projParamsList, viewDir);
        SetPresentType(vCurrentSettings.PresentType);
        AutoUpdateProj = vCurrentSettings.AutoUpdate;
        SetVisibilityView(true);
        return hresult.s_Ok;
    }

    /// <summary>
    /// Sets the view entity and each contained object to 1 or 0 visibility and updates each of
    /// them, so the whole view hides or shows as one.
    /// </summary>
    private void SetVisibilityView(bool bVisibility)
    {
        double nVisibility = bVisibility ? 1 : 0;
        DbEntity.Visibility = nVisibility;
        DbEntity.Update();
        var Ents = GetAllContainedObjIds();
        foreach (McObjectId it in Ents)
        {
            McDbEntity ent = it.GetObjectOfType<McDbEntity>();
            if (ent != null)
            {
                ent.Visibility = nVisibility;
                ent.Update();
            }
        }
    }

    /// <summary>
    /// Returns the view-cube matrix and direction for a view direction, with isometric directions
    /// folded to Left or Right. Without a view cube both outputs stay as identity.
    /// </summary>
    public void Get3dViewCubeDir4SimpleProj(out Vector3d viewCubeDir, out Matrix3d viewCubeTfm, Mc3D.ViewDirection viewDir)
    {
        viewCubeDir = Vector3d.Identity;
        viewCubeTfm = Matrix3d.Identity;

        Km3dViewCube vViewCube = ViewCube;
        if (vViewCube == null)
            return;
        if (viewDir == Mc3D.ViewDirection.IsoTopLeft || viewDir == Mc3D.ViewDirection.IsoTopRight)
            viewDir = Mc3D.ViewDirection.Left;
        else if (viewDir == Mc3D.ViewDirection.IsoBottomRight || viewDir == Mc3D.ViewDirection.IsoBottomLeft)
            viewDir = Mc3D.ViewDirection.Right;
        viewCubeTfm = vViewCube.GetMatrixByViewDirection(viewDir, out viewCubeDir);
    }
}
