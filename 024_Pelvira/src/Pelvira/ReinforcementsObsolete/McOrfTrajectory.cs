/*
 * Serves as the base of the perpendicular, polyline, ray and rod trajectories, a McObject that
 * caches its native IMcTrajectory interface: GetImpObj fills m_pClass once through a
 * TrajectoryHandle, and mcs_reset clears it.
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

    /// <summary> Reinforcement object: trajectories for rod distributions ( reinforcement work " Orf")</summary>
    public unsafe partial class McOrfTrajectory : McObject
    {
	[NonSerialized]
	internal IMcTrajectory* m_pClass;

	internal IMcTrajectory* GetImpObj()
	{
		// All four derived trajectory classes reach this cache through base.mcs_reset, so a reset
		// in any of them also forces a new lookup here.
		if( m_pClass == null )
		{
		    using (var ip = new TrajectoryHandle( (IUnknown*)(void*)this.GetIntPtr()))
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

internal unsafe partial class TrajectoryHandle : IDisposable
{
    public IMcTrajectory* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcTrajectory*(TrajectoryHandle handle)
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
        // After Dispose(true) has run OnFinalize, the runtime is told not to finalize the handle.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
