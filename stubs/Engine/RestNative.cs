// Stand-in for the native interfaces and the interface smart pointer of the rest of the core
// (BIM access, 3D features): opaque interface types, and ux<T>, which asks an engine object for an
// interface. An engine object stands for all of its interfaces, so the answer is the same block.
// Compiled into the core.
using System;

/// <summary>Native BIM access interface (opaque).</summary>
internal struct IMcBimAccess { }

/// <summary>Interface pointer of T asked from an object (QueryInterface); released on Dispose.</summary>
internal sealed unsafe class ux<T> : IDisposable where T : unmanaged
{
    public T* p;

    public ux(IUnknown* unknown)
    {
        p = (T*)unknown;
    }

    public void Dispose()
    {
    }
}
