/*
 * Wraps a raw IMcPropertySource pointer in a disposable object. The implicit conversion hands out
 * that pointer. Explicit disposal and finalization both end in wnz, so the same call runs
 * whichever path releases the handle.
 */
using System;

internal unsafe partial class NativeComHandle : IDisposable
{
    public IMcPropertySource* NativePointer;

    private void OnDispose()
    {
        wnz();
    }

    public static implicit operator IMcPropertySource*(NativeComHandle handle)
    {
        return handle.NativePointer;
    }

    [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.OnDispose();
        }
        else
        {
            this.wnz();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        // Suppressing finalization after explicit disposal keeps the finalizer from reaching wnz a
        // second time for this handle.
        GC.SuppressFinalize(this);
    }

    ~NativeComHandle()
    {
        this.Dispose(false);
    }
}
