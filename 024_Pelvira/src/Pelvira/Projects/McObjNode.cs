/*
 * Object node with its own cached native interface pointer, which mcs_reset clears, and an enum of
 * property synchronisation kinds.
 */
using System;
using System.ComponentModel;

internal partial class ObjNodeHandle : IDisposable {
  public unsafe IMcObjNode* ObjNode;

  private void Destroy() {
    wuu();
  }

  public static unsafe implicit operator IMcObjNode*(ObjNodeHandle handle) {
    return handle.ObjNode;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wuu();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McObjNode : McBasePrjNode {
  /// <summary>
  /// These are plain values with no Flags attribute. Sync is 0, so an unset field reads as Sync.
  /// </summary>
  public enum PropertySyncType {
    GetCustom = 10,
    Get = 2,
    SyncNode = 1,
    Sync = 0,
  };

  [NonSerialized]
  internal new unsafe global::IMcObjNode* m_pClass;

  internal new unsafe global::IMcObjNode* GetImpObj() {
    if (m_pClass == null) {
      using (global::ObjNodeHandle handle = new global::ObjNodeHandle((global::IUnknown*)GetIntPtr())) {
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
