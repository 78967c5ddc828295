/*
 * Wraps a dimension style object and caches its IMcDimStyle pointer. GetImpObj reads the pointer
 * once from a handle built on GetIntPtr, and mcs_reset clears it.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Dimensions
{
    public partial class McDimStyle : McObject
    {
        /// <summary>
        /// Null means the pointer has not been fetched yet or has been reset. NonSerialized keeps
        /// the raw pointer out of serialized data.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcDimStyle* m_pClass;

        internal unsafe IMcDimStyle* GetImpObj()
        {
            McDimStyleHandle handle;
            McDimStyleHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McDimStyleHandle((global::IUnknown*)this.GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.DimStylePtr;
                    assigned = true;
                }
                finally
                {
                    // Disposal happens whether or not the read succeeded, so no handle is left
                    // open.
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
            this.m_pClass = (IMcDimStyle*)IntPtr.Zero.ToPointer();
            // The base McObject reset runs after this cache is cleared.
            base.mcs_reset(bCallFromDispose);
        }

    }

}
