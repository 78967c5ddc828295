using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using McUnits;

namespace Pelvira.Symbols
{
    public class McArrowsExtension : McObject, IArrowsExtension
    {
        [NonSerialized]
        internal unsafe global::IMcArrowsExtension* m_pClass;

        /// <summary>
        /// Caches the interface on first call; the querying handle is always disposed before
        /// returning.
        /// </summary>
        internal unsafe global::IMcArrowsExtension* GetImpObj()
        {
            McArrowsExtensionHandle handle;
            McArrowsExtensionHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McArrowsExtensionHandle((global::IUnknown*)((global::McObject)this).GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    // The pointer is kept after the handle below is disposed.
                    this.m_pClass = guard.ArrowsExtensionPtr;
                    assigned = true;
                }
                finally
                {
                    if (!assigned)
                    {
                        ((IDisposable)guard).Dispose();
                    }
                    ((IDisposable)handle).Dispose();
                }
            }
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clears the cache before the base reset, and derived leaders clear their own cache
            // first.
            this.m_pClass = (global::IMcArrowsExtension*)global::System.IntPtr.Zero.ToPointer();
            base.mcs_reset(bCallFromDispose);
        }
    }
}
