/*
 * Wraps a native view mark entity for managed code. Origin and Angle are read and written through
 * the base class's NativeGet and NativeSet by property name, and each read passes its own fallback
 * value. GetImpObj fetches the native interface pointer from GetIntPtr once, through an
 * EntityViewHandle, and caches it in m_pClass. mcs_reset clears that cache so the next GetImpObj
 * call fetches the pointer again.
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
    public class McEntityView : McEntityVS
    {
        [NonSerialized]
        internal unsafe IMcEntityView* m_pClass;

        /// <summary>
        /// The native pointer goes to the base as its IMcEntityVS* type. m_pClass is not set here
        /// and stays null until GetImpObj fills it.
        /// </summary>
        internal unsafe McEntityView(IMcEntityView* p)
            : base((IMcEntityVS*)p)
        {
        }

        /// <summary>A new view mark (an arrow with the letter of the view): not yet in a document.</summary>
        public unsafe McEntityView() : this((IMcEntityView*)null)
        {
        }

        /// <summary>The point the arrow shows.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The direction of the arrow, in radians.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        unsafe internal IMcEntityView* GetImpObj()
        {
            if (m_pClass == null)
            {
                // The handle is built from the object's raw pointer and read through its implicit
                // conversion before the using block disposes it. Disposing it calls aayi, and the
                // cached pointer stays in m_pClass after the handle is gone.
                using (EntityViewHandle smartPtr = new EntityViewHandle((IUnknown*)GetIntPtr()))
                    m_pClass = (IMcEntityView*)smartPtr;
            }


            return m_pClass;
        } // GetImpObj


        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Cleared before the base reset, so a later GetImpObj call cannot return the pointer
            // cached before the reset.
            m_pClass = null;

            base.mcs_reset(bCallFromDispose);
        }
    }
}

unsafe internal partial class EntityViewHandle : IDisposable
{
    public IMcEntityView* Handle = null;

    private void DisposeManaged()
    {
        aayi();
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
	        aayi();
         }
    }
    public void Dispose()
    {
	    // Both branches of Dispose(bool) call aayi. SuppressFinalize then tells the runtime not to
	    // finalize this object.
	    Dispose(true);
	    GC.SuppressFinalize(this);
    }

    public static implicit operator IMcEntityView* (EntityViewHandle n) { return n.Handle; }

}
