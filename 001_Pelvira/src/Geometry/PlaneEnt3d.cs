/*
 * Serves as the base for planar entities, keeping the native pointer in m_pUmObj from
 * SurfaceEnt3d. Its constructors take a serialization context, an existing planar pointer that
 * must be non-null, or only an ownership flag. op_Implicit returns the pointer as the planar type.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Данный базовый класс объявляет методы для работ с базовыми 
    /// параметрами своих производных классов.
    /// </summary>
    [global::System.Serializable]
    public partial class PlaneEnt3d : SurfaceEnt3d, global::System.ICloneable
    {
        /// <summary>
        /// Always uses kOwnIt and ignores info and context, leaving m_pUmObj null until a pointer
        /// is set elsewhere.
        /// </summary>
        protected PlaneEnt3d(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(GeEntityDelFlag.kOwnIt)
        {
            try
            {
                unsafe
                {
                    m_pUmObj = null;
                }
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// A null pointer is rejected with an exception naming the runtime type. Dispose(true)
        /// runs, and the exception is rethrown.
        /// </summary>
        internal unsafe PlaneEnt3d(McGePlanarEnt* pExt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                if (pExt == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = pExt;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Passes only the flag to the base and leaves m_pUmObj as the base sets it.
        /// </summary>
        internal PlaneEnt3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>
        /// Returns m_pUmObj cast to the planar type with no check.
        /// </summary>
        internal unsafe McGePlanarEnt* op_Implicit()
        {
            return (McGePlanarEnt*)m_pUmObj;
        }
    }
}
