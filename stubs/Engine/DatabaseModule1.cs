// Stand-in for the native runtime functions of the core's Module1 that the object model calls:
// the current thread, the release of collected native objects, the main window lock. Compiled into
// the core, where the native code was.
using System.Threading;

/// <summary>Native window (opaque).</summary>
internal struct HWND__ { }

internal partial class Module1
{
    internal static uint GetCurrentThreadId()
    {
        return (uint)Thread.CurrentThread.ManagedThreadId;
    }

    /// <summary>
    /// Releases the native objects of wrappers that the collector finalized on another thread: the
    /// stand-in releases them in the finalizer itself, so nothing waits here.
    /// </summary>
    internal static void mcReleaseGCVictims()
    {
    }

    /// <summary>Locks or unlocks the main window: the console host has none, which is no error (0).</summary>
    internal static unsafe int LockMainWnd(HWND__* hActive, int fLock)
    {
        return 0;
    }
}
