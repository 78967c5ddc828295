/*
 * McScriptObject wraps a native IMcScriptObject on top of McPropertySource. It resolves the
 * interface pointer lazily through a short-lived ScriptObjectHandle and caches it until mcs_reset.
 * ScriptObjectHandle converts implicitly to that pointer and routes both disposal paths to
 * ReleaseHandle.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;

namespace Pelvira.Objects
{
  #region class McScriptObject

  public class McScriptObject : McPropertySource
  {
    #region Properties

    [NonSerialized]
    internal unsafe IMcScriptObject* m_pClass;

    #endregion Properties

    #region Methods

    internal unsafe McScriptObject(IMcScriptObject* p)
      : base((IMcPropertySource*) p)
    {
    }

    internal unsafe IMcScriptObject* GetImpObj()
    {
      if (m_pClass == null)
      {
        // The handle lives only for the conversion, and finally disposes it whether or not the
        // cast succeeds. Later calls return the cached pointer.
        ScriptObjectHandle object_provider = new ScriptObjectHandle((IUnknown *)GetIntPtr());
        try
        {
          m_pClass = (IMcScriptObject *)object_provider;
        }
        finally
        {
          object_provider.Dispose();
        }
      }
      return m_pClass;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset(bool bCallFromDispose)
    {
      // Drops the cached pointer before the base reset, so a later GetImpObj looks it up anew.
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    #endregion Methods
  }

  #endregion class McScriptObject
}

#region class ScriptObjectHandle

internal unsafe partial class ScriptObjectHandle : IDisposable
{
  public IMcScriptObject* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IMcScriptObject*(ScriptObjectHandle handle)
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

#endregion class ScriptObjectHandle
