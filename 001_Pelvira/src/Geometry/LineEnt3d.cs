/*
 * Serves as the shared base for the linear entities, holding the native pointer in m_pUmObj. Its
 * constructors take a serialization context, an existing native linear-entity pointer, or only an
 * ownership flag. op_Implicit hands back that pointer as the linear-entity type.
 */
using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Базовый класс для классов линейные.
    /// </summary>
    [global::System.Serializable]
    public partial class LineEnt3d : Curve3d, global::System.ICloneable
    {
        /// <summary>
        /// Passes info, context and currId straight to the Curve3d serialization constructor.
        /// </summary>
        internal LineEnt3d(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context, GeEntityId currId)
            : base(info, context, currId)
        {
        }

        /// <summary>
        /// Uses kOwnIt and clears m_pUmObj, so an object built this way holds no native entity
        /// until one is assigned.
        /// </summary>
        protected LineEnt3d(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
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
        /// Refuses a null pointer with an exception that names the runtime type. It calls
        /// Dispose(true) and rethrows if anything in the try fails.
        /// </summary>
        internal unsafe LineEnt3d(McGeLinearEnt3d* crv, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                if (crv == null)
                {
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = crv;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Passes only the ownership flag to the base and does not set m_pUmObj.
        /// </summary>
        internal LineEnt3d(GeEntityDelFlag atDel)
            : base(atDel)
        {
        }

        /// <summary>
        /// Gives back m_pUmObj as the linear-entity type without checking it.
        /// </summary>
        internal unsafe McGeLinearEnt3d* op_Implicit()
        {
            return (McGeLinearEnt3d*)m_pUmObj;
        }
    }
}
