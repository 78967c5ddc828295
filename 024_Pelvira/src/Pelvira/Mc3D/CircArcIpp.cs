/*
 * Wraps the native circular-arc array definition: GetImpObj queries the object's native pointer
 * for m3dCircArrIPP once and caches the result, and mcs_reset drops that cache.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Определение вида "Круговые массивы по дуге".
    /// </summary>
    public partial class CircArcIpp : IppDefinition
    {
        [NonSerialized]internal unsafe m3dCircArrIPP* m_pClass;

        internal unsafe m3dCircArrIPP* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<m3dCircArrIPP>((IUnknown*)GetIntPtr());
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
            // This field hides IppDefinition's own m_pClass, so both are cleared: this one here
            // and the base one inside base.mcs_reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
