/*
 * Wraps a native triangle object, reached through the unmanaged pointer m_pUmObj, and passes
 * stream serialization, transformation, equality and projection tests to it. Constructors either
 * create a native object with mcsTriangle.sys_alloc_init, given a source pointer or zero, or adopt
 * an existing pointer with an ownership flag chosen by the caller. After each native call,
 * GC.KeepAlive(this) keeps the wrapper from being collected while its native object is still in
 * use. The type reports itself as GeEntityId.geTriangle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Класс для работы с треугольником
    /// </summary>
    [Serializable]
    public class Triangle : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe mcsTriangle* op_Implicit()
        {
            // Returns the wrapped pointer itself, with no new allocation, so other wrappers can
            // pass this triangle to native calls.
            return (mcsTriangle*)(this.m_pUmObj);
        }

        /// <summary>
        /// Конструктор копии
        /// </summary>
        /// <param name="pObj">Источник</param>
        public unsafe Triangle(Triangle pObj) : base(GeEntityDelFlag.kOwnIt)
        {
            // The flag stays false if sys_alloc_init throws, so the finally block disposes the
            // half-built wrapper.
            bool completed = false;
            try
            {
                // A null source passes zero, which makes this the same call the default
                // constructor makes.
                m_pUmObj = mcsTriangle.sys_alloc_init(pObj is null ? (IntPtr)0 : (IntPtr)((mcsTriangle*)pObj.m_pUmObj)).ToPointer();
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
        public unsafe Triangle() : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                m_pUmObj = mcsTriangle.sys_alloc_init(IntPtr.Zero).ToPointer();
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
        /// Adopts the given pointer as is. Whether Dispose frees it depends on needDelete.
        /// </summary>
        internal unsafe Triangle(mcsTriangle* inTr, GeEntityDelFlag needDelete) : base(needDelete)
        {
            bool completed = false;
            try
            {
                // A null pointer is rejected at once. The throw leaves completed false, so the
                // object is disposed before the exception leaves.
                if (inTr == null)
                {
                    throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                this.m_pUmObj = inTr;
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        internal unsafe Triangle(mcsTriangle* inTr) : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                // Passes inTr to sys_alloc_init as its source, the same way the copy constructor
                // does, and this wrapper owns the result.
                m_pUmObj = mcsTriangle.sys_alloc_init((IntPtr)(inTr)).ToPointer();
                GC.KeepAlive(this);
                completed = true;
            }
            finally
            {
                if (!completed)
                    this.Dispose(true);
            }
        }

        internal unsafe Triangle(ref mcsTriangle inTr) : base(GeEntityDelFlag.kOwnIt)
        {
            bool completed = false;
            try
            {
                // The struct is pinned so its address stays fixed while native code reads it. The
                // pointer is only valid inside this block.
                fixed (mcsTriangle* pTr = &inTr)
                {
                    m_pUmObj = mcsTriangle.sys_alloc_init((IntPtr)pTr).ToPointer();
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
            // The native hresult is returned unchanged. The caller must check it, because no
            // exception is raised here on failure.
            hresult result = ((mcsTriangle*)m_pUmObj)->write(stream.m_pS);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Прочитать все данные объекта из потока</summary>
        /// <param name="stream">Поток</param>
        public virtual unsafe hresult read(McStream stream)
        {
            // Reads into the existing native object, replacing its current data rather than making
            // a new instance.
            hresult result = ((mcsTriangle*)m_pUmObj)->read(stream.m_pS);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Возможность сериализации в McStream</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            return true;
        }


        /// <summary>
        /// Transforms this geometric object by the transformation defined by the supplied matrix,
        /// and returns a reference to it.
        /// </summary>
        /// <param name="tfm">Transformation matrix</param>
        public override unsafe object TransformBy(Matrix3d tfm)
        {
            ((mcsTriangle*)m_pUmObj)->transformBy(tfm.op_Implicit());
            GC.KeepAlive(this);
            // The triangle is changed in place and the same wrapper is returned, so calls can be
            // chained.
            return this;
        }

        /// <summary>
        /// Проверяет равенство объектов
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsEqualTo(object t, Tolerance tol)
        {
            if (t is null)
                return false;
            // The check needs the exact type, so an instance of a derived class never compares
            // equal, even with the same geometry.
            if (t.GetType() != typeof(Triangle))
                return false;
            // The comparison is left to native code, within the tolerance it is given.
            bool result = ((mcsTriangle*)m_pUmObj)->isEqualTo(((Triangle)t).op_Implicit(), tol.op_Implicit());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Проверка попадания проекции точки в границы треугольника
        /// </summary>
        /// <param name="pt">Точка</param>
        /// <param name="tol">Точность</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsProjInBounds(Point3d pt, Tolerance tol)
        {
            // The point is projected and the result is checked against the triangle's bounds, both
            // within tol.
            bool result = ((mcsTriangle*)m_pUmObj)->isProjInBounds(pt.op_Implicit(), tol.op_Implicit());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>Проверяет, в определённом ли наследуемом классе находится объект, для которого вызывается функция.</summary>
        /// <param name="entType">Проверяемое значение геометрии</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            // Only geTriangle matches. Asking about any other id, base kinds included, returns
            // false.
            return entType == GeEntityId.geTriangle;
        }

        /// <summary>Идентификатор типа</summary>
        public override GeEntityId Type
        {
            get { return GeEntityId.geTriangle; }
        }

        /// <summary> Virtual constructor. Must be redefined in every derived class. </summary>
        public override object Clone()
        {
            // Cloning goes through the copy constructor, which makes a new native object from this
            // one's pointer.
            return new Triangle(this);
        }
    }
}
