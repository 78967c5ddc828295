/*
 * Holds an IMcEntityNoteKnot pointer for McNoteKnot. Its GetImpObj reads the pointer through the
 * implicit conversion, and disposal at the end of the using block then runs ReleaseNative.
 */
using System;

internal partial class KnotHandle : IDisposable
{
    public unsafe IMcEntityNoteKnot* KnotNative;

    private void InternalDispose()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMcEntityNoteKnot*(KnotHandle n)
    {
        return(n.KnotNative);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        // The release is the same either way.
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
