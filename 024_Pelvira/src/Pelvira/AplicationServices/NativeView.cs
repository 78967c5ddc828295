/*
 * Exposes a native view through the McObject base and lazily caches its IMcsNativeView pointer in
 * m_pClass. The constructor stores the pointer as the base IMcObject. GetImpObj obtains the typed
 * pointer on first use, and mcs_reset clears that cache before resetting the base.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Runtime.Versioning;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Интерфейс представления.
    /// </summary>
    public partial class NativeView : McObject
    {
        [NonSerialized]
        internal unsafe IMcsNativeView* m_pClass;

        internal unsafe NativeView(IMcsNativeView* native)
        {
            m_pPtr = (IMcObject*)native;
        }

        internal unsafe IMcsNativeView* GetImpObj()
        {
            if (this.m_pClass == null)
            {
                // The typed pointer is read from the holder by implicit conversion before the
                // using block disposes the holder. Later calls return the cached value.
                using (NativeViewHolder impl = new NativeViewHolder((IUnknown*)(void*)this.GetIntPtr()))
                {
                    this.m_pClass = (IMcsNativeView*)impl;
                }
            }
            return this.m_pClass;
        }

        /// <summary>
        /// См. описание базового интерфейса.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clearing the cache makes the next GetImpObj call fetch the pointer again.
            this.m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
