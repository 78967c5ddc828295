/*
 * Wraps the IMcFix pointer for CalvoNiaFix.GetImpObj. The implicit conversion yields the stored
 * pointer, and both Dispose paths, the disposing one and the finalizing one, end in ReleaseNative.
 */
using System;

internal partial class FixHandle : IDisposable
{
    public unsafe IMcFix* FixNative;

    private void InternalDispose()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMcFix*(FixHandle n)
    {
        return(n.FixNative);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            InternalDispose();
            return;
        }
        else
        {
            ReleaseNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
