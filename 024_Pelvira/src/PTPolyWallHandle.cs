/*
 * Gives scoped ownership of an IMcPTPolyWall pointer: a using block ends in Dispose(true), then
 * Destroy, then Release, and the implicit operator exposes the pointer.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class PTPolyWallHandle : IDisposable
{
    public unsafe IMcPTPolyWall* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTPolyWall*(PTPolyWallHandle handle)
    {
        // Returns whatever the field holds, including null, without checking it.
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
