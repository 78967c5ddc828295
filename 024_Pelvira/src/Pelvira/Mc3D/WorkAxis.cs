/*
 * Gives a work axis lazy access to its native IMc3dWorkAxis interface. GetImpObj builds the typed
 * pointer once from GetIntPtr through a short-lived WorkAxisHandle and caches it in m_pClass.
 * mcs_reset clears that cache first, then CoordSysObject and HistoryItem clear theirs through the
 * base chain.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.ComponentModel;
using System.Windows;

using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
  /// <summary>
  /// Axis coordinate system
  /// </summary>
  public class WorkAxis : CoordSysObject
  {
    /// <summary>
    /// Hides CoordSysObject.m_pClass, so this level has its own cache and its own null check.
    /// </summary>
    [NonSerialized]
    internal unsafe IMc3dWorkAxis* m_pClass;

    internal unsafe IMc3dWorkAxis* GetImpObj()
    {
      WorkAxisHandle handle;
      WorkAxisHandle handleToDispose = null;
      if (m_pClass == null)
      {
        handle = new WorkAxisHandle((IUnknown*)GetIntPtr());
        bool copied = false;
        try
        {
          handleToDispose = handle;
          m_pClass = (IMc3dWorkAxis*)handle;
          copied = true;
        }
        finally
        {
          if (!copied)
          {
            ((IDisposable)handleToDispose).Dispose();
          }
        }
        ((IDisposable)handle).Dispose();
      }
      return m_pClass;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
    {
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }
  }
}
