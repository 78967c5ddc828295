/*
 * Holds an IMcPTColumn pointer and frees it through Release when disposed; Destroy adds nothing
 * beyond that call, so both disposal paths behave alike.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class PTColumnHandle : IDisposable
{
    public unsafe IMcPTColumn* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTColumn*(PTColumnHandle handle)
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
        // Skips finalization because Release has already run.
        GC.SuppressFinalize(this);
    }
}
