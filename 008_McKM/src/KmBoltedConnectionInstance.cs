/*
 * Represents a bolted connection in the drawing: an array of identical joints (bolt, nuts,
 * washers) placed through one or more parts. The joint's parametric objects are kept serialized in
 * a stream. Each geometry setter reloads them from that stream, edits one property and hands the
 * list to SetBoltedConnectionData, which rebuilds the derived connection data and caches and
 * pushes the change to sibling instances through the meta object. Placement (positions, depth,
 * target parts, plane binding) lives in the IPP definition data, whose part ids get reactors and
 * hole cutters. The host view, connection object and meta object are found by walking the project
 * node graph, and every setter calls TryModify before changing any state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
    [CustomEntity("{110BB1B8-22B6-4AEE-AABA-04592D27EB26}", "KmBoltedConnection", "KmBoltedConnection")]
    public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst,
        Pelvira.Mc3D.I3dQueryable, IRfDependedObjectsUpdater, IKmSolidBodyFeatureBuiltEventReceiver, IKmObjectWithSolidBody
    {
        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image of its own (0).</summary>
        public int _3D_ImageID { get { return 0; } }

        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image.</summary>
        public void _Set3dImage(int id, Pelvira.Graphics.McCxImage image) { }

        public const int GsMARKER_RANGE = 100000;
        /// <summary>
        /// The sine of 60 degrees, √3/2.
        /// </summary>
        public const double SIN60 = 0.8660254037844386;

        /// <summary>
        /// 3D helper created and initialised in the constructor; Is3d asks it whether the instance
        /// is in 3D mode.
        /// </summary>
        private Km3dCommonImpl m_3dImpl;
        /// <summary>
        /// Serialized set of the joint's parametric objects; LoadBFObjectsSet turns it back into a
        /// list, and SetBoltedConnectionData replaces it after every edit.
        /// </summary>
        private McStream m_jointSetStream;
        /// <summary>
        /// Placement of the joint array; SetIppDefinition and SetDefaultRectArrIppDefinition
        /// replace it as a whole.
        /// </summary>
        private IppDefinitionData m_ippDefData;
        private ViewType2D m_viewType2d;
        private MarkNoteType m_markType;
        /// <summary>
        /// Data derived from the joint list (connector diameter and rod length, components, mark
        /// notes); rebuilt in SetBoltedConnectionData, so values read before an edit are stale
        /// afterwards.
        /// </summary>
        private BoltedConnectionData m_bcData;
        /// <summary>
        /// Receives MarkNoteChanged from the mark-flag and mark-type setters.
        /// </summary>
        private RfStateFlags m_StateFlags;
        private Km3dCuttingByCylindersArray.HoleParams m_holeParams;
        private TargetParts m_targetOvalHoles;
        private string m__strID;
        private bool m__bInPlaceMode;
        private bool m__bInHostViewSelMode;

        /// <summary>
        /// The parameterless and flags-only constructors use the Entities overlay mode and 2D, so
        /// with no flags the scale is taken from the current style.
        /// </summary>
        public KmBoltedConnectionInstance() : this(CreateObjectFlags.None, ObjectOverlays.OverlayModeEnum.Entities, false) { }
        public KmBoltedConnectionInstance(CreateObjectFlags flags) : this(flags, ObjectOverlays.OverlayModeEnum.Entities, false) { }

        public KmBoltedConnectionInstance(bool b3d) : this(CreateObjectFlags.None, ObjectOverlays.OverlayModeEnum.Entities, b3d) { }

        /// <summary>
        /// Cuttings returned by SetHoles; each call overwrites the whole list rather than
        /// appending.
        /// </summary>
        private List<McObjectId> m_holeCuttersIds = new List<McObjectId>();

        private ViewType3D m_viewType3d = ViewType3D.Full;
        private bool m_bEnableHoles = true;
        /// <summary>
        /// Placement transform taken out of the IPP definition in SetIppDefinition, which then
        /// resets the definition's own transform to identity.
        /// </summary>
        private Matrix3d m_tfm = Matrix3d.Identity;
        private Matrix3d m_localPartMatrix = Matrix3d.Identity;
        private Matrix3d m_assocOffsetMatrix = Matrix3d.Identity;

        private McParametricObject.ViewType m_viewSide = McParametricObject.ViewType.Front;

        /// <summary>
        /// Body caches: the parametric cache is cleared and the simple one rebuilt whenever the
        /// joint set changes.
        /// </summary>
        private Dictionary<long, SolidBody> m__parametricBodyCache = new Dictionary<long, SolidBody>();
        private Dictionary<long, SolidBody> m__simpleBodyCache = new Dictionary<long, SolidBody>();
        private List<ViewGeometry2D> m__2dGeomCache = new();

        /// <summary>
        /// Resolved lazily from the project by HostViewInst; the temporary id wins only while
        /// host-view selection mode is on.
        /// </summary>
        private McObjectId m_IdHostView = McObjectId.Null;
        private McObjectId m__IdTempHostView = McObjectId.Null;

        private int m__iIncludeInSpec = 1; //0 - undefined, 1 - yes, -1 - no

        /// <summary>
        /// Maps keyed by object id: ray intersection points and part transforms.
        /// </summary>
        private Dictionary<McObjectId, List<Point3d>> m__rayIntPointsMap = new Dictionary<McObjectId, List<Point3d>>();
        private Dictionary<McObjectId, Matrix3d> m__partsTfmCache = new Dictionary<McObjectId, Matrix3d>();

        /// <summary>
        /// The IPP data and the 3D helper both take this instance, so they are created before
        /// anything reads placement. b3d is passed only to the helper's OnCreate.
        /// </summary>
        public KmBoltedConnectionInstance(CreateObjectFlags flags, ObjectOverlays.OverlayModeEnum mode, bool b3d) : base(mode)
        {
            m_ippDefData = new IppDefinitionData(this, default(IppDefinitionType));
            m_jointSetStream = new McStream((McStream.ContentType)0x10000);
            m_3dImpl = new Km3dCommonImpl(this);
            m_3dImpl.OnCreate(b3d);
            m_holeParams.Reset();
            // With bit 1 of the flags clear, the entity scale and measure scale are copied from
            // the current style; with it set, the entity keeps the scale it already has.
            if (((int)flags & 1) == 0)
            {
                DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
            }
        }

        public MarkNoteType TypeOfMarkNote
        {
            get { return m_markType; }
            set { SetMarkNoteType(value); }
        }

        bool m_bIs2dExactProjection;
        public bool Is2dExactProjection
        {
            get { return m_bIs2dExactProjection; }
            set
            {
                // Assigning the same value returns early, so the entity is not opened for
                // modification.
                if (m_bIs2dExactProjection == value)
                {
                    return;
                }
                // The return value of TryModify is ignored here, so the field changes even if
                // opening for modification fails.
                TryModify(0u);
                m_bIs2dExactProjection = value;
            }
        }

        public bool InPlaceMode
        {
            get { return m__bInPlaceMode; }
        }

        /// <summary>
        /// Описание заготовки массива болтов
        /// </summary>
        public IppDefinitionData IppDef
        {
            get { return m_ippDefData; }
        }

        public ViewType3D View3D
        {
            get { return m_viewType3d; }
            set { SetView3D(value); }
        }

        public ViewType2D View2D
        {
            get { return m_viewType2d; }
            set { SetView2D(value); }
        }

        public bool EnableHoles
        {
            get { return m_bEnableHoles; }
            set { SetEnableHoles(value); }
        }

        public TargetParts TargetOvalHoles
        {
            get { return m_targetOvalHoles; }
        }

        public BoltedConnectionData BoltedConnection
        {
            get { return m_bcData; }
        }

        public bool IsPlaced
        {
            get { return true; }
        }

        public IKmGenericObj KmO
        {
            get { return BoltedConnectionObj; }
        }

        public McParametricObject.ViewType ViewSide
        {
            get { return m_viewSide; }
        }

        /// <summary>
        /// An entity not yet in the database counts as fine, and so does one without a project
        /// node; only a node whose project cannot be resolved gives false.
        /// </summary>
        public bool IsProjectOk
        {
            get
            {
                if (ID.IsNull)
                {
                    return true;
                }
                var objNode = DbEntity.ProjectNode;
                if (objNode != null)
                {
                    if (KmProject.ProjectFromNode(objNode) == null)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public KmGroup HostGroup
        {
            get
            {
                var hostView = HostViewInst;
                if (hostView == null)
                {
                    return null;
                }

                return hostView.HostKmGroup;
            }
        }

        /// <summary>
        /// The connection object wraps the grandparent of this entity's project node. Any exception
        /// on the way gives null, like a missing node.
        /// </summary>
        public KmBoltedConnection BoltedConnectionObj
        {
            get
            {
                try
                {
                    var objn = DbEntity.ProjectNode;
                    if (objn == null)
                    {
                        return null;
                    }
                    return new KmBoltedConnection(objn.Parent.Parent);
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// The meta object is the parent of the single member of the "BoundBoltedConnections"
        /// group. No group, an empty one or one with several members all give null.
        /// </summary>
        public KmMetaBoltedConnection MetaBoltedConnection
        {
            get
            {
                try
                {
                    //цепочка объект -> связанный объект комплекта -> метаобъект
                    var objn = DbEntity.ProjectNode;
                    if (objn == null)
                    {
                        return null;
                    }
                    var cgMetaBC = objn.Parent.Parent.GroupedBy("BoundBoltedConnections");
                    if (cgMetaBC == null || cgMetaBC.Count != 1)
                    {
                        return null;
                    }
                    return new KmMetaBoltedConnection(cgMetaBC[0].Parent);
                }
                catch
                {
                }

                return null;
            }
        }
        /// <summary>
        /// Resolves the host view on demand. When neither id is set and the entity has a database
        /// id, the first member of the "InclKmIns" group of the node's parent leads to a
        /// view-instance node, whose id is stored in m_IdHostView so later calls skip the lookup.
        /// Errors leave the id null.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    //пробуем поднять хоста из проекта
                    if (!ID.IsNull)
                    {
                        try
                        {
                            var objn = DbEntity.ProjectNode;
                            if (objn != null)
                            {
                                var idns = objn.Parent;
                                if (idns != null)
                                {
                                    var cg = idns.GroupedBy("InclKmIns");
                                    if (cg != null && cg.Count > 0)
                                    {
                                        //входом для каждой группы является экземпляр вида с деталью
                                        var idnIns = cg[0].Parent;
                                        if (idnIns != null)
                                        {
                                            var objNode = idnIns.GetFirstObjectNode(0);
                                            if (objNode != null)
                                            {
                                                m_IdHostView = objNode.GetDBObjectID(false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                var hostId = m_IdHostView;
                // In host-view selection mode a set temporary id takes precedence over the stored
                // host.
                if (m__bInHostViewSelMode && !m__IdTempHostView.IsNull)
                {
                    hostId = m__IdTempHostView;
                }
                // Gives null if the id is null or the object is not a KmViewInstance.
                return hostId.GetObject() as KmViewInstance;
            }
        }

        /// <summary>
        /// The undefined state (0) counts as included. For example, if the "boltedConInSpec"
        /// property is missing or not a bool, the internal value is 0, 0 &gt;= 0 holds, and the
        /// result is true. Only an explicit false (-1) excludes.
        /// </summary>
        public bool IncludeInSpecification
        {
            get
            {
                try
                {
                    return _IncludeInSpecInternal >= 0;
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Outside a project this returns the cached value (1 by default). Inside one it reads the
        /// bool property from the node's parent, caches it as 1 or -1 and returns it. A non-bool
        /// value or an exception gives 0 and leaves the cache as it was.
        /// </summary>
        int _IncludeInSpecInternal
        {
            get
            {
                try
                {
                    var objn = DbEntity.ProjectNode;
                    if (objn == null)
                    {
                        return m__iIncludeInSpec;
                    }
                    var especValue = objn.Parent.ObjectProperties.GetValueEx("boltedConInSpec", 0);
                    if (!(especValue is bool))
                    {
                        return 0;
                    }
                    m__iIncludeInSpec = (bool)especValue ? 1 : -1;
                    return m__iIncludeInSpec;
                }
                catch
                {
                }

                return 0;
            }
        }

        /// <summary>
        /// Объект габаритного окна, содержащий компонент
        /// </summary>
        public McObjectId MarkNoteID
        {
            get { return GetAnyMarkNote(); }
            // Assignments are ignored; the getter always takes the first non-null mark note from
            // the connection data.
            set
            {
            }
        }

        public string PropNameForMarkNote
        {
            get { return ""; }
        }

        public bool Is3d
        {
            get
            {
                try
                {
                    if (m_3dImpl.Is3d)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                }

                return false;
            }
        }

        public bool HasConditionalView
        {
            get
            {
                return false;
            }
        }

        internal bool IsCycleInsertion
        {
            get { return m_IsCycleInsertion; }
            set { m_IsCycleInsertion = value; }
        }

        internal bool IsMultipleInsertion
        {
            get { return m_IsMultipleInsertion; }
            set { m_IsMultipleInsertion = value; }
        }

        private bool m_IsCycleInsertion;

        private bool m_IsMultipleInsertion;

        /// <summary>
        /// Positions along the first direction times positions along the second, where a second
        /// count of 0 is treated as 1. For example, 3 and 0 give 3, and 3 and 2 give 6. A first
        /// count of 0 always gives 0.
        /// </summary>
        public int GetBoltsCount()
        {
            int count1 = m_ippDefData.GetNumPositions(0);
            int count2 = m_ippDefData.GetNumPositions(1);
            if (count2 == 0)
            {
                count2 = 1;
            }
            return count1 * count2;
        }

        public double GetDepth()
        {
            m_ippDefData.GetDepth(out double depth, 0, 0, -1);
            return depth;
        }

        /// <summary>
        /// Joins the selected meta-object fields with ", " in a fixed order: denomination,
        /// position, designation, count. For example, MetaMark plus Count gives the position, ", "
        /// and the count. Without a meta object, or with none of these flags set, it returns false
        /// and sRes stays a single space.
        /// </summary>
        public bool GetMetaObjectMarkNote(MarkNoteFlags flags, out string sRes)
        {
            sRes = " ";
            var metaObj = MetaBoltedConnection;
            if (metaObj == null)
            {
                return false;
            }

            var sb = new StringBuilder();
            if ((flags & MarkNoteFlags.MetaDenomination) != 0)
            {
                sb.Append(metaObj.Denomination);
            }
            if ((flags & MarkNoteFlags.MetaMark) != 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(metaObj.PartPosition);
            }
            if ((flags & MarkNoteFlags.MetaDesignation) != 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(metaObj.Designation);
            }
            if ((flags & MarkNoteFlags.Count) != 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(metaObj.GetCount());
            }

            if (sb.Length == 0)
            {
                return false;
            }

            sRes = sb.ToString();
            return true;
        }

        /// <summary>
        /// Changes the mark (position) of this instance. The special "new mark" value creates a new
        /// mark. Any other value is stripped of its suffix and must have the meta object's prefix.
        /// The instance is then bound to an existing meta object with that position and type, or,
        /// if there is none, the current meta object takes the position.
        /// </summary>
        public bool SetPartPosition(string value)
        {
            if (value == null)
            {
                return false;
            }
            //получаем метаобъект, который хранит все марки
            var metaObj = MetaBoltedConnection;
            if (metaObj == null)
            {
                return false;
            }

            if (value == Resources.Strings.NewMark)
            {
                //установка новой позиции
                //Для новой установки позиции выставляем флаг изменения объекта в сессии MultiCAD
                //Это вызовет операцию синхронизации чертежа и базы MultiCAD,
                //а внутри происходит пополнение базы кэша объектов
                //без этого проекция новой позиции в базе кэша будет сконфликтована с исходной
                DbEntity.AddChangesFlags(256u);
                TryModify();
                return KmGenericObjects.SetNewMark(metaObj, this);
            }

            // The host group is needed only to search for an existing meta object with the
            // requested position.
            value = KmMetaObject.RemoveSuffix(metaObj, value);
            var group = HostGroup;
            if (group == null)
            {
                return false;
            }

            TryModify(256u);

            var prefix = RfMetaObject.GetPrefixFromPosString(value);
            // Returns false when the prefix differs, with the entity already opened for
            // modification by the previous line.
            if (prefix != metaObj.PartPositionPrefix)
            {
                return false;
            }

            // Registered with KmMain before the search and the rebinding that follow.
            KmMain.RegErasedKmObjInst(this);
            //ищем метаобъект, у которого номер позиции и тип объекта те что заданы
            var metaObjTarget = group.GetContainingMetaBoltedConnectionByPositionAndTypeId(value, metaObj.ObjectTypeID);
            if (metaObjTarget == null)
            {
                //просто меняем поизицию - будет создан новый метаобъект
                return metaObj.SetPartPosition(value);
            }
            //связываем найденный метаобъект с текущим объектом
            if (KmGenericObjects.BindKmObjectInstance(metaObjTarget, this, true))
            {
                DbEntity.Update();//чтобы в базе сразу появилась запись о том, что объект связан с другим метаобъектом
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first non-null id in the order the connection data lists them, or a null id
        /// when there are none.
        /// </summary>
        public McObjectId GetAnyMarkNote()
        {
            foreach (var id in m_bcData.GetMarkNotesIds())
            {
                if (id.IsNull == false)
                {
                    return id;
                }
            }

            return McObjectId.Null;
        }

        /// <summary>
        /// Mass of one joint times the number of joints. For example, 0.25 per joint with a 3 × 2
        /// array gives 1.5.
        /// </summary>
        public double GetMass()
        {
            var massOneJoint = m_bcData.GetMass();
            var numOfJoints = GetBoltsCount();
            return massOneJoint * numOfJoints;
        }

        /// <summary>
        /// Text form of the joint stream; SetJointStream accepts the same form.
        /// </summary>
        public string GetStrJointStream()
        {
            return m_jointSetStream.ToString(true);
        }
        /// <summary>
        /// Установить данные о деталюьных объектах всех компонентов узла из строки
        /// (используется для тестирования)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetJointStream(string value)
        {
            // Returns false for an empty string, for text equal to the current stream, or for text
            // that yields no parametric objects.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            var oldValue = m_jointSetStream.ToString(true);
            if (value.Equals(oldValue))
            {
                return false;
            }
            var partList = LoadBFObjectsSet(McStream.FromString(value));
            if (partList.Count == 0)
            {
                return false;
            }

            // Passes false, so sibling instances are not updated from here.
            return SetBoltedConnectionData(partList, false);
        }

        public bool SetViewSide(McParametricObject.ViewType value)
        {
            if (value == m_viewSide)
            {
                return false;
            }

            // Opened for modification before the field changes; mark-note parameters are reset
            // afterwards because they depend on the view side.
            if (TryModify(true) == false)
            {
                return false;
            }

            m_viewSide = value;
            ResetMarkNotesParams();

            return true;
        }

        bool SetBoltedConnectionData(List<McParametricObject> jointList)
        {
            return SetBoltedConnectionData(jointList, true);
        }
        /// <summary>
        /// Common end point of every joint edit. Rejects a null or empty list, marks the first
        /// object with the "kmBolt" public property, re-serializes the list into the stream and
        /// rebuilds the connection data. Dynamic data is carried over from the previous data, the
        /// caches are rebuilt from the new list, and by default sibling instances are updated.
        /// </summary>
        bool SetBoltedConnectionData(List<McParametricObject> jointList, bool bUpdateInstances)
        {
            if (jointList == null || jointList.Count == 0)
            {
                return false;
            }

            if (TryModify(true) == false)
            {
                return false;
            }

            var boltedJointPropKey = jointList[0].Public.GetOrCreate("kmBolt");
            // Set only when undefined, so an existing value of the property is kept.
            if (boltedJointPropKey.IsUndefined)
            {
                boltedJointPropKey.AsString = "1";
            }

            m_jointSetStream = SaveBFObjectsSet(jointList);

            var oldConnData = m_bcData;
            m_bcData = BoltedConnectionData.FromParametricObjectSet(jointList);
            // The new data is built from the objects alone; without this copy the per-instance
            // dynamic state held in the old data would be lost.
            m_bcData.CopyDynamicData(oldConnData);
            RebuildSimpleBodyCache(false);
            m__parametricBodyCache.Clear();
            Rebuild2dGeometryCache(jointList);

            if (bUpdateInstances)
            {
                UpdateAllInstances();
            }
            return true;
        }

        public bool SetDiameter(double value)
        {
            // A non-positive diameter is rejected, as is one equal to the current thread diameter
            // within tolerance.
            if (Util.FLE(value, 0))
            {
                return false;
            }

            if (Util.FEQ(m_bcData.m_connector.m_rThreadDiameter, value))
            {
                return false;
            }

            var partList = LoadBFObjectsSet(m_jointSetStream);
            if (partList.Count == 0)
            {
                return false;
            }

            // Every part that has a "dr" property receives the new diameter; parts without it are
            // left unchanged.
            foreach (var po in partList)
            {
                var prop = po.DbEntity.ObjectProperties.GetProperty("dr");
                if (prop != null)
                {
                    prop.SetValue(value);
                    po.DbEntity.Update();
                }
            }

            return SetBoltedConnectionData(partList);
        }

        /// <summary>
        /// Rejects a non-positive length or the current one, and fails if the joint has no "Screw"
        /// object or that object has no "L" property. Only the screw's "L" changes; the other parts
        /// are re-saved unchanged.
        /// </summary>
        public bool SetLength(double value)
        {
            if (Util.FLE(value, 0))
            {
                return false;
            }

            if (Util.FEQ(m_bcData.m_connector.m_rLengthOfTheRod, value))
            {
                return false;
            }

            var partList = LoadBFObjectsSet(m_jointSetStream);
            if (partList.Count == 0)
            {
                return false;
            }

            //описание болта
            var boltPO = partList.Find(po => po.ClassName == "Screw");
            if (boltPO == null)
            {
                return false;
            }

            //параметр длины
            var lengthProp = boltPO.DbEntity.ObjectProperties.GetProperty("L");
            if (lengthProp == null)
            {
                return false;
            }

            lengthProp.SetValue(value);
            boltPO.DbEntity.Update();

            return SetBoltedConnectionData(partList);
        }

        /// <summary>
        /// Задает размер гайки в соединении
        /// </summary>
        /// <param name="nut">Параметры гайки</param>
        /// <param name="value">Размер, на который нужно изменить гайку</param>
        /// <returns></returns>
        bool SetNutSize(NutData nut, double value)
        {
            return SetNutSize(new[] { nut }, new[] { value });
        }

        /// <summary>
        /// Задает размер гаек в соединении
        /// </summary>
        /// <param name="nutArr">Параметры гаек</param>
        /// <param name="sizeArr">Размер, на который нужно изменить гайку</param>
        /// <returns></returns>
        bool SetNutSize(NutData[] nutArr, double[] sizeArr)
        {
            var vTupleNutSize = new List<Tuple35<NutData, double>>();
            int nNuts = Math.Min(nutArr.Length, sizeArr.Length);
            for (int i = 0; i < nNuts; i++)
            {
                var nut = nutArr[i];
                var rSize = sizeArr[i];
                if (nut.m_bIsSizeReadonly || Util.FLE(rSize, 0) || Util.FEQ(nut.m_rSize, rSize))
                {
                    continue;
                }

                vTupleNutSize.Add(new Tuple35<NutData, double>(nut, rSize));
            }

            if (vTupleNutSize.Count == 0)
            {
                return false;
            }

            var partList = LoadBFObjectsSet(m_jointSetStream);
            if (partList.Count == 0)
            {
                return false;
            }

            foreach (var po in partList)
            {
                if (po.ClassName != "Nut")
                {
                    continue;
                }

                var extNut = NutData.FromParametricObject(po);

                var iNutTupleIndex = vTupleNutSize.FindIndex(x => x.First.IsSimilarTo(extNut));
                if (iNutTupleIndex < 0)
                {
                    continue;
                }

                po.DbEntity.ObjectProperties["s"] = vTupleNutSize[iNutTupleIndex].Second; //"s" - размер под ключ
                po.DbEntity.Update();
            }

            return SetBoltedConnectionData(partList);
        }

        /// <summary>
        /// Returns true if any component changed. The |= keeps calling SetMarkFlags for the
        /// remaining components after one succeeds.
        /// </summary>
        public bool SetAllMarkFlags(MarkNoteFlags value)
        {
            bool bRes = false;
            var components = m_bcData.GetComponents();
            foreach (var component in components)
            {
                bRes |= SetMarkFlags(component, value);
            }

            return bRes;
        }

        /// <summary>
        /// No change, and no modification, when the flags already match. Otherwise the component
        /// decides the result, and MarkNoteChanged is set either way.
        /// </summary>
        public bool SetMarkFlags(IBoltedConnectionComponent component, MarkNoteFlags value)
        {
            if (value == component.GetMarkFlags())
            {
                return false;
            }

            if (TryModify(true) == false)
            {
                return false;
            }

            var bRes = component.SetMarkFlags(value);
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            return bRes;
        }

        /// <summary>
        /// After a count change the bolt length is recalculated for the current array depth. If
        /// that gives a positive new length, SetLength rebuilds the joint and updates instances
        /// itself. When SetLength does nothing (for example the length is unchanged), instances are
        /// updated directly so the new count still spreads.
        /// </summary>
        public bool SetComponentCount(IBoltedConnectionComponent component, int idx, int value)
        {
            if (component.GetCount(idx) == value)
            {
                return false;
            }

            if (TryModify() == false)
            {
                return false;
            }

            bool bRes = component.SetCount(idx, value);
            if (bRes)
            {
                var depth = GetDepth();
                var length = GetBoltLengthForThickness(depth);
                //[KM-491,#586] Если изменить количество шайб и размещения, то узел не изменяется по рассчитанной длине
                var bUpdOk = false;
                if (length > 0)
                {
                    bUpdOk = SetLength(length);
                }
                if (!bUpdOk) 
                {
                    UpdateAllInstances();
                }
            }
            return bRes;
        }

        int m__iPropSyncVal;
        /// <summary>
        /// Only stores the value and reports whether it changed; the entity is not opened for
        /// modification.
        /// </summary>
        public bool SetSyncValue(int iValue)
        {
            if (m__iPropSyncVal == iValue)
            {
                return false;
            }
            m__iPropSyncVal = iValue;
            return true;
        }

        /// <summary>
        /// After switching, the source 3D object is updated when this is a projection clone, and
        /// the host view is told that this object changed so its holes are rebuilt.
        /// </summary>
        public bool SetEnableHoles(bool value)
        {
            if (value == m_bEnableHoles)
            {
                return false;
            }

            if (TryModify() == false)
            {
                return false;
            }
            m_bEnableHoles = value;

            UpdateProjectionClonedPartIds();

            var host = HostViewInst;
            //Перестроить отверстия для конкретного соединения (если видимость выставлена для экземпляра КСИ)
            if (!ID.IsNull && host != null)
            {
                host.OnViewInstObjectChanged(ID);
            }
            return true;
        }

        /// <summary>
        /// Works only for a 2D instance in a projection view. It finds the source 3D connection
        /// this entity was cloned from and copies the holes flag to it. Each source part's clone in
        /// this view is then opened for modification so it is redrawn. Returns true if at least one
        /// clone was found.
        /// </summary>
        bool UpdateProjectionClonedPartIds()
        {
            if (Is3d)
            {
                return false;
            }

            var host = HostViewInst;
            if (host == null || !host.IsProjectionView)
            {
                return false;
            }

            var srcId = host.GetSrc3dObjIDByClonedObj(ID);
            var srcInst = srcId.GetObjectOfType<KmBoltedConnectionInstance>();
            if (srcInst == null)
            {
                return false;
            }

            srcInst.EnableHoles = m_bEnableHoles;
            bool bRes = false;

            var cloneIdsArr = srcInst.IppDef.PartIds;
            for (int i = 0; i < cloneIdsArr.Count; i++)
            {
                McObjectId cloneId = host.GetCloneObjIDBySrcObj(cloneIdsArr[i]);
                var cloneEntity = cloneId.GetObjectOfType<McEntity>();
                if (cloneEntity != null)
                {
                    cloneEntity.TryModify(2u);
                    bRes |= true;
                }
            }

            return bRes;
        }
        
        /// <summary>
        /// A new type clears the existing mark notes through the connection data and sets
        /// MarkNoteChanged.
        /// </summary>
        public bool SetMarkNoteType(MarkNoteType value)
        {
            if (value == m_markType)
            {
                return false;
            }

            if (TryModify(true) == false)
            {
                return false;
            }

            m_markType = value;
            m_StateFlags |= RfStateFlags.MarkNoteChanged;
            m_bcData.TryEraseMarkNotes(true);

            return true;
        }
        public bool SetView3D(ViewType3D value)
        {
            if (m_viewType3d == value)
            {
                return false;
            }

            if (TryModify(true) == false)
            {
                return false;
            }

            m_viewType3d = value;

            return true;
        }

        public bool SetView2D(ViewType2D value)
        {
            if (m_viewType2d == value)
            {
                return false;
            }

            if(TryModify(true) == false)
            {
                return false;
            }

            // In a projection view any view type other than Full raises ZOrder to 10000 and
            // switches holes off, while Full switches them back on; elsewhere holes are left as
            // they are.
            m_viewType2d = value;

            // Without a host view the projection-specific handling is skipped.
            if (HostViewInst?.IsProjectionView == true)
            {
                //для вооьбщутвида режим холостого болтового соединения игнорируем
                if (m_viewType2d != ViewType2D.Full)
                {
                    ZOrder = 10000;
                    SetEnableHoles(false);
                }
                else
                {
                    SetEnableHoles(true);
                }
            }
            ResetMarkNotesParams();

            return true;
        }

        /// <summary>
        /// Replaces the placement with a 1 × 1 rectangular array with equal steps in both
        /// directions, one null part id, the given depth and an identity transform.
        /// </summary>
        bool SetDefaultRectArrIppDefinition(double rDepth, double rStep)
        {
            if (TryModify() == false)
            {
                return false;
            }
            var rectArrIppData = new RectArrIppData(this);
            rectArrIppData.SetCount1(1);
            rectArrIppData.SetCount2(1);
            rectArrIppData.SetStep1(rStep);
            rectArrIppData.SetStep2(rStep);
            rectArrIppData.SetPartsIDs(new List<McObjectId>() { McObjectId.Null });
            rectArrIppData.SetDepth(rDepth);
            rectArrIppData.SetTransform(Matrix3d.Identity);
            m_ippDefData = rectArrIppData;
            return true;
        }

        /// <summary>
        /// Adopts a new placement. The definition's transform moves into m_tfm and the definition
        /// itself is reset to identity. Each target part gets a reactor and a solid-body event
        /// registration for this entity. The local part matrix is then recalculated and the hole
        /// cutters are created with radius half the thread diameter (for example, 20 gives 10).
        /// </summary>
        bool SetIppDefinition(IppDefinition value)
        {
            if (value == null)
            {
                return false;
            }
            if (TryModify() == false)
            {
                return false;
            }

            m_ippDefData = IppDefinitionData.Create(value, this);
            var tfm = m_ippDefData.GetTransform();
            m_tfm = tfm;
            m_ippDefData.SetTransform(Matrix3d.Identity);

            var partIds = m_ippDefData.PartIds;
            for (int i = 0; i < partIds.Count; i++)
            {
                partIds[i].AddReactor(ID, false);
                KmMain.RegEventWhenSolidBodyFeatureIsBuilt(partIds[i], ID);
            }

            RecalculateLocalPartMatrix();

            m_holeCuttersIds = SetHoles(m_ippDefData, m_bcData.m_connector.m_rThreadDiameter * 0.5, ID);

            return true;
        }

        /// <summary>
        /// Adds one cylinder-array cutting to each target part, keyed by parentId. An existing
        /// cutting with that key is reused, so repeated calls do not add duplicates. Parts that
        /// cannot be opened, or that have no cutting service, are skipped, and a failed
        /// AddCuttingTool adds no id. A null definition gives an empty list.
        /// </summary>
        static List<McObjectId> SetHoles(IppDefinitionData ippDef, double rRadius, McObjectId parentId)
        {
            List<McObjectId> resLst = new List<McObjectId>();

            if (ippDef == null)
            {
                return resLst;
            }

            //создад элемент для вырезания отверстия под деталью
            var arrPart = ippDef.PartIds;
            foreach (var partId in arrPart)
            {
                var part = partId.GetObjectOfType<McEntity>();

                if (part != null)
                {
                    var srv = Km3dCuttingService.GetFromObject(part);
                    if (srv != null)
                    {
                        Km3dCuttingByCylindersArray cut = null;
                        // ToArray takes a snapshot of the service's cuttings before the search.
                        foreach (var c in srv.Cuttings.OfType<Km3dCuttingByCylindersArray>().ToArray())
                        {
                            //пробуем поискать существующий
                            if (c.CuttingObjectId == parentId)
                            {
                                cut = c;
                                break;
                            }
                        }
                        if (cut != null)
                        {
                            resLst.Add(cut.ID);
                        }
                        else
                        {
                            cut = new Km3dCuttingByCylindersArray();
                            cut.CuttingObjectId = parentId;
                            if (srv.AddCuttingTool(cut, true))
                            {
                                resLst.Add(cut.ID);
                            }
                        }
                    }
                }
            }

            return resLst;
        }

        void UpdateAllInstances()
        {
            // Pending changes are written first so the meta object copies the current state to its
            // other instances.
            if (DbEntity.IsModified)
            {
                DbEntity.Update();
            }
            var metaObj = MetaBoltedConnection;
            if (metaObj != null)
            {
                metaObj.UpdateByTemplate(this, true);
            }
        }

        /// <summary>
        /// After a copy inside a view, repeats the part registration, local matrix and hole setup
        /// done by SetIppDefinition, but keeps the copied placement. The target-plane binding and
        /// association parameters are taken from the source only when the copy has no plane, and
        /// the association parameters are then recalculated from the current position.
        /// </summary>
        public void OnCopyObjectInView(IKmGenericObjInst srcObj)
        {
            TryModify();
            var arrPart = m_ippDefData.PartIds;
            for (int i = 0; i < arrPart.Count; i++)
            {
                arrPart[i].AddReactor(ID, false);
                KmMain.RegEventWhenSolidBodyFeatureIsBuilt(arrPart[i], ID);
            }

            RecalculateLocalPartMatrix();

            m_holeCuttersIds = SetHoles(m_ippDefData, m_bcData.m_connector.m_rThreadDiameter * 0.5, ID);

            //нужно перенести привязку к плоскости из источника
            if (m_ippDefData.TargetPlaneId.IsNull)
            {
                if (srcObj is KmBoltedConnectionInstance src)
                {
                    var ipp = src.IppDef;
                    m_ippDefData.SetTargetPlaneId(ipp.TargetPlaneId);
                    m_ippDefData.SetAssocParams(ipp.GetAssocParams());
                    m_ippDefData.RecalcAssocParamsByPosition();
                }
            }
        }

#region raytest
        /// <summary>
        /// Пробует пересечь объект лучем и вернуть точки пересечений
        /// </summary>
        /// <param name="objId">Идентификатор пересекаемого объекта (McObjectId)</param>
        /// <param name="origin">Начало пересекающего луча</param>
        /// <param name="direction">Вектор направления пересекающего луча</param>
        /// <param name="rRadius">Радиус колоннны - "максимальная" погрешность попадания.</param>
        /// <returns>Точки пересечений</returns>
        public static List<Point3d> GetRaytestPoints(McObjectId objId, Point3d origin, Vector3d direction, double rRadius)
        {
            if (Service.RayTest3dEntity(objId, origin, direction, rRadius,
                out List<Point3d> rayIntPoints,
                out List<Vector3d> _, // point face normals
                out List<McObjectId> _) != hresult.s_Ok) //point cookies
            {
                return null;
            }

            return rayIntPoints;
        }

        /// <summary>
        /// Пробует пересечь объекты лучем и вернуть карту точек пересечений
        /// </summary>
        /// <param name="objIDs">Идентификаторы пересекаемых объектов (McObjectId)</param>
        /// <param name="origin">Начало пересекающего луча</param>
        /// <param name="direction">Вектор направления пересекающего луча</param>
        /// <param name="rRadius">Радиус колоннны - "максимальная" погрешность попадания.</param>
        /// <returns>Точки пересечений</returns>
        public static Dictionary<McObjectId, List<Point3d>> GetRaytestPoints(List<McObjectId> objIDs, Point3d origin, Vector3d direction, double rRadius)
        {
            var dict3dRayIntPoints = new Dictionary<McObjectId, List<Point3d>>();
            for (int i = 0; i < objIDs.Count; i++)
            {
                if (Service.RayTest3dEntity(objIDs[i], origin, direction, rRadius,
                    out List<Point3d> rayIntPoints,
                    out List<Vector3d> _, // point face normals
                    out List<McObjectId> _) == hresult.s_Ok) //point cookies
                {
                    dict3dRayIntPoints[objIDs[i]] = rayIntPoints;
                }
            }

            return dict3dRayIntPoints;
        }
#endregion

#region recalculating
        /// <summary>
        /// Uses the current rod length of the connector as the starting length.
        /// </summary>
        double GetBoltLengthForThickness(double thickness)
        {
            return GetBoltLengthForThickness(thickness, m_bcData.m_connector.m_rLengthOfTheRod);
        }

        /// <summary>
        /// Only the returned length is used; the extra output value is discarded.
        /// </summary>
        double GetBoltLengthForThickness(double thickness, double currentRodLength)
        {
            double rOut;
            return GetBoltLengthForThickness(thickness, false, out rOut, currentRodLength);
        }
#endregion
    }
}
