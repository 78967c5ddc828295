using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
    /// <summary> Block reference</summary>
    public unsafe partial class McBlockRef : McCdEntity, Pelvira.Mc3D.IMc3dConstraintApplicable
    {
	[NonSerialized]
	internal IMcBlockRef* m_pClass;

	/// <summary>
	/// Lazily resolves the block-reference interface from this object's unknown pointer and caches
	/// it until mcs_reset clears it.
	/// </summary>
	internal IMcBlockRef* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new BlockRefHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    // Clearing here first keeps a later GetImpObj from returning a pointer into an object the
	    // base reset has already released.
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

	/// <summary> Specifies the 3D type of the block</summary>
	public enum Block3dType
	{
		/// <summary> The unknown type of block</summary>
		Unknown,
		/// <summary> Not 3D (plane)</summary>
		Non3D,
		/// <summary> Contains 3D constructions only</summary>
		PartConstructionsOnly,
		/// <summary> Part</summary>
		Part,
		/// <summary> Assembly</summary>
		Assembly
	}

	/// <summary> Returns the block definition of the block reference</summary>
	public Pelvira.DatabaseServices.McDocument BlockDocument
	{
		get
		{
			// Each read calls GetBlock again. The value is not cached in this wrapper.
			return GetBlock();
		}
		
	}

    }
}

internal unsafe partial class BlockRefHandle : IDisposable
{
    public IMcBlockRef* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcBlockRef*(BlockRefHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Disposing and finalizing run the same cleanup, since the handle holds no managed
        // resources that need separate release.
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
