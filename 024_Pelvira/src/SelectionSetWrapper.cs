using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class SelectionSetWrapper : IDisposable
{

	/// <summary>
	/// Raw native pointer; the wrapper is responsible for it until Dispose runs.
	/// </summary>
	public unsafe IMcSelectionSet* SelectionSetPtr;

	private void Release()
	{
		ypz();
	}

	//Summary: Allows to convert SelectionSetWrapper instance to IMcSelectionSet* without excess constructor call
	public static unsafe implicit operator IMcSelectionSet*(SelectionSetWrapper wrapper)
	{
		// Returns the stored pointer without a null check on the wrapper, so passing a null
		// wrapper throws.
		return wrapper.SelectionSetPtr;
	}

	// Summary: internal (not part of API)
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Both branches end in the same release call, so explicit disposal and the non-disposing
		// path free the selection set the same way.
		if (disposing)
		{
			
			Release();
			
		}
		else
		{
			ypz();
		}
	}

	public void Dispose()
	{
		// Finalization is suppressed after the release so the set is not released a second time.
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
