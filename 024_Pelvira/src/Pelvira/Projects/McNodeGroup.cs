/*
 * Node group that, like the other project nodes, caches its native interface pointer until
 * mcs_reset. It also exposes its members as a collection object that is created lazily and bound
 * to the group as its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Renlelia.Types.Generics;

internal partial class NodeGroupHandle : IDisposable {
  public unsafe IMcNodeGroup* NodeGroup;

  private void Destroy() {
    wuy();
  }

  public static unsafe implicit operator IMcNodeGroup*(NodeGroupHandle handle) {
    return handle.NodeGroup;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wuy();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McNodeGroup : McBasePrjNode {
  [NonSerialized]
  internal new unsafe global::IMcNodeGroup* m_pClass;
  protected McNodeGroup.NodeGroupIdCollection m_pCollection;

  internal new unsafe global::IMcNodeGroup* GetImpObj() {
    if (m_pClass == null) {
      using (global::NodeGroupHandle handle = new global::NodeGroupHandle((global::IUnknown*)GetIntPtr())) {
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

  public ICollection<McBasePrjNode> Items {
    get {
      // The collection is created on the first read and then reused, so every read of Items
      // returns the same object.
      if (m_pCollection == null) {
        m_pCollection = new NodeGroupIdCollection(this);
      }
      return m_pCollection;
    }
    set {
      // Items is cleared before value is enumerated, so a null value empties the group and then
      // throws NullReferenceException.
      Items.Clear();
      foreach (McBasePrjNode item in value)
        Items.Add(item);
    }
  }

  protected partial class NodeGroupIdCollection : CustomICollection<McBasePrjNode> {
    /// <summary>
    /// Back-reference to the group this collection serves.
    /// </summary>
    internal McNodeGroup m_owner;

    internal NodeGroupIdCollection(McNodeGroup obj) {
      m_owner = obj;
    }
  };
};
} // namespace Multicad.Projects
