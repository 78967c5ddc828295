/*
 * Wraps the native rectangular array definition: GetImpObj queries m3dRectArrIPP from the object's
 * native pointer on first use and caches it until mcs_reset.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Определение вида "Прямоугольный массив".
    /// </summary>
    public partial class RectArrIpp : IppDefinition
    {
        [NonSerialized]internal unsafe m3dRectArrIPP* m_pClass;

        internal unsafe m3dRectArrIPP* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<m3dRectArrIPP>((IUnknown*)GetIntPtr());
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
            // Clears this class's m_pClass, which hides IppDefinition's field of that name;
            // base.mcs_reset then clears the base pointer too.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
