/*
 * Holds a native IMc3dHistoryItem pointer and converts implicitly to it. Both Dispose paths end in
 * ReleaseUnmanaged, the disposing one by way of TearDown, and Dispose() then suppresses
 * finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class HistoryItemHandle : IDisposable
{
  public unsafe IMc3dHistoryItem* Pointer;

  private void TearDown()
  {
    ReleaseUnmanaged();
  }

  public static unsafe implicit operator IMc3dHistoryItem*(HistoryItemHandle n)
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
