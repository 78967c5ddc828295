/*
 * Managed wrapper over a native object container: GetImpObj derives the interface pointer from the
 * base object on first use and caches it, SetElementInfo passes an element to it, and mcs_reset
 * drops the cache so the next call derives it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.DataServices
{
  [McImplementation("9A092BB7-18B0-4ec7-901B-C75B086268BD", "Standart McDBObjectContainer", "Standart McDBObjectContainer")]
  public partial class McDataBaseObjectManagerBase : McObject
  {
    [NonSerialized]
    internal unsafe IDBObjectContainer* m_pClass;
    internal unsafe void ConvertDocs(NativeRecord24* docs, ICollection<Document> documents)
    {
      // Each document's native pointer goes to the native call in collection order; an empty
      // collection makes no call.
      foreach (Document doc in documents)
        Module1.vas(docs, doc.GetImpObj());
    }
    internal unsafe IDBObjectContainer* GetImpObj()
    {
      if (m_pClass == null)
      {
        using (DbObjectContainerHandle handle = new DbObjectContainerHandle((IUnknown*)base.GetIntPtr()))
        {
          m_pClass = (IDBObjectContainer*)handle;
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
    public virtual hresult CreateTemplate(Element element, IWin32Window parentForm)
    {
      // The base version returns the COM failure code E_FAIL; the method is virtual so a subclass
      // can replace it.
      return unchecked((hresult)0x80004005);
    }
    public unsafe void SetElementInfo(Element element)
    {
      Module1.vau(GetImpObj(), element.m_pElement);
    }
  }
}
