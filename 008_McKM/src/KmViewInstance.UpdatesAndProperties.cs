/*
 * Pushes projection settings into a view and its contained KM objects, runs the view's update
 * cycle, reacts to changes of linked objects, and exposes the view's options as dynamic
 * properties. SetProjSettings copies each setting onto the view, then hands the per-spec-type
 * settings to ApllyProjSettings, which gathers matching objects with GetAllKMObjsInProjByTypeId
 * and applies settings through ApllySetingsForObsInProjView. OnPersistentReactor and OnUpdate
 * share the m_bPlaneChanged flag: the reactor marks the view modified and sets it, and the next
 * OnUpdate re-evaluates the associated plane with _EvalAssocPlane and rebuilds the contained
 * objects in dependency order. m_bErr carries a failed update into the next one, forcing the plane
 * to be evaluated again. GetProperties and SetPropertyValue map fixed property names onto fields,
 * gated by the view type.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Mc3D = Pelvira.Mc3D;


namespace McKM
{
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, Pelvira.DataServices.IAreaObject
    {

        /// <summary>
        /// Each key is a list of object ids that all receive the settings in its value. Entities
        /// that implement IKmGenericObjInst get the settings through SetKmObsSettings, and every
        /// resolved entity is then marked modified with TryModify so it is redrawn. A null map
        /// returns without touching anything.
        /// </summary>
        public void ApllySetingsForObsInProjView(Dictionary<List<McObjectId>, SpecTypeSettings> mapObj2Settings)
        {
            if (mapObj2Settings == null)
                return;

            foreach (var kvpId2Cfg in mapObj2Settings)
            {
                foreach (var id in kvpId2Cfg.Key)
                {
                    var dbEnt = id.GetObjectOfType<McEntity>();
                    if (dbEnt is IKmGenericObjInst)
                        SetKmObsSettings(dbEnt as IKmGenericObjInst, kvpId2Cfg.Value);

                    dbEnt.TryModify();
                }
            }
        }

        /// <summary>
        /// Returns the ids from m_idObjInViewCubeForCloneObj whose KM meta object has an
        /// ObjectTypeID equal to strTypeId under ordinary string equality. If the map is null, or
        /// no object matches, the result is an empty list. Ids that do not resolve to an McEntity
        /// are skipped.
        /// </summary>
        public List<McObjectId> GetAllKMObjsInProjByTypeId(string strTypeId)
        {
            List<McObjectId> retVal = new List<McObjectId>();
            if (m_idObjInViewCubeForCloneObj is null)
                return retVal;

            foreach (var id in m_idObjInViewCubeForCloneObj.Values)
            {
                var ent = id.GetObjectOfType<McEntity>();
                if (ent is null)
                    continue;
                if (ent is IKmGenericObjInst kmObj)
                {
                    if (kmObj.KmO.MetaObj.ObjectTypeID == strTypeId)
                        retVal.Add(id);
                }
            }
            return retVal;
        }

        /// <summary>
        /// For each spec type, this collects the view's KM objects whose type id equals the spec
        /// type's SubtypeRef and applies that type's settings to them. With spec types A and B this
        /// makes two calls to ApllySetingsForObsInProjView, each carrying a one-entry dictionary. A
        /// null argument does nothing.
        /// </summary>
        public void ApllyProjSettings(Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettings)
        {
            if (specTypeSettings == null)
                return;

            Dictionary<List<McObjectId>, SpecTypeSettings> dictSettings = new Dictionary<List<McObjectId>, SpecTypeSettings>();

            foreach (var kvpSpec2Cfg in specTypeSettings)
            {
                // The dictionary is reused across iterations. Without this Clear, entries from
                // earlier spec types would stay in it and be applied again on every later pass.
                dictSettings.Clear();
                List<McObjectId> objsIdForSeetings = GetAllKMObjsInProjByTypeId(kvpSpec2Cfg.Key.SubtypeRef);

                dictSettings.Add(objsIdForSeetings, kvpSpec2Cfg.Value);
                ApllySetingsForObsInProjView(dictSettings);
            }
        }

        /// <summary>
        /// TryModify runs before the null check, so even a null settings object leaves the view
        /// marked modified. The view-level fields are written first and the object-level settings
        /// last. ShowBoltedConnection is set to true whatever the settings contain.
        /// </summary>
        public void SetProjSettings(ProjectionSettings projSettings)
        {
            TryModify();

            if (projSettings is null)
                return;

            AutoUpdateProj = projSettings.AutoUpdate;
            SetPresentType(projSettings.PresentType);
            ShowAxisGrids = projSettings.ShowAxisGrid;
            ShowBoltedConnection = true;
            ShowHiddenLines = projSettings.ShowHiddenLines;
            ShowWeldedSeam = projSettings.ShowWelds;
            // The current style name is passed alongside the new one, so ReplaceActiveTextStyle
            // can work from the old value before m_strTextStyle changes.
            ReplaceActiveTextStyle(m_strTextStyle, projSettings.TextStyle);
            ViewDir = projSettings.ViewDirection;

            KmView kmView = this.KmV;
            if (kmView != null)
            {
                string s = null;
                string name = null;
                string side = null;
                // The first output of BuildNameBySettings becomes the KmView's name. This step is
                // skipped when the view has no KmView.
                BuildNameBySettings(projSettings, out s, out name, out side);
                kmView.Name = s;
            }

            // Text height and the scale flag are stored before the header text is handled, so
            // SetShowTextNote or SetTextNoteContent already sees the new values.
            m_sizeText = projSettings.TextHeight;
            m_bShowScale = projSettings.ShowScaleInHeaderText;

            // A change in header visibility goes through SetShowTextNote. If the header stays
            // shown, only its content is refreshed so the new height and scale flag take effect.
            // If it stays hidden, nothing is done.
            if (m_bShowTextNote != projSettings.ShowHeaderText)
                SetShowTextNote(projSettings.ShowHeaderText);
            else if (m_bShowTextNote)
                SetTextNoteContent();

            // The settings object is kept; OnPersistentReactor later clears its ShowHeaderText
            // when the text note is erased.
            m_projSettings = projSettings;
            var projSpecTypeSettings = projSettings.GetSpecTypeSettingsCopy();
            
            // KMO settings
            ApllyProjSettings(projSpecTypeSettings);
        }

        /// <summary>
        /// Always reports true, whatever the base call does, and uses a change mask of zero.
        /// </summary>
        public bool TryModify()
        {
            this.TryModify(0);
            return true;
        }

        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);
        }

        /// <summary>
        /// Same as the three-argument overload with invisible objects left out.
        /// </summary>
        public static List<KmViewInstance> GetViewsInstancesByDoc(McDocument doc, bool bIncludeJoints)
        {
            return GetViewsInstancesByDoc(doc, bIncludeJoints, false);
        }
        
        /// <summary>
        /// A null doc falls back to the active sheet, and if there is none the result is an empty
        /// list. The filter asks for every McOverlappedBase object in the document, and only those
        /// that are KmViewInstance are kept.
        /// </summary>
        public static List<KmViewInstance> GetViewsInstancesByDoc(McDocument doc, bool bIncludeJoints, bool bIncludeInvisible)
        {
            List<KmViewInstance> retVal = new List<KmViewInstance>();
            if (doc is null)
                doc = McDocumentsManager.GetActiveSheet();
            if (doc is null)
                return retVal;

            var oflt = ObjectFilter.Create(false);
            oflt.AddDoc(doc);
            oflt.AddType(McOverlappedBase.TypeID);
            oflt.IncludeInvisible = bIncludeInvisible;

            foreach (var id in oflt.GetObjects())
            {
                KmViewInstance v = id.GetObject() as McEntity as KmViewInstance;
                if (v != null)
                {
                    // KmJointInstance objects are added only when bIncludeJoints is true; every
                    // other view instance is always added.
                    if (bIncludeJoints || !(v as KmJointInstance != null))
                        retVal.Add(v);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a plane in assembly coordinates from one or two geometry parameters on the host
        /// view. Its origin is gp1's point mapped by DocToAsm. Its direction is gp2 minus gp1,
        /// normalized, or gp1's own geometry direction when gp2 is absent. If that direction is
        /// parallel to the view normal, the plane takes the view plane's U and V axes; otherwise it
        /// is spanned by the mapped direction and the view normal. For example, gp1 at (0,0,0) and
        /// gp2 at (10,0,0) give a unit direction (1,0,0), and U becomes the normalized vector from
        /// the mapped origin to the mapped point (1,0,0). Any failure returns false and leaves
        /// XYPlane in the output.
        /// </summary>
        static bool _EvalAssocPlane(McObjectId idHostView,
                                    McGeomParam gp1, McGeomParam gp2,
                                    out Plane3d resPln_acs)
        {
            //Evals new associated plane
            resPln_acs = Plane3d.XYPlane;

            if (idHostView.IsNull)
                return false;

            try
            {
                // This exception is thrown only to jump into the catch below, which turns any
                // failed step into a false result.
                Exception err = new Exception();
                Point3d pntA = Point3d.Origin, pntB = Point3d.Origin;
                if (!gp1.CalculatePoint(ref pntA))
                    throw err;
                Vector3d dir_dcs = new Vector3d();
                // A null gp2 or one with a null id means there is no second point, so the
                // direction comes from gp1's geometry.
                if (gp2 is null || gp2.IsNull)
                    dir_dcs = gp1.GetGeometry().GetDirection();
                else
                {
                    if (!gp2.CalculatePoint(ref pntB))
                        throw err;
                    dir_dcs = (pntB - pntA);
                    // Two coincident points give no usable direction and count as a failure.
                    if (dir_dcs.IsZeroLength(KmUtil.Tol))
                        throw err;
                    dir_dcs = dir_dcs.GetNormal();
                }

                // If the host id does not resolve to a KmViewInstance, the next call throws, and
                // the catch returns false.
                var iView = idHostView.GetObject() as McEntity as KmViewInstance;

                Vector3d dir_acs = iView.DocToAsm(dir_dcs);
                // The parallel test is done in assembly coordinates. Zeroing the document-space
                // vector sends the code into the view-plane branch below.
                if (dir_acs.IsParallelTo(iView.Normal_acs, KmUtil.Tol))
                    dir_dcs.Set(0, 0, 0);

                Vector3d u_acs, v_acs;
                Point3d org_acs = iView.DocToAsm(pntA);
                if (dir_dcs.IsZeroLength(KmUtil.Tol))
                {
                    //2nd point is missed -> take the axes of the view plane
                    Plane3d pl = iView.ViewPlane_acs;
                    u_acs = pl.DirU;
                    v_acs = pl.DirV;
                }
                else
                {
                    //2nd point is here -> project the geometry
                    Point3d pntEnd = pntA + dir_dcs;
                    // U is taken as the normalized difference of two mapped points, origin and
                    // origin plus direction, so it is the direction as seen in assembly
                    // coordinates.
                    u_acs = (iView.DocToAsm(pntEnd) - org_acs).GetNormal();
                    v_acs = iView.Normal_acs;
                }
                resPln_acs = new Plane3d(org_acs, u_acs, v_acs);
                return true;
            }//try
            catch { }

            return false;
        }//_EvalAssocPlane

        /// <summary>
        /// Gives the extent of the view's contents in document coordinates. A projection view uses
        /// the orthogonal bound of its 2D frame polygon, transformed by the ECS matrix. Other views
        /// merge the bounding boxes of contained entities, skipping missing entities, KM instances
        /// in in-place mode, entities with zero visibility and invalid boxes. A per-object
        /// exception only skips that object. Returns true only when the merged result is valid;
        /// Ortho is passed through to BoundBlock.Merge.
        /// </summary>
        bool _calcBoundOfContetns(out BoundBlock resBnd_dcs, bool Ortho = true)
        {
            resBnd_dcs = new BoundBlock();

            try
            {
                if (IsProjectionView)
                {
                    //Bound of simpleView is size of the view frame
                    var poly = Get2DSimpleProjFrame();
                    Matrix3d mcs2dcs;
                    GetECS(out mcs2dcs);
                    resBnd_dcs = poly.OrthoBoundBlock().TransformBy(mcs2dcs);
                }
                else
                {
                    var bnds = new List<BoundBlock>();
                    var idObjs = GetAllContainedObjIds();

                    foreach (var id in idObjs)
                    {
                        try
                        {

                            var e = id.GetObjectOfType<McDbEntity>();
                            if (e is null) continue;

                            if (e.Entity is IKmGenericObjInst inst && inst.InPlaceMode) continue;

                            if (Util.FEQ(e.Visibility, 0)) continue;

                            var bnd = e.BoundingBox;

                            //Ignore Empties
                            if (!bnd.IsValid) continue;
                            bnds.Add(bnd);
                        }//try
                        catch { }
                    }//foreach( id)
                    resBnd_dcs = BoundBlock.Merge(bnds.ToArray(), Ortho);
                }//else

                if (resBnd_dcs.IsValid)
                    return true;
            }
            catch { }

            return false;
        }//_calcBoundOfContetns

        /// <summary>
        /// Returns s_Ok when the associated plane actually changed, s_False when nothing changed or
        /// the work was put off, and e_Fail on error. An error also sets m_bErr so that the next
        /// call re-evaluates the plane. A null ID returns s_Ok at once. The string id and the view
        /// type are cached on first use.
        /// </summary>
        public override hresult OnUpdate()
        {
            m__bDumbObject = false;
            if (ID.IsNull) return hresult.s_Ok;

            string msg = ViewType == KmView.KmViewType.k2dJoint ? "Joint" : "";

            KmUtil.DbgMsg("..." + msg + "ViewInst ( " + KmUtil.FmtGuid(ID) + " ).Update");

            if (m__strID == null)
                m__strID = ID.ToString();

            // A view type still equal to the enum default is taken as not yet known and read from
            // the KmView if one exists.
            if (m__viewType == default(KmView.KmViewType))
            {
                var _view = KmV;
                if (_view != null)
                    m__viewType = _view.ViewType;
            }

            // Views other than joints mark themselves modified and return s_False when something
            // they depend on is modified, so this pass does no plane work.
            if (!(this is KmJointInstance))
            {
                //1st of all - update all dependences
                if (isDependsOnModified())
                {
                    TryModify();
                    return hresult.s_False;
                }
            }

            bool bChanges = false;

            // Setting m_bPlaneChanged here makes a view whose last update failed redo the full
            // plane evaluation and rebuild.
            if (m_bErr)
                m_bPlaneChanged = true; //Previous update failed - force it again
            m_bErr = false; //-> Update can fail

            bool bFail = false;

            try
            {
                if (m_bPlaneChanged)
                {
                    // The flag is cleared before the work. If the work fails, m_bErr sets it again
                    // on the next update.
                    m_bPlaneChanged = false;

                    // With no first link parameter the stored plane is kept as it is, and only the
                    // rebuild below runs.
                    if (!m_LinkPrm1.IsNull) //Invalid or unassociated
                    {
                        //Reevaluate Plane_acs by associated geometry
                        var plOld_acs = m_Plane_acs;
                        // The result is written straight into m_Plane_acs, so after a failure the
                        // stored plane is XYPlane. The failure is raised only after the rebuild
                        // below has run.
                        bFail = !_EvalAssocPlane(m_HostViewId, m_LinkPrm1, m_LinkPrm2,
                                                 out m_Plane_acs);

                        // The tolerance compare keeps tiny numeric drift from counting as a change
                        // and triggering a node update.
                        if (!m_Plane_acs.IsEqualTo(plOld_acs, KmUtil.Tol))
                        {
                            bChanges = true;
                            //Plane has changed -> update own node
                            DbEntity.ProjectNode.UpdateNode(DbEntity, true);
                        }

                    }//LinkParams are OK

                    //Joints are not rebuilt here
                    if (ViewType != KmView.KmViewType.k2dJoint)
                        rebuildObjectsInView(bChanges);

                }//update of DwgViews
                // Sends a failed evaluation into the catch, which sets m_bErr and returns e_Fail.
                if (bFail)
                    throw new InvalidOperationException();

                //Plane okay

                if (bChanges)
                    return hresult.s_Ok;
                else
                    return hresult.s_False;
            }//try
            catch
            { }

            m_bErr = true;
            return hresult.e_Fail;
        }//OnUpdate()

        /// <summary>
        /// Every view instance reports kComplexGrouping as its update level.
        /// </summary>
        public override UpdateLevel OnQueryUpdateLevel()
        {
            return UpdateLevel.kComplexGrouping;
        }

        /// <summary>
        /// True only while rebuildObjectsInView is running; the flag is reset even if the rebuild
        /// throws.
        /// </summary>
        public bool IsInRebuildMode { get { return m__bInRebuldMode; } }

        /// <summary>
        /// Updates every contained object in dependency order. In the first stage each pass updates
        /// a KM object only once all the ids it depends on are in idUpd, while other entities are
        /// updated at once. Updated ids are then removed from the list. When a pass updates
        /// nothing, the second stage drops the dependency check so that the remaining objects are
        /// all processed. A second-stage pass that updates nothing, which happens when only
        /// unresolvable ids remain, ends the loop. Example: if A depends on B and A comes first,
        /// pass one updates only B and pass two updates A.
        /// </summary>
        void rebuildObjectsInView(bool bViewPlaneWasChanged)
        {
            Stopwatch t = new Stopwatch();
            t.Start();
            m__bInRebuldMode = true;
            try
            {
                KmUtil.DbgMsg("...ViewInst ( " + KmUtil.FmtGuid(ID) + " ).Update.RebuildObjects.START");

                //Loop error-checking
                HashSet<McObjectId> idUpd = new HashSet<McObjectId>();

                var oLst = GetAllContainedObjIds();

                bool bSecondStage = false;
                while (oLst.Count > 0)
                {
                    //Updates all dependens object -> update them according to associations via Interfaces
                    int updAmt = 0;
                    foreach (var id in oLst)
                    {
                        var ent = id.GetObject() as McEntity;
                        if (ent is null)
                            continue;

                        var kmInst = ent as KmObjectInstance;
                        if (kmInst is null)
                        {
                            ent.TryModify();
                        }
                        else
                        {
                            if (!bSecondStage)
                            {
                                var deps = kmInst.GetDependsOn(true, false);
                                // Dependencies outside this view never enter idUpd, so objects
                                // that have them always wait for the second stage.
                                var uDeps = new List<McObjectId>(deps.Except(idUpd));
                                if (uDeps.Count > 0)
                                    continue;//Dont' update if has non-upd deps at 1st stage!
                            }

                            // Placed objects are only flagged when the plane changed and the view
                            // is not schematic; objects not yet placed are pushed through their
                            // project node's UpdateObject instead.
                            if (kmInst.IsPlaced)
                            {
                                if (bViewPlaneWasChanged && !IsSchematic)
                                    kmInst.SetGeomModified();
                            }
                            else
                                kmInst.DbEntity.ProjectNode.UpdateObject(ent.DbEntity, true);
                        }

                        // Update is called for every processed entity, KM or not.
                        ent.DbEntity.Update();

                        // An object that is still modified after Update is logged as a warning but
                        // still counted as updated, so it is not retried in a later pass.
                        if (ent.DbEntity.IsModified)
                            McContext.DebugOutputMessage("View(" + KmUtil.FmtGuid(ID) + ").Update.RebuildObjects: Failed to update Object " + KmUtil.FmtGuid(id), McContext.DebugMessageTypeEnum.Warning);
                        else if (kmInst != null && kmInst.IsPlaced)
                        {
                            // The project node is refreshed only for placed KM objects that
                            // updated without error.
                            kmInst.DbEntity.ProjectNode.UpdateNode(kmInst.DbEntity);
                        }

                        idUpd.Add(id);
                        updAmt++;

                    }//foreach(id)
                    // A pass with zero updates means no remaining object has all its dependencies
                    // updated, or none can be resolved.
                    if (updAmt == 0)
                    {
                        if (bSecondStage)
                            break;

                        bSecondStage = true;
                    }
                    else
                        oLst = new List<McObjectId>(oLst.Except(idUpd));
                }//while left elements amt decreases
            }//try
            catch
            { }

            // Placed after the catch so the flag is cleared even when an exception ends the
            // rebuild.
            m__bInRebuldMode = false;
            t.Stop();
            double toC1 = t.Elapsed.TotalMilliseconds;
            KmUtil.DbgMsg("...ViewInst ( " + KmUtil.FmtGuid(ID) + " ).Update.RebuildObjects.END (elapsed: " + toC1 + " ms)");
        }//rebuildObjectsInView()

        /// <summary>
        /// Objects other than the link parameters, host view, 3D view cube and text note are
        /// handled only when they are in m_OthrIdsToInfo: an erased one is dereferenced, and the
        /// view is redrawn. For the linked objects, an erase clears the associations, hides the
        /// header note if that was the note, and erases this view if that was the cube. A modified
        /// cube with auto-update on queues the view for update. Any other change re-evaluates the
        /// plane and, if it differs, marks the view modified and sets m_bPlaneChanged for OnUpdate.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            if (ent.ID != m_LinkPrm1.ID && ent.ID != m_LinkPrm2.ID && ent.ID != m_HostViewId &&
                ent.ID != m_3dViewCubeID && ent.ID != m_textNoteId)
            {
                // check reactor for managed objects
                if (m_OthrIdsToInfo.ContainsKey(ent.ID))
                {
                    if (Erased)
                        DereferenceDesignObject(ent.ID);

                    if (ent.ID.IdentifiesObjectOfType<Km3dViewCube>())
                    {
                        // For a Km3dViewCube the redraw is skipped unless bit 2u is set in its
                        // ChangesMask.
                        if ((ent.ChangesMask & 2u) == 0)
                            return;
                    }

                    Redraw(false);
                }
                return;
            }

            if (Erased)
            {
                // clear association to parent/host-view
                _clearAssocLinks();

                // Both branches hide the note. When settings are stored, their ShowHeaderText is
                // cleared as well, so a later SetProjSettings call with that object does not show
                // the note again.
                if (ent.ID == m_textNoteId)
                {
                    TryModify();
                    if (m_projSettings != null)
                    {
                        SetShowTextNote(false);
                        m_projSettings.ShowHeaderText = false;
                    }
                    else
                        SetShowTextNote(false);
                }

                // dependences
                if (ent.ID == m_3dViewCubeID)
                    DbEntity.Erase();
                return;
            }

            // With AutoUpdateProj off, a cube change falls through to the plane check below.
            if (ent.ID == m_3dViewCubeID && AutoUpdateProj)
            {
                KmMain.RegProjViewToUpdate(this);
                return;
            }

            // evaluate new association plane
            Plane3d Plane_acs;

            // The success result is not checked. On failure Plane_acs is XYPlane and is compared
            // like any other plane.
            _EvalAssocPlane(m_HostViewId, m_LinkPrm1, m_LinkPrm2,
                            out Plane_acs);
            if (Plane_acs.IsEqualTo(m_Plane_acs, KmUtil.Tol))
                return; //it was me! 

            if (!TryModify())
            {
                return;
            }
            // The plane itself is not changed here; OnUpdate evaluates and stores it when this
            // flag is set.
            m_bPlaneChanged = true; //Validate Plane coordinates @Update
        }//OnPersistentReactor()



        /// <summary>
        /// The name list is static, built on the first call and shared by all instances. Its order
        /// is the order in which GetProperties returns properties.
        /// </summary>
        List<string> GetPropNames()
        {
            if (s_propNames != null)
                return s_propNames;

            s_propNames = new List<string>() {	"IsSimple",//For View => it's VieGraphicType
                "viewName",
                "viewSide",
                "ViewOrientation",
                "KmColor",
                "graphType",
                "objInsPresentType",
                "projAUpd",
                "isLocked",
                "alignView",//not supported by projection view over 3d-View
				"viewShowHatches",
                "viewShowHiddenLines",
                "viewShowAxisGrids",
                "viewShowBoltedConnection",
                "viewShowWeldedSeam",
                "measScale",

                "showText",
                "textStyle",
                "showScale",
                "textSize",

                "showTangentEdges",
                "TestScale",
            };
            return s_propNames;
        }//GetPropNames()

        /// <summary>
        /// exclusive is always set to true. Until IsProjectOk holds, the list is empty. A name that
        /// does not apply to this view type yields null from _GetProperty and is left out.
        /// </summary>
        public virtual ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;//By default - it'll be considered TRUE if anything returned !!!
            var retVal = new List<McDynamicProperty>();
            if (!IsProjectOk)
                return retVal;

            //viewProp
            McDynamicProperty p = null;
            foreach (string s in GetPropNames())
            {
                p = _GetProperty(s);
                if (p != null)
                    retVal.Add(p);
            }//foreach (string s in GetPropNames())
            return retVal;
        }//GetProperties()

        /// <summary>
        /// Empty string when the view has no KmView.
        /// </summary>
        string Name
        {
            get
            {
                if (KmV == null)
                    return "";
                return KmV.Name;
            }
        }

        /// <summary>
        /// Returns null until IsProjectOk holds; otherwise the same as _GetProperty.
        /// </summary>
        public virtual McDynamicProperty GetProperty(string propName)
        {
            if (!IsProjectOk)
                return null;

            return _GetProperty(propName);
        }

        /// <summary>
        /// Each block is gated by the view type and fills p for the names it handles. Names that
        /// match nothing return null. viewSide is the only property given SetReadOnly(1); all
        /// others get -1.
        /// </summary>
        McDynamicProperty _GetProperty(string propName)
        {
            KmProp p = null;
            List<string> vals;
            KmView.KmViewType vt = ViewType;

            switch (propName)
            {
                case "isLocked":
                    p = new KmProp(this, propName, McKM.Resources.Strings.ViewLocked, IsLocked);
                    p.SetCategory(McKM.Resources.Strings.View);
                    p.SetReadOnly(-1);
                    break;
                case "objInsPresentType":
                    // Exact projections do not expose the object presentation type.
                    if (vt == KmView.KmViewType.k2dExactProj)
                        return null;
                    p = new KmProp(this, propName, McKM.Resources.Strings.ViewPresentType, KmObject.PresentTypeToString(m_presType));
                    p.SetCategory(McKM.Resources.Strings.View);
                    vals = new List<string>();
                    vals.Add(KmObject.PresentTypeToString(KmObject.KmPresentType.kSchematic));
                    vals.Add(KmObject.PresentTypeToString(KmObject.KmPresentType.kSimple));
                    vals.Add(KmObject.PresentTypeToString(KmObject.KmPresentType.kExact));
                    p.SetValues(vals);
                    p.SetReadOnly(-1);
                    break;
                case "viewName":
                    if (KmV != null)
                    {
                        p = new KmProp(this, propName, McKM.Resources.Strings.StrName, KmV.Name);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                    }
                    break;
            }//switch (propName)

            if (vt == KmView.KmViewType.k3d)
            {
                switch (propName)
                {
                    case "KmColor":
                        // The assembly colour is shown only for 3D views that have a host KmGroup.
                        if (!Is3d)
                            return null;

                        KmGroup group = HostKmGroup;
                        if (group == null)
                            return null;

                        p = new KmProp(this, propName,
                            McKM.Resources.Strings.AssemblyColor,
                            group.AsmColor);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetConverter(new Pelvira.ComponentModel.ColorConverter());
                        p.SetReadOnly(-1);
                        break;
                    case "graphType":
                        p = new KmProp(this, propName,
                            McKM.Resources.Strings.ViewGraphicType,
                            GraphicTypeToString(m_graphType));
                        p.SetCategory(McKM.Resources.Strings.View);
                        vals = new List<string>();
                        vals.Add(GraphicTypeToString(GraphicType.CordSystem));
                        vals.Add(GraphicTypeToString(GraphicType.Parallelepiped));
                        p.SetValues(vals);
                        p.SetReadOnly(-1);
                        break;
                }//switch (propName)
            }//if (ViewType == KmView.KmViewType.k3d)

            if (IsProjectionView)
            {
                switch (propName)
                {
                    case "measScale":
                        // The current value is the style's name for DbEntity.DScale, and the
                        // choices are every measure scale name of the current style.
                        String measScaleStr = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.MeasureScaleToName(DbEntity.DScale);

                        p = new KmProp(this, propName, McKM.Resources.Strings.MeasurementScale, measScaleStr);
                        {
                            vals = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.GetMeasureScales();
                            p.SetValues(vals);
                        }

                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                    case "viewSide":
                        string s;
                        // When the view direction has no string form, the property is left out.
                        if (!ViewDirection2String(m_viewDir, out s))
                            return null;

                        p = new KmProp(this, propName, McKM.Resources.Strings.ViewDirection, s);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(1);
                        break;
                    case "projAUpd":
                        p = new KmProp(this, propName, McKM.Resources.Strings.AutoUpdProj, AutoUpdateProj);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                }//switch (propName)
            }
            if (vt == KmView.KmViewType.k2dSimpleProj && propName == "alignView")
            {
                // Alignment is offered only on child views, those with a non-null parent id.
                if (IsChildView)
                {
                    p = new KmProp(this, propName, McKM.Resources.Strings.ViewAlign,
                        AlignView);
                    p.SetCategory(McKM.Resources.Strings.View);
                    p.SetReadOnly(-1);
                }
                else
                    return null;

            }

            if (vt == KmView.KmViewType.k2dExactProj)
            {
                switch (propName)
                {
                    // The text-note cases return at once, while the display flags break to the
                    // final return; both give the same result.
                    case "showTangentEdges":
                        p = new KmProp(this, propName, McKM.Resources.Strings.ShowTangentEdges, m_bShowTangentEdges);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        return p;
                    case "showText":
                        p = new KmProp(this, propName, McKM.Resources.Strings.ShowText,
                           m_bShowTextNote);
                        p.SetCategory(McKM.Resources.Strings.PileNoteOnlyText);
                        p.SetReadOnly(-1);
                        return p;
                    case "textStyle":
                        p = new KmProp(this, propName, McKM.Resources.Strings.TextStyle, m_strTextStyle);
                        List<string> lstTextStyleList = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.GetTextStyles();
                        p.SetValues(lstTextStyleList);
                        p.SetCategory(McKM.Resources.Strings.PileNoteOnlyText);
                        p.SetReadOnly(-1);
                        return p;
                    case "showScale":
                        p = new KmProp(this, propName, McKM.Resources.Strings.ShowScale, m_bShowScale);
                        p.SetCategory(McKM.Resources.Strings.PileNoteOnlyText);
                        p.SetReadOnly(-1);
                        return p;
                    case "textSize":
                        p = new KmProp(this, propName, McKM.Resources.Strings.PVTextHeight, m_sizeText);
                        p.SetCategory(McKM.Resources.Strings.PileNoteOnlyText);
                        p.SetReadOnly(-1);
                        return p;
                    case "viewShowWeldedSeam":
                        p = new KmProp(this, propName, McKM.Resources.Strings.PVShowWeldedSeam, m_bShowWeldedSeam);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;

                    case "viewShowBoltedConnection":
                        p = new KmProp(this, propName, McKM.Resources.Strings.PVShowBoltedConnection, m_bShowBoltedConnection);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                    case "viewShowAxisGrids":
                        p = new KmProp(this, propName, McKM.Resources.Strings.PVShowAxisGrids, m_bShowAxisGrids);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                    case "viewShowHiddenLines":
                        p = new KmProp(this, propName, McKM.Resources.Strings.PVShowHiddenLines, m_bShowHiddenLines);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                    case "viewShowHatches":
                        p = new KmProp(this, propName, McKM.Resources.Strings.Hatch, m_bShowHatches);
                        p.SetCategory(McKM.Resources.Strings.View);
                        p.SetReadOnly(-1);
                        break;
                }//switch (propName)
            }//k2dExactProj
            return p;
        }

        //~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ ~~ 
        public virtual bool SetPropertyValue(string propName, object value,
                               ref object extStoredVal)
        {
            if (!IsProjectOk)
                return false;
            if (value == null)
                return false;
            try
            {
                switch (propName)
                {
                    case "isLocked":
                        IsLocked = (bool)value;
                        extStoredVal = IsLocked;
                        return true;
                    case "alignView":
                        // extStoredVal is written only when SetAlignView accepts the change.
                        if (SetAlignView((bool)value))
                        {
                            extStoredVal = value;
                            return true;
                        }
                        else
                            return false;
                    case "KmColor":
                        if (!Is3d)
                            return false;

                        // Values that are not System.Drawing.Color are refused.
                        if (value is System.Drawing.Color)
                        {
                            KmGroup group = HostKmGroup;
                            if (group == null)
                                return false;

                            TryModify();
                            var c = group.AsmColor;
                            group.AsmColor = (System.Drawing.Color)value;
                            extStoredVal = value;
                            return true;
                        }
                        return false;
                    case "graphType":
                        if (!Is3d)
                            return false;

                        TryModify();
                        m_graphType = StringToGraphicType((string)value);
                        extStoredVal = value;
                        return true;
                    case "objInsPresentType":
                        var ptype = KmObject.StringToPresentType((string)value);
                        SetPresentType(ptype);
                        extStoredVal = value;
                        return true;
                    case "IsSimple":
                        if (!Is3d)
                            return false;


                        // The result reports whether the IsSimple setter actually kept the
                        // requested value.
                        IsSimple = (bool)value;
                        extStoredVal = IsSimple;
                        return IsSimple == (bool)value;
                    case "viewName":
                        if (KmV is null)
                            return false;

                        String newName = Convert.ToString(value);
                        // An unchanged name returns false and leaves the header text alone; a new
                        // name also refreshes the note content.
                        if (newName.CompareTo(KmV.Name) == 0)
                            return false;

                        KmV.Name = newName;
                        extStoredVal = newName;
                        SetTextNoteContent();
                        return true;
                    case "projAUpd":
                        AutoUpdateProj = (bool)value;
                        extStoredVal = AutoUpdateProj;
                        return true;
                }//switch (propName)
            }
            catch { }
            //2-d proj props

            if (IsProjectionView)
            {
                switch (propName)
                {

                    case "measScale":
                        var scaleStr = (String)value;
                        // The scale name is turned into a number by the current style and written
                        // to DbEntity.DScale.
                        double s = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.NameToMeasureScale(scaleStr);
                        DbEntity.DScale = s;
                        extStoredVal = value;
                        return true;

                    case "TestScale":
                        var sss = (String)value;
                        double newScaleValue;
                        // Strings TryGetScaleFromString cannot parse are refused and the scale is
                        // left unchanged.
                        if (!TryGetScaleFromString(sss, out newScaleValue))
                            return false;
                        DbEntity.DScale = newScaleValue;
                        extStoredVal = value;
                        return true;
                }
            }

            if (m__viewType == KmView.KmViewType.k2dExactProj)
            {
                switch (propName)
                {
                    case "textStyle":
                        String v = Convert.ToString(value);
                        if (m_strTextStyle == v)
                            return true; //Suppress Set which arises while indirect change via parent     
                                         //Or direct to the same value ( no need update now)

                        //Ok
                        TryModify();
                        m_strTextStyle = v;
                        extStoredVal = v;
                        SetTextNoteContent();//auto rebuild
                        return true;

                    case "showText":
                        // showText and showScale pass false as the last argument and then rebuild
                        // the note themselves. The display flags below pass true and return
                        // SetBooleanProperty's result directly.
                        if (!SetBooleanProperty(ref m_bShowTextNote, value, ref extStoredVal, false))
                            return false;
                        RebuildTextNote();
                        return true;

                    case "showScale":
                        if (!SetBooleanProperty(ref m_bShowScale, value, ref extStoredVal, false))
                            return false;
                        SetTextNoteContent();//auto rebuild
                        return true;

                    case "textSize":
                        var h = Convert.ToDouble(value);
                        // Equal heights under KmUtil.Equ return true without marking the view
                        // modified.
                        if (KmUtil.Equ(h, m_sizeText))
                            return true;
                        TryModify();
                        m_sizeText = h;
                        extStoredVal = h;
                        SetTextNoteContent();//auto rebuild
                        return true;

                    case "showTangentEdges":
                        return SetBooleanProperty(ref m_bShowTangentEdges, value, ref extStoredVal, true);

                    case "viewShowWeldedSeam":
                        return SetBooleanProperty(ref m_bShowWeldedSeam, value, ref extStoredVal, true);

                    case "viewShowBoltedConnection":
                        return SetBooleanProperty(ref m_bShowBoltedConnection, value, ref extStoredVal, true);

                    case "viewShowAxisGrids":
                        return SetBooleanProperty(ref m_bShowAxisGrids, value, ref extStoredVal, true);

                    case "viewShowHiddenLines":
                        return SetBooleanProperty(ref m_bShowHiddenLines, value, ref extStoredVal, true);
                    case "viewShowHatches":
                        return SetBooleanProperty(ref m_bShowHatches, value, ref extStoredVal, true);
                }//switch (propName)
            }
            return false;
        }//SetPropertyValue()




        /// <summary>
        /// True only when the presentation type is kSchematic.
        /// </summary>
        public bool ShematicPresentTypeForObject
        {
            get { return m_presType == KmObject.KmPresentType.kSchematic; }
        }

        public McObjectId IdParentView
        {
            get { return m_parentId; }
        }

        /// <summary>
        /// Returns a new list each call, so callers who change it do not alter m_childsIds.
        /// </summary>
        public List<McObjectId> IdsChildsViews
        {
            get { return new List<McObjectId>(m_childsIds); }
        }

        public bool IsChildView
        {
            get { return !m_parentId.IsNull; }
        }

        public bool AlignView
        {
            get { return m_bAlignView; }
        }

        /// <summary>
        /// Setting the current value again does nothing, so no modification is recorded.
        /// </summary>
        public Mc3D.ViewDirection ViewDir
        {
            get { return m_viewDir; }
            set
            {
                if (m_viewDir == value) //nothink to do
                    return;
                TryModify();
                m_viewDir = value;
            }
        }//ViewDir


        public bool ShowHatches
        {
            get { return m_bShowHatches; }
        }

        /// <summary>
        /// As with ViewDir, an unchanged value neither calls TryModify nor writes the field.
        /// </summary>
        public bool ShowHiddenLines
        {
            get { return m_bShowHiddenLines; }
            set
            {
                if (m_bShowHiddenLines == value) //nothink to do
                    return;

                TryModify();
                m_bShowHiddenLines = value;
            }
        }
    }//public class KmViewInstance

}
