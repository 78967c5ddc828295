/*
 * Project node subclass whose ProjectHandle carries the native project pointer and its release
 * call. McProject caches that pointer from GetIntPtr on the first GetImpObj.
 */
using System;
using System.ComponentModel;

internal partial class ProjectHandle : IDisposable {
  public unsafe IMcProject* Project;

  private void Destroy() {
    wvc();
  }

  public static unsafe implicit operator IMcProject*(ProjectHandle handle) {
    return handle.Project;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wvc();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McProject : McPrjNode {
  [NonSerialized]
  internal new unsafe global::IMcProject* m_pClass;

  internal new unsafe global::IMcProject* GetImpObj() {
    if (m_pClass == null) {
      using (global::ProjectHandle handle = new global::ProjectHandle((global::IUnknown*)GetIntPtr())) {
        m_pClass = handle;
      }
    }
    return m_pClass;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public override unsafe void mcs_reset(bool bCallFromDispose) {
    // This clears only this level's pointer. base.mcs_reset continues the chain, so the McPrjNode
    // and McBasePrjNode caches are dropped as well.
    m_pClass = null;
    base.mcs_reset(bCallFromDispose);
  }
};
} // namespace Multicad.Projects
