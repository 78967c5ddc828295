/*
 * Releases an IMcPTStair pointer when disposed; the disposing flag only decides whether Release is
 * reached through Destroy or directly.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class PTStairHandle : IDisposable
{
    public unsafe IMcPTStair* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTStair*(PTStairHandle handle)
    {
        return handle.Pointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // This is the managed disposal route, and it reaches the same Release call as the
            // other branch.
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
