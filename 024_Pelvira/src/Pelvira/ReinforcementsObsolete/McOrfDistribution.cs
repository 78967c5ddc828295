/*
 * Connects the rod-distribution reinforcement entity, a McCdEntity, to its native
 * ISpdsDistribution interface: GetImpObj queries it once through a DistributionHandle and stores
 * it in m_pClass, and mcs_reset empties that store before the base class resets.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.ReinforcementsObsolete;
using Pelvira.Runtime;

namespace Pelvira.ReinforcementsObsolete
{

    /// <summary> Reinforcement object: rod distribution ( reinforcement work " SpdsDistribution")</summary>
    public unsafe partial class McOrfDistribution : Pelvira.DatabaseServices.McCdEntity
    {
	[NonSerialized]
	internal ISpdsDistribution* m_pClass;

	internal ISpdsDistribution* GetImpObj()
	{
		if( m_pClass == null )
		{
		    // m_pClass takes the handle's NativePointer through the implicit conversion; the
		    // handle is disposed as the using block ends, and the copied pointer stays cached.
		    using (var ip = new DistributionHandle( (IUnknown*)(void*)this.GetIntPtr()))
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

internal unsafe partial class DistributionHandle : IDisposable
{
    public ISpdsDistribution* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator ISpdsDistribution*(DistributionHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // OnDispose only calls OnFinalize, so explicit disposal and finalization do the same work.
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
