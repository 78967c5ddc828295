/*
 * Creates, re-attaches and fills the mark note that annotates a 2D KM object instance, and
 * supplies the placement helpers these steps need. RebuildMarkNote erases any existing note and
 * builds a position note, a linear mark note or a text-only note depending on MarkNoteType. It
 * stores the new ID in m_MarkNoteID, registers the note as a reactor of the entity and calls
 * SetMarkNoteContent to write position, dimension type or material text into it. ReattachMarkNote
 * moves an existing position note's leader onto the current geometry and falls back to
 * RebuildMarkNote when no geometric parameter can be found. Other helpers pick anchor points
 * inside joint or projection view frames, offset linear notes, shift paired section members by
 * their clearance, and read centre-of-mass offsets from the standard part.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Objects;
using Pelvira.Units;
using Pelvira.Mc3D;
using Pelvira.Projects;
using Pelvira.Services;
using Pelvira.Symbols;

namespace McKM
{
    public partial class KmObjectInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IKmCompoundParametricObject, IKmGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions
    {
        /// <summary>
        /// Re-hooks the leader of an existing position note after the instance changed. It returns
        /// early for 3D instances and when m_MarkNoteID does not resolve to an McNotePosition, so
        /// other note kinds are left untouched here.
        /// </summary>
        private void ReattachMarkNote()
        {
            if (Is3d)
                return;
            McNotePosition objPositionNoteForReattach = m_MarkNoteID.GetObjectOfType<McNotePosition>();

            if (null == objPositionNoteForReattach)
                return;

            // Без этого падает при старте
            if (DbEntity.IsModified)
                DbEntity.Update();
            Matrix3d invMat;
            GetECS(out invMat);

            // Chooses the leader anchor. Profile draw type uses the entity's bounding box centre.
            // Other types use GetPoint4MarkNote between start and end, which is the midpoint for
            // linear notes and a fixed fraction of the segment otherwise.
            Point3d ptForMarkNote = new Point3d();
            if (GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kProfile)
            {
                ptForMarkNote = DbEntity.BoundingBox.Center;
            }
            else
            {
                ptForMarkNote = GetPoint4MarkNote(GetStart(), GetEnd());
            }
            // Joint and projection views override both values: the anchor becomes the centre of
            // the geometry clipped to the view frame, and the scale is taken from the note itself
            // rather than from the current style.
            double dSomeScale = McObjectManager.CurrentStyle.Scale;
            KmViewInstance viewInstance = HostViewInst;
            
            if (viewInstance is KmJointInstance || viewInstance.IsProjectionView)
            {
                Point3d ptForAnnotation_dcs;
                if (GetPoint4NoteInJointOrProj_dcs(out ptForAnnotation_dcs))
                    ptForMarkNote = ptForAnnotation_dcs;
                dSomeScale = objPositionNoteForReattach.DbEntity.Scale;
            }
            // Default free end of the leader is the anchor shifted by 10 scaled units in X and Y;
            // with scale 2 the end lies 20 units right and 20 units up from the anchor.
            Point3d ptEndPosNote = ptForMarkNote + new Vector3d(10.0 * dSomeScale, 10.0 * dSomeScale, 0.0);
            // When the note already has leader segments, the end of the first free segment is kept
            // as the new free end, but only if that segment's companion parameter still points to
            // this object and its point can be computed. This preserves where the user dragged the
            // leader.
            if (objPositionNoteForReattach.Leader.Count > 0)
            {
                List<McBLSegment> lstSegmentsValid = objPositionNoteForReattach.Leader.GetFreeSegments();
                McBLSegment objSegment = null;
                if (lstSegmentsValid.Count > 0)
                    objSegment = lstSegmentsValid[0];
                if (null != objSegment)
                {
                    Point3d ptAttach = Point3d.Origin;
                    McGeomParam objGeomParamPrev = objSegment.Companion;
                    // По сохранённой ссылке нет способа получить - удалён ли объект
                    // Вычисляем точку присоединения объекта выноски к текущему объекту (как конечную точку выноски)
                    if (objGeomParamPrev.ID == this.ID)
                    {
                        if (objGeomParamPrev.CalculatePoint(ref ptAttach))
                            ptEndPosNote = objSegment.End;
                    }
                }

                // Segment 0 is deleted in every case where segments exist, so the new segment
                // added below replaces it rather than adding a second one.
                objPositionNoteForReattach.Leader.DelSegment(0);
            }
            // Finds the geometric parameter at the anchor. If the anchor is not on the entity, it
            // retries at the centre of the orthogonal bounds of the cached before-cut geometry.
            McGeomParam objReferenceNew = DbEntity.GetParamAtPoint(ptForMarkNote);

            if (null == objReferenceNew)
            {
                ptForMarkNote = KmUtil.GetOrthoBounds(GetCachedBeforeCutGeometry_dcs(), false).Center;
                objReferenceNew = DbEntity.GetParamAtPoint(ptForMarkNote);
            }
            // With a usable parameter, the leader is attached associatively at the anchor and its
            // first free segment is given the preserved or default end point. Without one, the
            // whole note is recreated.
            if (null != objReferenceNew && !objReferenceNew.IsNull)
            {
                objPositionNoteForReattach.Leader.AddSegmentToObject(ptForMarkNote, objReferenceNew);
                // Обновить позицию выноски
                List<McBLSegment> lstSegmentsValid = objPositionNoteForReattach.Leader.GetFreeSegments();
                if (lstSegmentsValid.Count > 0)
                    lstSegmentsValid[0].End = ptEndPosNote;
            }
            else // Выноска при изменении перестала быть валидной
            {
                RebuildMarkNote();
            }
        }

        /// <summary>
        /// Delegates the conversion to 2D entirely to m_3dImpl and returns its result.
        /// </summary>
        public bool Make2D()
        {
            return m_3dImpl.Make2D();
        }

        /// <summary>
        /// True for objects with a null ID and for entities with no project node. It is false only
        /// when a project node exists but no KmProject can be resolved from it.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (ID.IsNull)
                    return true;
                McObjNode objNodeMy = DbEntity.ProjectNode;
                if (null != objNodeMy)
                {
                    if (null == KmProject.ProjectFromNode(objNodeMy))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Resolves the owning KM project. If the entity has no project node, it parses m__strID
        /// into an object ID and borrows that object's project node. The result is null when
        /// neither source yields a node.
        /// </summary>
        public KmProject KmProj
        {
            get
            {
                if (null == DbEntity)
                    return null;
                McObjNode prjNode = DbEntity.ProjectNode;

                if (null == prjNode)
                {
                    McObject objTmp = (m__strID == null) ? null : McObjectManager.GetObject(McObjectId.Parse(m__strID));
                    McDbEntity objDbEntityTmp = (objTmp == null) ? null : objTmp.Cast<McDbEntity>();
                    if (objDbEntityTmp != null)
                    {
                        prjNode = objDbEntityTmp.ProjectNode;
                    }
                    if (null == prjNode)
                        return null;
                }
                return KmProject.ProjectFromNode(prjNode.Cast<McPrjNode>());
            }
        }

        /// <summary>
        /// Finds an annotation point inside the host view frame. The instance geometry is clipped
        /// by the frame with McCutter, and the centre of the orthogonal bounds of the inner part is
        /// returned. It returns false when the view has no frame or the cut fails, leaving the
        /// output at the origin.
        /// </summary>
        private bool GetPoint4NoteInJointOrProj_dcs(out Point3d centerPoint_dcs)
        {
            centerPoint_dcs = Point3d.Origin;
            Polyline3d outline = HostViewInst.GetViewFrame_dcs();
            if (null == outline)
                return false;

            EntityGeometry cutterGeometry = null;
            ICollection<EntityGeometry> geometries = null;
            // Front-facing, non-schematic instances use either the exact projection cache or the
            // cutter polyline. These are in entity coordinates, so they are moved into display
            // coordinates by the ECS. The back side and schematic presentations use the before-cut
            // cache, which the name marks as already being in display coordinates.
            if (m_viewSide != McParametricObject.ViewType.Back &&
                m_presentType != KmObject.KmPresentType.kSchematic)
            {
                if (Is2dExactProjection)
                    geometries = GeometryCache;
                else
                {
                    // The cutter polyline is built lazily; an empty point list means it has not
                    // been computed yet.
                    if (m_cutterPoly.Points.Count == 0)
                        UpdateCutterPolyline();
                    cutterGeometry = new EntityGeometry(m_cutterPoly);
                    geometries = new List<EntityGeometry> { cutterGeometry };
                }
                
                Matrix3d ecs;
                GetECS(out ecs);
                foreach (EntityGeometry entityGeometry in geometries)
                    entityGeometry.TransformBy(ecs);
            }
            else
                geometries = GetCachedBeforeCutGeometry_dcs();

            McCutter objCutter = new McCutter();
            if (objCutter.Cut(geometries, outline) != hresult.s_Ok)
                return false;

            BoundBlock bbInside = KmUtil.GetOrthoBounds(new List<EntityGeometry>(objCutter.GetInnerGeometry()), false);
            centerPoint_dcs = bbInside.Center;
            return true;
        }

        /// <summary>
        /// Variant of the frame-clipping search that works only when the host view is a joint
        /// instance. It always clips the cutter polyline, never the exact projection cache.
        /// </summary>
        private bool GetPoint4NoteInJointIns_dcs(out Point3d centerPoint_dcs)
        {
            centerPoint_dcs = Point3d.Origin;
            KmJointInstance objJointInstance = HostViewInst as KmJointInstance;
            if (null == objJointInstance)
                return false;

            // The joint frame is cloned before transforming, so the joint's own frame is not moved
            // into display coordinates.
            Polyline3d copiedFrame = objJointInstance.Frame.Clone() as Polyline3d;
            Matrix3d ecs;
            objJointInstance.GetECS(out ecs);
            copiedFrame = copiedFrame.TransformBy(ecs) as Polyline3d;

            McCutter objCutter = new McCutter();
            EntityGeometry cutterGeometry = null;
            ICollection<EntityGeometry> geometries = null;
            if (m_viewSide != McParametricObject.ViewType.Back &&
                m_presentType != KmObject.KmPresentType.kSchematic)
            {
                if (m_cutterPoly.Points.Count == 0)
                    UpdateCutterPolyline();
                cutterGeometry = new EntityGeometry(m_cutterPoly);
                Matrix3d matEntityECS;
                GetECS(out matEntityECS);
                cutterGeometry.TransformBy(matEntityECS);
                geometries = new List<EntityGeometry> { cutterGeometry };
            }
            else
                geometries = GetCachedBeforeCutGeometry_dcs();

            if (objCutter.Cut(geometries, copiedFrame) != hresult.s_Ok)
                return false;

            BoundBlock bbInside = KmUtil.GetOrthoBounds(new List<EntityGeometry>(objCutter.GetInnerGeometry()), false);
            centerPoint_dcs = bbInside.Center;
            return true;
        }
        /// <summary>
        /// Rebuilds with no source instance and no special mark parameter; -1 marks the parameter
        /// as absent.
        /// </summary>
        public bool RebuildMarkNote()
        {
            return RebuildMarkNote(null, -1);
        }
        public bool RebuildMarkNote(KmObjectInstance objInstOrigin, double rSpecialMarkParam = -1)
        {
           return RebuildMarkNote(objInstOrigin, rSpecialMarkParam, false);
        }
        /// <summary>
        /// Main rebuild. It removes or keeps the current note, then builds a new one of the kind
        /// given by MarkNoteType. The new note is either cloned from objInstOrigin's note and
        /// transformed onto this instance, or created from this instance's start and end points. It
        /// returns false for 3D instances, during initial edit, without a document, when a
        /// position-note origin has no position note, or when adding to the document fails.
        /// </summary>
        public bool RebuildMarkNote(KmObjectInstance objInstOrigin, double rSpecialMarkParam, bool bCopied)
        {
            if (Is3d)
                return false;

            if (m__bInInitialEdit)
                return false;

            // Marks the object as geometrically modified before the note is erased or replaced.
            TryModify((uint)McDbObject.ObjChangesType.Geom);
            KmObject.KmMarkNoteType typeMarkNote = MarkNoteType;
            m__bInRebuildMarkNote = true;
            if (!m_MarkNoteID.IsNull)
            {
                // For a copied instance whose note is already a reactor of this entity, the note
                // is kept. It is only referenced by the host view if missing, and the method
                // returns true without rebuilding.
                if (bCopied && DbEntity.GetReactors().Contains(m_MarkNoteID))
                {
                    KmViewInstance hostViewInst1 = HostViewInst;
                    if (!hostViewInst1.ContainsOtherObj(m_MarkNoteID))
                        hostViewInst1.ReferenceDesignObject(m_MarkNoteID);
                    m__bInRebuildMarkNote = false;
                    return true;
                }
                // Otherwise the old note is always erased first. A failure later in this method
                // therefore leaves the instance with no note and a null m_MarkNoteID.
                McObjectManager.Erase(MarkNoteID);
                m_MarkNoteID = McObjectId.Null;
            }
            m__bInRebuildMarkNote = false;

            // The note type is read before erasing. kNone ends here with the old note removed and
            // nothing created.
            if (typeMarkNote == KmObject.KmMarkNoteType.kNone)
                return true;

            McDocument objDocMC = DbEntity.Document;
            if (null == objDocMC)
                return false;

            double dSomeScale = McObjectManager.CurrentStyle.Scale;

            Point3d ptStart = GetStart();
            Point3d ptEnd = GetEnd();

            KmViewInstance viewInstance = HostViewInst;

            // The special parameter is stored only for line draw type and only when non-negative.
            // The default -1 leaves m_rSpecialMarkParam unchanged.
            if (GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kLine && Util.FGE(rSpecialMarkParam, 0))
                m_rSpecialMarkParam = rSpecialMarkParam;

            McEntity objSymbolPositionNoteMC = null;
            if (MarkNoteType == KmObject.KmMarkNoteType.kPositionNote)
            {
                // For profiles, start and end collapse to the centre of the before-cut geometry,
                // so every anchor computed below falls on that centre.
                if (GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kProfile)
                {
                    ptStart = ptEnd = KmUtil.GetOrthoBounds(GetCachedBeforeCutGeometry_dcs(), false).Center;
                }

                McNotePosition objMarkNotePosition = null;
                // Copy path: the origin's note entity is cloned and transformed by the
                // origin-to-this matrix (with the true flag). If the origin holds no position
                // note, the rebuild fails with false.
                if (null != objInstOrigin)
                {
                    McNotePosition objMarkNotePositionFromOrigin = objInstOrigin.MarkNoteID.GetObject() as McNotePosition;
                    if (null != objMarkNotePositionFromOrigin)
                    {
                        McDbEntity objDbEntTransform = objMarkNotePositionFromOrigin.DbEntity.Clone() as McDbEntity;
                        if (null != objDbEntTransform)
                        {
                          Matrix3d matTransform = KmUtil.GetMatrixFromTo(objInstOrigin, this, true);
                          objDbEntTransform.Transform(matTransform);
                          objMarkNotePosition = objDbEntTransform.Entity as McNotePosition;
                          Point3d ptFreeEndNew = ptStart;
                          if (objMarkNotePosition.Leader.Count > 0)
                          {
                              McBLSegmentList lstSegments = objMarkNotePosition.Leader.Childs;
                              if (lstSegments.Count > 0)
                              {
                                  Matrix3d matFromTo = KmUtil.GetMatrixFromTo(objInstOrigin, this, false);
                                  // When the origin-to-this mapping mirrors, the leader start is
                                  // taken from the origin's note and transformed by that matrix.
                                  // Otherwise it is taken from the already transformed clone.
                                  // Either way, the first segment is then deleted and rebuilt.
                                  if (matFromTo.IsMirroring())
                                  {
                                      McBLSegmentList lstSegments_Origin = objMarkNotePositionFromOrigin.Leader.Childs;
                                      if (lstSegments_Origin.Count > 0)
                                          ptFreeEndNew = lstSegments_Origin[0].Start.TransformBy(matFromTo);
                                  }
                                  else
                                      ptFreeEndNew = lstSegments[0].Start;
                                  objMarkNotePosition.Leader.DelSegment(0);
                              }
                          }
                          // The leader is re-attached only if a parameter is found at the new
                          // point; otherwise the cloned note stays without that segment.
                          McGeomParam refGeomParamNew = DbEntity.GetParamAtPoint(ptFreeEndNew);
                          if (null != refGeomParamNew)
                          {
                              objMarkNotePosition.Leader.AddSegmentToObject(ptFreeEndNew, refGeomParamNew);
                          }
                        }
                    }
                    else
                        return false;
                }
                // Fresh note, used when there is no origin or the clone could not be made.
                if (null == objMarkNotePosition)
                {
                    objMarkNotePosition = new McNotePosition();

                    if (viewInstance is KmJointInstance || viewInstance.IsProjectionView)
                    {
                        Point3d ptForAnnotation_dcs;
                        if (GetPoint4NoteInJointOrProj_dcs(out ptForAnnotation_dcs))
                            ptStart = ptEnd = ptForAnnotation_dcs;
                        // Only joint hosts copy the instance's scale onto the note; projection
                        // views change just the anchor.
                        if (viewInstance is KmJointInstance)
                        {
                            dSomeScale = DbEntity.Scale;
                            objMarkNotePosition.DbEntity.Scale = dSomeScale;
                        }
                    }
                    Point3d ptRef = ptStart;
                    // For line draw type, the anchor is evaluated at rSpecialMarkParam on the
                    // start-to-end segment when that value is non-negative, otherwise
                    // GetPoint4MarkNote is used.
                    if (GetSchematicInstanceDrawType() == KmObject.KmSchematicDrawType.kLine)
                    {
                        if (Util.FGE(rSpecialMarkParam, 0))
                            ptRef = new LineSeg3d(ptStart, ptEnd).EvalPoint(rSpecialMarkParam);
                        else
                            ptRef = GetPoint4MarkNote(ptStart, ptEnd);
                    }
                    // In schematic views with a line draw type and DScale other than 1, the leader
                    // point is moved to start plus the segment divided by DScale. For example,
                    // start (0,0), end (100,0) and DScale 2 give (50,0). The parameter lookup
                    // below still uses the unscaled ptRef.
                    double dScaleInstance = DbEntity.DScale;
                    Point3d ptRefSch = ptRef;
                    if (Util.FNE(dScaleInstance, 1))
                    {
                        KmObject.KmSchematicDrawType eType = GetSchematicInstanceDrawType();
                        if (HostViewInst.IsSchematic && eType == KmObject.KmSchematicDrawType.kLine)
                        {
                            ptRefSch = ptStart + (ptEnd - ptStart) * (1 / dScaleInstance);
                        }
                    }
                    // Text is placed 10 scaled units up and right of the leader point.
                    Point3d ptText = ptRefSch + new Vector3d(10.0 * dSomeScale, 10.0 * dSomeScale, 0.0);
                    objMarkNotePosition.Origin = ptText;
                    McGeomParam objGeomParam = DbEntity.GetParamAtPoint(ptRef);
                    // An associative leader is used when a parameter exists at ptRef; otherwise a
                    // plain segment from the leader point to the text point is drawn.
                    if (null != objGeomParam)
                        objMarkNotePosition.Leader.AddSegmentToObject(ptRefSch, objGeomParam);
                    else
                        objMarkNotePosition.Leader.AddSegment(ptRefSch, ptText);
                    objMarkNotePosition.Arrow = 0;
                }
                // Adding to the document is the last failure point before the note is registered.
                if (!McObjectManager.Add2Document(objMarkNotePosition.DbEntity, objDocMC))
                    return false;
                objSymbolPositionNoteMC = objMarkNotePosition;
            }
            else if (MarkNoteType == KmObject.KmMarkNoteType.kLinearMarkNote)
            {
                // Linear note branch. Cloning from the origin is attempted as for position notes,
                // but a missing origin note falls through to building a fresh one instead of
                // failing.
                McNoteLinearMark objMarkNoteLinearMark = null;
                if (null != objInstOrigin)
                {
                    McNoteLinearMark objMarkNoteLinearMarkFromOrigin = objInstOrigin.MarkNoteID.GetObject() as McNoteLinearMark;
                    if (null != objMarkNoteLinearMarkFromOrigin)
                    {
                        McDbEntity objDbEntTransform = objMarkNoteLinearMarkFromOrigin.DbEntity.Clone() as McDbEntity;
                        if (null != objDbEntTransform)
                        {
                            Matrix3d matTransform = KmUtil.GetMatrixFromTo(objInstOrigin, this, true);
                            objDbEntTransform.Transform(matTransform);
                            objMarkNoteLinearMark = objDbEntTransform.Entity as McNoteLinearMark;
                        }
                    }
                }
                if (null == objMarkNoteLinearMark)
                {
                    // DScale shortens the measured span. Start (0,0), end (100,0) and DScale 4
                    // give end (25,0). Both ends are then shifted by the same side offset from
                    // VecForLinearMarkNote.
                    double dScaleInstance = DbEntity.DScale;
                    if (Util.FNE(dScaleInstance, 1))
                    {
                        ptEnd  = ptStart + (ptEnd - ptStart) * (1 / dScaleInstance);
                    }
                    ptStart += VecForLinearMarkNote();
                    ptEnd += VecForLinearMarkNote();
                    objMarkNoteLinearMark = new McNoteLinearMark();
                    objMarkNoteLinearMark.FirstPnt = ptStart;
                    objMarkNoteLinearMark.SecondPnt = ptEnd;

                    bool blnTextPlaced = false;
                    // In joint and projection views, the text goes to the frame-clipped centre
                    // plus the same side offset. Joint hosts also pass their scale to the note.
                    if (viewInstance is KmJointInstance || viewInstance.IsProjectionView)
                    {
                        Point3d ptForAnnotation_dcs;
                        if (GetPoint4NoteInJointOrProj_dcs(out ptForAnnotation_dcs))
                        {
                            ptForAnnotation_dcs += VecForLinearMarkNote();
                            objMarkNoteLinearMark.PntText = ptForAnnotation_dcs;
                            if (viewInstance is KmJointInstance)
                            {
                                objMarkNoteLinearMark.DbEntity.Scale = DbEntity.Scale;
                            }
                            blnTextPlaced = true;
                        }
                    }

                    // Fallback text position: the special parameter along the shifted segment, or
                    // GetPoint4MarkNote, which gives the midpoint when m_typeMarkNote is linear.
                    if (!blnTextPlaced)
                    {
                        Point3d ptText;
                        if (Util.FGE(rSpecialMarkParam, 0))
                            ptText = new LineSeg3d(ptStart, ptEnd).EvalPoint(rSpecialMarkParam);
                        else
                            ptText = GetPoint4MarkNote(ptStart, ptEnd);
                        objMarkNoteLinearMark.PntText = ptText;
                    }
                }
                // Both ends are linked to geometric parameters found at ptStart and ptEnd. Each
                // link is set only when a parameter exists there, and for cloned notes these are
                // the instance's own unshifted points.
                McGeomParam objGeomParam1 = DbEntity.GetParamAtPoint(ptStart);
                if (null != objGeomParam1)
                    objMarkNoteLinearMark.FirstGeomParam = objGeomParam1;
                McGeomParam objGeomParam2 = DbEntity.GetParamAtPoint(ptEnd);
                if (null != objGeomParam2)
                    objMarkNoteLinearMark.SecondGeomParam = objGeomParam2;
                if (!McObjectManager.Add2Document(objMarkNoteLinearMark.DbEntity, objDocMC))
                    return false;
                objSymbolPositionNoteMC = objMarkNoteLinearMark;
            }
            else if (MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote)
            {
                // Text-only note, parented to this instance. Its base point sits above the
                // bounding box centre by dLenth = (upper size + 2 × lower size) × 100, or by the
                // box height when that is greater. Sizes 3.5 and 2.5 give 850, so a box 1000 high
                // pushes it to 1000.
                KmOnlyTextNote objOnlyTextNote = new KmOnlyTextNote();
                objOnlyTextNote.SetParrentObjectId(ID);
                BoundBlock bbInstance = DbEntity.BoundingBox;
                double dLenth = (objOnlyTextNote.SizeUpperText + objOnlyTextNote.SizeLowerText * 2) * 100;
                if (Util.FGT(bbInstance.SizeByY, dLenth, KmUtil.dTol))
                    dLenth = bbInstance.SizeByY;
                Point3d ptTextNoteBase = bbInstance.Center + Vector3d.YAxis * dLenth;

                objOnlyTextNote.BasePoint = ptTextNoteBase;
                if (!McObjectManager.Add2Document(objOnlyTextNote.DbEntity, objDocMC))
                    return false;
                objSymbolPositionNoteMC = objOnlyTextNote;
            }

            // Registration: the ID is stored, the note becomes a reactor of this entity, its text
            // is filled, and the host view, if any, references it.
            if (null != objSymbolPositionNoteMC)
            {
                m_MarkNoteID = objSymbolPositionNoteMC.ID;
                DbEntity.AddReactor(m_MarkNoteID);

                SetMarkNoteContent();
                KmViewInstance objViewInstance = HostViewInst;
                if (null != objViewInstance)
                    objViewInstance.ReferenceDesignObject(m_MarkNoteID);
            }
            return true;
        }

        /// <summary>
        /// Fills a text-only note: assembly position and material come from the meta object when
        /// one exists. Scale and dimension type are then refreshed, and the mark text is
        /// regenerated only when SysParams is set.
        /// </summary>
        public void SetContent4OnlyTextNote()
        {
            KmOnlyTextNote objOnlyTextNote = m_MarkNoteID.GetObjectOfType<KmOnlyTextNote>();
            if (null == objOnlyTextNote)
                return;

            KmMetaObject objKmMetaObject = MetaObject;
            if (null != objKmMetaObject)
            {
                objOnlyTextNote.ObjPosition = objKmMetaObject.AsmPosition.ToString();
                objOnlyTextNote.Material = objKmMetaObject.PartMaterial;
            }
            objOnlyTextNote.UpdateScale();
            objOnlyTextNote.DimType = DimType;
            if (objOnlyTextNote.SysParams)
                objOnlyTextNote.UpdateMarkText();
        }
        /// <summary>
        /// Writes two text lines into a position or linear note from m_typeMarkContent. kPosition:
        /// position only. kPosAndDimType: position, then dimension type. kDimensionType: dimension
        /// type in the first line. kPosAndMaterial: position, then material. kDimTypeAndMaterial:
        /// dimension type, then material. Lines that stay empty are written as empty strings.
        /// </summary>
        public void SetMarkNoteContent()
        {
            if (m_MarkNoteID.IsNull)
                return;

            if (MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote)
            {
                 SetContent4OnlyTextNote();
                 return;
            }

            if (MarkNoteType != KmObject.KmMarkNoteType.kLinearMarkNote &&
                MarkNoteType != KmObject.KmMarkNoteType.kPositionNote)
                return;

            McEntity objMarkNoteEntity = m_MarkNoteID.GetObjectOfType<McEntity>();
            if (null == objMarkNoteEntity)
                return;

            KmMetaObject objKmMetaObject = MetaObject;
            if (null == objKmMetaObject)
                return;

            bool blnParamPosAndDimInSingleString = m_typeMarkContent == KmObject.KmMarkContentType.kPosAndDimType;

            string paramPos = "";
            string paramDim = "";

            if (m_typeMarkContent == KmObject.KmMarkContentType.kPosition ||
                blnParamPosAndDimInSingleString ||
                m_typeMarkContent == KmObject.KmMarkContentType.kPosAndMaterial)
            {
                // The assembly position is shown when the host group asks for profile position
                // numbers; otherwise the part position is used.
                KmGroup objGroup = HostGroup;
                if (null != objGroup && objGroup.ShowProfilesPosNum)
                    paramPos = objKmMetaObject.AsmPosition.ToString();
                else
                    paramPos = objKmMetaObject.PartPosition;
            }
            if (m_typeMarkContent == KmObject.KmMarkContentType.kDimensionType ||
                blnParamPosAndDimInSingleString ||
                m_typeMarkContent == KmObject.KmMarkContentType.kDimTypeAndMaterial)
            {
                // The dimension type text comes from the dynamic property "prtdt4note". If that
                // property is missing, the corresponding line stays empty.
                McDynamicProperty objDimTypeFormat = _GetProperty("prtdt4note");
                if (null != objDimTypeFormat)
                {
                    if (blnParamPosAndDimInSingleString)
                        paramDim = objDimTypeFormat.GetValue().ToString();
                    else
                        paramPos = objDimTypeFormat.GetValue().ToString();
                }
            }
            if (m_typeMarkContent == KmObject.KmMarkContentType.kDimTypeAndMaterial ||
                m_typeMarkContent == KmObject.KmMarkContentType.kPosAndMaterial)
            {
                paramDim = objKmMetaObject.PartMaterial;
            }
            // The branch here follows the m_typeMarkNote field. Each line is assigned only when
            // its text differs from what the note already shows.
            if (m_typeMarkNote == KmObject.KmMarkNoteType.kPositionNote)
            {
                McNotePosition objMarkNotePosition = objMarkNoteEntity as McNotePosition;
                if (null != objMarkNotePosition)
                {
                    if (objMarkNotePosition.FirstLine != paramPos)
                        objMarkNotePosition.FirstLine = paramPos;
                    if (objMarkNotePosition.SecondLine != paramDim)
                        objMarkNotePosition.SecondLine = paramDim;
                }
            }
            else if (m_typeMarkNote == KmObject.KmMarkNoteType.kLinearMarkNote)
            {
                McNoteLinearMark objMarkLinearLength = objMarkNoteEntity as McNoteLinearMark;
                if (null != objMarkLinearLength)
                {
                    if (objMarkLinearLength.FirstLine != paramPos)
                        objMarkLinearLength.FirstLine = paramPos;
                    if (objMarkLinearLength.SecondLine != paramDim)
                        objMarkLinearLength.SecondLine = paramDim;
                }
            }
        }

        /// <summary>
        /// Offset that moves a linear mark note to one side of the instance. Schematic presentation
        /// returns Vector3d.Identity. Otherwise half of the 2D geometry bounds' Direction2 is
        /// mapped through the ECS, normalised and scaled to half the smaller bound size. For bounds
        /// 200 by 40 this gives an offset 20 long.
        /// </summary>
        public Vector3d VecForLinearMarkNote()
        {
            if (PresentType == KmObject.KmPresentType.kSchematic)
                return Vector3d.Identity;
            KmDrawInstData objDrawInstDataTmp;
            BoundBlock bbInstance = KmUtil.GetOrthoBounds(MakeInstance2DGeometry(m_presentType, m_viewSide,
                                                m_sectionType, false, out objDrawInstDataTmp), false);

            double dHeight = Util.Min(bbInstance.SizeByX, bbInstance.SizeByY);
            Vector3d vecOffset = new Vector3d();

            vecOffset = bbInstance.Direction2 / 2.0;
            Matrix3d invMat;
            GetECS(out invMat);
            vecOffset = vecOffset.TransformBy(invMat);
            bool blnIsMirror = invMat.IsMirroring();
            // Fixes the side: without mirroring the vector is flipped when its Y is negative. With
            // mirroring it is flipped unless Y is strictly positive, so a zero Y flips only in the
            // mirrored case.
            if (Util.FLT(vecOffset.Y, 0) && !blnIsMirror ||
                !Util.FGT(vecOffset.Y, 0) && blnIsMirror)
                vecOffset = vecOffset.Negate();

            vecOffset = vecOffset.GetNormal();
            return vecOffset * (dHeight / 2.0);
        }
        /// <summary>
        /// Midpoint for linear notes; for other note types, the point at the fraction 0.5 ×
        /// (_SQRT_5 − 1) of the way from ptS to ptE.
        /// </summary>
        private Point3d GetPoint4MarkNote(Point3d ptS, Point3d ptE)
        {
           if( m_typeMarkNote == KmObject.KmMarkNoteType.kLinearMarkNote)
           {
               return ptS + (ptE - ptS) / 2.0;
           }
            else
            {
               return ptS + (ptE - ptS) * 0.5 * (_SQRT_5 - 1);
            }
        }

        /// <summary>
        /// Shifts the placement transform of one member (iNumObj 0 or 1) of a paired section by
        /// half the configured clearance. The two members move in opposite directions. Section
        /// types without a clearance kind return tfm unchanged.
        /// </summary>
        private Matrix3d HorizVertClearance(int iNumObj, Matrix3d tfm, McParametricObject.ViewType viewType)
        {
            KmObjectInstance.ClearanceType typeClearance = TypeDisplacement();
            if (typeClearance == ClearanceType.None)
            {
                return tfm;
            }
            Vector3d vecHoriz = Vector3d.XAxis;
            Vector3d vecVert = Vector3d.YAxis;

            // Front and back views move the horizontal clearance along Y and drop the vertical
            // one. Top and bottom views drop the horizontal one.
            if (viewType == McParametricObject.ViewType.Front ||
                viewType == McParametricObject.ViewType.Back)
            {
                vecHoriz = Vector3d.YAxis;
            }

            double hDist = m_horizClearance / 2.0;
            double vDist = m_vertClearance / 2.0;

            if (viewType == McParametricObject.ViewType.Top ||
                viewType == McParametricObject.ViewType.Bottom)
            {
                hDist = 0;
            }

            if (viewType == McParametricObject.ViewType.Front ||
                viewType == McParametricObject.ViewType.Back)
            {
                vDist = 0;
            }


            // Member 1 is negated in all views except Back, where member 0 is negated instead.
            // With a horizontal clearance of 10 and member 1 in a top-independent view, hDist
            // becomes −5.
            if (iNumObj == 1 && viewType != McParametricObject.ViewType.Back ||
                iNumObj == 0 && viewType == McParametricObject.ViewType.Back)
            {
                hDist = -hDist;
                vDist = -vDist;
            }

            // Both distances within tolerance of zero leave the transform as it is.
            if (Util.FLE(Math.Abs(hDist), 0, KmUtil.dTol) && Util.FLE(Math.Abs(vDist), 0, KmUtil.dTol))
                return tfm;

            Matrix3d mda = Matrix3d.Displacement(vecHoriz * hDist);

            // For two solid closed angles seen from the front side, an extra downward shift is
            // added. It is the sum of each part's Y-offset expression for this view plus |hDist| +
            // |vDist|. If no composite section is found, the sum stays 0 and the shift is zero.
            if (SectionType == KmObject.KmCompositeSectionType.k2SolidClosedAngles &&
                viewType != McParametricObject.ViewType.Back && 
                m_stdItem != null)
            {
                McParametricObject secsaport = m_stdItem.StdPart_RO;
                if (secsaport != null)
                {
                    double dYSum = 0;
                    CompositeSection section = null;
                    if (CompositeSection.IsMutiObjectSection(m_sectionType))
                        section = KmMain.GetCompositeSection(m_sectionType, m_stdItem.ElementID);
                    if (section != null)
                    {
                        foreach (SectionStdPart part in section.m_Parts)
                        {
                            StdPartSettings ssettings =
                            part.m_mapViewSettings[viewType];
                            dYSum += part.GetExpressionResult(ssettings.m_sExprOffsetY, secsaport);
                        }
                        dYSum = dYSum + Math.Abs(hDist) + Math.Abs(vDist);
                    }
                    
                    mda = mda.PreMultiplyBy(Matrix3d.Displacement(vecVert * -dYSum));
                }
            }

            tfm = tfm.PreMultiplyBy(mda);

            // The vertical clearance is applied only for the HorizVertical kind; OnlyHorizontal
            // sections get the horizontal shift alone.
            if (typeClearance == ClearanceType.HorizVertical)
            {
                mda = Matrix3d.Displacement(vecVert * vDist);
                tfm = tfm.PreMultiplyBy(mda);
            }
            return tfm;
        }

        /// <summary>
        /// Maps the composite section type to its clearance kind; any type not listed gives None.
        /// </summary>
        private ClearanceType TypeDisplacement()
        {
            KmObjectInstance.ClearanceType eTypeClearance = KmObjectInstance.ClearanceType.None;
            switch (SectionType)
            {
                case KmObject.KmCompositeSectionType.k2SolidClosedAngles:
                case KmObject.KmCompositeSectionType.k2CrossEqualAngles:
                    {
                        eTypeClearance = KmObjectInstance.ClearanceType.HorizVertical;
                        break;
                    }
                case KmObject.KmCompositeSectionType.k2SolidClosedChannels:
                case KmObject.KmCompositeSectionType.k2OpenedChannels:
                case KmObject.KmCompositeSectionType.k2OpenedEqualAngles:
                case KmObject.KmCompositeSectionType.k2OpenedDiffShortAngles:
                case KmObject.KmCompositeSectionType.k2OpenedDiffLongAngles:
                    {
                        eTypeClearance = KmObjectInstance.ClearanceType.OnlyHorizontal;
                        break;
                    }
            }

            return eTypeClearance;
        }
        /// <summary>
        /// Reads CenterMassOffsetX and CenterMassOffsetY from the standard part. Only exact or
        /// simple presentations of single-object sections qualify, and both values must be defined.
        /// On any failure the outputs stay 0 and it returns false. Values are divided by DScale
        /// when it is not 1, so offset 30 with DScale 2 becomes 15.
        /// </summary>
        public bool GetCenterMassParamers(KmObject.KmPresentType presentType,
                                   KmObject.KmCompositeSectionType sectionType,
                              out  double rCenterMassOffsetX, out double rCenterMassOffsetY)
        {
            rCenterMassOffsetX = 0;
            rCenterMassOffsetY = 0;

            if (presentType != KmObject.KmPresentType.kExact && presentType != KmObject.KmPresentType.kSimple)
                return false;

            if (CompositeSection.IsMutiObjectSection(sectionType))
                return false;

            if (null == m_stdItem)
                return false;

            if (m_stdItem.StdPart_RO == null)
                return false;

            ExValue exo1 = m_stdItem.StdPart_RO.Public.GetOrDefault("CenterMassOffsetX");
            if ((null == exo1) || (exo1.IsUndefined ))
                return false;

            ExValue exo2 = m_stdItem.StdPart_RO.Public.GetOrDefault("CenterMassOffsetY");
            if ((null == exo2) || (exo2.IsUndefined))
                return false;    

            rCenterMassOffsetX = exo1.AsNumber;
            rCenterMassOffsetY = exo2.AsNumber;
            double dScaleInstance = DbEntity.DScale;

            if (Util.FNE(dScaleInstance, 1))
            {
                rCenterMassOffsetX = rCenterMassOffsetX / dScaleInstance;
                rCenterMassOffsetY = rCenterMassOffsetY / dScaleInstance;
            }
            return true;
        }
    }
}
