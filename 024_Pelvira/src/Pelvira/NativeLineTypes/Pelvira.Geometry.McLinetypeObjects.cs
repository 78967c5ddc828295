/*
 * Bridges native line-type objects to managed code. LinetypeParameter turns a native parameter
 * into a managed value, SimpleLongObjectAssistant keeps serializable line settings beside
 * non-serialized native pointers, and CustomJig carries input state and a click callback. The
 * three McObject-based classes reach their native interface the same way: GetImpObj builds a
 * ComRef from GetIntPtr(), copies its Pointer out through the implicit conversion and caches it.
 * mcs_reset clears that cache before the base reset. Each ComRef routes Dispose to _mcs_dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.NativeLineTypes
{
    [Serializable]
    public class LinetypeParameter
    {
        public object Value;
        public LinetypeParameterTypes typeParam;
        public MeasureParameterTypes typeMeasure;

        /// <summary>
        /// Value starts as a boxed double 0.0, so readers that unbox it as double work until it is
        /// replaced.
        /// </summary>
        public LinetypeParameter()
        {
            Value = 0.0;
            typeParam = LinetypeParameterTypes.UNDEFINED_MIN;
            typeMeasure = MeasureParameterTypes.Undefined;
        }

        /// <summary>
        /// Reads the parameter type and the measure type from the native parameter and takes Value
        /// from its variant. For colour measures, Value is then overwritten with a Color built from
        /// the variant's colour word, so colour parameters never return the raw variant value.
        /// </summary>
        unsafe static public LinetypeParameter convert(McNativeParam* param)
        {
            LinetypeParameter OutmcParam = new LinetypeParameter();
            OutmcParam.typeParam = (LinetypeParameterTypes)Module1.mcdMcn_GetParamTypeFromNativeParam(param);
            OutmcParam.typeMeasure = (MeasureParameterTypes)Module1.mcdMcn_GetMeasureTypeFromNativeParam(param);
            MCSVariant* v = Module1.AsVariant(param);
            OutmcParam.Value = Module1.ReadVariantValue(v);

            // This compares the raw native measure type, which is fetched a second time, rather
            // than the cast typeMeasure field.
            if (MeasureParamTypeEnum.MP_COLOR == Module1.mcdMcn_GetMeasureTypeFromNativeParam(param))
            {
                Color newcolor = Module1.ConvertUIntToColor((uint)Module1.GetVariantColor(v));
                OutmcParam.Value = newcolor;
            }
            return OutmcParam;
        }
    }
    //
    // Простой implementation-класс LongObjectAssistant-а
    //
    [Serializable]
    public partial class SimpleLongObjectAssistant : IDisposable, ISerializable
    {
        //
        // Хранилище
        //
        protected Polyline3d m_polyline;
        protected LineTypes m_LineType;
        protected LinetypeActiveSides m_ActiveSide;
        protected LinetypeParameterCollection m_parameters;

        /// <summary>
        /// These three fields are not serialized, so an instance built by the serialization
        /// constructor has null native pointers and a null Object until they are set again.
        /// </summary>
        [NonSerialized] private unsafe IMcNativeLineTypeMaker* m_pMaker;
        [NonSerialized] private unsafe IMcBaseLongObjectAssistant* m_pAssist;
        [NonSerialized] private McEntity m_object;    // Длинный объект


        //
        // Инициализация.
        //

        // Конструктор c сериализацией
        protected SimpleLongObjectAssistant(SerializationInfo info, StreamingContext context)
        {
            // A null info fails fast before any key lookup.
            if (info == null)
                throw new ArgumentNullException("info");
            // These keys must match the ones written in GetObjectData exactly; renaming a key on
            // one side breaks the round trip with a SerializationException.
            m_LineType = (LineTypes)info.GetValue("Linetype", typeof(LineTypes));
            m_ActiveSide = (LinetypeActiveSides)info.GetValue("ActiveSide", typeof(LinetypeActiveSides));
            m_polyline = (Polyline3d)info.GetValue("Polyline3d", typeof(Polyline3d));
            m_parameters = (LinetypeParameterCollection)info.GetValue("Parameters", typeof(LinetypeParameterCollection));
        }

        // Конструктор
        public SimpleLongObjectAssistant(McEntity @object)
        {
            // Init runs before the four storage fields are assigned, so any value Init writes into
            // them is overwritten by the defaults below.
            Init(@object);
            // Создаем пустую коллекцию параметров линии
            m_parameters = new LinetypeParameterCollection();
            // Создаем пустую полилинию
            m_polyline = new Polyline3d();
            // Устанавливаем линию по объекту
            m_LineType = LineTypes.BYOBJECT;
            // Устанавливаем активную сторону - слева
            m_ActiveSide = LinetypeActiveSides.Left;
        }

        //
        // Дополнение реализации удаленных методов
        //
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so every path ends in _mcs_dispose.
            this._mcs_dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        //
        // Свойства
        //
        public virtual McEntity Object
        {
            // Replacing the entity touches only m_object; the cached native maker and assistant
            // pointers stay as they were.
            get { return m_object; }
            set { m_object = value; }
        }

        public virtual Polyline3d Polyline
        {
            get { return m_polyline; }
            set { m_polyline = value; }
        }

        public virtual LineTypes Linetype
        {
            get { return m_LineType; }
            set { m_LineType = value; }
        }

        public virtual LinetypeActiveSides ActiveSide
        {
            get { return m_ActiveSide; }
            set { m_ActiveSide = value; }
        }

        public virtual LinetypeParameterCollection Parameters
        {
            get { return m_parameters; }
            set { m_parameters = value; }
        }

        //
        // Сериализация
        //
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            // Only these four values are written; the entity and the native pointers must be
            // supplied again after deserialization.
            info.AddValue("Linetype", m_LineType);
            info.AddValue("ActiveSide", m_ActiveSide);
            info.AddValue("Polyline3d", m_polyline);
            info.AddValue("Parameters", m_parameters);
        }
    }
    //
    // Базовый класс длинного объекта
    //
    [Serializable]
    public class McNativeLongObject : McCdEntity
    {
        [NonSerialized]
        unsafe internal IMcNativeLongObject* m_pClass = null;

        /// <summary>
        /// The pointer is fetched once: the first call wraps GetIntPtr() in a LongObjectComRef,
        /// copies its Pointer out and disposes the wrapper at the end of the using block. Later
        /// calls return the cached pointer until mcs_reset clears it.
        /// </summary>
        unsafe internal IMcNativeLongObject* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (LongObjectComRef p = new LongObjectComRef((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }

            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(
            [MarshalAs(UnmanagedType.U1)]
			bool bCallFromDispose)
        {
            // Clearing the cache makes the next GetImpObj fetch the pointer again instead of
            // reusing a value from before the reset.
            m_pClass = null;
            // Вызываем базовый reset в конце, так как после него класс может уже быть негоден для работы
            base.mcs_reset(bCallFromDispose);
        }
    }
}
internal partial class LongObjectComRef : IDisposable
{
    /// <summary>
    /// This is the raw interface pointer handed out by the implicit conversion; the wrapper does
    /// not null it on Dispose.
    /// </summary>
    unsafe public IMcNativeLongObject* Pointer;

    //
    // Дополнение реализации удаленных методов
    //
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(
        [MarshalAs(UnmanagedType.U1)]
			bool disposing)
    {
        this._mcs_dispose();
    }

    /// <summary>
    /// Passing a null LongObjectComRef throws NullReferenceException, because n is dereferenced.
    /// </summary>
    unsafe static public implicit operator IMcNativeLongObject*(LongObjectComRef n)
    {
        return n.Pointer;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.NativeLineTypes
{
    ///////////////////////////////////////////////////////////////
    //
    // CustomJig - класс
    //
    // Создает customJig 
    // 
    ///////////////////////////////////////////////////////////////
    public class CustomJig : InputJig
    {
        /// <summary>
        /// A public delegate field rather than an event, so outside code can replace it or invoke
        /// it directly.
        /// </summary>
        public EventHandler<InputEventArgs> MouseClick;
        private bool m_bStopJig;
        /// <summary>
        /// Null until a caller assigns it; OffsetTypes hands out this same list instance, so
        /// changes made through the getter affect the jig.
        /// </summary>
        private System.Collections.Generic.List<System.Guid> m_arrOffsetTypes;
        string m_sOffsetPrompt;
        /// <summary>
        /// Does nothing when no handler is attached. Otherwise it resets StopJig to false before
        /// invoking the handler, so a true left over from an earlier click does not carry over.
        /// Whatever the handler sets is the value seen afterwards.
        /// </summary>
        internal unsafe void FireMouseClick(EM_Entity* eminfo)
        {
            if (MouseClick != null)
            {
                StopJig = false;
                InputEventArgs e = new InputEventArgs(eminfo, this);
                MouseClick(this, e);
            }
        }
        unsafe public CustomJig()
        {
            // If the StopJig assignment throws, madeCall stays false and the finally block
            // disposes the base jig before the exception leaves the constructor.
            bool madeCall = false;
            try
            {
                this.StopJig = false;
                madeCall = true;
            }
            finally
            {
                if (!madeCall)
                    base.Dispose(true);
            }
        }
        public bool StopJig
        {
            // The bool is marshalled as a single byte whenever this accessor crosses into native
            // code.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_bStopJig;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bStopJig = value;
            }
        }
        public System.Collections.Generic.List<System.Guid> OffsetTypes
        {
            get
            {
                return m_arrOffsetTypes;
            }
            set
            {
                m_arrOffsetTypes = value;
            }
        }
        public string OffsetPrompt
        {
            get
            {
                return m_sOffsetPrompt;
            }
            set
            {
                m_sOffsetPrompt = value;
            }
        }
    }

    [Serializable]
    public partial class McNativeLineTypeMaker : McObject
    {
        [NonSerialized]
        unsafe internal IMcNativeLineTypeMaker* m_pClass = null;

        /// <summary>
        /// Uses the same lazy fetch as McNativeLongObject.GetImpObj, through a LineTypeMakerComRef,
        /// and the cache lasts until mcs_reset.
        /// </summary>
        unsafe internal IMcNativeLineTypeMaker* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (LineTypeMakerComRef p = new LineTypeMakerComRef((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }

            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(
            [MarshalAs(UnmanagedType.U1)]
			bool bCallFromDispose)
        {
            // Clears the cached maker pointer so that GetImpObj fetches it again after the reset.
            m_pClass = null;
            // Вызываем базовый reset в конце, так как после него класс может уже быть негоден для работы
            base.mcs_reset(bCallFromDispose);
        }
    }
}
internal partial class LineTypeMakerComRef : IDisposable
{
    unsafe public IMcNativeLineTypeMaker* Pointer;

    //
    // Дополнение реализации удаленных методов
    //
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(
        [MarshalAs(UnmanagedType.U1)]
			bool disposing)
    {
        this._mcs_dispose();
    }

    /// <summary>
    /// Unwraps Pointer; a null wrapper throws NullReferenceException.
    /// </summary>
    unsafe static public implicit operator IMcNativeLineTypeMaker*(LineTypeMakerComRef n)
    {
        return n.Pointer;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.NativeLineTypes
{
    //
    // Стандартный ассистент пользовательских длинных объектов
    //
    [Serializable]
    public partial class McLongObjectAssistant : McObject, ISerializable, IMcSerializable
    {
        [NonSerialized]
        unsafe internal IMcBaseLongObjectAssistant* m_pClass = null;

        /// <summary>
        /// The assistant interface pointer is fetched once through a BaseLongObjectAssistantComRef
        /// and cached until mcs_reset sets it back to null.
        /// </summary>
        unsafe internal IMcBaseLongObjectAssistant* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (BaseLongObjectAssistantComRef p = new BaseLongObjectAssistantComRef((IUnknown*)GetIntPtr()))
                {
                    m_pClass = p;
                }
            }

            return m_pClass;
        }
        //
        // Версионность сериализации
        //
        static private int _MajorVersion;
        /// <summary>
        /// Together these two fields give serialization version 1.1; the static constructor sets
        /// them before any member of the class is first used.
        /// </summary>
        static private int _MinorVersion;

        //
        // Прочее
        //
        #region Обязательные методы
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(
            [MarshalAs(UnmanagedType.U1)]
			bool bCallFromDispose)
        {
            m_pClass = null;
            // Вызываем базовый reset в конце, так как после него класс может уже быть негоден для работы
            base.mcs_reset(bCallFromDispose);
        }

        static McLongObjectAssistant()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
        #endregion
    }
}
internal partial class BaseLongObjectAssistantComRef : IDisposable
{
    unsafe public IMcBaseLongObjectAssistant* Pointer;

    //
    // Дополнение реализации удаленных методов
    //
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(
        [MarshalAs(UnmanagedType.U1)]
			bool disposing)
    {
        this._mcs_dispose();
    }

    /// <summary>
    /// Returns the stored pointer; a null wrapper throws NullReferenceException.
    /// </summary>
    unsafe static public implicit operator IMcBaseLongObjectAssistant*(BaseLongObjectAssistantComRef n)
    {
        return n.Pointer;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
