using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pelvira.Geometry;
using System.Diagnostics.Contracts;

namespace Pelvira
{
    /// <summary>
    /// Класс работ с бинарным перистенительным потоком, используется в методах ISerializeable для сериализации объектов
    /// </summary>
    public partial class McStream : IDisposable
    {

        internal unsafe IMcsStream* m_pS;

        /// <summary>
        /// This is set while reading and exposed through SomeDataSkippedOnReading. It tells the
        /// caller that the read succeeded only partially.
        /// </summary>
        internal bool m_bDataSkipped; // Были пропуски данных при чтении потока
        // [out]TRUE - если во время чтения потока какие-либо данные были пропущены

        private unsafe void DisposeManaged()
        {
            ReleaseNative();
        }

        public bool SomeDataSkippedOnReading
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_bDataSkipped;
            }
        }

        // Записать данные в поток / PutData
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutEnumerable<T>(T e)
        where T : Enum
        {
            // Convert.ToInt32 throws OverflowException for enums whose underlying value lies
            // outside the int range, such as a long value above int.MaxValue.
            int d = Convert.ToInt32(e);
            return PutInt(d);
        }

        // Читать данные из потока / GetData
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEnumerable<T>(out T e)
        where T : Enum
        {
            e = default;

            int raw = 0;
            if (!GetInt(out raw))
            {
                return false;
            }

            // Enum.ToObject accepts any int. IsDefined then rejects values with no named member,
            // and e stays default. For example, raw 7 on an enum whose members are 0..2 returns
            // false. Flag combinations that are not themselves named members are rejected too.
            T res = (T)Enum.ToObject(typeof(T), raw);
            if (Enum.IsDefined(typeof(T), res))
            {
                e = res;
                return true;
            }

            return false;
        }

        // Записать номер версии класса и кол-во байт в версии / PutVersion
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WriteVersionBlockStart(short majorVersion, short minorVersion)
        {
            // This is a readable alias of PutVersion. The block it opens is expected to be closed
            // by a VerBlkEnd tag.
            return this.PutVersion(majorVersion, minorVersion);
        }


        // Записать номер версии класса и кол-во байт в версии / PutVersion
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WriteVersionBlockStart(short majorVersion)
        {
            return this.PutVersion(majorVersion);
        }


        // Прочитать номер версии класса и кол-во байт в версии / GetVersion
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadVersionBlockStart(out short majorVersion, out short minorVersion)
        {
            return this.GetVersion(out majorVersion, out minorVersion);
        }


        // Прочитать номер версии класса и кол-во байт в версии / GetVersion
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadVersionBlockStart(out short majorVersion)
        {
            return this.GetVersion(out majorVersion);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetRawData(out byte[] data)
        {
            return _GetRawData(out data, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDataAsString(out string text)
        {
            return _GetDataAsString(out text, false);
        }

        public byte[] ToByteArray()
        {
            return ToByteArray(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ToFile(string filePath)
        {
            return ToFile(filePath, false);
        }

        public override string ToString()
        {
            return ToString(false);
        }

        internal static SerializationMode modeNativeToManaged(McsStreamDwgFilerTypeEnum nativeMode)
        {

            // An undefined native filer type is treated as plain file storage.
            if (nativeMode == McsStreamDwgFilerTypeEnum.mcsFiler_Undefined)
            {
                return SerializationMode.File;
            }

            // Undo, grips and wblock cloning filers all copy objects within a session, so they
            // share the Cloning mode.
            if (nativeMode == McsStreamDwgFilerTypeEnum.mcsFiler_UndoFiler || nativeMode == McsStreamDwgFilerTypeEnum.mcsFiler_GripsFiler || nativeMode == McsStreamDwgFilerTypeEnum.mcsFiler_WBlockCloning)
            {
                return SerializationMode.Cloning;
            }

            if (nativeMode == McsStreamDwgFilerTypeEnum.mcsFiler_HardPointerId)
            {
                return SerializationMode.LinkResolving;
            }

            // other
            return SerializationMode.Filing;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in ReleaseNative. The disposing flag only decides whether
            // DisposeManaged runs as the wrapper.
            if (disposing)
            {
                DisposeManaged();
                return;
            }
            ReleaseNative();
        }

        public unsafe void Dispose()
        {
            Dispose(true);
            // Native memory is already released, so the finalizer would only repeat the work.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Seek mode of this stream
        /// </summary>
        public enum SeekMode
        {
            /// <summary>
            /// Start is -1 and End is 1, which matches the usual native seek-origin convention.
            /// These values are passed through, so they must not be renumbered.
            /// </summary>
            Start = -1,
            Current = 0,
            End = 1,
            Tag = 2
        }

        /// <summary>
        /// Coded data types of the stream
        /// </summary>
        public enum TagType
        {
            /// <summary>
            /// These codes are the type tags written into the stream. Renumbering a member breaks
            /// reading of existing data.
            /// </summary>
            Unknown = 0x00,
            Version = 0x01,
            Byte = 0x02,

            Int = 0x03,
            IntArr = 0x04,

            Int64 = 0x05,

            Double = 0x06,
            DoubleArr = 0x07,

            FPoint = 0x08,

            String = 0x09,
            StringArr = 0x0A,

            Point = 0x0B,
            Vector = 0x0C,

            Id = 0x0D,
            IdArr = 0x0E,

            GeomEnt = 0x0F,
            GeomEntArr = 0x10,

            Variant = 0x11,
            VariantArr = 0x12,

            Data = 0x13,

            PointArr = 0x14,
            VectorArr = 0x15,

            SubStream = 0x16,

            ExValue = 0x17,
            ExValueArr = 0x18,

            Bool = 0x19,

            VerBlkEnd = 0x1A,

            Matrix = 0x1B,

            Guid = 0x1C,
            GuidArr = 0x1D,


            BoundBlk = 0x1E,
            /// <summary>
            /// DwordPtr is not contiguous with the other codes.
            /// </summary>
            DwordPtr = 0x3F
        }
    }
}

namespace Pelvira.Geometry


{
    #region Tolerances

    /// <summary>
    /// Класс указывает какими геом. допусками следует пользоваться при решении
    ///  геом. задач.
    /// </summary>
    [Serializable]
    public partial struct Tolerance : IMcSerializable
    {
        internal double m_equalVector; // допуск  на совпадение векторов
        internal double m_equalPoint;  // допуск  на совпадение двух точек

        private static int _MajorVersion;
        private static int _MinorVersion;

        public Tolerance(double equalPoint, double equalVector)
        {
            m_equalPoint = equalPoint;
            m_equalVector = equalVector;
        }

        internal unsafe Tolerance(McGeTol* unmanagedPointer)
        {
            m_equalVector = NativeMethods.GetEqualVector(unmanagedPointer);
            m_equalPoint = NativeMethods.GetEqualPoint(unmanagedPointer);
        }
        internal unsafe Tolerance(IntPtr unmanagedPointer)
        {
            // A null pointer yields a zero tolerance, not an exception. This differs from the
            // McGeTol* overload, which dereferences unconditionally.
            m_equalPoint = 0.0;
            m_equalVector = 0.0;
            McGeTol *pUmObj = (McGeTol*)unmanagedPointer.ToPointer();
            if (pUmObj != null)
            {
                m_equalPoint = NativeMethods.GetEqualPoint(pUmObj);
                m_equalVector = NativeMethods.GetEqualVector(pUmObj);
            }
        }

        //! <summary>
        //!  Запись в бинарный сериализационный поток.
        //! </summary>
        //! \param info           [in]  Поток для записи.
        //!
        //! \return
        //!	hresult = s_Ok         - Запись в поток выполнена успешно
        //!		    = e_InvalidArg - info == 0
        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
            {
                return hresult.e_InvalidArg;
            }

            // Version 1.1 is written as literals, not from _MajorVersion/_MinorVersion. A version
            // bump must change both places, and the reader at line 327 as well.
            info.Add("Major", 1);
            info.Add("Minor", 1);
            info.Add("Point", m_equalPoint);
            info.Add("Vector", m_equalVector);

            return hresult.s_Ok;
        }

        //! <summary>
        //!  Чтение из бинарного сериализационного потока.
        //! </summary>
        //! \param info           [in]  Поток для чтения.
        //!
        //! \return
        //!		 hresult = s_Ok          - Чтение из потока выполнено успешно
        //!               e_MakeMeProxy - Версия данных новее поддерживаемой
        //!               e_Fail        - Неизвестная версия данных
        //!		          e_InvalidArg  - info == 0
        //!
        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
            {
                return hresult.e_InvalidArg;
            }

            int iMajor = -1;
            int iMinor = -1;

            // If the keys are missing, iMajor keeps whatever GetValue leaves. With -1 it ends in
            // e_Fail, not s_Ok.
            info.GetValue("Major", out iMajor);
            info.GetValue("Minor", out iMinor);

            // Newer major versions are deferred to proxy handling instead of being misread. Minor
            // is read but never checked, so any 1.x is accepted.
            if (iMajor > 1)
            {
                return hresult.e_MakeMeProxy;
            }

            if (iMajor == 1)
            {
                info.GetValue("Point", out m_equalPoint);
                info.GetValue("Vector", out m_equalVector);
                return hresult.s_Ok;
            }

            return hresult.e_Fail;
        }

        //! <summary>
        //! Значение допуска расстояния между двумя точками
        //! </summary>
        public double EqualPoint
        {
            get { return m_equalPoint; }
        }

        //! <summary>
        //! Значение допуска угла между двумя векторами
        //! </summary>
        public double EqualVector
        {
            get { return m_equalVector; }
        }

        static Tolerance()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
    }
    #endregion Tolerances


    #region GeInterval

    /// <summary>
    /// Класс Interval описывает интервал содержащий действительные
    /// значения начала и конца. Закрытые интервалы, т.е. содержат свои присваиваемые
    /// значения.
    /// </summary>
    [Serializable]
    public partial class Interval : IDisposable, System.Runtime.Serialization.ISerializable, IMcSerializable
    {
        internal unsafe McGeInterval* m_pUmObj;

        [SpecialName]
        internal unsafe McGeInterval* op_Implicit()
        {
            return m_pUmObj;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(Interval obj, Interval obj2)
        {
            // This is defined only through ==, so inequality always mirrors equality.
            return (!(obj == obj2)) ? true : false;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
                return;
            }
            ReleaseNative();
        }

        private unsafe void DisposeManaged()
        {
            ReleaseNative();
        }

        public unsafe void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private static int _MajorVersion;
        private static int _MinorVersion;

        static Interval()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
    }
#endregion GeInterval
}

namespace Pelvira.Geometry
{

    #region GeEntity3d

    /// <summary>
    /// Класс GeEntity3d - базовый класс для всех геометрических объектов.
    /// </summary>
    [Serializable]
    public partial class GeEntity3d : IDisposable, 
                      System.Runtime.Serialization.ISerializable,
                      ICloneable, IMcSerializable
    {
        internal GeEntityDelFlag m_bAutoDelete;

        internal unsafe void* m_pUmObj;
        protected object m_pExtGeomCnt;

        protected unsafe GeEntity3d(System.Runtime.Serialization.SerializationInfo info, 
                            System.Runtime.Serialization.StreamingContext context)
        {						
            // Deserialized instances start empty but owned. A derived class must attach a native
            // object before use.
            m_bAutoDelete = GeEntityDelFlag.kOwnIt;
            m_pUmObj = null;
        }

        internal unsafe GeEntity3d(McGeEntity3d* pOutObj, GeEntityDelFlag atDel)
        {
            this.m_bAutoDelete = atDel;
            this.m_pExtGeomCnt = null;
            if (pOutObj == null)
            {
                // A null native pointer is rejected at once, so m_pUmObj is never null after this
                // constructor. The serialization constructor above is the exception and leaves it
                // null.
                throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
            }
            m_pUmObj = pOutObj;		
        }

        internal GeEntity3d(GeEntityDelFlag atDel)
        {
            this.m_bAutoDelete = atDel;
            this.m_pExtGeomCnt = null;
        }

        internal void SetSourceGeomOwner(object obj)
        {
            m_pExtGeomCnt = obj;
        }

        [SpecialName]
        internal unsafe McGeEntity3d* op_Implicit()
        {
            return (McGeEntity3d*)m_pUmObj;
        }

        //! <summary>
        //!  Не равные объекты
        //! </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=( GeEntity3d obj, GeEntity3d obj2)
        {            
            // This is defined as the negation of ==, so the two operators cannot disagree.
            return obj == obj2 ? false : true;
        }

        //! <summary>
        //!  Сравнение на равенство с другим геометрическим объектом
        //! </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // The IsAssignableFrom test already guarantees that the as-cast below succeeds.
            // Equality itself is delegated to the == operator.
            if (obj!=null && typeof(GeEntity3d).IsAssignableFrom(obj.GetType()))
            {
                GeEntity3d ent3d = obj as GeEntity3d;
                if (ent3d==null)
                {
                    return false;
                }
                return this == ent3d;
            }
            return false;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
                return;
            }
            ReleaseNative();
        }

        private unsafe void DisposeManaged()
        {
            ReleaseNative();
        }

        public unsafe void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private static int _MajorVersion;
        private static int _MinorVersion;

        static GeEntity3d()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
    }
    #endregion GeEntity3d

    #region ObjGeomRef

    /// <summary>
    /// Хард- или софт-ссылка на геометрический объект.
    /// </summary>
    /// \ingroup MgdGeometry
    [Serializable]
    public class ObjGeomRef : GeEntity3d, ICloneable, IMcStreamSerializable
    {

        [SpecialName]
        internal unsafe mcsObjGeomRef* op_Implicit()
        {
            return (mcsObjGeomRef*)m_pUmObj;
        }

        //! <summary>
        //!  Конструктор. Выдает сообщение, если произошла ошибка.
        //! </summary>
        public unsafe ObjGeomRef() : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                // 0xa8 is the byte size of the native block. The same size must be passed to
                // delete at line 571, so the two numbers have to be changed together.
                mcsObjGeomRef* pMem = (mcsObjGeomRef*)NativeMethods.@new(0xa8uL);

                try
                {
                    this.m_pUmObj = (pMem != null) ? NativeMethods.ConstructObjGeomRef(pMem) : null;
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        NativeMethods.delete(pMem, 0xa8uL);
                    }
                }
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>A reference to the object of an id, placed by a transform (the object's own coordinate system as it is shown).</summary>
        public unsafe ObjGeomRef(McObjectId id, Matrix3d tfm) : this()
        {
            *(Guid*)this.m_pUmObj = id.ToGuid();
            Transform = tfm;
        }

        /// <summary>A reference to an object that may be in no document (a temporary one), placed by a transform.</summary>
        public ObjGeomRef(McObject obj, Matrix3d tfm) : this(IdOf(obj), tfm)
        {
            m_tmpObject = obj;
        }

        private static McObjectId IdOf(McObject obj)
        {
            if (obj is Pelvira.DatabaseServices.McDbObject dbObj)
                return dbObj.ID;
            return obj is Pelvira.DatabaseServices.McEntity entity ? entity.ID : McObjectId.Null;
        }

        /// <summary>The transform that places the referred object.</summary>
        public Matrix3d Transform { get; set; } = Matrix3d.Identity;

        private McObject m_tmpObject;

        //! <summary>
        //!  Конструктор. Выдает сообщение, если произошла ошибка.
        //! </summary>
        //!    \param extObj   [in]  если 0 то создается Undefined-ссылка
        //!    \param atDel    [in]  Удалять при сборке мусора STL-указатель или нет
        //!                          Объект всегда уничтожается при сборке мусора, а указатель - нет.
        internal unsafe ObjGeomRef(mcsObjGeomRef* extObj, GeEntityDelFlag atDel) : base(atDel)
        {
            // Here extObj is adopted as is, without copying. Whether it is freed later depends on
            // atDel, so the caller must keep it alive for the wrapper's lifetime when it is not
            // owned.
            bool constructed = false;
            try
            {
                if (extObj == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extObj;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        //! <summary>
        //!  Конструктор. Выдает сообщение, если произошла ошибка.
        //! </summary>
        //!    \param extObj   [in]  если 0 то создается Undefined-ссылка
	    internal unsafe ObjGeomRef(mcsObjGeomRef* extObj) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                // This is the same allocate-then-construct pattern as the parameterless
                // constructor. The new object is always owned (kOwnIt) and is independent of
                // extObj, which is only copied from.
                mcsObjGeomRef* pMem = (mcsObjGeomRef*)NativeMethods.@new(0xa8uL);
                mcsObjGeomRef* pObj;

                try
                {
                    pObj = (pMem != null) ? NativeMethods.ConstructObjGeomRef(pMem) : null;
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        NativeMethods.delete(pMem, 0xa8uL);
                    }
                }
                this.m_pUmObj = pObj;
                // A null extObj is not an error here. It leaves the freshly constructed default
                // reference, whereas the (extObj, atDel) overload throws on null.
                if (extObj != null)
                {
                    NativeMethods.CopyObjGeomRef(pObj, extObj);
                }
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        //! <summary>
        //!  Записать в McStream
        //! </summary>
        //!
        //!	 \return
        //!	 hresult = s_Ok         - Запись в поток выполнена успешно
        //!           e_FilerError - Ошибка записи
        //!           e_InvalidArg
	    public virtual unsafe hresult write(McStream stream)
        {
            // stream.m_pS is read without a null check on stream, so a null stream throws
            // NullReferenceException before the native call.
            hresult hresultRes = NativeMethods.WriteObjGeomRef((mcsObjGeomRef*)this.m_pUmObj, stream.m_pS);
            // KeepAlive stops the finalizer from releasing m_pUmObj while the native call is still
            // using the raw pointer taken from this.
            GC.KeepAlive(this);
            return hresultRes;
        }

        //! <summary>
        //!  Прочитать из McStream
        //! </summary>
        //! 
        //!	 \return
        //!	 hresult = s_Ok         - Чтение из потока выполнено успешно
        //!           s_False      - Если текущий класс не поддерживает данную версию протокола
        //!           e_FilerError - Ошибка чтения
        //!           e_InvalidArg
	    public virtual unsafe hresult read(McStream stream)
        {
            hresult hresultRes = NativeMethods.ReadObjGeomRef((mcsObjGeomRef*)this.m_pUmObj, stream.m_pS);
            GC.KeepAlive(this);
            return hresultRes;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            return true;
        }

        #region ExternalServices

        public McObject TmpObject
        {
            get
            {
                return m_tmpObject;
            }
            set
            {
                m_tmpObject = value;
            }
        }

        public McObject SourceObject
        {
            get
            {
                return null;
            }
        }

        public unsafe McObjectId ObjectId
        {
            get
            {
                // The native ObjGeomRef pointer is reinterpreted as mcsWorkID*. This relies on the
                // native layout placing a work id at the start of the reference.
                McObjectId wid = new McObjectId((mcsWorkID*)this.m_pUmObj);
                return wid;
            }
        }

        public unsafe bool IsHardReference
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isHardReference = NativeMethods.GetHardReference((mcsObjGeomRef*)m_pUmObj);
                GC.KeepAlive(this);
                return isHardReference;
            }
            [param: MarshalAs(UnmanagedType.U1)]

            set
            {
                // Unlike the getter, the setter has no KeepAlive after the native call.
                NativeMethods.SetHardReference((mcsObjGeomRef*)m_pUmObj, value);
            }
        }

        public unsafe bool IsSnapable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isSnapable = NativeMethods.GetSnapable((mcsObjGeomRef*)m_pUmObj);
                GC.KeepAlive(this);
                return isSnapable;
            }
            [param: MarshalAs(UnmanagedType.U1)]

            set
            {
                NativeMethods.SetSnapable((mcsObjGeomRef*)m_pUmObj, value);
            }
        }

         #endregion ExternalServices

        //! <summary>
        //!  Тип примитива.
        //! \see <a href="namespacePelviRa_1_1Graphics.html#ae9de6f51a1417bf746db30a8656dad84">
        //! Графический примитив Pelvira</a>
        //!
        //! \return
        //!	
        //!   При успешной отработке возвращается тип графического примитива.
        //!  \ref McGraphics::GraphEntityId "Идентификатор типа графического объекта"
        public override GeEntityId Type
        {
            get { return GeEntityId.geObjGeomRef; }
        }

        //! <summary>
        //!  Проверка на совпадение типов
        //! </summary>
        //! \return	
        //!  Возвращает true, если элемент принадлежит указанному в параметре entType классу 
        //!  или производному от него классу.
        //! \see <a href="namespacePelviRa_1_1Graphics.html#ae9de6f51a1417bf746db30a8656dad84">
        //! Графический примитив Pelvira</a>
        //! 
        //! <remarks>
        //!  Проверка на совпадение типов.
        //!  Возвращает true, если элемент принадлежит указанному в параметре entType классу 
        //!  или производному от него классу.
        //! </remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            // geObjGeomRef matches here. Other ids defer to the base hierarchy check.
            if (entType == GeEntityId.geObjGeomRef)
            {
                return true;
            }
            return base.IsKindOf(entType);
        }

        public override unsafe object Clone()
        {
            // The clone goes through the copying constructor, so it gets its own native object
            // with kOwnIt. Disposing either instance leaves the other intact.
            return new ObjGeomRef(this.op_Implicit());
        }

        public override unsafe object TransformBy(Matrix3d xfm)
        {
            NativeMethods.TransformObjGeomRef((mcsObjGeomRef*)m_pUmObj, xfm.op_Implicit());
            GC.KeepAlive(this);
            // The transform mutates this instance in place and returns the same object, not a
            // copy.
            return this;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsOn(Point3d pnt)
        {
            // A geometry reference never reports a point as lying on it, whatever the tolerance.
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsOn(Point3d pnt, Tolerance gt)
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsEqualTo(object extObj, Tolerance tol)
        {
            if (extObj == null)
            {
                return false;
            }
            // Only ObjGeomRef (or a subclass) can compare equal. Any other entity type returns
            // false without a native call.
            if (!(extObj is ObjGeomRef))
            {
                return false;
            }
            bool equal = NativeMethods.IsEqualObjGeomRef((mcsObjGeomRef*)m_pUmObj, ((ObjGeomRef)extObj).op_Implicit(), tol.op_Implicit());
            GC.KeepAlive(this);
            return equal;
        }
    }
    #endregion ObjGeomRef

    #region Curve3d

    /// <summary>
    /// Curve3d - базовый класс для всех кривых.
    /// </summary>
    [Serializable]
    public partial class Curve3d : GeEntity3d, ICloneable
    {


        internal Curve3d(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, GeEntityId currId) : base(info, context, currId)
        {
        }

        protected unsafe Curve3d(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                // The native pointer stays null until a derived class or a reader attaches
                // geometry.
                this.m_pUmObj = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        internal unsafe Curve3d(McGeCurve3d* crv, GeEntityDelFlag atDel) : base(atDel)
        {
            bool constructed = false;
            try
            {
                if (crv == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = crv;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        internal Curve3d(GeEntityDelFlag atDel) : base(atDel)
        {
        }

        [SpecialName]
        internal unsafe McGeCurve3d* op_Implicit()
        {
            return (McGeCurve3d*)m_pUmObj;
        }

        /// <summary>
        /// Конструктор объекта из SerializationInfo. Динамический конструктор для чтения объекта из сериализационного(бинарного) потока. 
        /// </summary>
        /// <param name="info">Объект в котором хранится свойство curveType, которое указывает что будет создано.</param>
        /// <param name="id">Идентификатор описывающий объект.</param>
        /// <param name="namePar">Имя переменной.</param>
        /// <returns>Если true - в "info" содержался запрашиваемый объект</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ReaderFromSerInfo(System.Runtime.Serialization.SerializationInfo info, GeEntityId id, string namePar, out Curve3d resCurve)
        {
            // A null info or name yields false with resCurve null, the same result as an
            // unsupported id.
            if (info != null && namePar != null)
            {
                switch (id)
                {
                    case GeEntityId.geCircArc3d:
                        {
                            resCurve = (CircArc3d)info.GetValue(namePar, typeof(CircArc3d));
                            return true;
                        }
                    case GeEntityId.geEllipArc3d:
                        {
                            resCurve = (EllipArc3d)info.GetValue(namePar, typeof(EllipArc3d));
                            return true;
                        }
                    case GeEntityId.geLine3d:
                        {
                            resCurve = (Line3d)info.GetValue(namePar, typeof(Line3d));
                            return true;
                        }
                    case GeEntityId.geLineSeg3d:
                        {
                            resCurve = (LineSeg3d)info.GetValue(namePar, typeof(LineSeg3d));
                            return true;
                        }
                    case GeEntityId.geNurbCurve3d:
                        {
                            resCurve = (NurbCurve3d)info.GetValue(namePar, typeof(NurbCurve3d));
                            return true;
                        }
                    // geMcPolyline is read back as Polyline3d. The id and the type must stay
                    // paired this way.
                    case GeEntityId.geMcPolyline:
                        {
                            resCurve = (Polyline3d)info.GetValue(namePar, typeof(Polyline3d));
                            return true;
                        }
                    default:
                        {
                            resCurve = null;
                            return false;
                        }

                }
            }
            resCurve = null;
            return false;
        }

        //!  Переводит кривую в кривую ACIS.
        //!
        //!  \return 0 - Нет функциональности (по умолчанию);
        public virtual IntPtr To3dModelerCurve()
        {
            // The base returns IntPtr.Zero, meaning no conversion. Callers must check for it.
            return IntPtr.Zero;
        }

        //!  Переводит кривую ACIS в кривую целевой САПР.
        //!
        //! \param _3dModelerCurve - указатель на кривую ACIS.
        //!
        //!  \return Указатель на кривую целевой САПР.
        public static Curve3d From3dModelerCurve(IntPtr _3dModelerCurve)
        {
            return null;
        }





        /// <summary>
        /// Равенство геометрии кривых.
        /// </summary>
        /// <param name="OtherCurve"></param>
        /// <param name="tol"></param>
        /// <param name="bCheckReversedCase">Нужно ли проверять развернутый случай</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualGeometry(Curve3d OtherCurve, Tolerance tol, [MarshalAs(UnmanagedType.U1)] bool bCheckReversedCase)
        {
            // All overloads pass -1 as the final argument. The overload without a tolerance uses
            // Tolerance.Global.
            return this.IsEqualGeometry(OtherCurve, tol, bCheckReversedCase, -1);
        }

        /// <summary>
        /// Равенство геометрии кривых.
        /// </summary>
        /// <param name="OtherCurve"></param>
        /// <param name="tol"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualGeometry(Curve3d OtherCurve, Tolerance tol)
        {
            return this.IsEqualGeometry(OtherCurve, tol, false, -1);
        }


        /// <summary>
        /// Равенство геометрии кривых.
        /// </summary>
        /// <param name="OtherCurve"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualGeometry(Curve3d OtherCurve)
        {
            Tolerance tol = Tolerance.Global;
            return this.IsEqualGeometry(OtherCurve, tol, false, -1);
        }
    }
    #endregion Curve3d

    #region Point3dOnCurvEnt

    /// <summary>
    /// Point3dOnCurvEnt - базовый класс позиционных сущностей
    /// т.е. отображающих положения и на 3d геом. кривой (с параметром)
    /// и на плоскую геом.кривую и, конечно, для них определена предельная точка.
    /// </summary>
    [Serializable]
    public partial class Point3dOnCurvEnt : GeEntity3d, ICloneable
    {


        protected unsafe Point3dOnCurvEnt(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(GeEntityDelFlag.kOwnIt)
        {
            bool constructed = false;
            try
            {
                // Same as Curve3d: the pointer stays null after deserialization until it is set
                // elsewhere.
                this.m_pUmObj = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        internal unsafe Point3dOnCurvEnt(McGePointEnt3d* pOutObj, GeEntityDelFlag atDel) : base(atDel)
        {
            bool constructed = false;
            try
            {
                if (pOutObj == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = pOutObj;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        internal Point3dOnCurvEnt(GeEntityDelFlag atDel) : base(atDel)
        {
        }

        [SpecialName]
        internal unsafe McGePointEnt3d* op_Implicit()
        {
            return (McGePointEnt3d*)m_pUmObj;
        }
    }
    #endregion Point3dOnCurvEnt

    #region Point3dOnCurve

    /// <summary>
    /// Point3dOnCurve - позиционная сущность отображающая положения одновременно и на 3d геом. 
    /// кривой (с параметром) и на плоской геом.кривой 
    /// Точка - которая может располагаться только на кривой и для которой 
    /// определена предельная точка и в которую можно попасть при задании параметра
    /// Point3dOnCurve.
    /// </summary>
    /// \ingroup MgdGeometry
    public partial class Point3dOnCurve : Point3dOnCurvEnt, ICloneable
    {


        [SpecialName]
        internal unsafe McGePointOnCurve3d* op_Implicit()
        {
            return (McGePointOnCurve3d*)m_pUmObj;
        }

        internal unsafe Point3dOnCurve(McGePointOnCurve3d* extPnt, GeEntityDelFlag atDel) : base(atDel)
        {
            bool constructed = false;
            try
            {
                if (extPnt == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPnt;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        //! <summary>
        //!  Неявное приведение для Curve3d.
        //! </summary>
        public static implicit operator Point3dOnCurve(Curve3d crv)
        {
            // The conversion always builds a new Point3dOnCurve over crv. Each implicit use
            // creates a separate wrapper.
            Point3dOnCurve pnt = new Point3dOnCurve(crv);
            return pnt;
        }
    }

    #endregion Point3dOnCurve

    #region Position3d

    //!  <summary>
    //!  Position3d - базовый класс позиционных сущностей
    //!  Точка - которая может располагаться как на кривых так и на плоскостях
    //!  и для которой может определена предельная полностью свободная точка (а может быть зависимая)
    //!  или вообще может отсутствовать (точка на кривой)
    //! </summary>
    [Serializable]
    public partial class Position3d : Point3dOnCurvEnt, ICloneable
    {


        private static int _MajorVersion;

        private static int _MinorVersion;

        [SpecialName]
        internal unsafe McGePosition3d* op_Implicit()
        {
            return (McGePosition3d*)m_pUmObj;
        }

        internal unsafe Position3d(McGePosition3d* extPs, GeEntityDelFlag atDel) : base(atDel)
        {
            bool constructed = false;
            try
            {
                if (extPs == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = extPs;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        //!  <summary>
        //!    Записать
        //!  </summary>
        //! \param info	 [in]  Поток записи версии
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
            {
                return hresult.e_InvalidArg;
            }

            // This mirrors Tolerance: version 1.1 as literals, with only the point coordinates
            // stored and nothing from the underlying curve. A round trip therefore restores the
            // position alone.
            info.Add("Major", 1);
            info.Add("Minor", 1);

            Point3d pntPos = this.Pnt3d;
            info.Add("Pos", pntPos);

            return hresult.s_Ok;
        }


        //!  <summary>
        //!    Прочитать
        //!  </summary>
        //! \param info[in]  Поток чтения версии
        public override unsafe hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
            {
                return hresult.e_InvalidArg;
            }

            int iMajor = -1;

            info.GetValue("Major", out iMajor);
            int iMinor = -1;
            info.GetValue("Minor", out iMinor);

            // Majors above 1 are deferred as proxies, and any other non-1 major fails. Minor is
            // ignored.
            if (iMajor > 1)
            {
                return hresult.e_MakeMeProxy;
            }

            if (iMajor == 1)
            {
                Point3d pntPos;
                pntPos = new Point3d();
                info.GetValue("Pos", out pntPos);

                // The position is written straight into the native object, which assumes m_pUmObj
                // is already constructed. An instance from the serialization constructor has a
                // null pointer here.
                NativeMethods.SetPosition((McGePosition3d*)m_pUmObj, pntPos.op_Implicit());
                GC.KeepAlive(this);
                return hresult.s_Ok;
            }
            GC.KeepAlive(this);
            return hresult.e_Fail;
        }

        //! <summary>
        //!  Установить координаты точки
        //! </summary>
        public unsafe Position3d Set(double x, double y, double z)
        {
            // This returns this, so calls can be chained.
            NativeMethods.SetPosition((McGePosition3d*)m_pUmObj, x, y, z);
            GC.KeepAlive(this);
            return this;
        }

        #region Overrides

        public unsafe Position3d Set(Point3d extPnt)
        {
            NativeMethods.SetPosition((McGePosition3d*)m_pUmObj, extPnt.op_Implicit());
            GC.KeepAlive(this);
            return this; 
        }

        //! <summary>
        //!  Записать
        //! </summary>
        //! \param info [in]  Поток записи версии
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                // A null info throws here, while OnMcSerialization returns e_InvalidArg for the
                // same case.
                throw new System.ArgumentNullException("info");
            }

            Point3d pnt3d = this.Pnt3d;
            // The key "PntPos" differs from "Pos" used by OnMcSerialization. The two formats are
            // separate and must not be mixed.
            info.AddValue("PntPos", pnt3d, typeof(Point3d));
        }

        #endregion Overrides

        static Position3d()
        {
            Position3d._MinorVersion = 1;
            Position3d._MajorVersion = 1;
        }
    }
    #endregion Position3d

}
