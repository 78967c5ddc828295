/*
 * Shows an occurrence of an assembly: the objects contained in a source view are redrawn inside a
 * host view, shifted so that one chosen origin object lands at this entity's placement, and
 * position or linear mark notes can be attached to the whole occurrence or to each source object.
 * Reactors on the source view, source objects and notes flag work through TryModify and the
 * m_bNeed* fields, and OnUpdate later carries it out. OnDraw records which graphics markers belong
 * to which source object, so picking, editing and note parameters can be mapped back. State is
 * saved both as key-value pairs and as a versioned stream with separate 2D and 3D layouts.
 */
using Pelvira;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Projects;
using Pelvira.Text;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.Services;
using Pelvira.Runtime;

namespace McKM
{
    /// <summary>
    /// The attribute registers the entity type under a fixed type id with a localized class name
    /// taken from resources; the class combines overlay drawing, dynamic properties, stream
    /// serialization, 3D queries and a solid body, and also answers the generic object interface so
    /// other code can treat an occurrence like a placed object.
    /// </summary>
    [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0FF1}", "KmAsmOcc", "McKM.Resources.Strings.resources/AsmOccClsName")]
    public class KmAsmOccInst : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, I3dQueryable, IKmObjectWithSolidBody, IKmGenericObjInst
    {
        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image of its own (0).</summary>
        public int _3D_ImageID { get { return 0; } }

        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image.</summary>
        public void _Set3dImage(int id, Pelvira.Graphics.McCxImage image) { }

        /// <summary>
        /// Cached include-in-specification state: 1 means include, -1 exclude.
        /// _IncludeInSpecInternal returns it while there is no project node and refreshes it from
        /// the insertion node's "asmInSpec" property; placement passes m__iIncludeInSpec &gt; 0 to
        /// SetIncludeInSpecification so the cached choice is written to the new insertion node.
        /// </summary>
        public int m__iIncludeInSpec = 1;
        /// <summary>
        /// Chooses which property a mark note's text refers to: SrcAsmName uses "grptypename" of
        /// this entity, SrcAsmMark uses "prtpos" of this entity, and SrcObjDesignation uses the
        /// source object's own mark property. The numeric values are written to every storage
        /// format as integers, so they must not be renumbered.
        /// </summary>
        public enum AsmMarkContentType
        {
            SrcAsmName = 0,
            SrcObjDesignation = 1,
            SrcAsmMark = 2,
        }

        /// <summary>
        /// AsmOccMark keeps one position note for the whole occurrence in m_MarkNoteID; AllObjMarks
        /// keeps one note per source object in m_objMarkNoteIDs. Only one of the two sets is used
        /// at a time, and the value is persisted as an integer.
        /// </summary>
        public enum AsmMarkNoteType
        {
            AllObjMarks = 0,
            AsmOccMark = 1,
        }
        /// <summary>
        /// Ties a source object id to the range of graphics markers under which OnDraw drew it.
        /// GetSrcObjectByPoint and GetOriginObjByPoint look a picked marker up in these ranges to
        /// find the source object; OnDraw draws each object as one geometry, so first and last are
        /// always equal there.
        /// </summary>
        private class Id_n_Int //Saving last values of variable "gsm_marker"
        {
            public McObjectId ObjID = McObjectId.Null;
            /// <summary>
            /// -1 marks an entry without markers; lookups skip entries whose first marker is
            /// negative.
            /// </summary>
            public int Firstgsm = -1;
            public int Lastgsm = -1;
            public Id_n_Int(McObjectId id, int firstGsm, int lastGsm)
            {
                ObjID = id;
                Firstgsm = firstGsm;
                Lastgsm = lastGsm;
            }
        }

        /// <summary>
        /// Per-source-object record of the attached note: the note id, the leader start and end
        /// points in world coordinates, and a parameter/index pair that OnGetParamAtPoint stores
        /// and OnGetPointAtParam later matches to find which source object a note is attached to.
        /// </summary>
        private class ObjMarkNoteIDs
        {
            private McObjectId m_objID;
            /// <summary>
            /// -1.0 means no curve parameter is stored; OnGetParamAtPoint treats a negative Param
            /// as "attached by start or end point" and then compares the stored points instead.
            /// </summary>
            private double m_param;

            public double Param
            {
                get { return m_param; }
                set { m_param = value; }
            }

            /// <summary>
            /// Starts as the next value of m_index_seed when the record is created, and
            /// OnGetParamAtPoint may overwrite it with the list position or the index of an
            /// exploded geometry; together with ObjID it decides equality.
            /// </summary>
            public long Index { get; set; }

            public McObjectId ObjID
            {
                get { return m_objID; }
            }

            public McObjectId MarkNoteID { get; set; }

            public Point3d StartPntMarkNote { get; set; }

            public Point3d EndPntMarkNote { get; set; }

            /// <summary>
            /// A new record has no note, both points at the origin and Index and Param at -1; an
            /// EndPntMarkNote still at the origin is later read as "no linear note end stored".
            /// </summary>
            public ObjMarkNoteIDs(McObjectId objID)
            {
                m_objID = objID;
                MarkNoteID = McObjectId.Null;
                StartPntMarkNote = Point3d.Origin;
                EndPntMarkNote = Point3d.Origin;
                Index = -1;
                m_param = -1.0;
            }

            /// <summary>
            /// Clears everything but the object id, so the record stays in m_objMarkNoteIDs ready
            /// for a new note.
            /// </summary>
            public void Reset()
            {
                MarkNoteID = McObjectId.Null;
                StartPntMarkNote = Point3d.Origin;
                EndPntMarkNote = Point3d.Origin;
                Index = -1;
                m_param = -1.0;
            }

            /// <summary>
            /// Hashes only the object id's guid; records that are equal also share ObjID, so equal
            /// records always get the same hash code as hash containers require.
            /// </summary>
            public override int GetHashCode()
            {
                return ((Guid)m_objID).GetHashCode();
            }

            /// <summary>
            /// Used by List.Remove in RemoveObjdMarkNoteIDs; two records match only when both ObjID
            /// and Index agree, so records for the same object with different indices are distinct.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as ObjMarkNoteIDs;
                if (other == null)
                    return false;
                if (ObjID.Equals(other.ObjID) && Index == other.Index)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Grip id that GetGripPoints drops from RfBarInstance sources. The same value is put into
        /// McGeomParam.GSMarker by OnGetParamAtPoint to tag parameters computed on the exploded
        /// geometry list, and OnGetPointAtParam recognizes them by GSMarker &gt;= this value.
        /// </summary>
        public const int c_idRfBarGripDistrib = 1000;
        /// <summary>
        /// Grips carrying this id are never copied from any source object into the occurrence's
        /// grip set.
        /// </summary>
        public const int c_idForExcludingGrip = 5000;

        /// <summary>
        /// Set by reactors and placement; OnUpdate calls UpdateIncludedObjectsAndReactors while it
        /// is true, and that method clears it first.
        /// </summary>
        bool m_bNeedUpdatesIds;
        /// <summary>
        /// Together with m_idObjsForRebuildNote, asks OnUpdate to rebuild the per-object notes of
        /// the listed source objects; RebuildMarkNoteToAllObjs clears it.
        /// </summary>
        bool m_bNeedRebuildNote;

        /// <summary>
        /// View instance the occurrence is placed in. While it is null, HostViewInst tries to
        /// recover it from the project tree and caches the result here.
        /// </summary>
        McObjectId m_IdHostView = McObjectId.Null;
        /// <summary>
        /// Candidate host view picked by OnPlace_Point while the user moves the cursor;
        /// HostViewInst returns it instead of m_IdHostView while m__bInHostViewSelMode is true, and
        /// PlaceObject copies it into m_IdHostView when placement ends.
        /// </summary>
        McObjectId m__IdTempHostView = McObjectId.Null;
        /// <summary>
        /// Source view whose contained objects are shown; SetSourceData sets it at most once while
        /// the old view still exists, and erasing that view erases this occurrence.
        /// </summary>
        McObjectId m_viewSrcID;
        McObjectId m_tempObjId = McObjectId.Null;

        /// <summary>
        /// The handle to the copied object(s) in the source view
        /// </summary>
        HashSet<McObjectId> m_objIds = new HashSet<McObjectId>();
        /// <summary>
        /// Guids of the source objects, refilled from m_objIds by UpdateIncludedObjectsAndReactors
        /// and before every stream write; GetBound pairs them by position with the ids to replace
        /// ids that have become null.
        /// </summary>
        List<Guid> m_objGuids = new List<Guid>();
        /// <summary>
        /// Source objects whose notes OnUpdate must rebuild; null means nothing is pending.
        /// AddObjdMarkNoteIDs stores the caller's set itself here, not a copy.
        /// </summary>
        HashSet<McObjectId> m_idObjsForRebuildNote;

        /// <summary>
        /// Geometry of every source object, built on the first mouse move of origin-object
        /// selection and dropped afterwards, so the nearest-object search does not explode objects
        /// on every move.
        /// </summary>
        Dictionary<McObjectId, List<EntityGeometry>> m_IdsGeomsForObjOnPt;

        /// <summary>
        /// The object which will strike a point
        /// </summary>
        McObjectId m_objIDForOriginPoint = McObjectId.Null;
        /// <summary>
        /// Guid of the origin object, used by GetOriginPtObjTfmWORotation when the id itself is
        /// null.
        /// </summary>
        Guid m_objGuidForOriginPoint = System.Guid.Empty;

        /// <summary>
        /// 1 when the source view was 3D and -1 when it was 2D as set by SetSourceViewId; 0 after
        /// key-value deserialization without the "is3D" key.
        /// </summary>
        int m_i3d;

        /// <summary>
        /// Whether marks are shown at all (the "asmMarkNote" property); m_markNoteType then decides
        /// between one note and one note per object.
        /// </summary>
        bool m_isObjMarkNote;
        AsmMarkContentType m_markContentType;
        /// <summary>
        /// One record per source object, added and removed together with the entries of m_objIds in
        /// UpdateIncludedObjectsAndReactors.
        /// </summary>
        List<ObjMarkNoteIDs> m_objMarkNoteIDs = new List<ObjMarkNoteIDs>();

        /// <summary>
        /// Cached 2D bounds; set to null whenever objects or their geometry change so GetBound
        /// recomputes them.
        /// </summary>
        BoundBlock m_boundBlock;

        #region Grouping_and_Count
        /// <summary>
        /// Project-node guid of the source view's group. SrcGroup falls back to it when the source
        /// view is gone, and SetHostView validates groups only while it is not Empty.
        /// </summary>
        Guid m_IdSrcGroup = System.Guid.Empty; //External group ID
        #endregion

        /// <summary>
        /// Rebuilt by every OnDraw with one slot per id in m_objIds; objects that are not drawn
        /// leave null slots at the end, which every writer stores as a null id with markers -1.
        /// </summary>
        private Id_n_Int[] m_arrObjIdToLastGsm; //For each instance in m_objId write the first and last values of variable gsm_marker
        /// <summary>
        /// Substitute geometry per source object; OnDraw uses it instead of a live reference only
        /// while this entity has no id, and clears the whole map after every draw.
        /// </summary>
        public Dictionary<McObjectId, EntityGeometry> m_geomsIDsForEditObjs = new Dictionary<McObjectId, EntityGeometry>();
        /// <summary>
        /// Entities that BuildSolidBody uses instead of the database objects with the same id; the
        /// map is cleared in BuildSolidBody's finally block, so each entry serves one build.
        /// </summary>
        public Dictionary<McObjectId, McDbEntity> m_gripEditingObjects = new Dictionary<McObjectId, McDbEntity>();

        /// <summary>
        /// Placement without mirroring; OnTransform composes into it until the first mirroring
        /// transform, and GetECS combines it with m_mirrorTfm.
        /// </summary>
        protected Matrix3d m_tfm;

        /// <summary>
        /// Next Index for new note records; after reading it is one more than the largest loaded
        /// index, e.g. loaded indices 0, 3 and 1 give 4.
        /// </summary>
        long m_index_seed;

        AsmMarkNoteType m_markNoteType = AsmMarkNoteType.AsmOccMark;
        /// <summary>
        /// The single position note of the whole occurrence, used in AsmOccMark mode.
        /// </summary>
        McObjectId m_MarkNoteID = McObjectId.Null;
        /// <summary>
        /// Identity until a mirroring transform arrives; from then on OnTransform composes every
        /// later transform here, and write_v3_2D raises the stream major version to 3 while it
        /// mirrors.
        /// </summary>
        Matrix3d m_mirrorTfm = Matrix3d.Identity;

        /// <summary>
        /// Counter raised after every property write that does not throw; exposed as the hidden
        /// "_asmOccSyncProp" property and can be set back through it.
        /// </summary>
        private int m__iPropSyncVal;
        /// <summary>
        /// Helper that owns the 3D state: the Is3d flag, the solid body, the 3D extension,
        /// dependencies and the 3D part of the stream.
        /// </summary>
        private Km3dCommonImpl m_3dImpl;
        /// <summary>
        /// Set by TryModify(uint) for 3D geometry changes; OnUpdate rebuilds the solid body while
        /// it is true and then clears it.
        /// </summary>
        private bool m_bGeomChanged;

        #region -- Programming inteface
        /// <summary>
        ///  Default construction
        /// </summary>
        public KmAsmOccInst()
            : this(CreateObjectFlags.None, OverlayModeEnum.Overlapped)
        {
            // The chained constructor has already run onCreate with the same arguments, so this
            // call creates a second Km3dCommonImpl and m_3dImpl keeps the one made here.
            onCreate(CreateObjectFlags.None, false);
        }

        /// <summary>
        ///  Создание нового объекта с заданными параметрами
        /// </summary>
        /// <param name="flags"> Флаги создания объекта. </param>
        public KmAsmOccInst(CreateObjectFlags flags)
            : this(flags, OverlayModeEnum.Overlapped)
        {
            onCreate(flags, false);
        }

        /// <summary>
        ///  Создание нового объекта с заданными параметрами
        /// </summary>
        /// <param name="flags"> Флаги создания объекта. </param>
        /// <param name="mode"> Тип оверлэпинга </param>
        public KmAsmOccInst(CreateObjectFlags flags, OverlayModeEnum mode) : base(mode)
        {
            onCreate(flags, false);
        }

        /// <summary>
        /// The only constructor that passes b3d on to the 3D helper; all the others create it with
        /// false.
        /// </summary>
        public KmAsmOccInst(bool b3d) : base(OverlayModeEnum.Overlapped)
        {
            onCreate(CreateObjectFlags.None, b3d);
        }

        /// <summary>
        /// Sets the draw order and overlay option and creates the 3D helper; it must run before
        /// anything reads Is3d or m_3dImpl, which every member below does.
        /// </summary>
        void onCreate(CreateObjectFlags flags, bool b3d)
        {
            ZOrder = 7100.0;

            OverlayOptions = OverlayOptionsEnum.OverlayUpdateGeometryOnClone;

            m_3dImpl = new Km3dCommonImpl(this);
            m_3dImpl.OnCreate(b3d);
        }
        #endregion -- Programming inteface

        #region -- Technology of work for Multicad Engine
        /// <summary>
        /// Receives notifications from every object this entity put a reactor on: the source view,
        /// the source objects and the mark notes. Changes only flag work through TryModify and the
        /// m_bNeed* fields; erasures may erase this occurrence, switch marking off, or reset a
        /// single note record.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            if (!Erased)
            {
                if (m_viewSrcID == ent.ID)
                {
                    // The source view's change bit 256 schedules a refresh of the contained-object
                    // list on the next OnUpdate; the return skips every branch below.
                    if ((ent.ChangesMask & 256u) != 0)
                    {
                        TryModify(true);
                        m_bNeedUpdatesIds = true;
                        return;
                    }
                    else if ((ent.ChangesMask & 2048u) != 0 && m_isObjMarkNote)
                    {
                        if (m_markContentType == AsmMarkContentType.SrcAsmName)
                        {
                            TryModify(false);
                        }
                    }
                }
                else if (m_objIds.Contains(ent.ID))
                {
                    // Change bit 256 on a source object while marks are shown queues that object's
                    // note rebuild; the pending set is created on first use and extended
                    // afterwards.
                    if ((ent.ChangesMask & 256u) != 0 && m_isObjMarkNote)
                    {
                        TryModify(false);
                        m_bNeedRebuildNote = true;
                        if (m_idObjsForRebuildNote == null)
                            m_idObjsForRebuildNote = new HashSet<McObjectId> { ent.ID };
                        else
                            m_idObjsForRebuildNote.Add(ent.ID);
                    }
                    // Geometry or position changes of a source object invalidate the cached bounds
                    // and mark the geometry changed so the occurrence is redrawn.
                    if ((ent.ChangesMask & (uint)McDbObject.ObjChangesType.Geom) != 0
                        || (ent.ChangesMask & (uint)McDbObject.ObjChangesType.Position) != 0)
                    {
                        TryModify(true);
                        m_boundBlock = null;
                        return;
                    }
                }
            }
            else
            {
                // Without its source view the occurrence has nothing to show, so it erases itself.
                if (m_viewSrcID == ent.ID)
                {
                    DbEntity.Erase();
                    return;
                }

                // When the user erases the whole-occurrence note, marking is switched off, which
                // also clears every per-object note through SetMarkNote.
                if (m_MarkNoteID == ent.ID)
                {
                    SetMarkNote(false);
                    return;
                }

                // During undo, erasing a source object only schedules a refresh of the object
                // list; the emptiness check and note cleanup below run only outside undo.
                if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo) != 0)
                {
                    if (m_objIds.Contains(ent.ID))
                    {
                        TryModify();
                        m_bNeedUpdatesIds = true;
                    }
                }
                else
                {
                    if (m_objIds.Contains(ent.ID))
                    {
                        // Counts what the source view still contains, leaving out bars whose
                        // parent distribution is also contained, and erases this occurrence when
                        // nothing is left; m_objIds itself is not changed here.
                        KmViewInstance viewInstSrc = m_viewSrcID.GetObjectOfType<KmViewInstance>();
                        if (viewInstSrc != null && viewInstSrc.KmV != null)
                        {
                            List<McObjectId> currIds = viewInstSrc.KmV.GetContainedInstancesIds(null);
                            RemoveBarInstWithDistribInAsmOcc(currIds);

                            if (currIds.Count < 1)
                            {
                                DbEntity.Erase();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Any other erased object is taken to be a per-object note: its record is
                        // reset, and bEraseMarkNote stays true only if no record still holds a
                        // note, in which case, with no whole note either, marking is switched off.
                        bool bEraseMarkNote = true;
                        foreach (var objMarkId in m_objMarkNoteIDs)
                        {
                            if (objMarkId.MarkNoteID == ent.ID)
                            {
                                objMarkId.Reset();
                            }
                            if (bEraseMarkNote)
                            {
                                if (!objMarkId.MarkNoteID.IsNull)
                                    bEraseMarkNote = false;
                            }
                        }
                        if (bEraseMarkNote && m_MarkNoteID.IsNull)
                        {
                            SetMarkNote(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws every source object by reference in this entity's local frame: the object's own
        /// ECS places it, then the origin offset moves the origin object's base point to (0,0,0).
        /// For example, with the origin object at (100,50,0) an object at (120,50,0) is drawn at
        /// (20,0,0). Markers are numbered from 0 in drawing order and recorded per object, and a
        /// contour per object is collected for the overlay.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            dc.Clear();
            Contours.Clear();

            // One marker per drawn object, so the n-th drawn object gets marker n-1.
            int gsm = 0;
            //Index represents the number of graphical contexts added to GB

            m_arrObjIdToLastGsm = new Id_n_Int[m_objIds.Count];

            Matrix3d offset = GetOriginPtObjTfmWORotation();

            int idxFirstAndLast = 0;

            List<Polyline3d> tmpGlobalContour = new List<Polyline3d>();
            foreach (var id in m_objIds)
            {
                // In 3D only sources that are generic objects in 3D with a non-empty geometry
                // cache are drawn; the others are skipped and leave their marker slot null.
                if (Is3d)
                {
                    var dstAsmBarInst = id.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                    if (dstAsmBarInst == null || !dstAsmBarInst.Is3d || dstAsmBarInst.GetDbEntity().Entity.GeometryCache.Count < 1)
                        continue;

                    dc.AddGraphicsToExtStorage = true;
                }

                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                {
                    EntityGeometry autoGeom;
                    McObjectId tmpIdCutDbObjSrcObj = this.ID;
                    // While this entity has no id, a substitute geometry from
                    // m_geomsIDsForEditObjs is drawn when one exists; otherwise a live reference
                    // to the source object with its ECS is used.
                    if (tmpIdCutDbObjSrcObj.IsNull && m_geomsIDsForEditObjs.Keys.Contains(id))
                    {
                        autoGeom = m_geomsIDsForEditObjs[id];
                    }
                    else
                    {
                        Matrix3d ecs = ent.GetEcsTransform();
                        autoGeom = new EntityGeometry(new ObjGeomRef(id, ecs));
                    }

                    autoGeom.TransformBy(offset);
                    dc.DrawGeometry(autoGeom, gsm);
                    // With three drawn objects the entries become (A,0,0), (B,1,1) and (C,2,2).
                    m_arrObjIdToLastGsm[idxFirstAndLast] = new Id_n_Int(id, gsm, gsm); //Initially gsm_first == gsm_last
                    ++gsm;
                    ++idxFirstAndLast;

                    // Custom entities contribute their own contours mapped through their ECS and
                    // then the origin offset; any other entity contributes its bounding box as a
                    // closed four-point polygon.
                    var custEnt = id.GetObjectOfType<McOverlappedBase>();
                    if (custEnt != null)
                    {
                        foreach (var currcontour in custEnt.Contours)
                        {
                            Matrix3d ecs = ent.GetEcsTransform();
                            Polyline3d copycontour = currcontour.TransformBy(ecs) as Polyline3d;
                            copycontour = copycontour.TransformBy(offset) as Polyline3d;
                            tmpGlobalContour.Add(copycontour);
                        }
                    }
                    else
                    {
                        // The polygon runs base, base+Direction1, base+Direction1+Direction2,
                        // base+Direction2, so a box with base (0,0,0), directions (4,0,0) and
                        // (0,2,0) yields a 4 by 2 rectangle.
                        var bounds = ent.BoundingBox;
                        Polyline3d newext = new Polyline3d();
                        newext.Vertices.AddVertex(bounds.BasePoint);
                        newext.Vertices.AddVertex(bounds.BasePoint + bounds.Direction1);
                        newext.Vertices.AddVertex(bounds.BasePoint + bounds.Direction1 + bounds.Direction2);
                        newext.Vertices.AddVertex(bounds.BasePoint + bounds.Direction2);
                        newext.SetClosed(true);

                        tmpGlobalContour.Add(newext.TransformBy(offset) as Polyline3d);
                    }
                }
            }
            // Substitute geometries serve a single draw only.
            m_geomsIDsForEditObjs.Clear();
            this.Contours.AddRange(tmpGlobalContour);
        }

        /// <summary>
        /// Always reports a geometry change and returns true, so callers' "if (!TryModify())"
        /// checks never take the failure branch.
        /// </summary>
        public bool TryModify()
        {
            TryModify(true);
            return true;
        }

        /// <summary>
        /// Maps the flag to the changes mask passed to TryModify(uint): the Geom bit when true, 0
        /// when false; it too always returns true.
        /// </summary>
        public bool TryModify(bool bGeomChanged)
        {
            if (bGeomChanged)
                TryModify((uint)McDbObject.ObjChangesType.Geom);
            else
                TryModify(0u);

            return true;
        }

        /// <summary>
        /// Ignored while the project cannot be reached. Once a mirroring transform has arrived, it
        /// and every later transform are composed into m_mirrorTfm, so m_tfm keeps only the
        /// transforms from before the first mirror; e.g. move, mirror, move puts the first move in
        /// m_tfm and the mirror and second move in m_mirrorTfm. The applied transform is then
        /// passed to KmMain.ReportNewTfmForCopiedObject.
        /// </summary>
        public override void OnTransform(Matrix3d tfm_arg)
        {
            if (!IsProjectOk)
                return;

            Matrix3d tfm = tfm_arg;
            if (tfm.IsMirroring() || !m_mirrorTfm.IsIdentity())
            {
                TryModify(false);
                m_mirrorTfm = m_mirrorTfm.PreMultiplyBy(tfm);
            }
            else
            {
                TryModify(false);
                m_tfm = m_tfm.PreMultiplyBy(tfm);
            }

            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }

        /// <summary>
        /// To control the coordinate system
        /// </summary>
        /// <param name="tfm"></param>
        /// <returns></returns>
        public override bool GetECS(out Matrix3d tfm)
        {
            // The entity's coordinate system is m_tfm combined with m_mirrorTfm.
            tfm = m_tfm.PreMultiplyBy(m_mirrorTfm);

            // In 2D with a drawing scale other than 1 the result is also scaled by 1/DScale about
            // its own origin point; DScale 2 gives a factor 0.5 about the placement point.
            if (!Is3d && Util.FNE(DbEntity.DScale, 1.0))
            {
                Point3d pt = Point3d.Origin;
                Vector3d vecX = Vector3d.XAxis;
                Vector3d vecY = Vector3d.YAxis;
                Vector3d vecZ = Vector3d.ZAxis;
                tfm.GetCoordinateSystem(ref pt, ref vecX, ref vecY, ref vecZ);

                Matrix3d tfmScaling = Matrix3d.Scaling(1.0 / DbEntity.DScale, pt);
                tfm = tfm.PreMultiplyBy(tfmScaling);
            }

            return true;
        }

        /// <summary>
        /// Carries out the work the reactors and setters only flagged: captures the string id,
        /// redraws the host view, refreshes the object list, rebuilds queued notes and, in 3D after
        /// a geometry change, rebuilds the solid body. The id refresh runs before the note rebuild
        /// because it may add or remove the note records that the rebuild walks.
        /// </summary>
        public override hresult OnUpdate()
        {
            // m__strID keeps the id as text so the object can still be matched after copy or cut,
            // where it is handed to KmMain and the project checks.
            if (!ID.IsNull && m__strID == null)
                m__strID = ID.ToString();

            if (!ID.IsNull)
            {
                KmViewInstance viewInstDst = HostViewInst;
                if (viewInstDst != null)
                    viewInstDst.Redraw(false);
            }

            if (m_bNeedUpdatesIds)
                UpdateIncludedObjectsAndReactors();
            if (m_bNeedRebuildNote)
            {
                RebuildMarkNoteToAllObjs(m_idObjsForRebuildNote, null);
                m_idObjsForRebuildNote = null;
            }

            // The solid body is rebuilt only in 3D and only after TryModify reported a geometry
            // change; the flag is cleared either way.
            if (Is3d && m_bGeomChanged)
            {
                var body = GetSolidBody();
                if (body != null)
                {
                    BuildSolidBody(body);
                }
            }
            m_bGeomChanged = false;
            m_3dImpl.Extension3d?.OnUpdate();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Builds the grip set from the source objects: each source's grips become move grips
        /// acting on that source through AsmOccGripAssist, with a display matrix of origin offset
        /// followed by this ECS. Bar distribution grips, excluded grips and grips on the
        /// occurrence's base point are dropped, and finally one cyan move grip for the whole
        /// occurrence is added at the base point.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            Matrix3d ecs;
            GetECS(out ecs);
            Point3d pnt_wcs = Point3d.Origin.TransformBy(ecs);

            List<McBaseGrip> tmpNewGrips = new List<McBaseGrip>();

            // info.Grips serves as scratch space for one source object at a time and is cleared
            // after each; the kept grips are collected in tmpNewGrips and appended after the loop.
            foreach (McCustomBase customBase in GetOriginObjs())
            {
                customBase.GetGripPoints(info);

                foreach (McBaseGrip grip in info.Grips)
                {
                    if (customBase is RfBarInstance && grip.Id == c_idRfBarGripDistrib)
                        continue;
                    if (grip.Id == c_idForExcludingGrip)
                        continue;
                    Matrix3d dispMatrix = GetOriginPtObjTfmWORotation().PreMultiplyBy(ecs);
                    AsmOccGripAssist newGrip =
                        AsmOccGripAssist.CreateGripMove(grip,
                        customBase.DbEntity.ID,
                        dispMatrix) as AsmOccGripAssist;

                    // A source grip lying on the base point within KmUtil.Tol is dropped, so the
                    // whole-occurrence move grip added below is the only grip there.
                    if (!pnt_wcs.IsEqualTo(newGrip.Position, KmUtil.Tol))
                        tmpNewGrips.Add(newGrip);
                }
                info.Grips.Clear();
            }

            foreach (McBaseGrip grip in tmpNewGrips)
            {
                info.AppendGrip(grip);
            }

            info.AppendGrip(
                 new McSmartGrip<KmAsmOccInst>(
                     pnt_wcs,
                     McBaseGrip.GripAppearance.Standard,
                     0.0,  // Угол поворота маркера
                     Resources.Strings.PileMoving, // текст-подсказка маркера
                     System.Drawing.Color.Cyan,
                     (obj, grip, offset_wcs) =>
                     {
                         // Dragging the base grip moves the whole entity by the drag offset in
                         // world coordinates and updates it; TryModify(false) always succeeds, so
                         // the move always happens.
                         if (obj.TryModify(false))
                         {
                             grip.AlignCamera = true;
                             Matrix3d DispMatrix = Matrix3d.Displacement(offset_wcs);
                             obj.DbEntity.Transform(DispMatrix);
                             obj.DbEntity.Update();
                         }
                     }));

            return true;
        }

        /// <summary>
        /// Rebuild always marks the geometry changed; Regenerate does so only in 3D and otherwise
        /// falls through to the base handler; Duplicated refreshes m__strID with the new copy's id.
        /// </summary>
        public override hresult OnEvent(Events ev, object param)
        {
            switch (ev)
            {
                case Events.Rebuild:
                    {
                        TryModify(true);
                        return hresult.s_Ok;
                    }
                case Events.Regenerate:
                    {
                        if (!Is3d)
                            break;

                        TryModify(true);
                        return hresult.s_Ok;
                    }
                case Events.Duplicated:
                    {
                        m__strID = ID.ToString();
                        return hresult.s_Ok;
                    }
                default: break;
            }

            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Handles transfer after copy, cut or paste. When the current project and the project of
        /// the object named by m__strID differ, the object is registered for erasure and the
        /// transfer aborted. While opening a file for a sheet that is not active nothing happens
        /// here. Otherwise the copy is either detached from the project tree and registered as a
        /// copy with an identity transform, or kept, redrawn and registered as cut; m__strID then
        /// takes the new id.
        /// </summary>
        public override hresult OnEventEx(EventsEx evEx, object param1, object param2)
        {
            if (evEx == EventsEx.Transfered)
            {
                if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                {
                    KmMain.RegObjectToEnsureErasing(ID);
                    return hresult.e_Abort;
                }

                if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Open && McDocumentsManager.GetActiveSheet() != DbEntity.Document)
                { }
                else
                {
                    Dictionary<McObjectId, McObjectId> newSrcIdsByOldSrcIds = (Dictionary<McObjectId, McObjectId>)param1;

                    // The copy is detached when it has no project node, or when it has no stored
                    // host view and the resolved host view is missing or lives in another
                    // document; HostViewInst is consulted only when m_IdHostView is null.
                    bool bEraseCopiedVersion = DbEntity.ProjectNode == null;
                    KmViewInstance viewIns = null;
                    if (!bEraseCopiedVersion && m_IdHostView.IsNull)
                    {
                        viewIns = HostViewInst;
                        if (viewIns == null || viewIns.DbEntity.DocumentID != this.DbEntity.DocumentID)
                            bEraseCopiedVersion = true;
                    }

                    if (bEraseCopiedVersion)
                    {
                        // The insertion node (parent of the project node) is erased when present,
                        // otherwise the project node itself; the host view is cleared so
                        // HostViewInst resolves it anew.
                        var prjNode = DbEntity.ProjectNode;
                        if (prjNode != null)
                        {
                            var insNode = prjNode.Parent;
                            if (insNode != null)
                                insNode.Erase(false);
                            else
                                prjNode.Erase(false);
                        }

                        m_IdHostView = McObjectId.Null;

                        Matrix3d ident = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, ID, ref ident);
                    }
                    else
                    {
                        if (viewIns != null)
                            viewIns.Redraw(false);
                        else
                            TryModify(false);

                        KmMain.RegCutObject(m__strID, ID);
                    }

                    m__strID = ID.ToString();

                    return hresult.s_Ok;
                }
            }

            return base.OnEventEx(evEx, param1, param2);
        }

        /// <summary>
        /// Explodes every source object and maps each piece through the origin offset and then this
        /// ECS, so the pieces stand where the occurrence shows them; when nothing is produced, for
        /// example with no reachable sources, the base implementation answers.
        /// </summary>
        public override List<EntityGeometry> OnGetExplodedGeometry()
        {
            List<EntityGeometry> explodedGeom = new List<EntityGeometry>();

            Matrix3d localTfm = GetOriginPtObjTfmWORotation();
            GetECS(out Matrix3d stretchTfm);

            foreach (var idCopied in m_objIds)
            {
                var obj = idCopied.GetObjectOfType<McDbEntity>();
                if (obj != null)
                {
                    var geoms = obj.Explode();
                    foreach (var geom in geoms)
                    {
                        geom.TransformBy(localTfm);
                        geom.TransformBy(stretchTfm);
                    }
                    explodedGeom.AddRange(geoms);
                }
            }

            if (explodedGeom.Count > 0)
                return explodedGeom;
            else
            {
                //Also if 2d
                return base.OnGetExplodedGeometry();
            }
        }

        /// <summary>
        /// Runs only with a reachable project and outside host-view selection during placement.
        /// Outside undo it erases the whole note and every per-object note; it always removes the
        /// occurrence from its host view. It then unlinks the source group from the "asms" groups
        /// of the host, but only when no other occurrence of the same source assembly remains
        /// there.
        /// </summary>
        public override void OnErase()
        {
            if (!IsProjectOk)
                return;

            if (!m__bInHostViewSelMode)
            {
                if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo) == 0)
                {
                    foreach (ObjMarkNoteIDs objNoteId in m_objMarkNoteIDs)
                    {
                        McObjectId markId = objNoteId.MarkNoteID;
                        if (!markId.IsNull)
                        {
                            McObjectManager.Erase(objNoteId.MarkNoteID);
                            objNoteId.MarkNoteID = McObjectId.Null;
                        }
                    }

                    if (!this.m_MarkNoteID.IsNull)
                    {
                        McObjectManager.Erase(m_MarkNoteID);
                        m_MarkNoteID = McObjectId.Null;
                    }
                }

                KmViewInstance viewInstDst = HostViewInst;

                if (null != viewInstDst)
                {
                    viewInstDst.Redraw(false);

                    var kmView = viewInstDst.KmV;
                    if (kmView != null)
                        kmView.RemoveKmObjectById(ID, viewInstDst);
                }

                // When either group is unknown, the source group's node is removed from every
                // "asms" group found two levels above this entity's project node, and the method
                // ends.
                if (SrcGroup == null || HostGroup == null)
                {
                    if (DbEntity.ProjectNode == null)
                        return;
                    var srcGroups = DbEntity.ProjectNode.Parent.Parent.GetGroups("asms");
                    if (srcGroups == null || srcGroups.Count < 1)
                        return;
                    foreach (var grp in srcGroups)
                    {
                        grp.Items.Remove(SrcGroup.PrjNode);
                    }

                    return;
                }

                KmGroup.s_iSessionForAsmOcc = -1;
                // Counting occurrences of the source group within the host group decides whether
                // the "asms" link may go: with one other occurrence left the count is non-zero and
                // the link stays.
                if (SrcGroup.GetCountOfContainingAsmOccs(false, HostGroup) == 0)
                {
                    var listGrp = HostGroup.PrjNode.GetGroups("asms");
                    if (listGrp != null && listGrp.Count > 0)
                    {
                        foreach (var grp in listGrp)
                        {
                            grp.Items.Remove(SrcGroup.PrjNode);
                        }
                    }
                }

                KmGroup.s_iSessionForAsmOcc = -1;
            }
        }

        /// <summary>
        /// Linear search over the note records; returns the first record of that source object, or
        /// null when there is none.
        /// </summary>
        private ObjMarkNoteIDs GetObjMarkNoteIdByObjId(McObjectId srcObjId)
        {
            foreach (var objMarkNsid in m_objMarkNoteIDs)
            {
                if (objMarkNsid.ObjID == srcObjId)
                    return objMarkNsid;
            }

            return null;
        }

        /// <summary>
        /// Turns a point into a parameter so notes can attach to the occurrence. In AsmOccMark mode
        /// the occurrence's center (inside the frame for joint views) gives Param 3; in per-object
        /// mode a stored leader start or end gives Param 0 or 1 with Data the record position; then
        /// any exploded geometry containing the point gives GSMarker c_idRfBarGripDistrib; finally
        /// the nearest source object's geometry gives a parameter that is also stored in its
        /// record. Null means nothing matched.
        /// </summary>
        public override McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            McGeomParam param = new McGeomParam();

            if (m_markNoteType == AsmMarkNoteType.AsmOccMark)
            {
                Point3d centrPnt;
                GetCentrObj(ID, out centrPnt);

                Point3d point_for_note_in_jnt;
                if (HostViewInst is KmJointInstance
                    && GetPoint4NoteInJointIns_dcs(ID, out point_for_note_in_jnt))
                {
                    centrPnt = point_for_note_in_jnt;
                }

                if (KmUtil.Equ(centrPnt, pnt))
                {
                    param.GSMarker = -1;
                    param.ID = ID;
                    // Param 3 with GSMarker -1 is what OnGetPointAtParam recognizes to return the
                    // center again.
                    param.Param = 3;
                    param.Data = 0;
                    return param;
                }
            }
            else
            {
                int idx = -1;
                foreach (ObjMarkNoteIDs objMarkNoteId in m_objMarkNoteIDs)
                {
                    ++idx;
                    // Only records without a stored curve parameter are matched by their stored
                    // points; Param stays negative and Index takes the record's list position so
                    // OnGetPointAtParam can find it by Data.
                    if (objMarkNoteId.Param < 0)
                    {
                        if (KmUtil.Equ(objMarkNoteId.StartPntMarkNote, pnt))
                        {
                            param.GSMarker = 0;
                            param.ID = ID;
                            param.Param = 0;
                            param.Data = idx;
                            objMarkNoteId.Param = -1;
                            objMarkNoteId.Index = idx;
                            return param;
                        }
                        else if (KmUtil.Equ(objMarkNoteId.EndPntMarkNote, pnt))
                        {
                            param.GSMarker = 1;
                            param.ID = ID;
                            param.Param = 1;
                            param.Data = idx;
                            objMarkNoteId.Param = -1;
                            objMarkNoteId.Index = idx;
                            return param;
                        }
                    }
                }
            }

            // The list comes from BeforeCutGeometry and is rebuilt in the same order by
            // OnGetPointAtParam, which picks entry Data back out of it.
            List<EntityGeometry> geoms = GetAllObjsGeoms_dcs();

            double currParam = 0.0;
            for (int i = 0; i < geoms.Count; ++i)
            {
                if (geoms[i].GetParamAtPoint(pnt, out currParam))
                {
                    param.ID = ID;
                    param.Data = i;
                    param.Param = currParam;
                    param.GSMarker = c_idRfBarGripDistrib;
                    return param;
                }
            }

            // The nearest source object under the point is found through the drawn markers;
            // without a note record or entity for it the method returns null.
            var origObjId = GetOriginObjByPoint(pnt);
            if (!origObjId.IsNull)
            {
                var idxMarkNsid = GetObjMarkNoteIdByObjId(origObjId);
                if (idxMarkNsid == null)
                    return null;

                var ent = origObjId.GetObjectOfType<McDbEntity>();
                if (ent == null)
                    return null;

                Matrix3d ecs;
                GetECS(out ecs);
                Matrix3d offset = GetOriginPtObjTfmWORotation();
                // Source geometry goes first through the origin offset and then this ECS, reaching
                // world coordinates where pnt was given.
                ecs = offset.PreMultiplyBy(ecs);

                var geomsPntAtObjs = ent.Explode();
                foreach (var geom in geomsPntAtObjs)
                {
                    geom.TransformBy(ecs);
                }

                for (int i = 0; i < geomsPntAtObjs.Count; ++i)
                {
                    if (geomsPntAtObjs[i].GetParamAtPoint(pnt, out currParam))
                    {
                        param.ID = ID;
                        param.Data = i;
                        param.Param = currParam;
                        // Point, parameter and geometry index are kept in the record so
                        // OnGetPointAtParam's first search finds it again by Param and Index.
                        idxMarkNsid.StartPntMarkNote = pnt;
                        idxMarkNsid.Param = currParam;
                        idxMarkNsid.Index = i;
                        return param;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Use for note
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="param"></param>
        /// <param name="geom"></param>
        /// <returns></returns>
        public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            // Inverse of OnGetParamAtPoint and answers only for parameters on this entity. It
            // first finds the source object the parameter belongs to, then computes the point on
            // that object's exploded geometry; failing that it tries the exploded geometry list,
            // the occurrence center in AsmOccMark mode, and finally the stored start or end of a
            // linear note. Most paths return s_Ok, and pnt may keep its incoming value when no
            // branch sets it.
            if (param.ID != this.ID)
                return hresult.e_Fail;

            McObjectId srcIdOrigObj = McObjectId.Null;

            //Mandatory first search
            if (param.Param >= 0 && m_arrObjIdToLastGsm != null)
            {
                foreach (var objMarkId in m_objMarkNoteIDs)
                {
                    if (objMarkId != null && KmUtil.Equ(objMarkId.Param, param.Param)
                        && objMarkId.Index == param.Data)
                    {
                        srcIdOrigObj = objMarkId.ObjID;
                        break;
                    }
                }

                // Second search asks the notes themselves: a position note matches when the
                // companion parameter of its first free leader segment equals param; a linear note
                // matches when Data equals the record Index and the note's first (Param 0) or
                // second (Param 1) geometry parameter refers to this entity.
                if (srcIdOrigObj.IsNull)
                {
                    foreach (var objMarkId in m_objMarkNoteIDs)
                    {
                        McObjectId targetNote = objMarkId.MarkNoteID;
                        McEntity targetEnt = targetNote.GetObjectOfType<McEntity>();
                        if (targetEnt != null)
                        {
                            McNotePosition mnp = targetEnt as McNotePosition;
                            McNoteLinearMark mnlm = targetEnt as McNoteLinearMark;
                            if (mnp != null)
                            {
                                var segs = mnp.Leader.GetFreeSegments();
                                McBLSegment freeSegment = null;
                                if (segs.Count > 0)
                                    freeSegment = segs[0];
                                if (freeSegment == null)
                                    continue;
                                McGeomParam tmpParam = freeSegment.Companion;
                                if (!param.Equals(tmpParam))
                                    continue;

                                srcIdOrigObj = objMarkId.ObjID;
                                break;
                            }
                            else if (mnlm != null && param.Data == objMarkId.Index)
                            {
                                if (param.Param == 0)
                                {
                                    targetNote = param.ID;
                                    if (!targetNote.Equals(mnlm.FirstGeomParam.ID))
                                        continue;
                                    srcIdOrigObj = objMarkId.ObjID;
                                    break;
                                }
                                else if (param.Param == 1)
                                {
                                    targetNote = param.ID;
                                    if (!targetNote.Equals(mnlm.SecondGeomParam.ID))
                                        continue;
                                    srcIdOrigObj = objMarkId.ObjID;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Only parameters with a negative GSMarker are evaluated on the source object's
                // own exploded geometry, taken to world through the origin offset and this ECS;
                // the piece number must equal param.Data.
                if (!srcIdOrigObj.IsNull && param.GSMarker < 0)
                {
                    var originEnt = srcIdOrigObj.GetObjectOfType<McDbEntity>();
                    if (originEnt != null)
                    {
                        var geoms = originEnt.Explode();
                        Matrix3d ecs;
                        GetECS(out ecs);
                        Matrix3d offset = GetOriginPtObjTfmWORotation();
                        ecs = offset.PreMultiplyBy(ecs);

                        foreach (var gp in geoms)
                        {
                            gp.TransformBy(ecs);
                        }

                        Point3d pointAtParam = Point3d.Origin;
                        for (int i = 0; i < geoms.Count; ++i)
                        {
                            if (i == param.Data && geoms[i].GetPointAtParam(param.Param, ref pointAtParam))
                            {
                                pnt = pointAtParam;
                                if (null != geom)
                                    geom = geoms[i].Clone() as EntityGeometry;
                                return hresult.s_Ok;
                            }
                        }
                    }
                }
            }

            Point3d point = Point3d.Origin;

            // Parameters tagged by OnGetParamAtPoint with GSMarker c_idRfBarGripDistrib or more
            // are evaluated on entry Data of the same exploded list.
            if (param.GSMarker >= c_idRfBarGripDistrib)
            {
                List<EntityGeometry> geoms = GetAllObjsGeoms_dcs();

                for (int i = 0; i < geoms.Count; ++i)
                {
                    if (i == param.Data && geoms[i].GetPointAtParam(param.Param, ref point))
                    {
                        pnt = point;
                        if (null != geom)
                            geom = geoms[i].Clone() as EntityGeometry;
                        return hresult.s_Ok;
                    }
                }
            }

            // In AsmOccMark mode, Param 3 or no matched source object means the occurrence's
            // center; in a joint view the point inside the frame is used when it can be computed.
            if (m_markNoteType == AsmMarkNoteType.AsmOccMark)
            {
                if (param.Param == 3 || srcIdOrigObj.IsNull)
                {
                    Point3d centrpnt;
                    GetCentrObj(ID, out centrpnt);
                    pnt = centrpnt;

                    if (HostViewInst is KmJointInstance
                        && !GetPoint4NoteInJointIns_dcs(ID, out pnt))
                    {
                        pnt = centrpnt;
                    }
                    return hresult.s_Ok;
                }
            }

            Matrix3d ecsDst;
            GetECS(out ecsDst);

            bool bInColl = HostViewInst is KmJointInstance;

            // Only the record of the matched source object is used, and the method returns after
            // it.
            foreach (var objMarkId in m_objMarkNoteIDs)
            {
                if (objMarkId.ObjID != srcIdOrigObj)
                    continue;

                // An EndPntMarkNote still at the origin means the record holds a position note, so
                // Param 0 maps to the object's center (or its point inside the joint frame), which
                // is also stored as the leader start.
                if (param.Param == 0 && KmUtil.Equ(objMarkId.EndPntMarkNote, Point3d.Origin))
                {
                    GetCentrObj(objMarkId.ObjID, out pnt);

                    Point3d point_for_note_in_jnt;
                    if (bInColl
                        && GetPoint4NoteInJointIns_dcs(objMarkId.ObjID, out point_for_note_in_jnt))
                    {
                        pnt = point_for_note_in_jnt;
                    }
                    objMarkId.StartPntMarkNote = pnt;
                }
                else if (param.Param == 0 && !KmUtil.Equ(objMarkId.EndPntMarkNote, Point3d.Origin))
                {
                    // A record with a stored end point holds a linear note: Param 0 gives the
                    // KmObjectInstance start and Param 1 its end, both mapped through the origin
                    // offset and this ECS and shifted by the object's VecForLinearMarkNote.
                    Matrix3d tfm = GetOriginPtObjTfmWORotation();
                    McObjectId idObjOrigin = objMarkId.ObjID;
                    var objOrigin = idObjOrigin.GetObjectOfType<McEntity>();
                    if (objOrigin == null)
                        return hresult.e_Fail;

                    KmObjectInstance kmInstance = objOrigin as KmObjectInstance;
                    if (kmInstance != null)
                    {
                        Matrix3d stretchTfm = tfm.PreMultiplyBy(ecsDst);
                        pnt = kmInstance.GetStart().TransformBy(stretchTfm);
                        pnt = pnt + kmInstance.VecForLinearMarkNote();
                    }
                }
                else if (param.Param == 1)
                {
                    Matrix3d tfm = GetOriginPtObjTfmWORotation();
                    McObjectId idObjOrigin = objMarkId.ObjID;
                    var objOrigin = idObjOrigin.GetObjectOfType<McEntity>();
                    if (objOrigin == null)
                        return hresult.e_Fail;

                    KmObjectInstance kmInstance = objOrigin as KmObjectInstance;
                    if (kmInstance != null)
                    {
                        Matrix3d stretchTfm = tfm.PreMultiplyBy(ecsDst);  //destECS->srcECS->WCS
                        pnt = kmInstance.GetEnd().TransformBy(stretchTfm);
                        pnt = pnt + kmInstance.VecForLinearMarkNote();
                    }
                }

                return hresult.s_Ok;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Explodes every source entity referenced from BeforeCutGeometry and maps the pieces to
        /// world through the origin offset and this ECS. Both OnGetParamAtPoint and
        /// OnGetPointAtParam call it, so the order of the pieces is what gives param.Data its
        /// meaning.
        /// </summary>
        private List<EntityGeometry> GetAllObjsGeoms_dcs()
        {
            List<EntityGeometry> geoms = new List<EntityGeometry>();

            foreach (EntityGeometry g in BeforeCutGeometry)
            {
                var objRef = g.RefObj;
                if (objRef == null)
                    continue;

                var dbEnt = objRef.ObjectId.GetObjectOfType<McDbEntity>();
                if (dbEnt != null)
                    geoms.AddRange(dbEnt.Explode());
            }

            Matrix3d ecs;
            GetECS(out ecs);
            Matrix3d offset = GetOriginPtObjTfmWORotation();
            ecs = offset.PreMultiplyBy(ecs);

            foreach (EntityGeometry geom in geoms)
            {
                geom.TransformBy(ecs);
            }

            return geoms;
        }

        private bool IsCorrectViewInst(KmViewInstance dstViewInst)
        {
            // A view can host the occurrence when its 2D/3D kind matches the source view's
            // (checked only while the source view exists) and ValidateSrcAndDstGroups allows the
            // source group inside the view's group.
            if (dstViewInst != null || !m_viewSrcID.IsNull)
            {
                var viewInstSrc = m_viewSrcID.GetObjectOfType<KmViewInstance>();
                if (viewInstSrc != null)
                {
                    if (viewInstSrc.Is3d != dstViewInst.Is3d)
                    {
                        return false;
                    }
                }
                var groupDst = dstViewInst.HostKmGroup;

                if (!ValidateSrcAndDstGroups(SrcGroup, groupDst))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Выбор объекта для базовой точки
        /// </summary>
        /// <returns></returns>
        private hresult SelectObjForOriginPoint()
        {
            // Lets the user pick which source object serves as origin; m_objIDForOriginPoint must
            // already hold a candidate, which is highlighted, and OnPlace_SelectObj moves the
            // choice and highlight as the cursor moves. Cancel returns at once; otherwise the
            // geometry cache is dropped and the highlight removed, and any result other than
            // Normal gives e_Fail.
            InputJig jig = new InputJig();

            if (m_objIDForOriginPoint.IsNull)
                return hresult.e_Fail;

            m_objIDForOriginPoint.GetObjectOfType<McDbEntity>().Highlight(true);

            jig.ExcludeObject(this.ID);
            jig.SetInputOptions(InputJig.InputReturnMode.Other);

            jig.For3d = true;
            jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_SelectObj);

            //После выбора - начало вставки
            InputResult res = jig.GetPoint(Resources.Strings.AsmOccSelectObj);
            if (res.Result == InputResult.ResultCode.Cancel)
                return hresult.e_Fail;

            m_IdsGeomsForObjOnPt = null;
            m_objIDForOriginPoint.GetObjectOfType<McDbEntity>().Highlight(false);
            if (res.Result != InputResult.ResultCode.Normal)
                return hresult.e_Fail;
            return hresult.s_Ok;
        }

        //Метод используется при копировании вида
        public hresult PlaceObjectWOMove(KmViewInstance hostViewIns)
        {
            // Places the occurrence without a jig into the given host view: it is hidden while
            // checked, the origin object is chosen (by the user only when there are several
            // sources), then shown and moved onto the origin object's base point. It takes the
            // origin object's part position, creates a "kmAsmOcc" insertion in the host project,
            // sets the host view and links the source group into "asms". Project failures give
            // e_Abort, other failures e_Fail.
            if (m_viewSrcID.IsNull || hostViewIns == null)
                return hresult.e_Fail;

            if (DbEntity.DocumentID.IsNull)
                DbEntity.AddToCurrentDocument();

            m_tfm = Matrix3d.Identity;

            DbEntity.Visibility = 0;
            DbEntity.Update();

            if (m_objIds.Count == 0)
                return hresult.e_Fail;
            if (!TryModify())
                return hresult.e_Fail;

            if (!IsCorrectViewInst(hostViewIns))
                return hresult.e_Fail;

            //Выбор исходного объекта
            if (m_objIds.Count > 1)
            {
                if (SelectObjForOriginPoint() == hresult.e_Fail)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
            }
            else
            {
                // With one source object it is the origin object; First() of the set decides,
                // which is the only element here.
                m_objIDForOriginPoint = m_objIds.First();
            }

            DbEntity.Visibility = 1;
            m_IdHostView = hostViewIns.ID;
            m_bNeedUpdatesIds = true;

            McEntity objForOrigin = m_objIDForOriginPoint.GetObjectOfType<McEntity>();
            if (objForOrigin == null)
                return hresult.e_Fail;

            Matrix3d ist;
            objForOrigin.GetECS(out ist);
            // The entity is displaced by the origin object's base point, so the origin object,
            // drawn at the local origin, appears at its own base point; e.g. base point
            // (300,200,0) moves the entity by (300,200,0).
            Point3d loc = Point3d.Origin.TransformBy(ist);
            Matrix3d disp = Matrix3d.Displacement(loc.GetAsVector());
            DbEntity.Transform(disp);
            DbEntity.Update();

            var genObjIns = objForOrigin as IKmGenericObjInst;
            if (genObjIns != null)
            {
                var obj = genObjIns.KmO;
                if (obj != null)
                {
                    var meta = obj.MetaObj;
                    // The occurrence takes the part position of the origin object's generic
                    // object, which is stored on the source group through the PartPosition setter.
                    if (meta != null)
                        PartPosition = meta.PartPosition;
                }
            }

            var hostGrp = HostGroup;
            if (hostGrp != null)
            {
                var hostProject = hostGrp.PrjNode;
                var newInNode = hostProject.CreateInsertion();
                if (newInNode == null)
                    return hresult.e_Abort;

                if (!newInNode.SetObject(DbEntity))
                    return hresult.e_Abort;

                newInNode.Name = "kmAsmOcc";

                var viewInstDst = m_IdHostView.GetObjectOfType<KmViewInstance>();
                if (viewInstDst != null)
                {
                    SetHostView(viewInstDst);
                }

                var newSrcGrp = hostProject.GetOrCreateGroup("asms");
                if (newSrcGrp != null)
                {
                    // Node positions are recomputed only when adding the source group changed the
                    // item count of the "asms" group.
                    int iCount = newSrcGrp.Items.Count;
                    newSrcGrp.Items.Add(SrcGroup.PrjNode);
                    if (iCount != newSrcGrp.Items.Count)
                        hostGrp.UpdateAllNodesAndPos(null, -1, null);
                }
            }
            else
            {
                return hresult.e_Fail;
            }

            m_bNeedUpdatesIds = true;
            DbEntity.Update();

            // Writes the cached include-in-specification choice to the new insertion node.
            SetIncludeInSpecification(m__iIncludeInSpec > 0);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Создание экземпляра сборки
        /// </summary>
        /// <returns></returns>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            // Interactive placement. Candidate host views are all views in the document that pass
            // IsCorrectViewInst; with none a notification is shown and the entity erased. With
            // several source objects the user first picks the origin object while the entity is
            // hidden; then a jig moves the entity and lets the cursor choose the host view. After
            // a normal result the chosen view is committed, a "kmAsmOcc" insertion created, joint
            // views get this object as add-on with their scale, and the source group is linked
            // into "asms".
            if (m_viewSrcID.IsNull)
                return hresult.e_Fail;

            McObjectId docId = DbEntity.DocumentID;
            if (docId.IsNull)
                DbEntity.AddToCurrentDocument();

            //Обнуляем трансформационную матрицу
            m_tfm = Matrix3d.Identity;

            DbEntity.Update();

            if (m_objIds.Count == 0)
                return hresult.e_Fail;
            if (!TryModify())
                return hresult.e_Fail;

            // While this is true, HostViewInst prefers the candidate view and OnErase skips its
            // cleanup, so erasing during placement leaves groups and views alone.
            m__bInHostViewSelMode = true;

            // The candidate list is built once and reused on later calls while it is not empty.
            if (m__targetViewInstancesCandidates == null || m__targetViewInstancesCandidates.Count == 0)
            {
                m__targetViewInstancesCandidates = new List<KmViewInstance>();
                var allViewInsts = KmViewInstance.GetViewsInstancesByDoc(null, true);
                foreach (var viewInst_src in allViewInsts)
                {
                    if (IsCorrectViewInst(viewInst_src))
                    {
                        m__targetViewInstancesCandidates.Add(viewInst_src);
                    }
                }
            }

            if (m__targetViewInstancesCandidates.Count < 1)
            {
                McContext.ShowNotification(Resources.Strings.NotFoundSuitableView);
                DbEntity.Erase();
                return hresult.e_Fail;
            }

            InputJig jig = new InputJig();
            //Выбор исходного объекта
            if (m_objIds.Count > 1)
            {
                DbEntity.Visibility = 0;
                DbEntity.Update();
                if (SelectObjForOriginPoint() == hresult.e_Fail)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                DbEntity.Visibility = 1;
            }

            //Fill the host view for further mounting
            m_IdHostView = m__targetViewInstancesCandidates[0].ID;

            List<McObjectId> idsOnlyHostInsts = new List<McObjectId>();
            foreach (var viewInst_src in m__targetViewInstancesCandidates)
            {
                idsOnlyHostInsts.Add(viewInst_src.ID);
            }
            // The candidate views and this entity are excluded from the jig so they are not picked
            // under the cursor.
            idsOnlyHostInsts.Add(this.ID);
            jig.ExcludeObjects(idsOnlyHostInsts);

            TryModify();
            m_bNeedUpdatesIds = true;
            DbEntity.Update();
            if (HostViewInst != null)
                HostViewInst.DbEntity.Highlight(true);

            jig.MouseMove = new EventHandler<InputEventArgs>(OnPlace_Point);
            jig.ForceInputNumbers = true;

            InputResult jigResult = jig.GetPoint(Resources.Strings.Rf_SelectViewType);
            if (jigResult.Result != InputResult.ResultCode.Normal)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }
            if (HostViewInst != null)
                HostViewInst.DbEntity.Highlight(false);

            // A view chosen during cursor movement replaces the default host.
            if (!m__IdTempHostView.IsNull)
            {
                m_IdHostView = m__IdTempHostView;
            }

            m__bInHostViewSelMode = false;

            //Create record and group for host view
            var hostGrp = HostGroup;
            if (hostGrp != null)
            {
                var hostProject = hostGrp.PrjNode;
                var newInNode = hostProject.CreateInsertion();
                if (newInNode == null)
                    return hresult.e_Abort;

                if (!newInNode.SetObject(DbEntity))
                    return hresult.e_Abort;

                newInNode.Name = "kmAsmOcc";
                var viewInstDst = m_IdHostView.GetObjectOfType<KmViewInstance>();
                if (viewInstDst != null)
                {
                    SetHostView(viewInstDst);

                    var kmJntInst = viewInstDst as KmJointInstance;
                    if (kmJntInst != null)
                    {
                        kmJntInst.AppendAddonObject(ID);
                        DbEntity.Scale = kmJntInst.ObjectScale;
                    }
                }

                var newSrcGrp = hostProject.GetOrCreateGroup("asms");
                if (newSrcGrp != null)
                {
                    int iCount = newSrcGrp.Items.Count;
                    newSrcGrp.Items.Add(SrcGroup.PrjNode);
                    if (iCount != newSrcGrp.Items.Count)
                        hostGrp.UpdateAllNodesAndPos(null, -1, null);
                }
            }

            DbEntity.Update();
            SetIncludeInSpecification(m__iIncludeInSpec > 0);

            return hresult.s_Ok;
        }

        void OnPlace_SelectObj(object sender, InputEventArgs args)
        {
            // Mouse-move handler of origin selection; with one source object there is nothing to
            // choose.
            if (m_objIds.Count <= 1)
                return;

            // The geometry cache is built once per selection: generic objects give their object
            // geometry, other entities their exploded geometry, and objects without geometry are
            // left out.
            if (m_IdsGeomsForObjOnPt == null || m_IdsGeomsForObjOnPt.Count < 1)
            {
                m_IdsGeomsForObjOnPt = new Dictionary<McObjectId, List<EntityGeometry>>();
                foreach (var id in m_objIds)
                {
                    var ent = id.GetObjectOfType<McEntity>();
                    if (ent != null)
                    {
                        List<EntityGeometry> geoms = null;
                        if (ent is IKmGenericObjInst)
                        {
                            geoms = KmGenericObjects.GetKmObjectGeoms(ent as IKmGenericObjInst, false);
                        }
                        else
                        {
                            geoms = ent.DbEntity.Explode();
                        }

                        if (geoms != null)
                            m_IdsGeomsForObjOnPt.Add(id, geoms);
                    }
                }
            }

            // The object whose orthogonal bounds center lies closest to the camera ray through the
            // cursor wins; e.g. with the ray 2 units from A's center and 5 from B's, A is chosen.
            double dist = double.MaxValue;
            McObjectId closestObjId = McObjectId.Null;

            McDocument doc = McDocument.ActiveDocument;
            if (doc == null)
                return;

            Vector3d cameraVec = doc.ActiveView.GetCameraLookDir();
            Line3d ray = new Line3d(args.Point, cameraVec);

            foreach (var idKeyValue in m_IdsGeomsForObjOnPt)
            {
                BoundBlock orBlock = KmUtil.GetOrthoBounds(idKeyValue.Value, false);

                Point3d projPnt = ray.ClosestPointTo(orBlock.Center, KmUtil.Tol);
                double tempDist = projPnt.DistanceTo(orBlock.Center);
                if (tempDist < dist)
                {
                    dist = tempDist;
                    closestObjId = idKeyValue.Key;
                }
            }

            // Only a change of choice moves the highlight from the previous origin object to the
            // new one.
            if (!closestObjId.IsNull && closestObjId != m_objIDForOriginPoint)
            {
                m_objIDForOriginPoint.GetObjectOfType<McDbEntity>().Highlight(false);
                m_objIDForOriginPoint = closestObjId;
                McDbEntity closestEnt = closestObjId.GetObjectOfType<McDbEntity>();
                if (closestEnt != null)
                {
                    closestEnt.Highlight(true);
                }
            }
        }

        void OnPlace_Point(object sender, InputEventArgs args)
        {
            // Mouse-move handler of placement: translates the entity so its base point follows the
            // cursor; with m_tfm's origin at (10,0,0) and the cursor at (15,5,0) it moves by
            // (5,5,0).
            TryModify(false);

            Point3d offset = Point3d.Origin.TransformBy(m_tfm);
            Matrix3d disp = Matrix3d.Displacement(args.Point - offset);
            DbEntity.Transform(disp);
            DbEntity.Update();

            try
            {
                var viewInstDst = HostViewInst;
                var targetViewInstance = null as KmViewInstance;
                if (viewInstDst == null)
                    return;

                McObjectId tempViewInst = McObjectId.Null;
                // With one candidate the host view never changes, so the handler returns early; in
                // that case the update at the end is skipped as well.
                if (m__targetViewInstancesCandidates.Count <= 1)
                    return;

                var viewSrc = m_IdHostView.GetObjectOfType<KmViewInstance>();
                if (viewSrc == null)
                    return;
                var prj = viewSrc.HostKmGroup.Project;
                if (prj == null)
                    return;
                // The project picks the working view at the cursor among the candidates; a view
                // different from the current host becomes the temporary host and takes the
                // highlight. Exceptions in this search are swallowed.
                targetViewInstance = prj.GetOrCreateWorkingViewInstance(null, args.Point, Is3d, true, m__targetViewInstancesCandidates, prj.CorrectProjType(KmProject.PrjType.KM));
                if (targetViewInstance != null)
                    tempViewInst = targetViewInstance.ID;

                if (!tempViewInst.IsNull)
                {
                    if (viewInstDst.ID != tempViewInst)
                    {
                        var newViewInst = tempViewInst.GetObject() as McEntity as KmViewInstance;
                        if (newViewInst != null)
                        {
                            if (viewInstDst != null)
                                viewInstDst.DbEntity.Highlight(false);
                            m__IdTempHostView = tempViewInst;
                            newViewInst.DbEntity.Highlight(true);
                        }
                    }
                }
            }
            catch { }

            DbEntity.Update();
        }

        /// <summary>
        /// Finds the source object under a point, for forwarding edits. In 3D a ray test against
        /// this entity with a tolerance of four pixels is tried first and the hit feature's guid
        /// gives the source id. Otherwise the nearest exploded geometry is found and its marker is
        /// mapped to a source object through m_arrObjIdToLastGsm; Null when nothing fits.
        /// </summary>
        public McObjectId GetSrcObjectByPoint(Point3d pnt)
        {
            McObjectId srcObjId = McObjectId.Null;

            Vector3d cameraDir = DbEntity.Document.ActiveView.Camera.LookDir;
            Plane3d vectorPlane = new Plane3d(pnt, cameraDir);
            Point3d projPoint = pnt.OrthoProject(vectorPlane);

            if (Is3d)
            {
                double pixelSize = DbEntity.Document.ActiveView.GetPixelSize(pnt);
                List<Point3d> points;
                List<Vector3d> vectors;
                List<McObjectId> objIds;

                int pixelsForTest = 4;
                // E.g. a pixel size of 0.002 gives a tolerance of 0.008 along the ray.
                double tolMeters = pixelSize * pixelsForTest;

                if (Service.RayTest3dEntity(ID, pnt, cameraDir, tolMeters, out points, out vectors, out objIds).IsSuccess()
                    && objIds.Count > 0)
                {
                    var foundId = objIds[0];
                    srcObjId = new McObjectId(foundId.MdFtrGuidOf3dFeature);
                }
            }

            if (srcObjId.IsNull)
            {
                double minDist = double.MaxValue;
                int gsMarker = -1;

                Matrix3d ecs;
                GetECS(out ecs);
                Matrix3d offset = GetOriginPtObjTfmWORotation();
                ecs = offset.PreMultiplyBy(ecs);

                // In 3D with no pre-cut geometry the geometry cache is searched instead.
                var geoms = BeforeCutGeometry;
                if (Is3d && geoms.Count < 1)
                    geoms = GeometryCache;

                foreach (EntityGeometry g in geoms)
                {
                    var objRef = g.RefObj;
                    if (objRef == null)
                        continue;

                    var dbEnt = objRef.ObjectId.GetObjectOfType<McDbEntity>();
                    if (dbEnt == null)
                        continue;

                    var explGeoms = dbEnt.Explode();

                    foreach (var geom in explGeoms)
                    {
                        geom.TransformBy(ecs);

                        var geomCenter = geom.BndBlock.Center;

                        // The picked point is shifted along the view direction to the depth of
                        // each geometry's center before measuring, so distance is taken across the
                        // screen rather than in depth.
                        var projGeomCenter = geomCenter.OrthoProject(vectorPlane);
                        var vecBetwCenterAndProjGeom = geomCenter - projGeomCenter;
                        var newProjPnt = projPoint + vecBetwCenterAndProjGeom;

                        double dist = geom.DistanceTo(newProjPnt, true);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            gsMarker = g.GSMarker;
                        }
                    }
                }

                // The marker of the nearest geometry is looked up in the first-last ranges
                // recorded by OnDraw; e.g. marker 2 with ranges (A,0,0), (B,1,1), (C,2,2) gives C.
                if (gsMarker >= 0 && m_arrObjIdToLastGsm != null)
                {
                    int last = -1, first = -1;

                    foreach (Id_n_Int id_gsmMarkers in m_arrObjIdToLastGsm)
                    {
                        if (id_gsmMarkers != null && !id_gsmMarkers.ObjID.IsNull)
                        {
                            first = id_gsmMarkers.Firstgsm;
                            last = id_gsmMarkers.Lastgsm;
                            if (first >= 0 && gsMarker >= first && gsMarker <= last)
                            {
                                srcObjId = id_gsmMarkers.ObjID;
                                break;
                            }
                        }
                    }
                }
            }

            return srcObjId;
        }

        /// <summary>
        /// Edits go to the source object under the point; it is refused while an external editor is
        /// active or without a license, and s_Ok is returned even when no source object is found.
        /// </summary>
        public override hresult OnEdit(Point3d pnt_wcs, McEntity.EditFlags lInsertType)
        {
            if (McNativeGate.IsExternalEditorActive())
                return hresult.e_Abort;

            if (!KmMain.IsKmLicensed(true))
                return hresult.e_Abort;

            McObjectId srcId = GetSrcObjectByPoint(pnt_wcs);
            var srcEnt = srcId.GetObjectOfType<McEntity>();
            if (srcEnt != null)
            {
                srcEnt.OnEdit(pnt_wcs, lInsertType);
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// In 3D the base bounds are used. In 2D the bounds are cached; otherwise every source
        /// object is exploded and moved by the origin offset only, so the result is in the local
        /// frame, and the base bounds are returned when no valid box results.
        /// </summary>
        public override BoundBlock GetBound()
        {
            if (Is3d)
                return base.GetBound();

            if (m_boundBlock != null && m_boundBlock.IsValid)
                return m_boundBlock;

            List<EntityGeometry> geoms = new List<EntityGeometry>();
            Matrix3d offset = GetOriginPtObjTfmWORotation();
            // Ids that have become null are replaced by the guid at the same position of
            // m_objGuids.
            foreach (var id in ConvertGuidToId(m_objIds.ToList(), m_objGuids))
            {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                {
                    var entGeoms = ent.Explode();
                    foreach (var geom in entGeoms)
                    {
                        geom.TransformBy(offset);
                    }
                    geoms.AddRange(entGeoms);
                }
            }

            m_boundBlock = KmUtil.GetOrthoBounds(geoms, false);
            if (m_boundBlock.IsValid)
                return m_boundBlock;

            return base.GetBound();
        }

        /// <summary>
        /// Collects the source objects that implement IKmGenericObjInst; missing objects and other
        /// entities are left out.
        /// </summary>
        public HashSet<IKmGenericObjInst> GetOriginObjsIns()
        {
            HashSet<IKmGenericObjInst> objs = new HashSet<IKmGenericObjInst>();
            foreach (var id in m_objIds)
            {
                var ent = id.GetObjectOfType<McEntity>();
                if (ent != null && ent is IKmGenericObjInst)
                {
                    var objIns = ent as IKmGenericObjInst;
                    if (objIns != null)
                        objs.Add(objIns);
                }
            }
            return objs;
        }

        /// <summary>
        /// Collects the source objects that are custom objects; ids that no longer resolve are
        /// skipped.
        /// </summary>
        public HashSet<McCustomBase> GetOriginObjs()
        {
            HashSet<McCustomBase> objs = new HashSet<McCustomBase>();
            foreach (var id in m_objIds)
            {
                var customBase = id.GetObjectOfType<McCustomBase>();
                if (customBase != null)
                    objs.Add(customBase);
            }
            return objs;
        }

        public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
        {
            List<McObjectId> ids = base.GetDependsOn(AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
            // Source objects count as dependencies only when not limited to rigid geometry, and
            // only then does the 3D helper add its own.
            if (!RigidGeomDependsOnly && m_objIds.Count > 0)
            {
                if (ids == null)
                    ids = new List<McObjectId>();

                foreach (var id in m_objIds)
                {
                    ids.Add(id);
                }

                m_3dImpl.AppendDependsOn(ref ids, AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
            }
            return ids;
        }

        public override List<McObjectId> GetDependent()
        {
            List<McObjectId> ids = base.GetDependent();
            m_3dImpl.AppendDependent(ref ids);
            return ids;
        }

        #endregion -- Technology of work for Multicad Engine

        #region - Tags Section -
        /// <summary>
        /// Removes in place every bar whose parent object is also in the list, so a distribution
        /// and its bars are taken only once; e.g. [D, B with parent D, C with parent X] becomes [D,
        /// C].
        /// </summary>
        public static void RemoveBarInstWithDistribInAsmOcc(List<McObjectId> objIds)
        {
            List<McObjectId> idsToRemove = new List<McObjectId>();
            for (int i = 0; i < objIds.Count; i++)
            {
                var barInst = objIds[i].GetObjectOfType<RfBarInstance>();
                if (barInst != null && objIds.Contains(barInst.ParentObjectId))
                    idsToRemove.Add(barInst.ID);
            }

            foreach (var id in idsToRemove)
            {
                objIds.Remove(id);
            }
        }

        /// <summary>
        /// Re-reads the ids contained in the source view and brings m_objIds, guids, reactors and
        /// note records up to date. It returns null, leaving m_objIds as it was, when there is no
        /// source view or it contains nothing. The origin object falls back to the first current id
        /// when it left the set. Only when ids were added or removed is the set replaced; removed
        /// objects lose their notes and reactors, added ones get reactors and new note records.
        /// </summary>
        private HashSet<McObjectId> UpdateIncludedObjectsAndReactors()
        {
            m_bNeedUpdatesIds = false;
            m_boundBlock = null;

            HashSet<McObjectId> oldIds = new HashSet<McObjectId>(m_objIds);
            HashSet<McObjectId> currIds = null;

            if (m_viewSrcID.IsNull)
                return null;

            var viewInstSrc = m_viewSrcID.GetObjectOfType<KmViewInstance>();
            if (viewInstSrc != null && viewInstSrc.KmV != null)
            {
                List<McObjectId> containedIds = viewInstSrc.KmV.GetContainedInstancesIds(null);
                RemoveBarInstWithDistribInAsmOcc(containedIds);
                currIds = new HashSet<McObjectId>(containedIds);
            }

            if (currIds == null || currIds.Count < 1)
                return null;

            HashSet<McObjectId> addedIds = new HashSet<McObjectId>(currIds);
            addedIds.ExceptWith(oldIds);
            HashSet<McObjectId> removedIds = new HashSet<McObjectId>(oldIds);
            removedIds.ExceptWith(currIds);

            if (!m_objIDForOriginPoint.IsNull && !currIds.Contains(m_objIDForOriginPoint))
                m_objIDForOriginPoint = McObjectId.Null;

            if (m_objIDForOriginPoint.IsNull)
                m_objIDForOriginPoint = currIds.First();

            if (!m_objIDForOriginPoint.IsNull)
            {
                var objForOrigin = m_objIDForOriginPoint.GetObjectOfType<McEntity>();
                if (objForOrigin != null)
                {
                    if (!Is3d)
                    {
                        // In 2D m_tfm is rebuilt as a displacement to the new origin object's base
                        // point, a rotation about it by m_tfm's X-axis angle in the XY plane, then
                        // a shift back to the old base point, so the placement point and rotation
                        // stay while scaling is dropped. Example: old origin (50,0,0), angle 90°,
                        // new base (10,10,0): the origin goes to (10,10,0), stays under the
                        // rotation, then moves by (40,-10,0) to (50,0,0).
                        Point3d oldOrigin = Point3d.Origin.TransformBy(m_tfm);
                        Matrix3d ecsOrigin;
                        if (objForOrigin.GetECS(out ecsOrigin))
                        {
                            Point3d newOrigin = Point3d.Origin.TransformBy(ecsOrigin);
                            Matrix3d tfm = m_tfm;
                            Vector3d vecX = Vector3d.XAxis.TransformBy(tfm);
                            double angle = vecX.AngleOnPlane(Plane3d.XYPlane);
                            Point3d rotationCenter = Point3d.Origin.TransformBy(ecsOrigin);
                            Matrix3d rotation = Matrix3d.Rotation(angle, Vector3d.ZAxis, rotationCenter);
                            m_tfm = Matrix3d.Displacement(newOrigin.GetAsVector());
                            m_tfm = m_tfm.PreMultiplyBy(rotation);
                            m_tfm = m_tfm.PreMultiplyBy(Matrix3d.Displacement(oldOrigin - newOrigin));
                        }
                    }
                    // The origin object's guid is refreshed even when the set itself is unchanged.
                    m_objGuidForOriginPoint = m_objIDForOriginPoint.ToGuid();
                }
            }

            if (addedIds.Count > 0 || removedIds.Count > 0)
                m_objIds = currIds;
            else
                return m_objIds;

            m_objGuids.Clear();
            foreach (var id in m_objIds)
            {
                m_objGuids.Add(id.ToGuid());
            }

            if (removedIds.Count > 0)
            {
                RemoveObjdMarkNoteIDs(removedIds);
                RemoveReactorsFromObject(removedIds);
            }

            if (addedIds.Count > 0)
            {
                AddReactorsToObject(addedIds);
                AddObjdMarkNoteIDs(addedIds);
            }

            return m_objIds;
        }

        /// <summary>
        /// Forgets the source view and the source objects; reactors, notes and note records are
        /// left as they are.
        /// </summary>
        public void ClearSourseData()
        {
            m_viewSrcID = McObjectId.Null;
            m_objIds.Clear();
        }

        /// <summary>
        /// Erases every per-object note and recreates empty records for all current source objects
        /// with new indices; AddObjdMarkNoteIDs also queues a rebuild for all of them.
        /// </summary>
        public void ClearAndUpdObjdMarkNoteIds()
        {
            foreach (var objMarkId in m_objMarkNoteIDs)
            {
                if (!objMarkId.MarkNoteID.IsNull)
                    McObjectManager.Erase(objMarkId.MarkNoteID);
            }

            TryModify(false);
            m_objMarkNoteIDs.Clear();
            AddObjdMarkNoteIDs(m_objIds);
        }

        /// <summary>
        /// Detaches this entity from the given objects so their changes no longer reach
        /// OnPersistentReactor; ids that no longer resolve are skipped.
        /// </summary>
        private void RemoveReactorsFromObject(HashSet<McObjectId> ids)
        {
            foreach (var id in ids)
            {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                    ent.RemoveReactor(ID, true);
            }
        }

        /// <summary>
        /// Every listed object then reports changes and erasure to OnPersistentReactor.
        /// </summary>
        public void AddReactorsToObject(HashSet<McObjectId> newIds)
        {
            foreach (var id in newIds)
            {
                id.AddReactor(ID, true);
            }
        }

        /// <summary>
        /// Indices continue from m_index_seed; a seed of 5 with two new ids gives 5 and 6 and
        /// leaves 7. The set passed in becomes the pending rebuild set as it is.
        /// </summary>
        private void AddObjdMarkNoteIDs(HashSet<McObjectId> newIds)
        {
            foreach (var id in newIds)
            {
                ObjMarkNoteIDs objMarkId = new ObjMarkNoteIDs(id);
                objMarkId.Index = m_index_seed++;
                m_objMarkNoteIDs.Add(objMarkId);
            }

            m_bNeedRebuildNote = true;
            m_idObjsForRebuildNote = newIds;
        }

        /// <summary>
        /// Works on a copy of the list so the original can be walked while records are removed; the
        /// notes of removed records are erased.
        /// </summary>
        private void RemoveObjdMarkNoteIDs(HashSet<McObjectId> removeIds)
        {
            if (m_objMarkNoteIDs.Count < 1 || removeIds.Count < 1)
                return;

            List<ObjMarkNoteIDs> newMarkNoteIDs = new List<ObjMarkNoteIDs>(m_objMarkNoteIDs);
            foreach (var objMarkId in m_objMarkNoteIDs)
            {
                if (removeIds.Contains(objMarkId.ObjID))
                {
                    newMarkNoteIDs.Remove(objMarkId);
                    if (!objMarkId.MarkNoteID.IsNull)
                        McObjectManager.Erase(objMarkId.MarkNoteID);
                }
            }

            m_objMarkNoteIDs = newMarkNoteIDs;
        }

        /// <summary>
        /// Returns the inverse translation to the origin object's base point: the section center
        /// for bars, the ECS origin for any other entity, and identity when the object cannot be
        /// found. A base point (100,50,0) gives a displacement of (-100,-50,0); any rotation of the
        /// origin object is ignored.
        /// </summary>
        private Matrix3d GetOriginPtObjTfmWORotation()
        {
            Matrix3d offset = Matrix3d.Identity;

            McObjectId tmpIdOrObj = this.m_objIDForOriginPoint;
            if (tmpIdOrObj.IsNull)
                tmpIdOrObj = new McObjectId(m_objGuidForOriginPoint);

            McEntity baseObjForOriginPnt_obj_ecs = tmpIdOrObj.GetObjectOfType<McEntity>();
            if (baseObjForOriginPnt_obj_ecs != null)
            {
                if (baseObjForOriginPnt_obj_ecs is RfBarInstance)
                {
                    var mainPiPnt = (((RfBarInstance)baseObjForOriginPnt_obj_ecs)).GetSectionCenter();
                    offset = Matrix3d.Displacement(mainPiPnt.GetAsVector());

                }
                else
                {
                    baseObjForOriginPnt_obj_ecs.GetECS(out offset);
                    Point3d currentPnt = Point3d.Origin.TransformBy(offset);

                    offset = Matrix3d.Displacement(currentPnt.GetAsVector());
                }
            }

            offset = offset.Inverse();
            return offset;
        }
        /// <summary>
        /// Gives the bounding box center of an object: for a source object mapped through the
        /// origin offset and this ECS into world, for this entity itself unchanged. Returns false
        /// with centrPnt at the origin when the object cannot be found.
        /// </summary>
        private bool GetCentrObj(McObjectId idObj, out Point3d centrPnt)
        {
            centrPnt = Point3d.Origin;
            var ent = idObj.GetObjectOfType<McDbEntity>();
            if (ent == null)
                return false;

            Matrix3d stetchMatInSrcObjView = Matrix3d.Identity;
            if (idObj != ID)
            {
                Matrix3d srcObjView2DestObjTranst = GetOriginPtObjTfmWORotation();

                this.GetECS(out stetchMatInSrcObjView);
                stetchMatInSrcObjView = srcObjView2DestObjTranst.PreMultiplyBy(stetchMatInSrcObjView);
            }

            centrPnt = ent.BoundingBox.Center.TransformBy(stetchMatInSrcObjView);
            return true;
        }
        /// <summary>
        /// Only for joint host views: clips the object's geometry (mapped to world unless it is
        /// this entity) by the joint's frame and returns the center of the bounds of what lies
        /// inside. False when the object or joint view is missing or the cut fails.
        /// </summary>
        private bool GetPoint4NoteInJointIns_dcs(McObjectId id, out Point3d centerPoint_dcs)
        {
            centerPoint_dcs = Point3d.Origin;

            var ent = id.GetObjectOfType<McDbEntity>();
            if (ent == null)
                return false;

            var viewInstDst = HostViewInst as KmJointInstance;
            if (viewInstDst == null)
                return false;
            Polyline3d boundaryForPivotPoint = viewInstDst.Frame.Clone() as Polyline3d;
            Matrix3d ecsJntInst;
            viewInstDst.GetECS(out ecsJntInst);
            boundaryForPivotPoint = boundaryForPivotPoint.TransformBy(ecsJntInst) as Polyline3d;

            Matrix3d ecsThis;
            GetECS(out ecsThis);
            Matrix3d toDcs = GetOriginPtObjTfmWORotation();
            toDcs = toDcs.PreMultiplyBy(ecsThis);

            var geoms = ent.Explode();

            if (id != this.ID)
                foreach (var geom in geoms)
                {
                    geom.TransformBy(toDcs);
                }

            McCutter cutter = new McCutter();
            hresult res = cutter.Cut(geoms, boundaryForPivotPoint);
            if (res != hresult.s_Ok)
                return false;

            var inners_arr = cutter.GetInnerGeometry();

            BoundBlock bound = KmUtil.GetOrthoBounds(new List<EntityGeometry>(inners_arr), false);
            centerPoint_dcs = bound.Center;
            return true;
        }

        /// <summary>
        /// Only one marking set counts at a time: in AsmOccMark mode only the whole note matches,
        /// even if records still hold ids.
        /// </summary>
        public bool ContainsMarkNoteID(McObjectId markID)
        {
            //Должна быть только одна маркировка: на всю сборку или на все детали
            if (m_markNoteType == AsmMarkNoteType.AsmOccMark)
            {
                return m_MarkNoteID.Equals(markID);
            }

            foreach (var objMarkId in m_objMarkNoteIDs)
            {
                if (objMarkId.MarkNoteID.Equals(markID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 2D only: always erases the current whole note first and creates a new one only when
        /// marks are on in AsmOccMark mode. When an original occurrence is given, its note is
        /// cloned, moved with GetMatrixFromTo and attached to this entity; if that fails a new note
        /// is placed at the center offset by 10 drawing units times the scale. The note text then
        /// refers to this entity's property, reactors are set both ways and the host view
        /// references the note.
        /// </summary>
        public void RebuildMarkNoteOnlyAsmOcc(KmAsmOccInst originAsmOcc = null)
        {
            if (Is3d)
                return;

            if (!m_MarkNoteID.IsNull)
            {
                McObjectManager.Erase(MarkNoteID);
                m_MarkNoteID = McObjectId.Null;
            }

            if (!m_isObjMarkNote || m_markNoteType != AsmMarkNoteType.AsmOccMark)
                return;

            double dbScaleStyle = McObjectManager.CurrentStyle.Scale;

            bool bInColl = HostViewInst is KmJointInstance;

            Point3d centrPnt;
            GetCentrObj(ID, out centrPnt);

            McEntity noteEnt = null;
            //From origin source
            if (originAsmOcc != null)
            {
                var originMarkNote = originAsmOcc.MarkNoteID.GetObject() as McNotePosition;
                if (originMarkNote != null)
                {
                    McDbEntity tmpDbEntity = originMarkNote.DbEntity.Clone() as McDbEntity;
                    if (tmpDbEntity != null)
                    {
                        Matrix3d tfmToSrc = KmUtil.GetMatrixFromTo(originAsmOcc, this, true);
                        tmpDbEntity.Transform(tfmToSrc);

                        McNotePosition restoringMarkNote = tmpDbEntity.Entity as McNotePosition;

                        Point3d newOriginPointLeader = Point3d.Origin;
                        if (restoringMarkNote.Leader.Count > 0)
                        {
                            var childs = restoringMarkNote.Leader.Childs;
                            if (childs.Count > 0)
                            {
                                Matrix3d tfmToDst = KmUtil.GetMatrixFromTo(originAsmOcc, this, false);
                                // For a mirroring mapping the leader start is taken from the
                                // original note's first segment, mapped, and the text origin is
                                // put at that start plus the original segment vector; otherwise
                                // the clone's own first segment start is used.
                                if (tfmToDst.IsMirroring())
                                {
                                    var origChilds = originMarkNote.Leader.Childs;
                                    if (origChilds.Count > 0)
                                    {
                                        newOriginPointLeader = origChilds[0].Start.TransformBy(tfmToDst);
                                        var vecByOrigSeg = origChilds[0].End - origChilds[0].Start;
                                        restoringMarkNote.Origin = newOriginPointLeader + vecByOrigSeg;
                                    }
                                }
                                else
                                    newOriginPointLeader = childs[0].Start;

                                // The cloned first segment is removed because its attachment
                                // belongs to the original occurrence; a new one is attached to
                                // this entity below.
                                restoringMarkNote.Leader.DelSegment(0);
                            }
                        }

                        bool forAtach = false;
                        McGeomParam gp = DbEntity.GetParamAtPoint(newOriginPointLeader);
                        if (gp != null)
                        {
                            restoringMarkNote.Leader.AddSegmentToObject(newOriginPointLeader, gp);
                            forAtach = true;
                        }

                        if (forAtach)
                        {
                            // When the cloned note cannot be added to the document, noteEnt ends
                            // up null and a new note is created below.
                            if (!McObjectManager.Add2Document(restoringMarkNote.DbEntity))
                            {
                                //If cloning of original note failed, need create new Note for object
                                restoringMarkNote = null;
                            }

                            noteEnt = restoringMarkNote;
                        }
                    }
                }
            }

            //New Mark Note
            if (noteEnt == null)
            {
                Point3d targetPoint = centrPnt;
                if (bInColl)
                {
                    // In a joint view the note uses the entity's scale instead of the current
                    // style scale and points at the part inside the frame.
                    dbScaleStyle = this.DbEntity.Scale;
                    Point3d point_for_note_in_jnt;
                    if (GetPoint4NoteInJointIns_dcs(ID, out point_for_note_in_jnt))
                    {
                        targetPoint = point_for_note_in_jnt;
                    }
                }

                // With scale 2 and a center at (0,0,0) the text origin is (20,20,0).
                Point3d origin = targetPoint + new Vector3d(
                    10.0 * dbScaleStyle,
                    10.0 * dbScaleStyle, 0);

                McNotePosition mnp = new McNotePosition();
                if (bInColl)
                {
                    mnp.DbEntity.Scale = this.DbEntity.Scale;
                }

                mnp.Origin = origin;

                // The leader attaches to this entity when a parameter can be found at the target
                // point, and is otherwise a free segment up to the text origin.
                McGeomParam gp = DbEntity.GetParamAtPoint(targetPoint);
                if (gp != null)
                {
                    mnp.Leader.AddSegmentToObject(targetPoint, gp);
                }
                else
                {
                    mnp.Leader.AddSegment(targetPoint, origin);
                }

                if (!McObjectManager.Add2Document(mnp.DbEntity))
                    return;

                mnp.Arrow = Arrows.None;

                noteEnt = mnp;
            }

            if (noteEnt != null)
            {
                // The whole note refers to "grptypename" unless the content type is SrcAsmMark,
                // which uses "prtpos"; SetMarkNoteType keeps SrcObjDesignation out of this mode.
                string strPropDesignObj = "grptypename";

                if (m_markContentType == KmAsmOccInst.AsmMarkContentType.SrcAsmMark)
                    strPropDesignObj = "prtpos";

                string propNameTextNote = "String1";
                // A reference to the chosen property of this entity is inserted into the note's
                // "String1" text.
                string strTextSrcB = ((noteEnt.DbEntity.ObjectProperties.GetValueEx(propNameTextNote, "")).ToString());
                RichText richTextSrcB = new RichText(strTextSrcB);
                richTextSrcB.InsertReference(DbEntity.Entity, strPropDesignObj, propNameTextNote, noteEnt);

                m_MarkNoteID = noteEnt.ID;

                //Internal reactor
                DbEntity.AddReactor(m_MarkNoteID, true);
                noteEnt.DbEntity.AddReactor(ID, true);

                var viewDst = HostViewInst;
                if (viewDst != null)
                {
                    viewDst.ReferenceDesignObject(m_MarkNoteID);
                }
            }
        }

        /// <summary>
        /// After applying all the conditions - transformations + selection + multi-single
        /// </summary>
        public void RebuildMarkNote()
        {
            // Rebuilds both sets with no original occurrence and no object filter, so each
            // existing per-object note is erased and, in per-object mode, recreated.
            RebuildMarkNoteOnlyAsmOcc();
            RebuildMarkNoteToAllObjs(null, null);
        }

        public void RebuildMarkNoteToAllObjs()
        {
            RebuildMarkNoteToAllObjs(null, null);
        }

        /// <summary>
        /// 2D only. Each record's current note is erased and reset when marks are off, when objsIds
        /// is null, or in AsmOccMark mode (notes that belong to originAsmOcc are only detached);
        /// otherwise only records listed in objsIds lose their note, and the others keep it and are
        /// skipped. In per-object mode every remaining record without a note then gets a position
        /// or linear note, depending on the kind of note the source object itself carries.
        /// </summary>
        public void RebuildMarkNoteToAllObjs(HashSet<McObjectId> objsIds, KmAsmOccInst originAsmOcc)
        {
            m_bNeedRebuildNote = false;

            if (Is3d)
                return;

            Matrix3d ecs;
            GetECS(out ecs);
            Matrix3d offset = GetOriginPtObjTfmWORotation();
            Matrix3d toWorld = offset.PreMultiplyBy(ecs);

            foreach (ObjMarkNoteIDs objToNoteId in m_objMarkNoteIDs)
            {
                McObjectId targetNoteId = objToNoteId.MarkNoteID;
                if (!targetNoteId.IsNull)
                {
                    // Records outside objsIds that hold a note are skipped entirely, so a partial
                    // rebuild leaves their notes untouched.
                    if (!this.m_isObjMarkNote || objsIds == null || m_markNoteType == AsmMarkNoteType.AsmOccMark)
                    {
                        if (originAsmOcc == null || !originAsmOcc.ContainsMarkNoteID(objToNoteId.MarkNoteID))
                        {
                            McObjectManager.Erase(objToNoteId.MarkNoteID);
                        }
                        objToNoteId.Reset();
                    }
                    else
                    {
                        if (objsIds == null)
                            continue;
                        if (!objsIds.Contains(objToNoteId.ObjID))
                            continue;
                        McObjectManager.Erase(objToNoteId.MarkNoteID);
                        objToNoteId.Reset();
                    }
                }
                else
                {
                    // Records without a note are reset and, in per-object mode, get a new note
                    // even when they are not in objsIds.
                    objToNoteId.Reset();
                }

                if (m_isObjMarkNote && m_markNoteType != AsmMarkNoteType.AsmOccMark)
                {
                    var srcEnt = objToNoteId.ObjID.GetObjectOfType<McEntity>();
                    // Bars, grids and areas use "rfMarkValue" for their text in SrcObjDesignation
                    // mode.
                    bool isRfBarInst = srcEnt is RfBarInstance || srcEnt is RfGridInstance || srcEnt is RfAreaInstance;

                    // Distributions get no note, and neither do source objects that no longer
                    // exist.
                    if (!(srcEnt is RfDistributionInstance) && srcEnt != null)
                    {
                        McObjectId idNote = McObjectId.Null;

                        // The source object's own note decides which kind of note the occurrence
                        // creates: a linear note when that note is linear, otherwise a position
                        // note.
                        var srcKmIns = srcEnt as IKmGenericObjInst;
                        if (srcKmIns != null && srcKmIns.GetDbEntity() != null)
                        {
                            idNote = srcKmIns.MarkNoteID;
                        }
                        else
                        {
                            var rfBarIns = srcEnt as RfBarInstance;
                            if (rfBarIns != null)
                            {
                                idNote = rfBarIns.MarkNoteID;
                            }

                            var rfConstrIns = srcEnt as RfGridInstance;
                            if (rfConstrIns != null)
                            {
                                idNote = rfConstrIns.HorizontalDistribution.MarkNoteID;
                            }

                            var rfAreaIns = srcEnt as RfAreaInstance;
                            if (rfAreaIns != null)
                            {
                                idNote = rfAreaIns.HorizontalDistrib.MarkNoteID;
                            }
                        }

                        McEntity origMarkNote = null;
                        // KmPileInst sources get a position note while there is no whole note; the
                        // new object here only selects that path.
                        if (srcKmIns is KmPileInst && MarkNoteID.IsNull)
                        {
                            origMarkNote = new McNotePosition();
                        }
                        else if (!idNote.IsNull)
                        {
                            origMarkNote = idNote.GetObjectOfType<McEntity>();
                        }

                        KmJointInstance jntInstDst = HostViewInst as KmJointInstance;

                        if (jntInstDst != null)
                        {
                            // In a joint view, source objects whose bounds, mapped to world, do
                            // not touch the joint's bounds get no note.
                            BoundBlock srcObjBndBlkInJntCoord = srcEnt.DbEntity.BoundingBox;
                            //Transforming bounding block of source object to the current joint instance ECS
                            srcObjBndBlkInJntCoord = srcObjBndBlkInJntCoord.TransformBy(toWorld);

                            if (jntInstDst.DbEntity.BoundingBox.IsDisjoint(srcObjBndBlkInJntCoord))
                                continue;
                        }

                        Point3d origPntObj = Point3d.Origin;
                        Point3d targetTextPnt = Point3d.Origin;
                        McEntity tempMark = null;

                        //Only idNote.IsNull || McNotePosition
                        if (origMarkNote == null || origMarkNote is McNotePosition)
                        {
                            GetCentrObj(objToNoteId.ObjID, out origPntObj);

                            double dbScaleStyle = McObjectManager.CurrentStyle.Scale;
                            if (jntInstDst != null)
                            {
                                Point3d point_for_note_in_jnt;
                                if (GetPoint4NoteInJointIns_dcs(objToNoteId.ObjID, out point_for_note_in_jnt))
                                {
                                    origPntObj = point_for_note_in_jnt;
                                }
                                dbScaleStyle = this.DbEntity.Scale;
                            }

                            // The note text sits 10 drawing units times the scale right and up
                            // from the leader start.
                            targetTextPnt = origPntObj + new Vector3d(
                                10.0 * dbScaleStyle,
                                10.0 * dbScaleStyle, 0);

                            McNotePosition srcNote = null;

                            origPntObj.TransformBy(toWorld);

                            // Copy path: the original occurrence's note for the same source object
                            // is cloned, moved and attached as for the whole note; when the
                            // original has no position note for it the object is skipped.
                            if (originAsmOcc != null)
                            {
                                var origObjMarkNoteId = originAsmOcc.GetObjMarkNoteIdByObjId(objToNoteId.ObjID);
                                if (origObjMarkNoteId != null)
                                {
                                    var origMarkNoteSymbl = origObjMarkNoteId.MarkNoteID.GetObject() as McNotePosition;
                                    if (origMarkNoteSymbl == null)
                                        continue;

                                    McDbEntity tmpDbEntity = origMarkNoteSymbl.DbEntity.Clone() as McDbEntity;
                                    if (tmpDbEntity != null)
                                    {
                                        Matrix3d tfmToSrc = KmUtil.GetMatrixFromTo(originAsmOcc, this, true);
                                        tmpDbEntity.Transform(tfmToSrc);

                                        McNotePosition restoringMarkNote = tmpDbEntity.Entity as McNotePosition;

                                        Point3d newOriginPointLeader = Point3d.Origin;
                                        if (restoringMarkNote.Leader.Count > 0)
                                        {
                                            var childs = restoringMarkNote.Leader.Childs;
                                            if (childs.Count > 0)
                                            {
                                                Matrix3d tfmToDst = KmUtil.GetMatrixFromTo(originAsmOcc, this, false);
                                                if (tfmToDst.IsMirroring())
                                                {
                                                    var origChilds = origMarkNoteSymbl.Leader.Childs;
                                                    if (origChilds.Count > 0)
                                                    {
                                                        newOriginPointLeader = origChilds[0].Start.TransformBy(tfmToDst);
                                                        var vecByOrigSeg = origChilds[0].End - origChilds[0].Start;
                                                        restoringMarkNote.Origin = newOriginPointLeader + vecByOrigSeg;
                                                    }
                                                }
                                                else
                                                    newOriginPointLeader = childs[0].Start;

                                                restoringMarkNote.Leader.DelSegment(0);
                                            }
                                        }

                                        objToNoteId.Reset();
                                        objToNoteId.StartPntMarkNote = newOriginPointLeader;
                                        objToNoteId.MarkNoteID = restoringMarkNote.ID;

                                        bool forAttach = false;
                                        McGeomParam gp = DbEntity.GetParamAtPoint(newOriginPointLeader);
                                        if (gp != null)
                                        {
                                            restoringMarkNote.Leader.AddSegmentToObject(newOriginPointLeader, gp);
                                            forAttach = true;
                                        }

                                        if (forAttach)
                                        {
                                            if (!McObjectManager.Add2Document(restoringMarkNote.DbEntity))
                                            {
                                                continue;
                                            }

                                            tempMark = restoringMarkNote;
                                            objToNoteId.MarkNoteID = restoringMarkNote.ID;
                                        }
                                    }
                                }
                            }

                            // New position note when no clone was made or attaching it failed;
                            // Arrow is set to none before the note is added to the document.
                            if (tempMark == null)
                            {
                                srcNote = new McNotePosition();
                                srcNote.DbEntity.Scale = dbScaleStyle;
                                srcNote.Origin = targetTextPnt;

                                objToNoteId.StartPntMarkNote = origPntObj;
                                objToNoteId.MarkNoteID = srcNote.ID;

                                McGeomParam gp = DbEntity.GetParamAtPoint(origPntObj);
                                if (gp != null)
                                {
                                    srcNote.Leader.AddSegmentToObject(origPntObj, gp);
                                }
                                else
                                {
                                    srcNote.Leader.AddSegment(origPntObj, targetTextPnt);
                                }

                                srcNote.Arrow = Arrows.None;

                                if (!McObjectManager.Add2Document(srcNote.DbEntity))
                                {
                                    continue;
                                }

                                tempMark = srcNote;
                            }
                        }
                        else if (origMarkNote is McNoteLinearMark)
                        {
                            McNoteLinearMark srcNote = null;

                            bool rebuildInCopiedFlag = false;

                            // Copy path for linear notes: the original note is cloned and moved,
                            // and its first and second points become the record's start and end;
                            // its text position is kept.
                            if (originAsmOcc != null)
                            {
                                var origMarkNoteSymbl = originAsmOcc.GetObjMarkNoteIdByObjId(objToNoteId.ObjID).MarkNoteID.GetObject() as McNoteLinearMark;
                                if (origMarkNoteSymbl == null)
                                    continue;

                                McDbEntity tmpDbEntity = origMarkNoteSymbl.DbEntity.Clone() as McDbEntity;
                                if (tmpDbEntity != null)
                                {
                                    Matrix3d tfmToSrc = KmUtil.GetMatrixFromTo(originAsmOcc, this, false);
                                    tmpDbEntity.Transform(tfmToSrc);

                                    srcNote = tmpDbEntity.Entity as McNoteLinearMark;
                                    origPntObj = srcNote.FirstPnt;
                                    targetTextPnt = srcNote.SecondPnt;

                                    rebuildInCopiedFlag = true;
                                }
                            }
                            else
                            {
                                // A new linear note spans the KmObjectInstance start and end
                                // mapped to world; for other sources both points stay at the
                                // origin.
                                srcNote = new McNoteLinearMark();

                                var originKmEntity = srcEnt as KmObjectInstance;
                                if (originKmEntity != null)
                                {
                                    origPntObj = originKmEntity.GetStart().TransformBy(toWorld);
                                    targetTextPnt = originKmEntity.GetEnd().TransformBy(toWorld);
                                }
                            }

                            objToNoteId.StartPntMarkNote = origPntObj;
                            objToNoteId.EndPntMarkNote = targetTextPnt;
                            objToNoteId.MarkNoteID = srcNote.ID;

                            srcNote.FirstPnt = origPntObj;
                            srcNote.SecondPnt = targetTextPnt;

                            // In a joint view the text goes to the part inside the frame;
                            // otherwise a new note puts it at the midpoint, e.g. (0,0,0) to
                            // (10,0,0) gives (5,0,0).
                            if (jntInstDst != null)
                            {
                                srcNote.DbEntity.Scale = this.DbEntity.Scale;
                                Point3d point_for_note_in_jnt;
                                if (GetPoint4NoteInJointIns_dcs(objToNoteId.ObjID, out point_for_note_in_jnt))
                                {
                                    srcNote.PntText = point_for_note_in_jnt;
                                }
                            }
                            else if (!rebuildInCopiedFlag)
                            {
                                var vec2 = targetTextPnt - origPntObj;
                                srcNote.PntText = origPntObj + (vec2 / 2);
                            }

                            // Each end attaches to this entity when a parameter can be found
                            // there, which lets OnGetPointAtParam move the ends with the
                            // occurrence.
                            McGeomParam gpfst = DbEntity.GetParamAtPoint(origPntObj);
                            if (gpfst != null)
                                srcNote.FirstGeomParam = gpfst;

                            McGeomParam gpsec = DbEntity.GetParamAtPoint(targetTextPnt);
                            if (gpsec != null)
                                srcNote.SecondGeomParam = gpsec;

                            if (!McObjectManager.Add2Document(srcNote.DbEntity))
                            {
                                continue;
                            }

                            tempMark = srcNote;
                        }

                        if (tempMark != null)
                        {
                            //obj to note
                            string strPropObj = "";
                            var ent = srcEnt;
                            // SrcObjDesignation refers to the source object's own mark property;
                            // the two assembly content types refer to this entity's "grptypename"
                            // or "prtpos".
                            if (m_markContentType == KmAsmOccInst.AsmMarkContentType.SrcObjDesignation)
                            {
                                ent = srcEnt;
                                if (isRfBarInst)
                                    strPropObj = "rfMarkValue";
                                else if (srcKmIns != null)
                                    strPropObj = srcKmIns.PropNameForMarkNote;
                            }
                            else if (m_markContentType == KmAsmOccInst.AsmMarkContentType.SrcAsmName)
                            {
                                ent = DbEntity.Entity;
                                strPropObj = "grptypename";
                            }
                            else if (m_markContentType == KmAsmOccInst.AsmMarkContentType.SrcAsmMark)
                            {
                                ent = DbEntity.Entity;
                                strPropObj = "prtpos";
                            }

                            string propNameTextNote = "String1";
                            string strTextSrcB = ((tempMark.DbEntity.ObjectProperties.GetValueEx(propNameTextNote, "")).ToString());
                            RichText richTextSrcB = new RichText(strTextSrcB);
                            richTextSrcB.InsertReference(ent, strPropObj, propNameTextNote, tempMark);

                            McObjectId tempId = tempMark.ID;

                            // Reactors go both ways and the host view references the note, as for
                            // the whole note.
                            DbEntity.AddReactor(tempId, true);
                            tempMark.DbEntity.AddReactor(ID, true);

                            var viewDst = HostViewInst;
                            if (viewDst != null)
                            {
                                viewDst.ReferenceDesignObject(tempId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a world point to the source object drawn nearest to it: the point goes into the
        /// local frame through the inverse ECS, the entity is updated first when modified so
        /// BeforeCutGeometry is current, and the nearest geometry's marker is looked up in
        /// m_arrObjIdToLastGsm. Null when no range contains it.
        /// </summary>
        McObjectId GetOriginObjByPoint(Point3d targetPnt_dcs)
        {
            double minDist = double.MaxValue;
            int gsMarker = -1;

            //Find gsMarker by point - and return id
            Matrix3d ecs;
            GetECS(out ecs);
            Point3d targetPoint_ecs = targetPnt_dcs.TransformBy(ecs.Inverse());

            if (DbEntity.IsModified)
                DbEntity.Update();

            foreach (EntityGeometry geom in this.BeforeCutGeometry)
            {
                double dist = geom.DistanceTo(targetPoint_ecs, true);
                if (dist < minDist)
                {
                    minDist = dist;
                    gsMarker = geom.GSMarker;
                }
            }

            if (gsMarker >= 0 && m_arrObjIdToLastGsm != null)
            {
                int last = -1, first = -1;

                foreach (Id_n_Int id_gsmMarkers in m_arrObjIdToLastGsm)
                {
                    if (id_gsmMarkers != null && !id_gsmMarkers.ObjID.IsNull)
                    {
                        first = id_gsmMarkers.Firstgsm;
                        last = id_gsmMarkers.Lastgsm;
                        if (first >= 0 && gsMarker >= first && gsMarker <= last)
                            //объект, который ближе всех к указанной точке
                            return id_gsmMarkers.ObjID;
                    }
                }
            }

            return McObjectId.Null;
        }

        /// <summary>
        /// Enum-to-text for the "asmMarkText" property list; the text defaults to the
        /// source-assembly name and false comes back for any value outside the enum.
        /// </summary>
        bool MarkContentTypeConvertToString(AsmMarkContentType contentType, out string strTypeContent)
        {
            strTypeContent = Resources.Strings.NameSrcAsm;

            if (contentType == AsmMarkContentType.SrcAsmName)
                return true;
            else if (contentType == AsmMarkContentType.SrcObjDesignation)
            {
                strTypeContent = Resources.Strings.ObjectDesignation;
                return true;
            }
            else if (contentType == AsmMarkContentType.SrcAsmMark)
            {
                strTypeContent = Resources.Strings.AssmMark;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Text-to-enum for values chosen in the property list; unknown text leaves SrcAsmName and
        /// returns false, which _SetPropertyValue reports as a failed write.
        /// </summary>
        bool MarkContentTypeConvertToEnum(string strTypeContent, out AsmMarkContentType typeContent)
        {
            typeContent = AsmMarkContentType.SrcAsmName;

            if (strTypeContent == Resources.Strings.NameSrcAsm)
                return true;
            else if (strTypeContent == Resources.Strings.ObjectDesignation)
            {
                typeContent = AsmMarkContentType.SrcObjDesignation;
                return true;
            }
            else if (strTypeContent == Resources.Strings.AssmMark)
            {
                typeContent = AsmMarkContentType.SrcAsmMark;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enum-to-text for the "asmMarkType" property; defaults to the whole-assembly text and
        /// returns false for values outside the enum.
        /// </summary>
        bool MarkNoteTypeConvertToString(AsmMarkNoteType markType, out string sMarkType)
        {
            sMarkType = Resources.Strings.AOMarkAsm;
            if (markType == AsmMarkNoteType.AsmOccMark)
            {
                return true;
            }
            else if (markType == AsmMarkNoteType.AllObjMarks)
            {
                sMarkType = Resources.Strings.AOMarkAsmObj;
                return true;
            }

            return false;

        }

        /// <summary>
        /// Text-to-enum for "asmMarkType"; unknown text leaves AsmOccMark and returns false.
        /// </summary>
        bool MarkNoteTypeConvertToEnum(string sMarkType, out AsmMarkNoteType markType)
        {
            markType = AsmMarkNoteType.AsmOccMark;

            if (sMarkType == Resources.Strings.AOMarkAsm)
                return true;
            else if (sMarkType == Resources.Strings.AOMarkAsmObj)
            {
                markType = AsmMarkNoteType.AllObjMarks;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Writes the unit mass, the total mass and the unique-for-bill flag onto the insertion
        /// node; nothing happens without an insertion node or source group.
        /// </summary>
        private void UpdateInsNodeProps()
        {
            McInsertionNode inNode = InsertionNode;
            KmGroup srcGroup = SrcGroup;
            if (inNode != null && srcGroup != null)
            {
                double mass = srcGroup.CalculateMass(true);
                inNode.ObjectProperties["asmMass"] = mass;
                inNode.ObjectProperties["asmAllMass"] = GetMassAllAsmOccs(mass);
                inNode.ObjectProperties["UniqBoE"] = IsUniqForBillOfEls;
            }
        }

        /// <summary>
        /// Reads the stored "asmMass" from the insertion node (-1 when missing) and recomputes it
        /// from the source group when that value is below 0; without an insertion node it is 0.
        /// </summary>
        public double MassAsmOcc
        {
            get
            {
                double val = 0.0;
                var inNode = InsertionNode;
                if (inNode != null)
                {
                    val = (double)inNode.ObjectProperties.GetValueEx("asmMass", -1.0);
                    if (Util.FLT(val, 0.0, KmUtil.dTol))
                    {
                        var srcGroup = SrcGroup;
                        if (srcGroup != null)
                        {
                            val = srcGroup.CalculateMass(true);
                        }
                    }
                }

                return val;
            }
        }

        /// <summary>
        /// Unit mass times the number of occurrences of the source group within the host group;
        /// e.g. 12.5 with 4 occurrences gives 50. A non-positive argument means "use MassAsmOcc",
        /// and a count of 0 leaves the unit mass unchanged.
        /// </summary>
        public double GetMassAllAsmOccs(double dVal = -1.0)
        {
            var hostGrp = HostGroup;
            var srcGroup = SrcGroup;

            if (Util.FLE(dVal, 0.0, KmUtil.dTol))
            {
                dVal = MassAsmOcc;
            }

            int n = srcGroup.GetCountOfContainingAsmOccs(true, hostGrp);
            if (n > 0)
                dVal *= n;

            return dVal;
        }

        /// <summary>
        /// A real change rebuilds the whole note and the notes of all source objects so their text
        /// refers to the new property.
        /// </summary>
        private void SetMarkContentType(AsmMarkContentType newVal)
        {
            if (m_markContentType == newVal)
                return;

            TryModify(false);
            m_markContentType = newVal;
            RebuildMarkNoteOnlyAsmOcc();
            RebuildMarkNoteToAllObjs(
                m_objIds,
                null);
        }

        /// <summary>
        /// SrcObjDesignation is not offered for a single whole note, so switching to AsmOccMark
        /// falls back to SrcAsmName before both sets are rebuilt.
        /// </summary>
        private void SetMarkNoteType(AsmMarkNoteType newVal)
        {
            if (m_markNoteType == newVal)
                return;

            TryModify(false);
            m_markNoteType = newVal;

            if (m_markNoteType == KmAsmOccInst.AsmMarkNoteType.AsmOccMark &&
                m_markContentType == AsmMarkContentType.SrcObjDesignation)
                m_markContentType = AsmMarkContentType.SrcAsmName;

            RebuildMarkNote();
        }

        /// <summary>
        /// Switching on rebuilds the notes of the current mode; switching off erases the whole note
        /// through RebuildMarkNote and then every per-object note through
        /// ClearAndUpdObjdMarkNoteIds, leaving fresh empty records.
        /// </summary>
        private void SetMarkNote(bool bNewVal)
        {
            if (m_isObjMarkNote == bNewVal)
                return;

            TryModify(false);

            m_isObjMarkNote = bNewVal;
            if (bNewVal &&
                m_markNoteType == AsmMarkNoteType.AsmOccMark &&
                m_markContentType == AsmMarkContentType.SrcObjDesignation)
                m_markContentType = AsmMarkContentType.SrcAsmName;

            RebuildMarkNote();

            if (!m_isObjMarkNote)
            {
                ClearAndUpdObjdMarkNoteIds();
            }
        }
        public bool IsMarkNote
        {
            get
            {
                return m_isObjMarkNote;
            }
        }

        /// <summary>
        /// Applies the same matrix to every attached per-object note and to the whole note; ids
        /// that no longer resolve are skipped.
        /// </summary>
        public void TransformMarkNotes(Matrix3d tfm)
        {
            foreach (ObjMarkNoteIDs objMarkNoteId in m_objMarkNoteIDs)
            {
                McDbEntity ent;
                if (!objMarkNoteId.MarkNoteID.IsNull)
                {
                    ent = objMarkNoteId.MarkNoteID.GetObjectOfType<McDbEntity>();
                    if (ent != null)
                    {
                        ent.Transform(tfm);
                    }
                }
            }

            if (!m_MarkNoteID.IsNull)
            {
                McDbEntity ent = m_MarkNoteID.GetObjectOfType<McDbEntity>();
                if (ent != null)
                {
                    ent.Transform(tfm);
                }
            }
        }

        /// <summary>
        /// Stores the group's guid and marks the entity modified only when it changes.
        /// </summary>
        private void SetSrcGroupId(McObjectId newId)
        {
            if (m_IdSrcGroup == newId.ToGuid())
                return;

            TryModify(false);
            m_IdSrcGroup = newId.ToGuid();
        }

        /// <summary>
        /// Accepts only a view instance: puts a reactor on it, takes its group's guid, schedules an
        /// id refresh and records 2D or 3D in m_i3d. False when the id is unchanged or not a view.
        /// </summary>
        private bool SetSourceViewId(McObjectId newId)
        {
            if (m_viewSrcID == newId)
                return false;

            TryModify(false);

            var en = newId.GetObjectOfType<McEntity>();
            if (en != null && en is KmViewInstance)
            {
                en.DbEntity.AddReactor(ID, true);
                m_viewSrcID = newId;
                KmViewInstance srcViewInst = en as KmViewInstance;
                SetSrcGroupId(srcViewInst.HostKmGroup.PrjNode.ID);
                m_bNeedUpdatesIds = true;

                m_i3d = srcViewInst.Is3d ? 1 : -1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when there are source objects and every one that still exists lives in
        /// document idDoc; ids that no longer resolve do not count against it.
        /// </summary>
        public bool CheckDocForInclObjs(McObjectId idDoc)
        {
            if (m_objIds == null || m_objIds.Count < 1)
                return false;
            foreach (var id in m_objIds)
            {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null && ent.DocumentID != idDoc)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects placing an assembly where it would contain itself: false when srcGroup is dstGrp
        /// or appears among the groups above it. The walk goes level by level through the "asms"
        /// groupings and parent groups; null parents are skipped, so it ends once a level adds no
        /// groups. Example: source A, target C, C linked into B's "asms", B's parent A gives false.
        /// </summary>
        public static bool ValidateSrcAndDstGroups(KmGroup srcGroup, KmGroup dstGrp)
        {
            if (srcGroup.Equals(dstGrp))
                return false;

            HashSet<KmGroup> hostGrps = new HashSet<KmGroup> { dstGrp };

            while (hostGrps.Count > 0)
            {
                HashSet<KmGroup> newHostGrps = new HashSet<KmGroup>();

                foreach (KmGroup kmGrp in hostGrps)
                {
                    if (kmGrp == null)
                        continue;
                    if (srcGroup == kmGrp)
                    {
                        return false;
                    }

                    foreach (var nodeGrp in kmGrp.PrjNode.GroupedBy("asms"))
                    {
                        KmGroup tmpGrp = new KmGroup(nodeGrp.Parent);
                        if (kmGrp == tmpGrp)
                            continue;
                        if (!newHostGrps.Contains(tmpGrp))
                            newHostGrps.Add(tmpGrp);
                    }

                    if (!newHostGrps.Contains(kmGrp.ParentGroup))
                        newHostGrps.Add(kmGrp.ParentGroup);
                }

                hostGrps = newHostGrps;
            }

            return true;
        }

        /// <summary>
        /// The source view can be set only while the previous one no longer exists; the new view
        /// must contain objects and, when a host view is known, pass the group check.
        /// </summary>
        public bool SetSourceData(McObjectId newSrcViewId)
        {
            if (m_viewSrcID == newSrcViewId)
                return true;

            if (!m_viewSrcID.IsNull && m_viewSrcID.GetObjectOfType<KmViewInstance>() != null)
            {
                KmUtil.DbgErrMsg("TODO: Cannot change the source group more than once");
                return false;
            }

            KmViewInstance srcViewInst = newSrcViewId.GetObjectOfType<KmViewInstance>();
            if (srcViewInst == null)
                return false;

            var testCndt = srcViewInst.GetAllContainedObjIds();
            if (testCndt.Count < 1)
                return false;

            //Different host views can contain only different source views
            var srcGroup = srcViewInst.HostKmGroup;
            var curDstHostView = HostViewInst;
            if (curDstHostView != null && !ValidateSrcAndDstGroups(srcGroup, HostGroup))
            {
                return false;
            }

            if (!SetSourceViewId(newSrcViewId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes "UniqBoE" only when the value changes; false without an insertion node.
        /// </summary>
        public bool SetIsUniqForBillOfEls(bool bNewVal)
        {
            if (SrcGroup.PrjNode == null)
                return false;

            if (IsUniqForBillOfEls != bNewVal)
            {
                var inNode = InsertionNode;
                if (inNode == null)
                    return false;
                inNode.ObjectProperties["UniqBoE"] = bNewVal;
            }

            return true;
        }

        /// <summary>
        /// A null view is accepted only while the object is being copied, and then clears the host.
        /// Otherwise the groups are validated (once a source group is known), the occurrence is
        /// removed from the old view's content and added to the new one.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;
                else
                {
                    TryModify(false);
                    m_IdHostView = McObjectId.Null;
                    return true;
                }
            }

            var oldViewInst = HostViewInst;

            var view = viewInst.KmV;
            if (m_IdSrcGroup != System.Guid.Empty && !ValidateSrcAndDstGroups(SrcGroup, view.HostKmGroup))
                return false;

            if (!TryModify(false))
                return false;

            if (oldViewInst != null)
            {
                oldViewInst.KmV.RemoveKmObjectById(ID, oldViewInst);
            }

            m_IdHostView = viewInst.ID;
            view?.AddKmObjectById(ID);
            return true;
        }

        #endregion 

        #region - Tags of Interfaces -
        /// <summary>
        /// An occurrence always counts as placed.
        /// </summary>
        public bool IsPlaced { get { return true; } }

        /// <summary>
        /// No own property names the mark text; the note code uses "grptypename" or "prtpos"
        /// directly.
        /// </summary>
        public string PropNameForMarkNote
        {
            get
            {
                return "";
            }
        }

        public bool InPlaceMode
        {
            get
            {
                return false;
            }
        }
        public void SetMarkNoteContent()
        {

        }

        /// <summary>
        /// Edit geometry is the whole entity exploded.
        /// </summary>
        public List<EntityGeometry> GetEditGeoms()
        {
            return this.DbEntity.Explode();
        }
        public void GetGrips(GripPointsInfo info)
        {
            GetGripPoints(info);
        }

        public void SetIsPlaced(bool newVal)
        {

        }

        public McDbEntity GetDbEntity()
        {
            return this.DbEntity;
        }
        #endregion

        #region - Tags of interface IKmObjectWithSolidBody-

        /// <summary>
        /// Besides the base change tracking, a geometry change in 3D schedules a solid rebuild on
        /// the next OnUpdate and flags the 3D solid extension; the Geom flag is then added to the
        /// entity's changes.
        /// </summary>
        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);

            bool bGeomChanged = (changesMask & (uint)McDbObject.ObjChangesType.Geom) != 0;
            if (this.Is3d && bGeomChanged)
            {
                m_bGeomChanged = true;
                this.m_3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;
            }
            if (bGeomChanged)
                this.DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);

        }

        /// <summary>
        /// The entity is marked modified before conversion; only a successful conversion resets the
        /// placement to identity.
        /// </summary>
        public bool Make2D()
        {
            TryModify(true);

            if (!m_3dImpl.Make2D())
                return false;

            m_tfm = Matrix3d.Identity;

            return true;
        }

        public SolidBody GetSolidBody()
        {
            return GetSolidBody(false);
        }
        /// <summary>
        /// Rebuilds the solid body from the source objects' own bodies, moved so the origin
        /// object's base point lands at the origin. Each source with a non-conditional, non-empty
        /// body has its body cloned, transformed by its ECS and the alignment, colored, and
        /// appended. Returns false when the result stays empty; the grip-editing substitutes are
        /// cleared in every case.
        /// </summary>
        public bool BuildSolidBody(SolidBody solidBody)
        {
            try
            {
                if (solidBody == null)
                    return false;
                solidBody.Clear(true);

                // выравнивание

                Matrix3d alignTransform = Matrix3d.Identity;
                var baseObjForOriginPnt = m_objIDForOriginPoint.GetObjectOfType<McDbEntity>();
                if (baseObjForOriginPnt != null)
                {
                    Matrix3d tfmOrign = baseObjForOriginPnt.GetEcsTransform();
                    // E.g. an origin object based at (100,50,0) gives a displacement of
                    // (-100,-50,0).
                    alignTransform = Matrix3d.Displacement(Point3d.Origin - Point3d.Origin.TransformBy(tfmOrign));
                }

                // формирование тела

                foreach (var kmBarId in m_objIds)
                {
                    McDbEntity bar = null;
                    // A grip-editing substitute with the same id is preferred over the database
                    // object.
                    if (!m_gripEditingObjects.TryGetValue(kmBarId, out bar))
                        bar = kmBarId.GetObjectOfType<McDbEntity>();
                    if (bar != null)
                    {
                        var factory = bar.Entity as IKmObjectWithSolidBody;
                        if (factory != null && !factory.HasConditionalView)
                        {
                            var fmnBody = factory.GetSolidBody(true);
                            if (!fmnBody.IsEmpty)
                            {
                                fmnBody = fmnBody.Clone() as SolidBody;

                                Matrix3d eui = bar.GetEcsTransform();
                                Matrix3d matrix = eui.PreMultiplyBy(alignTransform);

                                fmnBody.TransformBy(matrix);

                                var kmObjectInstance = factory as KmObjectInstance;
                                if (kmObjectInstance != null)
                                {
                                    kmObjectInstance.ApplyColorsTo3dSolidBody(fmnBody);
                                }
                                else
                                {
                                    var plateInstance = factory as KmPlateInstance;
                                    if (plateInstance != null)
                                        plateInstance.ApplyColorsTo3dSolidBody(fmnBody);
                                }

                                // Colors left as by-object take the source entity's color.
                                if (fmnBody.FacesColor == Colors.ByObject)
                                    fmnBody.FacesColor = bar.Color;

                                if (fmnBody.EdgesColor == Colors.ByObject)
                                    fmnBody.EdgesColor = bar.Color;


                                // Each feature appended from one source is tagged with that
                                // source's guid and its index within the source; appending 3
                                // features after 5 existing ones tags features 5, 6 and 7 with
                                // indices 0, 1 and 2.
                                int iFirstCode = solidBody.NumberOfFeatures;
                                solidBody.AppendModelFrom(fmnBody);
                                int iCodesCount = solidBody.NumberOfFeatures - iFirstCode;
                                for (int i = 0; i < iCodesCount; i++)
                                {
                                    solidBody.SetFeatureUserId(iFirstCode + i, kmBarId.ToGuid());
                                    solidBody.SetFeatureUserIdx(iFirstCode + i, i);

                                    var iCode = solidBody.GetFeatureCode(iFirstCode + i, true);

                                    solidBody.SetFeatureFacesColor(fmnBody.FacesColor, iCode);
                                    solidBody.SetFeatureEdgesColor(fmnBody.EdgesColor, iCode);
                                }
                            }
                        }
                    }
                }

                if (solidBody.IsEmpty)
                    return false;

                return true;
            }
            finally
            {
                m_gripEditingObjects.Clear();
            }
        }

        /// <summary>
        /// Gets the helper's body and builds it only when asked and the body is empty; any
        /// exception gives null.
        /// </summary>
        public SolidBody GetSolidBody(bool bAlsoBuildIt)
        {
            try
            {
                var body = m_3dImpl.GetSolidBody();
                if (bAlsoBuildIt && body.IsEmpty)
                    BuildSolidBody(body);
                return body;
            }
            catch { }

            return null;
        }

        public bool HasConditionalView
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region -- Properties --
        /// <summary>
        /// True only between the start of PlaceObject's host-view selection and its end;
        /// HostViewInst and OnErase read it.
        /// </summary>
        private bool m__bInHostViewSelMode;
        /// <summary>
        /// Text form of the id captured at creation, duplication or file open; after copying it
        /// still names the original object until OnEventEx replaces it.
        /// </summary>
        private string m__strID;

        public bool Is3d
        {
            get
            {
                // Any exception from the 3D helper reads as 2D.
                try
                {
                    if (this.m_3dImpl.Is3d)
                        return true;
                }
                catch { }
                return false;
            }
        }

        #region Mark Note

        /// <summary>
        /// Views that passed IsCorrectViewInst during placement; OnPlace_Point picks among them.
        /// </summary>
        private List<KmViewInstance> m__targetViewInstancesCandidates;

        /// <summary>
        /// Used for asms
        /// </summary>
        public McObjectId MarkNoteID
        {
            get
            {
                return m_MarkNoteID;
            }
            set
            {
                // Setting the same id does nothing; otherwise the entity is marked modified first.
                if (m_MarkNoteID == value)
                    return;

                if (!TryModify(false))
                    return;

                m_MarkNoteID = value;
            }
        }
        #endregion

        #region IKmGenericObjInst Members
        /// <summary>
        /// An occurrence has no generic object of its own.
        /// </summary>
        public IKmGenericObj KmO
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IKmAsmOccInst Members
        public HashSet<McObjectId> ObjsSrcIds
        {
            get { return m_objIds; }
        }

        public McObjectId ObjForOriginPointID
        {
            get
            {
                return m_objIDForOriginPoint;
            }
            set
            {
                // Returns early only when both the new and the stored id are null; any other
                // assignment marks the entity modified, even with the same id.
                if (value.IsNull && m_objIDForOriginPoint == value)
                    return;

                TryModify(false);
                m_objIDForOriginPoint = value;
            }
        }

        public McObjectId SrcViewId
        {
            get
            {
                return m_viewSrcID;
            }
        }

        /// <summary>
        /// Reads "UniqBoE" from the insertion node with true as default; false without an insertion
        /// node.
        /// </summary>
        public bool IsUniqForBillOfEls
        {
            get
            {
                bool bVal = false;

                var inNode = InsertionNode;
                if (inNode != null)
                {
                    bVal = (bool)inNode.ObjectProperties.GetValueEx("UniqBoE", true);
                }

                return bVal;
            }
        }

        /// <summary>
        /// Должен возвращать ноду инстанса объекта в проекте
        /// </summary>
        public McInsertionNode InsertionNode
        {
            get
            {
                // The insertion node is the parent of the entity's project node; null when there
                // is none or reading throws.
                try
                {
                    if (DbEntity.ProjectNode == null)
                        return null;
                    else
                        return DbEntity.ProjectNode.Parent;
                }
                catch { }

                return null;
            }
        }

        /// <summary>
        /// Кол-во одинаковых сборок
        /// </summary>
        public int Count
        {
            // Count, Designation and Name are read from and written to the host group; without a
            // host group reads give 0 or "" and writes do nothing.
            get
            {
                var hostGrp = HostGroup;
                int res = 0;
                if (hostGrp != null)
                {
                    res = hostGrp.Count;
                }

                return res;
            }
            set
            {
                var hostGrp = HostGroup;
                if (hostGrp == null)
                {
                    return;
                }

                if (hostGrp.Count == value)
                    return;

                hostGrp.Count = value;
            }
        }
        public string Designation
        {
            get
            {
                var hostGrp = HostGroup;
                string retVal = ("");
                if (hostGrp != null)
                {
                    retVal = hostGrp.Designation;
                }
                return retVal;
            }
            set
            {
                var hostGrp = HostGroup;
                if (hostGrp == null)
                {
                    return;
                }

                if (hostGrp.Designation == value)
                    return;

                hostGrp.Designation = value;
            }
        }

        public string SrcViewName
        {
            get
            {
                string retVal = ("");

                if (m_viewSrcID.IsNull)
                    return retVal;

                var viewInst = m_viewSrcID.GetObjectOfType<KmViewInstance>();
                if (viewInst != null && viewInst.KmV != null)
                {
                    retVal = viewInst.KmV.Name;
                    return retVal;
                }

                return retVal;
            }
        }

        public string Name
        {
            get
            {
                var hostGrp = HostGroup;
                string retVal = ("");
                if (hostGrp != null)
                {
                    retVal = hostGrp.Name;
                }
                return retVal;
            }
            set
            {
                var hostGrp = HostGroup;
                if (hostGrp == null)
                {
                    return;
                }

                if (hostGrp.Name == value)
                    return;

                hostGrp.SetName(value);
            }
        }

        public string PartPosition
        {
            // The part position belongs to the source group, so it is shared by every occurrence
            // of the same source assembly.
            get
            {
                var srcGrp = SrcGroup;
                string retVal = ("");
                if (srcGrp != null)
                {
                    retVal = srcGrp.Position;
                }
                return retVal;
            }
            set
            {
                var srcGrp = SrcGroup;
                if (srcGrp == null)
                {
                    return;
                }

                if (srcGrp.Position == value)
                    return;

                TryModify(false);
                srcGrp.Position = value;
            }
        }

        #region Spec Comm
        public bool IncludeInSpecification
        {
            get
            {
                // Only a negative internal value means excluded; 0, the value for an unknown
                // state, counts as included.
                try
                {
                    int iVal = _IncludeInSpecInternal;
                    if (iVal < 0)
                        return false;
                    return true;
                }
                catch { }

                return false;
            }
        }

        public string AsmConstuctionType
        {
            get
            {
                var srcGrp = SrcGroup;
                if (srcGrp == null)
                    return ("");
                return srcGrp.AsmConstuctionType;
            }
            set
            {
                var srcGrp = SrcGroup;
                if (srcGrp == null)
                    return;

                srcGrp.AsmConstuctionType = value;
            }
        }

        private int _IncludeInSpecInternal
        {
            // Without a project node the cached value is returned. A stored integer (including the
            // default 0 for a missing key) or any other non-boolean gives 0; a stored boolean
            // updates the cache to 1 or -1. Exceptions give 0.
            get
            {
                try
                {
                    var infrm = DbEntity.ProjectNode;
                    if (infrm == null)
                        return m__iIncludeInSpec;

                    var subObj = infrm.Parent;

                    var PilesInSpec = subObj.ObjectProperties.GetValueEx("asmInSpec", 0);
                    if (PilesInSpec is Int32)
                        return 0;
                    if (!(PilesInSpec is Boolean))
                        return 0;

                    m__iIncludeInSpec = (bool)PilesInSpec ? 1 : -1;
                    return m__iIncludeInSpec;
                }
                catch { }

                return 0;
            }
        }

        /// <summary>
        /// Nothing is written when the known state already equals newVal; otherwise the cache is
        /// set and, when there is an insertion node, "asmInSpec" is stored on it. Exceptions are
        /// swallowed.
        /// </summary>
        public void SetIncludeInSpecification(bool newVal)
        {
            try
            {
                int iPilesInChart = _IncludeInSpecInternal;
                if (iPilesInChart != 0 && ((iPilesInChart > 0) == newVal))
                    return;
                m__iIncludeInSpec = newVal ? 1 : -1;
                if (InsertionNode == null)
                    return;

                InsertionNode.ObjectProperties["asmInSpec"] = newVal;
            }
            catch { }
        }
        #endregion

        public KmProject KmProj
        {
            // The project comes from the entity's project node or, when it has none, from the
            // project node of the object named by m__strID.
            get
            {
                if (DbEntity == null)
                    return null;

                var projectNodeOfDbEntity = DbEntity.ProjectNode;
                if (projectNodeOfDbEntity == null)
                {
                    if (m__strID != null)
                    {
                        var mcObj = McObjectManager.GetObject(McObjectId.Parse(m__strID));
                        var dbEnt = mcObj == null ? null : mcObj.Cast<McDbEntity>();
                        if (dbEnt != null)
                        {
                            projectNodeOfDbEntity = dbEnt.ProjectNode;
                        }
                    }
                    if (projectNodeOfDbEntity == null)
                        return null;
                }

                return KmProject.ProjectFromNode(projectNodeOfDbEntity.Cast<McPrjNode>());
            }
        }

        /// <summary>
        /// Вид, содержащий объект
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                // Without a stored host view the project tree is searched: the parent of the
                // project node, the first "InclKmIns" grouping of it, that grouping's parent, and
                // its first object node; the found id is cached in m_IdHostView and exceptions are
                // swallowed.
                if (m_IdHostView.IsNull)
                {
                    if (!ID.IsNull)
                    {
                        try
                        {
                            var recordNode = DbEntity.ProjectNode;
                            if (recordNode != null)
                            {
                                var kmPlNode = recordNode.Parent;
                                if (kmPlNode != null)
                                {
                                    var nodeGrpsPileInRefForRefView = kmPlNode.GroupedBy("InclKmIns");
                                    if (nodeGrpsPileInRefForRefView != null && nodeGrpsPileInRefForRefView.Count > 0)
                                    {
                                        var prjForRefViewNode = nodeGrpsPileInRefForRefView[0].Parent;
                                        if (prjForRefViewNode != null)
                                        {
                                            var viewNode = prjForRefViewNode.GetFirstObjectNode(0);
                                            if (viewNode != null)
                                            {
                                                m_IdHostView = viewNode.GetDBObjectID(false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }

                var idViewLoc = m_IdHostView;
                // During placement the temporary host chosen by the cursor wins.
                if (m__bInHostViewSelMode && !m__IdTempHostView.IsNull)
                    idViewLoc = m__IdTempHostView;

                return idViewLoc.GetObjectOfType<KmViewInstance>();
            }
        }
        #endregion

        #region Group_and_Counter
        public Guid GuidSrcGroup
        {
            get
            {
                return m_IdSrcGroup;
            }
        }
        /// <summary>
        /// Группа исходной сборки
        /// </summary>
        public KmGroup SrcGroup
        {
            // A project is needed first, from this entity's node or else the source view's. The
            // source view's host group is returned while the view exists; otherwise the group is
            // rebuilt from the node with guid m_IdSrcGroup.
            get
            {
                KmProject prj = null;
                if (DbEntity.ProjectNode == null)
                {
                    KmViewInstance vInst = m_viewSrcID.GetObjectOfType<KmViewInstance>();
                    if (vInst != null && vInst.DbEntity.ProjectNode != null)
                    {
                        prj = KmProject.GetProject(vInst.DbEntity.ProjectNode.Parent.Project);
                    }
                }
                else
                {
                    prj = KmProject.GetProject(DbEntity.ProjectNode.Parent.Project);
                }

                if (prj == null)
                    return null;

                var vi = m_viewSrcID.GetObjectOfType<KmViewInstance>();
                if (vi != null)
                {
                    return vi.HostKmGroup;
                }
                return new KmGroup(prj.Project.GetNode(m_IdSrcGroup) as McPrjNode);
            }
        }

        public KmGroup HostGroup
        {
            get
            {
                var viewInstHst = HostViewInst;
                if (viewInstHst == null)
                    return null;

                return viewInstHst.HostKmGroup;
            }
        }

        /// <summary>
        /// True if the project assigned to this object is accessible
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                // Objects not yet in a database and objects without a project node count as fine;
                // false only when a project node exists whose project cannot be found.
                if (ID.IsNull)
                    return true;

                var projectNodeOfDbEntity = DbEntity.ProjectNode;
                if (projectNodeOfDbEntity != null)
                {
                    var prj = KmProject.ProjectFromNode(projectNodeOfDbEntity);
                    if (prj == null)
                        return false;
                }

                return true;
            }
        }
        #endregion -- Properties --
        #endregion

        #region -- Serialization --
        public static Guid TypeID
        {
            get
            {
                return McCustomBase.GetTypeID(typeof(KmAsmOccInst));
            }
        }

        private void UpdateByTemplate(bool bUpdateAllInstances)
        {
        }

        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }

        public override List<ContextMenuItem> GetContextMenu()
        {
            // The only menu item runs the "stChangeView" command.
            return new List<ContextMenuItem>
            {
                new ContextMenuItem(Resources.Strings.ReassingView, "stChangeView", 0, false, false, -1)
            };
        }

        /// <summary>
        /// Shared by every instance and built on first use; its order is the order in which
        /// GetProperties lists the properties.
        /// </summary>
        private static List<string> s_propNames;
        private List<string> GetPropNames()
        {
            if (s_propNames != null)
                return s_propNames;


            s_propNames = new List<string>();

            s_propNames.Add("constrType");
            s_propNames.Add("asmInSpec");
            s_propNames.Add("UniqBoE");
            s_propNames.Add("asmMass");
            s_propNames.Add("asmAllMass");
            s_propNames.Add("grptypename");
            s_propNames.Add("grpdsgn");
            s_propNames.Add("prtpos");

            s_propNames.Add("grpusecount");
            s_propNames.Add("asmViewId");


            s_propNames.Add("asmMarkNote");
            s_propNames.Add("asmMarkType");
            s_propNames.Add("asmMarkText");

            return s_propNames;
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Names for which GetProperty returns null are left out, e.g. the mark properties in
            // 3D or the group properties while a group is unknown.
            exclusive = true;
            List<McDynamicProperty> props = new List<McDynamicProperty>();
            foreach (string propName in GetPropNames())
            {
                McDynamicProperty prop = GetProperty(propName);
                if (prop != null)
                    props.Add(prop);
            }
            return props;
        }

        public McDynamicProperty GetProperty(string name)
        {
            // The first switch covers properties that need no groups. SetReadOnly(1) locks a
            // property and -1 leaves it editable, which is why "asmMarkText" is editable only
            // while marks are shown.
            AsmOccPropertyImpl prop;
            switch (name)
            {
                case "asmInSpec":
                    prop = new AsmOccPropertyImpl(this, Resources.Strings.BOM, name, Resources.Strings.IncludeInSpecification, IncludeInSpecification);
                    prop.SetBrowsable(1);
                    prop.SetReadOnly(-1);
                    prop.SetExAttributes(ExAttributesProperties.RefreshAll);
                    return prop;
                case "asmViewId":
                    prop = new AsmOccPropertyImpl(this, Resources.Strings.AsmOccSrcAsm, name, Resources.Strings.AsmSrcViewName, SrcViewName);
                    prop.SetBrowsable(1);
                    prop.SetReadOnly(1);
                    return prop;
                case "_asmOccSyncProp":
                    prop = new AsmOccPropertyImpl(this, "", "_asmOccSyncProp", name, m__iPropSyncVal);
                    prop.SetBrowsable(-1);
                    prop.SetReadOnly(1);
                    return prop;
                case "UniqBoE":
                    prop = new AsmOccPropertyImpl(this, Resources.Strings.BOM, name, Resources.Strings.IncludeInStatement, IsUniqForBillOfEls);
                    prop.SetBrowsable(1);
                    prop.SetReadOnly(-1);
                    return prop;
                case "asmMarkNote":
                    if (Is3d)
                        return null;
                    prop = new AsmOccPropertyImpl(this, Resources.Strings.Marking, name, Resources.Strings.AsmShowMark, m_isObjMarkNote);
                    prop.SetBrowsable(1);
                    prop.SetReadOnly(-1);
                    prop.SetExAttributes(ExAttributesProperties.RefreshAll);
                    return prop;
                case "asmMarkType":
                    {
                        if (Is3d)
                            return null;
                        string sMarkType;
                        MarkNoteTypeConvertToString(m_markNoteType, out sMarkType);
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.Marking, name, Resources.Strings.AOTypeMark, sMarkType);
                        List<string> values = new List<string>();
                        values.Add(Resources.Strings.AOMarkAsm);
                        values.Add(Resources.Strings.AOMarkAsmObj);
                        prop.SetValues(values);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(-1);
                        prop.SetExAttributes(ExAttributesProperties.RefreshAll);
                        return prop;
                    }
                case "asmMarkText":
                    {
                        if (Is3d)
                            return null;
                        string strTypeContent;
                        MarkContentTypeConvertToString(m_markContentType, out strTypeContent);
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.Marking, name, Resources.Strings.AsmContentLeader, strTypeContent);
                        List<string> values = new List<string>();
                        values.Add(Resources.Strings.NameSrcAsm);
                        // The object designation is offered only when every source object gets its
                        // own note.
                        if (m_markNoteType == AsmMarkNoteType.AllObjMarks)
                            values.Add(Resources.Strings.ObjectDesignation);
                        values.Add(Resources.Strings.AssmMark);
                        prop.SetValues(values);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(m_isObjMarkNote ? -1 : 1);
                        prop.SetExAttributes(ExAttributesProperties.RefreshAll);
                        return prop;
                    }
                default:
                    break;
            }

            // The remaining properties need both the source and the host group; without them the
            // method returns null.
            KmGroup srcGroup = SrcGroup;
            KmGroup hostGroup = HostGroup;
            if (srcGroup != null && hostGroup != null)
            {
                switch (name)
                {
                    case "constrType":
                        {
                            prop = new AsmOccPropertyImpl(this, Resources.Strings.BOM, name, Resources.Strings.TypeAssm, srcGroup.AsmConstuctionType);
                            prop.SetBrowsable(1);
                            prop.SetReadOnly(-1);
                            KmProject prj = KmProj;
                            if (prj != null)
                            {
                                List<string> typeNames = prj.GetLocalizedObjectTypesNames("PartKM", false);
                                typeNames.Add(Resources.Strings.None);
                                prop.SetValues(typeNames);
                            }
                            return prop;
                        }
                    case "asmAllMass":
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.BOM, name, Resources.Strings.AsmOccTotalMass, GetMassAllAsmOccs(-1.0));
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(1);
                        return prop;
                    case "asmMass":
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.BOM, name, Resources.Strings.UnitWeightKg, MassAsmOcc);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(1);
                        return prop;
                    case "prtpos":
                        {
                            string position = srcGroup.Position;
                            // An empty part position is shown as "?".
                            if (string.IsNullOrEmpty(position))
                                position = "?";
                            prop = new AsmOccPropertyImpl(this, Resources.Strings.AsmOccSrcAsm, name, Resources.Strings.ObjPropPartPosition, position);
                            prop.SetReadOnly(-1);
                            prop.SetExAttributes(ExAttributesProperties.RefreshAll);
                            return prop;
                        }
                    case "grptypename":
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.AsmOccSrcAsm, name, Resources.Strings.PileDesignation, srcGroup.Name);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(1);
                        return prop;
                    case "grpdsgn":
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.AsmOccSrcAsm, name, Resources.Strings.PileDescription, srcGroup.Designation);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(1);
                        return prop;
                    case "grpusecount":
                        prop = new AsmOccPropertyImpl(this, Resources.Strings.AsmOccSrcAsm, name, Resources.Strings.FenceCount, srcGroup.Count);
                        prop.SetBrowsable(1);
                        prop.SetReadOnly(1);
                        return prop;
                }
            }

            return null;
        }

        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            // Wraps _SetPropertyValue: the sync counter rises after every call that does not
            // throw, whatever its result, and any exception gives false.
            bool bRes = false;
            try
            {
                bRes = _SetPropertyValue(propName, value, ref extStoredVal);
                m__iPropSyncVal++;
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }

        public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            // extStoredVal receives the value the caller should keep; properties in this switch
            // work without groups.
            switch (propName)
            {
                case "asmInSpec":
                    {
                        bool bVal = Convert.ToBoolean(value);
                        // An unchanged value reports success without writing anything.
                        if (IncludeInSpecification == bVal)
                            return true;
                        SetIncludeInSpecification(bVal);
                        extStoredVal = IncludeInSpecification;
                        return true;
                    }
                case "_asmOccSyncProp":
                    {
                        int iVal = Convert.ToInt32(value);
                        m__iPropSyncVal = iVal;
                        extStoredVal = iVal;
                        return true;
                    }
                case "UniqBoE":
                    if (!SetIsUniqForBillOfEls(Convert.ToBoolean(value)))
                        return false;
                    extStoredVal = value;
                    return true;
                case "asmMarkNote":
                    SetMarkNote((bool)value);
                    extStoredVal = value;
                    return true;
                case "asmMarkType":
                    {
                        AsmMarkNoteType markType = AsmMarkNoteType.AsmOccMark;
                        if (!(value is string))
                            return false;
                        if (!MarkNoteTypeConvertToEnum((string)value, out markType))
                            return false;
                        SetMarkNoteType(markType);
                        extStoredVal = value;
                        return true;
                    }
                case "asmMarkText":
                    {
                        AsmMarkContentType contentType = AsmMarkContentType.SrcObjDesignation;
                        if (!(value is string))
                            return false;
                        if (!MarkContentTypeConvertToEnum((string)value, out contentType))
                            return false;
                        SetMarkContentType(contentType);
                        extStoredVal = value;
                        return true;
                    }
                default:
                    break;
            }

            // The properties below all need a source group; without it every write fails.
            if (SrcGroup == null)
                return false;

            switch (propName)
            {
                case "constrType":
                    if (!(value is string))
                        return false;
                    AsmConstuctionType = (string)value;
                    extStoredVal = value;
                    return true;
                case "prtpos":
                    PartPosition = (string)value;
                    extStoredVal = value;
                    return true;
                case "grptypename":
                    Name = (string)value;
                    extStoredVal = value;
                    return true;
                case "grpdsgn":
                    Designation = (string)value;
                    extStoredVal = value;
                    return true;
                case "grpusecount":
                    // The value must be a boxed int; any other type throws and the wrapper reports
                    // false.
                    Count = (int)value;
                    extStoredVal = value;
                    return true;
            }

            return false;
        }

        #region -- Serialization V4+

        /// <summary>
        /// Keys written here must match OnMcDeserialization. Ids are flagged as guids so that they
        /// survive across documents. Null gsm entries are written as a null id with markers of -1,
        /// so "id_gsmLen" matches the number of IdObj_ entries written.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            // Writes format 1.2: Minor above 0 adds "is3D" and above 1 adds the note records and
            // "isMkNe", which is how OnMcDeserialization decides what to read.
            if (info == null)
                return hresult.e_InvalidArg;

            info.Add("Major", 1);
            info.Add("Minor", 2);
            info.Add("IdHostView", m_IdHostView);

            var ObjForOnPtId = m_objIDForOriginPoint;
            ObjForOnPtId.IsGuid = true;
            info.Add("objForOnPt", ObjForOnPtId);

            info.Add("IdGroup", m_IdSrcGroup);

            //ID of View containing here
            info.Add("viewID", m_viewSrcID);
            info.Add("tfm", m_tfm);
            info.Add("strID", m__strID);

            int iLen;
            iLen = m_objIds.Count;
            info.Add("iLen", iLen);

            if (iLen > 0)
            {
                int i = 0;
                foreach (var id in m_objIds)
                {
                    // Source ids are written as "ObjID_0", "ObjID_1" and so on in set order, with
                    // "iLen" as their count.
                    var id1 = "ObjID_" + i.ToString();
                    var objGId = id;
                    objGId.IsGuid = true;
                    info.Add(id1, objGId);
                    i++;
                }
            }

            if (m_arrObjIdToLastGsm != null)
            {
                iLen = m_arrObjIdToLastGsm.Length;
                info.Add("id_gsmLen", iLen);
                if (iLen > 0)
                {
                    int i = 0;// index in serialization
                    foreach (var id_gsmMarkers in m_arrObjIdToLastGsm)
                    {
                        if (id_gsmMarkers != null)
                        {
                            var idx = "IdObj_" + i.ToString();
                            McObjectId tempId = id_gsmMarkers.ObjID;
                            tempId.IsGuid = true;
                            info.Add(idx, tempId);

                            idx = "fGsm_" + i.ToString();
                            info.Add(idx, id_gsmMarkers.Firstgsm);
                            idx = "lGsm_" + i.ToString();
                            info.Add(idx, id_gsmMarkers.Lastgsm);
                            ++i;
                        }
                        else
                        {
                            info.Add("IdObj_" + i.ToString(), McObjectId.Null);
                            info.Add("fGsm_" + i.ToString(), -1);
                            info.Add("lGsm_" + i.ToString(), -1);
                            ++i;
                        }
                    }
                }
            }

            info.Add("is3D", m_i3d);

            info.Add("NoteContntType", (int)m_markContentType);
            info.Add("isMkNe", m_isObjMarkNote);

            iLen = m_objMarkNoteIDs.Count;
            info.Add("objNoteIDs_Len", iLen);
            if (iLen > 0)
            {
                int i = 0;
                foreach (ObjMarkNoteIDs id_noteIds in m_objMarkNoteIDs)
                {
                    if (id_noteIds != null)
                    {
                        var idx = "IdOj_" + i.ToString();
                        McObjectId tempId = id_noteIds.ObjID;
                        tempId.IsGuid = true;
                        info.Add(idx, tempId);
                        idx = "noteID_" + i.ToString();
                        tempId = id_noteIds.MarkNoteID;
                        info.Add(idx, tempId);
                        idx = "inx_" + i.ToString();
                        info.Add(idx, id_noteIds.Index);
                        idx = "sPnt_" + i.ToString();
                        info.Add(idx, id_noteIds.StartPntMarkNote);
                        idx = "ePnt_" + i.ToString();
                        info.Add(idx, id_noteIds.EndPntMarkNote);
                        ++i;
                    }

                }
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads format 1.x and refuses other majors. Every key of the base layout is required and
        /// any missing one fails the read. During file open the stored string id is replaced by the
        /// current id. Note records missing from older data are recreated from the source ids, and
        /// the content type is read last.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (info == null)
                return hresult.e_InvalidArg;

            int iMajor;
            if (!info.GetValue("Major", out iMajor))
            {
                return hresult.e_Fail;
            }

            int iMinor;
            if (!info.GetValue("Minor", out iMinor))
            {
                return hresult.e_Fail;
            }

            if (iMajor != 1)
                return hresult.e_NotImplemented;

            if (!info.GetValue("IdHostView", out m_IdHostView))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("objForOnPt", out m_objIDForOriginPoint))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("IdGroup", out m_IdSrcGroup))
            {
                return hresult.e_Fail;
            }

            //ID in which object is placed
            if (!info.GetValue("viewID", out m_viewSrcID))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("tfm", out m_tfm))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue("strID", out m__strID))
            {
                return hresult.e_Fail;
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
                if (!ID.IsNull)
                    m__strID = ID.ToString();
            m_objIds.Clear();

            int iLen = 0;
            if (!info.GetValue("iLen", out iLen))
            {
                return hresult.e_Fail;
            }

            if (iLen > 0)
            {
                McObjectId id = McObjectId.Null;
                for (var i = 0; i < iLen; i++)
                {
                    var id1 = "ObjID_" + i.ToString();
                    if (!info.GetValue(id1, out id))
                    {
                        return hresult.e_Fail;
                    }
                    m_objIds.Add(id);
                }
            }

            // "id_gsmLen" is read only when there are source ids; with none, the marker array
            // becomes empty.
            if (iLen > 0 && !info.GetValue("id_gsmLen", out iLen))
            {
                return hresult.e_Fail;
            }

            m_arrObjIdToLastGsm = new Id_n_Int[iLen];
            if (iLen > 0)
            {
                int n, lgsm;
                McObjectId id = McObjectId.Null;
                for (var i = 0; i < iLen; ++i)
                {
                    n = -1;
                    lgsm = -1;
                    var id1 = "IdObj_" + i.ToString();
                    if (!info.GetValue(id1, out id))
                    {
                        return hresult.e_Fail;
                    }

                    id1 = "fGsm_" + i.ToString();
                    if (!info.GetValue(id1, out n))
                    {
                        return hresult.e_Fail;
                    }

                    id1 = "lGsm_" + i.ToString();
                    if (!info.GetValue(id1, out lgsm))
                    {
                        return hresult.e_Fail;
                    }

                    m_arrObjIdToLastGsm[i] = new Id_n_Int(id, n, lgsm);
                }
            }

            m_bNeedUpdatesIds = false;
            m_i3d = 0;

            if (iMinor > 0)
                if (!info.GetValue("is3D", out m_i3d))
                {
                    return hresult.e_Fail;
                }

            m_isObjMarkNote = false;
            m_objMarkNoteIDs.Clear();
            m_index_seed = 0;

            if (iMinor > 1)
            {
                if (!info.GetValue("objNoteIDs_Len", out iLen))
                {
                    return hresult.e_Fail;
                }
                if (iLen > 0)
                {
                    McObjectId id = McObjectId.Null;
                    McObjectId id_note = McObjectId.Null;
                    for (int i = 0; i < iLen; ++i)
                    {
                        long inx = -1;
                        Point3d sPnt = Point3d.Origin;
                        Point3d ePnt = Point3d.Origin;

                        var id1 = "IdOj_" + i.ToString();
                        if (!info.GetValue(id1, out id))
                        {
                            return hresult.e_Fail;
                        }
                        id1 = "noteID_" + i.ToString();
                        if (!info.GetValue(id1, out id_note))
                        {
                            return hresult.e_Fail;
                        }
                        id1 = "inx_" + i.ToString();
                        if (!info.GetValue(id1, out inx))
                        {
                            return hresult.e_Fail;
                        }
                        id1 = "sPnt_" + i.ToString();
                        if (!info.GetValue(id1, out sPnt))
                        {
                            return hresult.e_Fail;
                        }
                        id1 = "ePnt_" + i.ToString();
                        if (!info.GetValue(id1, out ePnt))
                        {
                            return hresult.e_Fail;
                        }

                        ObjMarkNoteIDs objMarkId = new ObjMarkNoteIDs(id);
                        objMarkId.Index = inx;
                        objMarkId.MarkNoteID = id_note;
                        objMarkId.StartPntMarkNote = sPnt;
                        objMarkId.EndPntMarkNote = ePnt;
                        // The seed ends one above the largest loaded index, so new records never
                        // reuse an index.
                        if (inx >= m_index_seed)
                            m_index_seed = inx + 1;

                        m_objMarkNoteIDs.Add(objMarkId);
                    }
                }

                if (!info.GetValue("isMkNe", out m_isObjMarkNote))
                {
                    return hresult.e_Fail;
                }
            }


            m_boundBlock = null;
            // Data without note records gets one empty record per source object, which also queues
            // their rebuild.
            if (m_objMarkNoteIDs.Count < 1 && m_objIds.Count > 0)
            {//For old forms
                AddObjdMarkNoteIDs(m_objIds);
            }

            int iContentType = 0;
            if (!info.GetValue("NoteContntType", out iContentType))
            {
                return hresult.e_Fail;
            }
            m_markContentType = (AsmMarkContentType)iContentType;

            return hresult.s_Ok;
        }

        #endregion

        /// <summary>
        /// Pairs ids and guids by position: a null id is replaced by the guid at the same position.
        /// No guids returns the ids as given, and a length mismatch returns an empty list. Example:
        /// [A, null] with [gA, gB] gives [A, id(gB)].
        /// </summary>
        List<McObjectId> ConvertGuidToId(List<McObjectId> ids, List<Guid> guids)
        {
            var ret = new List<McObjectId>();
            if (ids == null || guids == null)
                return ret;
            if (guids.Count < 1)
                return ids;
            if (ids.Count != guids.Count)
                return ret;
            bool bFilled = false;
            for (int i = 0; i < ids.Count; ++i)
            {
                var id = ids[i];
                if (!id.IsNull)
                    ret.Add(id);
                else
                {
                    ret.Add(new McObjectId(guids[i]));
                    bFilled = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds m_objGuids from the ids, keeping the old guid at the same position for null ids
        /// (Empty when there is none), and refreshes the origin object's guid when its id is set.
        /// </summary>
        void ConvertIdToGuid(List<Guid> guids, List<McObjectId> ids)
        {
            if (ids == null || guids == null)
                return;
            var ret = new List<Guid>();
            var idsCopy = ids.ToList();
            for (int i = 0; i < idsCopy.Count; ++i)
            {
                var id = idsCopy[i];
                if (!id.IsNull)
                    ret.Add(id.ToGuid());
                else
                {
                    var guid = Guid.Empty;
                    if (i < guids.Count)
                        guid = guids[i];
                    ret.Add(guid);
                }
            }

            m_objGuids = ret;

            if (!m_objIDForOriginPoint.IsNull)
            {
                m_objGuidForOriginPoint = m_objIDForOriginPoint.ToGuid();
            }
        }

        #region -- Serialization --
        /// <summary>
        /// 2D entities use the 2D layout; 3D entities write version 4.0 with a leading 3D flag, the
        /// content type as an enumerable and the 3D helper data at the end. The field order must
        /// match read_v4 exactly.
        /// </summary>
        public override hresult write(McStream S)
        {
            if (!Is3d)
                return write_v3_2D(S);

            S.PutVersion(4, 0);

            S.PutBool(Is3d);

            S.PutId(m_IdHostView);
            S.PutId(m_objIDForOriginPoint);

            S.PutGUID(m_IdSrcGroup);

            //source view
            S.PutId(m_viewSrcID);

            S.PutMatrix(m_tfm);
            S.PutString(m__strID);

            S.PutInt(m_objIds.Count);
            foreach (var id in m_objIds)
            {
                S.PutId(id);
            }

            if (m_arrObjIdToLastGsm != null)
            {
                S.PutInt(m_arrObjIdToLastGsm.Length);
                foreach (var id_gsmMarkers in m_arrObjIdToLastGsm)
                {
                    if (id_gsmMarkers != null)
                    {
                        S.PutId(id_gsmMarkers.ObjID);
                        S.PutInt(id_gsmMarkers.Firstgsm);
                        S.PutInt(id_gsmMarkers.Lastgsm);
                    }
                    else
                    {
                        S.PutId(McObjectId.Null);
                        S.PutInt(-1);
                        S.PutInt(-1);
                    }
                }
            }
            else
                S.PutInt(0);

            S.PutInt(m_i3d);

            #region Note serializate
            S.PutEnumerable<AsmMarkContentType>(m_markContentType);
            S.PutBool(m_isObjMarkNote);

            S.PutInt(m_objMarkNoteIDs.Count);
            foreach (var id_noteIds in m_objMarkNoteIDs)
            {
                S.PutId(id_noteIds.ObjID);
                S.PutId(id_noteIds.MarkNoteID);
                S.PutI64(id_noteIds.Index);
                S.PutPoint(id_noteIds.StartPntMarkNote);
                S.PutPoint(id_noteIds.EndPntMarkNote);
            }
            #endregion


            S.PutInt((int)m_markNoteType);
            S.PutId(m_MarkNoteID);
            S.PutMatrix(m_mirrorTfm);

            foreach (var id_noteIds in m_objMarkNoteIDs)
            {
                S.PutDouble(id_noteIds.Param);
            }

            // The guid list is refreshed from the current ids right before it is written.
            ConvertIdToGuid(m_objGuids, m_objIds.ToList());

            S.PutInt(m_objGuids.Count);
            foreach (var guid in m_objGuids)
                S.PutGUID(guid);

            S.PutGUID(m_objGuidForOriginPoint);

            m_3dImpl.write(S);

            //Finalize
            S.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Major 2 normally and 3 while the mirror transform mirrors, minor 4 in both cases; read
        /// sends both majors to read_v3_2D, so the layout is the same.
        /// </summary>
        public hresult write_v3_2D(McStream S)
        {
            short iMajor = 2;
            if (m_mirrorTfm.IsMirroring())
                iMajor = 3;
            S.PutVersion(iMajor, 4);

            S.PutId(m_IdHostView);
            S.PutId(m_objIDForOriginPoint);

            S.PutGUID(m_IdSrcGroup);

            //source view
            S.PutId(m_viewSrcID);

            S.PutMatrix(m_tfm);
            S.PutString(m__strID);

            S.PutInt(m_objIds.Count);
            foreach (var id in m_objIds)
            {
                S.PutId(id);
            }

            if (m_arrObjIdToLastGsm != null)
            {
                S.PutInt(m_arrObjIdToLastGsm.Length);
                foreach (var id_gsmMarkers in m_arrObjIdToLastGsm)
                {
                    if (id_gsmMarkers != null)
                    {
                        S.PutId(id_gsmMarkers.ObjID);
                        S.PutInt(id_gsmMarkers.Firstgsm);
                        S.PutInt(id_gsmMarkers.Lastgsm);
                    }
                    else
                    {
                        S.PutId(McObjectId.Null);
                        S.PutInt(-1);
                        S.PutInt(-1);
                    }
                }
            }
            else
                S.PutInt(0);

            S.PutInt(m_i3d);

            #region Note serializate
            S.PutInt((int)m_markContentType);
            S.PutBool(m_isObjMarkNote);

            S.PutInt(m_objMarkNoteIDs.Count);
            foreach (var id_noteIds in m_objMarkNoteIDs)
            {
                S.PutId(id_noteIds.ObjID);
                S.PutId(id_noteIds.MarkNoteID);
                S.PutI64(id_noteIds.Index);
                S.PutPoint(id_noteIds.StartPntMarkNote);
                S.PutPoint(id_noteIds.EndPntMarkNote);
            }
            #endregion
            S.PutInt((int)m_markNoteType);
            S.PutId(m_MarkNoteID);
            S.PutMatrix(m_mirrorTfm);

            foreach (var id_noteIds in m_objMarkNoteIDs)
            {
                S.PutDouble(id_noteIds.Param);
            }

            ConvertIdToGuid(m_objGuids, m_objIds.ToList());

            S.PutInt(m_objGuids.Count);
            foreach (var guid in m_objGuids)
                S.PutGUID(guid);

            S.PutGUID(m_objGuidForOriginPoint);


            //Finalize
            S.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Dispatches on the major version: 2 and 3 to the 2D reader, 4 to the 3D reader, anything
        /// else is not implemented.
        /// </summary>
        public override hresult read(McStream S)
        {
            short iMajor = 0;
            short iMinor = 0;

            if (!S.ReadVersionBlockStart(out iMajor, out iMinor))
                return hresult.e_Fail;

            hresult hr = hresult.s_Ok;
            switch (iMajor)
            {
                case 2:
                case 3:
                    hr = read_v3_2D(S, iMinor); break;
                case 4:
                    hr = read_v4(S, iMinor); break;
                default:
                    hr = hresult.e_NotImplemented; break;
            }

            if (hr.IsFailure())
                return hr;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the 2D layout; the minor version gates the later fields: above 0 the mark type and
        /// whole note, above 1 the mirror transform, above 2 one parameter per note record, above 3
        /// the guids. Fields that are not present keep the defaults set here.
        /// </summary>
        public hresult read_v3_2D(McStream S, short iMinor)
        {
            if (!S.GetId(ref m_IdHostView))
            {
                return hresult.e_Fail;
            }

            if (!S.GetId(ref m_objIDForOriginPoint))
            {
                return hresult.e_Fail;
            }

            if (!S.GetGUID(ref m_IdSrcGroup))
            {
                return hresult.e_Fail;
            }

            if (!S.GetId(ref m_viewSrcID))
            {
                return hresult.e_Fail;
            }

            if (!S.GetMatrix(ref m_tfm))
            {
                return hresult.e_Fail;
            }

            if (!S.GetString(out m__strID))
            {
                return hresult.e_Fail;
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
                if (!ID.IsNull)
                    m__strID = ID.ToString();
            m_objIds.Clear();


            List<McObjectId> tempIds = new List<McObjectId>();
            int iLen = 0;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            McObjectId objId = McObjectId.Null;
            for (var i = 0; i < iLen; ++i)
            {
                if (!S.GetId(ref objId))
                {
                    return hresult.e_Fail;
                }
                m_objIds.Add(objId);
                tempIds.Add(objId);
            }

            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            m_arrObjIdToLastGsm = new Id_n_Int[iLen];
            {
                int n, lgsm;
                McObjectId id = McObjectId.Null;
                for (var i = 0; i < iLen; ++i)  // fill m_arrObjIdToLastGsm
                {
                    n = -1;
                    lgsm = -1;
                    // The marker loop stops at the first tag that is not an id, leaving the
                    // remaining entries null.
                    if (S.GetCurrentTagType() != McStream.TagType.Id)
                        break;
                    if (!S.GetId(ref id))
                    {
                        return hresult.e_Fail;
                    }

                    if (!S.GetInt(out n))
                    {
                        return hresult.e_Fail;
                    }
                    if (!S.GetInt(out lgsm))
                    {
                        return hresult.e_Fail;
                    }

                    m_arrObjIdToLastGsm[i] = new Id_n_Int(id, n, lgsm);
                }
            }

            m_i3d = 0;
            if (!S.GetInt(out m_i3d))
            {
                return hresult.e_Fail;
            }

            #region Note deserializatione
            m_markContentType = AsmMarkContentType.SrcObjDesignation;
            m_isObjMarkNote = false;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            // The content type is read as an integer through iLen.
            m_markContentType = (AsmMarkContentType)iLen;
            if (!S.GetBool(out m_isObjMarkNote))
            {
                return hresult.e_Fail;
            }

            m_objMarkNoteIDs.Clear();
            m_index_seed = 0;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            McObjectId noteObjId = McObjectId.Null;
            McObjectId id_note = McObjectId.Null;
            for (int i = 0; i < iLen; ++i)
            {
                long inx = -1;
                Point3d sPnt = Point3d.Origin;
                Point3d ePnt = Point3d.Origin;
                if (!S.GetId(ref noteObjId))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetId(ref id_note))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetI64(out inx))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetPoint(ref sPnt))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetPoint(ref ePnt))
                {
                    return hresult.e_Fail;
                }

                ObjMarkNoteIDs objMarkId = new ObjMarkNoteIDs(noteObjId);
                objMarkId.Index = inx;
                objMarkId.MarkNoteID = id_note;
                objMarkId.StartPntMarkNote = sPnt;
                objMarkId.EndPntMarkNote = ePnt;

                if (inx >= m_index_seed)
                    m_index_seed = inx + 1;

                m_objMarkNoteIDs.Add(objMarkId);
            }

            m_boundBlock = null;
            if (m_objMarkNoteIDs.Count < 1 && m_objIds.Count > 0)
            {//For old forms
                AddObjdMarkNoteIDs(m_objIds);
            }

            m_markNoteType = AsmMarkNoteType.AsmOccMark;

            if (iMinor > 0)
            {
                if (!S.GetInt(out iLen))
                {
                    return hresult.e_Fail;
                }
                m_markNoteType = (AsmMarkNoteType)iLen;

                if (!S.GetId(ref m_MarkNoteID))
                {
                    return hresult.e_Fail;
                }
            }
            m_mirrorTfm = Matrix3d.Identity;
            if (iMinor > 1)
            {
                if (!S.GetMatrix(ref m_mirrorTfm))
                {
                    return hresult.e_Fail;
                }
            }
            if (iMinor > 2)
            {
                double dVal = -1.0;
                foreach (var id_noteIds in m_objMarkNoteIDs)
                {
                    if (!S.GetDouble(out dVal))
                    {
                        return hresult.e_Fail;
                    }
                    id_noteIds.Param = dVal;
                }
            }

            if (iMinor > 3)
            {
                m_objGuids.Clear();
                iLen = 0;
                if (!S.GetInt(out iLen))
                {
                    return hresult.e_Fail;
                }

                Guid uid = Guid.Empty;
                for (int i = 0; i < iLen; ++i)
                {
                    if (!S.GetGUID(ref uid))
                    {
                        return hresult.e_Fail;
                    }
                    m_objGuids.Add(uid);
                }

                if (!S.GetGUID(ref m_objGuidForOriginPoint))
                {
                    return hresult.e_Fail;
                }
            }

            #endregion

            //Finalize
            if (!S.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Заполнение сериализуемых объектов
        /// </summary>
        /// <param name="S"></param>
        /// <returns></returns>
        public hresult read_v4(McStream S, short iMinor)
        {
            // Reads version 4; a stored 3D flag that differs from the current one is accepted only
            // when the helper can change type. All fields are required, in the order written by
            // write, and the 3D helper's data is read last before the block end.
            bool is3dLoc;
            if (!S.GetBool(out is3dLoc))
            {
                return hresult.e_Fail;
            }

            if (is3dLoc != Is3d)
            {
                if (!m_3dImpl.CanChange3dType)
                {
                    return hresult.e_Fail;
                }
            }

            if (!S.GetId(ref m_IdHostView))
            {
                return hresult.e_Fail;
            }

            if (!S.GetId(ref m_objIDForOriginPoint))
            {
                return hresult.e_Fail;
            }

            if (!S.GetGUID(ref m_IdSrcGroup))
            {
                return hresult.e_Fail;
            }

            //ID in which object is placed
            if (!S.GetId(ref m_viewSrcID))
            {
                return hresult.e_Fail;
            }

            if (!S.GetMatrix(ref m_tfm))
            {
                return hresult.e_Fail;
            }

            if (!S.GetString(out m__strID))
            {
                return hresult.e_Fail;
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
                if (!ID.IsNull)
                    m__strID = ID.ToString();

            m_objIds.Clear();
            var tempIds = new List<McObjectId>();

            int iLen = 0;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            McObjectId objId = McObjectId.Null;
            for (var i = 0; i < iLen; ++i)
            {
                if (!S.GetId(ref objId))
                {
                    return hresult.e_Fail;
                }
                m_objIds.Add(objId);
                tempIds.Add(objId);
            }

            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            m_arrObjIdToLastGsm = new Id_n_Int[iLen];
            McObjectId gsmObjId = McObjectId.Null;
            // As in the 2D reader, the marker loop stops at the first tag that is not an id.
            for (var i = 0; i < iLen; ++i)
            {
                int n = -1, lgsm = -1;
                if (S.GetCurrentTagType() != McStream.TagType.Id)
                    break;
                if (!S.GetId(ref gsmObjId))
                {
                    return hresult.e_Fail;
                }

                if (!S.GetInt(out n))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetInt(out lgsm))
                {
                    return hresult.e_Fail;
                }

                m_arrObjIdToLastGsm[i] = new Id_n_Int(gsmObjId, n, lgsm);
            }

            m_i3d = 0;
            if (!S.GetInt(out m_i3d))
            {
                return hresult.e_Fail;
            }

            #region Note N deserializatione
            m_markContentType = AsmMarkContentType.SrcObjDesignation;
            m_isObjMarkNote = false;
            if (!S.GetEnumerable<AsmMarkContentType>(out m_markContentType))
            {
                return hresult.e_Fail;
            }
            if (!S.GetBool(out m_isObjMarkNote))
            {
                return hresult.e_Fail;
            }

            m_objMarkNoteIDs.Clear();
            m_index_seed = 0;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            McObjectId noteObjId = McObjectId.Null;
            McObjectId id_note = McObjectId.Null;
            for (int i = 0; i < iLen; ++i)
            {
                long inx = -1;
                Point3d sPnt = Point3d.Origin;
                Point3d ePnt = Point3d.Origin;
                if (!S.GetId(ref noteObjId))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetId(ref id_note))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetI64(out inx))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetPoint(ref sPnt))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetPoint(ref ePnt))
                {
                    return hresult.e_Fail;
                }

                ObjMarkNoteIDs objMarkId = new ObjMarkNoteIDs(noteObjId);
                objMarkId.Index = inx;
                objMarkId.MarkNoteID = id_note;
                objMarkId.StartPntMarkNote = sPnt;
                objMarkId.EndPntMarkNote = ePnt;

                if (inx >= m_index_seed)
                    m_index_seed = inx + 1;

                m_objMarkNoteIDs.Add(objMarkId);

            }

            m_boundBlock = null;
            if (m_objMarkNoteIDs.Count < 1 && m_objIds.Count > 0)
            {//For old forms
                AddObjdMarkNoteIDs(m_objIds);
            }

            m_markNoteType = AsmMarkNoteType.AsmOccMark;

            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }
            m_markNoteType = (AsmMarkNoteType)iLen;
            if (!S.GetId(ref m_MarkNoteID))
            {
                return hresult.e_Fail;
            }

            m_mirrorTfm = Matrix3d.Identity;
            if (!S.GetMatrix(ref m_mirrorTfm))
            {
                return hresult.e_Fail;
            }

            // One parameter per note record, in record order, as written by write.
            double dVal = -1.0;
            foreach (var id_noteIds in m_objMarkNoteIDs)
            {
                if (!S.GetDouble(out dVal))
                {
                    return hresult.e_Fail;
                }
                id_noteIds.Param = dVal;
            }


            m_objGuids.Clear();

            iLen = 0;
            if (!S.GetInt(out iLen))
            {
                return hresult.e_Fail;
            }

            Guid uid = Guid.Empty;
            for (int i = 0; i < iLen; ++i)
            {
                if (!S.GetGUID(ref uid))
                {
                    return hresult.e_Fail;
                }
                m_objGuids.Add(uid);
            }

            if (!S.GetGUID(ref m_objGuidForOriginPoint))
            {
                return hresult.e_Fail;
            }

            #endregion

            //3d Serialization
            if (!m_3dImpl.read(S))
            {
                return hresult.e_Fail;
            }

            //Finalize
            if (!S.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        }

        /// <summary>
        /// Stream serialization is always used.
        /// </summary>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        #endregion - Serialization -
        #endregion -- Serialization --

    }
}
