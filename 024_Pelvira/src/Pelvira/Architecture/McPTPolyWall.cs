/*
 * Gives a poly wall its own IMcPTPolyWall view, which GetImpObj fetches once through
 * PTPolyWallHandle and keeps in m_pClass until mcs_reset sets it to null.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;

namespace Pelvira.Architecture
{
    public class McPTPolyWall : McPTBaseWall
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTPolyWall* m_pClass;
        internal unsafe new IMcPTPolyWall* GetImpObj()
        {
            if (m_pClass == null)
            {
                PTPolyWallHandle cs = new PTPolyWallHandle((IUnknown*)GetIntPtr());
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
            // The field is cleared before base.mcs_reset, so the cache is already gone even if the
            // base reset throws.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access
    }
}
