/*
 * Disposable wrapper around a native object-adapter pointer. Disposing through either path ends in
 * the same wve call, and the implicit conversion hands out the stored pointer.
 */
using System;

internal partial class ObjectAdapterHandle : IDisposable {
  public unsafe IMcObjectAdapter* ObjectAdapter;

  private void Destroy() {
    wve();
  }

  public static unsafe implicit operator IMcObjectAdapter*(ObjectAdapterHandle handle) {
    return handle.ObjectAdapter;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wve();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
