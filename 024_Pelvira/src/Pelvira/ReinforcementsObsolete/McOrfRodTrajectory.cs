/*
 * Binds the rod trajectory, derived from McOrfTrajectory, to the native ISpdsRodTrajectory
 * interface with the same lazy lookup the other trajectory classes use: a RodTrajectoryHandle
 * supplies the pointer once, and mcs_reset forgets it.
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

    /// <summary> Reinforcement object: rod trajectory ( SpdsRodTrajectory)( reinforcement work " Orf")</summary>
    public unsafe class McOrfRodTrajectory : McOrfTrajectory
    {
	/// <summary>
	/// Separate from the IMcTrajectory pointer cached by McOrfTrajectory; each is reset by its own
	/// mcs_reset.
	/// </summary>
	[NonSerialized]
	internal ISpdsRodTrajectory* m_pClass;

	internal ISpdsRodTrajectory* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new RodTrajectoryHandle( (IUnknown*)(void*)this.GetIntPtr()))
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

internal unsafe partial class RodTrajectoryHandle : IDisposable
{
    public ISpdsRodTrajectory* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    /// <summary>
    /// Lets GetImpObj assign the handle straight to its ISpdsRodTrajectory* field.
    /// </summary>
    public static implicit operator ISpdsRodTrajectory*(RodTrajectoryHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // OnDispose only forwards to OnFinalize, so both branches do the same.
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
