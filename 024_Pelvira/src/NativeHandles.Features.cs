/*
 * Gives fourteen native interface pointer types a managed wrapper each. The wrapper holds the raw
 * pointer in a public field, converts implicitly to that pointer type, and releases it through the
 * dispose pattern. The feature classes build a handle from an IUnknown pointer inside a using
 * block, read the typed pointer out through the implicit conversion, and let the block dispose the
 * handle at once. In every class, both the explicit dispose path and the non-disposing path end in
 * ReleaseNative, which is defined in the other part of the partial class.
 */
using System;

internal partial class PlanarSketchHandle : IDisposable
{
    /// <summary>
    /// This is the only state declared in this part. It is public so the implicit conversion below
    /// and the feature classes can read it, which they do right before the handle is disposed.
    /// </summary>
    public unsafe IMcPlanarSketch* NativePointer;

    /// <summary>
    /// Only forwards to ReleaseNative, so the disposing and non-disposing paths do the same native
    /// work.
    /// </summary>
    private void DisposeManaged()
    {
        ReleaseNative();
    }

    /// <summary>
    /// Returns the field unchanged with no null check. Converting a null handle throws
    /// NullReferenceException, and a handle whose field is null yields a null pointer.
    /// </summary>
    public static unsafe implicit operator IMcPlanarSketch*(PlanarSketchHandle handle)
    {
        return handle.NativePointer;
    }

    /// <summary>
    /// Both branches end in ReleaseNative; the public Dispose below passes true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNative();
        }
    }

    public void Dispose()
    {
        // Release runs first, and SuppressFinalize after it keeps the runtime from running a
        // finalizer, if the class has one, on an object already released.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class ProjectionSketchEntHandle : IDisposable
{
    /// <summary>
    /// Same shape as PlanarSketchHandle; the feature classes copy this field out and keep using the
    /// copy after the handle is gone.
    /// </summary>
    public unsafe IMcProjSketchEnt* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    /// <summary>
    /// Lets GetImpObj assign the handle straight to an IMcProjSketchEnt* field.
    /// </summary>
    public static unsafe implicit operator IMcProjSketchEnt*(ProjectionSketchEntHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class SketchProfileHandle : IDisposable
{
    /// <summary>
    /// Read through the implicit conversion by SketchProfile.GetImpObj.
    /// </summary>
    public unsafe IMcSketchProfile* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMcSketchProfile*(SketchProfileHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class FeatureEntityHandle : IDisposable
{
    /// <summary>
    /// Wraps the base history-step interface; FeatureEntity.GetImpObj caches the pointer it yields.
    /// </summary>
    public unsafe IMcFeatureEntity* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMcFeatureEntity*(FeatureEntityHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class ExtrudeFeatureHandle : IDisposable
{
    /// <summary>
    /// Used for ExtrudeFeature. Each class in the feature hierarchy builds its own handle from the
    /// same GetIntPtr result, so one object can cache several typed pointers, one per level.
    /// </summary>
    public unsafe IMc3dExtrudeFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dExtrudeFeature*(ExtrudeFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class RevolveFeatureHandle : IDisposable
{
    public unsafe IMc3dRevolveFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dRevolveFeature*(RevolveFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNative();
        }
    }

    /// <summary>
    /// Nothing guards against a second call, so calling Dispose twice calls ReleaseNative twice.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class SweepFeatureHandle : IDisposable
{
    /// <summary>
    /// Backs ExtrudeAlongPathFeature.
    /// </summary>
    public unsafe IMc3dSweepFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dSweepFeature*(SweepFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class LoftFeatureHandle : IDisposable
{
    /// <summary>
    /// Backs LoftFeature.
    /// </summary>
    public unsafe IMc3dLoftFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dLoftFeature*(LoftFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class ArrayFeatureHandle : IDisposable
{
    /// <summary>
    /// Backs ArrayFeature; RectangularPatternFeature has its own handle type below, so a
    /// rectangular pattern can cache both pointers.
    /// </summary>
    public unsafe IMc3dArrFeatureType* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dArrFeatureType*(ArrayFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class CircularPatternHandle : IDisposable
{
    /// <summary>
    /// Same contract as the other handles: each Dispose call routes to ReleaseNative once.
    /// </summary>
    public unsafe IMc3dCircPatFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dCircPatFeature*(CircularPatternHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class RectangularPatternHandle : IDisposable
{
    /// <summary>
    /// Used by RectangularPatternFeature.GetImpObj.
    /// </summary>
    public unsafe IMc3dRectPatFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dRectPatFeature*(RectangularPatternHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class MirrorFeatureHandle : IDisposable
{
    public unsafe IMc3dMirrorFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dMirrorFeature*(MirrorFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class EdgeFeatureHandle : IDisposable
{
    /// <summary>
    /// EdgeFeature caches this pointer, and ChamferFeature, a subclass, caches its own
    /// IMc3dChamferFeature* as well.
    /// </summary>
    public unsafe IMc3dEdgeFeatureType* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dEdgeFeatureType*(EdgeFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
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

internal partial class ChamferFeatureHandle : IDisposable
{
    /// <summary>
    /// Last handle in the file, with the same conversion and dispose path as all the others.
    /// </summary>
    public unsafe IMc3dChamferFeature* NativePointer;

    private void DisposeManaged()
    {
        ReleaseNative();
    }

    public static unsafe implicit operator IMc3dChamferFeature*(ChamferFeatureHandle handle)
    {
        return handle.NativePointer;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // If ReleaseNative throws, this line is not reached and any finalizer stays registered.
        GC.SuppressFinalize(this);
    }
}
