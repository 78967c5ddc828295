/*
 * Binds an image reference entity to its native IMcImageRef interface: GetImpObj fetches the
 * pointer through a short-lived ImageRefHandle and caches it in m_pClass, and mcs_reset drops the
 * cache before the base reset.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{

    /// <summary> Image reference</summary>
    public unsafe class ImageRef : McEntity
    {
	[NonSerialized]
	internal IMcImageRef* m_pClass;

	internal IMcImageRef* GetImpObj()
	{
		if( m_pClass == null )
		{
		    // The implicit conversion reads NativePointer into m_pClass before the using block
		    // disposes the handle.
		    using (var ip = new ImageRefHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

    }
}

internal unsafe partial class ImageRefHandle : IDisposable
{
    public IMcImageRef* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcImageRef*(ImageRefHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both branches end in OnFinalize, since OnDispose only calls it.
        if (disposing)
            OnDispose();
        else
            OnFinalize();
    }

    public void Dispose()
    {
        Dispose(true);
        // Skips finalization after an explicit Dispose.
        GC.SuppressFinalize(this);
    }
}
