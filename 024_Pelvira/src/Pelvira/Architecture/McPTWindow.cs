/*
 * Represents a window by its native IMcPTWindow pointer, which is cached in m_pClass on the first
 * GetImpObj call and cleared by mcs_reset ahead of the base reset.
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
    /// Ã‡¯ËÌÎ¸Ì˚È ÍÎ‡ÒÒ ‰” Œ Õ ¿.
    /// </summary>
    public partial class McPTWindow : McPTWallObjectBase
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTWindow* m_pClass;
        /// <summary>
        /// Creates the object by handing NativeGlobals.WindowClassId and a fixed long constant to
        /// the base constructor.
        /// </summary>
        public McPTWindow()
            : base(NativeGlobals.WindowClassId, 6126595229629365309L)
        {
        }

        /// <summary>
        /// Builds the wrapper around a pointer the caller already holds.
        /// </summary>
        internal unsafe McPTWindow(IMcPTWindow* p)
            : base(p)
        {
        }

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
            m_pClass = null;
            // Runs after the local clear so that McPTWallObjectBase also drops its own separate
            // cached pointer.
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access
    }
}
