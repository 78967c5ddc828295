using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry
{
/// <summary>
/// Полилиния в 3D.
/// </summary>
[Serializable]
public unsafe partial class Polyline3d : Pelvira.Geometry.Curve3d, ICloneable, IMcStreamSerializable
{
    /// <summary>
    /// Кастинг. Позволяет использовать неуправляемые типы в коде на C#.
    /// </summary>
    /// <returns>Неуправляемый тип Pelvira.mcsPline3d.</returns>
    unsafe internal static mcsPline3d* op_Implicit(Polyline3d _this)
    {
        // Hands out the raw native pointer with no ownership transfer; the managed wrapper still
        // decides deletion, so the pointer must not outlive this object.
        return (mcsPline3d*)_this.m_pUmObj;
    }

#pragma warning disable CS1591
    /// <summary>
    /// Конструктор по контексту сериализации.
    /// </summary>
    /// <param name="info">Данные для сериализации.</param>
    /// <param name="context">Контекст для сериализации.</param>
    public Polyline3d(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    : base(info, context, Pelvira.Geometry.GeEntityId.geMcPolyline)
    {

    }
#pragma warning restore CS1591

    /// <summary>
    /// Конструктор ссылки/обертки нативного объекта.
    /// </summary>
    /// <param name="extPln">Внешний нативный объект (битово совместим).</param>
    /// <param name="atDel">Если true, неуправляемый объект будет удален при вызове Dispose.</param>
    internal Polyline3d(mcsPline3d* extPln, GeEntityDelFlag atDel)
    : base(atDel)
    {
        // Tracks whether the pointer was adopted, so the finally block can tell a normal exit from
        // an exception.
        bool fSuccessfully = false;
        try
        {
            // A null native pointer is rejected before it is stored, so m_pUmObj is never left
            // pointing at nothing after a successful construction.
            if(extPln == null) throw new System.NullReferenceException("extPln was a null reference");
            m_pUmObj = extPln;
            fSuccessfully = true;
        }
        finally
        {
            // If the constructor throws, the base part is disposed at once instead of being left
            // for finalization with a half-built state.
            if (!fSuccessfully)
                base.Dispose(true);
        }
    }

#pragma warning disable CS1591
    /// <summary>
    /// Расширение. Получение неуправляемого объекта. Автоматически определяется типом объекта.
    /// </summary>
    /// <returns>Неуправляемый объект (битово совместим).</returns>
    unsafe internal mcsPline3d* getImpObj()
    {
        // Same pointer as the implicit cast; callers receive the native object still owned by this
        // wrapper.
        return (mcsPline3d*)m_pUmObj;
    }
#pragma warning restore CS1591

    /// <summary>
    /// Сохранение объекта в поток McStream.
    /// </summary>
    /// <param name="stream">Экземпляр потока для сохранения.</param>
    /// <returns>SUCCEDED или GE_OUT_OF_RANGE.</returns>
    public virtual hresult write(McStream stream)
    {
        // Every native call here passes the raw pointer and then keeps this object alive, because
        // after the pointer is read the wrapper could otherwise be collected and its native object
        // freed while the call is still running.
        hresult retVal = Module1.epq((mcsPline3d*)m_pUmObj, (mcStream*)stream.m_pS);
        // Without this, the JIT may treat this as unreachable once m_pUmObj is loaded, and a
        // finalizer could delete the native polyline mid-call.
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Считывание объекта из потока McStream.
    /// </summary>
    /// <param name="stream">Экземпляр потока для считывания.</param>
    /// <returns>SUCCEDED.</returns>
    public virtual hresult read(McStream stream)
    {
        // Reads into the existing native object in place; the stream's own native pointer is
        // passed straight through.
        hresult retVal = Module1.epp((mcsPline3d*)m_pUmObj, (mcStream*)stream.m_pS);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Поддерживается ли потоковая сериализация (write, read)?
    /// Тестовый вызов метода. Если false - то нет. Если true, то не нужно верить на слово - проверять надо через вызовы write и read.
    /// </summary>
    /// <returns>false в Drawing, true в CAD.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SupportMcStreamSerialization()
    {
        // Always true for this class; per the summary, callers should still confirm support
        // through write and read.
        return true;
    }

    /// <summary>
    /// Установка размера объекта.
    /// </summary>
    /// <param name="num_verts">Число вершин.</param>
    public void Set(uint num_verts)
    {
        // Resizes the native vertex storage to num_verts.
        Module1.epo((mcsPline3d*)m_pUmObj, num_verts);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Задает полилинию по параметрам прямоугольника.
    /// </summary>
    /// <param name="leftBottom_2d">Левая нижняя точка прямоугольника.</param>
    /// <param name="rightTop_2d">Правая верхняя точка прямоугольника.</param>
    public void SetToRect(Point3d leftBottom_2d, Point3d rightTop_2d)
    {
        // Goes through getImpObj, which yields the same pointer as the cast used elsewhere.
        Module1.epn(this.getImpObj(), leftBottom_2d, rightTop_2d);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Задает полилинию по параметрам прямоугольника.
    /// </summary>
    /// <param name="leftBottom_2d">Левая нижняя точка прямоугольника.</param>
    /// <param name="rightTop_2d">Правая верхняя точка прямоугольника.</param>
    [Obsolete("SetToRect")]
    public void CreateRect(Point3d leftBottom_2d, Point3d rightTop_2d)
    {
        // Obsolete alias with the same body as SetToRect.
        Module1.epn(this.getImpObj(), leftBottom_2d, rightTop_2d);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Создание прямоугольника.
    /// </summary>
    /// <param name="leftBottom_2d">Левая нижняя точка прямоугольника.</param>
    /// <param name="rightTop_2d">Правая верхняя точка прямоугольника.</param>
    /// <returns>Объект полилинии.</returns>
    public static Polyline3d CreateRectangle(Point3d leftBottom_2d, Point3d rightTop_2d)
    {
        // A fresh polyline is built first and then reshaped into the rectangle, so the result is
        // always a new object the caller owns.
        Polyline3d result = new Polyline3d();
        result.SetToRect(leftBottom_2d, rightTop_2d);
        return result;
    }

    /// <summary>
    /// Собрание вершин полилинии.
    /// </summary>
    public VertexDataOfPolyline Vertices { get { return new VertexDataOfPolyline(this);} }

    /// <summary>
    /// Собрание элементов полилинии.
    /// </summary>
    public SegmentDataOfPolyline Segments { get { return new SegmentDataOfPolyline(this);} }

    /// <summary>
    /// Собрание точек (без доп. атрибутов, ширин, выпуклостей).
    /// </summary>
    public PointDataOfPolyline Points { get { return new PointDataOfPolyline(this); } }

    /// <summary>
    /// Добавляет полилинию в конец текущей полилинии.
    /// </summary>
    /// <param name="polyline">Добавляемая полилиния.</param>
    /// <param name="tol">Допуск.</param>
    /// <returns>True - если добавлена, false - ошибка (добавлена не будет).</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddPolyline(Polyline3d polyline, Tolerance tol)
    {
        // A null argument is reported as failure instead of reaching native code.
        if(polyline == null) return false;
        // The managed argument reaches native code through the implicit operator to mcsPline3d*.
        bool retVal = Module1.enm((mcsPline3d*)m_pUmObj, polyline, tol);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Вставляет полилинию в текущую полилинию.
    /// </summary>
    /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
    /// <param name="polyline">Вставляемая полилиния.</param>
    /// <param name="tol">Допуск.</param>
    /// <returns>True - если вставлена, false - ошибка (вставлена не будет).</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddPolylineAt(uint index, Polyline3d polyline, Tolerance tol)
    {
        // Null is reported as failure; the index is passed unchecked and native code decides its
        // validity.
        if(polyline == null) return false;
        bool retVal = Module1.enl((mcsPline3d*)m_pUmObj, index, polyline, tol);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Задание замкнутости полилинии.
    /// </summary>
    /// <param name="fClosed">Если true, полилиния замыкается.</param>
    /// <param name="fCloseByNURB">Если true, замыкание выполняется NURB-сегментом.</param>
    public void SetClosed([MarshalAs(UnmanagedType.U1)] bool fClosed, [MarshalAs(UnmanagedType.U1)] bool fCloseByNURB)
    {
        Module1.eni((mcsPline3d*)m_pUmObj, fClosed, fCloseByNURB);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Задание замкнутости полилинии. Данный метод эквивалентен SetClosed(fClosed, false).
    /// </summary>
    /// <param name="fClosed">Если true, полилиния замыкается.</param>
    public void SetClosed([MarshalAs(UnmanagedType.U1)] bool fClosed)
    {
        // Same as the two-argument overload with NURB closing turned off.
        Module1.eni((mcsPline3d*)m_pUmObj, fClosed, false);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Задание толщины полилинии.
    /// </summary>
    /// <param name="thickness">Толщина.</param>
    public void SetThickness(double thickness)
    {
        Module1.enh((mcsPline3d*)m_pUmObj, thickness);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Пользовательские данные полилинии.
    /// </summary>
    public UIntPtr UserData
    {
        get
        {
            // The native value is wrapped as UIntPtr so it keeps pointer width on both 32- and
            // 64-bit processes.
            UIntPtr retVal = new UIntPtr(Module1.enf((mcsPline3d*)m_pUmObj));
            GC.KeepAlive(this);
            return retVal;
        }
        set
        {
            // The value is passed as a raw pointer; the polyline only stores it and does not own
            // what it points to.
            Module1.ene((mcsPline3d*)m_pUmObj, value.ToPointer());
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Оптимизация полилинии.
    /// </summary>
    /// <param name="fLinkSequentialNURBs">Объединять последовательные NURB-сегменты.</param>
    /// <param name="tol">Допуск.</param>
    /// <returns>True, если результат выполнения метода успешен.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Optimize([MarshalAs(UnmanagedType.U1)] bool fLinkSequentialNURBs, Tolerance tol)
    {
        // The trailing zero fills the native function's last parameter, which this overload does
        // not expose.
        bool retVal = Module1.enc((mcsPline3d*)m_pUmObj, fLinkSequentialNURBs, tol, 0L);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Проверка корректности полилинии.
    /// </summary>
    /// <param name="tol">Допуск.</param>
    /// <returns>True, если полилиния корректна.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsOk(Tolerance tol)
    {
        bool retVal = Module1.enb((mcsPline3d*)m_pUmObj, tol);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Толщина полилинии.
    /// </summary>
    public double Thickness
    {
        get
        {
            double retVal = Module1.ena((mcsPline3d*)m_pUmObj);
            GC.KeepAlive(this);
            return retVal;
        }
    }

    /// <summary>
    /// Находится ли точка внутри полилинии?
    /// </summary>
    /// <param name="pnt">Заданная точка.</param>
    /// <param name="tol">Допуск.</param>
    /// <returns>True, если точка внутри.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsIn(Point3d pnt, Tolerance tol)
    {
        bool retVal = Module1.ems((mcsPline3d*)m_pUmObj, pnt, tol);
        GC.KeepAlive(this);
        return retVal;
    }

    /// <summary>
    /// Замкнута ли полилиния логически?
    /// </summary>
    public bool ClosedLogically
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            bool retVal = Module1.emq((mcsPline3d*)m_pUmObj);
            GC.KeepAlive(this);
            return retVal;
        }
    }

    /// <summary>
    /// Длина полилинии.
    /// </summary>
    public double Length
    {
        get
        {
            double retVal = Module1.emo((mcsPline3d*)m_pUmObj);
            GC.KeepAlive(this);
            return retVal;
        }
    }

    /// <summary>
    /// Габаритный контейнер. Для полилинии не поддерживается.
    /// </summary>
    /// <param name="intrv">Интервал параметров.</param>
    /// <returns>null.</returns>
    public override BoundBlock boundBlock(Interval intrv)
    {
        // Always null: bounding blocks are not supported for polylines, so callers must handle a
        // null result.
        return null;
    }

    /// <summary>
    /// Ортогональный габаритный контейнер. Для полилинии не поддерживается.
    /// </summary>
    /// <param name="intrv">Интервал параметров.</param>
    /// <returns>null.</returns>
    public override BoundBlock OrthoBoundBlock(Interval intrv)
    {
        // Always null, for the same reason as boundBlock.
        return null;
    }

    /// <summary>
    /// Заполнение данных для сериализации.
    /// </summary>
    /// <param name="info">Данные для сериализации.</param>
    /// <param name="context">Контекст для сериализации.</param>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // Only the base state is serialized; the serialization constructor likewise passes
        // everything to the base with the polyline entity id.
        base.GetObjectData(info, context);
    }

    /// <summary>
    /// Базовый класс для задания данных о параметрах кривых в полилинии.
    /// </summary>
    public partial class PolylineOffsetData : IDisposable
    {
        /// <summary>
        /// Индекс компонента полилинии.
        /// </summary>
        public struct CurveIndex
        {
            /// <summary>
            /// Индекс базового объекта.
            /// </summary>
            public int IdxCurve;
            /// <summary>
            /// Индекс составного под-объекта.
            /// </summary>
            public int IdxSubCurve;
        }

#pragma warning disable CS1591
        /// <summary>
        /// The offset data class holds only managed fields; the Dispose methods below free nothing
        /// native.
        /// </summary>
        internal Dictionary<int, double> m_IndexesToDistances;
        internal double m_Distance;
        internal Vector3d m_Normal;
        internal Tolerance m_Tolerance;
        internal GeOffsetCrvExtType m_ExtensionType;
        internal List<Polyline3d> m_Result;
        internal Dictionary<int, CurveIndex[]> m_ResultAssoc;
        internal bool m_bLockExternalAlgorithms;

        private void DisposeImp()
        {
            this.DisposePureStd();
        }

        private void DisposePureStd()
        {

        }

#pragma warning restore CS1591

        /// <summary>
        /// Расстояние (хорда смещения).
        /// </summary>
        public double Distance { get { return this.m_Distance; } set { this.m_Distance = value; } }

        /// <summary>
        /// Нормаль к плоскости кривой.
        /// </summary>
        public Vector3d Normal { get { return this.m_Normal; } set { this.m_Normal = value; } }

        /// <summary>
        /// Допуск.
        /// </summary>
        public Tolerance Tolerance { get { return this.m_Tolerance; } set { this.m_Tolerance = value; } }

        /// <summary>
        /// Разрешены ли режимы, заказанные из вне ядра?
        /// </summary>
        public bool _LockExternalAlgorithms { get {return this.m_bLockExternalAlgorithms;} set {this.m_bLockExternalAlgorithms = value;} }

        /// <summary>
        /// Тип продления кривой при построении смещения (кривая требует удлинения) (только NURB).
        /// </summary>
        public GeOffsetCrvExtType ExtensionType { get { return this.m_ExtensionType; } set { this.m_ExtensionType = value; } }

        /// <summary>
        /// Коллекция индексов элементов полилинии до которой необходимо смещение, параллельно ее компонентам, и по неравномерной функции смещения. Если этот параметр и параметр m_IndexesToDistances не содержат корректных данных, то работает режим кусочного-постоянного смещения.
        /// </summary>
        public Dictionary<int, double> IndexesToDistances { 
            get { return this.m_IndexesToDistances; } 
            // A null assignment is silently ignored, so the old dictionary is kept and the getter
            // never yields null because of a setter call.
            set { if(value != null) this.m_IndexesToDistances = value; }
        }

        /// <summary>
        /// Выходное значение - все построенные кривые смещения после построения.
        /// </summary>
        public List<Polyline3d> Result { get { return m_Result; } }

        /// <summary>
        /// Выходное значение - индексы кривых смещения после построения.
        /// </summary>
        public Dictionary<int, CurveIndex[]> ResultAssoc { get { return m_ResultAssoc; } }

#pragma warning disable CS1591
        /// <summary>
        /// Both branches currently run empty bodies; the split keeps the usual dispose pattern
        /// shape.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeImp();
            }
            else
            {
                this.DisposePureStd();
            }
        }
#pragma warning restore CS1591

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }
    }

    /// <summary>
    /// Собрание вершин полилиний.
    /// </summary>
    public partial class VertexDataOfPolyline : IDisposable, System.Collections.Generic.IEnumerable<Pline3dVertex>
    {
        /// <summary>
        /// The collection keeps only a reference to its polyline; every call works on the owner's
        /// native object, so the collection sees live data and needs no refresh.
        /// </summary>
        internal Polyline3d owner;
        internal VertexDataOfPolyline(Polyline3d own)
        {
            owner = own;
        }

#pragma warning disable CS1591
        private void DisposeImp()
        {

        }

        private void DisposePureStd()
        {

        }
#pragma warning restore CS1591

        /// <summary>
        /// Добавляет вершину в конец полилинии.
        /// </summary>
        /// <param name="vrt">Добавляемая вершина.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - если вершина дублирует положение последней вершины (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddVertex(Pline3dVertex vrt, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            // Null is reported as failure, the same as a duplicated position per the summary.
            if(vrt == null) return false;
            bool retVal = Module1.epm((mcsPline3d*)owner.m_pUmObj, vrt, fAutoLinkNurbs, tol);
            // Keeps this collection alive, and through its owner field the polyline as well, until
            // the native call returns.
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставляет вершины в полилинию.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="vrt">Добавляемая вершина.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - если вершина дублирует положение остальных вершин (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddVertexAt(uint index, Pline3dVertex vrt, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            if(vrt == null) return false;
            // The index is passed unchecked; native code decides what to do with one that is out
            // of range.
            bool retVal = Module1.epl((mcsPline3d*)owner.m_pUmObj, index, vrt, fAutoLinkNurbs, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Заменить определенную вершину в полилинии.
        /// </summary>
        /// <param name="idx">Номер вершины.</param>
        public virtual Pline3dVertex this[int idx]
        {
            // The getter hands out a copy of the vertex; the enumerator reads through it.
            get { return new Pline3dVertex(owner.Pline.Vertices[idx].Clone()); }
            set 
            {
                // Null is ignored without error.
                if(value == null) return;
                // A negative int cast to uint wraps around; for example -1 becomes 4294967295,
                // which native code receives as the index.
                Module1.epk((mcsPline3d*)owner.m_pUmObj, (uint)idx, value);
                GC.KeepAlive( this );
            }
        }

        /// <summary>
        /// Удаляет указанную вершину из полилинии по ее порядковому номеру.
        /// </summary>
        /// <param name="index">Порядковый номер вершины, начиная с 0.</param>
        /// <returns>True - если вершина была удалена, false - порядковый номер некорректен.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveVertexAt(uint index)
        {
            bool retVal = Module1.eph((mcsPline3d*)owner.m_pUmObj, index);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Очищает полилинию от вершин. Данный метод эквивалентен Reset(false, 0).
        /// </summary>
        public void Reset()
        {
            // Equal to Reset(false, 0): memory is freed and no vertex count is reserved.
            Module1.epg((mcsPline3d*)owner.m_pUmObj, false, 0);
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Очищает полилинию от вершин.
        /// </summary>
        /// <param name="reuse">Пытаться использовать существующие вершины без освобождения памяти при осуществлении очистки их количества (reset).</param>
        public void Reset([MarshalAs(UnmanagedType.U1)] bool reuse)
        {
            Module1.epg((mcsPline3d*)owner.m_pUmObj, reuse, 0);
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Очищает полилинию от вершин.
        /// </summary>
        /// <param name="reuse">Пытаться использовать существующие вершины без освобождения памяти при осуществлении очистки их количества (reset).</param>
        /// <param name="numVerts">Число вершин: использовать всего для задания количества вершин используемых при вызовах AddVertex.</param>
        public void Reset([MarshalAs(UnmanagedType.U1)] bool reuse, uint numVerts)
        {
            Module1.epg((mcsPline3d*)owner.m_pUmObj, reuse, numVerts);
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Установка 64-битного целочисленного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="index">Номер вершины.</param>
        /// <param name="dwpData">Данные пользовательского значения для установки.</param>
        /// <returns>Если true, данные установлены успешно.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetVertexData(uint index, UIntPtr dwpData)
        {
            // An all-ones mask marks every bit as significant, so the whole value is written.
            bool retVal = Module1.epf((mcsPline3d*)owner.m_pUmObj, index, dwpData, 0xFFFFFFFFFFFFFFFF);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Установка 64-битного целочисленного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="index">Номер вершины.</param>
        /// <param name="dwpData">Данные пользовательского значения для установки.</param>
        /// <param name="dwMask">Маска для данных, задаваемых пользователем (определение значимых битов).</param>
        /// <returns>Если true, данные установлены успешно.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetVertexData(uint index, UIntPtr dwpData, UIntPtr dwMask)
        {
            // Only bits set in dwMask are taken from dwpData, per the mask parameter's
            // description.
            bool retVal = Module1.epf((mcsPline3d*)owner.m_pUmObj, index, dwpData, dwMask);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Получение 64-битного целочисленного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="index">Номер вершины.</param>
        public UIntPtr GetVertexData(uint index)
        {
            UIntPtr retVal = new UIntPtr(Module1.epe((mcsPline3d*)owner.m_pUmObj, index));
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Сброс пользовательских данных вершин по маске.
        /// </summary>
        /// <param name="dwMask">Маска для данных, задаваемых пользователем (определение битов, подлежащих сбросу).</param>
        public void ResetVertexData(UIntPtr dwMask)
        {
            // Clears the masked bits across the vertex data of the polyline, since no index is
            // passed.
            Module1.epd((mcsPline3d*)owner.m_pUmObj, dwMask);
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Установка вещественного пользовательского значения для заданной вершины (помимо пользовательских данных, задаваемых методом SetVertexData).
        /// </summary>
        /// <param name="index">Номер вершины.</param>
        /// <param name="rData">Данные пользовательского значения для установки.</param>
        /// <returns>Если true, данные установлены успешно.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetRVertexData(uint index, double rData)
        {
            bool retVal = Module1.epc((mcsPline3d*)owner.m_pUmObj, index, rData);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Получение вещественного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="index">Номер вершины.</param>
        public double GetRVertexData(uint index)
        {
            double retVal = Module1.epb((mcsPline3d*)owner.m_pUmObj, index);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Установка 64-битного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="idxVert">Номер вершины.</param>
        /// <param name="i64data">Данные пользовательского значения для установки</param>
        /// <returns>Если true, данные установлены успешно.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetVertexPersistentData(uint idxVert, long i64data)
        {
            bool retVal = Module1.epa((mcsPline3d*)owner.m_pUmObj, idxVert, i64data);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Получение 64-битного пользовательского значения для заданной вершины.
        /// </summary>
        /// <param name="idxVert">Номер вершины.</param>
        public long GetVertexPersistentData(uint idxVert)
        {
            long retVal = Module1.eoz((mcsPline3d*)owner.m_pUmObj, idxVert);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Делает закругление в указанной вершине.
        /// </summary>
        /// <param name="idxVert">Номер вершины (индекс), в которой необходимо сделать закругление (начинается с 0).</param>
        /// <param name="r">Радиус закругления. Если закругление возможно, реальные стартовые и конечные точки будут алгоритмически вычислены.</param>
        /// <returns>True, если результат выполнения метода успешен.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MakeFilletAtVertex(int idxVert, double r)
        {
            // Index is a signed int here, unlike the uint indices used by the data setters.
            bool retVal = Module1.eoy((mcsPline3d*)owner.m_pUmObj, idxVert, r);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Делает фаску в указанной вершине.
        /// </summary>
        /// <param name="idxVert">Номер вершины (индекс), в которой необходимо сделать фаску (начинается с 0).</param>
        /// <param name="dist">Расстояние от вершины до линии фаски.</param>
        /// <returns>True, если результат выполнения метода успешен.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MakeChamferAtVertex(int idxVert, double dist)
        {
            bool retVal = Module1.eox((mcsPline3d*)owner.m_pUmObj, idxVert, dist);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Число вершин
        /// </summary>
        public int Count
        {
            get 
            {
                // The count of vertices; PointDataOfPolyline.Count uses the same native call, so
                // points and vertices always number the same.
                int retVal = Module1.eow((mcsPline3d*)owner.m_pUmObj);
                GC.KeepAlive( this );
                return retVal;
            }
        }

        /// <summary>
        /// Задание постоянной ширины для всех имеющихся вершин.
        /// </summary>
        public double ConstantWidth
        {
            set 
            {
                // Applies only to vertices that already exist; ones added later are not covered by
                // this call.
                Module1.eou((mcsPline3d*)owner.m_pUmObj, value);
                GC.KeepAlive( this );
            }
        }

        /// <summary>
        /// Задание ширины для заданной вершины.
        /// </summary>
        /// <param name="index">Номер вершины, для которой требуется задать ширину.</param>
        /// <param name="startWidth">Начальная ширина.</param>
        /// <param name="endWidth">Конечная ширина.</param>
        /// <returns>True, если результат выполнения метода успехен.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetWidthsAt(uint index, double startWidth, double endWidth)
        {
            bool retVal = Module1.eot((mcsPline3d*)owner.m_pUmObj, index, startWidth, endWidth);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Есть ли вершина с таким номером?
        /// </summary>
        /// <param name="idx">Номер вершины.</param>
        /// <returns>True если вершина с указанным номером существует среди существующих.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValid(uint idx)
        {
            bool retVal = Module1.eor((mcsPline3d*)owner.m_pUmObj, idx);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.Generic.IEnumerator<Pline3dVertex> GetEnumerator()
        {
            // Every call returns a new enumerator starting before the first element.
            return new VertexPlineEnumerator(this);
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            // Non-generic twin used by the explicit IEnumerable implementation below.
            return new VertexPlineEnumerator(this);
        }

#pragma warning disable CS1591
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Routes the non-generic interface through GetEnumerator2.
            return this.GetEnumerator2();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeImp();
            }
            else
            {
                this.DisposePureStd();
            }
        }
#pragma warning restore CS1591

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }

#pragma warning disable CS1591
        internal class VertexPlineEnumerator : System.Collections.Generic.IEnumerator<Pline3dVertex>
        {
            internal VertexDataOfPolyline owner;
            internal int position;
            public VertexPlineEnumerator(VertexDataOfPolyline inOwner)
            {
                owner = inOwner;
                // Starts at -1, so the first MoveNext lands on index 0.
                position = -1;
            }

            private void DisposeImp()
            {

            }

            private void DisposePureStd()
            {

            }

            /// <summary>
            /// Переход к следующей вершине полилинии.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                position = position + 1;
                // Count is re-read on every step, so adding or removing vertices during
                // enumeration changes where iteration stops, and no exception is raised for it.
                return (position < owner.Count);
            }

            /// <summary>
            /// Сброс положения перечислителя.
            /// </summary>
            public virtual void Reset()
            {
                position = -1;
            }
            object System.Collections.IEnumerator.Current
            {
                // Reads through the indexer on the collection.
                get { return owner[position];}
            }
            /// <summary>
            /// Reads through the indexer on the collection.
            /// </summary>
            public virtual Pline3dVertex Current { get { return owner[position]; } }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.DisposeImp();
                }
                else
                {
                    this.DisposePureStd();
                }
            }

            /// <summary>
            /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
            /// </summary>
            public void Dispose()
            {
                this.Dispose (true);
                GC.SuppressFinalize (this);
            }
        }
#pragma warning restore CS1591
    };

    /// <summary>
    /// Собрание сегментов полилиний.
    /// </summary>
    public partial class SegmentDataOfPolyline : IDisposable, System.Collections.Generic.IEnumerable<Curve3d>
    {
        internal Polyline3d owner;
        internal SegmentDataOfPolyline(Polyline3d own)
        {
            owner = own;
        }

#pragma warning disable CS1591
        private void DisposeImp()
        {

        }

        private void DisposePureStd()
        {

        }
#pragma warning restore CS1591

        /// <summary>
        /// Добавление NURB-сегмента.
        /// </summary>
        /// <param name="nurb">NURB-кривая.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="fKeepTanAtNURBsStart">Сохранять касательную в начале NURB-сегмента.</param>
        /// <param name="fKeepTanAtNURBsEnd">Сохранять касательную в конце NURB-сегмента.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - ошибка (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegment(NurbCurve3d nurb, double startWidth, double endWidth, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            if(nurb == null) return false;
            // The NURB overload passes through tangent and link flags that the arc and line
            // overloads lack.
            bool retVal = Module1.eoq((mcsPline3d*)owner.m_pUmObj, nurb, startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd, fAutoLinkNurbs, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Добавление сегмента-дуги.
        /// </summary>
        /// <param name="arc">Эллиптическая дуга.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет) или произошла ошибка.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegment(EllipArc3d arc, double startWidth, double endWidth, Tolerance tol)
        {
            if(arc == null) return false;
            // The same native function name is reused, with the segment type choosing the native
            // overload.
            bool retVal = Module1.eoq((mcsPline3d*)owner.m_pUmObj, arc, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Добавление сегмента-дуги.
        /// </summary>
        /// <param name="arc">Окружность - дуга.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет) или произошла ошибка.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegment(CircArc3d arc, double startWidth, double endWidth, Tolerance tol)
        {
            if(arc == null) return false;
            bool retVal = Module1.eoq((mcsPline3d*)owner.m_pUmObj, arc, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Добавление сегмента-отрезка.
        /// </summary>
        /// <param name="line">Отрезок.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет) или произошла ошибка.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegment(LineSeg3d line, double startWidth, double endWidth, Tolerance tol)
        {
            if(line == null) return false;
            bool retVal = Module1.eoq((mcsPline3d*)owner.m_pUmObj, line, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Добавление любого сегмента.
        /// </summary>
        /// <param name="curve">Сегмент для добавления.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="fKeepTanAtNURBsStart">Сохранять касательную в начале NURB-сегмента.</param>
        /// <param name="fKeepTanAtNURBsEnd">Сохранять касательную в конце NURB-сегмента.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - ошибка (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddCurve(Curve3d curve, double startWidth, double endWidth, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            if(curve == null) return false;
            // A general curve is first converted to its native form and then added through a
            // separate native entry point.
            bool retVal = Module1.epr((mcsPline3d*)owner.m_pUmObj, Polyline3d.convertToNativeCurve(curve), startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd, fAutoLinkNurbs, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставка NURB-сегмента.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="nurb">NURB-кривая.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="fKeepTanAtNURBsStart">Сохранять касательную в начале NURB-сегмента.</param>
        /// <param name="fKeepTanAtNURBsEnd">Сохранять касательную в конце NURB-сегмента.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - ошибка (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegmentAt(uint index, NurbCurve3d nurb, double startWidth, double endWidth, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            if(nurb == null) return false;
            // The NURB insert carries the same extra flags as the NURB append.
            bool retVal = Module1.eop((mcsPline3d*)owner.m_pUmObj, index, nurb, startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd, fAutoLinkNurbs, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставка сегмента-дуги.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="arc">Эллиптическая дуга.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegmentAt(uint index, EllipArc3d arc, double startWidth, double endWidth, Tolerance tol)
        {
            if(arc == null) return false;
            bool retVal = Module1.eop((mcsPline3d*)owner.m_pUmObj, index, arc, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставка сегмента-дуги.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="arc">Окружность - дуга.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegmentAt(uint index, CircArc3d arc, double startWidth, double endWidth, Tolerance tol)
        {
            if(arc == null) return false;
            bool retVal = Module1.eop((mcsPline3d*)owner.m_pUmObj, index, arc, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставка сегмента-отрезка.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="line">Отрезок.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - сегмент дублирует уже имеющийся сегмент (добавлен не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddSegmentAt(uint index, LineSeg3d line, double startWidth, double endWidth, Tolerance tol)
        {
            if(line == null) return false;
            bool retVal = Module1.eop((mcsPline3d*)owner.m_pUmObj, index, line, startWidth, endWidth, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Вставка любого сегмента.
        /// </summary>
        /// <param name="index">Заданный порядковый номер, куда будет производиться вставка.</param>
        /// <param name="curve">Сегмент для вставки.</param>
        /// <param name="startWidth">Начальная ширина сегмента.</param>
        /// <param name="endWidth">Конечная ширина сегмента.</param>
        /// <param name="fKeepTanAtNURBsStart">Сохранять касательную в начале NURB-сегмента.</param>
        /// <param name="fKeepTanAtNURBsEnd">Сохранять касательную в конце NURB-сегмента.</param>
        /// <param name="fAutoLinkNurbs">Присоединить вершину к предыдущей вершине в виде NURB-сегмента.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>True - если добавлена, false - ошибка (добавлена не будет).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddCurveAt(uint index, Curve3d curve, double startWidth, double endWidth, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd, [MarshalAs(UnmanagedType.U1)] bool fAutoLinkNurbs, Tolerance tol)
        {
            if(curve == null) return false;
            // The general curve is converted before insertion, as in AddCurve.
            bool retVal = Module1.eoo((mcsPline3d*)owner.m_pUmObj, index, Polyline3d.convertToNativeCurve(curve), startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd, fAutoLinkNurbs, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Получение кривой сегмента полилинии по его номеру.
        /// </summary>
        /// <param name="idx">Заданный порядковый номер получения сегмента.</param>
        public virtual Curve3d this[int idx] 
        {
            get 
            {
                // The indexer always asks for automatic NURB tangents and wraps the result as a
                // reference, so the returned curve does not own or delete native memory.
                Curve3d c = Polyline3d.convertFromNativeCurve(Module1.eon((mcsPline3d*)owner.m_pUmObj, (uint)idx, true), GeEntityDelFlag.kReference);
                // Conversion can give null, and then there is no owner to link.
                if(c != null)
                    c.SetSourceGeomOwner(this);
                GC.KeepAlive( this );
                return c;
            }
        }

        /// <summary>
        /// Возвращает кривую для существующего сегмента полилинии - для чтения (нельзя записывать!).
        /// </summary>
        /// <param name="index">Заданный порядковый номер, получаемого сегмента.</param>
        /// <param name="fAcceptNURBAutoTangents">False - выдать касательные так, как они есть (могут требовать нормализации; геометрически корректны, но "некрасивы"). True - если существует касательная нуль-вектором (такое возможно для NURB), то отловить такую ситуацию и вернуть вектор такой касательной, которая соответствует соседнему сегменту.</param>
        /// <returns>Компонент полилинии.</returns>
        public Curve3d GetSegAt(uint index, [MarshalAs(UnmanagedType.U1)] bool fAcceptNURBAutoTangents)
        {
            // Same as the indexer, except the caller picks the tangent handling; the result must
            // be treated as read-only.
            Curve3d c = Polyline3d.convertFromNativeCurve(Module1.eon((mcsPline3d*)owner.m_pUmObj, index, fAcceptNURBAutoTangents), GeEntityDelFlag.kReference);
            if(c != null)
                c.SetSourceGeomOwner(this);
            GC.KeepAlive( this );
            return c;
        }

        /// <summary>
        /// Есть ли хоть один сегмент с выпуклостью (bulge)?
        /// </summary>
        /// <returns>True - есть.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasBulges()
        {
            bool retVal = Module1.eoi((mcsPline3d*)owner.m_pUmObj);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Есть ли хоть один сегмент-эллипс?
        /// </summary>
        /// <returns>True - есть.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasEllipses()
        {
            bool retVal = Module1.eoh((mcsPline3d*)owner.m_pUmObj);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Есть ли хоть один NURB-сегмент?
        /// </summary>
        /// <returns>True - есть.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasSplines()
        {
            bool retVal = Module1.eog((mcsPline3d*)owner.m_pUmObj);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Есть ли только прямые линии?
        /// </summary>
        /// <returns>True - да, только линии.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnlyLines()
        {
            bool retVal = Module1.eof((mcsPline3d*)owner.m_pUmObj);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Число всех сегментов в полилинии.
        /// </summary>
        public int Count
        {
            get 
            {
                // The segment count comes from its own native call and can differ from the vertex
                // count, for example on a closed polyline.
                int retVal = Module1.eoe((mcsPline3d*)owner.m_pUmObj);
                GC.KeepAlive( this );
                return retVal;
            }
        }

        /// <summary>
        /// Каков тип данного сегмента?
        /// </summary>
        /// <param name="index">Заданный порядковый номер.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>Тип сегмента полилинии.</returns>
        public SegPlType SegType(uint index, Tolerance tol)
        {
            mcsPline3d.SegType retVal = Module1.eoc((mcsPline3d*)owner.m_pUmObj, index, tol);
            GC.KeepAlive( this );
            // The native enum is cast directly, which relies on SegPlType keeping the same numeric
            // values.
            return (SegPlType)retVal;
        }

        /// <summary>
        /// Возвращает индекс сегмента полилинии, ближайшего к заданной точке.
        /// </summary>
        /// <param name="pickPoint">Заданная точка.</param>
        /// <param name="tol">Допуск.</param>
        /// <returns>Возвращает индекс сегмента, ближайшего к заданной точке.</returns>
        public int GetNearestSegment(Point3d pickPoint, Tolerance tol)
        {
            int retVal = Module1.eob((mcsPline3d*)owner.m_pUmObj, pickPoint, tol);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Удалить последний сегмент. Если это NURB - то его частичное удаление.
        /// </summary>
        /// <returns>Успех.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveLastSegment()
        {
            bool retVal = Module1.eoa((mcsPline3d*)owner.m_pUmObj);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Задание выпуклости сегмента полилинии (bulge).
        /// </summary>
        /// <param name="index">Заданный порядковый номер.</param>
        /// <param name="bulge">Значение выпуклости (bulge).</param>
        /// <returns>True - если не случилось попытки добавить вторую выпуклость для NURB, или bulge некорректен.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetBulgeAt(uint index, double bulge)
        {
            bool retVal = Module1.enz((mcsPline3d*)owner.m_pUmObj, index, bulge);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Задание нормали к сегментам полилинии при определенных ограничениях (только для выпуклостей).
        /// </summary>
        /// <param name="index">Заданный порядковый номер.</param>
        /// <param name="nrm">Вектор нормали.</param>
        /// <returns>True - если нормаль задана.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetNormalAt(uint index, Vector3d nrm)
        {
            bool retVal = Module1.enx((mcsPline3d*)owner.m_pUmObj, index, nrm);
            GC.KeepAlive( this );
            return retVal;
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.Generic.IEnumerator<Curve3d> GetEnumerator()
        {
            return new SegmentPlineEnumerator(this);
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            return new SegmentPlineEnumerator(this);
        }

#pragma warning disable CS1591
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator2();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeImp();
            }
            else
            {
                this.DisposePureStd();
            }
        }
#pragma warning restore CS1591

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }

#pragma warning disable CS1591
        internal class SegmentPlineEnumerator : System.Collections.Generic.IEnumerator<Curve3d>
        {
            internal SegmentDataOfPolyline owner;
            internal int position;
            public SegmentPlineEnumerator(SegmentDataOfPolyline inOwner)
            {
                owner = inOwner;
                position = -1;
            }

            private void DisposeImp()
            {

            }

            private void DisposePureStd()
            {

            }

            /// <summary>
            /// Переход к следующему сегменту.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                position = position + 1;
                // Count is re-read each step, so the segment enumerator also follows live changes.
                return (position < owner.Count);
            }

            /// <summary>
            /// Сброс положения перечислителя.
            /// </summary>
            public virtual void Reset()
            {
                position = -1;
            }
            object System.Collections.IEnumerator.Current
            {
                get { return owner[position];}
            }
            /// <summary>
            /// Each Current call makes a new wrapper through the indexer, so two reads give
            /// distinct objects.
            /// </summary>
            public virtual Curve3d Current { get { return owner[position];} }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.DisposeImp();
                }
                else
                {
                    this.DisposePureStd();
                }
            }

            /// <summary>
            /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
            /// </summary>
            public void Dispose()
            {
                this.Dispose (true);
                GC.SuppressFinalize (this);
            }
        }
#pragma warning restore CS1591
    };

    /// <summary>
    /// Собрание точек полилиний.
    /// </summary>
    public partial class PointDataOfPolyline : IDisposable, System.Collections.Generic.IEnumerable<Point3d>
    {
        internal Polyline3d owner;
        internal PointDataOfPolyline(Polyline3d own)
        {
            owner = own;
        }

#pragma warning disable CS1591
        private void DisposeImp()
        {

        }

        private void DisposePureStd()
        {

        }
#pragma warning restore CS1591

        /// <summary>
        /// Число точек.
        /// </summary>
        public int Count
        {
            get 
            {
                // Uses the vertex count call, so there is exactly one point per vertex.
                int retVal = Module1.eow((mcsPline3d*)owner.m_pUmObj);
                GC.KeepAlive( this );
                return retVal;
            }
        }

        /// <summary>
        /// Получение точек для грипов (только точки).
        /// </summary>
        /// <param name="gripPoints">Набор точек для работы с грипами.</param>
        /// <returns>True если операция прошла успешно.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetGripPoints(out System.Collections.Generic.List<Point3d> gripPoints)
        {
            // Uses the single-point grip mode by default.
            return this.GetGripPoints(out gripPoints, GripPointsMode.StartEnd_OnePointOnly);
        }

        /// <summary>
        /// Сдвиг точек, которыми можно редактировать полилинию.
        /// </summary>
        /// <param name="gripIndices">Набор индексов точек которые будут подвигаться (массив грипов).</param>
        /// <param name="offset">Смещение в 3d.</param>
        /// <returns>True при успешной модификации.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset)
        {
            // Uses the default single-point grip mode.
            return this.MoveGripPointsAt(gripIndices, offset, GripPointsMode.StartEnd_OnePointOnly);
        }

        /// <summary>
        /// Сдвиг точек, которыми можно редактировать полилинию.
        /// </summary>
        /// <param name="gripIndices">Набор индексов точек которые будут подвигаться (массив грипов).</param>
        /// <param name="offset">Смещение в 3d.</param>
        /// <param name="fStretchMode">True - в stretch режиме.</param>
        /// <returns>True при успешной модификации.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveGripPointsAt(int[] gripIndices, Vector3d offset, [MarshalAs(UnmanagedType.U1)] bool fStretchMode)
        {
            // Keeps the stretch flag and uses the default single-point grip mode.
            return this.MoveGripPointsAt(gripIndices, offset, fStretchMode, GripPointsMode.StartEnd_OnePointOnly);
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.Generic.IEnumerator<Point3d> GetEnumerator()
        {
            return new PointPlineEnumerator(this);
        }

        /// <summary>
        /// Единственный метод, который необходимо реализовать при реализации IEnumerable интерфейса.
        /// </summary>
        /// <returns>IEnumerator-объект.</returns>
        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            return new PointPlineEnumerator(this);
        }

#pragma warning disable CS1591
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator2();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeImp();
            }
            else
            {
                this.DisposePureStd();
            }
        }
#pragma warning restore CS1591

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            this.Dispose (true);
            GC.SuppressFinalize (this);
        }

#pragma warning disable CS1591
        internal class PointPlineEnumerator : System.Collections.Generic.IEnumerator<Point3d>
        {
            internal PointDataOfPolyline owner;
            internal int position;
            public PointPlineEnumerator(PointDataOfPolyline inOwner)
            {
                owner = inOwner;
                position = -1;
            }

            private void DisposeImp()
            {

            }

            private void DisposePureStd()
            {

            }

            /// <summary>
            /// Переход к следующей точке полилинии.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool MoveNext()
            {
                position = position + 1;
                // Count is re-read on every step, as in the other enumerators.
                return (position < owner.Count);
            }

            /// <summary>
            /// Сброс положения перечислителя.
            /// </summary>
            public virtual void Reset()
            {
                position = -1;
            }
            object System.Collections.IEnumerator.Current
            {
                get { return owner[position];}
            }
            /// <summary>
            /// Reads through the indexer on PointDataOfPolyline.
            /// </summary>
            public virtual Point3d Current { get { return owner[position];} }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.DisposeImp();
                }
                else
                {
                    this.DisposePureStd();
                }
            }

            /// <summary>
            /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
            /// </summary>
            public void Dispose()
            {
                this.Dispose (true);
                GC.SuppressFinalize (this);
            }
        }
#pragma warning restore CS1591
    };

    /// <summary>
    /// Тип создания грипов.
    /// </summary>
    public enum GripPointsMode
    { 
        /// <summary>
        /// Только начальные и конечные точки. Всегда создавать только одну точку.
        /// </summary>
        StartEnd_OnePointOnly = 0,

        /// <summary>
        /// Разрешить добавлять вторую точку для ключевых (узловых) точек.
        /// </summary>
        StartEnd_AllowTwoPoints = 1
    }
}
}
