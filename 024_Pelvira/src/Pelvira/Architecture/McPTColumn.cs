/*
 * Binds a column object to its native IMcPTColumn pointer, which GetImpObj fetches on first use
 * through PTColumnHandle and caches until mcs_reset clears it.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Architecture;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Ã‡¯ËÌÎ¸Ì˚È ÍÎ‡ÒÒ ‰Îˇ ÍÓÎÓÌÌ˚.
    /// </summary>
    public partial class McPTColumn : McPtObject
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTColumn* m_pClass;
        internal unsafe new IMcPTColumn* GetImpObj()
        {
            // Null means the pointer has not been fetched yet or was reset; once it is set, later
            // calls return the cache without building a new handle.
            if (m_pClass == null)
            {
                PTColumnHandle cs = new PTColumnHandle((IUnknown*)GetIntPtr());
                using (cs)
                {
                    m_pClass = cs.Pointer;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(Boolean bCallFromDispose)
        {
            // Clearing the field first means the next GetImpObj rebuilds the pointer from
            // GetIntPtr.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access
    }
}
