/*
 * Caches this object's container interface pointer, fetching it lazily from the object's own
 * IUnknown and dropping it when the object is reset.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Security.Permissions;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace Pelvira.DatabaseServices
{
    public partial class McDynamicDimensionContainer : McObject
    {
        [NonSerialized]
        internal unsafe IMcDynamicDimensionContainer* m_pClass;

        internal unsafe IMcDynamicDimensionContainer* GetImpObj()
        {
            if (m_pClass == null)
            {
                // The pointer comes through a temporary handle built on this object's IUnknown.
                // The handle is disposed when the using block ends, but the pointer read from it
                // stays in m_pClass.
                using (NativeDimensionContainerHandle pDom = new NativeDimensionContainerHandle((IUnknown*)this.GetIntPtr()))
                {
                    m_pClass = (IMcDynamicDimensionContainer*)pDom;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Cleared before the base reset so that the next GetImpObj queries the pointer again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
