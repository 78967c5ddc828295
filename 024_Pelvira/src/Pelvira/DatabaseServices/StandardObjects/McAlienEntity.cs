/*
 * Gives the entity of another application, a McCdEntity, typed access to its native IMcAlienEntity
 * interface, which GetImpObj obtains once through an AlienEntityHandle and keeps until mcs_reset.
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

    /// <summary> object representation of entity from another application</summary>
    public unsafe class AlienEntity : McCdEntity
    {
	[NonSerialized]
	internal IMcAlienEntity* m_pClass;

	internal IMcAlienEntity* GetImpObj()
	{
		// A null cache is the only trigger for a lookup, so a reset object queries again on next
		// use.
		if( m_pClass == null )
		{
		    using (var ip = new AlienEntityHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    // The cache is cleared first, then the base class resets its own state.
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

    }
}

internal unsafe partial class AlienEntityHandle : IDisposable
{
    public IMcAlienEntity* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    /// <summary>
    /// Lets a handle stand wherever an IMcAlienEntity* is expected.
    /// </summary>
    public static implicit operator IMcAlienEntity*(AlienEntityHandle handle)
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
