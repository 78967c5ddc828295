/*
 * Supplies the grid entity's behaviour on top of two bar distributions, m_horizontalDistrib and
 * m_verticalDistrib: bounds, projection and schematic geometry, transforms, explode, placement,
 * events, dependency updates and grips. Most members call both distributions and merge what they
 * return, choosing axes by m_projection and shifting by m_aligment through
 * GetALigmentOffsetMatrix. Changes are recorded in m_StateFlags and the object id is registered
 * with KmMain, which later drives UpdateAllDependedObjects and UpdateDependedObjects. m__strID
 * carries the id of a previous instance from the HandOverTo event into PlaceObject and OnEventEx.
 * Placement runs in order: the project insertion and meta object are created, then the interactive
 * mode runs, then dimensions are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace McKM
{
    /// <summary>
    /// КАрка
    /// </summary>
    public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Builds the cut-view geometry of both distributions for one projection. For Above/Below
        /// the vertical distribution supplies GetDotProjections along ±Y and the horizontal one
        /// GetSideProjections along the opposite Y. For Left/Right the calls swap, using ±X. The
        /// bool passed to GetSideProjections is true for Below and Left and false for Above and
        /// Right. vOffs is modified for the caller: the component along the viewing axis is zeroed
        /// (Y for Above/Below, X for Left/Right), and its negation is stored with each
        /// distribution's cache.
        /// </summary>
        private List<EntityGeometry> GetProjectionGeometry(RfProjectionView projection, RfBarInstance.ViewType barView, out List<Polyline3d> contours, ref Vector3d vOffs)
        {
           List<Polyline3d> dotContours = null;
           List<Polyline3d> sideContours = null;

            List<EntityGeometry> dotsGeom = null;
            List<EntityGeometry> sidesGeom = null;
            switch (projection)
            {
                case RfProjectionView.Above:
                        dotsGeom = m_verticalDistrib.GetDotProjections(m_presentationMode, barView, Vector3d.YAxis, out dotContours);
                        sidesGeom =  m_horizontalDistrib.GetSideProjections(m_presentationMode, barView, -Vector3d.YAxis, false, out sideContours);
                        vOffs.Y = 0;
                        break;
                case RfProjectionView.Below:
                        dotsGeom = m_verticalDistrib.GetDotProjections(m_presentationMode, barView, -Vector3d.YAxis, out dotContours);
                        sidesGeom =  m_horizontalDistrib.GetSideProjections(m_presentationMode, barView, Vector3d.YAxis, true, out sideContours);
                        vOffs.Y = 0;
                        break;
                case RfProjectionView.Left:
                        dotsGeom = m_verticalDistrib.GetSideProjections(m_presentationMode, barView, -Vector3d.XAxis, true, out dotContours);
                        sidesGeom = m_horizontalDistrib.GetDotProjections(m_presentationMode, barView, Vector3d.XAxis, out sideContours);
                        vOffs.X = 0;
                        break;
                case RfProjectionView.Right:
                        dotsGeom = m_verticalDistrib.GetSideProjections(m_presentationMode, barView, Vector3d.XAxis, false, out dotContours);
                        sidesGeom = m_horizontalDistrib.GetDotProjections(m_presentationMode, barView, -Vector3d.XAxis, out sideContours);
                        vOffs.X = 0;
                        break;
            }

            // Dot contours come first, then side contours; a null out-list from either
            // distribution adds nothing.
            contours = new List<Polyline3d>();
           if (dotContours != null)
               contours.AddRange(dotContours);
           if (sideContours != null)
               contours.AddRange(sideContours);
            
            // кэшируем
            m_verticalDistrib.SetCachedProjectionGeom(dotsGeom, -vOffs);
            m_horizontalDistrib.SetCachedProjectionGeom(sidesGeom, -vOffs);
            // The result lists dot geometry before side geometry; the caching above is a side
            // effect that TryRebuildProjectionCache depends on.
            var totalGeom = new List<EntityGeometry>();
            totalGeom.AddRange(dotsGeom);
            totalGeom.AddRange(sidesGeom);
            return totalGeom;
        }

        /// <summary>
        /// Returns an axis-aligned rectangle centred on the origin, Length along X and Width along
        /// Y. In a cut view the dimension across the view is replaced by twice the larger bar
        /// diameter. Example: Length 3000, Width 2000, diameters 12 and 16, projection Above gives
        /// a 3000 by 32 box; Left gives 32 by 2000.
        /// </summary>
        public override BoundBlock GetBound()
        {
            var width = Length;
            var height = Width;
            switch (m_projection)
            {
                case RfProjectionView.Above:
                case RfProjectionView.Below:
                    height = Math.Max(m_horizontalDistrib.Diameter, m_verticalDistrib.Diameter) * 2;
                    break;
                case RfProjectionView.Left:
                case RfProjectionView.Right:
                    width = Math.Max(m_horizontalDistrib.Diameter, m_verticalDistrib.Diameter) * 2;
                    break;
            }

            var vx = Vector3d.XAxis * width;
            var vy = Vector3d.YAxis * height;

            //у grid существуют ситуации в которых центры контуров grid'а и его bar'ов не совпадают
            //в этих ситуациях bbox получался неправильным, то есть он не охватывал видимую область, закрашенную хетчем
            var aligmentOffs = GetALigmentOffsetMatrix(m_projection); //смещаем в зависимости от выравнивания
            // The centre is moved by the alignment displacement before the half-diagonal is
            // subtracted, so the box follows the shifted hatch area described above.
            var ptOrg = Point3d.Origin.TransformBy(aligmentOffs);
            ptOrg -= (vx + vy) * 0.5f;
            return BoundBlock.Merge(new[] { ptOrg, ptOrg + vx, ptOrg + vx + vy, ptOrg + vy },true);
        }

        /// <summary>
        /// Returns identity for Middle alignment. Otherwise it displaces by the negated
        /// RfExtensions.GetOffsetVector(m_aligment, Length, Width). It drops the Y part for
        /// Above/Below and the X part for Left/Right, so a cut view is shifted only along the axis
        /// it shows. Any other projection keeps both parts.
        /// </summary>
        private Matrix3d GetALigmentOffsetMatrix(RfProjectionView projection)
        {
            if (m_aligment == RfAlignmentMode.Middle)
                return Matrix3d.Identity;
            
            var  vOffset = RfExtensions.GetOffsetVector(m_aligment, Length, Width);
            switch (projection)
            {
                case RfProjectionView.Above:
                    vOffset.Y = 0;
                    break;
                case RfProjectionView.Below:
                    vOffset.Y = 0;
                    break;
                case RfProjectionView.Left:
                    vOffset.X = 0;
                    break;
                case RfProjectionView.Right:
                    vOffset.X = 0;
                    break;
            }
            // Negation means the geometry moves opposite to the offset vector; callers compose
            // this with the ECS via PreMultiplyBy.
            return Matrix3d.Displacement(-vOffset);
        }
        /// <summary>
        /// Passing Front keeps both offset components, giving the full planar alignment shift used
        /// by explode and grips.
        /// </summary>
        private Matrix3d GetALigmentOffsetMatrix()
        {
            return GetALigmentOffsetMatrix(RfProjectionView.Front);
        }

        private List<EntityGeometry> GetSchematicGeometry()
        {
            return GetSchematicGeometry(out _);
        }
        /// <summary>
        /// Builds the schematic symbol: a closed Length by Width rectangle centred on the origin
        /// with GSMarker 1, plus one diagonal with GSMarker 2. Corners are ordered bottom-left,
        /// bottom-right, top-right, top-left. The rectangle is returned through contour.
        /// </summary>
        private List<EntityGeometry> GetSchematicGeometry(out Polyline3d contour)
        {
            var width = Length;
            var height = Width;

            var vx = Vector3d.XAxis * width;
            var vy = Vector3d.YAxis * height;
            var ptOrg = Point3d.Origin;
            ptOrg -= (vx + vy) * 0.5f;
            var pts = new[] { ptOrg, ptOrg + vx, ptOrg + vx + vy, ptOrg + vy };

            var list = new List<EntityGeometry>();
            contour = new Polyline3d(pts);
            contour.SetClosed(true);

            GetECS(out var mxEcsT);

            int bbStartIndex = 0;
            int bbEndtIndex = 2;
            // The diagonal normally joins corners 0 and 2. When Pelvira.Util.FLT gives different
            // results for the ECS entries [0,0] and [1,1] against 0, it joins corners 1 and 3
            // instead. Example: [0,0] = -1 and [1,1] = 1 pick 1–3, while both -1 keep 0–2.
            if (Pelvira.Util.FLT(mxEcsT[0, 0], 0) != Pelvira.Util.FLT(mxEcsT[1, 1], 0))
            {
                bbStartIndex = 1;
                bbEndtIndex = 3;
            }

            var bb = new LineSeg3d(pts[bbStartIndex], pts[bbEndtIndex]);
            list.Add(new EntityGeometry(contour) {GSMarker = 1});
            list.Add(new EntityGeometry(bb) {GSMarker = 2});
            return list;
        }

        /// <summary>
        /// Applies a transform by accumulating it into m_tfm rather than changing geometry
        /// directly. It returns early, without reporting to KmMain, when IsProjectOk is false or
        /// the matrix is identity. Exceptions inside the try are swallowed, and the copied-object
        /// report below still runs.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (!IsProjectOk)
                return; //объект удаляется из-за заведомо неправильного примененяемого преобразования

            try
            {
                if (tfm.IsIdentity())
                    return;
                // The orthogonal box must be taken before m_tfm changes, because
                // TryTransformMarkNotes compares it with the box after the change.
                var bboxPrev = DbEntity.BoundingBox.GetOrthogonal(); //при транформации подписи надо бы принимать во внимание: если данный эл-т перемещается так, что подписи пересекали bbox грида - они должны перемещаться в пределах этого глобального bbox
                
                TryModify();
                
                // PreMultiplyBy applies the new transform after everything already held in m_tfm.
                m_tfm = m_tfm.PreMultiplyBy(tfm);
                TryTransformMarkNotes(bboxPrev,tfm); 
                // Dependent-object registration needs a database id, so an object not yet in a
                // document only gets its m_tfm updated.
                if(!ID.IsNull) // ID.IsNull - м.б. не введен в документ например!
                {
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                }
            }
            catch
            {
                // ignore
            }
            // Also reached after a swallowed exception, so KmMain always receives the transform
            // for objects past the two early returns.
            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }

        /// <summary>
        /// Moves the mark notes of both distributions by the same transform. This happens only when
        /// the grid's new orthogonal box is fully disjoint from the old one in XOY (tolerance
        /// 0.0001), i.e. the grid left its previous footprint. Smaller moves leave notes where they
        /// are. Nothing happens without an id, a previous box, any note or a host view. Nothing
        /// happens while the host view is in a group operation.
        /// </summary>
        private void TryTransformMarkNotes(BoundBlock boxBefore, Matrix3d tfm)
        {
            if (ID.IsNull)
                return;
            if (boxBefore == null)
                return;
            McNotePosition noteHorizontal = m_horizontalDistrib.MarkNoteID.GetObjectOfType<McNotePosition>();
            McNotePosition noteVertical = m_verticalDistrib.MarkNoteID.GetObjectOfType<McNotePosition>();
            if (noteHorizontal==null && noteVertical==null)
                return;

            KmViewInstance hostView = HostViewInst;
            if (hostView == null)
                return;
            if (McObjectManager.IsInGroupOperation(hostView.ID)) //операция вращения (или копирования/вращения) грида за гриппами вращения - тогда подписи уже трансформированы хост видом
                return;
            
            // Read after OnTransform has already updated m_tfm, so this is the post-transform
            // extent.
            var boxAfter = DbEntity.BoundingBox.GetOrthogonal();
            if (!boxBefore.IsDisjoint_XOY(boxAfter, 0.0001))
                return;
            var jigs = new[] { noteHorizontal, noteVertical };
            // Each note is skipped if null, not in a document, or already part of a group
            // operation, which avoids moving it twice.
            foreach (McNotePosition noteJig in jigs)
            {
                if (noteJig != null)
                    if (!noteJig.DbEntity.DocumentID.IsNull && !McObjectManager.IsInGroupOperation(noteJig.ID))
                    {
                        noteJig.DbEntity.Transform(tfm);
                    }
            }
        }

        /// <summary>
        /// Only a Front projection in a non-schematic mode explodes into real bars. Cut views and
        /// schematic mode clear the self contours and use the base explode.
        /// </summary>
        public override List<McDbEntity> OnExplode()
        {
            if (m_projection != RfProjectionView.Front)
            {
                RfExtensions.ClearSelfContoursList(this);
                return base.OnExplode();
            }
            if (m_presentationMode == RfPresentationMode.Schematic)
            {
                RfExtensions.ClearSelfContoursList(this);
                return base.OnExplode();
            }

            GetECS(out Matrix3d mxEcsT);
            // The alignment displacement is applied first, then the ECS, matching how the grid
            // places its bars.
            var mxAlign = GetALigmentOffsetMatrix().PreMultiplyBy(mxEcsT);

            var ret = new List<RfBarInstance>();
            ret.AddRange(m_horizontalDistrib.OnExplode());
            ret.AddRange(m_verticalDistrib.OnExplode());

            // Bars go to the meta object's host group when a meta object exists. Otherwise they go
            // to the current project's working group by context.
            KmGroup groupHost = RfMetaObj != null ? RfMetaObj.HostGroup : KmProject.GetCurrent().GetWorkingGroup(false, KmProject.PrjType.ByContext);
            McDocument doc = this.DbEntity.Document;
            RfUtil.AddRfBarsToProject(ret, doc , groupHost);
            bool bUseInSpec = GetUseInSpecification();
            var hostView = HostViewInst;
            
            var ret2 = new List<McDbEntity>();
            // Each bar entity is moved into place, gets the grid's host view if there is one, and
            // copies the grid's use-in-specification flag. The returned list holds horizontal bars
            // first, then vertical.
            foreach (RfBarInstance bar in ret)
            {
                var entBar = bar.DbEntity;
                entBar.Transform(mxAlign);
                ret2.Add(entBar);
                if(hostView!=null)
                {
                    bar.SetHostView(hostView);
                }
                bar.SetUseInSpecification(bUseInSpec);
            }
            return ret2;
        }
        /// <summary>
        /// Помещение сетки в проект: при отсутствии узла проекта создает вставку
        /// в рабочей группе проекта и метаобъект сетки, затем запускает ввод
        /// </summary>
        public override Pelvira.hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            // Only an object without a project node is registered here. Defaults are subtype
            // "Grid" and use-in-specification true; both are taken from the earlier object whose
            // id HandOverTo stored in m__strID, when it still resolves to a grid. Returns e_Fail
            // if no RF working group exists or the meta object cannot be created. The entity is
            // added to the document before the insertion is created.
            if (DbEntity.ProjectNode == null)
            {
                string subTypeId ="Grid";
                bool bUseInSpec = true;
                if (!string.IsNullOrEmpty(m__strID))
                {
                    McObjectId lastObjId = McObjectId.Parse(m__strID);
                    var lastObj = lastObjId.GetObjectOfType<RfGridInstance>(); // объект неправильного класса был бы и без того уничтожен в результате неправильности проекта
                    if (lastObj != null)
                    {
                        var rf_meta = lastObj.RfMetaObj;
                        if (rf_meta != null)
                            subTypeId = rf_meta.SubTypeID;
                        bUseInSpec = lastObj.GetUseInSpecification();
                    }
                }

                KmProject prj = KmProject.GetCurrent();
                KmGroup groupRf = prj.GetWorkingGroup(true, prj.CorrectProjType(KmProject.PrjType.RF));
                if (groupRf == null)
                    return hresult.e_Fail;
                if (DbEntity.Document == null)
                    McObjectManager.Add2Document(DbEntity);
                groupRf.CreateRfObjInsertion(DbEntity); //создается вставка, правильный номер проставляется
                if (!CreateMetaGridAndBindObject(groupRf, subTypeId))
                    return hresult.e_Fail;
                this.SetUseInSpecification(bUseInSpec);
                // With a mark type set, the MarkNoteChanged flag is raised inside TryModify so the
                // update pass creates the note.
                if (MarkType != RfGridMarkType.None)
                {
                    TryModify();
                    m_StateFlags |= RfStateFlags.MarkNoteChanged;//чтобы подпись вылетела
                }
            }
            // Objects that already have a project node skip registration and go straight to
            // interactive placement.
            return PlaceObject();
        }
        /// <summary>
        /// m__bInPlaceMode is true only while _PlaceObject runs. Dimensions of both distributions
        /// are rebuilt and force-updated afterwards, whether placement succeeded or failed.
        /// </summary>
        public override Pelvira.hresult PlaceObject()
        {
            m__bInPlaceMode = true;
            Pelvira.hresult retVal = _PlaceObject();
            m__bInPlaceMode = false;
            
            m_horizontalDistrib.RebuildDimensions();
            m_verticalDistrib.RebuildDimensions();
            m_horizontalDistrib.ForceUpdateDimensions();
            m_verticalDistrib.ForceUpdateDimensions();
            return retVal;
        }
        /// <summary>
        /// Adds the entity to the document and shows it in the property inspector. It then runs
        /// GridPlacementMode and treats an entity left without a document id as failure. Afterwards
        /// it binds a host view found at the ECS origin; a joint host also receives the grid as an
        /// add-on and passes on its object scale. Ends by flagging GeometryChanged.
        /// </summary>
        private Pelvira.hresult _PlaceObject()
        {
            if (!McObjectManager.Add2Document(DbEntity))
                return hresult.e_Fail;
            InputJig.PropertyInpector.SetSource(this);
            // When Pelvira.Util.FLT(Visibility, 1) holds, visibility is set to 1 before the
            // interactive mode starts.
            if (Pelvira.Util.FLT(DbEntity.Visibility, 1))
                DbEntity.Visibility = 1;
            GridPlacementMode m = new GridPlacementMode(this);
            m.RunMode();
            if (DbEntity.DocumentID.IsNull)
                return hresult.e_Fail;
            GetECS(out Matrix3d mxEcsT);
            KmViewInstance hostView = RfUtil.OnEndSelectView(Point3d.Origin.TransformBy(mxEcsT));
            SetHostView(hostView);
            var join = hostView as KmJointInstance;
            if(join != null)
            {
                join.AppendAddonObject(ID);
                DbEntity.Scale = join.ObjectScale;
            }
            TryModify();
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Every event fails with e_Fail while the object has no id; unlisted events return s_Ok
        /// with no action.
        /// </summary>
        public override Pelvira.hresult OnEvent(Pelvira.DatabaseServices.McEntity.Events ev, object param)
        {
            if (this.ID.IsNull)
                return hresult.e_Fail;
            // Rebuild and Regenerate both flag GeometryChanged and queue a dependent update; only
            // Rebuild also tells both distributions the scale changed.
            switch (ev)
            {
                case Pelvira.DatabaseServices.McEntity.Events.Rebuild:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    //после того, как объект заведен в модель, надо вызвать всякие перевсчисления 
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                    m_horizontalDistrib.OnScaleChanged();
                    m_verticalDistrib.OnScaleChanged();
                    break;

                case Pelvira.DatabaseServices.McEntity.Events.Regenerate:
                   m_StateFlags |= RfStateFlags.GeometryChanged;
                   //после того, как объект заведен в модель, надо вызвать всякие перевсчисления
                   KmMain.RegObjectToUpdateAllDependedObjects(ID);
                   break;
                   
                case Pelvira.DatabaseServices.McEntity.Events.HandOverTo:
                    // Stores the current id as text so the next PlaceObject or OnEventEx can find
                    // this object as the previous instance.
                    m__strID = ID.ToString();
                    break;
                    
                case Pelvira.DatabaseServices.McEntity.Events.InPlace_End://чтобы запоминалась проекция
                    TryRebuildProjectionCache();
                    break;
                    
                // Only the vertical distribution is called here.
                case Pelvira.DatabaseServices.McEntity.Events.BeforeDelete:
                    m_verticalDistrib.SetDimensionSide(false);
                    break;
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Refills the projection caches when the object is in a document, the projection is not
        /// Front, and both caches are empty. Both distributions are rebuilt with false first.
        /// GetProjectionGeometry is then called only for its caching side effect; the returned
        /// geometry and contours are dropped.
        /// </summary>
        private void TryRebuildProjectionCache()
        {
            if (ID.IsNull)
                return;
            if (m_projection == RfProjectionView.Front)
                return; //кэшей быть не может в этом случае
            if (m_horizontalDistrib.CachedGeomCount > 0 || m_verticalDistrib.CachedGeomCount > 0)
                return;

            m_verticalDistrib.RebuildGeometry(false);
            m_horizontalDistrib.RebuildGeometry(false);

            List<Polyline3d> cutContours;
            var vOff = RfExtensions.GetOffsetVector(m_aligment, Length, Width);
            // vOff starts as the full alignment offset; GetProjectionGeometry zeroes the component
            // along the viewing axis before caching its negation.
            GetProjectionGeometry(m_projection, m_barView, out cutContours, ref vOff);
        }

        /// <summary>
        /// Handles ModifyContoursChanged; every other event goes to the base class. If the project
        /// check on m__strID fails, the object is queued for erasing and the event is aborted. The
        /// body only runs in a command mode or when the grid's document is the active sheet.
        /// </summary>
        public override Pelvira.hresult OnEventEx(Pelvira.DatabaseServices.McEntity.EventsEx ev, object param1, object param2)
        {
            if (ev == Pelvira.DatabaseServices.McEntity.EventsEx.ModifyContoursChanged)//эвент вызывается довольно часто
            {
                if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                {
                    KmMain.RegObjectToEnsureErasing(ID);
                    return hresult.e_Abort;
                }

                if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.None || McDocumentsManager.GetActiveSheet() == DbEntity.Document)
                {
                    bool bNewPrj = DbEntity.ProjectNode == null;
                    // The loop runs at most twice. A new-project path erases the project node's
                    // parent (or the node if it has no parent) and clears the host view. It then
                    // registers a copy from the old id to the current one with an identity
                    // transform and returns. A path that breaks out is registered as a cut
                    // instead. A missing host view, or one in another document, turns into the
                    // new-project path.
                    while (true)
                    {
                        if (bNewPrj)
                        {
                            if (DbEntity.ProjectNode != null)
                            {
                                Pelvira.Projects.McBasePrjNode parentNode = DbEntity.ProjectNode.Parent;
                                if (parentNode != null)
                                    parentNode.Erase(false);
                                else
                                    DbEntity.ProjectNode.Erase(false);
                            }

                            m_IdHostView = McObjectId.Null;//важно, так как обновление координат объекта-жильца мы запрещаем             
                            var tfm = Matrix3d.Identity;//хотя никакой трансформации мы по сути не производили
                            KmMain.RegCopiedObject(m__strID, ID, ref tfm);
                            m__strID = ID.ToString();
                            return hresult.s_Ok;
                        }
                        // Without a host view the grid flags GeometryChanged if TryModify
                        // succeeds.
                        if (m_IdHostView.IsNull)
                        {
                            if (TryModify())
                                m_StateFlags |= RfStateFlags.GeometryChanged;
                            break;
                        }
                        var hostViewInst = HostViewInst;
                        if (hostViewInst == null)
                        {
                            bNewPrj = true;
                            continue;
                        }
                        // When the host view is in the same document, only the host view is
                        // redrawn.
                        if (hostViewInst.DbEntity.DocumentID == DbEntity.DocumentID)
                        {
                            hostViewInst.Redraw(false);
                            break;
                        }
                        bNewPrj = true;
                    }
                    // The old id in m__strID is reported with the current id, then replaced so
                    // later events compare against this object.
                    KmMain.RegCutObject(m__strID, ID);
                    m__strID = ID.ToString();
                    return hresult.s_Ok;
                }
            }

            return base.OnEventEx(ev, param1, param2);
        }

        /// <summary>
        /// Returns true if any step reported a change. Uses |= so every update on both
        /// distributions runs even after an earlier one returns true.
        /// </summary>
        public bool UpdateAllDependedObjects()
        {
            bool updated = false;
            // If dimensions are shown but every dimension of both distributions is gone, the
            // show-dimensions setting is turned off.
            if (m_bShowDimensions)
            {
                if (m_horizontalDistrib.IsAllDimsErased() && m_verticalDistrib.IsAllDimsErased())
                {
                    // на случай если вдруг были удалены связанные с размерами подписи и размеры 
                    updated |= SetShowDimensions(false);
                }
            }

            // обновляем подписи
            updated |= m_horizontalDistrib.UpdateMarkNote();
            // Notes are updated before dimensions for each distribution.
            updated |= m_verticalDistrib.UpdateMarkNote();
            // обновляем размеры
            updated |= m_horizontalDistrib.UpdateDimensions();
            updated |= m_verticalDistrib.UpdateDimensions();
            return updated;
        }

        /// <summary>
        /// Passes the set of changed objects to both distributions; both are always called and
        /// either result makes the return true.
        /// </summary>
        public bool UpdateDependedObjects(HashSet<McObjectId> objsSet)
        {
            bool updated = false;

            //обновляем топологию
            updated |= m_horizontalDistrib.UpdateDependedObjects(objsSet);
            updated |=  m_verticalDistrib.UpdateDependedObjects(objsSet);
            return updated;
        }


        /// <summary>
        /// Reacts to a linked object being changed or erased; null objects and objects without an
        /// id are ignored.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            bool bRebuild = false;
            if(ent == null || ent.ID.IsNull)
                return;
            
            // For a changed object, both distributions record its dimension offset. If it is one
            // of the mark notes, a targeted update for that note is queued.
            if (!erased)
            {
                m_horizontalDistrib.SaveDimensionOffset(ent.ID);
                m_verticalDistrib.SaveDimensionOffset(ent.ID);

                
                if (m_horizontalDistrib.MarkNoteID == ent.ID || m_verticalDistrib.MarkNoteID == ent.ID)
                {
                    KmMain.RegObjectToUpdateDependedObject(ID, ent.ID);
                }
            }
            else
            {
                //удаляем связанные подписи
                bRebuild |= m_horizontalDistrib.RemoveMarkNoteID(ent.ID) | m_verticalDistrib.RemoveMarkNoteID(ent.ID);
                // Once neither distribution has a mark note, the mark type becomes None. This also
                // happens when the erased object was not a note but both notes were already null.
                if (m_horizontalDistrib.MarkNoteID.IsNull)
                {
                    if (m_verticalDistrib.MarkNoteID.IsNull)
                    {
                        SetMarkType(RfGridMarkType.None);
                    }
                }
                // If no note matched the erased id, it is treated as a dimension: removed from
                // both distributions, followed by a full dependent update.
                if (!bRebuild)
                {
                    m_horizontalDistrib.RemoveDim(ent.ID);
                    m_verticalDistrib.RemoveDim(ent.ID);
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                }
            }
        }
        


        /// <summary>
        /// Queries both distributions and returns the parameter of the nearer one; on equal
        /// distances the vertical one wins.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            McGeomParam paramX = m_horizontalDistrib.OnGetParamAtPoint(pnt, out double dist);
            McGeomParam paramY = m_verticalDistrib.OnGetParamAtPoint(pnt, out double distY);
            if (dist < distY)
                return paramX;
            else
                return paramY;
        }

        /// <summary>
        /// Only parameters carrying this object's id are accepted. Data 1 goes to the horizontal
        /// distribution and Data 2 to the vertical. Any other value goes to the base class.
        /// </summary>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            if (param == null||param.ID != ID)
                return hresult.e_Fail;

            if (param.Data ==1)
                return m_horizontalDistrib.OnGetPointAtParam(ref pnt, param, ref geom);
            if (param.Data == 2)
                return m_verticalDistrib.OnGetPointAtParam(ref pnt, param, ref geom);

            return base.OnGetPointAtParam(ref pnt, param, ref geom);
        }

        #region Грипы

        /// <summary>
        /// Always adds an origin grip that moves the entity and a rotation grip. Extra grips are
        /// added only for a Front projection or schematic mode. These grips are positioned in the
        /// aligned frame, so they follow the alignment offset.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            GetECS(out var mxEcsT);
            Point3d ptOrigin = default;
            Vector3d vX = default;
            Vector3d vY = default;
            Vector3d vZ = default;
            mxEcsT.GetCoordinateSystem(ref ptOrigin, ref vX, ref vY, ref vZ);

            // первый грип задает положение объекта
            var gripOrigin = new McSmartGrip<RfGridInstance>(ptOrigin)
            {
                Color = Color.Red, MoveGrip = (obj, grip, offset) => { obj.DbEntity.Transform(Matrix3d.Displacement(offset)); }
            };
            info.AppendGrip(gripOrigin);

            // второй грип определяет угол поворота объекта
            var gripAngle = new McSmartGrip<RfGridInstance>(ptOrigin + vX.GetNormal() * info.GripGridStep * 10)
            {
                Color = Color.Green,
                Appearance = McBaseGrip.GripAppearance.Rectangle,
                AltPosition = ptOrigin,

                // метод осуществляющий поворот объект
                MoveGrip = (obj, grip, offset) =>
                {
                    // The rotation angle is measured from the ECS X axis to the drag offset about
                    // the ECS Z axis. The transform goes through OnTransform, not
                    // DbEntity.Transform.
                    var curAngle = vX.GetAngleTo(offset, vZ);
                    obj.OnTransform(Matrix3d.Rotation(curAngle, vZ, ptOrigin));
                }
            };
            info.AppendGrip(gripAngle);


            if (m_projection == RfProjectionView.Front || m_presentationMode == RfPresentationMode.Schematic)
            {
                var mxAlign = GetALigmentOffsetMatrix().PreMultiplyBy(mxEcsT);
                var sizeVector = new Vector3d(Length, Width, 0) * 0.5;
                double offset = info.GripGridStep * 5;

                // The presentation-mode grip sits beyond the top-right corner by five grid steps
                // right and five down. Example: Length 3000, Width 2000, step 10 give (1550, 950)
                // before mxAlign.
                var pt = Point3d.Origin + sizeVector + new Vector3d(offset, -offset, 0);
                var presetnationModeGrip = new McSmartGrip<RfGridInstance>(pt.TransformBy(mxAlign))
                {
                    Type = McBaseGrip.GripType.Simple,
                    Appearance = McBaseGrip.GripAppearance.Plus,

                    GetContextMenu = (obj, grip, itemsList) =>
                    {
                        foreach (var ks in GetActiualPresentationModes())
                        {
                            ContextMenuItem ci = new ContextMenuItem();
                            ci.DisplayName = ks.Value;
                            ci.ID = (int)ks.Key;
                            ci.IsChecked = obj.PresentationMode == ks.Key;
                            itemsList.Add(ci);
                        }
                    },
                    OnCommand = (obj, commandId, grip) => { obj.PresentationMode = (RfPresentationMode)commandId; }
                };
                info.AppendGrip(presetnationModeGrip);

                // vy is the top-left half-diagonal, so Origin+vy is top-left and Origin-vy is
                // bottom-right; each corner grip is paired with its own corner's alignment mode.
                var vy = new Vector3d(-sizeVector.X, sizeVector.Y, sizeVector.Z);

                GetDisplacementGrip(info, (Point3d.Origin + sizeVector).TransformBy(mxAlign), RfAlignmentMode.RightTop);
                GetDisplacementGrip(info, (Point3d.Origin + vy).TransformBy(mxAlign), RfAlignmentMode.LeftTop);
                GetDisplacementGrip(info, (Point3d.Origin - vy).TransformBy(mxAlign), RfAlignmentMode.RightBottom);
                GetDisplacementGrip(info, (Point3d.Origin - sizeVector).TransformBy(mxAlign), RfAlignmentMode.LeftBottom);

                if (m_presentationMode == RfPresentationMode.Schematic)
                {
                    // грипы для управляния размером (по 2 на каждую координатную ось)
                    var ptXP = new Point3d(sizeVector.X, 0, 0);
                    // Each edge-midpoint size grip is paired with the alignment of the opposite
                    // side, for example +X with LeftMiddle. The last argument is true for the X
                    // pair and false for the Y pair.
                    GetGripForSize(info, ptXP, Vector3d.XAxis, RfAlignmentMode.LeftMiddle, mxAlign, true);
                    var ptXM = new Point3d(-sizeVector.X, 0, 0);
                    GetGripForSize(info, ptXM, -Vector3d.XAxis, RfAlignmentMode.RightMiddle, mxAlign, true);

                    var ptYP = new Point3d(0, sizeVector.Y, 0);
                    GetGripForSize(info, ptYP, Vector3d.YAxis, RfAlignmentMode.BottomMiddle, mxAlign, false);
                    var ptYM = new Point3d(0, -sizeVector.Y, 0);
                    GetGripForSize(info, ptYM, -Vector3d.YAxis, RfAlignmentMode.TopMiddle, mxAlign, false);
                }
                else
                {
                    // грипы для оперирования длинами и шагами
                    List<McBaseGrip> gripsInner = new List<McBaseGrip>();
                    gripsInner.AddRange(m_horizontalDistrib.GetGripPoints());
                    gripsInner.AddRange(m_verticalDistrib.GetGripPoints());
                    // Distribution grips closer than one grid step to the origin grip are dropped
                    // so they do not stack on it.
                    gripsInner.RemoveAll(g => g.Position.DistanceTo(gripOrigin.Position) < info.GripGridStep);

                    foreach (McBaseGrip g in gripsInner)
                        info.AppendGrip(g);
                    // Cut-contour grips are added only while cut borders are shown, using the same
                    // aligned frame.
                    if (m_bShowCutBorders)
                    {
                        foreach (CutContoursData cd in m_listCutContours)
                            cd.GetGripPoints(info,mxAlign);
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
