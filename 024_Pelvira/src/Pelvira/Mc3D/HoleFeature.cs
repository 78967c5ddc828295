/*
 * Wraps the native hole feature, caching the IMc3dHole pointer that GetImpObj queries from the
 * object's native pointer on first use.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// 3D-элемент "Отверстие".
    /// </summary>
    public class HoleFeature : FeatureEntity
    {
        [NonSerialized]internal unsafe IMc3dHole* m_pClass;

        internal unsafe IMc3dHole* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<IMc3dHole>((IUnknown*)GetIntPtr());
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
            // After this the cache is empty, so the next GetImpObj call queries the native object
            // again; the base class then does its own reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
