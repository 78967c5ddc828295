/*
 * Represents a wall modifier through the IMcPTWindow interface that doors and windows also use;
 * GetImpObj fetches the pointer lazily through PTWindowHandle and mcs_reset drops it.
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
    /// Ã‡¯ËÌÎ¸Ì˚È ÍÎ‡ÒÒ ƒÀﬂ Œ¡˙≈ “Œ¬ –≈ƒ¿ “»–Œ¬¿Õ»ﬂ Õ¿—≈◊Õ€’ —“≈Õ.
    /// </summary>
    public partial class McPTWallModifier : McPTWallObjectBase
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTWindow* m_pClass;
        /// <summary>
        /// Passes NativeGlobals.WallModifierClassId to the base constructor, together with the same
        /// long constant that McPTWindow passes.
        /// </summary>
        public McPTWallModifier()
            : base(NativeGlobals.WallModifierClassId, 6126595229629365309L)
        {
        }

        internal unsafe McPTWallModifier(IMcPTWindow* p)
            : base(p)
        {
        }

        internal unsafe new IMcPTWindow* GetImpObj()
        {
            // Only the first call, or the first call after mcs_reset, builds a handle; the copied
            // pointer stays in the field after the handle is disposed at the end of the using
            // block.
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
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access
    }
}
