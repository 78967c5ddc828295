/*
 * Project node with a cached native interface pointer, a property sync mode enum and shorthand
 * overloads. The overloads fill in default arguments: empty strings, insertion index 0, a null
 * group argument and false for the GetGroups flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.DatabaseServices;

internal partial class PrjNodeHandle : IDisposable {
  public unsafe IMcPrjNode* PrjNode;

  private void Destroy() {
    wva();
  }

  public static unsafe implicit operator IMcPrjNode*(PrjNodeHandle handle) {
    return handle.PrjNode;
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      Destroy();
    } else {
      wva();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}

namespace Pelvira.Projects {
public partial class McPrjNode : McBasePrjNode {
  [Flags]
  public enum PropertySyncMode {
    None = 0,
    ModeMask = 255,
    Disabled = 256,
    Redirect = 1,
    RedirectOnlyGet = 2,
  };

  [NonSerialized]
  internal new unsafe global::IMcPrjNode* m_pClass;

  internal new unsafe global::IMcPrjNode* GetImpObj() {
    if (m_pClass == null) {
      using (global::PrjNodeHandle handle = new global::PrjNodeHandle((global::IUnknown*)GetIntPtr())) {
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

  public McInsertionNode FirstInsertion {
    get {
      // The value is fetched on each read; nothing is cached here.
      return GetFirstInsertion();
    }
  }

  public McInsertionNode CreateInsertion() {
    return CreateInsertion(string.Empty);
  }

  public bool SetObject(McDbObject pEnt, int iInsIndex) {
    // The object is cast to McDbEntity before forwarding, and an empty string is passed as the
    // last argument.
    return SetObject(pEnt.Cast<McDbEntity>(), iInsIndex, string.Empty);
  }

  public bool SetObject(McDbEntity pEnt) {
    return SetObject(pEnt, 0);
  }

  public bool SetObjects(ICollection<McObjectId> objects) {
    return SetObjects(objects, string.Empty);
  }

  public McObjNode FirstObjectNode {
    get {
      return GetFirstObjectNode(0);
    }
  }

  public List<McNodeGroup> GetGroups(string groupType) {
    return GetGroups(groupType, false);
  }

  public McNodeGroup GetGroup(string groupType) {
    return GetGroup(groupType, null);
  }

};
} // namespace Multicad.Projects
