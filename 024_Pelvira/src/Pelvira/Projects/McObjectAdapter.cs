/*
 * Base adapter whose virtual callbacks do nothing by default: the bool callbacks report false,
 * GetContextMenu returns null and the rest return at once, so a subclass overrides only what it
 * needs. It also caches its native adapter pointer, which is obtained through ObjectAdapterHandle
 * from GetIntPtr on the first GetImpObj and cleared by mcs_reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.DatabaseServices;

namespace Pelvira.Projects {
public class McObjectAdapter : McObject {
  [NonSerialized]
  internal unsafe global::IMcObjectAdapter* m_pClass;

  internal unsafe global::IMcObjectAdapter* GetImpObj() {
    if (m_pClass == null) {
      using (global::ObjectAdapterHandle handle = new global::ObjectAdapterHandle((global::IUnknown*)GetIntPtr())) {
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

  public virtual void Init(McDbObject entity, McObjNode node) {
  }

  public virtual bool UpdateObject(McObjNode node, McDbObject @object) {
    return false;
  }

  public virtual bool UpdateNode(McObjNode node, McDbObject @object, bool firstObject) {
    return false;
  }

  public virtual void Replace(McPrjNode node, McInsertionNode oldInsertion) {
  }

  /// <summary>
  /// The two Place overloads are separate virtual methods, so overriding one leaves the other
  /// returning false.
  /// </summary>
  public virtual bool Place(McPrjNode pNode, McInsertionNode pSource) {
    return false;
  }

  public virtual bool Place(McPrjNode node) {
    return false;
  }

  public virtual void Rebind(McDocument doc, McProject target, McProject source, McPrjNode node) {
  }

  public virtual void ObjectTransfered(McEntity newObject, McObjNode oldNode) {
  }

  public virtual void Erase(McBasePrjNode node, bool byUser, bool before) {
  }

  public virtual void Unerase(McBasePrjNode node) {
  }

  /// <summary>
  /// Callers receive null, not an empty collection, unless this method is overridden.
  /// </summary>
  public virtual ICollection<ContextMenuItem> GetContextMenu() {
    return null;
  }

  public virtual void OnNewProject(McProject pProject) {
  }

};
} // namespace Multicad.Projects
