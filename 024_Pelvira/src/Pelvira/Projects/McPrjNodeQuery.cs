using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// Making and moving nodes of a project tree, and the object nodes' ties to the drawing.

public partial class McPrjNode {
  /// <summary>The group of a type under the node, made when there is none.</summary>
  public McNodeGroup GetOrCreateGroup(string groupType) {
    return GetGroup(groupType, null) ?? CreateGroup(groupType);
  }

  /// <summary>
  /// Puts a node under this one: a copy of it and of the nodes under it (the node stays where it
  /// is), or the node itself; the id of the node put here.
  /// </summary>
  public Guid AddChild(McPrjNode node, bool copy) {
    ProjectNode source = node.Node;
    if (!copy) {
      source.Parent.Children.Remove(source);
      source.Parent = Node;
      Node.Children.Add(source);
      return source.Id;
    }
    return CopyUnder(source, Node).Id;
  }

  private static ProjectNode CopyUnder(ProjectNode source, ProjectNode parent) {
    ProjectNode copy = parent.Add(source.Kind, source.Type);
    copy.Name = source.Name;
    copy.Document = source.Document;
    copy.ObjectId = source.ObjectId;
    copy.LinkTo = source.LinkTo;
    foreach (McProperties.PropertyType group in Enum.GetValues(typeof(McProperties.PropertyType)))
      foreach (KeyValuePair<string, object> property in source.Properties((int)group))
        copy.Properties((int)group)[property.Key] = property.Value;
    foreach (ProjectNode child in source.Children.FindAll(c => !c.Erased))
      CopyUnder(child, copy);
    return copy;
  }
}

public partial class McObjNode {
  /// <summary>The id of the drawing's object of the node (the documents are all open in the engine).</summary>
  public McObjectId GetObjectId(bool openDocs = false) {
    return new McObjectId(Node.ObjectId);
  }

  /// <summary>The class (type id) of the drawing's object of the node; empty when it is not in a document.</summary>
  public Guid ObjectCLSID {
    get {
      McEntity entity = GetObjectId(true).GetObject() as McEntity;
      return entity == null ? Guid.Empty : entity.ClassID;
    }
  }

  /// <summary>The index the node was given among the objects of its project node, else the place of its insertion among the insertions of that node.</summary>
  public int InsIndex {
    get {
      if (Node.InsIndex >= 0)
        return Node.InsIndex;
      ProjectNode insertion = Node.Parent;
      return insertion == null || insertion.Parent == null ? -1 : insertion.Parent.ChildrenOf(ProjectNodeKind.Insertion, null).IndexOf(insertion);
    }
  }

  /// <summary>Ties the node to an entity of the drawing; the project's adapter brings the entity's values to the node.</summary>
  public bool UpdateNode(McDbEntity entity, bool force = false) {
    if (entity == null || entity.ID.IsNull)
      return false;
    Node.ObjectId = entity.ID.m_id;
    McObjectAdapter adapter = Adapter;
    return adapter == null || adapter.UpdateNode(this, entity, Node.Parent.ChildrenOf(ProjectNodeKind.Object, null).IndexOf(Node) == 0);
  }

  /// <summary>Updates the drawing's entity of the node from the project.</summary>
  public bool UpdateObject(McDbEntity entity, bool force = true) {
    McObjectAdapter adapter = Adapter;
    if (entity != null && adapter != null)
      adapter.UpdateObject(this, entity);
    return entity != null && entity.Update();
  }

  /// <summary>The adapter of the node's project: made from the class id that the nearest node above it keeps (McPrjNode.SetAdapterCLSID), or null.</summary>
  private McObjectAdapter Adapter {
    get {
      object classId = null;
      for (ProjectNode node = Node; node != null && classId == null; node = node.Parent)
        node.Properties((int)McProperties.PropertyType.System).TryGetValue("AdapterCLSID", out classId);
      return classId is Guid ? McObjectManager.Create((Guid)classId) as McObjectAdapter : null;
    }
  }
}
}
