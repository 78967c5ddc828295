/*
 * Maps the polyline trajectory, a McOrfTrajectory, to the native IMcPolylineTrajectory interface,
 * kept in a field of its own that GetImpObj fills on first use from a PolylineTrajectoryHandle.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.ReinforcementsObsolete
{

    /// <summary> Reinforcement object: poly-line trajectory ( reinforcement work " Orf")</summary>
    public unsafe class McOrfPolylineTrajectory : McOrfTrajectory
    {
	[NonSerialized]
	internal IMcPolylineTrajectory* m_pClass;

	internal IMcPolylineTrajectory* GetImpObj()
	{
		// Only a null field triggers a lookup; once set, the same pointer is returned until
		// mcs_reset.
		if( m_pClass == null )
		{
		    using (var ip = new PolylineTrajectoryHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    // Clears this class's cache; the base call then clears the IMcTrajectory cache held by
	    // McOrfTrajectory.
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

    }
}

internal unsafe partial class PolylineTrajectoryHandle : IDisposable
{
    public IMcPolylineTrajectory* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcPolylineTrajectory*(PolylineTrajectoryHandle handle)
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
        // Stops the runtime from finalizing the handle after an explicit Dispose.
        GC.SuppressFinalize(this);
    }
}
