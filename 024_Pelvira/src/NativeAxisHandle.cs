/*
 * Wraps an ISpdsAxis pointer for the span of a using block. The implicit conversion hands out
 * NativePointer, and both Dispose paths end in ReleaseNative; an explicit Dispose also suppresses
 * finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class NativeAxisHandle : IDisposable
{
	unsafe public ISpdsAxis* NativePointer;

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	unsafe public static implicit operator ISpdsAxis*(NativeAxisHandle n)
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
