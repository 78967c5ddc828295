/*
 * Implements how a drawing view object behaves in the host editor: its bounds, explode, erase,
 * transform, editing, interactive placement, grips, events and corner-mark drawing. The view keeps
 * shared state that these methods read and change: the transform m_Tfm, the definition point
 * m_DefPt_dcs, the reference-counted design-object map m_OthrIdsToInfo, the text note id and the
 * corner-segment flag. PlaceObject drives an InputJig whose mouse-move callbacks are
 * OnPlace_Origin, OnPlace_Dir and OnPlace_Position, in that order. After each pick it calls the
 * same callback again with a null sender, which commits the associative plane definition.
 * OnTransform and OnErase pass their changes on to the objects the view contains, and they skip
 * objects that are part of the running group operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.CustomObjectBase;
using Pelvira.AplicationServices;

using McKM.UI.Views;
using McKM.UI.ViewModels;
using DataServices = Pelvira.DataServices;

namespace McKM
{ 
    /// <summary>   Kompas View DB Object   </summary>
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, DataServices.IAreaObject
    {
        #region Overrides
        /// <summary>
        /// A bound is returned only for a flat, non-projection view with corner segments hidden.
        /// The bound of the contents is grown by a percentage of its own diagonal, then mapped back
        /// into the view's own frame and flattened in Z. In every other case, or when the contents
        /// give no bound, the result is null.
        /// </summary>
        public override BoundBlock GetBound()
        {
            BoundBlock bBlock;

            if (!Is3d && !m_bShowCornerSeg && !IsProjectionView)
            {
                if (_calcBoundOfContetns(out bBlock, true))
                {
                    double dblDiag = bBlock.GetMinimumPoint().DistanceTo(bBlock.GetMaximumPoint());
                    double dblPercent = RfUtil.GetPMDoubleParamOrDefault(30008, 10.0);
                    // The percentage comes from a numeric parameter and defaults to 10, so a
                    // diagonal of 200 grows the block by 20 on each side.
                    bBlock.Swell(dblDiag * (dblPercent / 100.0));
                    Matrix3d ecs;
                    // GetECS always returns m_Tfm, so the inverse undoes the view's own placement
                    // transform; an identity within KmUtil.Tol is skipped.
                    GetECS(out ecs);
                    if (!ecs.IsIdentity(KmUtil.Tol))                                                            // Если про объект инфу читаем уже после задания матрицы смещения , 
                        bBlock = bBlock.TransformBy(ecs.Inverse());

                    if (! KmUtil.Equ(bBlock.SizeByZ, 0))                                                        // задача - ужмущить фрейм вдоль оси OZ без смещения центра (учитывая текущее смещение до этого)
                    {
                        bBlock.Direction3 = Vector3d.Identity;
                        // Only the base point's Z is reset to 0; its X and Y keep the swelled and
                        // inverse-transformed values.
                        bBlock.BasePoint = new Point3d(bBlock.BasePoint.X, bBlock.BasePoint.Y, 0);
                    }  
              
                    return bBlock;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Explosion of the contents happens only while a move/copy command is running. The bit
        /// test also matches modes that combine MoveCopy with other flags.
        /// </summary>
        public override List<McDbEntity> OnExplode()
        {
            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.MoveCopy) != 0)
                foreach (var idEntity in GetAllContainedObjIds())
                {
                    McDbEntity dbEntity = idEntity.GetObjectOfType<McDbEntity>();
                    // A contained entity is erased only when ExplodeToDbGeometry reports success
                    // for it; the base explode result is returned either way.
                    if (dbEntity != null && KmMain.ExplodeToDbGeometry(dbEntity, dbEntity.Document))
                        dbEntity.Erase();
                }
                
            return base.OnExplode();
        }

        /// <summary>
        /// Nothing happens when the project is not valid or during move/copy. Otherwise the
        /// contained objects are gathered, projection-view links are detached, and then each
        /// gathered object that belongs to this view is erased.
        /// </summary>
        public override void OnErase()
        {
            if (!IsProjectOk)
                return;

            // Перемещение? Тогда абрамс...
            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.MoveCopy) != 0)
                return;

            #region Определяем объекты, которые должны быть стерты при стирании объекта
            List<McObjectId> ids = GetAllContainedObjIds();
            if (IsProjectionView)
            {
                // If the parent view still exists, this view only removes itself from the parent's
                // child list. If there is no parent, the child views are added to the erase list
                // and go with this view.
                var parent = m_parentId.GetObjectOfType<KmViewInstance>();
                if(parent != null) 
                    parent.RemoveChildView(ID); 
                else
                    ids.AddRange(m_childsIds);

                if (!m_textNoteId.IsNull)
                    McObjectManager.Erase(m_textNoteId);

                // The note id is cleared even when it was already null, so the view never keeps a
                // dangling note reference.
                m_textNoteId = McObjectId.Null;

                if (KmV != null)
                {
                    string post = KmV.ProjViewPostfix;
                    string name = sGetPropNameDesignationBySettings(m_projSettings);

                    // The designation name built from the projection settings and the view postfix
                    // are removed together from the set of used pairs.
                    RemovePostfix2UsedSet(name, post);
                }
            }
            #endregion

            // Each object sits in its own try block, so an exception on one object leaves the rest
            // of the list to be processed.
            foreach (McObjectId idObj in ids)
                try
                {
                    if (!McObjectManager.IsInGroupOperation(idObj))
                    {
                        McEntity ent = idObj.GetObject() as McEntity;
                        if (ent == null) continue;

                        #region признак что ссылка на объект здесь, а не в каком-либо другом виде
                        // An object whose host view is null or is this view gets erased. An object
                        // hosted by a different view is skipped, whether it is a KM or an RF
                        // instance.
                        IKmGenericObjInst kmInstance = ent as IKmGenericObjInst;
                        if (kmInstance != null)
                        {
                            if (kmInstance.HostViewInst != null && kmInstance.HostViewInst.ID != ID)
                                continue;
                        }
                        else
                        {
                            IRfGenericObjInst pieceInstance = ent as IRfGenericObjInst;
                            if (pieceInstance != null)
                            {
                                KmViewInstance hostView = pieceInstance.HostViewInst;
                                if (hostView != null && hostView.ID != ID)
                                    continue;
                            }
                        }
                        #endregion
                        ent.DbEntity.Erase();
                    }
                }
                catch { }
        }
        #endregion


        #region Создание и удаление ссылок на объекты
        /// <summary>
        /// A null id is rejected, and so is an id that resolves to a KmObjectInstance. Every other
        /// id is accepted, including one that does not resolve to an McEntity at all.
        /// </summary>
        private bool _isValidObjForRef(McObjectId id)
        {
            if (id.IsNull)
                return false;

            var obj = id.GetObject() as McEntity as KmObjectInstance;       
            if (obj != null)
                return false;

            return true;
        }

        /// <summary>
        /// Moves a reference from oldViewInst to this view. The result of the dereference is
        /// ignored; only the new reference's success is returned.
        /// </summary>
        public bool RefDerefDesignObject(McObjectId idDesignObject, KmViewInstance oldViewInst)
        {
            if (oldViewInst != null)
                oldViewInst.DereferenceDesignObject(idDesignObject);

            return ReferenceDesignObject(idDesignObject);
        }

        public bool ReferenceDesignObject(McObjectId idDesignObject)
        {
            return ReferenceDesignObject(idDesignObject, true);
        }

        /// <summary>
        /// Each referenced id has a use count and an internal number in m_OthrIdsToInfo. A reactor
        /// is registered only on the first reference: referencing twice gives a count of 2 and one
        /// reactor. A new id gets the next value of m__OthrIntIdSeed, so the first id ever assigned
        /// is the seed plus 1.
        /// </summary>
        public bool ReferenceDesignObject(McObjectId idDesignObject, bool bUpdateReactor)
        {
            if (!_isValidObjForRef(idDesignObject))
                return false;

            if (!this.TryModify()) 
                return false;

            DesignObjInfo infoObject;

            if (m_OthrIdsToInfo.TryGetValue(idDesignObject, out infoObject))
            {
                // The entry is removed and then added again below so that the map holds the
                // updated count.
                m_OthrIdsToInfo.Remove(idDesignObject);
                ++infoObject.useCount;
            }
            else
            {
                infoObject.useCount = 1;
                infoObject.id = ++m__OthrIntIdSeed;
            }
            m_OthrIdsToInfo.Add(idDesignObject, infoObject);

            if (infoObject.useCount == 1)
                KmUtil.AddReactor(idDesignObject, this.ID, bUpdateReactor);

            return true;
        }

        /// <summary>
        /// Returns false when the id was never referenced or the view cannot be modified. A count
        /// above zero is stored back. At zero the entry stays removed and the reactor is dropped,
        /// so two references need two dereferences.
        /// </summary>
        public bool DereferenceDesignObject(McObjectId idDesignObject)
        {
            DesignObjInfo infoObject;
            if (!m_OthrIdsToInfo.TryGetValue(idDesignObject, out infoObject))
                return false;

            if (!this.TryModify()) 
                return false;

            infoObject.useCount--;
            m_OthrIdsToInfo.Remove(idDesignObject);

            if (infoObject.useCount > 0)
                m_OthrIdsToInfo.Add(idDesignObject, infoObject);
            else
                KmUtil.RemoveReactor(idDesignObject, this.ID, true);

            return true;
        }
        #endregion


        #region ECS methods
        /// <summary>
        /// The stored transform is returned as is, and the result is always true.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_Tfm;
            return true;
        }	

        /// <summary>
        /// Applies a transform to the view and its contents. The transform is ignored for an
        /// invalid project, and also for a locked view that already has an id. A non-uniform scale
        /// or a mirror is replaced by identity, so the view stays unchanged. The transform that is
        /// finally used is always reported at the end, including identity or a parent-aligned
        /// matrix.
        /// </summary>
        public override void  OnTransform (Matrix3d tfm_arg)  
        {
            if (!IsProjectOk) return;

            Matrix3d tfm = tfm_arg;

            #region MIRROR
            try
            {
                if (!IsLocked || ID.IsNull)
                {
                    if (!tfm.IsIdentity(KmUtil.Tol))
                    {
                        if (!tfm.IsUniscaledOrtho(KmUtil.Tol) || tfm.IsMirroring())
                            tfm = Matrix3d.Identity;
                        else if (TryModify())
                        {
                            // A simple projection view takes a transform adjusted to line up with
                            // its parent view, not the raw matrix.
                            if (m__viewType == KmView.KmViewType.k2dSimpleProj)
                                tfm = GetAlignTransformOnParentView(tfm);

                            m_Tfm = m_Tfm.PreMultiplyBy(tfm);

                            m_DefPt_dcs = m_DefPt_dcs.TransformBy(tfm);

                            // An object not yet in the database only refreshes itself; the child
                            // views and contents are touched only once it has an id.
                            if (ID.IsNull)
                                DbEntity.Update();
                            else
                            {
                                if (m__viewType == KmView.KmViewType.k2dSimpleProj && !ID.IsNull && !IsChildView)
                                    AlignChildViews(tfm);

                                // During move/copy or block operations the contents are left alone
                                // here and only the view frame moves.
                                if (KmMain.CurrentCommandMode != McObjectManager.CommandMode.MoveCopy &&
                                    KmMain.CurrentCommandMode != McObjectManager.CommandMode.BlockOp)
                                {

                                    List<McObjectId> objSet = GetAllContainedObjIds();
                                    // The list is reordered before any object is transformed; see
                                    // FilterRfObjects.
                                    FilterRfObjects(objSet);
                                    foreach (McObjectId id in objSet)
                                    {
                                        try
                                        {
                                            McEntity ent = id.GetObject() as McEntity;
                                            if (ent == null) continue;
                                            if (!McObjectManager.IsInGroupOperation(id))
                                                ent.DbEntity.Transform(tfm);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    if (!m_textNoteId.IsNull && !McObjectManager.IsInGroupOperation(m_textNoteId))
                                    {
                                        var textNote = m_textNoteId.GetObjectOfType<DbGeometry>();
                                        if (textNote != null)
                                            textNote.DbEntity.Transform(tfm);
                                    }
                                }


                            }
                        }
                    }
                }
            }
            catch
            {
            }
 
            #endregion

            // This also runs when the view was locked or the body threw, and then reports tfm_arg
            // or a partly adjusted matrix.
            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }

        /// <summary>
        /// Works on an array snapshot because the list is changed during the loop. Bars that belong
        /// to a distribution are dropped. Section bars that have a snap parameter are moved to the
        /// end, so [A, S, B] with S as such a section becomes [A, B, S].
        /// </summary>
        private static void FilterRfObjects(List<McObjectId> objs)
        {
            McObjectId[] allObjs = objs.ToArray();

            List<McObjectId> sections = new List<McObjectId>();
            foreach (McObjectId id in allObjs)
            {
                var rfBar = id.GetObjectOfType<RfBarInstance>();
                if(rfBar != null)
                {
                    if (rfBar.GetParentDistribution() != null)
                        objs.Remove(rfBar.ID);
                    else if (rfBar.IsSection && !rfBar.SnapParameter.IsNull)
                    {
                        sections.Add(rfBar.ID);
                        objs.Remove(rfBar.ID);
                    }
                }
            }

            objs.AddRange(sections);
        }
        #endregion


        #region OnEdit
        /// <summary>
        /// Editing is refused when an external editor is active or there is no licence, and it
        /// fails when the project node maps to no project. Only projection views open the dialog,
        /// but RemoveTempExcludedObjects runs for every view.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_AccessDenied;

            if (!KmMain.IsKmLicensed(true))
                return hresult.e_AccessDenied;

            if (DbEntity.ProjectNode != null && KmProject.ProjectFromNode(DbEntity.ProjectNode) == null)
                return hresult.e_Fail;

            if (IsProjectionView)
            {
                // The undo point wraps the dialog session so that the whole session can be rolled
                // back as one step.
                using (var undoPoint = new McUndoPoint())
                {
                    undoPoint.Start();

                    CreateTempExcludedObjects();
                    using (var vw_model = new KmProjectionView_DialogViewModel(this))
                    {
                        var viewPrjEdit = new KmProjectionView_EditDialog(McContext.MainWindowHandle, vw_model);

                        InputJig inputJig = new InputJig();
                        bool isEditDialogClosed = false;
                        // Closing the dialog terminates the jig, which ends the GetPoint loop
                        // below. The null check matters because the handler can fire after
                        // inputJig has been disposed and cleared.
                        viewPrjEdit.Closed += (sender, e) =>
                        {
                            isEditDialogClosed = true;
                            if (inputJig != null) inputJig.Terminate();
                        };
                        viewPrjEdit.Show();

                        InputResult pickerResult;
                        // Points are requested repeatedly, and the loop stops only on Cancel or
                        // Enter.
                        do
                        {
                            pickerResult = inputJig.GetPoint();
                        } while (pickerResult.Result != InputResult.ResultCode.Cancel &&
                                 pickerResult.Result != InputResult.ResultCode.Enter &&
                                 pickerResult.Result != InputResult.ResultCode.Cancel);


                        // When the dialog was not closed with Enter and the pick was not
                        // cancelled, isEntered is true and the undo point is rolled back. In every
                        // other case the settings from the view model are applied.
                        bool isEntered = !viewPrjEdit.IsClosedOnEnter &&
                                          pickerResult.Result != InputResult.ResultCode.Cancel;


                        // The dialog is closed here only if the user has not already closed it.
                        // Clearing inputJig makes a later Closed event do nothing.
                        if (!isEditDialogClosed)
                            viewPrjEdit.Close();
                        inputJig.Dispose();
                        inputJig = null;

                        if (isEntered)
                        {
                            undoPoint.Undo();
                        }
                        else
                        {
                            SetProjSettings(vw_model.ProjSettings);
                        }
                    }
                }
            }

            RemoveTempExcludedObjects();

            return hresult.s_Ok;
        }
        #endregion


        #region API Callbacks
        /// <summary>
        /// Called as a mouse-move callback with the jig as _em, and once with null after the origin
        /// is picked. Only the null call tries an associative plane definition from the geometric
        /// parameter. A negative result, or having no parameter, falls back to the non-associative
        /// branch.
        /// </summary>
        protected void OnPlace_Origin(Object _em, InputEventArgs args)
        {
            if (!TryModify()) return;

            try
            {
                Point3d pnt;
                McGeomParam prm;
                KmUtil.OnPlace_processArg(args, out pnt, out prm, Is3d, null);

                // In 3D the picked geometric parameter is purged.
                if (Is3d) prm.Purge();

                m_DefPt_dcs = pnt;

                bool bSet3Pts = true;
                if (!args.GeomParam.IsNull && _em == null)
                {
                    bSet3Pts = SetViewPlaneDefinition(prm, null) < 0;
                }

                if (bSet3Pts) // не ассоц
                {
                    Plane3d pl = ViewPlane_acs;

                    // The plane keeps its normal, but its point is reset to the projection of the
                    // world origin onto it.
                    Point3d op = Point3d.Origin.OrthoProject(pl);
                    SetViewPlane(new Plane3d(op, pl.Normal), false);

                }
                else m_LinkPrm1.CalculatePoint(ref m_DefPt_dcs);

                DbEntity.Update();
            }
            catch { }
        }

        /// <summary>
        /// Acts only on the final call (null sender) with a picked parameter. The plane is defined
        /// from a clone of the origin link plus the direction parameter. A negative result skips
        /// the update.
        /// </summary>
        protected void OnPlace_Dir(Object _em, InputEventArgs args)
        {
            if (!TryModify()) return;

            try
            {
                Point3d pnt;
                McGeomParam prm; 
                KmUtil.OnPlace_processArg(args, out pnt, out prm, Is3d, null);

                if (prm.IsNull || _em != null) return;
                if (SetViewPlaneDefinition(m_LinkPrm1.Clone() as McGeomParam, prm) < 0) return;

                DbEntity.Update();
            }
            catch {}
        }

        /// <summary>
        /// The transform is rebuilt as a pure displacement, so any earlier rotation in m_Tfm is
        /// dropped. A point of (100, 50, 0) gives a translation by (100, 50, 0).
        /// </summary>
        protected void OnPlace_Position(Object _em, InputEventArgs args)
        {
            if (KmUtil.Equ(m_DefPt_dcs, args.Point)) return;
            if (!TryModify()) return;

            m_DefPt_dcs = args.Point;
            m_Tfm = Matrix3d.Displacement(m_DefPt_dcs.GetAsVector());
            DbEntity.Update();
        }

        /// <summary>
        /// In 2D an object is added when both its ends lie on the view plane. Otherwise its segment
        /// must cross the plane and be parallel to the plane normal. 3D views add every object. An
        /// exception stops the whole fill without any notice.
        /// </summary>
        private void FillViewByObjectsFromHostGroup()
        {
            try
            {
                Plane3d view_pnt = ViewPlane_acs;
                foreach (KmObject ii in HostKmGroup.GetAllObjects(false, false))
                {
                    if (!Is3d)
                    {
                        Point3d pnt_s = ii.Start_acs;
                        Point3d pnt_e = ii.End_acs;
                        if (!view_pnt.IsOn(pnt_s, KmUtil.Tol) || !view_pnt.IsOn(pnt_e, KmUtil.Tol))
                        {
                            LineSeg3d lseg = new LineSeg3d(pnt_s, pnt_e);
                            Point3d ipnt = Point3d.Origin;

                            if (!view_pnt.IntersectWith(lseg, out ipnt))
                                continue;

                            if (!lseg.Direction.IsParallelTo(view_pnt.Normal, KmUtil.Tol))
                                continue;
                        }
                    }
                    
                    CreateObjectInstance(ii, false);
                }
            }
            catch { }
        }
 
        /// <summary>
        /// Turns an orientation command from the jig into a plane normal. A zero normal returns
        /// false, which ends the placement loops that call this method. Otherwise the plane is
        /// rebuilt through its current point with the new normal.
        /// </summary>
        bool _OnSelDirDuringPlace(InputJig em)
        {
            CommandEventArgs cmd = em.GetCommand();

            Point3d ori;
            Vector3d dir;

            ori = ViewPlane_acs.PointOnPlane;
            dir = KmView.OrientationToNormal_acs(cmd.CommandID);
            if (dir.IsZeroLength(KmUtil.Tol)) return false;

            return SetViewPlane(new Plane3d(ori, dir), false);
        }

        string _GetPlaceOrientationFmtSting()
        {
            // The current orientation, as an int, is put first into the command format string,
            // followed by the fixed values 1 to 6.
            KmView.KmViewOrientation orient = KmView.NormalToOrientation_acs(ViewPlane_acs.Normal);

            return string.Format(McKM.Resources.Strings.PlaceViewCommands,
                                 (int)orient, 1,
                                 2, 3,
                                 4, 5,
                                 6);
        }

        /// <summary>   Command handler to Place object instance   </summary>
        public override hresult PlaceObject()
        {
            // The entity is added to the document if needed. Then origin, direction and position
            // are picked in stages. The Exception in cex is thrown only to jump to the catch,
            // which erases the entity and returns failure on any cancel or stray Enter.
            try
            {
                if (DbEntity.DocumentID.IsNull && !DbEntity.AddToCurrentDocument())
                    return hresult.e_Fail;

                Exception cex = new Exception();

                InputJig em = new InputJig();
                em.For3d = true;
                em.ExcludeObject(ID);

                InputResult pickerResult = null;

                // Flat, non-schematic views pick an origin first. An Enter that maps to an
                // orientation command re-orients the plane and asks again.
                if (!Is3d && !IsSchematic)  // На схеме тоже можно смотреть только "анфас"
                {
                    em.MouseMove = OnPlace_Origin;
                    do
                    {
                        em.SetCommands(_GetPlaceOrientationFmtSting());
                        pickerResult = em.GetPoint(McKM.Resources.Strings.SpecViewOrigin);
                    }
                    while (pickerResult.Result == InputResult.ResultCode.Enter &&
                           _OnSelDirDuringPlace(em));

                    if (pickerResult.Result == InputResult.ResultCode.Cancel ||
                        pickerResult.Result == InputResult.ResultCode.Enter)
                    {
                        throw cex;
                    }
                    OnPlace_Origin(null, pickerResult);
                }

                em.SetCommands("");                    // reset commandEvent   (those last + ESC)
                // A direction is asked for only when the origin became associative. Cancel here
                // just skips the direction and does not abort.
                if (!m_LinkPrm1.IsNull)
                {
                    em.MouseMove = OnPlace_Dir;
                    pickerResult = em.GetPoint(McKM.Resources.Strings.SpecViewXDir);

                    if (pickerResult.Result != InputResult.ResultCode.Cancel)
                        OnPlace_Dir(null, pickerResult);
                }

                // A projection view is not placed by the user; it is moved by the displacement
                // that _copyToAnotherGrp_getDispTfm computes.
                if (IsProjectionView)
                {
                    _copyToAnotherGrp_getDispTfm(out Matrix3d dispTfm, null, false);
                    this.DbEntity.Transform(dispTfm);
                    this.Redraw(true);                    
                }
                else if (Is3d || IsSchematic || !m_LinkPrm1.IsNull)
                {
                    em.MouseMove = OnPlace_Position;
                    do
                    {
                        pickerResult = em.GetPoint(McKM.Resources.Strings.SpecViewPosition);
                    }
                    while (IsSchematic && pickerResult.Result == InputResult.ResultCode.Enter && 
                           _OnSelDirDuringPlace(em));  //На схеме тоже можно менять ориентацию вида 

                    if (pickerResult.Result == InputResult.ResultCode.Cancel ||
                        pickerResult.Result == InputResult.ResultCode.Enter)
                    {
                        throw cex;
                    }
                }
                // Uses the most recent picker result, whichever stage produced it.
                OnPlace_Position(null, pickerResult);
                if (!HasAssocPos)
                {
                    foreach(KmObjectInstance kmObjInst in KmV.GetKmObjectsInstances())
                    {
                        kmObjInst.DbEntity.Update();
                    }
                    // Without an associative position, the view is shifted so that the centre of
                    // its content bound lands on the definition point. A point at (0,0) and a
                    // centre at (10,5) give a displacement of (-10,-5).
                    if (_calcBoundOfContetns(out BoundBlock bnd, true))
                    {
                        Matrix3d tf = Matrix3d.Displacement(m_DefPt_dcs - bnd.Center);
                        this.DbEntity.Transform(tf);
                    }
                }

                return hresult.s_Ok;
            }
            catch
            { }

            DbEntity.Erase();
            return hresult.e_Fail;
        }
        #endregion


        #region override virtual members of InteractionObject
        public override bool   OnGetOsnapPoints (  OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints )  
        {   
            osnapPoints.Clear(); ; // Do not participate in OSNAP
            return true;
        }
        #endregion


        /// <summary>
        /// Does nothing for a null view, a null grip or a zero offset. For a view in the database,
        /// the operation group is temporarily set to just this view while it is moved, and the
        /// previous group is restored afterwards.
        /// </summary>
        public void SimpleProjMoveGrip(KmViewInstance viewInst, McBaseGrip grip, Vector3d offset)
        {
            if (null == viewInst || grip == null || offset.IsZeroLength(KmUtil.Tol)) return;

            ICollection<McObjectId> oldDd = null;
            if (!viewInst.DbEntity.Entity.ID.IsNull)
            {
                var specSet = new List<McObjectId>();

                specSet.Add(viewInst.DbEntity.Entity.ID);
                oldDd = McObjectManager.GetOperationGroupForModify();
                McObjectManager.SetOperationGroup(specSet);
            }


            viewInst.DbEntity.Transform(Matrix3d.Displacement(offset));


            if (!viewInst.DbEntity.Entity.ID.IsNull)
                McObjectManager.SetOperationGroup(oldDd);
        }

        #region API Grips
        /// <summary>
        /// Grips are anchored at the bound base point, shifted by half the depth for 2D schematic
        /// views. A move grip exists only while the view is unlocked. Projection views add a
        /// refresh button. Every view gets a lock toggle, red when locked and green when unlocked,
        /// whose tooltip names the action it will take.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (!IsOk())
                return false;

            // гнездо базовой точки
            BoundBlock bnd = DbEntity.BoundingBox;
            Point3d pntBase =  bnd.BasePoint;

            if (!Is3d && m__viewType == KmView.KmViewType.k2dSchematic)
                pntBase += (bnd.Direction3 / 2);

            bool isLocked = IsLocked;
            if (!isLocked)
            {
                //Координаты перемещения для вида-сечения задаются дополнительно. 
                //Чтобы не совпадало с базовой точкой
                if (IsProjectionView)
                {
                    info.AppendGrip(new McSmartGrip<KmViewInstance>(pntBase,
                                       new McSmartGrip<KmViewInstance>.MoveGripDelegate(SimpleProjMoveGrip)));
                }
                else
                {
                    info.AppendGrip(new McSmartGrip<McEntity>(pntBase,
                                                              new McSmartGrip<McEntity>.MoveGripDelegate(
                                                                  KmUtil.MoveGrip)));
                }
            }

            if (IsProjectionView)
            {
                GetECS(out Matrix3d tfm);
                Point3d origin = default(Point3d);
                Vector3d vi = default(Vector3d), vj = default(Vector3d), vk = default(Vector3d);
                tfm.GetCoordinateSystem(ref origin, ref vi, ref vj, ref vk);
                // The refresh button sits five grid steps back along the ECS X axis, so a grid
                // step of 10 puts it 50 units away.
                Point3d p = pntBase - vi * (info.GripGridStep * 5);
                var gripProjUpd = new McSmartGrip<KmViewInstance>(McBaseGrip.GripType.Button,
                                          1,
                                          p,
                                          McBaseGrip.GripAppearance.Rhombus,
                                          0.0,
                                          McKM.Resources.Strings.ViewProjUpd,
                                          Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen);

                gripProjUpd.OnCommand = (viewInst, id, grip) =>
                {
                    if (viewInst.IsProjectionView)
                    {
                        viewInst.UpdateClonedObjForProjView();
                        viewInst.Redraw(false);
                    }
                };

                info.AppendGrip(gripProjUpd);
            }


            // выталкиваем грип поворота за границу фрейма
            Point3d pnt; 
            if (Is3d)
            {
                Vector3d d = new Vector3d(1.0, 1.0, 1.0);
                // In 3D the lock grip is pushed three grid steps along (-1,-1,-1); with a step of
                // 10 that is (-30,-30,-30). In 2D it goes to the base plus Direction2.
                pnt = pntBase - d * (info.GripGridStep * 3.0);
            }
            else
                pnt = pntBase + bnd.Direction2;

            System.Drawing.Color clrIcon = System.Drawing.Color.Red;
            if (!isLocked)
            {
                clrIcon = Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen;
            }

            McSmartGrip<KmViewInstance> isEditableGrip = new McSmartGrip<KmViewInstance>(
                                                              McBaseGrip.GripType.Button,
                                                              2,
                                                              pnt,
                                                              McBaseGrip.GripAppearance.Standard,
                                                              0.0,
                                                              isLocked ? McKM.Resources.Strings.ViewUnlock : McKM.Resources.Strings.ViewLock,
                                                              clrIcon);

            isEditableGrip.OnCommand = (viewInst, id, grip) =>
            {
                viewInst.IsLocked = !viewInst.IsLocked;
            };

            info.AppendGrip(isEditableGrip);

            return true;
        }
        #endregion

        #region API Events
        /// <summary>
        /// A contour-change event is used only when a numeric boolean parameter is on; param1 sets
        /// the corner-segment flag and the view redraws. Transfered rejects an object from another
        /// project, registers it to be erased, and returns a failure code. Otherwise the references
        /// are pruned, the object is registered as copied or cut, the links are purged and the
        /// string id is refreshed.
        /// </summary>
        public override hresult OnEventEx (  McEntity.EventsEx ev, Object param1, Object param2 )   
        { 
            if(ev == McEntity.EventsEx.ModifyContoursChanged && RfUtil.GetPMBoolParamOrDefault(30047, false))
            {
                m_bShowCornerSeg = (bool) param1;

                var dbGeo = new GeometryBuilder(this);
                this.OnDraw(dbGeo);
                return hresult.s_Ok;
            }
            else if (ev == McEntity.EventsEx.Transfered)
            {
                if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                {
                    KmMain.RegObjectToEnsureErasing(ID);
                    return unchecked ((hresult) 0x80004004);                
                }

                // Handled here unless this is a change-space command and the object's document is
                // not the active sheet; that case falls through to the base handler.
                if(McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.ChangeSpace ||
                   McDocumentsManager.GetActiveSheet() == DbEntity.Document)
                {
                    var dict = (Dictionary<McObjectId, McObjectId>)param1;
                    var newDict = new Dictionary<McObjectId, DesignObjInfo>();
                    foreach(var kv in m_OthrIdsToInfo)
                    {
                        // Only references whose id appears among the values of the id map in
                        // param1 survive.
                        if(dict.ContainsValue(kv.Key))
                            newDict.Add(kv.Key, kv.Value);
                    }

                    m_OthrIdsToInfo = newDict;

                    // With no project node the view also loses its host view and is registered as
                    // copied with an identity transform; otherwise it counts as cut.
                    if (DbEntity.ProjectNode == null)
                    {
                        m_HostViewId = McObjectId.Null;

                        Matrix3d tfm = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, ID, ref tfm);
                    }
                    else
                    {
                        KmMain.RegCutObject(m__strID, ID);
                    }

                    m_LinkPrm1.Purge();
                    m_LinkPrm2.Purge();

                    m__strID = ID.ToString();

                    return hresult.s_Ok;
                }
            }

            return base.OnEventEx(ev, param1, param2);
        }

        /// <summary>
        /// Rebuild marks the plane as changed for associative definitions. Regenerate refreshes a
        /// projection view's drawing, cloned objects and measure scale, in that order. AfterAdd
        /// records the id string that Transfered later compares against.
        /// </summary>
        public override hresult       OnEvent (  McEntity.Events ev, Object param )   
        {
            switch (ev)
            {
                case McEntity.Events.Rebuild:
                    if (TryModify() && HasAssocDefinition)
                        m_bPlaneChanged = true;

                    return hresult.s_Ok;

                case McEntity.Events.Regenerate:
                    if (IsProjectionView)
                    {
                        Redraw(true);
                        UpdateClonedObjForProjView();
                        SetMeasureScaleOfAddedObjects();
                    }
                    return hresult.s_Ok;

                case McEntity.Events.AfterAdd:
                    m__strID = ID.ToString();
                    return hresult.s_Ok;
            }

            return base.OnEvent(ev, param);
        }
        #endregion


        #region Служебное
        #region Рисование угловых сегментов
        /// <summary>
        /// Draws four L-shaped corner marks on a copy of the bound, flattened to zero depth. Each
        /// leg is 100 units long along world X or Y, whatever the bound's size, and both legs point
        /// inward when Direction1 runs along +X and Direction2 along +Y.
        /// </summary>
        protected void Draw2dCornersForBound(GeometryBuilder dc, BoundBlock bnd_dcs_arg, int iGSMarker)
        {
            BoundBlock bnd_dcs = new BoundBlock(bnd_dcs_arg);
            bnd_dcs.Direction3 = new Vector3d(0, 0, 0);
            double d = 100.0;
            Vector3d vI = Vector3d.XAxis * d;
            Vector3d vJ = Vector3d.YAxis * d;
            Point3d pnt00 = bnd_dcs.BasePoint;
            Point3d pnt01 = pnt00 + bnd_dcs.Direction2;
            Point3d pnt10 = pnt00 + bnd_dcs.Direction1;
            Point3d pnt11 = pnt10 + bnd_dcs.Direction2;

            Polyline3d pl00 = new Polyline3d();
            pl00.Points.Add(pnt00 + vI);
            pl00.Points.Add(pnt00);
            pl00.Points.Add(pnt00 + vJ);

            Polyline3d pl01 = new Polyline3d();
            pl01.Points.Add(pnt01 + vI);
            pl01.Points.Add(pnt01);
            pl01.Points.Add(pnt01 - vJ);

            Polyline3d pl10 = new Polyline3d();
            pl10.Points.Add(pnt10 - vI);
            pl10.Points.Add(pnt10);
            pl10.Points.Add(pnt10 + vJ);

            Polyline3d pl11 = new Polyline3d();
            pl11.Points.Add(pnt11 - vI);
            pl11.Points.Add(pnt11);
            pl11.Points.Add(pnt11 - vJ);

            dc.DrawGeometry(pl00);
            dc.DrawGeometry(pl01);
            dc.DrawGeometry(pl10);
            dc.DrawGeometry(pl11);
        }
        #endregion
        #endregion
    }
}
