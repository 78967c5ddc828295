using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira;
using Pelvira.CommonServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

using brilelio;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Represents an axis by entity.
    /// </summary>
    public class McAxisEntity : McEntity
    {
        [NonSerialized]
        unsafe internal ISpdsEntityCLine* m_pClass;

        /// <summary>
        /// Fetches the line interface on first use and keeps it until mcs_reset clears it.
        /// </summary>
        unsafe internal ISpdsEntityCLine* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeLineEntityHandle auto = new NativeLineEntityHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = (ISpdsEntityCLine*)auto;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override void mcs_reset(bool bCallFromDispose)
        {
            // The cache is cleared before the base reset, so a reused wrapper fetches the
            // interface again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

    }
}
