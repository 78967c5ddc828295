/*
 * Wraps an ISpdsGrid pointer for the span of a using block. The implicit conversion hands out
 * NativePointer, and both Dispose paths end in ReleaseNative; an explicit Dispose also suppresses
 * finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class NativeGridHandle : IDisposable
{
	unsafe public ISpdsGrid* NativePointer;

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	unsafe public static implicit operator ISpdsGrid*(NativeGridHandle n)
	{
		return n.NativePointer;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}
		ReleaseNative();
	}

	private void Destroy()
	{
		ReleaseNative();
	}

}
