using System;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Поверхность NURBS, т.е. Неоднородный рациональный B-сплайн. 
    /// </summary>
    [global::System.Serializable]
    public class NurbSurface : SurfaceEnt3d
    {
        internal unsafe NurbSurface(McGeNurbSurface* pExt, GeEntityDelFlag atDel)
            : base(atDel)
        {
            try
            {
                if (pExt == null)
                {
                    // A NurbSurface is never built around a null native pointer.
                    throw new global::System.NullReferenceException("Исключение в конструкторе объекта типа " + ((object)this).GetType().ToString());
                }
                // Stored as given without copying. Deletion on dispose follows atDel.
                m_pUmObj = pExt;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        internal unsafe McGeNurbSurface* op_Implicit()
        {
            return (McGeNurbSurface*)m_pUmObj;
        }

        /// <summary>
        /// Записать объект в поток.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult write(McStream stream)
        {
            // The bool from native code is returned as an hresult.
            bool result = mcadincl.saveNurbSurf2MS(stream.m_pS, (McGeNurbSurface*)m_pUmObj);
            global::System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Прочитать объект из потока.
        /// </summary>
        /// <param name="stream"></param>
        public virtual unsafe hresult read(McStream stream)
        {
            // Reads into the existing native surface, which must already be set.
            bool result = mcadincl.loadNurbSurfFromMS(stream.m_pS, (McGeNurbSurface*)m_pUmObj);
            global::System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Метод возвращает true если поток McStream имеет поддержку сериализации объекта.
        /// </summary>
        /// <returns></returns>
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true for this type.
            return true;
        }
    }
}
