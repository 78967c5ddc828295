/*
 * Holds an IMcRecentValues pointer and hands it out through an implicit conversion. Both Dispose
 * and the finalizer run Cleanup, and explicit Dispose also suppresses finalization, so the
 * finalizer does not run Cleanup again.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class RecentValuesHolder : IDisposable
{
    public unsafe IMcRecentValues* nativePointer;

    ~RecentValuesHolder()
    {
        this.Dispose(false);
    }

    private void Destruct()
    {
        this.Cleanup();
    }

    public static unsafe implicit operator IMcRecentValues*(RecentValuesHolder holder)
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
        GC.SuppressFinalize(this);
    }
}
