/*
 * Gives the perpendicular trajectory, a McOrfTrajectory, its own cached pointer to the native
 * IMcPerpendicularTrajectory interface, looked up on first use through a
 * PerpendicularTrajectoryHandle.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.ReinforcementsObsolete
{

    /// <summary> Reinforcement object: perpendicular trajectory ( reinforcement work " Orf")</summary>
    public unsafe class McOrfPerpendicularTrajectory : McOrfTrajectory
    {
	/// <summary>
	/// This field hides the m_pClass of McOrfTrajectory, so base and derived class each cache a
	/// pointer of their own type.
	/// </summary>
	[NonSerialized]
	internal IMcPerpendicularTrajectory* m_pClass;

	internal IMcPerpendicularTrajectory* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new PerpendicularTrajectoryHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    m_pClass = null;
	    // The chain goes on to McOrfTrajectory.mcs_reset, which clears the base cache as well, so
	    // both pointers are looked up again after a reset.
	    base.mcs_reset( bCallFromDispose);
	}

    }
}

internal unsafe partial class PerpendicularTrajectoryHandle : IDisposable
{
    public IMcPerpendicularTrajectory* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcPerpendicularTrajectory*(PerpendicularTrajectoryHandle handle)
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
        // Dispose(true) runs OnDispose, which calls OnFinalize.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
