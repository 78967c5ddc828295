/*
 * Disposable handle around an IMechWizard pointer that converts implicitly to the raw pointer.
 * Both branches of Dispose(bool) end in ReleaseHandle, so explicit and non-disposing cleanup
 * release the same way.
 */
using System;
using System.Runtime.ExceptionServices;

#region class MechWizardHandle

internal unsafe partial class MechWizardHandle : IDisposable
{
  public IMechWizard* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IMechWizard*(MechWizardHandle handle)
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

#endregion class MechWizardHandle
