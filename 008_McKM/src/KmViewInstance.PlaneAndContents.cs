using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Projects;
using Pelvira.CustomObjectBase;
using Pelvira.Objects;
using Pelvira.Runtime;

namespace McKM
{
    #region KmViewInstance, uses as Km view
    //--------------------------------------------------------------------------------
    /// <summary>
    /// KmView instance -  kmView object instance.
    /// </summary>
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, Pelvira.DataServices.IAreaObject
    {
        /// <summary>
        /// Provides copying a km view object to other group.
        /// </summary>
        /// <param name="destGroup">Destination group.</param>
        /// <param name="existTfm">Use existed transformation between source group and destination group.</param>
        /// <param name="mapAsmOccCopiedAssist">
        /// 1. It is not able for null as parameter in normal;
        /// 2. It is able for null as parameter only when copying a whole-group.
        /// </param>
        /// <returns>The result of copying new object.</returns>
        public KmViewInstance CopyToAnotherGroup(KmGroup destGroup, Matrix3d existTfm, 
            Dictionary<McObjectId, AsmOccCopiedAssist> mapAsmOccCopiedAssist = null)
        {
            // A missing view object or host group, a missing destination, or a destination equal
            // to the source all give null before anything is changed or an undo point is opened.
            KmGroup srcGroup = this.KmV == null ? null : this.KmV.HostKmGroup;
            if (destGroup == null || srcGroup == null || srcGroup == destGroup)
                return null;

            if (this.KmV == null)
                return null;
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (doc == null)
                return null;

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();
                // One exception instance is thrown from every failure point in this method. Throws
                // inside the per-object loop are caught there. Throws outside it reach the outer
                // catch, which nulls the result and rolls back the undo point.
                SystemException failExp = new System.InvalidOperationException();

                KmViewInstance newViewInst=null;
                // The command mode is switched to TransmitDWG for the whole copy and set back once
                // the try block ends, whether the copy succeeded or not.
                McObjectManager.CommandMode oldMode = McObjectManager.CurrentCommandMode;
                McObjectManager.CurrentCommandMode = McObjectManager.CommandMode.CopyCut;

                try
                {
                    // If the source group reports any assembly occurrences for the destination
                    // group, the user is notified and the whole copy is abandoned.
                    if (srcGroup.GetCountOfContainingAsmOccs(false, destGroup) > 0)
                    {
                        McContext.ShowNotification(
                            String.Format(Resources.Strings.CannotMoveView, destGroup.Name));
                        KmUtil.DbgErrMsg("Failed to clone the copying view's contents");
                        throw failExp;
                    }
                    Matrix3d transform;
                    // An identity matrix means no transformation was supplied, so one is requested
                    // from _copyToAnotherGrp_getDispTfm. If that returns false, the cancellation
                    // exception reaches the outer catch and everything is undone.
                    if (existTfm.IsIdentity())
                    {
                        if (!this._copyToAnotherGrp_getDispTfm(out transform, null))
                            throw new System.OperationCanceledException();
                    }
                    else
                        transform = existTfm;

                    // The view itself goes first in the clone list so its copy can be looked up in
                    // the returned id map.
                    List<McObjectId> ids = new List<McObjectId>() {this.ID};

                    // A design object is cloned only if it is an entity and no other
                    // KmViewInstance is among its reactors. An object shared with another view is
                    // left out of the copy.
                    foreach(var it in this.GetDesignObjects())
                    {
                        McDbEntity dm = it.GetObjectOfType<McDbEntity>();
                        bool flag = false;
                        if (dm != null)
                        {
                            flag = true;
                            var reactors = dm.GetReactors();
                            foreach (var reactorId in reactors)
                            {
                                if (reactorId == this.ID)
                                    continue;
                                McEntity otherReactorEnt = reactorId.GetObject() as McEntity;
                                if (otherReactorEnt != null && otherReactorEnt is KmViewInstance)
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }
                        
                        if (flag)
                            ids.Add(it);
                    }
                    // Objects lying inside the view bound are cloned too. The call returns null
                    // for a 3D view or an invalid bound, and then this step is skipped.
                    List<McObjectId> boundIds = GetAllObjsInBoundView(typeof(McParametricObject), typeof(DbGeometry));
                    if(boundIds != null)
                    {
                        // When the static set s_otherObjIds2Copy is in use, a bound object is
                        // added only if it is not already in the set, and it is then recorded
                        // there. This way, several views copied in one batch clone a shared object
                        // only once.
                        if(s_otherObjIds2Copy != null)
                        {
                            HashSet<McObjectId> sMinus = new HashSet<McObjectId>(boundIds);
                            sMinus.ExceptWith(s_otherObjIds2Copy);
                            foreach(var idouter in sMinus)
                            {
                                s_otherObjIds2Copy.Add(idouter);
                                ids.Add(idouter);
                            }
                        }
                        else
                            ids.AddRange(boundIds);
                    }

                    //cloning all contents
                    Dictionary<McObjectId, McObjectId> idConvertMap = 
                        McObjectManager.CloneGroupEx(ids, true);
                    if (idConvertMap == null)
                    {
                        KmUtil.DbgErrMsg("Failed to clone the copying view's contents");
                        throw failExp;
                    }

                    // retId is kept because it is the new view's id, which is later recorded in
                    // the assist entries.
                    McObjectId retId = McObjectId.Null;
                    if (idConvertMap.TryGetValue(this.ID, out retId))
                        newViewInst = retId.GetObject() as McEntity as KmViewInstance;
                    if (newViewInst == null)
                    {
                        KmUtil.DbgErrMsg("Cannot find the copy of this-view object, it seems to be lost");
                        throw failExp;
                    }
                    // The cloned view has to be added to the document before
                    // KmGroup.CopyViewInstance places it in the destination group.
                    if (!doc.AddObject(newViewInst.DbEntity))
                    {
                        KmUtil.DbgErrMsg("Failed to add new copied view into document");
                        throw failExp;
                    }

                    if (!KmGroup.CopyViewInstance(this, newViewInst, destGroup))
                    {
                        KmUtil.DbgErrMsg("Failed to process the copy of this-view object");
                        throw failExp;
                    }

                    // The view is moved only after it belongs to the destination group.
                    newViewInst.DbEntity.Transform(transform);

                    // The assist entries for assembly occurrences whose source view is this view
                    // are told about the copy of this view.
                    if (mapAsmOccCopiedAssist != null)
                    {
                        List<AsmOccCopiedAssist> ao;
                        if(AsmOccCopiedAssist.ContainsSrcView(mapAsmOccCopiedAssist, this.ID, out ao))
                        {
                            foreach (AsmOccCopiedAssist occA in ao)
                                occA.TryAddSrcCopiedViewTo(this.ID, retId);
                        }
                    }

                    bool transferredIdsChanged = false;
                    // dict_srcId_dstId is the destination group's source-to-copy id map. The copy
                    // helpers update it in place, and it is written back only if they report a
                    // change.
                    Dictionary<McObjectId, McObjectId> dict_srcId_dstId = destGroup.GetTransferredIdsInfo();

                    foreach (var mapPair in idConvertMap)
                    {
                        // A failure on one object, including the failExp throws below, is logged
                        // and skipped. It does not cancel the copy of the view.
                        try
                        {
                            McObjectId originalDesObjId = mapPair.Key;
                            if (originalDesObjId == this.ID)
                                continue;
                            McObjectId copiedDesObjId = mapPair.Value;
                            // The copy of an object already in the batch set is added to the set
                            // too, so a later view copy in the same batch does not clone it again.
                            if(s_otherObjIds2Copy != null && s_otherObjIds2Copy.Contains(originalDesObjId))
                                s_otherObjIds2Copy.Add(copiedDesObjId);

                            McDbEntity dbe_f = originalDesObjId.GetObjectOfType<McDbEntity>();
                            McDbEntity dbe_t = copiedDesObjId.GetObjectOfType<McDbEntity>();
                            // An assembly occurrence whose source view is this view is not carried
                            // over by the clone. Its copy is erased at once.
                            if (dbe_f.Entity is KmAsmOccInst
                                && ((dbe_f.Entity as KmAsmOccInst).SrcViewId) == this.ID)
                            {//KmAsmOcc is copied when view is copied only when the new group contains new view
                                dbe_t.Erase();
                                continue;
                            }

                            if (!doc.AddObject(dbe_t))
                            {
                                KmUtil.DbgErrMsg("Failed to add the copied object of the view into document");
                                throw failExp;
                            }

                            // Each branch passes a local copy of the view transform by ref, so
                            // whatever the helper does to it does not carry over to the next
                            // object.
                            if (dbe_f.Entity is IKmGenericObjInst && !(dbe_f.Entity is KmAsmOccInst))
                            {
                                Matrix3d transform2 = transform;
                                IKmGenericObjInst entity2_inf = dbe_f.Entity as IKmGenericObjInst;
                                IKmGenericObjInst entity2 = dbe_t.Entity as IKmGenericObjInst;

                                _copyToAnotherGrp_copyKmGenericObjInst(
                                    newViewInst, //dest view
                                    entity2_inf, //src genericObj
                                    entity2, //dest genericObj
                                    dict_srcId_dstId, //id pair map
                                    true, ref transform2, ref transferredIdsChanged); //create dwg object, transform, chg flag
                            }
                            else if (dbe_f.Entity is KmAsmOccInst)
                            {
                                Matrix3d transform2 = transform;
                                KmAsmOccInst kmAsmOcc = dbe_f.Entity as KmAsmOccInst;
                                KmAsmOccInst newKmAsmOcc = dbe_t.Entity as KmAsmOccInst;

                                // When an assist map is given, as in a whole-group copy, assembly
                                // occurrences are not copied here. Their entries only record the
                                // new host view and the new occurrence id.
                                if(mapAsmOccCopiedAssist != null)
                                {
                                    List<AsmOccCopiedAssist> ao;
                                    if(AsmOccCopiedAssist.ContainsHostView(mapAsmOccCopiedAssist, this.ID, out ao))
                                    {
                                        foreach (AsmOccCopiedAssist occA in ao)
                                        {
                                            if (occA != null && occA.AsmOccFrom.ID == kmAsmOcc.ID)
                                            {
                                                occA.TryAddHostCopiedViewTo(this.ID, retId);
                                                occA.AsmOccIdTo = dbe_t.ID;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    _copyToAnotherGrp_copyAsmOccInst(
                                        newViewInst, //dest view
                                        kmAsmOcc, //src asmocc
                                        newKmAsmOcc, //dest asmocc
                                        dict_srcId_dstId, //id pair map
                                        true, ref transform2, ref transferredIdsChanged); //create dwg object, transform, chg flag
                                }
                            }
                            else if (dbe_f.Entity is RfBarInstance)
                            {
                                Matrix3d transform2 = transform;
                                RfBarInstance barInst = dbe_f.Entity as RfBarInstance;
                                RfBarInstance newBarInst = dbe_t.Entity as RfBarInstance;

                                _copyToAnotherGrp_copyRfBarInst(
                                    newViewInst, //dest view
                                    barInst, //src bar
                                    newBarInst, //dest bar
                                    dict_srcId_dstId, //id pair map
                                    true, ref transform2, ref transferredIdsChanged); //create dwg object, transform, chg flag
                            }
                            else if (dbe_f.Entity is RfDistributionInstance)
                            {
                            }
                            else if (dbe_f.Entity is RfGridInstance)
                            {
                                Matrix3d transform2 = transform;
                                RfGridInstance gridInst = dbe_f.Entity as RfGridInstance;
                                RfGridInstance newGridInst = dbe_t.Entity as RfGridInstance;

                                _copyToAnotherGrp_copyRfGridInst(
                                    newViewInst, //dest view
                                    gridInst, //src grid
                                    newGridInst, //dest grid
                                    dict_srcId_dstId, //id pair map
                                    true, ref transform2, ref transferredIdsChanged); //create dwg object, transform, chg flag
                            }
                            else if (dbe_f.Entity is RfAreaInstance)
                            {
                                Matrix3d transform2 = transform;
                                RfAreaInstance areaInst = dbe_f.Entity as RfAreaInstance;
                                RfAreaInstance newAreaInst = dbe_t.Entity as RfAreaInstance;

                                _copyToAnotherGrp_copyRfAreaInst(
                                    newViewInst, //dest view
                                    areaInst, //src area
                                    newAreaInst, //dest area
                                    dict_srcId_dstId, //id pair map
                                    true, ref transform2, ref transferredIdsChanged); //create dwg object, transform, chg flag
                            }
                            else if (dbe_f.Entity is McParametricObject)
                            {
                                // Parametric objects are wrapped so the shared copy helper can
                                // work on them.
                                RfParametricObjectInstance po = new RfParametricObjectInstance(dbe_f.Entity as McParametricObject);
                                RfParametricObjectInstance newPo = new RfParametricObjectInstance(dbe_t.Entity as McParametricObject);

                                _copyToAnotherGrp_copyRfParamObjInst(
                                    newViewInst, //dest view
                                    po, //src po
                                    newPo, //dest po
                                    dict_srcId_dstId, //id pair map
                                    true, ref transform, ref transferredIdsChanged); //create dwg object, transform, chg flag
                            }
                            else
                            {
                                // Objects of any other kind are only moved by the view transform.
                                dbe_t.Transform(transform);

                                // Objects that came in through the view bound are moved but not
                                // registered as design objects of the new view.
                                if (boundIds != null && boundIds.Contains(originalDesObjId))
                                    continue;
                                if (!newViewInst.ReferenceDesignObject(copiedDesObjId))
                                {
                                    KmUtil.DbgErrMsg("Failed to reference the the copied design object into the copy of the view");
                                    throw failExp;
                                }
                            }
                        }
                        catch
                        {
                            KmUtil.DbgErrMsg("Failed to process one of the containing view's object");
                            continue;
                        }
                    }

                    // The id map is written back to the group only if a helper reported a change.
                    if (transferredIdsChanged)
                        destGroup.SetTransferredIdsInfo(dict_srcId_dstId);
                }
                catch
                {
                    newViewInst = null;
                }
                McObjectManager.CurrentCommandMode = oldMode;
                // A null result rolls back everything done since undoPoint.Start(), including the
                // clones already added to the document.
                if (newViewInst == null)
                    undoPoint.Undo();
                return newViewInst;
            }
        }

        // Provides view's normal in ACS.
        public Vector3d Normal_acs
        {
            get { return ViewPlane_acs.Normal; }
        }

        // Provides view's plane in ACS coordinate system.
        public Plane3d ViewPlane_acs
        {
            get { return m_Plane_acs; }
        }

        /// <summary>
        /// Converts the stored plane from world to assembly coordinates once, when
        /// m__bNeedCvt_PlaneW2A asks for it.
        /// </summary>
        public void _RecalcPlaneWcsToAcs()
        {
            try
            {
                if (m__bNeedCvt_PlaneW2A)
                {
                    // The flag is cleared before the conversion. If no host group is available,
                    // the exception is logged once and the conversion is not tried again.
                    m__bNeedCvt_PlaneW2A = false;
                    // The new plane is computed before TryModify, so the stored plane is replaced
                    // only after the object has been opened for change.
                    Plane3d newPln = (Plane3d)ViewPlane_acs.TransformBy(this.HostKmGroup.TfmWldToAsm);
                    TryModify();
                    m_Plane_acs = newPln;
                }
            }
            catch
            {
                KmUtil.DbgErrMsg("_RecalcPlaneWcsToAcs: A valid host group expected");
            }
        }

        /// <summary>
        /// Changes view plane geometry.
        /// </summary>
        /// <param name="newPlane">New view plane.</param>
        /// <param name="bWCS">Where newPlane is placed in WCS or it relative to assembly coordinate system.</param>
        /// <returns>True if succeeded.</returns>
        public bool SetViewPlane(Plane3d newPlane, bool bWCS)
        {
            // A view with no host group cannot place a plane, so false is returned.
            KmGroup group = this.HostKmGroup;
            if (group == null)
                return false;

            Plane3d newPlane_acs = newPlane;
            if(bWCS)
            {
                // A world plane is moved into assembly coordinates with the host group's
                // world-to-assembly matrix.
                Matrix3d tfm = group.TfmWldToAsm;
                newPlane_acs = (Plane3d)newPlane.TransformBy(tfm);
            }

            // A plane equal within KmUtil.Tol counts as success and leaves the object and its
            // associative links untouched.
            if (this.ViewPlane_acs.IsEqualTo(newPlane_acs, KmUtil.Tol))
                return true;

            if (!this.TryModify())
                return false;
            
            // Setting an explicit plane drops any associative definition and reactor links, so the
            // plane is no longer driven by other geometry.
            _clearAssocLinks();
            m_Plane_acs = newPlane_acs;

            return true;
        }

        #region TfmModelToViewRange
        /// <summary>
        /// Transforms world coordinates to view coordinates.
        /// </summary>
        /// <param name="pt_wcs">Point in world coordinate system.</param>
        /// <returns>Point in view coordinate system. (Value of Z coordinate of returned point is always 0).</returns>
        public Point3d WorldToView(Point3d pt_wcs)
        {
            KmGroup group = this.HostKmGroup;
            // Without a host group, the point is returned unchanged as if world and view coincide.
            if (group == null)
                return pt_wcs;

            return AsmToView(group.WldToAsm(pt_wcs));
        }

        /// <summary>
        /// Transforms world coordinates to view coordinates.
        /// </summary>
        /// <param name="pt_wcs">Point in world coordinate system.</param>
        /// <param name="AutoCorrectZ">If false, value of Z coordinates of returned point may not be 0.
        /// If true and current view is 2D, Z coordinate will = 0 in any case</param>
        /// <returns>Point in view coordinate system.</returns>
        public Point3d WorldToView(Point3d pt_wcs, bool AutoCorrectZ)
        {
            Point3d pt = this.WorldToView(pt_wcs);
            // The Z value is zeroed only for a 2D view and only when asked. A 3D view keeps its
            // depth.
            if (this.Is3d == false && AutoCorrectZ)
                pt.Z = 0;
            return pt;
        }

        /// <summary>
        /// Transforms view coordinates to world coordinates.
        /// </summary>
        /// <param name="pt_vcs">Point in view coordinate system.</param>
        /// <returns>Point in world coordinate system.Z coordinate is 0 for 2d view.</returns>
        public Point3d ViewToWorld(Point3d pt_vcs)
        {
            return this.ViewToWorld(pt_vcs, true);
        }

        /// <summary>
        /// Transforms view coordinates to world coordinates.
        /// </summary>
        /// <param name="pt_vcs">Point in view coordinate system.</param>
        /// <param name="AutoCorrectZ">If true and current view is 2D Z coordinate will = 0 in any case
        /// If false value of Z coordinates of returned point may not be 0.
        /// </param>
        /// <returns>Point in world coordinate system.</returns>
        public Point3d ViewToWorld(Point3d pt_vcs, bool AutoCorrectZ)
        {
            Point3d pt = pt_vcs;
            // Z is zeroed before the transform, so in a 2D view the point lands on the view plane.
            if (AutoCorrectZ && this.Is3d == false)
                pt.Z = 0;

            KmGroup group = this.HostKmGroup;
            // Without a host group, the point is returned in assembly coordinates, possibly with Z
            // already zeroed.
            if (group == null)
                return pt;

            return group.AsmToWld(ViewToAsm(pt));
        }

        /// <summary>
        /// Transforms view coordinate to document coordinate.
        /// </summary>
        /// <param name="pt_vcs">Point in view coordinate system.</param>
        /// <returns>Point in document coordinate system.</returns>
        public Point3d ViewToDoc(Point3d pt_vcs)
        {
            Point3d pt = pt_vcs;
            // In a 2D view, depth is always dropped before mapping to the sheet.
            if (this.Is3d == false)
                pt.Z = 0;

            Matrix3d mat;
            // If the object has no ECS, the point is returned unchanged.
            if (base.GetECS(out mat))
                pt = pt.TransformBy(mat);

            return pt;
        }

         /// <summary>
         /// Transforms from document coordinate system to view coordinate system.
         /// </summary>
         /// <param name="pt_dcs">Point in document coordinate system.</param>
         /// <returns>Point in view coordinate system.</returns>
        public Point3d DocToView(Point3d pt_dcs)
        {
            Point3d pt = pt_dcs;
            // Z is zeroed before the inverse ECS is applied, so in a 2D view the input depth is
            // ignored.
            if (this.Is3d == false)
                pt.Z = 0;

            Matrix3d mat;
            if (base.GetECS(out mat))
            {
                Matrix3d inverse = mat.Inverse();
                pt = pt.TransformBy(inverse);
            }

            return pt;
        }

        /// <summary>
        /// Transform from document coordinates to world coordinates.
        /// </summary>
        /// <param name="pt_dcs">Point in document coordinate system.</param>
        /// <param name="AutoCorrectZ">If false, value of Z coordinates of returned point may not be 0.
        /// If true and current view is 2D, Z coordinate will = 0 in any case</param>
        /// <returns>Point in world coordinate system.</returns>
        public Point3d DocToWorld(Point3d pt_dcs, bool AutoCorrectZ)
        {
            return this.ViewToWorld(this.DocToView(pt_dcs), AutoCorrectZ);
        }

        /// <summary>
        /// Transform from document coordinates to world coordinates.
        /// </summary>
        /// <param name="pt_dcs">Point in document coordinate system.</param>
        /// <returns>Point in world coordinate system.Z coordinate is 0 for 2d view.</returns>
        public Point3d DocToWorld(Point3d pt_dcs)
        {
            return this.ViewToWorld(this.DocToView(pt_dcs));
        }

        /// <summary>
        /// Transform from world coordinate system to document coordinates.
        /// </summary>
        /// <param name="pt_wcs">Point in world coordinate system.</param>
        /// <param name="AutoCorrectZ">If false, value of Z coordinates of returned point may not be 0.
        /// If true and current view is 2D, Z coordinate will = 0 in any case</param>
        public Point3d WorldToDoc(Point3d pt_wcs, bool AutoCorrectZ)
        {
            return this.ViewToDoc(this.WorldToView(pt_wcs, AutoCorrectZ));
        }

        /// <summary>
        /// Transform from world coordinate system to document coordinates.
        /// </summary>
        /// <param name="pt_wcs">Point in world coordinate system.</param>
        /// <returns>Point in document coordinate system.</returns>
        public Point3d WorldToDoc(Point3d pt_wcs)
        {
            return this.ViewToDoc(this.WorldToView(pt_wcs));
        }

        /// <summary>
        /// Provides getting point in ACS from VCS (action + group).
        /// </summary>
        /// <param name="pt_vcs">Point in VCS.</param>
        /// <returns>Point in ACS.</returns>
        public Point3d ViewToAsm(Point3d pt_vcs)
        {
            // The view coordinate system is the plane's own frame in assembly coordinates. The
            // view's X, Y and Z are the plane's axes and normal.
            Matrix3d transform = Matrix3d.PlaneToWorld(this.ViewPlane_acs);
            return pt_vcs.TransformBy(transform);
        }

        /// <summary>
        /// Provides getting point in VCS from ACS (action + group).
        /// </summary>
        /// <param name="pt_acs">Point in ACS.</param>
        /// <returns>Point in VCS.</returns>
        public Point3d AsmToView(Point3d pt_acs)
        {
            Matrix3d transform = Matrix3d.WorldToPlane(this.ViewPlane_acs);
            return pt_acs.TransformBy(transform);
        }

        /// <summary>
        /// Provides getting vector in DCS from ACS (action + group).
        /// </summary>
        /// <param name="vec_acs">Vector in ACS.</param>
        /// <returns>Vector in DCS.</returns>
        public Vector3d AsmToDoc(Vector3d vec_acs)
        {
            // A vector is mapped as the difference of two mapped points, so any translation
            // cancels. For example, with an ECS that only shifts by (10,5,0), the origin goes to
            // (10,5,0) and (1,0,0) goes to (11,5,0), giving (1,0,0). In a 2D view, the component
            // along the view normal is lost.
            var pt_0_h = this.AsmToDoc(Point3d.Origin);
            return this.AsmToDoc(Point3d.Origin + vec_acs) - pt_0_h;
        }

        /// <summary>
        /// Provides getting point in DCS from ACS (action + group).
        /// </summary>
        /// <param name="pt_acs">Point in ACS.</param>
        /// <returns>Point in DCS.</returns>
        public Point3d AsmToDoc(Point3d pt_acs)
        {
            return this.ViewToDoc(this.AsmToView(pt_acs));
        }

        /// <summary>
        /// Provides getting point in ACS from DCS (action + group).
        /// </summary>
        /// <param name="pt_dcs">Point in DCS.</param>
        /// <returns>Point in ACS.</returns>
        public Point3d DocToAsm(Point3d pt_dcs)
        {
            return this.ViewToAsm(this.DocToView(pt_dcs));
        }

        /// <summary>
        /// Provides getting vector in ACS from DCS (action + group).
        /// </summary>
        /// <param name="vec_dcs">Vector in DCS.</param>
        /// <returns>Vector in ACS.</returns>
        public Vector3d DocToAsm(Vector3d vec_dcs)
        {
            // Same point-difference method as AsmToDoc. In a 2D view, DocToView drops the Z
            // component of the vector.
            var pt0_h = this.ViewToAsm(this.DocToView(Point3d.Origin));
            return this.ViewToAsm(this.DocToView(Point3d.Origin + vec_dcs)) - pt0_h;
        }

        /// <summary>
        /// Provide getting directions of view in document coodinates.
        /// </summary>
        /// <param name="dirX_dcs">Direction of X axis of the view in document coordinate system.</param>
        /// <param name="dirY_dcs">Direction of Y axis of the view in document coordinate system.</param>
        public void GetViewDirs_dcs(out Vector3d dirX_dcs, out Vector3d dirY_dcs)
        {
            Matrix3d tfm;
            // The result of GetECS is not checked here, so tfm is used as it comes back.
            this.GetECS(out tfm);
            dirX_dcs = Vector3d.XAxis.TransformBy(tfm);
            dirY_dcs = Vector3d.YAxis.TransformBy(tfm);
        }
        #endregion TfmModelToViewRange

        #region Assoc linc processing
        /// <summary>
        /// Removes this view from the reactors of both link targets and the host view, then empties
        /// the links. It returns false without changing anything if the object cannot be opened for
        /// change.
        /// </summary>
        private bool _clearAssocLinks()
        {
            if (false == this.TryModify())
                return false;

            if (!m_LinkPrm1.ID.IsNull)
                KmUtil.RemoveReactor(m_LinkPrm1.ID, this.ID);

            // When both links point to the same object, the reactor is removed only once.
            if (m_LinkPrm2.ID != m_LinkPrm1.ID)
            {
                if (!m_LinkPrm2.ID.IsNull)
                    KmUtil.RemoveReactor(m_LinkPrm2.ID, this.ID);
            }

            if (!m_HostViewId.IsNull)
                KmUtil.RemoveReactor(m_HostViewId, this.ID);

            m_LinkPrm1.Purge();
            m_LinkPrm2.Purge();
            m_HostViewId = McObjectId.Null;
            return true;
        }

        /// <summary>
        /// Returns the host view shared by the two links. Null is returned if gp1 is missing or
        /// empty, or if the two links resolve to different views. When only one link resolves, that
        /// view is used.
        /// </summary>
        private McObjectId _getAssocHostView(McGeomParam gp1, McGeomParam gp2)
        {
            if(gp1 == null || gp1.IsNull)
                return McObjectId.Null;                

            McObjectId hostVId = KmUtil.GetAssocHostView(gp1.ID, this.ID);
            McObjectId hostVId2 = McObjectId.Null;

            if(gp2 != null)
                hostVId2 = KmUtil.GetAssocHostView(gp2.ID, this.ID);

            if(hostVId.IsNull == false && hostVId2.IsNull == false && hostVId != hostVId2)
                return McObjectId.Null;

            if (hostVId.IsNull)
                return hostVId2;

            return hostVId;
        }

        /// <summary>
        /// Set definition of view plane. (assoc)
        /// </summary>
        /// <param name="gp1">Geom links for 3d point.</param>
        /// <param name="gp2">Geom links for 2d point. Could be null.</param>
        /// <returns>True if succeeded.</returns>
        public hresult SetViewPlaneDefinition(McGeomParam gp1, McGeomParam gp2)
        {
            if (gp1 == null)
                return hresult.e_InvalidArg;

            // A definition with no single host view is rejected before anything is changed.
            McObjectId hostViewId = _getAssocHostView(gp1, gp2);
            if(hostViewId.IsNull)
                return hresult.e_InvalidArg;

            Plane3d pln;
            // The plane is evaluated before any state changes, so an invalid definition leaves the
            // current links and plane as they were.
            if (!_EvalAssocPlane(hostViewId, gp1, gp2, out pln))
                return hresult.e_InvalidArg;

            // The same links as now return s_KM_AlreadyIsTrue without modifying the object. A null
            // gp2 counts as unchanged.
            if (gp1.Equals(m_LinkPrm1))
            {
                if (gp2 == null || gp2.Equals(m_LinkPrm2))
                    return hresult.s_False;
            }

            if (false == this.TryModify())
                return hresult.e_Fail;

            if (!_clearAssocLinks())
                return hresult.e_Fail;

            m_HostViewId = hostViewId;
            // The links are stored as clones, so later changes to the caller's parameters do not
            // affect this view.
            m_LinkPrm1 = gp1.Clone() as McGeomParam;
            if (gp2 != null)
                m_LinkPrm2 = gp2.Clone() as McGeomParam;
            else
                m_LinkPrm2.Purge();
            m_Plane_acs = pln;
            // The plane set from the definition is not flagged as a geometry change.
            m_bPlaneChanged = false;

            KmUtil.AddReactor(m_LinkPrm1.ID, this.ID);
            // The reactor is added once when both links point to the same object, matching
            // _clearAssocLinks.
            if (m_LinkPrm1.ID != m_LinkPrm2.ID)
            {
                if (!m_LinkPrm2.ID.IsNull)
                    KmUtil.AddReactor(m_LinkPrm2.ID, this.ID);
            }
            if(!m_HostViewId.IsNull)
                KmUtil.AddReactor(m_HostViewId, this.ID);

            return hresult.s_Ok;
        }

        public bool HasAssocDefinition
        {
            get
            {
                // A single non-empty link is enough for the view to count as associative.
                return (m_LinkPrm1.IsNull == false || m_LinkPrm2.IsNull == false);
            }
        }

        /// <summary>
        /// Provides getting definition of the view plane. (assoc)
        /// </summary>
        /// <param name="gp1">Geom links for 3d point.</param>
        /// <param name="gp2">Geom links for 2d point.</param>
        public void GetViewPlaneDefinition(out McGeomParam gp1, out McGeomParam gp2)
        {
            gp1 = m_LinkPrm1;
            gp2 = m_LinkPrm2;
        }
        #endregion Assoc link processing

        /// <summary>
        /// Regenerates the view first, then each of its instances. An instance that fails is
        /// skipped so the rest still regenerate.
        /// </summary>
        public hresult Regenerate(bool UpdateNow)
        {
            this.OnEvent(McEntity.Events.Regenerate, null);
            foreach (var mInst in this.KmV.GetKmObjectsInstances())
            {
                try
                {
                    mInst.OnEvent(McEntity.Events.Regenerate, null);
                    if (UpdateNow)
                        mInst.DbEntity.Update();
                }
                catch
                {
                    continue;
                }
            }
            
            return hresult.s_Ok;
        }

        public List<McObjectId> GetAllContainedObjIds()
        {
            KmView view = this.KmV;
            if (view != null)
            {
                try
                {
                    List<McObjectId> res1, res2, res3;
                    // The result is ordered as km object instances, then design objects, then
                    // reinforcement instances. Any exception gives an empty list, never null.
                    res1 = view.GetKmObjInstancesIds();
                    res2 = view.GetRfObjectsInstancesIds();
                    res3 = this.GetDesignObjects();
                    res1.AddRange(res3);
                    res1.AddRange(res2);
                    return res1;
                }
                catch
                {
                }
            }
            return new List<McObjectId>();
        }

        public bool IsOk()
        {
            if (false == this.IsProjectOk)
                return false;
            if (this.KmV == null)
                return false;
            if (m_bErr)
                return false;
            return true;
        }

        /// <summary>
        /// Checks whether object with specified Id is added to the other objects list.
        /// </summary>
        /// <param name="desObjID">Object Id.</param>
        /// <returns>True if it is contained. False if not contained.</returns>
        public bool ContainsOtherObj(McObjectId desObjID)
        {
            // Design objects are the keys of m_OthrIdsToInfo, so membership and the listing below
            // read the same registry.
            return m_OthrIdsToInfo.Keys.Contains(desObjID);
        }

        /// <summary>
        /// Provides object access to view contents for live creation.
        /// </summary>
        /// <returns>A list.</returns>
        public List<McObjectId> GetDesignObjects()
        {
            //systoread: the key assumption - registry is saved in dictionary. Please do not forgot to save or copy properly and delete as needed.
            return m_OthrIdsToInfo.Keys.ToList();
        }

        /// <summary>
        /// Provides getting objects fit to view bound.
        /// </summary>
        /// <param name="filteringTypes">Filters.</param>
        public List<McObjectId> GetAllObjsInBoundView(params Type[] filteringTypes)
        {
            // The result is null for a 3D view or an invalid bound. Callers must handle null, not
            // only an empty list.
            if (this.Is3d)
                return null;

            ObjectFilter objFilter = new ObjectFilter(true);
            var vwBound = this.GetBound();
            if(vwBound.IsValid)
            {
                objFilter.Bound = vwBound;
                foreach(Type f in filteringTypes)
                    objFilter.AddType(f);

                return objFilter.GetObjects();
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when the id is not registered.
        /// </summary>
        public int getDesignObjInternalIdById(McObjectId idDD)
        {
            DesignObjInfo toi;
            if (m_OthrIdsToInfo.TryGetValue(idDD, out toi))
                return toi.id;
            return 0;
        }

        /// <summary>
        /// Linear search over the registry. Returns the null id when no entry has that internal id.
        /// </summary>
        public McObjectId getDesignObjIdByInternalId(int internalId)
        {
            foreach (var iterateObjInfoPair in m_OthrIdsToInfo)
            {
                if (iterateObjInfoPair.Value.id == internalId)
                    return iterateObjInfoPair.Key;
            }
            return McObjectId.Null;
        }

        // Provides getting the host km group.
        public KmGroup HostKmGroup
        {
            get
            {
                try
                {
                    McPrjNode node = this.PrjNode;
                    if(node == null)
                        return null;
                    // The host group is the parent of this view's project node, wrapped anew on
                    // every call. Any failure gives null.
                    return new KmGroup(node.Parent);
                }
                catch
                {
                }
                return null;
            }
        }

        // Provides getting the host view id (0 if it is a free view).
        public McObjectId HostViewId
        {
            get { return m_HostViewId; }
        }

        //The info from this member is temporary. This object will be deleted when view's modification event ends.
        //Read the hisory before taking using it.
        public bool IsGeomModified
        {
            get
            {
                // True only while a plane change is pending and, if the entity exists, it is both
                // modified and queued for update.
                if (!m_bPlaneChanged)
                    return false;

                if(this.DbEntity != null)
                {
                    if (!this.DbEntity.IsModified)
                    {
                        KmUtil.DbgErrMsg("Unexpected: The view's geom is modified but DbEntity isn't!");
                        return false;
                    }

                    // Bit 4 of the update-queue status marks the update command.
                    if ((this.DbEntity.UpdateStatusInQueue & 4u) == 0)//4 = Update command
                    {
                        KmUtil.DbgErrMsg("Unexpected: The view's geom is modified but DbEntity isn't found in the update queue!");
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True if any associative link target, any contained object, or a host view with a pending
        /// geometry change has been modified.
        /// </summary>
        private bool isDependsOnModified()
        {
            if (KmUtil.DoesContainModifiedObject(this.GetDependsOn(true, false)))
                return true;
            if (KmUtil.DoesContainModifiedObject(this.GetAllContainedObjIds()))
                return true;
            KmViewInstance hostView = m_HostViewId.GetObject() as McEntity as KmViewInstance;
            if (hostView != null && hostView.IsGeomModified)
                return true;
            return false;
        }

        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
        {
            List<McObjectId> res = new List<McObjectId>();

            if (m_LinkPrm1.IsNull == false)
                res.Add(m_LinkPrm1.ID);
            // The second link and the host view are added only if not already listed, so every id
            // appears once.
            if (m_LinkPrm2.IsNull == false)
                if (res.Contains(m_LinkPrm2.ID) == false)
                    res.Add(m_LinkPrm2.ID);
            if (m_HostViewId.IsNull == false)
                if (res.Contains(m_HostViewId) == false)
                    res.Add(m_HostViewId);

            return res;
        }

        // Provides recursively getting all children views.
        public List<KmViewInstance> GetChildrenViews(
            bool bRecursive)
        {
            List<KmViewInstance> res = new List<KmViewInstance>();

            res.Add(this);

            try
            {
                // res grows while it is scanned, which walks child views breadth-first through
                // reactors. When not recursive, only the direct reactors of this view are read.
                for (int i = 0; i < res.Count; i++)
                {
                    var ids = res[i].DbEntity.GetReactors();
                    foreach (McObjectId id in ids)
                    {
                        try
                        {
                            McObject obj = id.GetObject();
                            if (obj == null)
                                continue;
                            McDbEntity dent = obj.Cast<McDbEntity>();
                            if (dent == null)
                                continue;
                            KmViewInstance kmView = dent.Entity as KmViewInstance;
                            if (kmView != null)
                                res.Add(kmView);
                        }
                        catch
                        {
                        }
                    }
                    if (!bRecursive)
                        break;
                }
            }
            catch
            {
            }

            // This view was placed first only to seed the scan, so it is removed before returning.
            res.RemoveAt(0);

            return res;
        }

        public bool IsEmpty()
        {
            if (GetAllContainedObjIds().Count > 0)
                return false;
            return true;
        }

        public void Redraw(bool RighNow = true)
        {
            // The object is opened for change so it is redrawn even when the update is not forced
            // now.
            this.TryModify();
            if (RighNow)
                this.DbEntity.Update();
        }

        private List<KmAsmOccInst> GetAsmOccInView()
        {
            List<KmAsmOccInst> res = new List<KmAsmOccInst>();

            if (this.PrjNode == null)
                return res;
            McPrjNode prjNode = this.PrjNode.Parent;
            if (prjNode == null)
                return res;

            // Only "kmAsmOcc" insertions of the parent node are scanned. An occurrence is kept
            // when its host view is this view.
            foreach (McInsertionNode ins in prjNode.GetInsertions(false, "kmAsmOcc"))
            {
                if (ins == null)
                    continue;
                foreach (McObjectId id in ins.GetObjectIDs())
                {
                    if (id.IsNull)
                        continue;
                    KmAsmOccInst asm = id.GetObjectOfType<KmAsmOccInst>();
                    if (asm == null)
                        continue;
                    KmViewInstance view = asm.HostViewInst;
                    if (view != null && view.ID == this.ID)
                    {
                        res.Add(asm);
                    }
                }
            }
            return res;
        }

        public override List<EntityGeometry> OnGetExplodedGeometry()
        {
            List<EntityGeometry> lpl = new List<EntityGeometry>();

            BoundBlock bound;
            // The contents rectangle and label replace the normal exploded geometry only for a 2D
            // view, when parameter 30047 is set and the contents bound can be computed.
            if(!this.Is3d && RfUtil.GetPMBoolParamOrDefault(30047, false) && this._calcBoundOfContetns(out bound, true))
            {
                Polyline3d pline3d = Polyline3d.CreateRectangle(bound.MinPoint, bound.MaxPoint);
                lpl.Add(new EntityGeometry(pline3d));
                lpl.Add(new EntityGeometry(GetViewLabel(bound)));
                return lpl;
            }

            return base.OnGetExplodedGeometry();
        }
    }
    #endregion KmViewInstance, uses as Km view
}
