/*
 * Caches the native IMcAngularDimension pointer of a dimension. GetImpObj fills m_pClass on first
 * use from a short-lived handle, and mcs_reset clears it so the next call builds it again.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Dimensions
{
    public partial class McAngularDimension : McDimension
    {
        /// <summary>
        /// Hides McDimension's field of the same name, so each class level keeps its own cached
        /// pointer. NonSerialized leaves the raw pointer out of serialization.
        /// </summary>
        [NonSerialized]
        internal unsafe global::IMcAngularDimension* m_pClass;

        internal unsafe global::IMcAngularDimension* GetImpObj()
        {
            McAngularDimensionHandle handle;
            McAngularDimensionHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McAngularDimensionHandle((global::IUnknown*)this.GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.AngularDimensionPtr;
                    assigned = true;
                }
                finally
                {
                    // The handle is disposed on every path, so it never outlives this call; only
                    // the pointer read from it is kept.
                    if (!assigned)
                    {
                        ((global::System.IDisposable)guard).Dispose();
                    }
                    ((global::System.IDisposable)handle).Dispose();
                }
            }
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            this.m_pClass = (global::IMcAngularDimension*)global::System.IntPtr.Zero.ToPointer();
            // Going on to base lets McDimension clear its own m_pClass as well.
            base.mcs_reset(bCallFromDispose);
        }
    }

}
