using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Этот класс представляет основу класса производные тел , которые являются четко определенные непрерывные трехмерные поверхности в PelviRa. 
    /// Класс производит на основе описаний классов объектов.ьъекты поверхностей , которые включают трук, цилиндр и т.п. 
    /// Класс может быть базовым для класса твердых тел.
    /// </summary>
    [global::System.Serializable]
    public unsafe partial class SurfaceEnt3d : GeEntity3d, global::System.ICloneable
    {
        /// <summary>
        /// The deserialization constructor starts with no native object. The SerializationInfo is
        /// not read here, so any geometry must be supplied afterwards.
        /// </summary>
        internal SurfaceEnt3d(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(GeEntityDelFlag.kOwnIt)
        {
            try
            {
                unsafe
                {
                    // A null native object marks an empty wrapper. Methods that dereference it
                    // need a native object to be assigned later.
                    m_pUmObj = null;
                }
            }
            catch
            {
                // Releases the partly built base state before the exception is rethrown, so a
                // failed constructor leaves no native resource behind.
                Dispose(true);
                throw;
            }
        }

        internal SurfaceEnt3d(McGeSurface* extSrf, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                // A null pointer is rejected at once, so a wrapper built from a native pointer
                // always holds a non-null object.
                if (extSrf == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                // Whether this wrapper deletes the object later is decided by atDel, which is
                // passed to the base class.
                m_pUmObj = extSrf;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        internal SurfaceEnt3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>
        /// Reinterprets the base pointer as this type's native class. It is correct only when the
        /// object was created as a surface.
        /// </summary>
        internal McGeSurface* op_Implicit()
        {
            return (McGeSurface*)m_pUmObj;
        }
    }
}
