/*
 * Creates, copies and clones the content hosted by a view instance: assembly occurrences whose
 * source is a view, object instances bound to project objects, and whole views rebuilt in another
 * document. The copy handlers receive a copy entity that already exists and wire it into the
 * project tree, the host view, metaobjects and mark notes, then apply a transformation matrix.
 * Before a cross-group copy, the caller can get a displacement matrix from an interactive jig that
 * drags preview geometry to a new point. A dictionary from source ids to destination ids is shared
 * across calls so that source views, objects and metaobjects copied earlier are reused, and a ref
 * flag tells the caller when that dictionary changed. Most methods report failure as false or
 * null, and the cross-group copy methods also throw InvalidOperationException when a project step
 * fails.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Symbols;
using Pelvira.Graphics;

namespace McKM {
    public partial class KmViewInstance : McOverlappedBase, Pelvira.IMcDynamicProperties, IMcStreamSerializable, IAreaObject {
        /// <summary>
        /// Создание нового объекта KmAsmOccInst в виде данного KmViewInstance
        /// </summary>
        /// <param name="hostViewIns"></param>
        /// <returns></returns>
        public KmAsmOccInst CreateAndPlaceAsmOcc(KmViewInstance hostViewIns) {
            // kAOcc is left null on every failure path. The undo point covers both creation and
            // placement, so a failure rolls back everything done after Start.
            KmAsmOccInst kAOcc = null;
            using (McUndoPoint mup = new McUndoPoint()) {
                mup.Start();
                // Empty placement flags are used only for interactive placement, when no host view
                // is given.
                McEntity.PlaceFlags flags = 0;
                // The occurrence is created in the same 2D or 3D mode as this view, which becomes
                // its source.
                kAOcc = new KmAsmOccInst(Is3d);
                //Установка источника сборки
                if (!kAOcc.SetSourceData(ID)) {
                    // If this view cannot be set as the source, the new entity is erased and the
                    // undo point rolled back, so no half-built occurrence remains.
                    kAOcc.DbEntity.Erase();
                    kAOcc = null;
                    mup.Undo();

                    return null;
                }

                // Starts as a failure code, and each branch below overwrites it.
                hresult _result = hresult.e_Fail;  //Err
                // With a host view, the occurrence is placed into that view without an interactive
                // move. Without one, PlaceObject runs the normal placement.
                if (hostViewIns != null) {
                    _result = kAOcc.PlaceObjectWOMove(hostViewIns);
                } else {
                    _result = kAOcc.PlaceObject(flags);
                }

                // Any result other than s_Ok is treated as failure and gets the same erase and
                // undo as a failed source setup.
                if (_result != hresult.s_Ok) {
                    kAOcc.DbEntity.Erase();
                    kAOcc = null;
                    mup.Undo();
                    return null;
                }
                // Stop is reached only on the success path. Each failure path has already called
                // Undo before leaving the using block.
                mup.Stop();
            }
            return kAOcc;
        }

        /// <summary>
        /// Создание нового объекта KmObjectInstance в виде данного KmViewInstance
        /// </summary>
        /// <param name="obj">Родительский объект (объект в паспорте в соответствии с типами GrpType)</param>
        /// <param name="IncludeInCalc">Флаг - включать ли объект в расчет</param>
        /// <returns></returns>
        public KmObjectInstance CreateObjectInstance(KmObject obj, bool IncludeInCalc) {
            // A catch-all wraps the body, so any exception turns into a null result instead of
            // propagating.
            try {

                // Contains returns an index, and any value of zero or more means obj already has
                // an instance in this view, so no second one is made.
                if (KmV.Contains(obj) >= 0)//Объект уже содержится в виде
                    return null;

                // A view that is not attached to a document cannot host a new instance.
                if (DbEntity.DocumentID.IsNull)
                    return null;

                // The object counts as placed only when its project node reports no insertions. An
                // object that is already inserted elsewhere gets an instance marked as unplaced.
                bool IsPlaced = !obj.PrjNode.HasInsertions(false);

                // The raw instance is created and added to the document before it is bound to the
                // project. Column objects ask for the column variant.
                KmObjectInstance kObj = CreateAndAddToDocNewRawObjInst(obj.IsColumn);

                if (kObj == null || kObj.DbEntity.DocumentID.IsNull)
                    return null;

                // Binding to the project object comes before host view setup and level assignment,
                // which work on the bound instance.
                AttachKmObjInstToProject(obj, kObj);

                kObj.IsColumn = obj.IsColumn;

                // IsPlaced is passed both to the host view setup and, further down, to the level
                // assignment.
                kObj.SetHostView(this, IsPlaced);

                // Any failure in level assignment ends the call with null.
                if (!_SetIncludedObjInstLevels(kObj, IsPlaced))
                    return null;

                // IncludeInCalc decides whether the new instance is counted in the specification.
                kObj.SetIncludeInSpecification(IncludeInCalc);

                // Only the unplaced state is written explicitly. For a placed object the flag is
                // left as the earlier setup made it.
                if (!IsPlaced) {
                    kObj.SetIsPlaced(false);
                }

                // The view is redrawn so the new instance becomes visible.
                Redraw(false);
                return kObj;
            } catch {
            }
            return null;
        }

        /// <summary>
        /// Обработчик делания копии одной модели в другую, должен ВЫЗЫВАТЬСЯ после OnCopyObjectInstance 
        /// Копированные Kmи отличаются от исходника, но копирование должно воспроизводить ЛЮБУЮ часть модели
        /// </summary>
        /// <param name="srcObjInst">Копируемый объект</param>
        /// <param name="copyObjInst">Получившееся копия</param>
        /// <param name="copyTfm">Матрица трансформации получившегося объекта в текущую модель из модели источника копии в системе координат model</param>
        /// <param name="iAsNewObject">0-КОПИРОВАТЬ, >0 Новый объект, <0 на основе старого объекта (преобразовать уже имеющегося, без создания нового)</param>
        /// <param name="bBreakAssocs">РАЗОРВАТЬ ассоциативные связи</param>
        /// <returns></returns>
        public bool OnCopyKmGenericObjectInstance(IKmGenericObjInst srcObjInst, IKmGenericObjInst copyObjInst, ref Matrix3d copyTfm, int iAsNewObject, bool bBreakAssocs) {
            // Any exception in the handler is swallowed and reported as false.
            try {
                // Contains returns an index, and only a result above zero stops the copy here.
                if (KmV.Contains(copyObjInst.KmO) > 0)//Объект уже содержится в виде
                    return false;

                if (DbEntity.DocumentID.IsNull)
                    return false;

                // The source metaobject is required because it becomes the fallback metaobject for
                // the copy below.
                IKmGenericMetaObj srcMO = srcObjInst.KmO.MetaObj;
                if (srcMO == null) {
                    return false;
                }

                // If the copy has no project object yet, iAsNewObject decides how to get one. Zero
                // fails, because there is nothing to reference. A positive value duplicates the
                // source object in the source's host group. A negative value reuses the source
                // object itself.
                IKmGenericObj copyKO = copyObjInst.KmO;
                if (copyKO == null) {
                    if (iAsNewObject == 0) //Попытка скопировать ссылку на объект (нет объекта, значит не можем скопировать ссылку)
                        return false;

                    if (iAsNewObject > 0) {
                        copyKO = KmProj.CopyKmGenericObject(srcObjInst.KmO, srcObjInst.HostGroup);
                    } else
                        copyKO = srcObjInst.KmO;

                    if (copyKO == null)
                        return false;
                    // The object just obtained is bound to the copy instance in the project.
                    AttachKmObjInstToProject(copyKO, copyObjInst);
                }

                //копии объекта нет метаобъектов и привязки
                //source has been checked above
                copyObjInst.ChangeView(this);

                // A copy without its own metaobject that sits in a different host group may borrow
                // the source metaobject only if that metaobject already belongs to the copy's
                // group; otherwise the copy fails. In every other null case, the source metaobject
                // is used.
                IKmGenericMetaObj copyMO = copyObjInst.KmO.MetaObj;
                if ((copyMO == null) && (srcObjInst.HostGroup != copyObjInst.HostGroup)) {
                    if (srcMO.HostGroup != copyObjInst.HostGroup) {
                        KmUtil.DbgErrMsg("OnCopyObjectInstance: srcMO.HostGroup != copyObjInst.HostGroup");
                        return false;
                    } else {
                        copyMO = srcMO;
                    }
                }
                if (copyMO == null)
                    copyMO = srcMO;

                // Binding happens after the metaobject is chosen and before the entity is
                // transformed.
                KmGenericObjects.BindKmObjectInstance(copyMO, copyObjInst, false);

                // copyTfm moves the copy entity in model coordinates.
                copyObjInst.GetDbEntity().Transform(copyTfm);

                // For a new object, the project object's start and end points must move together
                // with the instance, because the object was duplicated rather than shared.
                if (iAsNewObject > 0) {
                    //перепривязываем координаты объекта в копии
                    if (srcObjInst.HostViewInst != null) {
                        KmObject srcO = srcObjInst.KmO as KmObject;
                        KmObject copyO = copyKO as KmObject;
                        if (copyO != null && srcO != null) {
                            //в участковой не трансформим например
                            if (srcObjInst.HostViewInst.IsSchematic) {
                                // Schematic source views carry levels instead of positions, so the
                                // source levels are copied unchanged and no transform is applied.
                                copyO.SetEndLevel(srcO.GetEndLevel());
                                copyO.SetStartLevel(srcO.GetStartLevel());
                            } else {
                                // Each endpoint goes from source assembly coordinates to document
                                // coordinates, through copyTfm, and back into the copy view's
                                // assembly coordinates. For example, a start at document (0,0,0)
                                // with a displacement of (1000,0,0) becomes (1000,0,0) before it
                                // is converted back.
                                Point3d start = srcObjInst.HostViewInst.AsmToDoc(srcO.Start_acs);
                                Point3d end = srcObjInst.HostViewInst.AsmToDoc(srcO.End_acs);

                                start = start.TransformBy(copyTfm);
                                end = end.TransformBy(copyTfm);

                                Point3d startAsm = copyObjInst.HostViewInst.DocToAsm(start);
                                Point3d endAsm = copyObjInst.HostViewInst.DocToAsm(end);

                                copyO.Start_acs = startAsm;
                                copyO.End_acs = endAsm;
                            }
                        }
                    }

                    // A new object gets its whole project node updated. Otherwise only the object
                    // data on the node is refreshed.
                    copyObjInst.GetDbEntity().ProjectNode.UpdateNode(copyObjInst.GetDbEntity());
                } else {
                    copyObjInst.GetDbEntity().ProjectNode.UpdateObject(copyObjInst.GetDbEntity());
                }

                // For plain object instances, levels are recomputed against the host group of the
                // source's view.
                if (srcObjInst is KmObjectInstance) {
                    KmObjectInstance oi = srcObjInst as KmObjectInstance;
                    KmObjectInstance ci = copyObjInst as KmObjectInstance;

                    if (!UpdateIncludedObjInstLevels(oi.HostViewInst.HostKmGroup, ci)) {
                        return false;
                    }

                    // When the source has a mark note and its state-dependent note type is kNone,
                    // the copy's note type is also set to kNone.
                    if (!oi.MarkNoteID.IsNull && oi.MarkNoteTypeDependOnStateObj == KmObject.KmMarkNoteType.kNone) {
                        ci.MarkNoteType = KmObject.KmMarkNoteType.kNone;
                    }
                }

                // Type-specific follow-ups come next. A bolted connection copies its own data from
                // the source instance.
                if (copyObjInst is KmBoltedConnectionInstance) {
                    (copyObjInst as KmBoltedConnectionInstance).OnCopyObjectInView(srcObjInst);
                }

                // A pile copy gets a free position number, searched starting from its current
                // number, so that it does not keep the source's number.
                if (copyObjInst is KmPileInst) {
                    (copyObjInst as KmPileInst).SetPositionNum((copyObjInst as KmPileInst).FindFreePosNum((copyObjInst as KmPileInst).PositionNum), false);
                }

                // When source and copy groups differ in project type, the plate mass is reset and
                // then recalculated from the metaplate, if the metaobject is one.
                if (copyObjInst is KmPlateInstance) {
                    KmPlateInstance srcp = srcObjInst as KmPlateInstance;
                    KmPlateInstance cp = copyObjInst as KmPlateInstance;

                    if(srcp.HostGroup.ProjType != cp.HostGroup.ProjType) {
                        cp.ResetMass();

                        (copyMO as KmMetaPlate)?.UpdateMass(cp);
                    }
                }

                // A mark note carried over with the copy is repointed to the copy entity as its
                // parent.
                if (!copyObjInst.MarkNoteID.IsNull) {
                    KmOnlyTextNote note = copyObjInst.MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
                    if (note != null) {
                        note.SetParrentObjectId(copyObjInst.GetDbEntity().ID);
                    }
                }

                // In a joint view, a new object (positive iAsNewObject) is marked placed but left
                // out of the specification. A plain or converted copy stays in the specification
                // and is marked unplaced.
                if (this is KmJointInstance) {
                    copyObjInst.SetIncludeInSpecification(iAsNewObject <= 0);
                    (copyObjInst as KmObjectInstance)?.SetIsPlaced(iAsNewObject > 0);
                } else {
                    // In other views the specification flag always follows the source. Placement
                    // follows the source for a plain copy; otherwise it is set only for new
                    // objects.
                    if (iAsNewObject == 0) {
                        copyObjInst.SetIncludeInSpecification(srcObjInst.IncludeInSpecification);
                        (copyObjInst as KmObjectInstance)?.SetIsPlaced((srcObjInst as KmObjectInstance).IsPlaced);
                    } else {
                        copyObjInst.SetIncludeInSpecification(srcObjInst.IncludeInSpecification);
                        (copyObjInst as KmObjectInstance)?.SetIsPlaced(iAsNewObject > 0);
                    }
                }
                // Breaking associations applies to object instances only. Other instance types
                // keep theirs.
                if (bBreakAssocs && copyObjInst is KmObjectInstance) {
                    (copyObjInst as KmObjectInstance).RemoveAllAssocs();
                }
                return true;

            } catch {
            }
            return false;
        }

        /// <summary>
        /// Обработчик копируемой сборки
        /// ВЫЗЫВАТЬ ПОСЛЕ транслирования в диллоге выбора точки копирования/перемещения
        /// </summary>
        /// <param name="srcAsmOccInst">Сборка-источник копирования</param>
        /// <param name="copyAsmOccInst">Сборка-копия</param>
        /// <param name="copyTfm">Матрица трансфомации получившейся копии в текущую модель из модели-источника копии, в мировой (model)</param>
        /// <returns></returns>
        public bool OnCopyAsmOccInstance(KmAsmOccInst srcAsmOccInst, KmAsmOccInst copyAsmOccInst, ref Matrix3d copyTfm) {
            // Exceptions anywhere in the handler are swallowed and reported as false.
            try {
                // Contains returns an index, and only a result above zero rejects the copy.
                if (KmV.Contains(copyAsmOccInst) > 0)
                    return false;

                if (DbEntity.DocumentID.IsNull)
                    return false;
                // The objects included by the source occurrence must be available in this view's
                // document.
                if (!srcAsmOccInst.CheckDocForInclObjs(DbEntity.DocumentID)) {
                    return false;
                }
                // sId is the source view of the original occurrence, and the copy will reference
                // the same view.
                McObjectId sId = srcAsmOccInst.SrcViewId;
                // Validation compares the source group with the original occurrence's host group,
                // not with this view's group.
                if (!KmAsmOccInst.ValidateSrcAndDstGroups(srcAsmOccInst.SrcGroup, srcAsmOccInst.HostGroup)) {
                    KmUtil.DbgErrMsg("Failed validation check KmAsmOccInst From copy to another group");
                    return false;
                }

                // Any source data already on the copy is cleared before SetSourceData. Either way
                // the copy ends up referencing sId.
                if (copyAsmOccInst.SrcViewId.IsNull) {
                    if (!copyAsmOccInst.SetSourceData(sId))
                        return false;
                } else {
                    copyAsmOccInst.ClearSourseData();
                    if (!copyAsmOccInst.SetSourceData(sId))
                        return false;
                }
                // Выбор точки, относительно которой нужно позиционировать
                copyAsmOccInst.ObjForOriginPointID = srcAsmOccInst.ObjForOriginPointID;
                // The copy's mark note ids are cleared and refreshed, and the entity is updated
                // before it is inserted into the project.
                copyAsmOccInst.ClearAndUpdObjdMarkNoteIds();
                copyAsmOccInst.DbEntity.Update();

                KmGroup grp = srcAsmOccInst.HostGroup;
                if (grp == null)
                    return false;

                // The copy is registered through a new insertion node in the original occurrence's
                // host group. Failure to create the node or attach the entity returns false.
                McInsertionNode insNode = grp.PrjNode.CreateInsertion();

                if (insNode == null)
                    return false;
                if (!insNode.SetObject(copyAsmOccInst.DbEntity))
                    return false;

                // Reactors are added for every object id of the source occurrence.
                copyAsmOccInst.AddReactorsToObject(srcAsmOccInst.ObjsSrcIds);

                // The copy's source group node is listed under the host group's "asms" subgroup,
                // which is created if missing.
                var grpAsms = grp.PrjNode.GetOrCreateGroup("asms");
                if (grpAsms != null) {
                    grpAsms.Items.Add(copyAsmOccInst.SrcGroup.PrjNode);
                }

                // If the copy still shares the source's mark note id, that id is cleared so the
                // two occurrences do not share one note.
                if (srcAsmOccInst.IsMarkNote && srcAsmOccInst.MarkNoteID == copyAsmOccInst.MarkNoteID) {
                    copyAsmOccInst.MarkNoteID = McObjectId.Null;
                }

                insNode.Name = "kmAsmOcc";

                // The copy is hosted in this view before the transform is applied.
                copyAsmOccInst.SetHostView(this);

                copyAsmOccInst.DbEntity.Transform(copyTfm);
                // The specification flag is taken from the source occurrence.
                copyAsmOccInst.SetIncludeInSpecification(srcAsmOccInst.IncludeInSpecification);

                return true;
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Клонирование вида 
        /// !!! используется в бОльшей части для переноса между документами с новым соответствующим типом проекта
        /// </summary>
        /// <param name="AlsoPlaceIt">Places the it.</param>
        /// <returns></returns>
        public KmViewInstance CloneWithReflectedContent(bool AlsoPlaceIt, McDocument DocTo) {
            // A view that is not attached to a document cannot be cloned.
            if (DbEntity.DocumentID.IsNull) {
                return null;
            }
            if (DocTo == null) {
                // With no target document given, the active sheet is used.
                DocTo = Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet(); ;
            }

            // The clone reuses this view's group, view type and plane, and its project type is
            // resolved by context.
            KmViewInstance kViewInst = KmProj.CreateView(HostKmGroup, ViewType, ViewPlane_acs, DocTo, KmProject.PrjType.ByContext);
            if (null == kViewInst)
                return null;

            // The associative plane definition and the placement are applied only when the target
            // document is the active sheet.
            bool active = (DocTo.ID == Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet().ID);

            if (active && HasAssocPos) {
                McGeomParam planeDefAcs, planeDefWcs;
                GetViewPlaneDefinition(out planeDefAcs, out planeDefWcs);
                kViewInst.SetViewPlaneDefinition(planeDefAcs, planeDefWcs);
            }

            // Every object in this view gets an instance in the clone, excluded from the
            // specification. Objects already present are skipped by CreateObjectInstance, which
            // returns null for them.
            foreach (KmObject kObj in KmV.GetKmObjects()) {
                kViewInst.CreateObjectInstance(kObj, false);
            }

            // Both operands are plain booleans, so the non-short-circuit & gives the same result
            // as &&.
            if (AlsoPlaceIt & active) {
                kViewInst.PlaceObject();
            }

            return kViewInst;
        }

        /// <summary>
        /// Генерация матрицы трансформации, нужной для корректного размещения Point3d.Origin при копировании
        /// </summary>
        /// <param name="otherIds">Объекты в состав которых входит объект копируемый объект, и которые тоже необходимо перенести</param>
        /// <returns></returns>
        public bool _copyJointToAnotherGrp_getDispTfm(List<McObjectId> otherIds, out Matrix3d tfmPlacementDisp) {
            // The identity matrix is the result on every failure path.
            tfmPlacementDisp = Matrix3d.Identity;
            McTransientGraphics TG = new McTransientGraphics();

            try {
                Point3d dispP0 = Point3d.Origin;
                // The preview is built from this view's exploded geometry plus the geometry of
                // every contained object and of otherIds.
                List<EntityGeometry> graphics = DbEntity.Explode();

                if (graphics == null) {
                    return false;
                }
                List<McObjectId> containedObjIds = GetAllContainedObjIds();

                if (otherIds != null)
                    containedObjIds.AddRange(otherIds);
                foreach (McObjectId id in containedObjIds) {
                    McDbEntity entity = id.GetObjectOfType<McDbEntity>();
                    if (entity != null) {
                        List<EntityGeometry> tmp = entity.Explode();
                        if (tmp != null)
                            graphics.AddRange(tmp);
                    }
                }

                // dispP0 is the base point of the orthogonal bounds of all preview geometry. It is
                // the anchor that follows the cursor.
                dispP0 = KmUtil.GetOrthoBounds(graphics, false).BasePoint;

                Point3d ptPlacement = dispP0;
                InputJig jig = new InputJig() { For3d = true };
                // The view itself is excluded from the jig, so only the moving preview is shown.
                jig.ExcludeObject(ID); // Что не показывалось старое изображение перемещаемого объекта
                int iGraphics = 0;
                // On each mouse move the anchor and all preview geometry shift by the cursor
                // delta, then the transient set is replaced. For example, anchor (0,0,0) and
                // cursor (5,2,0) give a shift of (5,2,0); a next cursor at (6,2,0) adds (1,0,0).
                jig.MouseMove = (object _em, InputEventArgs args) => {
                    Matrix3d tfmDisp = Matrix3d.Displacement(args.Point - ptPlacement);
                    ptPlacement = ptPlacement.TransformBy(tfmDisp);

                    foreach (EntityGeometry graphic in graphics) {
                        graphic.TransformBy(tfmDisp);
                    }

                    TG.Hide(iGraphics);
                    iGraphics = TG.Show(graphics);
                };

                // After the prompt, the transient graphics are hidden whether the user picked a
                // point or cancelled.
                InputResult ir = jig.GetPoint(Resources.Strings.PlaceOriginObjForJoint);
                TG.HideAll();

                if (ir.Result == InputResult.ResultCode.Cancel) {
                    return false;
                }

                // The result is the total shift from the original anchor to the last point tracked
                // by MouseMove. For example, anchor (0,0,0) ending at (6,2,0) gives a displacement
                // of (6,2,0).
                tfmPlacementDisp = Matrix3d.Displacement(ptPlacement - dispP0);

                return true;
            } catch {
                // On an exception the preview is removed and false is returned.
                TG.HideAll();
            }

            return false;
        }

        /// <summary>
        /// Генерация матрицы трансформации, нужной для корректного размещения объекта при копировании
        /// </summary>
        /// <returns></returns>
        public bool _copyToAnotherGrp_getDispTfm(out Matrix3d tfmPlacementDisp, List<McObjectId> objsIds = null, bool bShowObjsInBound = false) {
            // The identity matrix is the result on every failure path.
            tfmPlacementDisp = Matrix3d.Identity;
            // A non-empty objsIds switches the preview to just those objects, anchored at their
            // merged bounding boxes.
            bool bObjsIdsHaveValue = objsIds != null && objsIds.Count > 0;

            try {

                List<EntityGeometry> graphics;
                Point3d dispP0 = Point3d.Origin;
                if (!bObjsIdsHaveValue) {
                    // Without explicit ids, the preview is this view's geometry plus all contained
                    // objects.
                    graphics = DbEntity.Explode();
                    if (graphics == null) {
                        return false;
                    }
                    List<McObjectId> containedObjIds = GetAllContainedObjIds();
                    // bShowObjsInBound also adds parametric objects and geometry that lie inside
                    // the view bounds.
                    if (bShowObjsInBound) {
                        List<McObjectId> inBoundObjIds = GetAllObjsInBoundView(new Type[] { typeof(McParametricObject), typeof(DbGeometry) });
                        if (inBoundObjIds != null)
                            containedObjIds.AddRange(inBoundObjIds);
                    }
                    foreach (McObjectId id in containedObjIds) {
                        McDbEntity entity = id.GetObjectOfType<McDbEntity>();
                        if (entity != null) {
                            List<EntityGeometry> tmp = entity.Explode();
                            if (tmp != null)
                                graphics.AddRange(tmp);
                        }
                    }
                    // The anchor is the base point of the orthogonal bounds of the combined
                    // geometry.
                    dispP0 = KmUtil.GetOrthoBounds(graphics, false).BasePoint;
                } else {
                    graphics = new List<EntityGeometry>();
                    List<BoundBlock> bboxes = new List<BoundBlock>();

                    foreach (McObjectId id in objsIds) {
                        McDbEntity entity = id.GetObjectOfType<McDbEntity>();
                        if (entity != null) {
                            bboxes.Add(entity.BoundingBox);
                            graphics.AddRange(entity.Explode());
                        }
                    }
                    // Here the anchor is the base point of the merged bounding boxes of the listed
                    // objects.
                    dispP0 = BoundBlock.Merge(bboxes.ToArray(), true).BasePoint;
                }

                Point3d ptPlacement = dispP0;
                InputJig jig = new InputJig() { For3d = true };
                jig.ExcludeObject(ID); // Что не показывалось старое изображение перемещаемого объекта
                McTransientGraphics TG = new McTransientGraphics();
                int iGraphics = 0;
                // Same drag rule as in the joint variant: the anchor and the preview both follow
                // the cursor delta.
                jig.MouseMove = (object _em, InputEventArgs args) => {
                    Matrix3d tfmDisp = Matrix3d.Displacement(args.Point - ptPlacement);
                    ptPlacement = ptPlacement.TransformBy(tfmDisp);

                    foreach (EntityGeometry graphic in graphics) {
                        graphic.TransformBy(tfmDisp);
                    }

                    TG.Hide(iGraphics);
                    iGraphics = TG.Show(graphics);
                };

                string message;
                // The prompt differs between placing a set of objects and positioning the view.
                if (bObjsIdsHaveValue) {
                    message = "Разместите объекты на чертеже";
                } else {
                    message = Resources.Strings.SpecViewPosition;
                }
                InputResult ir = jig.GetPoint(message);
                TG.HideAll();

                if (ir.Result == InputResult.ResultCode.Cancel) {
                    return false;
                }

                // The displacement runs from the original anchor to the last tracked point.
                tfmPlacementDisp = Matrix3d.Displacement(ptPlacement - dispP0);

                return true;
            } catch {

            }
            return false;
        }

        /// <summary>
        /// Копирование, предполагает, что KmAsmOccInst in this view is created on the SRC group
        /// но src не обязательно связан с this
        /// </summary>
        /// <param name="viewInstCopy">Вид, в который производится перемещение</param>
        /// <param name="kmAsmOccInstFrom">AsmOccInst-источник</param>
        /// <param name="kmAsmOccInstTo">AsmOccInst-Результат</param>
        /// <param name="ids_src2dest">Список всех копируемых объектов, для отслеживания тех, которые уже копировались и не требуют копирования для сохранения ассоциативных связей</param>
        /// <param name="bTryToReuseMetaobject">Попытка не делать полных копий объектов, если они уже были скопированы (есть в ids_src2dest как копированные)</param>
        /// <returns></returns>
        public bool _copyToAnotherGrp_copyAsmOccInst(KmViewInstance viewInstCopy, KmAsmOccInst kmAsmOccInstFrom, KmAsmOccInst kmAsmOccInstTo, Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject, ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged, AsmOccCopiedAssist asmOccCA = null) {
            // The target view must be attached to a document.
            if (viewInstCopy.DbEntity.DocumentID.IsNull)//Vid не подключен к виду, чертежу или документу
                return false;

            KmProject prjTo = viewInstCopy.KmProj;    //Проект, в который происходит вставка

            // diffPrj and diffGrp decide whether the source view can be referenced as-is or must
            // be copied into the target.
            bool diffPrj = (this.KmProj != prjTo);
            bool diffGrp = (kmAsmOccInstFrom.HostGroup != viewInstCopy.HostKmGroup);

            //1. Получили ид/ копию на вставку
            McObjectId id_dest = McObjectId.Null;

            // A helper tracking copied source views is created per occurrence when the caller does
            // not supply one.
            if (asmOccCA == null) {
                asmOccCA = new AsmOccCopiedAssist(kmAsmOccInstFrom);
            }

            bool bSrcCopiedNow = false;
            McObjectId idSrcViewFrom = kmAsmOccInstFrom.SrcViewId;

            // A cached destination view is reused only if it still resolves to a view that has a
            // host group. A stale entry is removed, and the change is flagged for the caller.
            if (ids_src2dest.TryGetValue(idSrcViewFrom, out id_dest)) {
                KmViewInstance vi = id_dest.GetObjectOfType<KmViewInstance>();
                if (vi == null || vi.HostKmGroup == null) {
                    //Лишние элементы вне групп появились, такая же проблема была в копировании объектов
                    ids_src2dest.Remove(idSrcViewFrom);
                    id_dest = McObjectId.Null;
                    bTransfInfoChanged = true;
                } else {
                    asmOccCA.TryAddSrcCopiedViewTo(idSrcViewFrom, id_dest);
                }
            }


            // Destination lookup order: a cached id, then the helper's ready id, then, within the
            // same project, the occurrence's own source view.
            if (id_dest.IsNull && asmOccCA.IsReadyToCopy)
                id_dest = asmOccCA.SrcViewIdTo;
            else if (!diffPrj) {
                id_dest = kmAsmOccInstFrom.SrcViewId;
            }

            // The source view is copied only when no destination is known and the project or group
            // differs. Locked views in the source group and all its subgroups are unlocked for the
            // copy and relocked afterwards, on failure as well as on success.
            if (id_dest.IsNull && (diffPrj || diffGrp)) {
                // Необходимо создать копию source view
                KmGroup srcGrp = kmAsmOccInstFrom.SrcGroup;
                KmGroup dstGrp = viewInstCopy.HostKmGroup;
                var locked = new List<KmViewInstance>();

                var allGrps = srcGrp.GetSubGroups();
                allGrps.Add(srcGrp);
                foreach (var grp in allGrps) {

                    foreach (var vI in grp.GetViewsInstances(true, true, true)) {
                        if (vI.IsLocked) {
                            locked.Add(vI);
                            vI.IsLocked = false;
                        }
                    }
                }

                // The copy uses the identity matrix and the KM project type as corrected for the
                // target project, and writes the new view id into id_dest.
                if (srcGrp.CopySrcGroupAsmOccToAnotherProject(dstGrp, prjTo.CorrectProjType(KmProject.PrjType.KM), kmAsmOccInstFrom.SrcViewId, Matrix3d.Identity, ref id_dest) == null) {
                    foreach (var vI in locked) {
                        vI.IsLocked = true;
                    }
                    return false;
                }

                bSrcCopiedNow = true;

                foreach (var vI in locked) {
                    vI.IsLocked = true;
                }

            }

            // A copy within the same project needs the occurrence's included objects to be
            // available in the target document.
            if (!diffPrj && !kmAsmOccInstFrom.CheckDocForInclObjs(viewInstCopy.DbEntity.DocumentID)) {
                McContext.ShowNotification(Resources.Strings.CannotCopyWithoutSrcView);
                return false;
            }


            // The source group is validated against the target view's group, and the user is
            // notified when the assembly cannot be pasted there.
            if (!KmAsmOccInst.ValidateSrcAndDstGroups(kmAsmOccInstFrom.SrcGroup, viewInstCopy.HostKmGroup)) {
                KmUtil.DbgErrMsg("Failed validation check KmAsmOccInst From copy to another group");
                McContext.ShowNotification($"{string.Format(Resources.Strings.CannotCopyPasteTheAssembly, viewInstCopy.HostKmGroup.Name)}");
                return false;
            }

            //2. Источник сборки
            kmAsmOccInstTo.ClearSourseData();
            // The copy is pointed at the resolved destination view after its old source data is
            // cleared.
            if (!kmAsmOccInstTo.SetSourceData(id_dest)) {
                return false;
            }

            //3. К текущей группе
            //Группа, в подгруппы которой происходит вставка
            if (viewInstCopy.HostKmGroup == null || viewInstCopy.HostKmGroup.PrjNode == null) {
                return false;
            }

            var _doc = viewInstCopy.DbEntity.DocumentID.GetObject() as McDocument;

            string insName = "kmAsmOcc";
            // The copy is inserted under the target group in the target document. If attaching
            // fails, the node is erased and an exception thrown.
            McInsertionNode prInstance = viewInstCopy.HostKmGroup.PrjNode.CreateInsertion(_doc, insName);

            if (!prInstance.SetObject(kmAsmOccInstTo.DbEntity)) {
                prInstance.Erase(true);
                KmUtil.DbgErrMsg("Failed to attach the copied KmAsmOccInst to the project");
                throw new InvalidOperationException();
            }
            // Выбор точки, относительно которой нужно позиционировать
            if (diffPrj || diffGrp) {
                // For cross-project or cross-group copies, the origin object is mapped by
                // position. For example, if the source's origin object is third in its id list,
                // the copy takes the third id of its own list, provided that index exists.
                kmAsmOccInstTo.DbEntity.Update();
                var objId = kmAsmOccInstFrom.ObjsSrcIds.ToList().IndexOf(kmAsmOccInstFrom.ObjForOriginPointID);
                if (objId >= 0 && kmAsmOccInstTo.ObjsSrcIds.Count > objId) {
                    kmAsmOccInstTo.ObjForOriginPointID = kmAsmOccInstTo.ObjsSrcIds.ElementAt(objId);
                }
            } else {
                // Otherwise the source view is shared, so the same origin object id applies.
                kmAsmOccInstTo.ObjForOriginPointID = kmAsmOccInstFrom.ObjForOriginPointID;
            }

            // The "asms" subgroup gets the original source group node when project and group
            // match, and the copy's new source group node otherwise.
            var grpAsms = viewInstCopy.HostKmGroup.PrjNode.GetOrCreateGroup("asms");
            if (grpAsms != null) {
                if (!diffPrj && !diffGrp) {
                    grpAsms.Items.Add(kmAsmOccInstFrom.SrcGroup.PrjNode);
                } else {
                    grpAsms.Items.Add(kmAsmOccInstTo.SrcGroup.PrjNode);
                }
            }

            // The placement displacement is applied and the entity updated before the copy is
            // hosted in the target view.
            kmAsmOccInstTo.DbEntity.Transform(tfmPlacementDisp);
            kmAsmOccInstTo.DbEntity.Update();

            kmAsmOccInstTo.SetHostView(viewInstCopy);
            kmAsmOccInstTo.SetIncludeInSpecification(kmAsmOccInstFrom.IncludeInSpecification);

            // Only a source view copied during this call is recorded. Any earlier entry for that
            // key was either reused, which skips the copy, or removed above, so Add finds no
            // duplicate.
            if (bSrcCopiedNow) {
                ids_src2dest.Add(idSrcViewFrom, id_dest);
                bTransfInfoChanged = true;
            }
            // If the source has no occurrence mark note, notes are rebuilt for all objects;
            // otherwise only the occurrence note is rebuilt.
            kmAsmOccInstTo.ClearAndUpdObjdMarkNoteIds();
            if (kmAsmOccInstFrom.MarkNoteID.IsNull) {
                kmAsmOccInstTo.RebuildMarkNoteToAllObjs(null, kmAsmOccInstFrom);
            } else {
                kmAsmOccInstTo.RebuildMarkNoteOnlyAsmOcc(kmAsmOccInstFrom);
            }
            return true;
        }

        /// <summary>
        /// Копирование, предполагает, что KmObjInst in this view is created on the SRC group
        /// и в view копии source object ПОЛНОСТЬЮ копируется в соответствии с типом решетки источника
        /// Выполняет попытку копирования объекта, в его точный тип KmGenericObjInst 
        /// </summary>
        /// <param name="viewInstCopy">Вид, в который производится операция копирования</param>
        /// <param name="kmObjInstFrom">KmGenericObjInst-источник</param>
        /// <param name="kmObjInstTo">KmGenericObjInst-Результат</param>
        /// <param name="ids_src2dest">Список всех копируемых объектов, для отслеживания тех, которые уже копировались и не требуют копирования для сохранения ассоциативных связей</param>
        /// <param name="bTryToReuseMetaobject">Попытка не делать полных копий объектов, если они уже были скопированы (есть в ids_src2dest как копированные)</param>
        /// <returns></returns>
        public bool _copyToAnotherGrp_copyKmGenericObjInst(KmViewInstance viewInstCopy, IKmGenericObjInst kmObjInstFrom, IKmGenericObjInst kmObjInstTo, Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject, ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged) {

            // The source object, its metaobject and their project node ids are the keys looked up
            // in ids_src2dest.
            IKmGenericObj srcKO = kmObjInstFrom.KmO;
            IKmGenericObj kmObjInstTo_KmGenericObj = null;

            McObjectId idSrcO = srcKO.PrjNode.ID;
            McObjectId idDstO = McObjectId.Null;

            IKmGenericMetaObj srcKMO = srcKO.MetaObj;
            IKmGenericMetaObj kmObjInstTo_KmGenericMetaObj = null;

            McObjectId idSrcKMO = new McObjectId(srcKMO.NodeID);
            McObjectId idDstKMO = McObjectId.Null;

            KmProject prjTo = viewInstCopy.KmProj;    //Проект, в который происходит вставка
            // The source node name is used to look up an object that was copied before in the
            // target project.
            string srcKONameOrMask = srcKO.PrjNode.Name; //Маску МО не сохраняем до лучших времен
                                                         //1. Имеется ли копируемый объект
            bool bSrcKOIsAlreadyCopied = false;

            // A previously copied object is reused only if its destination id resolves to a
            // project node in the target project. Otherwise the stale entry is removed and the
            // change flagged.
            if (ids_src2dest.TryGetValue(idSrcO, out idDstO)) {
                McBasePrjNode tmpPNode = prjTo.Project.GetNode(idDstO.ToGuid());
                if (tmpPNode == null || tmpPNode != null && !(tmpPNode is McPrjNode)) {
                    ids_src2dest.Remove(idSrcO);
                    bTransfInfoChanged = true;
                } else {
                    bSrcKOIsAlreadyCopied = true;
                    kmObjInstTo_KmGenericObj = KmProject.GetKmGenericObject(srcKONameOrMask, tmpPNode as McPrjNode);
                }
            }

            //2. Имеется ли метаобъект копируемого объекта
            if (ids_src2dest.TryGetValue(idSrcKMO, out idDstKMO)) {
                // The metaobject lookup follows the same rule and is resolved by the destination
                // node's name.
                McBasePrjNode tmpPNode = prjTo.Project.GetNode(idDstKMO.ToGuid());
                if (tmpPNode == null || tmpPNode != null && !(tmpPNode is McPrjNode)) {
                    ids_src2dest.Remove(idSrcKMO);
                    bTransfInfoChanged = true;
                } else {
                    kmObjInstTo_KmGenericMetaObj = KmProject.GetKmGenericMetaObject((tmpPNode as McPrjNode).Name, tmpPNode as McPrjNode);
                }
            }

            bool bMOWasCreatedImmediately = false;
            // A missing metaobject is copied into the target group; that copy can itself consult
            // and extend the map. Failure throws. A freshly copied KmMetaObject has its
            // length-source instance id cleared.
            if (kmObjInstTo_KmGenericMetaObj == null) {
                kmObjInstTo_KmGenericMetaObj = KmGenericObjects.CopyKmGenericMetaObject(viewInstCopy.HostKmGroup, srcKMO, false, ids_src2dest, bTryToReuseMetaobject, ref bTransfInfoChanged);
                if (kmObjInstTo_KmGenericMetaObj == null) {
                    KmUtil.DbgErrMsg("Failed to copy the GenericMetaObject entity in the project");
                    throw new InvalidOperationException();
                }
                bMOWasCreatedImmediately = true;
                idDstKMO = kmObjInstTo_KmGenericMetaObj.PrjNode.ID;
                if (kmObjInstTo_KmGenericMetaObj is KmMetaObject) {
                    (kmObjInstTo_KmGenericMetaObj as KmMetaObject)?.SetIdObjInstGetLengthFrom(McObjectId.Null);
                }
            }

            bool bObjectWasCreatedImmediately = false;

            // A missing object is copied into the target group and bound to the chosen metaobject.
            // Failure throws.
            if (kmObjInstTo_KmGenericObj == null) {
                kmObjInstTo_KmGenericObj = prjTo.CopyKmGenericObject(srcKO, viewInstCopy.HostKmGroup);
                if (kmObjInstTo_KmGenericObj == null) {
                    KmUtil.DbgErrMsg("Failed to copy the root GenericObject entity in the project");
                    throw new InvalidOperationException();
                }
                KmGenericObjects.BindKmObject(kmObjInstTo_KmGenericMetaObj, kmObjInstTo_KmGenericObj, false);
                bObjectWasCreatedImmediately = true;
                idDstO = kmObjInstTo_KmGenericObj.PrjNode.ID;
            }

            // The copy instance is attached to the resolved object in the target view's project.
            var mcObjInst = viewInstCopy.AttachKmObjInstToProject(kmObjInstTo_KmGenericObj, kmObjInstTo);
            if (mcObjInst == null) {
                KmUtil.DbgErrMsg("Failed to attach the copied KmPileInst to the project");
                throw new InvalidOperationException();
            }

            // rule goes to OnCopyKmGenericObjectInstance as iAsNewObject. It is -1, meaning the
            // existing object is used, when the destination object id equals the source id, and 0
            // for a plain copy otherwise.
            int rule = 0;
            if (idSrcO == idDstO) {
                rule = -1;
            }

            if (!viewInstCopy.OnCopyKmGenericObjectInstance(kmObjInstFrom, kmObjInstTo, ref tfmPlacementDisp, rule, false)) {
                KmUtil.DbgErrMsg("Failed to process the copy of the GenericObjectInstance in the view");
                throw new InvalidOperationException();
            }
            // The specification flag follows the source. The instance is marked placed only when
            // its object was not taken from an earlier copy.
            kmObjInstTo.SetIncludeInSpecification(kmObjInstFrom.IncludeInSpecification);
            kmObjInstTo.SetIsPlaced(!bSrcKOIsAlreadyCopied);

            // Only a newly created metaobject is written to the map here, and the caller is told
            // the map changed.
            if (bMOWasCreatedImmediately)//т.е. МО создано с нуля
            {
                ids_src2dest[idSrcKMO] = idDstKMO;
                bTransfInfoChanged = true;
            }
            // 3d
            if (kmObjInstTo_KmGenericMetaObj.Project != srcKMO.Project) {
                kmObjInstTo_KmGenericMetaObj.TryModifyAllObjs();
                KmGenericObjects.CheckObjTypeIdInDstProject(srcKMO, kmObjInstTo_KmGenericMetaObj);
            }
            return true;
        }
    }
}
