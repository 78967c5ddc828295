/*
 * Defines a custom drawing entity for a view that stores a reference plane, two link parameters, a
 * host view id, a transform, a view type, a string id and a map from other object ids to usage
 * records, plus many display flags. All constructors funnel into OnCreate, which resets that state
 * before anything reads it. Persistence goes two ways: a keyed form through OnMcSerialization and
 * OnMcDeserialization, which checks Major and Minor and hands Major 1 data to
 * OnMcDeserialization_1_0, and a positional form through write. After a keyed load the view may
 * call TryModify and mark its plane changed, but the first load of an instance skips that work.
 * Equality and hashing depend only on the object ID.
 */
using McKM;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM {
    [CustomEntity("{5F8B3973-CD79-4cb3-9C9F-9F74BC96EEC8}", "KmView", "McKM.Resources.Strings.resources/ViewClsLocalName")]
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject {

        /// <summary>The colour the view draws its objects' previews in: its own colour.</summary>
        public System.Drawing.Color GeomColor => DbEntity.Color;

        /// <summary>
        /// Each constructor differs only in overlay mode or creation flags; all of them call
        /// OnCreate so fields get the same defaults whichever one is used.
        /// </summary>
        public KmViewInstance() : base(OverlayModeEnum.Normal) {
            OnCreate(CreateObjectFlags.None);
        }

        public KmViewInstance(OverlayModeEnum modeOverlay) : base(modeOverlay) {
            OnCreate(CreateObjectFlags.None);
        }

        public KmViewInstance(CreateObjectFlags flags) : base(OverlayModeEnum.Normal) {
            OnCreate(flags);
        }

        /// <summary>
        /// Reset to false at the start of every keyed load, and set to true only after a load has
        /// called TryModify.
        /// </summary>
        private bool m_bPlaneChanged;
        private bool m_bErr;
        private Plane3d m_Plane_acs;
        private bool m__bNeedCvt_PlaneW2A;
        private McGeomParam m_LinkPrm1;
        private McGeomParam m_LinkPrm2;
        private McObjectId m_HostViewId;
        /// <summary>
        /// Keys are unique and never null. Keyed loading drops null keys and fails on a duplicate,
        /// and both persistence forms write the entries in the dictionary's enumeration order.
        /// </summary>
        protected Dictionary<McObjectId, DesignObjInfo> m_OthrIdsToInfo;
        /// <summary>
        /// Kept across saves as a plain integer; both persistence forms write it next to the map it
        /// goes with.
        /// </summary>
        private int m__OthrIntIdSeed;
        protected Matrix3d m_Tfm;
        protected Point3d m_DefPt_dcs;
        protected KmView.KmViewType m__viewType;
        private bool m__bInRebuldMode;
        protected String m__strID;
        private GraphicType m_graphType;
        private bool m_bShowCornerSeg;
        private McObjectId m_parentId;
        private ViewDirection m_viewDir;
        private DrawingView m_drawView;
        private bool m_bShowHatches;
        private bool m_bShowHiddenLines;
        private bool m_bShowAxisGrids;
        private bool m_bShowBoltedConnection;
        private bool m_bShowWeldedSeam;
        private double m_sizeText;
        private String m_strTextStyle;
        private bool m_bShowTangentEdges;

        public static HashSet<McObjectId> s_otherObjIds2Copy;

        static List<String> s_propNames;

        /// <summary>
        /// Starts true, and each keyed load sets it to false at its end. The first load of an
        /// instance therefore never calls TryModify, while later loads into the same instance can.
        /// </summary>
        bool m__bDumbObject = true;

        KmObject.KmPresentType m_presType = KmObject.KmPresentType.kExact;
        McObjectId m_3dViewCubeID = McObjectId.Null;
        Dictionary<McObjectId, McObjectId> m_idObjInViewCubeForCloneObj = new Dictionary<McObjectId, McObjectId>();
        HashSet<McObjectId> m_idExlcludedObjsForProj = new HashSet<McObjectId>();
        /// <summary>
        /// Defaults to true. The stream writer stores it but decides whether to write contained ids
        /// from IsLocked, not from this field.
        /// </summary>
        bool m_bViewIsLocked = true;
        private List<McObjectId> m_childsIds = new List<McObjectId>();
        private bool m_bAlignView = true;
        private McObjectId m_textNoteId = McObjectId.Null;
        private bool m_bShowScale = true;
        private bool m_bShowTextNote = true;
        private Matrix3d m_viewCubeTfm = Matrix3d.Identity;

        /// <summary>
        /// Set here in the field initializer, so the presence flag in write is true for a newly
        /// built view unless later code clears it.
        /// </summary>
        ProjectionSettings m_projSettings = new ProjectionSettings();

        /// <summary>
        /// Creates the map and link parameters before anything can read them. Purge runs on the
        /// fresh parameters, so they start in a purged state whatever the McGeomParam constructor
        /// leaves in them.
        /// </summary>
        private void OnCreate(CreateObjectFlags flags) {

            this.m_LinkPrm1 = new McGeomParam();
            this.m_LinkPrm2 = new McGeomParam();
            this.m_OthrIdsToInfo = new Dictionary<McObjectId, DesignObjInfo>();
            this.m_Plane_acs = Plane3d.XYPlane;

            this.m_LinkPrm1.Purge();
            this.m_LinkPrm2.Purge();
            this.m_bPlaneChanged = false;
            this.m_bErr = false;
            this.m_HostViewId = McObjectId.Null;
            this.m_Tfm = Matrix3d.Identity;
            // Set is called on the field itself, so the point is zeroed in place rather than
            // replaced.
            m_DefPt_dcs.Set(0.0, 0.0, 0.0);
            this.m__OthrIntIdSeed = 0;
            this.m__viewType = KmView.KmViewType.kUndef;

            m_bShowTextNote = true;
            // Runs after m_bShowTextNote is set to true, so the text note defaults are applied
            // while the note is switched on.
            SetDefParamForTextNote();
            m_bShowBoltedConnection = true;
            m_bShowWeldedSeam = true;
            if (this.IsProjectionView) {

                m_projSettings = new ProjectionSettings();
            }
        }

        /// <summary>
        /// Accepts either an McObjectId, which it resolves through GetObject, or the object itself.
        /// A null result means the object is already gone, and the method returns null.
        /// IKmGenericObjInst is tested before IRfGenericObjInst, so an object that implements both
        /// returns the first interface's HostViewInst. Any other type writes a debug message and
        /// returns null; it never throws.
        /// </summary>
        public static KmViewInstance GetFromObject(object objectOfItsId) {

            var obj = objectOfItsId is McObjectId ? ((McObjectId)objectOfItsId).GetObject() : objectOfItsId;
            if (obj == null) {
                // уже был стерт
                return null;
            }
            else if (obj is IKmGenericObjInst) {
                return ((IKmGenericObjInst)obj).HostViewInst;
            }
            else if (obj is IRfGenericObjInst) {
                return ((IRfGenericObjInst)obj).HostViewInst;
            }
            else {
                // For a platform object the message names its registered class from ClassID; for
                // anything else it uses the .NET type's full name.
                var clsName = (obj is McObject) ?
                    McObjectManager.GetClassName(((McObject)obj).ClassID) :
                    obj.GetType().FullName;

                McContext.DebugOutputMessage("Unable to get CM-view: Wrong object type \"" + clsName + "\"",
                    McContext.DebugMessageTypeEnum.Simple);

                return null;
            }
        }

        /// <summary>
        /// Matches exactly one of the two display strings used by GraphicTypeToString. Any other
        /// input, including null or a string with a different case, falls back to Parallelepiped
        /// rather than failing.
        /// </summary>
        GraphicType StringToGraphicType(String strNewVal) {

            if (strNewVal == "Параллелепипед") {
                return GraphicType.Parallelepiped;
            } else if (strNewVal == "Координатная система") {
                return GraphicType.CordSystem;
            }
            else {
                return GraphicType.Parallelepiped;
            }
        }

        /// <summary>
        /// Only CordSystem gets its own string; every other value maps to the parallelepiped
        /// string, so converting to a string and back always returns one of those two types.
        /// </summary>
        String GraphicTypeToString(GraphicType newVal) {

            if (newVal == (int)GraphicType.CordSystem) {
                return "Координатная система";
            }
            else {
                return "Параллелепипед";
            }
        }

        /// <summary>
        /// Hashes the ID as a Guid so that two instances that Equals treats as equal (same ID) also
        /// hash the same, as dictionaries and hash sets require.
        /// </summary>
        public override Int32 GetHashCode() {
            return ((Guid)base.ID).GetHashCode();
        }

        /// <summary>
        /// Two instances are equal when their IDs match, whatever their other fields hold. A null
        /// argument or one of another type gives false.
        /// </summary>
        public override Boolean Equals(Object obj) {
            KmViewInstance other = obj as KmViewInstance;
            if (other == null) {
                return false;
            }
            if (!base.ID.Equals(other.ID)) {
                return false;
            }
            else {
                return true;
            }
        }

        /// <summary>
        /// Uses 'is null' instead of == so that the null checks do not call this operator again and
        /// recurse. Two nulls are equal, one null is unequal, and otherwise the check falls through
        /// to Equals.
        /// </summary>
        public static bool operator == (KmViewInstance obj1, KmViewInstance obj2) {

            if (obj1 is null && obj2 is null) {
                return true;
            }
            else if (obj1 is null && !(obj2 is null)) {
                return false;
            }
            else if (!(obj1 is null) && obj2 is null) {
                return false;
            }
            else {
                return obj1.Equals(obj2);
            }
        }

        public static bool operator != (KmViewInstance obj1, KmViewInstance obj2) {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Writes format Major 2, Minor 1 as named keys. The dictionary is flattened into a count
        /// plus three keys per entry. For example, two entries produce OthrIdsToInfo_count = 2,
        /// then OthrIdsToInfo_0_id, _0_DI_id, _0_DI_useCount, and the same three keys for index 1.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info) {

            if (info == null) return hresult.e_InvalidArg;

            info.Add("Major", 2);
            info.Add("Minor", 1);

            info.Add("bPlaneChanged", m_bPlaneChanged);
            info.Add("bErr", this.m_bErr);
            info.Add("Plane_acs", this.m_Plane_acs);
            info.Add("LinkPrm1", this.m_LinkPrm1);
            info.Add("LinkPrm2", this.m_LinkPrm2);
            info.Add("HostViewId", this.m_HostViewId);
            info.Add("_OthrIntIdSeed", this.m__OthrIntIdSeed);
            info.Add("Tfm", this.m_Tfm);
            info.Add("DefPt_dcs", this.m_DefPt_dcs);

            info.Add("_viewType", (int)this.m__viewType);
            info.Add("_strID", this.m__strID);

            info.Add("OthrIdsToInfo_count", this.m_OthrIdsToInfo.Count);
            int i = 0;
            foreach (var pair in this.m_OthrIdsToInfo) {
                String strLocPrn = "OthrIdsToInfo_" + i.ToString();
                info.Add(strLocPrn + "_id", pair.Key);
                info.Add(strLocPrn + "_DI_id", pair.Value.id);
                info.Add(strLocPrn + "_DI_useCount", pair.Value.useCount);
                i++;
            }

            var ctx = info.Context as McSerializationContext;

            List<McObjectId> subIDs;
            // Contained ids are left out (count 0) when KmV is null or the context is a memberwise
            // clone; otherwise they come from KmV.GetContainedInstancesIds.
            if(KmV == null || (ctx != null && ctx.Mode == SerializationMode.MemberwiseClone)) {

                subIDs = new List<McObjectId>();
            } else {

                subIDs = KmV.GetContainedInstancesIds(null);
            }


            info.Add("subIDs_count", subIDs.Count);
            i = 0;
            foreach (var subId in subIDs) {
                // Each id is rebuilt from its Guid with IsHardRef set, so the stored entry is a
                // hard reference rather than the id object KmV returned.
                var newId = new McObjectId(subId.ToGuid());
                newId.IsHardRef = true;
                String strLocPrn = "subIDs_" + i.ToString();
                info.Add(strLocPrn + "_id", newId);
                i++;
            }

            // Written after the contained ids; keyed readers fetch them by name, so their position
            // among the entries does not matter.
            info.Add("presType", (int)this.m_presType);
            info.Add("graphType", (int)this.m_graphType);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the Major 1 layout. It matches the Major 2 reader except that the plane comes from
        /// the key "Plane_wcs", and graphType and presType are not read but reset to their
        /// defaults. Any missing key returns e_Fail and leaves the fields read so far already
        /// changed.
        /// </summary>
        hresult OnMcDeserialization_1_0(McSerializationInfo info, int minor) {

            if (info == null) return hresult.e_InvalidArg;

            this.m_bPlaneChanged = false;
            m__bInRebuldMode = false;



            if(!info.GetValue("bPlaneChanged", out this.m_bPlaneChanged)) {
                return hresult.e_Fail;
            }
            if(!info.GetValue("bErr", out this.m_bErr)) {
                return hresult.e_Fail;

            }
            // GetObject fills the existing m_Plane_acs instance instead of assigning a new one, so
            // the field must not be null here; OnCreate guarantees that.
            if(!info.GetObject("Plane_wcs", this.m_Plane_acs)) {
                return hresult.e_Fail;
            }
            if (!info.GetObject("LinkPrm1", this.m_LinkPrm1)) {
                return hresult.e_Fail;
            }
            if (!info.GetObject("LinkPrm2", this.m_LinkPrm2)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("HostViewId", out this.m_HostViewId)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("_OthrIntIdSeed", out this.m__OthrIntIdSeed)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("Tfm", out this.m_Tfm)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("DefPt_dcs", out this.m_DefPt_dcs)) {
                return hresult.e_Fail;
            }
            int viewType;
            if (!info.GetValue("_viewType", out viewType)) {
                return hresult.e_Fail;
            }
            this.m__viewType = (KmView.KmViewType)viewType;

            if (!info.GetValue("_strID", out this.m__strID)) {
                return hresult.e_Fail;
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Cloning) {

                // сохраняем новый ид.в принципе и до клонирования м.б.другой - ничего страшного - его все равно менять
                if (!ID.IsNull) {

                    this.m__strID = base.ID.ToString();
                }
            }

            this.m_OthrIdsToInfo.Clear();
            int otherCnt;
            if (!info.GetValue("OthrIdsToInfo_count", out otherCnt)) {
                return hresult.e_Fail;
            }

            for (int i = 0; i < otherCnt; ++i) {
                String strLocPrn = "OthrIdsToInfo_" + i.ToString();

                McObjectId othrId = new McObjectId();
                if (!info.GetValue(strLocPrn + "_id", out othrId)) {
                    return hresult.e_Fail;
                }
                DesignObjInfo dopInf = new DesignObjInfo();
                if (!info.GetValue(strLocPrn + "_DI_id", out dopInf.id)) {
                    return hresult.e_Fail;
                }
                if (!info.GetValue(strLocPrn + "_DI_useCount", out dopInf.useCount)) {
                    return hresult.e_Fail;
                }
                // A null id is skipped without error, while a second copy of the same id aborts
                // the whole load with e_Fail.
                if (!othrId.IsNull) {
                    if (m_OthrIdsToInfo.ContainsKey(othrId)) {
                        // только update может быть
                        return hresult.e_Fail;
                    }
                    m_OthrIdsToInfo.Add(othrId, dopInf);
                }
            }

            m_graphType = GraphicType.Parallelepiped;
            m_presType = KmObject.KmPresentType.kExact;


            // Contained data is modified unless the context is a memberwise clone or the command
            // mode is Save. With no McSerializationContext the default stays true.
            bool bModifyCntData = true;

            var ctx = info.Context as McSerializationContext;
            if (ctx != null) {
                bModifyCntData = ctx.Mode != SerializationMode.MemberwiseClone && !(
                    McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Save
                    );
             
            }
            
            // Unlike the Major 2 path, this branch calls TryModify whenever modification is
            // allowed on a non-first load, without checking whether the plane moved.
            if (!m__bDumbObject) {
                if (bModifyCntData) {
                 
                    TryModify();
                    m_bPlaneChanged = true;
                }
            }
            // else - отложим все это до запроса свойств чтобы не тормозить работу с чертежом

            m__bDumbObject = false;
            // Every successful Major 1 load registers the view with KmMain.RegObjectToConvert,
            // including the first one, which skips TryModify.
            KmMain.RegObjectToConvert(this);

            return hresult.s_Ok;
        }
        

        /// <summary>
        /// A missing Major or Minor key, or a Major other than 1 or 2, returns e_MakeMeProxy rather
        /// than e_Fail, so unknown data is not treated as a plain read error.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info) {

            if (info == null) return hresult.e_InvalidArg;

            this.m_bPlaneChanged = false;
            m__bInRebuldMode = false;

            int major;
            if (!info.GetValue("Major", out major)) {
                return hresult.e_MakeMeProxy;
            }

            int minor;
            if (!info.GetValue("Minor", out minor)) {
                return hresult.e_MakeMeProxy;
            }

            // для того чтобы зачитать старые файлы созданные в версии 1 0.2021 
            if (major == 1) {
                return OnMcDeserialization_1_0(info, minor);
            }


            if (major != 2) {
                return hresult.e_MakeMeProxy;
            }


            if (!info.GetValue("bPlaneChanged", out this.m_bPlaneChanged)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("bErr", out this.m_bErr)) {
                return hresult.e_Fail;

            }

            // oldPlane holds the plane from before this load. After the read, isMovedRefPlane is
            // true only when the loaded plane differs from it by more than KmUtil.Tol.
            var oldPlane = this.m_Plane_acs;
            this.m_Plane_acs = new Plane3d();
            if (!info.GetObject("Plane_acs", m_Plane_acs)) {
                return hresult.e_Fail;
            }
            bool isMovedRefPlane = !oldPlane.IsEqualTo(m_Plane_acs, KmUtil.Tol);
            if (!info.GetObject("LinkPrm1", this.m_LinkPrm1)) {
                return hresult.e_Fail;
            }
            if (!info.GetObject("LinkPrm2", this.m_LinkPrm2)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("HostViewId", out this.m_HostViewId)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("_OthrIntIdSeed", out this.m__OthrIntIdSeed)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("Tfm", out this.m_Tfm)) {
                return hresult.e_Fail;
            }
            if (!info.GetValue("DefPt_dcs", out this.m_DefPt_dcs)) {
                return hresult.e_Fail;
            }
            int viewType;
            if (!info.GetValue("_viewType", out viewType)) {
                return hresult.e_Fail;
            }
            this.m__viewType = (KmView.KmViewType)viewType;

            if (!info.GetValue("_strID", out this.m__strID)) {
                return hresult.e_Fail;
            }

            if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.Cloning) {

                // сохраняем новый ид.в принципе и до клонирования м.б.другой - ничего страшного - его все равно менять
                if (!ID.IsNull) {

                    this.m__strID = base.ID.ToString();
                }
            }

            this.m_OthrIdsToInfo.Clear();
            int otherCnt;
            if (!info.GetValue("OthrIdsToInfo_count", out otherCnt)) {
                return hresult.e_Fail;
            }

            for (int i = 0; i < otherCnt; ++i) {
                String strLocPrn = "OthrIdsToInfo_" + i.ToString();

                McObjectId othrId = new McObjectId();
                if (!info.GetValue(strLocPrn + "_id", out othrId)) {
                    return hresult.e_Fail;
                }
                DesignObjInfo dopInf = new DesignObjInfo();
                if (!info.GetValue(strLocPrn + "_DI_id", out dopInf.id)) {
                    return hresult.e_Fail;
                }
                if (!info.GetValue(strLocPrn + "_DI_useCount", out dopInf.useCount)) {
                    return hresult.e_Fail;
                }
                if (!othrId.IsNull) {
                    if (m_OthrIdsToInfo.ContainsKey(othrId)) {
                        // только update может быть
                        return hresult.e_Fail;
                    }
                    m_OthrIdsToInfo.Add(othrId, dopInf);
                }
            }

            // 4.2

            m_graphType = GraphicType.Parallelepiped;
            m_presType = KmObject.KmPresentType.kExact;
            // Minor 0 data keeps the defaults set just above. Minor 1 and later must contain both
            // graphType and presType, or the load fails.
            if (minor > 0) {
                int iLocGrType;
                if (!info.GetValue("graphType", out iLocGrType)) {
                    return hresult.e_Fail;
                }
                m_graphType = (GraphicType)iLocGrType;

                // 4.3

                if (!info.GetValue("presType", out iLocGrType)) {
                    return hresult.e_Fail;
                }
                m_presType = (KmObject.KmPresentType)iLocGrType;
            }

            bool bModifyCntData = true;

            var ctx = info.Context as McSerializationContext;
            if(ctx != null) {
                bModifyCntData = ctx.Mode != SerializationMode.MemberwiseClone && !(
                    McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Save
                    );
            }
            // TryModify runs only on a non-first load, when modification is allowed, and only if
            // the reference plane actually moved. Reloading an unchanged plane leaves contained
            // data untouched.
            if (!m__bDumbObject && bModifyCntData) {
                if (isMovedRefPlane) {

                    TryModify();
                    m_bPlaneChanged = true;
                }
            }
            // else - отложим все это до запроса свойств чтобы не тормозить работу с чертежом

            m__bDumbObject = false;



            return hresult.s_Ok;
        }

        /// <summary>
        /// The order of the Put calls is the stream format for version 3.10: any reader must take
        /// values in exactly this sequence, so adding, removing or reordering a call changes what
        /// every later value is read as.
        /// </summary>
        public override hresult write(McStream S) {
            S.PutVersion(3, 10);

            S.PutBool(m_bPlaneChanged);
            S.PutBool(m_bErr);
            m_Plane_acs.write(S);
            m_LinkPrm1.write(S);
            m_LinkPrm2.write(S);
            S.PutId(m_HostViewId);
            S.PutInt(m__OthrIntIdSeed);
            S.PutMatrix(m_Tfm);
            S.PutPoint(m_DefPt_dcs);

            S.PutInt((int)m__viewType);
            S.PutString(m__strID);
           
            S.PutInt(m_OthrIdsToInfo.Count);
            foreach (var pair in m_OthrIdsToInfo) {
                S.PutId(pair.Key);
                S.PutInt(pair.Value.id);
                S.PutInt(pair.Value.useCount);
            }

            S.PutInt((int)m_presType);
            S.PutInt((int)this.m_graphType);



            SerializationMode mode = S.Mode;
            // Contained ids are written only when the view is not locked, KmV exists and the mode
            // is not a memberwise clone; otherwise a bare count of 0 keeps the layout aligned.
            if (!IsLocked &&  KmV != null && (mode != SerializationMode.MemberwiseClone)) {

                List<McObjectId> subIDs = null;
                var subObjIds = KmV.GetContainedInstancesIds(null);

                HashSet<McObjectId> srcCnt;

                // If KmMain.s_srcViewIdToItsInitialCont has an entry for this view, only ids found
                // in that set are written, keeping KmV's order. For example, contained A, B, C
                // with an initial set of {A, C} writes 2, A, C.
                if (KmMain.s_srcViewIdToItsInitialCont.TryGetValue(this.ID, out srcCnt)) {
                    subIDs = new List<McObjectId>();
                    foreach (var subId in subObjIds) {
                        if (srcCnt.Contains(subId)) {
                            subIDs.Add(subId);
                        }
                    }
                } else {
                    subIDs = subObjIds;
                }


                S.PutInt(subIDs.Count);
                foreach (var subId in subIDs) {
                    // Written with the Ref modifier, unlike the plain ids elsewhere in this
                    // stream.
                    S.PutId(subId, McObjectId.TypeModifier.Ref);
                }

            }
            else S.PutInt(0);


            // Written as a count followed by alternating key and value ids, so a reader must take
            // pairs in that order.
            S.PutInt(m_idObjInViewCubeForCloneObj.Count);
            foreach (var keyval in m_idObjInViewCubeForCloneObj)
            {
                S.PutId(keyval.Key);
                S.PutId(keyval.Value);
            }

            S.PutInt(m_idExlcludedObjsForProj.Count);
            foreach (var item in m_idExlcludedObjsForProj)
            {
                S.PutId(item);
            }

            S.PutBool(m_bViewIsLocked);
            S.PutId(m_3dViewCubeID);
            S.PutId(m_parentId);

            S.PutInt(m_childsIds.Count);
            foreach (var item in m_childsIds)
            {
                S.PutId(item);
            }

            S.PutBool(m_bAlignView);
            S.PutInt((int)m_viewDir);

            S.PutBool(m_bShowHatches);
            S.PutBool(m_bShowHiddenLines);
            S.PutBool(m_bShowAxisGrids);
            S.PutBool(m_bShowBoltedConnection);
            S.PutBool(m_bShowWeldedSeam);

            S.PutBool(m_bShowTextNote);
            S.PutId(m_textNoteId);
            S.PutBool(m_bShowScale);
            S.PutDouble(m_sizeText);
            S.PutString(m_strTextStyle);
            S.PutBool(m_bShowTangentEdges);
            S.PutMatrix(m_viewCubeTfm);

            // A presence flag comes first, so a null settings object writes only false and a
            // reader knows whether the settings block follows.
            bool bProjSettings = m_projSettings != null;
            S.PutBool(bProjSettings);
            if(bProjSettings) {
                m_projSettings.write(S);
            }

            // Closes the block opened by PutVersion; every field must be written before this call
            // to fall inside the versioned block.
            S.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }
    }
}
