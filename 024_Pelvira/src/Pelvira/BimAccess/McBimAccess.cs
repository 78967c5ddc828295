using System;
using System.ComponentModel;
using vc.cppcli;

namespace Pelvira.BimAccess
{
    /// <summary>
    /// Класс для доступа к информации проекта в формате IFC.
    /// </summary>
    public class McBimAccess : McObject
    {
        [NonSerialized] internal unsafe IMcBimAccess* m_pClass;

        /// <summary>
        /// The native interface is queried from the object's IUnknown only on first use and then
        /// cached; the temporary wrapper releases its own reference when it leaves the using scope.
        /// </summary>
        internal unsafe IMcBimAccess* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<IMcBimAccess>((IUnknown*)GetIntPtr());
                m_pClass = tmp.p;
            }
            GC.KeepAlive(this);
            return m_pClass;
        }

        /// <summary>
        /// Сброс экземпляра класса.
        /// </summary>
        /// <param name="bCallFromDispose">вызов из Dispose</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // The cached interface pointer is cleared before the base reset so that no later
            // GetImpObj call returns a pointer to a released native object.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
