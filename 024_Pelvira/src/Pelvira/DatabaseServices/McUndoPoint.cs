using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{
    /// <summary> undo-group, user specific actions can be reverted</summary>
    public unsafe partial class McUndoPoint : McObject
    {
	[NonSerialized]
	internal IMcUndoPoint* m_pClass;

	internal IMcUndoPoint* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new UndoPointHandle( (IUnknown*)(void*)this.GetIntPtr()))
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

	/// <summary>The thread that made the undo point, the only one that stops it on dispose.</summary>
	private uint m_dwOwnerThreadId;

	internal McUndoPoint(IMcUndoPoint* p)
	{
	    m_pPtr = (IMcObject*)p;
	    m_dwOwnerThreadId = Module1.GetCurrentThreadId();
	}

	/// <summary>A new undo point of the active document, not started yet.</summary>
	public McUndoPoint() : this(false)
	{
	}

	/// <summary>A new undo point of the active document, started at once when bStart is true.</summary>
	public McUndoPoint(bool bStart) : this((IMcUndoPoint*)new Pelvira.Engine.UndoGroup().Native)
	{
	    if (bStart)
		Start();
	}

	/// <summary>Starts the group: the changes from now on can be undone.</summary>
	public void Start()
	{
	    Pelvira.Engine.UndoGroup.FromNative(GetImpObj()).Start();
	}

	/// <summary>Closes the group: its changes stay.</summary>
	public void Stop()
	{
	    Pelvira.Engine.UndoGroup.FromNative(GetImpObj()).Stop();
	}

	/// <summary>Undoes the changes made since the start.</summary>
	public void Undo()
	{
	    Pelvira.Engine.UndoGroup.FromNative(GetImpObj()).Undo();
	}

	private void Dispose_IMcUndoPoint()
	{
		// The undo group is only stopped on the thread that owns it. From any other thread,
		// including the finalizer thread, Stop is skipped and the group is left open.
		if(Module1.GetCurrentThreadId() == m_dwOwnerThreadId)
			Stop();
	}

	private void Destroy_IMcUndoPoint()
	{
		// Explicit dispose takes the same thread-checked path as finalization.
		Dispose_IMcUndoPoint();
	}

	/// <summary>
        /// Metod Rise on system call Finalize for unused object
        /// or on object call Dispose.
        /// </summary>
	///
	///<param name="disposing"> If this paramenter equal false it mean that
	/// metod was invoked fron system. If this paramenter equal true
	/// it mean that metod called Dispose.</param>
	[HandleProcessCorruptedStateExceptions( )]
	protected override void Dispose( [MarshalAs(UnmanagedType.U1)]bool disposing)
	{
	    // The finally block makes the base release run even if Stop throws.
	    try
	    {
		if( disposing )
		    Destroy_IMcUndoPoint();
		else
		    Dispose_IMcUndoPoint();
	    }
	    finally
	    {
		base.Dispose( disposing);
	    }
	}

    }
}

internal unsafe partial class UndoPointHandle : IDisposable
{
    public IMcUndoPoint* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcUndoPoint*(UndoPointHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both paths run OnFinalize.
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
