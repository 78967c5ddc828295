/*
 * Three wrapper classes each hold one native interface pointer in a public Pointer field and share
 * one disposal pattern. An implicit conversion lets a handle stand where the raw pointer type is
 * expected, as in the GetImpObj methods, which build a handle in a using block and assign it to
 * m_pClass. Both disposal paths call ReleaseNativeObject.
 */
using System;

internal partial class NativeDocumentHandle : IDisposable
{
    public unsafe IMcDocument* Pointer;

    private void DisposeManaged()
    {
        ReleaseNativeObject();
    }

    /// <summary>
    /// Reads Pointer without a null check, so converting a null handle throws
    /// NullReferenceException.
    /// </summary>
    public static unsafe implicit operator IMcDocument*(NativeDocumentHandle handle)
    {
        return handle.Pointer;
    }

    /// <summary>
    /// Both branches reach ReleaseNativeObject; the disposing branch goes through DisposeManaged.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNativeObject();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // ReleaseNativeObject has already run, so a finalizer pass is not needed.
        GC.SuppressFinalize(this);
    }
}

internal partial class NativeDbObjectHandle : IDisposable
{
    public unsafe IMcDbObject* Pointer;

    private void DisposeManaged()
    {
        ReleaseNativeObject();
    }

    public static unsafe implicit operator IMcDbObject*(NativeDbObjectHandle handle)
    {
        return handle.Pointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNativeObject();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class NativeReferenceItemHandle : IDisposable
{
    public unsafe IMcReferenceItem* Pointer;

    private void DisposeManaged()
    {
        ReleaseNativeObject();
    }

    public static unsafe implicit operator IMcReferenceItem*(NativeReferenceItemHandle handle)
    {
        return handle.Pointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNativeObject();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
