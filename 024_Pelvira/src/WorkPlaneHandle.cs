/*
 * Wraps a native IMc3dWorkPlane pointer that converts implicitly to the raw pointer. Both Dispose
 * paths end in ReleaseUnmanaged, the disposing one through TearDown, and Dispose() then suppresses
 * finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class WorkPlaneHandle : IDisposable
{
  public unsafe IMc3dWorkPlane* Pointer;

  private void TearDown()
  {
    ReleaseUnmanaged();
  }

  public static unsafe implicit operator IMc3dWorkPlane*(WorkPlaneHandle n)
  {
    return n.Pointer;
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
  {
    if (a)
    {
      TearDown();
      return;
    }
    ReleaseUnmanaged();
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
