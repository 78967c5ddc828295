/*
 * Ties the release of an IMcPTWall pointer to disposal, and its implicit operator lets callers
 * pass the handle where IMcPTWall* is expected.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class PTWallHandle : IDisposable
{
    public unsafe IMcPTWall* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTWall*(PTWallHandle handle)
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
        // Prevents a later finalization pass, since Release has already run.
        GC.SuppressFinalize(this);
    }
}
