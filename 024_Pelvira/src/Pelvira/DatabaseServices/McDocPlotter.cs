using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{

    /// <summary> plotter for given document</summary>
    public unsafe class McDocPlotter : McObject
    {
	[NonSerialized]
	internal IMcDocPlotter* m_pClass;

	/// <summary>
	/// Resolves the plotter interface once and caches it for this wrapper's lifetime.
	/// </summary>
	internal IMcDocPlotter* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new DocPlotterHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    // Clear the cached interface before the base releases the native object.
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

	/// <summary> dispose of instance</summary>
	[HandleProcessCorruptedStateExceptions( )]
	protected override void Dispose( [MarshalAs(UnmanagedType.U1)]bool disposing)
	{
	    // Adds no plotter-specific cleanup. All release is done by McObject.
	    base.Dispose( disposing);
	}

    }
}

internal unsafe partial class DocPlotterHandle : IDisposable
{
    public IMcDocPlotter* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcDocPlotter*(DocPlotterHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
            OnDispose();
        else
            OnFinalize();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
