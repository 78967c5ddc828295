/*
 * Holds the IMcDimension pointer that McDimension.GetImpObj reads from a short-lived handle built
 * on GetIntPtr. Disposal always reaches ReleasePointer.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class McDimensionHandle : System.IDisposable
{
	public unsafe IMcDimension* DimensionPtr;

	private void DestroyHandle()
	{
		ReleasePointer();
	}

	public static unsafe implicit operator IMcDimension*(McDimensionHandle handle)
	{
		return handle.DimensionPtr;
	}
	[HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// DestroyHandle only calls ReleasePointer, so both branches do the same.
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
