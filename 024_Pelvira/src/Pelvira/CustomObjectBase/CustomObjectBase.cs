/*
 * Supplies the managed base layer for custom drawing entities: grips that pass host grip callbacks
 * to typed delegates, a grip collection handed to GetGripPoints, contour grips with cycle modes
 * for polyline editing, and entity base classes whose overridable members return "not implemented"
 * style defaults. McSmartGrip<T> takes the untyped context object in each Fire method, casts it to
 * T and calls whichever delegate field is set, so behaviour is attached by assigning delegates
 * rather than by subclassing. McContourSmartGrip<T>.GetGrips4Contour builds vertex grips and then
 * segment-midpoint grips with consecutive ids, and each grip keeps its own cycle mode.
 * McCustomBase and McOverlappedBase each cache a native interface pointer obtained through a
 * disposable handle and clear it in mcs_reset. McCustomBase keeps a DBInfoSaver only around
 * non-DWG serialization, unless one already existed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

using Pelvira.CustomObjectBase.Serialization;
using Pelvira.Runtime;

namespace Pelvira.CustomObjectBase
{
    /// <summary>
    /// A grip whose behaviour lives in public delegate fields. When a delegate is unset, the
    /// matching Fire method does nothing, and the query methods then report null or zero.
    /// </summary>
    public class McSmartGrip<T>: McBaseGrip
    {
        /// <summary>
        /// FireMoveGrip calls this with the typed entity, this grip and the drag offset. The
        /// constructors that take a move argument store it here.
        /// </summary>
        public MoveGripDelegate MoveGrip;
        public OnCommandDelegate OnCommand;
        public GetContextMenuDelegate GetContextMenu;
        public MouseMoveDelegate MouseMove;
        public GetCycleModesDelegate GetCycleModes;
        public GetCurrentCycleModeIdDelegate GetCurrentCycleModeId;
        public GetCycleModeDelegate GetCycleMode;
        public SetCurrentCycleModeIdDelegate SetCurrentCycleModeId;

        /// <summary>
        /// Casts the host's context to T and returns default(T) instead of throwing when the object
        /// is not a T. Every delegate handler must therefore accept a null (or default) entity.
        /// </summary>
        internal T getEnt(object obj)
        {
            T ent = default(T);
            try
            {
                ent = (T) obj;
            }
            catch (InvalidCastException)
            {
            }
            return ent;
        }

        /// <summary>
        /// Forwards a drag to MoveGrip. The context passes through getEnt first, so a context of
        /// the wrong type reaches the handler as default(T).
        /// </summary>
        public override void FireMoveGrip(object Context, Vector3d offset)
        {
            if (MoveGrip != null)
                MoveGrip(getEnt(Context), this, offset);
        }

        public override void FireMouseMove(object Context, InputEventArgs entInfo, Vector3d offset)
        {
            if (MouseMove != null)
                MouseMove(getEnt(Context), entInfo, this, offset);
        }

        public override void FireOnCommand(object obj, int cmd)
        {
            if (OnCommand != null)
                OnCommand(getEnt(obj), cmd, this);
        }

        public override void FireGetContextMenu(object obj, List<ContextMenuItem> items)
        {
            if (GetContextMenu != null)
                GetContextMenu(getEnt(obj), this, items);
        }

        public override void FireGetCycleModes(object obj, out List<McCycleGripMode> gripModes)
        {
            // The out value is reset before the delegate check, so a grip without a handler
            // reports a null mode list rather than leaving the output unassigned.
            gripModes = null;
            if (GetCycleModes != null)
                GetCycleModes(getEnt(obj), out gripModes);
        }

        public override void FireGetCurrentCycleModeId(object obj, out uint id)
        {
            // With no handler, the current cycle mode id reads as 0.
            id = 0;
            if (GetCurrentCycleModeId != null)
                GetCurrentCycleModeId(getEnt(obj), out id);
        }

        public override void FireGetCycleMode(object obj, uint id, out McCycleGripMode gripMode)
        {
            gripMode = null;
            if (GetCycleMode != null)
                GetCycleMode(getEnt(obj), id, out gripMode);
        }

        public override void FireSetCurrentCycleModeId(object obj, uint id)
        {
            if (SetCurrentCycleModeId != null)
                SetCurrentCycleModeId(getEnt(obj), id);
        }


        /// <summary>
        /// The position-only overload leaves every delegate unset, so all Fire calls stay no-ops
        /// until fields are assigned.
        /// </summary>
        public McSmartGrip(Point3d position) : base(position)
        {
        }

        public McSmartGrip(Point3d position, MoveGripDelegate move)
            : base(position)
        {
            MoveGrip = move;
        }

        public McSmartGrip(Int32 id, Point3d position, MoveGripDelegate move)
            : base(id, position)
        {
            MoveGrip = move;
        }


        public McSmartGrip(Point3d position, GripAppearance appearance, Double rotation, String toolTip, System.Drawing.Color color)
            : base(position)
        {
            Appearance = appearance;
            // Rotates the X axis about Z by the given angle; the assignment inside the argument
            // also sets Normal to Z as a side effect. A rotation of 0 keeps Direction along X, and
            // a quarter turn gives the Y axis.
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            Color = color;
        }

        public McSmartGrip(Int32 id, Point3d position, GripAppearance appearance, Double rotation, String toolTip, System.Drawing.Color color)
            : base( id, position)
        {
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            Color = color;
        }

        /// <summary>
        /// Only this overload sets Type; the others keep the base default.
        /// </summary>
        public McSmartGrip(GripType type, Int32 id, Point3d position, GripAppearance appearance, Double rotation, String toolTip, System.Drawing.Color color)
            : base(id, position)
        {
            Type = type;
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            Color = color;
        }

        public McSmartGrip(Point3d position, GripAppearance appearance, Double rotation, String toolTip,
                    System.Drawing.Color color, MoveGripDelegate move) : base(position)
        {
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            Color = color;
            MoveGrip = move;
        }

        public McSmartGrip(Int32 id, Point3d position, GripAppearance appearance, Double rotation, String toolTip,
                    System.Drawing.Color color, MoveGripDelegate move) : base(id, position)
        {
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            Color = color;
            MoveGrip = move;
        }

        /// <summary>
        /// The overloads without a color argument leave Color at whatever the base grip sets.
        /// </summary>
        public McSmartGrip(Point3d position, GripAppearance appearance, Double rotation, String toolTip,
                    MoveGripDelegate move) : base(position)
        {
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            MoveGrip = move;
        }

        public McSmartGrip(Int32 id, Point3d position, GripAppearance appearance, Double rotation, String toolTip,
                    MoveGripDelegate move) : base(id, position)
        {
            Appearance = appearance;
            Direction = Vector3d.XAxis.RotateBy(rotation, Normal = Vector3d.ZAxis);
            ToolTip = toolTip;
            MoveGrip = move;
        }

        public delegate void MoveGripDelegate(T obj, McBaseGrip grip, Vector3d offset);
        public delegate void OnCommandDelegate(T obj, int commandId, McBaseGrip grip);
        public delegate void GetContextMenuDelegate(T obj, McBaseGrip grip, List<ContextMenuItem> items);
        public delegate void MouseMoveDelegate(T obj, InputEventArgs entInfo, McBaseGrip grip, Vector3d offset);
        public delegate void GetCycleModesDelegate(T obj, out List<McCycleGripMode> gripModes);
        public delegate void GetCurrentCycleModeIdDelegate(T obj, out uint id);
        public delegate void GetCycleModeDelegate(T obj, uint id, out McCycleGripMode gripMode);
        public delegate void SetCurrentCycleModeIdDelegate(T obj, uint id);
    }

    /// <summary>
    /// Collects the grips an entity reports from GetGripPoints, together with read-only view data
    /// (grid step, view direction, stretch flag) held in internal fields.
    /// </summary>
    public class GripPointsInfo
    {
        internal List<McBaseGrip> list;
        internal double gripGridStep;
        internal Vector3d viewDir;
        internal bool isStretch;

        /// <summary>
        /// The constructor is internal, so only this assembly creates instances. IsGetStretchPoints
        /// reads false unless internal code sets isStretch.
        /// </summary>
        internal GripPointsInfo()
        {
            this.isStretch = false;
        }

        /// <summary>
        /// Creates the list on first append, so an entity that adds no grips leaves list null.
        /// </summary>
        public void AppendGrip(McBaseGrip grip)
        {
            if (this.list == null)
                this.list = new List<McBaseGrip>();
            this.list.Add(grip);
        }

        public double GripGridStep { get { return this.gripGridStep; } }
        public Vector3d ViewDirection { get { return this.viewDir; } }
        public bool IsGetStretchPoints { get { return this.isStretch; } }
        /// <summary>
        /// Unlike the field, this getter never returns null; it creates an empty list on first
        /// read.
        /// </summary>
        public List<McBaseGrip> Grips
        {
            get 
            {
                if (this.list == null)
                    this.list = new List<McBaseGrip>();
                return this.list;
            }
        }
        public MoveGripsDelegate MoveGrips;
    }

    public partial class McContourSmartGrip<T> : McSmartGrip<T>
    {
        /// <summary>
        /// These values are the uint ids exchanged through the cycle-mode delegates; the get and
        /// set handlers cast directly between the enum and uint.
        /// </summary>
        public enum ContourGripModeId
        {
            kNormalStretch = 0,
            kAddVertex = 1,
            kRemoveVertex = 2,
            kLine2Arc = 3,
            kArc2Line = 4
        };

        internal ContourGripModeId m_ModeId;
        /// <summary>
        /// Index of the contour this grip belongs to; GetGrips4Contour copies it unchanged onto
        /// every grip it builds.
        /// </summary>
        internal int m_idxContour;
        internal bool m_bEnableRemoveMode;
        /// <summary>
        /// Set to -1 on vertex grips, while m_idxVertex is -1 on segment-midpoint grips. Exactly
        /// one of the two indexes is meaningful for a given grip.
        /// </summary>
        internal int m_idxSegment;
        internal int m_idxVertex;
        /// <summary>
        /// Tells segment-midpoint grips from vertex grips, and decides which mode ids
        /// OnSetCurrentCycleModeId accepts.
        /// </summary>
        internal bool m_bMiddleGrip;
        internal SegPlType m_segType;

        public int IndexContour
        {
            get { return m_idxContour; }
        }

        public int IndexVertex
        {
            get { return m_idxVertex; }
        }

        public int IndexSegment
        {
            get { return m_idxSegment; }
        }

        /// <summary>
        /// Builds a vertex grip at a polyline point, with segment type kVertex and no segment
        /// index.
        /// </summary>
        public McContourSmartGrip(int idxContour, int idxVertex, int id, Point3d position, MoveGripDelegate move)
            : base(id, position, move)
        {
            m_idxContour = idxContour;
            m_idxVertex = idxVertex;
            m_idxSegment = -1;
            m_segType = SegPlType.kVertex;
            m_bMiddleGrip = false;
            // onCreate runs last and forces m_bEnableRemoveMode to true, so any caller value for
            // that flag must be set after construction, as GetGrips4Contour does.
            onCreate();
        }

        /// <summary>
        /// Builds a segment-midpoint grip with rotation 0 and an empty tooltip. The caller sets
        /// Direction afterwards.
        /// </summary>
        public McContourSmartGrip(int idxContour, int idxSeg, SegPlType st, int id, Point3d position, McBaseGrip.GripAppearance appearance, MoveGripDelegate move)
            : base(id, position, appearance, 0, "", move)
        {
            m_idxContour = idxContour;
            m_idxVertex = -1;
            m_idxSegment = idxSeg;
            m_segType = st;
            m_bMiddleGrip = true;
            onCreate();
        }

        /// <summary>
        /// Returns vertex grips first and midpoint grips after them, numbering ids consecutively
        /// from idStartGrip. Example: an open contour with 4 points, 3 line segments and start id
        /// 10 gives vertex ids 10–13 and midpoint ids 14–16.
        /// </summary>
        public static List<McContourSmartGrip<T> > GetGrips4Contour(Polyline3d contour, int idxContour, int idStartGrip, MoveGripDelegate move)
        {
            List<McContourSmartGrip<T> > res = new List<McContourSmartGrip<T> >();
            // A null contour gives an empty list, and no ids are used.
            if (null == contour)
            {
                return res;
            }

            int cntVertices = contour.Points.Count;
            int cntSegments = contour.Segments.Count;

            // Vertex removal is allowed only when more than 2 segments remain (open) or more than
            // 3 (closed). Example: an open 3-segment polyline allows it, but a closed triangle
            // does not.
            bool bEnableRemove = cntSegments > (contour.IsClosed() ? 3 : 2) ? true : false;

            Point3d pt1;
            Point3d pt2;
            List<Vector3d> derivatives = null;
            int id = idStartGrip;
            // This tolerance is shared by segment classification and by ParamOf on arcs.
            Tolerance tol = new Tolerance(0.0001);

            for (int i = 0; i < cntVertices; i++)
            {
                // The id is post-incremented, so the next grip, vertex or midpoint, takes the
                // following number.
                McContourSmartGrip<T> grip = new McContourSmartGrip<T>(idxContour, i, id++, contour.Points[i], move);
                grip.m_bEnableRemoveMode = bEnableRemove;
                res.Add(grip);
            }

            // Only line and arc segments get a midpoint grip. Other segment types are skipped
            // without consuming an id, so ids stay contiguous across the grips actually created.
            for (int i = 0; i < cntSegments; i++)
            {
                SegPlType st = contour.Segments.SegType((uint)i, tol);
                if (st == SegPlType.kLine)
                {
                    LineSeg3d ls = (object)contour.Segments[i] as LineSeg3d;
                    if (null != ls)
                    {
                        pt1 = ls.StartPoint;
                        pt2 = ls.EndPoint;
                        // The midpoint is half the chord from the start point. Example: (0,0,0) to
                        // (4,2,0) gives (2,1,0).
                        Vector3d dirv = (pt2-pt1)*0.5;
                        Point3d gripPt = pt1+dirv;

                        McContourSmartGrip<T> grip = new McContourSmartGrip<T>(idxContour, i, SegPlType.kLine, id++, 
                            gripPt, McBaseGrip.GripAppearance.InsertVertex, move);
                        Vector3d v = pt2-pt1;

                        // Direction is the unit vector from start to end, not the half-length
                        // offset used for placement.
                        grip.Direction = v.GetNormal();
                        grip.m_bEnableRemoveMode = bEnableRemove;
                        res.Add(grip);
                    }
                }
                else if (st == SegPlType.kArc)
                {
                    CircArc3d ca = (object)contour.Segments[i] as CircArc3d;
                    if (null != ca)
                    {
                        pt1 = ca.StartPoint;
                        pt2 = ca.EndPoint;
                        double par1 = ca.ParamOf(pt1, tol);
                        double par2 = ca.ParamOf(pt2, tol);
                        // Evaluates the arc at the average of its start and end parameters, which
                        // is the midpoint along the arc. It asks for one derivative, so
                        // derivatives[0] is the tangent there.
                        Point3d midPt = ca.EvalPoint((par2+par1)*0.5, 1, ref derivatives);

                        // If no derivative comes back, the arc gets no grip and its id is not
                        // consumed.
                        if (null != derivatives && derivatives.Count != 0)
                        {
                            McContourSmartGrip<T> grip = new McContourSmartGrip<T>(idxContour, i, SegPlType.kArc, id++, 
                                midPt, McBaseGrip.GripAppearance.InsertVertex, move);
                            Vector3d v = derivatives[0];
                            grip.Direction = v.GetNormal();
                            grip.m_bEnableRemoveMode = bEnableRemove;
                            res.Add(grip);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Starts every grip in normal-stretch mode with removal enabled, and routes the four
        /// cycle-mode delegates to this grip's handlers. Those handlers read and write m_ModeId on
        /// this instance.
        /// </summary>
        private void onCreate()
        {
            m_ModeId = ContourGripModeId.kNormalStretch;
            m_bEnableRemoveMode = true;
            GetCycleModes = OnGetCycleModes;
            SetCurrentCycleModeId = OnSetCurrentCycleModeId;
            GetCurrentCycleModeId = OnGetCurrentCycleModeId;
            GetCycleMode = OnGetCycleMode;
        }

        private void OnGetCurrentCycleModeId(T obj, out uint id)
        {
            // Returns the stored mode as its numeric enum value, for example 3 for kLine2Arc.
            id = (uint)m_ModeId;
        }

        private void OnSetCurrentCycleModeId(T obj, uint id)
        {
            // Ids outside the accepted set are ignored, so the current mode stays as it was.
            if (m_bMiddleGrip)
            {
                // Midpoint grips accept 0, 1, 3 and 4 (stretch, add vertex, line to arc, arc to
                // line). They reject 2, since vertex removal applies to vertices.
                if (id >= 0 && (id <= 1 || (id > 2 && id <= 4)))   
                    m_ModeId = (ContourGripModeId)id;
            }
            else
            {
                // Vertex grips accept only 0 to 2 (stretch, add vertex, remove vertex).
                if (id >= 0 && id <= 2)                
                    m_ModeId = (ContourGripModeId)id;
            }
        }
    }


    [Serializable()]
    public partial class McCustomBase : McEntity, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// The COM HRESULT for "not implemented". The default virtuals below return it when a
        /// subclass does not override them.
        /// </summary>
        internal const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// OnQueryUpdateLevel returns one of these values, with kNormal as its default.
        /// </summary>
        public enum UpdateLevel
        {
            kComplexGrouping = 2,
            kSimpleGrouping = 1,
            kNormal = 0
        }

        /// <summary>
        /// Serialized helper state. It may be null; IsTempObject treats null as a temporary object.
        /// </summary>
        protected DBInfoSaver m_saver;

        /// <summary>
        /// The native interface pointer cache is excluded from serialization; GetImpObj fills it
        /// lazily after load.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcNetMcEntity* m_pClass;

        /// <summary>
        /// Records whether OnSerializing created the saver, so that OnSerialized removes only a
        /// saver that did not exist before.
        /// </summary>
        [NonSerialized]
        private bool m_saverCreatedForWrite;

        /// <summary>
        /// Acts only when the saver holds a loaded "context" entry. It runs the internal
        /// deserialized hook first and then fires the event for OnDeserializedAttribute handlers,
        /// in that order.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {
            DBInfoSaver saver = this.m_saver;
            if ((saver != null) && ((saver.m_loaded != null) && saver.m_loaded.ContainsKey("context")))
            {
                StreamingContext context = (StreamingContext) this.m_saver.m_loaded["context"];
                this.OnDeserializedInternalMethod(context);
                McRealObjectHelper.FireSerializeEvent(this, context, typeof(OnDeserializedAttribute));
            }
        }

        /// <summary>
        /// Keeps an existing saver, so repeated calls do not discard its contents.
        /// </summary>
        internal void CreateSaver()
        {
            if (this.m_saver == null)
                this.m_saver = new DBInfoSaver(this);
        }

        internal void ClearSaver()
        {
            this.m_saver = null;
        }

        internal void SetRealObject(object obj)
        {
            // Always replaces any current saver with a new one built with a null owner, then hands
            // it the real object.
            DBInfoSaver info1 = new DBInfoSaver(null);
            this.m_saver = info1;
            info1.SetRealObject(obj);
        }

        [OnSerializing()]
        internal void OnSerializingInternalMethod(StreamingContext context)
        {
            // DWG serialization leaves the saver untouched; only other contexts ensure a saver
            // exists for the write.
            if (!McSerializationContext.IsDwgSerialize(context))
            {
                this.m_saverCreatedForWrite = (this.m_saver == null);
                this.CreateSaver();
            }
        }

        [OnSerialized()]
        internal void OnSerializedInternalMethod(StreamingContext context)
        {
            if (!McSerializationContext.IsDwgSerialize(context) && this.m_saverCreatedForWrite)
            {
                // A saver created for a non-DWG write is dropped after it, so the object is left
                // as it was before OnSerializing.
                this.m_saverCreatedForWrite = false;
                this.ClearSaver();
            }
        }

        /// <summary>
        /// Fetches the native interface once through a handle wrapping base.GetIntPtr() and caches
        /// it. The handle is disposed when the using block ends, while the raw pointer stays
        /// cached.
        /// </summary>
        internal unsafe IMcNetMcEntity* GetImpObj()
        {
            if (this.m_pClass == null)
            {
                using (global::NativeMcEntityHandle handle = new global::NativeMcEntityHandle((IUnknown*)base.GetIntPtr()))
                {
                    this.m_pClass = (IMcNetMcEntity*)handle;
                }
            }
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clears the cache before the base reset, so the next GetImpObj call fetches the
            // pointer again instead of reusing a stale one.
            this.m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        [Browsable(false)]
        public bool IsTempObject
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                DBInfoSaver saver1 = this.m_saver;
                if (saver1 == null)
                {
                    // With no saver, the object counts as temporary.
                    return true;
                }
                return saver1.IsTempObject();
            }
        }

        /// <summary>
        /// Requires exactly one McImplementationAttribute declared on the type itself (inherit is
        /// false). Zero or several attributes give McObjectId.Null converted to Guid.
        /// </summary>
        public static Guid GetTypeID(Type type)
        {
            object[] attributes = type.GetCustomAttributes(typeof(McImplementationAttribute), false);
            if (attributes.Length != 1)
            {
                return (Guid) McObjectId.Null;
            }
            McImplementationAttribute attribute1 = (McImplementationAttribute) attributes[0];
            return attribute1.ClassID;
        }

        public override Guid ClassID
        {
            get
            {
                // Uses the runtime type, so a subclass without its own attribute gets the null id
                // even if its base class has one.
                return GetTypeID(base.GetType());
            }
        }

        public override void OnDraw(GeometryBuilder dc)
        {
        }

        /// <summary>
        /// Unless overridden, reports E_NOTIMPL.
        /// </summary>
        public virtual hresult OnUpdate()
        {
            return (hresult) E_NOTIMPL;
        }

        public virtual void OnTransform(Matrix3d tfm)
        {
        }

        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            return (hresult) E_NOTIMPL;
        }

        public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
        {
            return (hresult) E_NOTIMPL;
        }

        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            return (hresult) E_NOTIMPL;
        }

        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            return (hresult) E_NOTIMPL;
        }

        public virtual void OnErase()
        {
        }

        /// <summary>
        /// Defaults to null, as do the other list- and object-returning hooks below, until a
        /// subclass overrides them.
        /// </summary>
        public virtual List<McDbEntity> OnExplode()
        {
            return null;
        }

        public virtual List<EntityGeometry> OnGetExplodedGeometry()
        {
            return null;
        }

        public virtual void OnPersistentReactor(McDbObject ent, [MarshalAs(UnmanagedType.U1)] bool Erased)
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetECS(out Matrix3d tfm)
        {
            // Reports no entity coordinate system and returns a default matrix.
            tfm = default(Matrix3d);
            return false;
        }

        public virtual string GetProperyNameByGSMarker(int iGSMarker)
        {
            return null;
        }

        public virtual BoundBlock GetBound()
        {
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            return false;
        }

        public virtual EntityGeometry GetAsPrimitive()
        {
            return null;
        }

        public virtual List<McObjectId> GetObjectsOnPrimitive()
        {
            return null;
        }

        /// <summary>
        /// The default adds no grips to info and returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetGripPoints(GripPointsInfo info)
        {
            return false;
        }

        public override List<Point3d> OnGetGripPoints()
        {
            return null;
        }

        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, [MarshalAs(UnmanagedType.U1)] bool Stretch)
        {
        }

        public override List<ContextMenuItem> GetContextMenu()
        {
            return null;
        }

        public virtual McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            return null;
        }

        public virtual hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            return (hresult) E_NOTIMPL;
        }

        /// <summary>
        /// Unless overridden, entities ask for the plain kNormal level, not a grouping level.
        /// </summary>
        public virtual UpdateLevel OnQueryUpdateLevel()
        {
            return UpdateLevel.kNormal;
        }

        public virtual void Invalidate()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnMatchProperties(McEntity EntFrom, MatchPropEnum matchPropFlags)
        {
            return false;
        }
    }

    [Serializable()]
    public partial class McOverlappedBase : McCustomBase, IMcOverlay
    {
        /// <summary>
        /// Hides McCustomBase.m_pClass with a field of a different interface type; each class's
        /// GetImpObj uses its own cache.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcNetMcCdEntity* m_pClass;

        internal unsafe IMcNetMcCdEntity* GetImpObj()
        {
            if (this.m_pClass == null)
            {
                using (global::NativeMcCdEntityHandle handle = new global::NativeMcCdEntityHandle((IUnknown*)base.GetIntPtr()))
                {
                    this.m_pClass = (IMcNetMcCdEntity*)handle;
                }
            }
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clears this class's cache, and the base mcs_reset then clears the McCustomBase one,
            // so both pointers are fetched again after a reset.
            this.m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        [Browsable(false)]
        public virtual OverlayContoursList Contours
        {
            get
            {
                // Each read builds a new OverlayContoursList over this object, so callers holding
                // an earlier instance do not share state with later reads; the same holds for the
                // next two properties with their own selector values.
                return new OverlayContoursList(this, 1);
            }
        }

        [Browsable(false)]
        public virtual OverlayContoursList SelfContours
        {
            get
            {
                return new OverlayContoursList(this, 25);
            }
        }

        [Browsable(false)]
        public virtual OverlayContoursList SelfOutsideContours
        {
            get
            {
                return new OverlayContoursList(this, 30);
            }
        }

        public virtual List<BoundBlock> GetSplitedBounds()
        {
            return null;
        }

        /// <summary>
        /// Unless overridden, returns E_NOTIMPL and leaves contours unchanged.
        /// </summary>
        public virtual hresult CustomOverlap(McEntity pCrossed, ref List<Polyline3d> contours)
        {
            return (hresult) E_NOTIMPL;
        }
    }
}

internal partial class NativeMcEntityHandle : IDisposable
{
    /// <summary>
    /// Raw interface pointer exposed through the implicit conversion below.
    /// </summary>
    public unsafe IMcNetMcEntity* NativePointer;

    private void ReleaseNative()
    {
        xsy();
    }

    /// <summary>
    /// Lets a using block cast the handle straight to the interface pointer, as GetImpObj does.
    /// </summary>
    public static unsafe implicit operator IMcNetMcEntity*(NativeMcEntityHandle handle)
    {
        return handle.NativePointer;
    }

    /// <summary>
    /// Both branches call xsy; the disposing path reaches it through ReleaseNative.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseNative();
        }
        else
        {
            xsy();
        }
    }

    /// <summary>
    /// Runs the disposing path and suppresses finalization, so cleanup runs once through this call.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class NativeMcCdEntityHandle : IDisposable
{
    /// <summary>
    /// Same pattern as NativeMcEntityHandle, for the McOverlappedBase interface pointer; release
    /// goes through xta.
    /// </summary>
    public unsafe IMcNetMcCdEntity* NativePointer;

    private void ReleaseNative()
    {
        xta();
    }

    public static unsafe implicit operator IMcNetMcCdEntity*(NativeMcCdEntityHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseNative();
        }
        else
        {
            xta();
        }
    }

    public void Dispose()
    {
        // Runs the disposing path, which calls xta through ReleaseNative, then suppresses
        // finalization.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
