/*
 * Follows the same pattern for an IMcDbEntity pointer. The handle converts implicitly to the
 * pointer, and Release is reached both from Dispose(true) through Destroy and from Dispose(false)
 * in the finalizer. Dispose() suppresses finalization.
 */
using McUnits;

using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe partial class NativeEntityHandle : IDisposable
{
    public IMcDbEntity* EntityPointer;

    ~NativeEntityHandle()
    {
        Dispose(false);
    }

    private void Destroy()
    {
        Release();
    }

    public static implicit operator IMcDbEntity*(NativeEntityHandle n)
    {
        return n.EntityPointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
