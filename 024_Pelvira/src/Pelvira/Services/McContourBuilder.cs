/*
 * McContourBuilder wraps a native IMcContourBuilder and republishes its first-point notifications
 * as two .NET events. The internal On1stPtSelecting and On1stPtSelected methods convert the point
 * to a McGePoint3d pointer, build the event arguments and raise the matching event with this
 * builder as sender. The parameterless BuildContour and BuildContours pass on the method returned
 * by GetLastMethod. The native pointer is resolved lazily through ContourBuilderHandle and cached
 * until mcs_reset clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Runtime.InteropServices.ComTypes;


namespace Pelvira.Services
{
  #region class McContourBuilder

  public partial class McContourBuilder : McObject
  {
    #region Properties

    [NonSerialized]
    internal unsafe IMcContourBuilder* m_pClass;

    public  event EventHandler<FirstContourPointSelectingEventArgs> FirstPointSelecting;
    protected void raise_FirstPointSelecting(object sender, FirstContourPointSelectingEventArgs E)
    {
      // Copying the delegate first means a handler removed on another thread between the null
      // check and the call cannot cause a NullReferenceException.
      var temp = FirstPointSelecting;
      if (temp != null) temp(sender, E);
    }

    public event EventHandler<FirstContourPointSelectedEventArgs> FirstPointSelected;
    protected void raise_FirstPointSelected(object sender, FirstContourPointSelectedEventArgs E)
    {
      var temp = FirstPointSelected;
      if (temp != null) temp(sender, E);
    }

    #endregion Properties

    #region Methods

    internal unsafe IMcContourBuilder* GetImpObj()
    {
      if (m_pClass == null)
      {
        ContourBuilderHandle object_provider = new ContourBuilderHandle((IUnknown *)GetIntPtr());
        try
        {
          m_pClass = (IMcContourBuilder *)object_provider;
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

    public virtual LocationLoops BuildContour()
    {
      // With no method given, the overload receives the one returned by GetLastMethod.
      return BuildContour(GetLastMethod());
    }

    public virtual List<LocationLoops> BuildContours()
    {
      return BuildContours(GetLastMethod());
    }

    internal unsafe void On1stPtSelecting(Point3d pt)
    {
      // Point3d is cast to a native point pointer for the event arguments. The event is skipped
      // silently when nobody subscribes.
      raise_FirstPointSelecting(this, new FirstContourPointSelectingEventArgs((McGePoint3d *)pt));
    }

    internal unsafe void On1stPtSelected(Point3d pt)
    {
      raise_FirstPointSelected(this, new FirstContourPointSelectedEventArgs((McGePoint3d *)pt));
    }

    #endregion Methods
  }

  #endregion class McContourBuilder
}

#region class ContourBuilderHandle

internal unsafe partial class ContourBuilderHandle : IDisposable
{
  public IMcContourBuilder* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator IMcContourBuilder*(ContourBuilderHandle handle)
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

#endregion class ContourBuilderHandle
