using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// What the architecture asks of the project tree: an entity bound to several project nodes (its
// main one and named ones, such as its style's), the links between nodes, and object properties
// synchronized with those of a project node above them.

public partial class McPrjNode {
  /// <summary>
  /// Makes an entity the object of an insertion of the node. A named node id (null or empty for
  /// the entity's main node) binds it as that named node of the entity, which keeps its other
  /// nodes.
  /// </summary>
  public bool SetObject(McDbEntity pEnt, int iInsIndex, string insertionName, string namedNodeId) {
    if (string.IsNullOrEmpty(namedNodeId))
      return SetObject(pEnt, iInsIndex, insertionName);
    if (pEnt == null || pEnt.ID.IsNull || iInsIndex < 0)
      return false;
    List<ProjectNode> insertions = Node.ChildrenOf(ProjectNodeKind.Insertion, null);
    while (insertions.Count <= iInsIndex) {
      ((McInsertionNode)Of(Node.Add(ProjectNodeKind.Insertion, insertionName))).NamedNodeId = namedNodeId;
      insertions = Node.ChildrenOf(ProjectNodeKind.Insertion, null);
    }
    pEnt.SetNamedProjectNode(namedNodeId, null);
    ProjectNode objNode = insertions[iInsIndex].Add(ProjectNodeKind.Object, string.Empty);
    objNode.ObjectId = pEnt.ID.m_id;
    return true;
  }

  /// <summary>Whether the node (or, when deep, a node under it) has an object on a drawing.</summary>
  public bool HasInsertions(bool bDeep) {
    foreach (McInsertionNode insertion in GetInsertions(bDeep))
      if (insertion.GetObjects().Count > 0)
        return true;
    return false;
  }

  /// <summary>The nodes of the project that link to this one.</summary>
  public List<McPrjNode> GetLinks() {
    ProjectNode node = Node;
    return Of<McPrjNode>(node.Project.Nodes.Values.Where(n => !n.Erased && n.LinkTo == node));
  }
}

public partial class McInsertionNode {
  private const int SystemGroup = (int)McProperties.PropertyType.System;

  /// <summary>The name under which the objects of the insertion belong to the node (empty: their main node).</summary>
  public string NamedNodeId {
    get {
      object id;
      return Node.Properties(SystemGroup).TryGetValue("NamedNodeId", out id) ? (string)id : string.Empty;
    }
    set { Node.Properties(SystemGroup)["NamedNodeId"] = value ?? string.Empty; }
  }

  /// <summary>The id of the document of the insertion.</summary>
  public Guid DocumentNode {
    get { return Node.Document == null ? Guid.Empty : Node.Document.Id; }
  }
}

public partial class McObjNode {
  private const int SystemGroup = (int)McProperties.PropertyType.System;

  /// <summary>
  /// How a property of the object node follows another: GetCustom takes the value of a property
  /// of a project node above it, named "property@node type".
  /// </summary>
  public void SetPropertyMode(string name, PropertySyncType mode, string remoteName = "") {
    Node.Properties(SystemGroup)["SyncMode:" + name] = mode;
    Node.Properties(SystemGroup)["SyncRemote:" + name] = remoteName ?? string.Empty;
  }

  public PropertySyncType GetPropertyMode(string name, ref string remoteName) {
    object mode, remote;
    Dictionary<string, object> system = Node.Properties(SystemGroup);
    remoteName = system.TryGetValue("SyncRemote:" + name, out remote) ? (string)remote : string.Empty;
    return system.TryGetValue("SyncMode:" + name, out mode) ? (PropertySyncType)mode : PropertySyncType.Sync;
  }

  /// <summary>Takes into the object's properties the values of the project nodes' properties they follow.</summary>
  public void UpdateLinkedProperties() {
    foreach (KeyValuePair<string, object> entry in Node.Properties(SystemGroup).ToList()) {
      if (!entry.Key.StartsWith("SyncMode:") || (PropertySyncType)entry.Value != PropertySyncType.GetCustom)
        continue;
      string name = entry.Key.Substring("SyncMode:".Length);
      string remote = string.Empty;
      GetPropertyMode(name, ref remote);
      string[] parts = remote.Split('@');
      if (parts.Length != 2)
        continue;
      for (McPrjNode node = ContextParent; node != null; node = node.Parent) {
        if (node.NodeType == parts[1]) {
          ObjectProperties[name] = node.ObjectProperties[parts[0]];
          break;
        }
      }
    }
  }

  /// <summary>Updates the drawing's entity of the node from the project (the engine does it at once).</summary>
  public void ScheduleUpdateObject() {
    UpdateObject(GetObject(false), true);
  }
}
} // namespace Pelvira.Projects

namespace Pelvira.DatabaseServices {
public partial class McDbEntity {
  /// <summary>The object node under which the entity belongs to a project node by a name, or null.</summary>
  public Pelvira.Projects.McObjNode GetNamedProjectNode(string name) {
    if (string.IsNullOrEmpty(name))
      return ProjectNode;
    return ObjectNodes().Find(objNode => objNode.Parent.NamedNodeId == name);
  }

  /// <summary>The object nodes of the entity in its document's project: its main one and those under which it belongs by a name.</summary>
  private List<Pelvira.Projects.McObjNode> ObjectNodes() {
    ProjectNode project = Engine.Projects.Of(McDocument.DrawingOf(Document));
    if (project == null || ID.IsNull)
      return new List<Pelvira.Projects.McObjNode>();
    return project.Nodes.Values.Where(node => !node.Erased && node.Kind == ProjectNodeKind.Object && node.ObjectId == ID.m_id)
      .Select(node => (Pelvira.Projects.McObjNode)Pelvira.Projects.McBasePrjNode.Of(node)).ToList();
  }

  /// <summary>Puts the entity under a named object node (null takes it from the one it has).</summary>
  public void SetNamedProjectNode(string name, Pelvira.Projects.McObjNode objNode) {
    Pelvira.Projects.McObjNode had = GetNamedProjectNode(name);
    if (had != null && !string.IsNullOrEmpty(name))
      had.Erase();
    if (objNode != null)
      objNode.Node.ObjectId = ID.m_id;
  }

  /// <summary>Brings the entity and its project nodes together: its nodes take the entity (its main
  /// node first, then those it belongs to by a name), or the entity is updated from its main node.
  /// Without a main project node nothing happens (false).</summary>
  public bool UpdateProjectData(ProjectDataUpdateDirection direction = ProjectDataUpdateDirection.FromObjectToNode) {
    Pelvira.Projects.McObjNode node = ProjectNode;
    if (node == null)
      return false;
    if (direction != ProjectDataUpdateDirection.FromObjectToNode)
      return node.UpdateObject(this);
    bool updated = node.UpdateNode(this, true);
    foreach (Pelvira.Projects.McObjNode named in ObjectNodes())
      if (named.Node != node.Node)
        named.UpdateNode(this, true);
    return updated;
  }
}

public partial class McDbObject {
  /// <summary>The main object node of the object in its document's project, or null.</summary>
  public Pelvira.Projects.McObjNode ProjectNode {
    get {
      McDbEntity entity = this as McDbEntity;
      return entity == null ? null : entity.ProjectNode;
    }
  }
}
}
