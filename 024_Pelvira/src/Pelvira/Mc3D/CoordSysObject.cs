/*
 * Gives a coordinate-system history item lazy access to its native IMc3dCoordSysObject interface.
 * GetImpObj builds the typed pointer once from GetIntPtr through a short-lived
 * CoordSysObjectHandle and caches it in m_pClass. mcs_reset clears that cache and then lets
 * HistoryItem clear its own.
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
  /// Base class for all regular coordinate systems
  /// </summary>
  public partial class CoordSysObject : HistoryItem, IMc3dConstraintApplicable
  {
    /// <summary>
    /// Hides HistoryItem.m_pClass, so each class level keeps its own typed pointer, filled by its
    /// own GetImpObj.
    /// </summary>
    [NonSerialized]
    internal unsafe IMc3dCoordSysObject* m_pClass;

    internal unsafe IMc3dCoordSysObject* GetImpObj()
    {
      CoordSysObjectHandle handle;
      CoordSysObjectHandle handleToDispose = null;
      if (m_pClass == null)
      {
        handle = new CoordSysObjectHandle((IUnknown*)GetIntPtr());
        bool copied = false;
        try
        {
          handleToDispose = handle;
          m_pClass = (IMc3dCoordSysObject*)handle;
          copied = true;
        }
        finally
        {
          // Reached only when the conversion threw, so the handle is disposed before the exception
          // leaves.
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
