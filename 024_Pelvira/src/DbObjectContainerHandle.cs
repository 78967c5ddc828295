/*
 * Holds an IDBObjectContainer pointer and lets the handle stand in for it through an implicit
 * conversion. Every dispose path ends in ReleasePointer, and the disposing path goes through
 * DestroyHandle first.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class DbObjectContainerHandle : System.IDisposable
{
	public unsafe IDBObjectContainer* ContainerPtr;

	private void DestroyHandle()
	{
		ReleasePointer();
	}

	public static unsafe implicit operator IDBObjectContainer*(DbObjectContainerHandle handle)
	{
		// A null handle throws NullReferenceException here.
		return handle.ContainerPtr;
	}
	[HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (!disposing)
		{
			ReleasePointer();
			return;
		}
		DestroyHandle();
	}

	public void Dispose()
	{
		Dispose(true);
        System.GC.SuppressFinalize(this);
	}
}
