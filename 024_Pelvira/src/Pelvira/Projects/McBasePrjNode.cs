/*
 * Wraps a native project-node interface. BasePrjNodeHandle carries the pointer and its release
 * call, and McBasePrjNode caches the pointer that the handle yields from GetIntPtr. mcs_reset
 * clears that cache before the base reset, so the next GetImpObj queries again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.Runtime;

internal partial class BasePrjNodeHandle : IDisposable {
  public unsafe IMcBasePrjNode* BasePrjNode;

  private void Destroy() {
    wus();
  }

  public static unsafe implicit operator IMcBasePrjNode*(BasePrjNodeHandle handle) {
    return handle.BasePrjNode;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wus();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McBasePrjNode : McPropertySource {
  [NonSerialized]
  internal unsafe global::IMcBasePrjNode* m_pClass;

  internal unsafe global::IMcBasePrjNode* GetImpObj() {
    // A handle is built only on the first call, or on the first call after mcs_reset; later calls
    // return the cached pointer.
    if (m_pClass == null) {
      using (global::BasePrjNodeHandle handle = new global::BasePrjNodeHandle((global::IUnknown*)GetIntPtr())) {
        m_pClass = handle;
      }
    }
    return m_pClass;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public override unsafe void mcs_reset(bool bCallFromDispose) {
    m_pClass = null;
    base.mcs_reset(bCallFromDispose);
  }

  public List<McNodeGroup> GroupedBy() {
    return GroupedBy(null);
  }

};
} // namespace Multicad.Projects
