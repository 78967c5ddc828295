using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс для работы со сложными повторяющимися фигурами
    /// </summary>
    [Serializable]
    public class RepeatedShape : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        /// <summary>
        /// Hands out the native pointer itself. It stays valid only while this wrapper is alive and
        /// has not been disposed, and the caller gets no ownership of it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe mcsRepeatedShape* op_Implicit()
        {
            return (mcsRepeatedShape*)(this.m_pUmObj);
        }

        /// <summary>
        /// Конструктор копии
        /// </summary>
        /// <param name="pObj">Источник</param>
        public unsafe RepeatedShape(RepeatedShape pObj) : base(GeEntityDelFlag.kOwnIt)
        {
            // Set only after everything succeeds. If anything throws before then, the finally
            // block disposes the half-built wrapper, so no native allocation is left without an
            // owner.
            bool completed = false;
            try
            {
                // A null source passes a zero pointer, which is the same call the default
                // constructor makes.
                m_pUmObj = mcsRepeatedShape.sys_alloc_init(pObj is null ? (IntPtr)0 : (IntPtr)((mcsRepeatedShape*)pObj.m_pUmObj)).ToPointer();
                // Keeps the wrapper reachable until the native call has returned and m_pUmObj is
                // stored.
                GC.KeepAlive(this);
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public unsafe RepeatedShape() : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                m_pUmObj = mcsRepeatedShape.sys_alloc_init(IntPtr.Zero).ToPointer();
                GC.KeepAlive(this);
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Wraps an existing native object without allocating a new one. Whether this wrapper frees
        /// it is decided by needDelete.
        /// </summary>
        internal unsafe RepeatedShape(mcsRepeatedShape* inRep, GeEntityDelFlag needDelete) : base(needDelete)
        {
            bool completed = false;
            try
            {
                // A null pointer is rejected here. Every member dereferences m_pUmObj without
                // checking it.
                if (inRep == null)
                {
                    throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                this.m_pUmObj = inRep;
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Goes through sys_alloc_init like the copy constructor, so the wrapper owns the result it
        /// returns and not inRep.
        /// </summary>
        internal unsafe RepeatedShape(mcsRepeatedShape* inRep) : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                m_pUmObj = mcsRepeatedShape.sys_alloc_init((IntPtr)(inRep)).ToPointer();
                GC.KeepAlive(this);
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        internal unsafe RepeatedShape(ref mcsRepeatedShape inRep) : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                // Pins the referenced struct so its address stays fixed during the native call.
                // The pointer is not used after the fixed block.
                fixed (mcsRepeatedShape* pRep = &inRep)
                {
                    m_pUmObj = mcsRepeatedShape.sys_alloc_init((IntPtr)pRep).ToPointer();
                }
                GC.KeepAlive(this);
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        /// <summary>Записать все данные объекта в поток</summary>
        /// <param name="stream">Поток</param>
        public virtual unsafe hresult write(McStream stream)
        {
            // GC.KeepAlive after the native call stops the wrapper from being finalized, and
            // m_pUmObj freed, while the call is still running. Every native call in this class
            // follows this pattern.
            hresult result = ((mcsRepeatedShape*)m_pUmObj)->write(stream.m_pS);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Прочитать все данные объекта из потока</summary>
        /// <param name="stream">Поток</param>
        public virtual unsafe hresult read(McStream stream)
        {
            hresult result = ((mcsRepeatedShape*)m_pUmObj)->read(stream.m_pS);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Возможность сериализации в McStream</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true, so callers may use write and read on every instance.
            return true;
        }

        /// <summary>Кривая-траектория</summary>
        public unsafe EntityGeometry Path
        {
            // The result points at the _path field inside this shape's native memory. It must not
            // be used after this shape is disposed.
            get
            { return new EntityGeometry(&((mcsRepeatedShape*)m_pUmObj)->_path); }
            set
            {
                // A null value is ignored and the current path stays as it is. Otherwise the
                // native assignment copies the geometry into the field.
                if (!(value is null))
                {
                    Kernel.AssignEntityGeometry(&((mcsRepeatedShape*)m_pUmObj)->_path, value.op_Implicit());
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>Проверяет, в определённом ли наследуемом классе находится объект, для которого вызывается функция.</summary>
        /// <param name="entType">Проверяемое значение геометрии</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            // Matches only this type's own id. The ids of base kinds return false.
            return entType == GeEntityId.geRepeatedShape;
        }

        /// <summary>Идентификатор типа</summary>
        public override GeEntityId Type
        {
            get { return GeEntityId.geRepeatedShape; }
        }

        /// <summary> Virtual constructor. Must be redefined in every derived class. </summary>
        public override object Clone()
        {
            // Clones through the copy constructor, so the clone has its own native object and owns
            // it.
            return new RepeatedShape(this);
        }

        /// <summary>
        /// Transforms this geometric object by the transformation defined by the supplied matrix,
        /// and returns a reference to it.
        /// </summary>
        /// <param name="tfm">Transformation matrix</param>
        public override unsafe object TransformBy(Matrix3d tfm)
        {
            ((mcsRepeatedShape*)m_pUmObj)->transformBy(tfm.op_Implicit());
            // The transform changes this object in place. The returned value is this same
            // instance, not a copy.
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// Проверяет равенство объектов
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsEqualTo(object cw, Tolerance tol)
        {
            if (cw is null)
                return false;
            // Requires the exact type, so an instance of a derived class never compares equal. The
            // comparison itself is done natively within tol.
            if (cw.GetType() != typeof(RepeatedShape))
                return false;
            bool result = ((mcsRepeatedShape*)m_pUmObj)->isEqualTo(((RepeatedShape)cw).op_Implicit(), tol.op_Implicit());
            GC.KeepAlive(this);
            return result;
        }
    }
}
