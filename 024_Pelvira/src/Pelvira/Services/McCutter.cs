/*
 * CutterParameters holds the managed form of a native CutterParams block, which Init fills from
 * the pointer passed to its constructor. CutterHandle wraps an ICutter pointer, converts
 * implicitly to it and calls ReleaseHandle on either disposal path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Symbols;

namespace Pelvira.Services
{
  #region CutterParameters

  public partial class CutterParameters
  {
    public bool CreateInside;
    public bool CreateOutside;
    public bool DeleteCoincident;
    public bool DeleteReverse;
    /// <summary>
    /// Declared as ValueType, so whatever number is stored here is boxed.
    /// </summary>
    public ValueType CutTolerance;
    public bool SkipDesignElement;
    public bool WatchSkipGost;
    /// <summary>
    /// Starts as an empty list, and since the field is readonly only its contents can change.
    /// </summary>
    public readonly List<int> SkipLineGost = new List<int>(new List<int>());

      internal unsafe CutterParameters(CutterParams *@params)
    {
      Init(@params);
    }
  } ;

  #endregion CutterParameters
}

#region class CutterHandle

internal unsafe partial class CutterHandle : IDisposable
{
  public ICutter* Pointer;

  private void DisposeHandle()
  {
    ReleaseHandle();
  }

  public static implicit operator ICutter*(CutterHandle handle)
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

#endregion class CutterHandle
