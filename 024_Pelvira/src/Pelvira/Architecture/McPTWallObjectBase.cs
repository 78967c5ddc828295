/*
 * Abstract base from which the door, window and wall modifier classes derive. It caches its own
 * IMcPTWindow pointer, which GetImpObj fetches on demand through PTWindowHandle and mcs_reset
 * clears before calling up to McPtObject.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Ã‡¯ËÌÎ¸Ì˚È ÍÎ‡ÒÒ ‰Îˇ €¡ŒŒ—» Œ¡“≈ “Œ¬ ≈.
    /// </summary>
    /// <remarks>
    /// «‰ÂÒ¸ ÏÓÊÌÓ ‚˚ÔÓÎÌˇÚ¸ Ó·˘Ë ‰ÂÈÒÚ‚Ëˇ Ò ÓÍÌ‡ÏË ‚ÒÂı ËÎË ÚÓÎ¸ÍÓ Ò ÓÍÌÓÏ.
    /// </remarks>
    public abstract partial class McPTWallObjectBase : Architecture.McPtObject
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTWindow* m_pClass;
        internal unsafe new IMcPTWindow* GetImpObj()
        {
            if (m_pClass == null)
            {
                PTWindowHandle cs = new PTWindowHandle((IUnknown*)GetIntPtr());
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
            // Subclass resets call this method after clearing their own field, so both caches end
            // up null.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access
    }
}
