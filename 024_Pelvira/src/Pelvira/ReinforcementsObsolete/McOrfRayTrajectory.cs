/*
 * Links the ray trajectory, derived from McOrfTrajectory, to its native IMcRayTrajectory
 * interface: GetImpObj asks a RayTrajectoryHandle for the pointer once and caches it, and
 * mcs_reset clears the cache.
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

    /// <summary> Reinforcement object: ray trajectory ( reinforcement work " Orf")</summary>
    public unsafe class McOrfRayTrajectory : McOrfTrajectory
    {
	[NonSerialized]
	internal IMcRayTrajectory* m_pClass;

	internal IMcRayTrajectory* GetImpObj()
	{
		if( m_pClass == null )
		{
		    // The handle is built from this object's IUnknown pointer; its NativePointer is copied
		    // into m_pClass before the using block disposes it.
		    using (var ip = new RayTrajectoryHandle( (IUnknown*)(void*)this.GetIntPtr()))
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

internal unsafe partial class RayTrajectoryHandle : IDisposable
{
    public IMcRayTrajectory* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcRayTrajectory*(RayTrajectoryHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Either branch ends in OnFinalize; the disposing flag only decides whether the call
        // passes through OnDispose.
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
