/*
 * Restores a structural view's saved state from a versioned McStream and exposes the view's
 * properties and project-linking helpers. read accepts only stored layout 3. It reads the fixed
 * fields in the order they were written, then optional blocks that depend on the release version
 * nRelVer. For most of these blocks the fields are reset to defaults beforehand, so older data
 * gets defaults. ViewType lazily caches the type from the project view, and IsProjectionView,
 * IsSchematic, IsSimple and Is3d all derive from that cache. The attach methods move an object
 * instance's insertion node under another project node, carrying over its properties, while the
 * excluded-object helpers pair m_idExlcludedObjsForProj with m_idObjInViewCubeForCloneObj.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Text;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using Pelvira.Constants;
using Pelvira.Symbols;
using Pelvira.Mc3D;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
    // Класс предназначен для хранения и вывода одного вида объекта - 
    // в частности, различного рода разрезов и фасадов
    public partial class KmViewInstance : McOverlappedBase, Pelvira.IMcDynamicProperties, IMcStreamSerializable, Pelvira.DataServices.IAreaObject
    {
        #region IMcObjectMigration Members

        /// <summary>
        /// Fields must be read in exactly the order they were written. Any failed stream read
        /// returns e_Fail on the spot, leaving the fields already read updated and the rest
        /// unchanged. If the version header can't be read, the object becomes a proxy rather than
        /// failing.
        /// </summary>
        public override hresult read(McStream S)
        {
            short nStoredVer, nRelVer;
            if (!S.GetVersion(out nStoredVer, out nRelVer))
            {
                return hresult.e_MakeMeProxy;
            }
            // Only layout 3 is interpreted. Any other stored version, older or newer, turns the
            // object into a proxy instead of misreading the stream.
            if (nStoredVer != 3)
            {
                return hresult.e_MakeMeProxy;
            }
            if (!S.GetBool(out m_bPlaneChanged))
            {
                return hresult.e_Fail;
            }
            if (!S.GetBool(out m_bErr))
            {
                return hresult.e_Fail;
            }
            // The previous plane is kept so that, once the new one is read, the code can tell
            // whether the plane moved. A fresh Plane3d is then filled by its own read.
            Plane3d oldPl_acs = m_Plane_acs;
            m_Plane_acs = new Plane3d();
            if (m_Plane_acs.read(S) == hresult.e_Fail)
            {
                return hresult.e_Fail;
            }
            // The comparison uses KmUtil.Tol, so tiny numeric drift does not count as a move. The
            // result feeds the modification check further down, which may overwrite the
            // m_bPlaneChanged value just read from the stream.
            bool bPlaneChanged = ! oldPl_acs.IsEqualTo(m_Plane_acs, KmUtil.Tol);

            if (m_LinkPrm1.read(S) == hresult.e_Fail)
            {
                return hresult.e_Fail;
            }

            if (m_LinkPrm2.read(S) == hresult.e_Fail)
            {
                return hresult.e_Fail;
            }

            if (!S.GetId(ref m_HostViewId))
            {
                return hresult.e_Fail;
            }

            if (!S.GetInt(out m__OthrIntIdSeed))
            {
                return hresult.e_Fail;
            }

            if (!S.GetMatrix(ref m_Tfm))
            {
                return hresult.e_Fail;
            }

            if (!S.GetPoint(ref m_DefPt_dcs))
            {
                return hresult.e_Fail;
            }

            int nType;
            if (!S.GetInt(out nType))
            {
                return hresult.e_Fail;
            }
            // The stored int is cast straight to KmViewType. The value kUndef is later resolved
            // lazily by the ViewType property.
            m__viewType = (KmView.KmViewType)nType;

            if (!S.GetString(out m__strID))
            {
                return hresult.e_Fail;
            }
            // While a document is being opened, an object that already has a database ID replaces
            // the saved string id with the text of its current ID. Outside open mode, or with a
            // null ID, the saved string is kept.
            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Open)
            {
                if (!ID.IsNull)
                {
                    m__strID = ID.ToString();
                }
            }

            int nSize;

            // Cleared before reading so that a repeated read does not merge with old entries. Each
            // record is an id followed by two ints. Records with a null id are still consumed to
            // keep the stream position, but are dropped. A repeated non-null id aborts the whole
            // read with e_Fail.
            m_OthrIdsToInfo.Clear();
            if (!S.GetInt(out nSize))
            {
                return hresult.e_Fail;
            }
            McObjectId othrId = default(McObjectId);
            for (int i = 0; i < nSize; i++)
            {
                if (!S.GetId(ref othrId))
                {
                    return hresult.e_Fail;
                }
                DesignObjInfo objInfo = new DesignObjInfo();
                if (!S.GetInt(out objInfo.id))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetInt(out objInfo.useCount))
                {
                    return hresult.e_Fail;
                }
                if (!othrId.IsNull)
                {
                    if (m_OthrIdsToInfo.ContainsKey(othrId)) return hresult.e_Fail;
                    m_OthrIdsToInfo.Add(othrId, objInfo);
                }
            }

            // These defaults are overwritten by the next two reads. If either read fails, the
            // method returns with the defaults (or the presentation type alone) already in place.
            m_graphType = GraphicType.Parallelepiped;
            m_presType = KmObject.KmPresentType.kExact;
            if (!S.GetInt(out nType))
            {
                return hresult.e_Fail;
            }
            m_presType = (KmObject.KmPresentType)nType;

            if (!S.GetInt(out nType))
            {
                return hresult.e_Fail;
            }
            m_graphType = (GraphicType)nType;

            bool bChangeId = true;
            // The plane change is treated as a new modification only outside undo restoration and
            // outside a move/copy command. For example, undoing a plane edit restores the plane
            // without calling TryModify.
            bChangeId = S.Mode != SerializationMode.Undo && McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.MoveCopy;
            // Marks the object modified and sets the flag only when all three conditions hold: the
            // object is not dumb, bChangeId is true, and the plane moved beyond tolerance.
            if (!m__bDumbObject && bChangeId && bPlaneChanged)
            {
                TryModify();
                m_bPlaneChanged = true;
            }
            // Cleared after the check, so the dumb flag suppresses the modification only for the
            // one read during which it was set.
            m__bDumbObject = false;

            if (!S.GetInt(out nType))
            {
                return hresult.e_Fail;
            }
            // The int just read is the number of contained objects that write puts next (one id
            // each); the reader takes them from the view's contents, so it skips them.
            S.Seek(McStream.SeekMode.Current, nType);
            // Далее: идут другие параметры. Можно пропускать их чтение. Выше был считан Эпилог - состоящий из размера всех фрагментов
            // этого объекта
            // 29.08.2012
            // Для актуализации карт привязки объектов при копировании видов

            m_idObjInViewCubeForCloneObj.Clear();
            // Each optional block needs nRelVer above a threshold, and the thresholds rise one by
            // one. A stream therefore holds a prefix of the blocks. For example, nRelVer 3 carries
            // the clone map, the excluded list and the lock flag, but not the view cube id or
            // anything after it.
            if (nRelVer > 0)
            {
                if (!S.GetInt(out nSize))
                {
                    return hresult.e_Fail;
                }
                McObjectId id1 = default(McObjectId), id2 = default(McObjectId);
                for (int i = 0; i < nSize; i++)
                {
                    if (!S.GetId(ref id1))
                    {
                        return hresult.e_Fail;
                    }
                    if (!S.GetId(ref id2))
                    {
                        return hresult.e_Fail;
                    }
                    // A pair is kept only when both ids are non-null. A repeated source id fails
                    // the read, so each source object maps to exactly one object in the view cube.
                    if (!id1.IsNull && !id2.IsNull)
                    {
                        if (m_idObjInViewCubeForCloneObj.ContainsKey(id1))
                        {
                            return hresult.e_Fail;
                        }
                        m_idObjInViewCubeForCloneObj.Add(id1, id2);
                    }
                }
            }
            
            // With nRelVer 1 or lower the list stays empty, so IsObjIncludedInProjectionView
            // reports every non-null id as included.
            m_idExlcludedObjsForProj.Clear();
            if (nRelVer > 1)
            {
                if (!S.GetInt(out nSize))
                {
                    return hresult.e_Fail;
                }
                McObjectId tmpID = default(McObjectId);
                for (int i = 0; i < nSize; i++)
                {
                    if (!S.GetId(ref tmpID))
                    {
                        return hresult.e_Fail;
                    }
                    if (!tmpID.IsNull)
                    {
                        if (m_idExlcludedObjsForProj.Contains(tmpID)) return hresult.e_Fail;
                        m_idExlcludedObjsForProj.Add(tmpID);
                    }
                }
            }

            // ViewLock
            m_bViewIsLocked = false;
            // Because of short-circuit evaluation, GetBool runs only for nRelVer above 2. Older
            // data leaves the view unlocked.
            if (nRelVer > 2 && !S.GetBool(out m_bViewIsLocked))
            {
                return hresult.e_Fail;
            }

            #region 3d ViewCube

            // For nRelVer 3 or lower, m_3dViewCubeID is neither read nor reset and keeps whatever
            // value it already had.
            if (nRelVer > 3 && !S.GetId(ref m_3dViewCubeID))
            {
                return hresult.e_Fail;
            }

            #endregion

            #region Version 3d

            // The child list and direction are reset before the gate, but m_parentId is not. With
            // nRelVer 4 or lower the parent id keeps its previous value.
            m_childsIds.Clear();
            m_viewDir = 0;
            if (nRelVer > 4)
            {
                if (!S.GetId(ref m_parentId))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetInt(out nSize))
                {
                    return hresult.e_Fail;
                }
                // Null child ids are consumed and skipped. A repeated child id fails the read,
                // which keeps m_childsIds free of duplicates.
                McObjectId tmpId = default(McObjectId);
                for (int i = 0; i < nSize; i++)
                {
                    if (!S.GetId(ref tmpId))
                    {
                        return hresult.e_Fail;
                    }
                    if (!tmpId.IsNull)
                    {
                        if (m_childsIds.Contains(tmpId)) return hresult.e_Fail;
                        m_childsIds.Add(tmpId);
                    }
                }
                if (!S.GetBool(out m_bAlignView))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetInt(out nType))
                {
                    return hresult.e_Fail;
                }
                m_viewDir = (Pelvira.Mc3D.ViewDirection)nType;
            }

            #endregion

            #region SP0 - Update in the SP0 release
            // Defaults for streams written before these display flags existed: only bolted
            // connections are shown.
            m_bShowHatches = false;
            m_bShowHiddenLines = false;
            m_bShowAxisGrids = false;
            m_bShowBoltedConnection = true;
            m_bShowWeldedSeam = false;
            var spValidParam = nRelVer > 5;
            if (spValidParam)
            {
                if (!S.GetBool(out m_bShowHatches))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetBool(out m_bShowHiddenLines))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetBool(out m_bShowAxisGrids))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetBool(out m_bShowBoltedConnection))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetBool(out m_bShowWeldedSeam))
                {
                    return hresult.e_Fail;
                }
            }
            #endregion
            #region TextNote
            // Runs before the gate, whether or not the stream carries the text-note fields that
            // follow.
            SetDefParamForTextNote();
            spValidParam = nRelVer > 6;
            if (spValidParam)
            {
                if (!S.GetBool(out m_bShowTextNote))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetId(ref m_textNoteId))
                {
                    return hresult.e_Fail;
                }
               
                if (!S.GetBool(out m_bShowScale))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetDouble(out m_sizeText))
                {
                    return hresult.e_Fail;
                }
                if (!S.GetString(out m_strTextStyle))
                {
                    return hresult.e_Fail;
                }
            }
            #endregion
            #region SP1
            m_bShowTangentEdges = false;
            spValidParam = nRelVer > 7;
            if (spValidParam)
            {
                if (!S.GetBool(out m_bShowTangentEdges))
                {
                    return hresult.e_Fail;
                }
            }
            #endregion
            #region SP7
            spValidParam = nRelVer > 8;
            if (spValidParam)
            {
                if (!S.GetMatrix(ref m_viewCubeTfm))
                {
                    return hresult.e_Fail;
                }
            }
            else
            {
                // Older data has no stored view-cube transform, so the identity matrix is used.
                m_viewCubeTfm = Matrix3d.Identity;
            }
            #endregion
            #region SP9
            // A leading bool tells whether projection settings follow. A false flag in newer data
            // and any data with nRelVer 9 or lower both leave m_projSettings null.
            m_projSettings = null;
            if (nRelVer > 9)
            {
                bool pr;
                if (!S.GetBool(out pr))
                {
                    return hresult.e_Fail;
                }
                if (pr)
                {
                    m_projSettings = new ProjectionSettings();
                    if (m_projSettings.read(S) == hresult.e_Fail)
                    {
                        return hresult.e_Fail;
                    }
                }
            }
            #endregion
            // Reading the end of the version block must succeed as well, or the read fails even
            // though every field was read.
            if (!S.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }
            // Only projection views loaded from a file lose their overlay mode. Undo or other
            // serialization modes keep the current one.
            if (IsProjectionView && S.Mode == SerializationMode.File)
            {
                this.OverlayMode = ObjectOverlays.OverlayModeEnum.kNone;

            }
            // Reached only on success. An early e_Fail return leaves m_drawView as it was.
            m_drawView = null;
            return hresult.s_Ok;
        }

        /// <summary>
        /// Returning true declares support for McStream serialization, which is the form read above
        /// consumes.
        /// </summary>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        public void OnConvert()
        {
            _RecalcPlaneWcsToAcs();
        }

        #endregion

        #region ОБЩИЕ МЕТОДЫ

        /// <summary>
        /// 3D views always return false. Otherwise both the project parameter (false when absent)
        /// and the m_bShowCornerSeg flag set by SetShowHiddenView must be true.
        /// </summary>
        public bool ShowCornerSeg
        {
            get
            {
                if (Is3d) return false;
                else
                {
                    // Для 3d Пока это не посчитаем
                    return (RfUtil.GetPMBoolParamOrDefault(30047, false) && m_bShowCornerSeg);
                }
            }
        }

        /// <summary>
        /// Привязка от видового объекта к объекту в ViewCube
        /// </summary>
        public Dictionary<McObjectId, McObjectId> IdObjInViewCubeForCloneObj
        {
            // The getter returns a new dictionary built from the stored map, so callers that edit
            // it do not change the view's map.
            get
            {
                Dictionary<McObjectId, McObjectId> idObjInViewCubeForCloneObj = new Dictionary<McObjectId, McObjectId>(m_idObjInViewCubeForCloneObj);
                return idObjInViewCubeForCloneObj;
            }
            // The setter stores the caller's dictionary itself after TryModify, so later edits to
            // that dictionary do affect the view.
            set
            {
                TryModify();
                m_idObjInViewCubeForCloneObj = value;
            }
        }

        /// <summary>
        /// Установить флаг отображения угловых сегментов
        /// </summary>
        /// <param name="bValue"></param>
        /// <param name="bRedrawNow"></param>
        public void SetShowHiddenView(bool bValue, bool bRedrawNow)
        {
            // Despite its name, this toggles m_bShowCornerSeg, which ShowCornerSeg reads.
            // TryModify runs only when the value actually changes.
            if (m_bShowCornerSeg != bValue)
            {
                TryModify();
                m_bShowCornerSeg = bValue;
            }

            // The redraw happens whenever it is requested, even if the flag did not change.
            if (bRedrawNow)
            {
                // Нарисовать мгновенно
                DbEntity.Update();
            }
        }

        #endregion

        #region Появилось в версии 2008

        /// <summary>
        /// Заблокирован ли вид?
        /// </summary>
        public bool IsLocked
        {
            // The setter calls TryModify only on a real change. The read method restores this flag
            // only from data with nRelVer above 2.
            get { return m_bViewIsLocked; }
            set
            {
                if (m_bViewIsLocked != value)
                {
                    TryModify();
                    m_bViewIsLocked = value;
                }
            }
        }

        #endregion

        #region Вид с проекцией видовочки для 3D

        /// <summary>
        /// The stored id is resolved on every access. The result can be null when the id is null or
        /// names an object of another type.
        /// </summary>
        public Km3dViewCube ViewCube
        {
            get { return m_3dViewCubeID.GetObjectOfType<Km3dViewCube>(); }
        }

        /// <summary>
        /// Returns false both when no view cube resolves and when the cube is of any type other
        /// than Joint.
        /// </summary>
        public bool TypeOfVIewCubeIsJoint
        {
            get
            {
                Km3dViewCube cube = ViewCube;
                if (cube != null && cube.ViewCubeType == Km3dViewCube.eViewCubeType.Joint)
                {
                    return true;
                }
                return false;
            }
        }

        public McObjectId Id3dViewCube
        {
            get { return m_3dViewCubeID; }
        }

        #endregion

        #region СВОЙСТВА

        #region Open Properties

        /// <summary>
        /// Новый метод для доступа ко всему инструменттарию проекта
        /// </summary>
        public KmProject KmProj
        {
            // The project is taken from the parent of the object's project node. A missing node
            // returns null, and any exception along the way also yields null.
            get
            {
                try
                {
                    Pelvira.Projects.McObjNode node = DbEntity.ProjectNode;
                    if (node == null) return null;
                    KmProject prj = KmProject.ProjectFromNode(node.Parent.Cast<Pelvira.Projects.McPrjNode>());
                    return prj;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Returns true when the object has no ID yet or no project node. It returns false only
        /// when a node exists and KmProject.ProjectFromNode, called here on the node itself,
        /// returns null.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (ID.IsNull)
                {
                    return true;
                }
                Pelvira.Projects.McObjNode node = DbEntity.ProjectNode;
                if(node != null)
                {
                    KmProject prj = KmProject.ProjectFromNode(node);
                    if (prj == null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Climbs from the object's node: three parents for a KmJointInstance, two for any other
        /// instance. A missing node returns null, and an exception during the climb also yields
        /// null.
        /// </summary>
        public McPrjNode PrjNode
        {
            get
            {
                try
                {
                    Pelvira.Projects.McObjNode node = DbEntity.ProjectNode;
                    if (node == null) return null;
                    if (this is KmJointInstance)
                    {
                        return node.Parent.Parent.Parent;
                    }
                    return node.Parent.Parent;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Builds a new KmView wrapper on each call, so the wrapper's state is not shared between
        /// calls. A null PrjNode or a constructor exception gives null.
        /// </summary>
        public KmView KmV
        {
            get
            {
                try
                {
                    if (PrjNode == null)
                    {
                        return null;
                    }
                    return new KmView(PrjNode);
                }
                catch { }
                return null;
            }
        }

        public bool IsProjectionView
        {
            get
            {
                KmView.KmViewType type = ViewType;
                switch (type)
                {
                    case KmView.KmViewType.k2dSimpleProj:
                    case KmView.KmViewType.k2dExactProj:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The type is resolved lazily. While the cache holds kUndef, each call asks KmV and stores
        /// its type. If KmV is null the cache stays kUndef and the lookup is retried on the next
        /// call.
        /// </summary>
        public KmView.KmViewType ViewType
        {
            get
            {
                try
                {
                    if (m__viewType == KmView.KmViewType.kUndef)
                    {
                        KmView view = KmV;
                        if (view != null)
                        {
                            m__viewType = view.ViewType;
                        }
                    }
                    return m__viewType;
                }
                catch { }
                return KmView.KmViewType.kUndef;
            }
        }

        /// <summary>
        /// Both accessors only act on projection views with a resolvable KmView. Otherwise the
        /// getter returns false and the setter does nothing.
        /// </summary>
        public bool AutoUpdateProj
        {
            get
            {
                KmView view = KmV;
                if (view == null || !IsProjectionView)
                {
                    return false;
                }

                return view.AutoUpdateProj;
            }
            set
            {
                KmView view = KmV;
                if (view == null || !IsProjectionView)
                {
                    return;
                }

                view.AutoUpdateProj = value;
            }
        }

        /// <summary>
        /// Метод без аргументов - установлен или нет вид в состояние "схематический"?
        /// </summary>
        public bool IsSchematic
        {
            // True for schematic and joint views and for both projection types. If an exception
            // occurs, the getter returns true.
            get
            {
                try
                {
                    switch (ViewType)
                    {
                        case KmView.KmViewType.k2dSchematic:
                        case KmView.KmViewType.k2dJoint:
                            return true;
                    }
                    return IsProjectionView;
                }
                catch { }
                return true;
            }
        }

        /// <summary>
        /// True only for the simple section and simple projection types. Any exception gives false.
        /// </summary>
        public bool IsSimple
        {
            get
            {
                try
                {
                    KmView.KmViewType type = ViewType;
                    if (type == KmView.KmViewType.k2dSimpleSection ||
                        type == KmView.KmViewType.k2dSimpleProj)
                    {
                        return true;
                    }
                }
                catch { }
                return false;
            }
            set
            {
                try
                {
                    bool pr = IsSimple;
                }
                catch { }
            }
        }

        /// <summary>
        /// A view counts as associatively positioned when its first link parameter is not null. The
        /// second link parameter is not consulted.
        /// </summary>
        public bool HasAssocPos
        {
            get
            {
                try
                {
                    return !m_LinkPrm1.IsNull;
                }
                catch { }
                return false;
            }
        }


        /// <summary>
        /// Метод без аргументов - установлен или нет вид на трехмерный объект?
        /// </summary>
        public bool Is3d
        { 
            get
            {
                try
                {
                    return (ViewType == KmView.KmViewType.k3d);
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// True when the normal is parallel to the Z axis. A view whose normal is neither parallel
        /// nor perpendicular to Z is neither top nor side.
        /// </summary>
        public bool IsTopOrientation
        {
            get
            {
                return Normal_acs.IsParallelTo(Vector3d.ZAxis);
            }
        }

        /// <summary>
        /// True when the normal is perpendicular to Z. This is the orientation that
        /// _SetIncludedObjInstLevels leaves unchanged for non-column objects.
        /// </summary>
        public bool IsSideOrientation
        {
            get
            {
                return Normal_acs.IsPerpendicularTo(Vector3d.ZAxis);
            }
        }

        #endregion

        /// <summary>
        /// Удалить объекты из вида, исключенные из проекции
        /// </summary>
        private void RemoveTempExcludedObjects()
        {
            // Erases the clone of each excluded object that has one in the map, but keeps the map
            // entries. CreateTempExcludedObjects only rebuilds ids still present in the map, so
            // the two methods work as a pair.
            foreach (McObjectId objId in m_idExlcludedObjsForProj)
            {
                McObjectId objInViewCubeId;
                if (m_idObjInViewCubeForCloneObj.TryGetValue(objId, out objInViewCubeId))
                {
                    McDbEntity fakeEnt = objInViewCubeId.GetObjectOfType<McDbEntity>();
                    if (fakeEnt != null)
                    {
                        fakeEnt.Erase();
                    }
                }
            }
        }

        /// <summary>
        /// Cоздать объекты для вида, исключенные из проекции
        /// </summary>
        private void CreateTempExcludedObjects()
        {
            // Clones are projected along the view cube's direction, so nothing is created when no
            // cube resolves.
            Km3dViewCube viewCube = ViewCube;
            if (viewCube == null)
            {
                return;
            }

            foreach (McObjectId objId in m_idExlcludedObjsForProj)
            {
                // Only excluded ids that already have a clone-map entry are rebuilt. Ids without
                // one are skipped.
                if (m_idObjInViewCubeForCloneObj.ContainsKey(objId))
                {
                    var obj = objId.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                    if (obj != null)
                    {
                        // The 2D clone is built along the cube's projection direction with this
                        // view as host. The map entry is then redirected to the clone's database
                        // id.
                        var cloneObj = KmGenericObjects.Get2DClone(obj, viewCube.GetDirProj(), this);
                        if (cloneObj != null)
                        {
                            m_idObjInViewCubeForCloneObj[objId] = cloneObj.GetDbEntity().ID;
                            this.SetMeasureScaleOfObject(cloneObj as McEntity, false);
                            this.UpdateCuttingOfProfile(cloneObj as KmObjectInstance);
                            Vector3d cornerDir;
                            Matrix3d planeTf;
                            // The corner direction and plane transform are recomputed, and the
                            // z-order is reset, once for each clone created in this loop.
                            Get3dViewCubeDir4SimpleProj(out cornerDir, out planeTf, m_viewDir);
                            SetZOrderOfClonedObjects(cornerDir, planeTf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверяет включен ли объект в проекционный вид
        /// </summary>
        /// <param name="objID"></param>
        /// <returns></returns>
        public bool IsObjIncludedInProjectionView(McObjectId objID)
        {
            // A null id is never included, and an id in the excluded list is not included either.
            // Any other id counts as included, even one this view does not otherwise know about.
            if (objID.IsNull)
            {
                return false;
            }
            if (m_idExlcludedObjsForProj != null && m_idExlcludedObjsForProj.Contains(objID))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ассоциирование КМ объекта
        /// </summary>
        /// <param name="asmOccInst"></param>
        /// <returns></returns>
        private McInsertionNode AttachAsmOccInstToProject(KmAsmOccInst asmOccInst)
        {
            // Replaces the occurrence's insertion node with a new one under its host group's
            // project node. First the object-node and insertion-node properties are saved, the
            // node is removed from every InclKmIns group and erased. Then the new insertion is
            // created, bound, and the properties and groups are restored. Any exception returns
            // null.
            try
            {
                Dictionary<string, object> objPropSet1 = null;
                Dictionary<string, object> objPropSet2 = null;
                List<McNodeGroup> grpToReAdd = null;
                McInsertionNode newInsertionNode = null;

                McObjNode objNode = asmOccInst.DbEntity.ProjectNode;
                newInsertionNode = objNode.Parent;
                objPropSet1 = KmUtil.getPropsSet(objNode.ObjectProperties);
                objPropSet2 = KmUtil.getPropsSet(newInsertionNode.ObjectProperties);
                // Groups are remembered before the erase so the new insertion can be added back to
                // the same groups afterwards.
                grpToReAdd = newInsertionNode.GroupedBy("InclKmIns");
                if (grpToReAdd != null)
                {
                    foreach (McNodeGroup grp in grpToReAdd)
                    {
                        grp.Items.Remove(newInsertionNode);
                    }
                }
                newInsertionNode.Erase(false);
                newInsertionNode = null;

                McObjectId docId = DbEntity.DocumentID;
                McDocument doc = docId.GetObject() as McDocument;
                string viewCoder = "";
                // The code "kmAsmOcc" is passed only when the project node has no insertions yet.
                // Later insertions get an empty code.
                if (!asmOccInst.HostGroup.PrjNode.HasInsertions(false))
                    viewCoder = "kmAsmOcc";
                newInsertionNode = asmOccInst.HostGroup.PrjNode.CreateInsertion(doc, viewCoder);
                // If binding the entity fails, the new insertion is erased and null is returned,
                // after the old insertion has already been erased.
                if (!newInsertionNode.SetObject(asmOccInst.DbEntity))
                {
                    newInsertionNode.Erase(true);
                    return null;
                }
                // The entity's ProjectNode is read after SetObject, so the saved properties go
                // onto the node the entity has at that point.
                if (objPropSet1 != null)
                {
                    McProperties p = asmOccInst.DbEntity.ProjectNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet1)
                    {
                        p[pair.Key] = pair.Value;
                    }
                }
                if (objPropSet2 != null)
                {
                    McProperties p1 = newInsertionNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet2)
                    {
                        p1[pair.Key] = pair.Value;
                    }
                }
                if (grpToReAdd != null)
                {
                    foreach (McNodeGroup grp in grpToReAdd)
                    {
                        grp.Items.Add(newInsertionNode);
                    }
                }
                return newInsertionNode;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Метод создания Представления для KmBeam, KmColumn, KmJoint + Чертеж
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objInst"></param>
        /// <returns></returns>
        public McInsertionNode AttachKmObjInstToProject(IKmGenericObj obj, IKmGenericObjInst objInst)
        {
            // Same re-homing steps as for assembly occurrences, with two differences. An instance
            // already tied to the target project node is returned unchanged. Otherwise the
            // previous meta object is deleted along with its insertion. A null objInst ends in the
            // catch and returns null.
            if (obj == null)
            {
                return null;
            }
            try
            {
                Dictionary<string, object> objPropSet1 = null;
                Dictionary<string, object> objPropSet2 = null;
                List<McNodeGroup> grpToReAdd = null;
                McInsertionNode newInsertionNode = null;

                IKmGenericObj existingobj = objInst.KmO;
                if (existingobj != null)
                {
                    McObjNode objNode = objInst.GetDbEntity().ProjectNode;
                    newInsertionNode = objNode.Parent;
                    // Same project node: there is nothing to move, so the existing insertion node
                    // is returned and nothing is erased.
                    if (existingobj.PrjNode.ID == obj.PrjNode.ID)
                    {
                        return newInsertionNode;
                    }
                    objPropSet1 = KmUtil.getPropsSet(objNode.ObjectProperties);
                    objPropSet2 = KmUtil.getPropsSet(newInsertionNode.ObjectProperties);
                    grpToReAdd = newInsertionNode.GroupedBy("InclKmIns");
                    if (grpToReAdd != null)
                    {
                        foreach (McNodeGroup grp in grpToReAdd)
                        {
                            grp.Items.Remove(newInsertionNode);
                        }
                    }
                    newInsertionNode.Erase(false);
                    newInsertionNode = null;
                    // The old meta object is deleted only after its insertion node has been
                    // detached from its groups and erased.
                    existingobj.Delete();
                }
                McObjectId docId = DbEntity.DocumentID;
                McDocument doc = docId.GetObject() as McDocument;
                string viewCoder = "";
                // The code "pri" is passed only for the first insertion of the project node.
                if (!obj.PrjNode.HasInsertions(false))
                    viewCoder = "pri";
                newInsertionNode = obj.PrjNode.CreateInsertion(doc, viewCoder);
                if (!newInsertionNode.SetObject(objInst.GetDbEntity()))
                {
                    newInsertionNode.Erase(true);
                    return null;
                }
                if (objPropSet1 != null)
                {
                    McProperties p = objInst.GetDbEntity().ProjectNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet1)
                    {
                        p[pair.Key] = pair.Value;
                    }
                }
                if (objPropSet2 != null)
                {
                    McProperties p1 = newInsertionNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet2)
                    {
                        p1[pair.Key] = pair.Value;
                    }
                }
                if (grpToReAdd != null)
                {
                    foreach (McNodeGroup grp in grpToReAdd)
                    {
                        grp.Items.Add(newInsertionNode);
                    }
                }
                return newInsertionNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Метод создания Представления для Rf
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objInst"></param>
        /// <returns></returns>
        public McInsertionNode AttachRfObjInstToProject(RfMetaObject obj, IRfGenericObjInst objInst)
        {
            // Re-homes an Rf instance. Unlike the other attach methods, it keeps the previous meta
            // object, creates the insertion through the host group, binds the object to the
            // instance's node, and adds the insertion to the view's own InclKmIns group, creating
            // that group if needed, rather than to the saved groups.
            if (obj == null)
            {
                return null;
            }

            try
            {
                Dictionary<string, object> objPropSet1 = null;
                Dictionary<string, object> objPropSet2 = null;
                List<McNodeGroup> grpToReAdd = null;
                McInsertionNode newInsertionNode = null;

                var existingobj = objInst.GetRfMetaObj();
                if (existingobj != null)
                {
                    McObjNode objNode = objInst.GetDbEntity().ProjectNode;
                    newInsertionNode = objNode.Parent;
                    // An instance already under the target project node keeps its insertion, which
                    // is returned unchanged.
                    if (existingobj.PrjNode.ID == obj.PrjNode.ID)
                    {
                        return newInsertionNode;
                    }
                    objPropSet1 = KmUtil.getPropsSet(objNode.ObjectProperties);
                    objPropSet2 = KmUtil.getPropsSet(newInsertionNode.ObjectProperties);
                    grpToReAdd = newInsertionNode.GroupedBy("InclKmIns");
                    if (grpToReAdd != null)
                    {
                        foreach (McNodeGroup grp in grpToReAdd)
                        {
                            grp.Items.Remove(newInsertionNode);
                        }
                    }
                    newInsertionNode.Erase(false);
                    newInsertionNode = null;
                }

                // A distribution instance is inserted through its source entity, and its object
                // node is then reattached to the source bar's insertion.
                McDbEntity sourceEnt = objInst.GetDbEntity();
                var di = objInst as RfDistributionInstance;
                if (di != null)
                {
                    sourceEnt = di.SourceDbEntity;
                }
              
                newInsertionNode = obj.HostGroup.CreateRfObjInsertion(sourceEnt);
                if (di != null)
                {
                    di.AttachObjectNodeToSourceBarInsertion(false);
                }

                if (objPropSet1 != null)
                {
                    McProperties p = objInst.GetDbEntity().ProjectNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet1)
                    {
                        p[pair.Key] = pair.Value;
                    }
                }
                if (objPropSet2 != null)
                {
                    McProperties p1 = newInsertionNode.ObjectProperties;
                    foreach (KeyValuePair<string, object> pair in objPropSet2)
                    {
                        p1[pair.Key] = pair.Value;
                    }
                }
                // Binding happens after the properties are restored, using the node the instance's
                // entity has after the new insertion was created.
                obj.BindObject(objInst.GetDbEntity().ProjectNode, false);
                // The group is looked up on the view's own project node, so the new insertion
                // joins this view's included set.
                McNodeGroup ng = KmV.PrjNode.GetOrCreateGroup("InclKmIns");
                if (ng != null)
                {
                    ng.Items.Add(newInsertionNode);
                }
                return newInsertionNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Обновить привязки включенного объекта (чтобы не болтался в воздухе, как недавно сделанный
        /// на другом уровне)
        /// </summary>
        /// <param name="grpCameFrom"></param>
        /// <param name="objInst"></param>
        /// <returns></returns>
        private bool UpdateIncludedObjInstLevels(KmGroup grpCameFrom,
                                                 KmObjectInstance objInst)
        {
            // Moves an included object's levels from the group it came from to this view's host
            // group. A start or end level that equals, by KmUtil.Equ, the source group's bottom or
            // top is set to the host group's bottom or top. For example, source 0..3000 and host
            // 6000..9000 turn start 0 and end 3000 into 6000 and 9000.
            try
            {
                if (grpCameFrom == null || objInst == null)
                {
                    return false;
                }
                KmObject kmObj = objInst.KmObj;
                KmViewInstance hostViewInst = objInst.HostViewInst;
                if (kmObj == null || hostViewInst == null)
                {
                    return false;
                }
                KmGroup hostKmG = hostViewInst.HostKmGroup;
                if (hostKmG == null)
                {
                    return false;
                }

                bool bModified = false;
                // The checks run in sequence, and each one reads the level as updated by the
                // checks before it.
                if (KmUtil.Equ(kmObj.GetStartLevel(), grpCameFrom.BottomLevel))
                {
                    bModified |= kmObj.SetStartLevel(hostKmG.BottomLevel);
                }
                if (KmUtil.Equ(kmObj.GetStartLevel(), grpCameFrom.TopLevel))
                {
                    bModified |= kmObj.SetStartLevel(hostKmG.TopLevel);
                }
                if (KmUtil.Equ(kmObj.GetEndLevel(), grpCameFrom.BottomLevel))
                {
                    bModified |= kmObj.SetEndLevel(hostKmG.BottomLevel);
                }
                if (KmUtil.Equ(kmObj.GetEndLevel(), grpCameFrom.TopLevel))
                {
                    bModified |= kmObj.SetEndLevel(hostKmG.TopLevel);
                }

                // The project node is updated only when at least one setter reported a change. The
                // method still returns true when no level matched.
                if (bModified)
                {
                    objInst.DbEntity.ProjectNode.UpdateObject(objInst.DbEntity);
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Установить уровни схематично нарисованного на виде объекта в соответствии с видом, в котором
        /// на чертеже нарисован.
        /// </summary>
        /// <param name="objInst"></param>
        /// <returns></returns>
        private bool _SetIncludedObjInstLevels(KmObjectInstance objInst,  bool bFirstInstance)
        {
            // Sets levels only for the first instance. A column spans the host group's bottom to
            // top. In a top-oriented view, a non-column object gets one level at both ends, and
            // side or oblique views leave it unchanged. The project node is updated in every case,
            // and any exception, including a null objInst, returns false.
            try
            {
                KmObject kmObj = objInst.KmObj;
                if (bFirstInstance)
                {
                    KmGroup kmG = HostKmGroup;
                    double dBtmLevelGroup = kmG.BottomLevel;
                    double dTopLevelGroup = kmG.TopLevel;
                    if (kmObj.IsColumn)
                    {
                        kmObj.SetStartLevel(dBtmLevelGroup);
                        kmObj.SetEndLevel(dTopLevelGroup);
                    }
                    else if (IsTopOrientation)
                    {
                        double dLevelObj = dBtmLevelGroup;
                        double dHeightGroup = kmG.Height;
                        // The plane's Z is compared with the group's Height, not its TopLevel.
                        // With height 3000 and origin Z 3000, both levels become TopLevel; any
                        // other Z gives BottomLevel.
                        if (KmUtil.Equ(ViewPlane_acs.Origin.Z, dHeightGroup))
                        {
                            dLevelObj = dTopLevelGroup;
                        }
                        kmObj.SetStartLevel(dLevelObj);
                        kmObj.SetEndLevel(dLevelObj);
                    }
                }
                objInst.DbEntity.ProjectNode.UpdateObject(objInst.DbEntity);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Создать новый экземпляр объекта и добавить его в документ вида
        /// </summary>
        /// <param name="bColumn"></param>
        /// <returns></returns>
        private KmObjectInstance CreateAndAddToDocNewRawObjInst(bool bColumn)
        {
            // Creates a raw instance that takes its 3D flag from this view and its column flag
            // from the argument, then adds it to this view's document.
            KmObjectInstance objInst = null;
            try
            {
                objInst = new KmObjectInstance(Is3d, bColumn);
                McDocument doc = DbEntity.DocumentID.GetObject() as McDocument;
                McObjectManager.Add2Document(objInst.DbEntity, doc);
                // Returns null when the instance did not get a document ID. An exception during
                // creation or adding also yields null.
                if (objInst == null || objInst.DbEntity.DocumentID.IsNull)
                {
                    objInst = null;
                }

            }
            catch
            {
            }
            return objInst;
        }

        #endregion

        /// <summary>
        /// Создание нового объекта АК вкладки КМ
        /// </summary>
        /// <returns></returns>
        public KmAsmOccInst CreateAndPlaceAsmOcc()
        {
            return this.CreateAndPlaceAsmOcc(null);
        }
    }
}
