/*
 * Lends an IMcText pointer for the span of a using block: callers read NativePointer through the
 * implicit conversion, and Dispose, by either path, ends in OnFinalize.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal unsafe partial class TextHandle : IDisposable
{
    public IMcText* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcText*(TextHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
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
