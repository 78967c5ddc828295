using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// The managed halves of the project tree, on the engine's project of each document: a wrapper's
// native pointer is its node in the tree.

public partial class McProjectManager {
  /// <summary>
  /// The project of a document (the active one when null). Not, GetCurrent and Open give the
  /// project the document has (or null); CreateNew makes a new one; Auto gives the one it has or
  /// makes one. A project that is made has no root node: its callers make the desired one.
  /// </summary>
  public static McProject GetProject(McDocument doc, McProjectManager.GetPrjType CreateType, string desiredRoot, string path) {
    Drawing drawing = doc == null ? Database.Active : McDocument.DrawingOf(doc);
    if (drawing == null)
      return null;
    ProjectNode project = Engine.Projects.Of(drawing);
    int mode = (int)CreateType & 0xFFFF;
    bool create = (mode & (int)GetPrjType.CreateNew) != 0 || (project == null && CreateType == GetPrjType.Auto);
    if (create)
      project = Engine.Projects.Create(drawing);
    return project == null ? null : (McProject)McBasePrjNode.Of(project);
  }
}

public partial class McBasePrjNode {
  internal unsafe McBasePrjNode(IMcBasePrjNode* native) {
    m_pPtr = (IMcObject*)native;
  }

  internal unsafe ProjectNode Node {
    get { return EngineObject.FromNative(GetIntPtr()) as ProjectNode; }
  }

  /// <summary>The wrapper of a node, of the class of its kind.</summary>
  internal static unsafe McBasePrjNode Of(ProjectNode node) {
    if (node == null || node.Erased)
      return null;
    IMcBasePrjNode* native = (IMcBasePrjNode*)node.Native;
    switch (node.Kind) {
      case ProjectNodeKind.Project: return new McProject((IMcProject*)native);
      case ProjectNodeKind.Node: return new McPrjNode((IMcPrjNode*)native);
      case ProjectNodeKind.Insertion: return new McInsertionNode((IMcInsertionNode*)native);
      case ProjectNodeKind.Object: return new McObjNode((IMcObjNode*)native);
      default: return new McNodeGroup((IMcNodeGroup*)native);
    }
  }

  internal static List<T> Of<T>(IEnumerable<ProjectNode> nodes) where T : McBasePrjNode {
    List<T> result = new List<T>();
    foreach (ProjectNode node in nodes)
      result.Add((T)Of(node));
    return result;
  }

  internal static McObject CastFrom(IntPtr native) {
    unsafe {
      return Of(EngineObject.FromNative((void*)native) as ProjectNode);
    }
  }

  public McObjectId ID {
    get { return new McObjectId(Node.Id); }
  }

  public string Name {
    get { return Node.Name; }
    set { Node.Name = value; }
  }

  public McBasePrjNode Parent {
    get { return Of(Node.Parent); }
  }

  /// <summary>The nearest project node above this one.</summary>
  public McPrjNode ContextParent {
    get { return (McPrjNode)Of(Node.ContextParent); }
  }

  public McProject Project {
    get { return (McProject)Of(Node.Project); }
  }

  /// <summary>The groups (of a type; of any type when null) that hold this node.</summary>
  public List<McNodeGroup> GroupedBy(string groupType) {
    ProjectNode node = Node;
    List<ProjectNode> groups = new List<ProjectNode>();
    foreach (ProjectNode group in node.Project.Nodes.Values)
      if (!group.Erased && group.Kind == ProjectNodeKind.Group && group.Items.Contains(node) && (groupType == null || group.Type == groupType))
        groups.Add(group);
    return Of<McNodeGroup>(groups);
  }

  /// <summary>Erases the node and the nodes under it.</summary>
  public bool Erase(bool byUser) {
    ProjectNode node = Node;
    if (node == null || node.Erased || node.Kind == ProjectNodeKind.Project)
      return false;
    node.Erase();
    return true;
  }

  public bool Erase() {
    return Erase(false);
  }
}

public partial class McPrjNode {
  internal unsafe McPrjNode(IMcPrjNode* native) : base((IMcBasePrjNode*)native) {
  }

  /// <summary>A node as a project node (Cast): an insertion and an object node are project nodes too, of their project; a group is none.</summary>
  internal static new unsafe McObject CastFrom(IntPtr native) {
    ProjectNode node = EngineObject.FromNative((void*)native) as ProjectNode;
    if (node == null || node.Erased || node.Kind == ProjectNodeKind.Group)
      return null;
    return node.Kind == ProjectNodeKind.Insertion || node.Kind == ProjectNodeKind.Object ? new McPrjNode((IMcPrjNode*)node.Native) : Of(node);
  }

  /// <summary>The type of the node.</summary>
  public string NodeType {
    get { return Node.Type; }
    set { Node.Type = value; }
  }

  /// <summary>The node that this one is a link to, or null.</summary>
  public McPrjNode LinkTo {
    get { return Of(Node.LinkTo) as McPrjNode; }
    set { Node.LinkTo = value == null ? null : value.Node; }
  }

  /// <summary>Creates a child node of a type.</summary>
  public McPrjNode Create(string nodeType) {
    return (McPrjNode)Of(Node.Add(ProjectNodeKind.Node, nodeType));
  }

  /// <summary>The first child node of a type, or null.</summary>
  public McPrjNode GetChildNode(string nodeType) {
    List<ProjectNode> children = Node.ChildrenOf(ProjectNodeKind.Node, nodeType);
    return children.Count == 0 ? null : (McPrjNode)Of(children[0]);
  }

  /// <summary>The child nodes of a type.</summary>
  public List<McPrjNode> GetChildNodes(string nodeType) {
    return Of<McPrjNode>(Node.ChildrenOf(ProjectNodeKind.Node, nodeType));
  }

  public List<McPrjNode> GetChildNodes() {
    return GetChildNodes(null);
  }

  /// <summary>The insertions of the node (with those of the nodes under it when recursive).</summary>
  public List<McInsertionNode> GetInsertions(bool recursive) {
    List<McInsertionNode> insertions = Of<McInsertionNode>(Node.ChildrenOf(ProjectNodeKind.Insertion, null));
    if (recursive)
      foreach (McPrjNode child in GetChildNodes())
        insertions.AddRange(child.GetInsertions(true));
    return insertions;
  }

  public McInsertionNode GetFirstInsertion() {
    List<ProjectNode> insertions = Node.ChildrenOf(ProjectNodeKind.Insertion, null);
    return insertions.Count == 0 ? null : (McInsertionNode)Of(insertions[0]);
  }

  /// <summary>Creates an insertion of the node into a document (the active one when null).</summary>
  public McInsertionNode CreateInsertion(McDocument doc, string name) {
    ProjectNode insertion = Node.Add(ProjectNodeKind.Insertion, name);
    insertion.Document = doc == null ? Database.Active : McDocument.DrawingOf(doc);
    return (McInsertionNode)Of(insertion);
  }

  public McInsertionNode CreateInsertion(string name) {
    return CreateInsertion(null, name);
  }

  /// <summary>
  /// Makes an entity the object of an insertion (made, with the name, when the node has fewer);
  /// the entity leaves the object node it had in the project.
  /// </summary>
  public bool SetObject(McDbEntity pEnt, int iInsIndex, string name) {
    if (pEnt == null || pEnt.ID.IsNull || iInsIndex < 0)
      return false;
    return SetObjects(new List<McObjectId> { pEnt.ID }, iInsIndex, name);
  }

  /// <summary>Makes the objects those of the first insertion.</summary>
  public bool SetObjects(ICollection<McObjectId> objects, string name) {
    return SetObjects(objects, 0, name);
  }

  private bool SetObjects(ICollection<McObjectId> objects, int iInsIndex, string name) {
    ProjectNode node = Node;
    List<ProjectNode> insertions = node.ChildrenOf(ProjectNodeKind.Insertion, null);
    while (insertions.Count <= iInsIndex) {
      CreateInsertion(name);
      insertions = node.ChildrenOf(ProjectNodeKind.Insertion, null);
    }
    ProjectNode insertion = insertions[iInsIndex];
    foreach (ProjectNode old in insertion.ChildrenOf(ProjectNodeKind.Object, null))
      old.Erase();
    foreach (McObjectId id in objects) {
      ProjectNode had = node.FindObjectNode(id.m_id);
      if (had != null)
        had.Erase();
      insertion.Add(ProjectNodeKind.Object, string.Empty).ObjectId = id.m_id;
    }
    return true;
  }

  /// <summary>The first object node of an insertion, or null.</summary>
  public McObjNode GetFirstObjectNode(int iInsIndex = 0) {
    List<McInsertionNode> insertions = GetInsertions(false);
    if (iInsIndex < 0 || iInsIndex >= insertions.Count)
      return null;
    List<McObjNode> objects = insertions[iInsIndex].GetObjects();
    return objects.Count == 0 ? null : objects[0];
  }

  /// <summary>Creates a group of a type under the node.</summary>
  public McNodeGroup CreateGroup(string groupType) {
    return (McNodeGroup)Of(Node.Add(ProjectNodeKind.Group, groupType));
  }

  /// <summary>The groups of a type (any type when null) under the node (and under its child nodes when recursive).</summary>
  public List<McNodeGroup> GetGroups(string groupType, bool recursive) {
    List<McNodeGroup> groups = Of<McNodeGroup>(Node.ChildrenOf(ProjectNodeKind.Group, groupType));
    if (recursive)
      foreach (McPrjNode child in GetChildNodes())
        groups.AddRange(child.GetGroups(groupType, true));
    return groups;
  }

  /// <summary>The group of a type (and name, unless it is null) under the node, or null.</summary>
  public McNodeGroup GetGroup(string groupType, string name) {
    foreach (McNodeGroup group in GetGroups(groupType))
      if (name == null || group.Name == name)
        return group;
    return null;
  }
}

public partial class McProject {
  internal unsafe McProject(IMcProject* native) : base((IMcPrjNode*)native) {
  }

  /// <summary>The root node of a type (made when asked and missing), or null.</summary>
  public McPrjNode GetRootNode(string rootType, bool create) {
    McPrjNode root = GetChildNode(rootType);
    return root == null && create ? Create(rootType) : root;
  }

  /// <summary>The node of the project with an id, or null.</summary>
  public McBasePrjNode GetNode(Guid id) {
    return Of(Node.Find(id));
  }

  /// <summary>Opens a document transaction of the project: the changes made until it is disposed are one step.</summary>
  public McDocTransaction CreateDocTransaction() {
    ProjectNode project = Node;
    project.OpenTransactions++;
    project.TriggerObject = Guid.Empty;
    return new McDocTransaction(project);
  }
}

public partial class McDocTransaction {
  private ProjectNode m_project;

  internal unsafe McDocTransaction(ProjectNode project) {
    m_project = project;
    m_pPtr = (IMcObject*)project.Native;
  }

  /// <summary>The object whose change the transaction records.</summary>
  public void SetTriggerObject(McObjectId id) {
    if (m_project == null)
      return;
    m_project.TriggerObject = id.m_id;
    miObjectHasBeenSet = 1;
  }

  /// <summary>Closes the transaction.</summary>
  private void ReleaseNative() {
    if (m_project != null && m_project.OpenTransactions > 0)
      m_project.OpenTransactions--;
    m_project = null;
  }
}

public partial class McInsertionNode {
  internal unsafe McInsertionNode(IMcInsertionNode* native) : base((IMcBasePrjNode*)native) {
  }

  /// <summary>The object nodes of the insertion.</summary>
  public List<McObjNode> GetObjects() {
    return Of<McObjNode>(Node.ChildrenOf(ProjectNodeKind.Object, null));
  }

  /// <summary>The ids of the drawing's objects of the insertion.</summary>
  public List<McObjectId> GetObjectIDs() {
    return Node.ChildrenOf(ProjectNodeKind.Object, null).ConvertAll(n => new McObjectId(n.ObjectId));
  }

  /// <summary>The document of the insertion.</summary>
  public McDocument Document {
    get { return McDocument.Of(Node.Document); }
  }
}

public partial class McObjNode {
  internal unsafe McObjNode(IMcObjNode* native) : base((IMcBasePrjNode*)native) {
  }

  /// <summary>The drawing's entity of the node, or null when it is not in an open document.</summary>
  public McDbEntity GetObject(bool forWrite = false) {
    McEntity entity = McObjectManager.GetObject(new McObjectId(Node.ObjectId)) as McEntity;
    return entity == null ? null : entity.DbEntity;
  }
}

public partial class McNodeGroup {
  internal unsafe McNodeGroup(IMcNodeGroup* native) : base((IMcBasePrjNode*)native) {
  }

  protected partial class NodeGroupIdCollection {
    protected override List<McBasePrjNode> getValues() {
      return Of<McBasePrjNode>(m_owner.Node.Items.FindAll(n => !n.Erased));
    }

    public override void Add(McBasePrjNode item) {
      if (item != null && !m_owner.Node.Items.Contains(item.Node))
        m_owner.Node.Items.Add(item.Node);
    }

    public override void Clear() {
      m_owner.Node.Items.Clear();
    }

    public override bool Remove(McBasePrjNode item) {
      return item != null && m_owner.Node.Items.Remove(item.Node);
    }

    public override bool IsReadOnly {
      get { return false; }
    }
  }
}

public partial class McProjectCtrl {
  private unsafe void wvg() {
    m_pCtrl = null;
  }
}
} // namespace Pelvira.Projects

namespace Pelvira.DatabaseServices {
public partial class McDbEntity {
  /// <summary>The object node of the entity in its document's project, or null.</summary>
  public Pelvira.Projects.McObjNode ProjectNode {
    get {
      Drawing drawing = McDocument.DrawingOf(Document);
      ProjectNode project = Engine.Projects.Of(drawing);
      ProjectNode node = project == null || ID.IsNull ? null : project.FindObjectNode(ID.m_id);
      return Pelvira.Projects.McBasePrjNode.Of(node) as Pelvira.Projects.McObjNode;
    }
  }
}
}
