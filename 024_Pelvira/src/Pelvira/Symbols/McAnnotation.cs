/*
 * Caches the IMcAnnotation pointer of an annotation. GetImpObj reads it once from a handle built
 * on GetIntPtr and disposes that handle, and mcs_reset puts the cache back to null.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Pelvira.Symbols
{
    [Guid("00000054-0001-AAAA-AAAA-050B00000000")]
    public partial class McAnnotation : McObject
    {
        /// <summary>
        /// Null until the first GetImpObj call and after each reset; not serialized.
        /// </summary>
        [NonSerialized]
        internal unsafe global::IMcAnnotation* m_pClass;

        internal unsafe global::IMcAnnotation* GetImpObj()
        {
            McAnnotationHandle handle;
            McAnnotationHandle guard = null;
            if (this.m_pClass == null)
            {
                handle = new McAnnotationHandle((global::IUnknown*)GetIntPtr());
                bool assigned = false;
                try
                {
                    guard = handle;
                    this.m_pClass = guard.AnnotationPtr;
                    assigned = true;
                }
                finally
                {
                    // The handle is disposed whether or not the read succeeded.
                    if (!assigned)
                    {
                        ((IDisposable)guard).Dispose();
                    }
                    ((IDisposable)handle).Dispose();
                }
            }
            // Returns the pointer cached by any earlier call, without a new handle.
            return this.m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            this.m_pClass = (global::IMcAnnotation*)global::System.IntPtr.Zero.ToPointer();
            // McObject's reset runs once this level's cache is clear.
            base.mcs_reset(bCallFromDispose);
        }
    }
}
