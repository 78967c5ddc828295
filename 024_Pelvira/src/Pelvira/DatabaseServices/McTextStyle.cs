/*
 * Text style wrapper that caches its native interface pointer on first use in the same way and
 * clears it on reset.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{
  public class McTextStyle : McObject
  {
    [NonSerialized]
    internal unsafe IMcTextStyle* m_pClass;
    internal unsafe IMcTextStyle* GetImpObj()
    {
      if (m_pClass == null)
      {
        // The handle is disposed when the block ends, but the pointer cast from it stays cached in
        // m_pClass.
        using (McTextStyleHandle handle = new McTextStyleHandle((IUnknown*)base.GetIntPtr()))
        {
          m_pClass = (IMcTextStyle*)handle;
        }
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
