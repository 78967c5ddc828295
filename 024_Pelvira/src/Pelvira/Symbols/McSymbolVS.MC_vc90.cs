/*
 * Wraps a native viewport legend entity for managed code: the symbol placed over a view or
 * section. Each of its five properties goes through the base class's NativeGet and NativeSet by a
 * property-name string. The fallback values passed to NativeGet are Undefined for Type, the origin
 * point for Origin, an empty string for LScale and false for both flags. GetImpObj fetches the
 * native IMcEntityVSLegend pointer once, through an EntityVSLegendHandle, and keeps it in m_pClass
 * until mcs_reset clears it. EntityVSLegendHandle follows the same pattern as the handle used by
 * McEntityView, but calls aayg instead of aayi.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Runtime;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс-обёртка для управления легендами видовых экранов (класс McEntityVSLegend).
    /// </summary>
    public class McSymbolVS : McEntityVS
    {
        [NonSerialized]
        internal unsafe IMcEntityVSLegend* m_pClass;

        /// <summary>
        /// The base stores the pointer as IMcEntityVS*, and the typed m_pClass stays null until
        /// GetImpObj fills it. The public constructor passes null for an entity that is not yet in
        /// a document.
        /// </summary>
        internal unsafe McSymbolVS(IMcEntityVSLegend* p)
            : base((IMcEntityVS*)p)
        {
        }

        /// <summary>A new symbol (the letter over a view or section): not yet in a document.</summary>
        public unsafe McSymbolVS() : this((IMcEntityVSLegend*)null)
        {
        }

        /// <summary>What the symbol names.</summary>
        public VSTypesType Type
        {
            get { return NativeGet("Type", VSTypesType.Undefined); }
            set { NativeSet("Type", value); }
        }

        /// <summary>The point the symbol stands at.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The scale shown with the symbol.</summary>
        public string LScale
        {
            get { return NativeGet("LScale", ""); }
            set { NativeSet("LScale", value); }
        }

        /// <summary>Whether the view is unfolded.</summary>
        public bool IsUnfolded
        {
            get { return NativeGet("IsUnfolded", false); }
            set { NativeSet("IsUnfolded", value); }
        }

        /// <summary>Whether the view is turned.</summary>
        public bool IsTurned
        {
            get { return NativeGet("IsTurned", false); }
            set { NativeSet("IsTurned", value); }
        }

        unsafe internal IMcEntityVSLegend* GetImpObj()
        {
            if (m_pClass == null)
            {
                // The pointer is taken through the handle's implicit conversion inside the using
                // block. Disposing the handle calls aayg, but m_pClass keeps the pointer.
                using (EntityVSLegendHandle smartPtr = new EntityVSLegendHandle((IUnknown*)GetIntPtr()))
                    m_pClass = (IMcEntityVSLegend*)smartPtr;
            }


            return m_pClass;
        } // GetImpObj


        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clearing the cache first makes the next GetImpObj call fetch the pointer again after
            // the reset.
            m_pClass = null;

            base.mcs_reset(bCallFromDispose);
        }
    }
}

unsafe internal partial class EntityVSLegendHandle : IDisposable
{
    public IMcEntityVSLegend* Handle = null;

    private void DisposeManaged()
    {
        aayg();
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
 	        DisposeManaged();
        }
        else
        {
	        aayg();
         }
    }

    public void Dispose()
    {
	    // Dispose(true) and the non-disposing branch of Dispose(bool) both end in aayg, so either
	    // path runs the same release call.
	    Dispose(true);
	    GC.SuppressFinalize(this);
    }

    public static implicit operator IMcEntityVSLegend* (EntityVSLegendHandle n) { return n.Handle; }
}
