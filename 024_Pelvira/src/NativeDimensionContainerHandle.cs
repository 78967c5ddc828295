/*
 * Wraps a raw IMcDynamicDimensionContainer pointer, and the handle converts implicitly to that
 * pointer type. Explicit Dispose and the finalizer both end in Release. Dispose also calls
 * GC.SuppressFinalize, so the finalizer does not run later as well.
 */
using McUnits;

using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe partial class NativeDimensionContainerHandle : IDisposable
{
    public IMcDynamicDimensionContainer* DimensionContainerPointer;

    ~NativeDimensionContainerHandle()
    {
        Dispose(false);
    }

    private void Destroy()
    {
        Release();
    }

    public static implicit operator IMcDynamicDimensionContainer*(NativeDimensionContainerHandle n)
    {
        return n.DimensionContainerPointer;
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
