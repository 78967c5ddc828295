/*
 * Holds an IMcsNativeView pointer and hands it out through an implicit conversion. Both explicit
 * Dispose and the finalizer run Cleanup, and explicit Dispose also suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class NativeViewHolder : IDisposable
{
    public unsafe IMcsNativeView* nativePointer;

    ~NativeViewHolder()
    {
        this.Dispose(false);
    }

    private void Destruct()
    {
        this.Cleanup();
    }

    public static unsafe implicit operator IMcsNativeView*(NativeViewHolder holder)
    {
        return holder.nativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.Destruct();
        }
        else
        {
            this.Cleanup();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        // Without this call the finalizer would later run Cleanup a second time.
        GC.SuppressFinalize(this);
    }
}
