/*
 * Holds an IMcLayer pointer that can be used wherever the raw pointer is expected, through the
 * implicit conversion. Either dispose path ends in ReleasePointer.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class McLayerHandle : System.IDisposable
{
	public unsafe IMcLayer* LayerPtr;

	private void DestroyHandle()
	{
		ReleasePointer();
	}

	/// <summary>
	/// Returns the field unchanged; a null handle throws.
	/// </summary>
	public static unsafe implicit operator IMcLayer*(McLayerHandle handle)
	{
		return handle.LayerPtr;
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
