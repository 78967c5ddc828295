/*
 * McHoledAreaCutter wraps a native IHoledAreaCutter as an McObject, and HoledAreaCutterHandle
 * serves only to turn the object's IUnknown pointer into that interface. GetImpObj looks the
 * pointer up on first use and caches it in m_pClass. mcs_reset clears the cache before the base
 * reset, so a later call resolves it again.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Symbols;

namespace Pelvira.Services
{
  #region class McHoledAreaCutter
  
  public partial class McHoledAreaCutter : McObject
  {
    #region Properties

    [NonSerialized]
    internal unsafe IHoledAreaCutter* m_pClass;

    #endregion Properties

    #region Methods

    internal unsafe IHoledAreaCutter* GetImpObj()
    {
      if (m_pClass == null)
      {
        // The handle is disposed in finally right after its pointer is taken, so it never outlives
        // this lookup.
        HoledAreaCutterHandle object_provider = new HoledAreaCutterHandle((IUnknown *)GetIntPtr());
        try
        {
          m_pClass = (IHoledAreaCutter *)object_provider;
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
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

    #endregion Methods
  }
  
  #endregion class McHoledAreaCutter
}

#region class HoledAreaCutterHandle

internal unsafe partial class HoledAreaCutterHandle : IDisposable
{
  public IHoledAreaCutter* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IHoledAreaCutter*(HoledAreaCutterHandle handle)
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
      // Non-disposing cleanup skips DisposeHandle but still calls ReleaseHandle, which is the same
      // step DisposeHandle performs.
      ReleaseHandle();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

#endregion class HoledAreaCutterHandle
