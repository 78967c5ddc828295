/*
 * Wraps native 3D geometry objects (a polyline, a curve-curve intersection result, a planar entity
 * and a plane) in managed classes. Each wrapper keeps a native pointer in m_pUmObj and forwards
 * its operations to GeNative. Polyline3d hands out three view objects: vertices, segments and
 * points. Each view keeps only a reference to its polyline and reads the native pointer on every
 * call, so it always reflects the polyline's current state. The constructors that take a native
 * pointer share one pattern: they reject a null pointer, and if the assignment does not complete
 * they dispose the base in a finally block. PolylineOffsetData only holds offset parameters and
 * results, and the code here makes no native calls from it.
 */
#pragma warning disable CS1699
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
    [Serializable]
    public partial class Polyline3d : Curve3d, ICloneable, IMcStreamSerializable
    {
        /// <summary>
        /// Returns the stored untyped native pointer cast to the polyline type; any call that needs
        /// the native polyline can use this cast.
        /// </summary>
        internal unsafe mcsPline3d* op_Implicit() { return ((mcsPline3d*)(this.m_pUmObj)); }
        /// <summary>
        /// Конструктор сериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public Polyline3d(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context, GeEntityId.geMcPolyline)
        {
        }
        /// <summary>
        /// atDel is passed straight to the base constructor; this constructor only attaches an
        /// existing native polyline to the new wrapper.
        /// </summary>
        internal unsafe Polyline3d(mcsPline3d* extPln, GeEntityDelFlag atDel) : base(atDel)  
        {
            // Stays false until the pointer is stored, so the finally block can tell a completed
            // construction from one that threw.
            bool flag = false;
            try { 
                if ((extPln == null))
                {
                    // A null pointer is rejected here, before m_pUmObj is assigned, so no wrapper
                    // is left holding a null polyline.
                    throw ( new NullReferenceException("extPln was a null reference"));
                }

                this.m_pUmObj = extPln;
                flag = true;
            } 
            finally
            {
                if (! flag)
                {
                    // Runs only when construction failed. It releases whatever the base
                    // constructor set up before the exception leaves the constructor.
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Same cast as op_Implicit; both return the current m_pUmObj with no check for null.
        /// </summary>
        internal unsafe mcsPline3d* getImpObj()  
        {
            return ((mcsPline3d*)(this.m_pUmObj));
        }
        public virtual unsafe hresult write(McStream stream) {
            // Writes the native polyline into the native stream behind stream.m_pS and returns the
            // native hresult unchanged, so callers must check it themselves.
            return GeNative.PlineWrite((mcsPline3d*)(this.m_pUmObj), stream.m_pS);
        }
        public virtual unsafe hresult read(McStream stream) {
            // Mirror of write. It fills the existing native polyline from the stream rather than
            // creating a new one, and passes the hresult back as is.
            return GeNative.PlineRead((mcsPline3d*)(this.m_pUmObj), stream.m_pS);
        }
        /// <summary>Поддерживает ли данный класс сериализацию методами McStream::operator &lt;&lt; и &gt;&gt;
        /// (да - класс поддерживает, метод write/read реализован; нет - класс не поддерживает, метод write/read не реализован)</summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization() {
            // A constant true, so McStream-based serialization always takes the write/read path
            // above for this type.
            return true;
        }
        /// <summary>Установить число вершин полилинии</summary>
        /// <param name="num_verts">число вершин</param>
        public unsafe void Set(uint num_verts) {
            // Only the vertex count is passed; what the new vertices contain is decided by the
            // native side.
            GeNative.PlineSet((mcsPline3d*)(this.m_pUmObj), num_verts);
        }
        /// <summary>Создать прямоугольную полилинию</summary>
        /// <param name="leftBottom_2d">левый нижний угол прямоугольника</param>
        /// <param name="rightTop_2d">правый верхний угол прямоугольника</param>
        static public Polyline3d CreateRectangle(Point3d leftBottom_2d, Point3d rightTop_2d)  
        {
            // The wrapper is built in two steps: an empty polyline is constructed, then SetToRect
            // reshapes it from the two corner points. The same object is then returned.
            Polyline3d resObj = new Polyline3d();
            resObj.SetToRect(leftBottom_2d, rightTop_2d);

            return resObj;
        }
        /// <summary>
        /// Each read creates a new, lightweight view that stores only this polyline. Two reads
        /// therefore return different objects, but both act on the same native data.
        /// </summary>
        public VertexDataOfPolyline Vertices { get {return new VertexDataOfPolyline(this);  } }
        public SegmentDataOfPolyline Segments { get { return new SegmentDataOfPolyline(this); } }
        public PointDataOfPolyline Points { get { return new PointDataOfPolyline(this); } }
        /// <summary>Замкнута/разомкнута ли полилиния</summary>
        /// <param name="fClosed"></param>
        public unsafe void SetClosed([MarshalAs(UnmanagedType.U1)] bool fClosed) {
            // This overload always passes false for fCloseByNURB, so it behaves like
            // SetClosed(fClosed, false).
            GeNative.PlineSetClosed((mcsPline3d*)(this.m_pUmObj), fClosed, ((bool)(false)));
        }
        /// <summary>Замкнута/разомкнута ли полилиния</summary>
        /// <param name="fClosed"></param>
        /// <param name="fCloseByNURB"></param>
        public unsafe void SetClosed([MarshalAs(UnmanagedType.U1)] bool fClosed, [MarshalAs(UnmanagedType.U1)] bool fCloseByNURB) {
            GeNative.PlineSetClosed((mcsPline3d*)(this.m_pUmObj), fClosed, fCloseByNURB);
        }
        /// <summary>Установить толщину всех сегментов полилинии</summary>
        /// <param name="thickness">толщина линейного объекта</param>
        public unsafe void SetThickness(double thickness) {
            GeNative.PlineSetThickness((mcsPline3d*)(this.m_pUmObj), thickness);
        }
        /// <summary>Произвольные данные пользователя на уровне MapiPolyline</summary>
        public unsafe System.UIntPtr UserData {
            // The native value is pointer-sized and is wrapped in a UIntPtr. Managed code never
            // interprets it.
            get {
                System.UIntPtr value = new System.UIntPtr(GeNative.PlineGetUserData((mcsPline3d*)(this.m_pUmObj)));
                return value; 
            }
            set { 
                // Converts the UIntPtr back to a raw pointer, so the value read back through the
                // getter is the same number that was stored.
                GeNative.PlineSetUserData((mcsPline3d*)(this.m_pUmObj), value.ToPointer());
            }
        }
        /// <summary>Толщина линейного объекта</summary>
        public unsafe double Thickness {
            // This property is read-only; writes go through SetThickness, which applies the value
            // to every segment.
            get { return GeNative.PlineGetThickness((mcsPline3d*)(this.m_pUmObj)); }
        }
        /// <summary>Логическая информация о замкнутости</summary>
        public unsafe bool ClosedLogically {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return GeNative.PlineIsClosedLogically((mcsPline3d*)(this.m_pUmObj)); }
        }
        /// <summary>Длина полилинии</summary>
        public unsafe double Length {
            get { return GeNative.PlineGetLength((mcsPline3d*)(this.m_pUmObj)); }
        }
        /// <summary>Не поддерживается для объектов класса Polyline3d</summary>
        /// <param name="intrv">интервал, по которому строится ограничивающая рамка кривой</param>
        /// <returns>всегда null</returns>
        public override BoundBlock boundBlock(Interval intrv) {
            // Code that reaches this override through a Curve3d reference receives null instead of
            // a box, so it has to handle that case.
            return null;
        }
        /// <summary>
        /// Не поддерживается для объектов класса Polyline3d
        /// </summary>
        /// <param name="intrv">интервал, по которому строится ограничивающая рамка кривой</param>
        /// <returns>всегда null</returns>
        public override BoundBlock OrthoBoundBlock(Interval intrv) {
            return null;
        }
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            // Adds nothing beyond the base data, so a serialized polyline holds only what Curve3d
            // writes, and the serialization constructor above relies on the base alone as well.
            base.GetObjectData(info, context);
        }
        /// <summary>Режимы для GetGripPoints/MoveGripPoints</summary>
        public enum GripPointsMode
        {
            /// <summary>
            /// The explicit values fix the numeric form of each mode. The short GetGripPoints and
            /// MoveGripPointsAt overloads in PointDataOfPolyline default to StartEnd_OnePointOnly.
            /// </summary>
            StartEnd_OnePointOnly = 0,
            StartEnd_AllowTwoPoints = 1,
        }
        /// <summary>
        /// Параметры и результат смещения полилинии (эквидистанты)
        /// </summary>
        public class PolylineOffsetData : IDisposable
        {
            /// <summary>
            /// Структура данных для индексов смещений в результирующей полилинии
            /// </summary>
            public struct CurveIndex
            {
                /// <summary>
                /// Индекс смещенной кривой (примитива);
                /// </summary>
                public int IdxCurve;

                /// <summary>Индекс сегмента смещённой кривой</summary>
                public int IdxSubCurve;
            };
            /// <summary>
            /// Словарь для индексов смещенных кривых
            /// </summary>
            internal Dictionary<int, double> m_IndexesToDistances;
            /// <summary>
            /// The parameters an offset operation reads (distance, normal, tolerances, extension
            /// type and the lock flag) are plain fields with matching get/set properties and are
            /// not validated.
            /// </summary>
            internal double m_Distance;
            internal Vector3d m_Normal;
            internal Tolerance m_Tolerance;
            internal GeOffsetCrvExtType m_ExtensionType;
            /// <summary>
            /// Result and ResultAssoc have public getters only, so only code inside this assembly
            /// can fill or replace these collections.
            /// </summary>
            internal List<Polyline3d> m_Result;
            /// <summary>
            /// Each key maps to an array of CurveIndex pairs. Each pair names a segment
            /// (IdxSubCurve) of a curve (IdxCurve) from the polyline that was offset.
            /// </summary>
            internal Dictionary<int, CurveIndex[]> m_ResultAssoc;
            internal bool m_bLockExternalAlgorithms;

            /// <summary>Расстояние смещения</summary>
            public double Distance
            {
                get { return m_Distance; }
                set { m_Distance = value; }
            }
            /// <summary>Вектор нормального направления смещения полилинии</summary>
            public Vector3d Normal
            {
                get { return m_Normal; }
                set { m_Normal = value; }
            }
            /// <summary>Допуски</summary>
            public Tolerance Tolerance
            {
                get { return m_Tolerance; }
                set { m_Tolerance = value; }
            }
            /// <summary>
            /// Блокировка внешних алгоритмов смещения
            /// </summary>
            public bool _LockExternalAlgorithms {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_bLockExternalAlgorithms; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_bLockExternalAlgorithms = value; }
            }
            /// <summary>
            /// Тип сопряжения смещенного контура на заострениях
            /// </summary>
            public GeOffsetCrvExtType ExtensionType
            {
                get { return m_ExtensionType; }
                set { m_ExtensionType = value; }
            }
            /// <summary>
            /// Словарь для индексов смещенных кривых
            /// </summary>
            /// <remarks>
            /// Ключ - индекс кривой из коллекции смещенных кривых Result
            /// Значение - параметр смещения данной кривой Result[Key]
            /// </remarks>
            public Dictionary<int, double> IndexesToDistances
            {
                get { return m_IndexesToDistances; }
                // A null assignment is silently ignored and the previous dictionary stays in
                // place, so a caller cannot clear the map by setting null.
                set { if (value != null) { m_IndexesToDistances = value; } }
            }
            /// <summary>
            /// Возвращаемое поле для результата смещения кривой
            /// </summary>
            public List<Polyline3d> Result
            {
                get { return m_Result; }
            }
            /// <summary>
            /// Карта соответствия результирующих полилиний индексам в полилинии, которую смещали
            /// </summary>
            public Dictionary<int, CurveIndex[]> ResultAssoc
            {
                get { return m_ResultAssoc; }
            }
            /// <summary>
            /// The body is empty because this class owns no native memory. Dispose exists so the
            /// object works with using blocks and so derived classes have a virtual hook.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            }
            /// <summary>
            /// Метод для реализации интерфейса IDisposable
            /// </summary>
            public void Dispose() {
                // Calls the virtual overload with true so a derived class can release its own
                // resources, then tells the GC to skip finalization.
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// Информация о вершинах полилинии
        /// </summary>
        public class VertexDataOfPolyline : IDisposable, IEnumerable<Pline3dVertex> {
            /// <summary>
            /// The only state the view has. Every member below reaches the native polyline through
            /// owner.m_pUmObj at the moment it is called.
            /// </summary>
            internal Polyline3d owner;
            internal VertexDataOfPolyline(Polyline3d own) {
                this.owner = own;
            }
            /// <summary>
            /// The indexer has only a setter, so vertices are written by index but cannot be read
            /// through it.
            /// </summary>
            public virtual unsafe Pline3dVertex this[int idx] {
                set {
                    // A null vertex is ignored without any error, so the polyline is left
                    // unchanged.
                    if ((value != null))
                    {
                        // idx is cast to uint before the native call, so a negative index becomes
                        // a very large one (for example -1 becomes 4294967295); range checking is
                        // left to the native side.
                        GeNative.PlineSetVertexAt((mcsPline3d*)(owner.m_pUmObj), ((uint)(idx)), ((mcuPline3dVert*)(value.m_pUmObj)));
                    }
                }
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool RemoveVertexAt(uint index) {
                // Returns the native success flag; the polyline's vertex count drops only when
                // this returns true.
                return GeNative.PlineRemoveVertexAt((mcsPline3d*)(this.owner.m_pUmObj), index);
            }
            public unsafe void Reset() {
                // This clears the polyline's own vertex data; it does not reset an enumerator. The
                // defaults are reuse false and zero vertices.
                GeNative.PlineReset((mcsPline3d*)(this.owner.m_pUmObj), false, 0);
            }
            public unsafe void Reset([MarshalAs(UnmanagedType.U1)] bool reuse) {
                // Same as Reset() but lets the caller choose reuse; the vertex count stays 0.
                GeNative.PlineReset((mcsPline3d*)(this.owner.m_pUmObj), reuse, 0);
            }
            public unsafe void Reset([MarshalAs(UnmanagedType.U1)] bool reuse, uint numVerts) {
                // The most general overload; the other two Reset overloads are this call with
                // fixed arguments.
                GeNative.PlineReset((mcsPline3d*)(this.owner.m_pUmObj), reuse, numVerts);
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetVertexData(uint index, System.UIntPtr dwpData) {
                // Passes the largest 64-bit unsigned value, with every bit set, where the other
                // overload passes the caller's mask.
                return GeNative.PlineSetVertexData((mcsPline3d*)(this.owner.m_pUmObj), index, dwpData.ToPointer(), 18446744073709551615);
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetVertexData(uint index, System.UIntPtr dwpData, System.UIntPtr dwMask) {
                // The UIntPtr data and mask are converted to raw pointers and passed through
                // unchanged, so their meaning is set only by the native code.
                return GeNative.PlineSetVertexData((mcsPline3d*)(this.owner.m_pUmObj), index, dwpData.ToPointer(), dwMask.ToPointer());
            }
            public unsafe System.UIntPtr GetVertexData(uint index) {
                // Returns the raw per-vertex value wrapped in a UIntPtr, the same form
                // SetVertexData accepts.
                System.UIntPtr value = new System.UIntPtr(GeNative.PlineGetVertexData((mcsPline3d*)(this.owner.m_pUmObj), index));
                return value;
            }
            public unsafe void ResetVertexData(System.UIntPtr dwMask) {
                // Takes no vertex index, so the mask is applied across the whole polyline rather
                // than to one vertex.
                GeNative.PlineResetVertexData((mcsPline3d*)(this.owner.m_pUmObj), dwMask.ToPointer());
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetRVertexData(uint index, double rData) {
                // The double value is stored per vertex, separately from the pointer-sized data
                // set by SetVertexData.
                return GeNative.PlineSetRVertexData((mcsPline3d*)(this.owner.m_pUmObj), index, rData);
            }
            public unsafe double GetRVertexData(uint index) {
                return GeNative.PlineGetRVertexData((mcsPline3d*)(this.owner.m_pUmObj), index);
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetVertexPersistentData(uint idxVert, long i64data) {
                // A third per-vertex slot holding a 64-bit integer, with separate native get and
                // set calls.
                return GeNative.PlineSetVertexPersistentData((mcsPline3d*)(this.owner.m_pUmObj), idxVert, i64data);
            }
            public unsafe long GetVertexPersistentData(uint idxVert) {
                return GeNative.PlineGetVertexPersistentData((mcsPline3d*)(this.owner.m_pUmObj), idxVert);
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool MakeFilletAtVertex(int idxVert, double r) {
                // Unlike the uint-indexed members above, the vertex index here stays an int and
                // goes to the native call unchanged; r is the fillet radius.
                return GeNative.PlineMakeFilletAtVertex((mcsPline3d*)(this.owner.m_pUmObj), idxVert, r);
            }
            /// <summary>
            /// сделать в вершине (idxVert) фаску
            /// </summary>
            /// <param name="idxVert"></param>
            /// <param name="dist1"></param>
            /// <param name="dist2"></param>
            /// <returns></returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool MakeChamferAtVertex(int idxVert, double dist1, double dist2) {
                // Passes both chamfer distances through and returns the native success flag.
                return GeNative.PlineMakeChamferAtVertex((mcsPline3d*)(this.owner.m_pUmObj), idxVert, dist1, dist2);
            }
            /// <summary>сделать в вершине (idxVert) фаску</summary>
            /// <param name="idxVert"></param>
            /// <param name="dist"></param>
            /// <returns></returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool MakeChamferAtVertex(int idxVert, double dist) {
                // The single-distance overload forwards dist and -1 as the second distance; how -1
                // is treated is decided by the native call.
                return GeNative.PlineMakeChamferAtVertex((mcsPline3d*)(this.owner.m_pUmObj), idxVert, dist, -1);
            }
            /// <summary>
            /// Полное число вершин полилинии
            /// </summary>
            public unsafe int Count {
                get {
                    // Read from native code on every access and never cached, so it changes as
                    // soon as vertices are added, removed or reset.
                    return GeNative.PlineGetVertexCount((mcsPline3d*)(this.owner.m_pUmObj));
                }
            }
            /// <summary>Задать константную толщину для всех сегментов полилинии</summary>
            public unsafe double ConstantWidth {
                set {
                    // Write-only: it sets one width on every segment, and no getter exists for
                    // reading it back.
                    GeNative.PlineSetConstantWidth((mcsPline3d*)(this.owner.m_pUmObj), value);
                }
            }
            /// <summary>задать толщину линейного сегмента</summary>
            /// <param name="index">индекс сегмента</param>
            /// <param name="startWidth">начальная толщина</param>
            /// <param name="endWidth">конечная толщина</param>
            /// <returns></returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetWidthsAt(uint index, double startWidth, double endWidth) {
                // Applies to one segment, whose width can change from startWidth to endWidth; the
                // result is the native success flag.
                return GeNative.PlineSetWidthsAt((mcsPline3d*)(this.owner.m_pUmObj), index, startWidth, endWidth);
            }
            /// <summary>признак того, что вершина полилинии удовлетворяет её критериям и не имеет "выбросов"</summary>
            /// <param name="idx"></param>
            /// <returns></returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool IsValid(uint idx) {
                // Checks a single vertex by index and returns the native verdict.
                return GeNative.PlineIsVertexValid((mcsPline3d*)(this.owner.m_pUmObj), idx);
            }
            public virtual IEnumerator<Pline3dVertex> GetEnumerator() {
                // Each call returns a new enumerator positioned before the first vertex, so
                // separate loops do not affect each other.
                return new VertexPlineEnumerator(this);
            }
            public virtual IEnumerator GetEnumerator2() {
                // Untyped variant; the explicit IEnumerable.GetEnumerator below routes through it,
                // so foreach over a non-generic reference also gets a VertexPlineEnumerator.
                return new VertexPlineEnumerator(this);
            }
            System.Collections.IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerator) GetEnumerator2());
            }
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            }
            /// <summary>
            /// Метод для реализации интерфейса IDisposable
            /// </summary>
            public void Dispose() {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Keeps only an index. The vertex count is read again on each step, so the enumerator
            /// walks the live polyline, not a snapshot.
            /// </summary>
            internal class VertexPlineEnumerator : IEnumerator<Pline3dVertex> {
                internal VertexDataOfPolyline owner;
                internal int position;
                public VertexPlineEnumerator(VertexDataOfPolyline inOwner) {
                    this.owner = inOwner;
                    // Starting at -1 means the first MoveNext moves to index 0.
                    this.position = -1;
                }
                [return: MarshalAs(UnmanagedType.U1)]
                public virtual unsafe bool MoveNext() {
                    // Moves first and then compares. With 3 vertices, MoveNext returns true for
                    // positions 0, 1 and 2 and false at 3.
                    this.position = this.position + 1;
                    // Reading the count on every step means that removing vertices during a loop
                    // ends the loop early instead of walking past the end of the stale count.
                    int tmpPos = GeNative.PlineGetVertexCount((mcsPline3d*)(this.owner.owner.m_pUmObj));
                    return this.position < tmpPos;
                }
                public virtual void Reset() {
                    // Goes back to the position before the first item; the next MoveNext yields
                    // index 0 again.
                    this.position = -1;
                }
                object IEnumerator.Current {
                    get {
                        return this.owner[position];
                    }
                }
                public virtual Pline3dVertex Current {
                    get {
                        // Nothing is cached: each read of Current goes back through the owner at
                        // the current position.
                        return this.owner[position];
                    }
                }
                [HandleProcessCorruptedStateExceptions]
                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
                }
                /// <summary>
                /// Метод для реализации интерфейса IDisposable
                /// </summary>
                public void Dispose() {
                    this.Dispose(true);
                    System.GC.SuppressFinalize(this);
                }
            }
        }
        /// <summary>
        /// Информация о сегментах полилинии
        /// </summary>
        public class SegmentDataOfPolyline : IDisposable, IEnumerable<Curve3d> {
            /// <summary>
            /// Like the vertex view, it stores only the polyline and reads its native pointer on
            /// every call.
            /// </summary>
            internal Polyline3d owner;
            internal SegmentDataOfPolyline(Polyline3d own) {
                this.owner = own;
            }
            public virtual unsafe Curve3d this[int idx] {
                get {
                    // The segment is read with fAcceptNURBAutoTangents true and wrapped with
                    // GeEntityDelFlag.kReference, unlike the kOwnIt used by the constructors
                    // further down.
                    Curve3d res = Curve3d.convertFromNativeCurve(GeNative.PlineGetSegAt((mcsPline3d*)(this.owner.m_pUmObj), ((uint)(idx)), true), GeEntityDelFlag.kReference);
                    // The converter can return null, and that null is passed on to the caller;
                    // only a real segment gets an owner.
                    if ((res != null))
                    {
                        // Records this view as the segment's source owner before the wrapper is
                        // returned.
                        res.SetSourceGeomOwner(this);
                    }

                    return res;
                }
            }
            /// <summary>
            /// The indexer is this method with fAcceptNURBAutoTangents fixed to true; use this
            /// method to choose the flag. The index here is already a uint, so no cast is needed.
            /// </summary>
            public unsafe Curve3d GetSegAt(uint index, [MarshalAs(UnmanagedType.U1)] bool fAcceptNURBAutoTangents) {
                Curve3d res = Curve3d.convertFromNativeCurve(GeNative.PlineGetSegAt((mcsPline3d*)(this.owner.m_pUmObj), index, fAcceptNURBAutoTangents), GeEntityDelFlag.kReference);
                if ((res != null))
                {
                    res.SetSourceGeomOwner(this);
                }

                return res;
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool HasBulges() {
                // These four queries each ask the native side about the kinds of segment present
                // and compute nothing in managed code.
                return GeNative.PlineHasBulges((mcsPline3d*)(this.owner.m_pUmObj));
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool HasEllipses() {
                return GeNative.PlineHasEllipses((mcsPline3d*)(this.owner.m_pUmObj));
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool HasSplines() {
                return GeNative.PlineHasSplines((mcsPline3d*)(this.owner.m_pUmObj));
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool IsOnlyLines() {
                return GeNative.PlineIsOnlyLines((mcsPline3d*)(this.owner.m_pUmObj));
            }
            /// <summary>
            /// Полное число сегментов полилинии
            /// </summary>
            public unsafe int Count {
                get {
                    // A separate native count from the vertex count; the segment enumerator relies
                    // on this one to know when to stop.
                    return GeNative.PlineGetSegmentCount((mcsPline3d*)(this.owner.m_pUmObj));
                }
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool RemoveLastSegment() {
                // Returns the native success flag, so a false result means the polyline may be
                // unchanged.
                return GeNative.PlineRemoveLastSegment((mcsPline3d*)(this.owner.m_pUmObj));
            }
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe bool SetBulgeAt(uint index, double bulge) {
                // Sets the bulge of the segment at index; the value is forwarded without checks.
                return GeNative.PlineSetBulgeAt((mcsPline3d*)(this.owner.m_pUmObj), index, bulge);
            }
            public virtual IEnumerator<Curve3d> GetEnumerator() {
                // Each call returns a new enumerator starting before the first segment.
                return new SegmentPlineEnumerator(this);
            }
            public virtual IEnumerator GetEnumerator2() {
                return new SegmentPlineEnumerator(this);
            }
            System.Collections.IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerator) GetEnumerator2());
            }
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            }
            /// <summary>
            /// Метод для реализации интерфейса IDisposable
            /// </summary>
            public void Dispose() {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Same stepping scheme as the vertex enumerator, but bounded by the segment count.
            /// </summary>
            internal class SegmentPlineEnumerator : IEnumerator<Curve3d> {
                internal SegmentDataOfPolyline owner;
                internal int position;
                public SegmentPlineEnumerator(SegmentDataOfPolyline inOwner) {
                    this.owner = inOwner;
                    this.position = -1;
                }
                [return: MarshalAs(UnmanagedType.U1)]
                public virtual unsafe bool MoveNext() {
                    this.position = this.position + 1;
                    // The segment count is read on each step, so segments removed during a loop
                    // shorten the walk.
                    int tmpPos = GeNative.PlineGetSegmentCount((mcsPline3d*)(this.owner.owner.m_pUmObj));
                    return this.position < tmpPos;
                }
                public virtual void Reset() {
                    this.position = -1;
                }
                object IEnumerator.Current {
                    get {
                        return this.owner[position];
                    }
                }
                public virtual Curve3d Current {
                    get {
                        // Each read goes through the indexer and builds a new Curve3d wrapper, so
                        // two reads of Current return two different objects for the same segment.
                        return this.owner[position];
                    }
                }
                [HandleProcessCorruptedStateExceptions]
                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
                }
                /// <summary>
                /// Метод для реализации интерфейса IDisposable
                /// </summary>
                public void Dispose() {
                    this.Dispose(true);
                    System.GC.SuppressFinalize(this);
                }
            }
        }
        /// <summary>
        /// Информация об узловых точках полилинии
        /// </summary>
        public partial class PointDataOfPolyline : IDisposable, IEnumerable<Point3d> {
            /// <summary>
            /// Point view over the same polyline; like the other views it holds only this
            /// reference.
            /// </summary>
            internal Polyline3d owner;
            internal PointDataOfPolyline(Polyline3d own) {
                this.owner = own;
            }
            public unsafe int Count {
                get {
                    // Uses the vertex count, so Points.Count always equals Vertices.Count.
                    return GeNative.PlineGetVertexCount((mcsPline3d*)(this.owner.m_pUmObj));
                }
            }
            /// <summary>Получить все ручки объекта полилиния</summary>
            /// <param name="gripPoints">набор опорных ручек линейного объекта</param>
            /// <returns>TRUE в случае успеха</returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool GetGripPoints(out List<Point3d> gripPoints) {
                // Shorthand that fixes the mode to StartEnd_OnePointOnly.
                return GetGripPoints(out gripPoints, Polyline3d.GripPointsMode.StartEnd_OnePointOnly);
            }
            /// <summary>Переместить ручки линейного объекта. Репера указываются в координатах объекта</summary>
            /// <param name="gripIndices">Индексы ручек объекта</param>
            /// <param name="offset">Смещение каждой из ручек</param>
            /// <returns>TRUE в случае успеха</returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset) {
                // Fixes the mode to StartEnd_OnePointOnly; the other overloads decide how
                // fStretchMode is filled in.
                return MoveGripPointsAt(gripIndices, offset, Polyline3d.GripPointsMode.StartEnd_OnePointOnly);
            }
            /// <summary>Переместить ручки линейного объекта. Репера указываются в координатах объекта</summary>
            /// <param name="gripIndices">Индексы ручек объекта</param>
            /// <param name="offset">Смещение каждой из ручек</param>
            /// <param name="fStretchMode">признак того, что проводится растяжение объекта</param>
            /// <returns>TRUE в случае успеха</returns>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset, [MarshalAs(UnmanagedType.U1)] bool fStretchMode) {
                // Passes fStretchMode through and fixes only the mode argument.
                return MoveGripPointsAt(gripIndices, offset, fStretchMode, Polyline3d.GripPointsMode.StartEnd_OnePointOnly);
            }
            public virtual IEnumerator<Point3d> GetEnumerator() {
                // Each call returns a new enumerator positioned before the first point.
                return new PointPlineEnumerator(this);
            }
            public virtual IEnumerator GetEnumerator2() {
                return new PointPlineEnumerator(this);
            }
            System.Collections.IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerator) GetEnumerator2());
            }
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            }
            /// <summary>
            /// Метод для реализации интерфейса IDisposable
            /// </summary>
            public void Dispose() {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Steps through points by vertex index and reads the vertex count on every move.
            /// </summary>
            internal class PointPlineEnumerator : IEnumerator<Point3d> {
                internal PointDataOfPolyline owner;
                internal int position;
                public PointPlineEnumerator(PointDataOfPolyline inOwner) {
                    this.owner = inOwner;
                    this.position = -1;
                }
                [return: MarshalAs(UnmanagedType.U1)]
                public virtual unsafe bool MoveNext() {
                    this.position = this.position + 1;
                    // Bounded by the vertex count, the same count that Count and the vertex
                    // enumerator use.
                    int tmpPos = GeNative.PlineGetVertexCount((mcsPline3d*)(this.owner.owner.m_pUmObj));
                    return this.position < tmpPos;
                }
                public virtual void Reset() {
                    this.position = -1;
                }
                object IEnumerator.Current {
                    get {
                        return this.owner[position];
                    }
                }
                public virtual Point3d Current {
                    get {
                        // Each read asks the owner for the point at the current index; nothing is
                        // stored between reads.
                        return this.owner[position];
                    }
                }
                [HandleProcessCorruptedStateExceptions]
                protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
                }
                /// <summary>
                /// Метод для реализации интерфейса IDisposable
                /// </summary>
                public void Dispose() {
                    this.Dispose(true);
                    System.GC.SuppressFinalize(this);
                }
            }
        }
    }

    /// <summary>
    /// Результат обработки пересечения кривой с кривой
    /// </summary>
    public class CurveCurveInt3d : GeEntity3d  {
        /// <summary>
        /// Gives direct typed access to the native intersection object behind m_pUmObj.
        /// </summary>
        internal unsafe McGeCurveCurveInt3d* op_Implicit() {
            return (McGeCurveCurveInt3d*)this.m_pUmObj;
        }
        /// <summary>
        /// The base always receives GeEntityDelFlag.kOwnIt from this constructor.
        /// </summary>
        internal unsafe CurveCurveInt3d(McGeCurveCurveInt3d* extPnt, [MarshalAs(UnmanagedType.U1)] bool atDel) : base(GeEntityDelFlag.kOwnIt) {
            bool success = false;
            try {
                if ((extPnt == null))
                {
                    // The message includes the runtime type name, so a failure in a derived type
                    // can be traced to that type.
                    throw ( new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString()));
                }

                this.m_pUmObj = extPnt;
                success = true;
            }
            finally {
                if (!success)
                {
                    // Runs only when the pointer was never stored, so the base cleans up before
                    // the exception propagates.
                    base.Dispose(true);
                }
            }
        }
    }

    /// <summary>
    /// Плоская поверхность
    /// </summary>
    [Serializable]
    public class PlaneEnt3d : SurfaceEnt3d, ICloneable
    {
        /// <summary>
        /// Ignores the serialized data in info and context and sets the native pointer to null
        /// under kOwnIt.
        /// </summary>
        protected unsafe PlaneEnt3d(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
        {
            bool success = false;
            try
            {
                this.m_pUmObj = null;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as the other native constructors: reject a null pointer, store
        /// it, and dispose in finally if storing did not complete.
        /// </summary>
        internal unsafe PlaneEnt3d(McGePlanarEnt* pExt, GeEntityDelFlag atDel) : base(atDel)
        {
            bool success = false;
            try
            {
                if ((pExt == null))
                {
                    throw (new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString()));
                }

                this.m_pUmObj = pExt;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Stores no pointer. Derived classes such as Plane3d use this constructor and assign
        /// m_pUmObj themselves.
        /// </summary>
        internal PlaneEnt3d(GeEntityDelFlag atDel) : base(atDel)
        {
        }
        /// <summary>
        /// The cast to the planar type relies on m_pUmObj holding a planar entity; the pointer
        /// itself is not checked.
        /// </summary>
        internal unsafe McGePlanarEnt* op_Implicit()
        {
            return ((McGePlanarEnt*)(this.m_pUmObj));
        }
    }

    /// <summary>
    /// Трехмерная плоскость
    /// </summary>
    [Serializable]
    public partial class Plane3d : PlaneEnt3d, ICloneable, IMcStreamSerializable
    {
        /// <summary>
        /// Chains to the pointer-free PlaneEnt3d constructor, so this body is the only place the
        /// native plane gets attached.
        /// </summary>
        internal unsafe Plane3d(McGePlane* pExt, GeEntityDelFlag atDel) : base(atDel)
        {
            bool success = false;
            try
            {
                if ((pExt == null))
                {
                    throw (new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString()));
                }

                this.m_pUmObj = pExt;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
        internal unsafe McGePlane* op_Implicit()
        {
            return ((McGePlane*)(this.m_pUmObj));
        }
        /// <summary>
        /// Сериализация в MC-stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns>с результатом выполнения функции</returns>
        public unsafe virtual hresult write(McStream stream)
        {
            // The native call takes the stream first and the plane second, the reverse of the
            // polyline calls above.
            return GeNative.savePlane2MS(stream.m_pS, (McGePlane*)this.m_pUmObj);
        }
        /// <summary>
        /// Десериализация из MC-stream
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns>с результатом выполнения функции</returns>
        public unsafe virtual hresult read(McStream stream)
        {
            // Loads into the existing native plane and returns the native hresult to the caller.
            return GeNative.loadPlaneFromMS(stream.m_pS, (McGePlane*)this.m_pUmObj);
        }
        /// <summary>
        /// Поддерживает ли класс сериализацию 
        /// методами McStream::operator &lt;&lt; и >>
        /// </summary>
        /// <returns>TRUE, если класс поддерживает сериализацию</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // A constant true, so McStream uses write/read for planes.
            return true;
        }

        /// <summary>
        /// Every read builds a new Plane3d at the origin, so changing one returned plane never
        /// affects later reads.
        /// </summary>
        public static Plane3d XYPlane
        {
            get
            {
                Point3d pt;
                Vector3d vx;
                // XYPlane passes the X axis then the Y axis, YZPlane Y then Z, and ZXPlane Z then
                // X, so the three follow one cyclic order.
                Vector3d vz = new Vector3d(0.0, 1.0, 0.0);
                vx = new Vector3d(1.0, 0.0, 0.0);
                pt = new Point3d(0.0, 0.0, 0.0);
                return (new Plane3d(pt, vx, vz));
            }
        }
        public static Plane3d YZPlane
        {
            get
            {
                Point3d pt;
                Vector3d vx;
                // Second vector for YZPlane: unit Z, following unit Y as the first.
                Vector3d vz = new Vector3d(0.0, 0.0, 1.0);
                vx = new Vector3d(0.0, 1.0, 0.0);
                pt = new Point3d(0.0, 0.0, 0.0);
                return (new Plane3d(pt, vx, vz));
            }
        }
        public static Plane3d ZXPlane
        {
            get
            {
                Point3d pt;
                Vector3d vx;
                // Second vector for ZXPlane: unit X, following unit Z as the first.
                Vector3d vz = new Vector3d(1.0, 0.0, 0.0);
                vx = new Vector3d(0.0, 0.0, 1.0);
                pt = new Point3d(0.0, 0.0, 0.0);
                return (new Plane3d(pt, vx, vz));
            }
        }
    }
}
#pragma warning restore CS1699
