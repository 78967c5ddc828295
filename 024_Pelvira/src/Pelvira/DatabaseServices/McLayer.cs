/*
 * Layer wrapper that caches its native layer interface pointer on first use, takes it from the
 * base object's pointer through a short-lived handle, and clears it on reset.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System.ComponentModel;

namespace Pelvira.DatabaseServices
{
  public partial class McLayer : McObject
  {
    [NonSerialized]
    internal unsafe IMcLayer* m_pClass;
    internal unsafe IMcLayer* GetImpObj()
    {
      if (m_pClass == null)
      {
        using (McLayerHandle handle = new McLayerHandle((IUnknown*)base.GetIntPtr()))
        {
          m_pClass = (IMcLayer*)handle;
        }
      }
      return m_pClass;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
    {
      // Cleared before the base reset so that a later GetImpObj derives the pointer anew.
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }
  }
}
