/*
 * Wraps one native IMcMaterialLibrary pointer; Dispose(true) and Dispose(false) both end in
 * Release, and the implicit conversion hands out the raw pointer.
 */
using System;
using System.Runtime.ExceptionServices;

internal partial class MaterialLibraryHandle : IDisposable
{
    public unsafe IMcMaterialLibrary* Pointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcMaterialLibrary*(MaterialLibraryHandle handle)
    {
        // A null handle throws NullReferenceException here because the field is read without a
        // check.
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
