/*
 * Enumerator over a set of recent values, built on McObject, that lazily caches its
 * IMcRecentValues pointer in m_pClass. GetImpObj fills that cache on the first call through a
 * RecentValuesHolder, and mcs_reset clears it before the base reset.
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

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Интерфейс перечислителя набора "последних значений".
    /// </summary>
    public class RecentValues : McObject
    {
        [NonSerialized]
        internal unsafe IMcRecentValues* m_pClass;

        internal unsafe IMcRecentValues* GetImpObj()
        {
            if (this.m_pClass == null)
            {
                // The typed pointer is taken from the holder by implicit conversion before the
                // holder is disposed.
                using (RecentValuesHolder impl = new RecentValuesHolder((IUnknown*)(void*)this.GetIntPtr()))
                {
                    this.m_pClass = (IMcRecentValues*)impl;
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
            // A cleared cache makes the next GetImpObj call fetch the pointer again.
            this.m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
