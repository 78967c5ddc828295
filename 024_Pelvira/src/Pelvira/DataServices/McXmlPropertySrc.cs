/*
 * Exposes a native XML property source interface pointer, fetching it on first use from the base
 * object's pointer and caching it until mcs_reset clears the cache.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Threading;
using McUnits;

namespace Pelvira.DataServices
{
  public partial class McXmlPropertySrc : McPropertySource
  {
    [NonSerialized]
    internal unsafe IMcMgdXmlPropertySrc* m_pClass;
    internal unsafe McXmlPropertySrc(IMcMgdXmlPropertySrc* p) 
      : base((IMcPropertySource*)p) 
    {
    }
    internal unsafe IMcMgdXmlPropertySrc* GetImpObj()
    {      
      // The pointer is fetched only while the cache is empty, so later calls reuse it.
      if (m_pClass == null)
      {
        using (global::xy unknownPtr = new global::xy((IUnknown*)GetIntPtr()))
        {
          m_pClass = (IMcMgdXmlPropertySrc*)unknownPtr;
        }
      }
      return m_pClass;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
    {
      // Clearing the cache makes the next GetImpObj call fetch the pointer again.
      m_pClass = null;
      base.mcs_reset(bCallFromDispose);
    }

  }

}
