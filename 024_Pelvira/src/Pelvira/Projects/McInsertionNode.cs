/*
 * Insertion-node counterpart of the base project node. Its own handle type and a hiding m_pClass
 * field cache the insertion-node interface pointer, which is queried from GetIntPtr on first use.
 */
using System;
using System.ComponentModel;

internal partial class InsertionNodeHandle : IDisposable {
  public unsafe IMcInsertionNode* InsertionNode;

  private void Destroy() {
    wuw();
  }

  public static unsafe implicit operator IMcInsertionNode*(InsertionNodeHandle handle) {
    return handle.InsertionNode;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wuw();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McInsertionNode : McBasePrjNode {
  [NonSerialized]
  internal new unsafe global::IMcInsertionNode* m_pClass;

  internal new unsafe global::IMcInsertionNode* GetImpObj() {
    if (m_pClass == null) {
      using (global::InsertionNodeHandle handle = new global::InsertionNodeHandle((global::IUnknown*)GetIntPtr())) {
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
};
} // namespace Multicad.Projects
