/*
 * Releases an IMcPTWindow pointer on disposal; the door, window, wall modifier and wall-object
 * base classes all build this handle when they first fetch their native object.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class PTWindowHandle : IDisposable
{
    public unsafe IMcPTWindow* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTWindow*(PTWindowHandle handle)
    {
        return handle.Pointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Destroy();
        }
        else
        {
            Release();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
