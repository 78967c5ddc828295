/*
 * Represents a door through IMcPTWindow, the same pointer type that windows use; GetImpObj fetches
 * it lazily through PTWindowHandle and mcs_reset drops it.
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
    /// Ã‡¯ËÌÎ¸Ì˚È ÍÎ‡ÒÒ ƒÀﬂ ƒ¬≈–≈… ‚ ÒÚÂÌÂ.
    /// </summary>
    public partial class McPTDoor : McPTWallObjectBase
    {
        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTWindow* m_pClass;
        /// <summary>
        /// Creates a new object by passing NativeGlobals.DoorClassId and a fixed long constant to
        /// the base constructor.
        /// </summary>
        public McPTDoor()
            : base(NativeGlobals.DoorClassId, 5343519621473453397L)
        {
        }

        /// <summary>
        /// Builds the wrapper from a pointer the caller already holds and hands that pointer to the
        /// base constructor.
        /// </summary>
        internal unsafe McPTDoor(IMcPTWindow* p)
            : base(p)
        {
        }

        internal unsafe new IMcPTWindow* GetImpObj()
        {
            if (m_pClass == null)
            {
                // The GetIntPtr result is reinterpreted as IUnknown* for the handle, and the using
                // block runs Release after the pointer has been copied.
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
