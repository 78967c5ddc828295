/*
 * Wraps an IMcInObjectPainter pointer in a disposable handle that converts implicitly to that
 * pointer. Both branches of Dispose(bool) end in ReleaseHandle, and Dispose then suppresses
 * finalization.
 */
using System;
using System.Runtime.ExceptionServices;

#region class InObjectPainterHandle

internal unsafe partial class InObjectPainterHandle : IDisposable
{
  public IMcInObjectPainter* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IMcInObjectPainter*(InObjectPainterHandle handle)
  {
    return handle.Pointer;
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose(bool disposing)
  {
    if (disposing)
    {
      DisposeHandle();
    }
    else
    {
      ReleaseHandle();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

#endregion class InObjectPainterHandle
