using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// The project nodes that plug-ins look up by query, create on demand and tie to objects.
public partial class McPrjNode {
  private static readonly Regex Condition = new Regex("\\[\\s*([^=\\]]+?)\\s*=\\s*(\"([^\"]*)\"|([^\\]]*?))\\s*\\]");

  /// <summary>
  /// The child nodes (and their descendants when recursive) that a query selects: conditions
  /// such as [node-type="Network"] (the node's type) or [Name="a"] and [NetNetId=5] (a custom
  /// property's value), all of which must hold, joined by "and".
  /// </summary>
  public List<McPrjNode> SelectNodes(string query, bool recursive) {
    List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
    foreach (Match m in Condition.Matches(query ?? ""))
      conditions.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value));
    List<McPrjNode> found = new List<McPrjNode>();
    foreach (McPrjNode child in GetChildNodes()) {
      if (conditions.TrueForAll(c => Holds(child.Node, c.Key, c.Value)))
        found.Add(child);
      if (recursive)
        found.AddRange(child.SelectNodes(query, true));
    }
    return found;
  }

  private static bool Holds(ProjectNode node, string name, string value) {
    if (name == "node-type")
      return node.Type == value;
    object property;
    return node.Properties((int)McProperties.PropertyType.Custom).TryGetValue(name, out property)
      && Convert.ToString(property, CultureInfo.InvariantCulture) == value;
  }

  /// <summary>The first node that a query selects, or null.</summary>
  public McPrjNode SelectSingleNode(string query, bool recursive) {
    List<McPrjNode> found = SelectNodes(query, recursive);
    return found.Count == 0 ? null : found[0];
  }

  /// <summary>The first child node of a type, made when there is none.</summary>
  public McPrjNode GetOrCreateChild(string nodeType) {
    return GetChildNode(nodeType) ?? Create(nodeType);
  }

  /// <summary>The class id of the object adapter (McObjectAdapter) that keeps the node's objects and nodes in step.</summary>
  public void SetAdapterCLSID(Guid adapterClassId) {
    Node.Properties((int)McProperties.PropertyType.System)["AdapterCLSID"] = adapterClassId;
  }
}

public partial class McInsertionNode {
  /// <summary>Makes an entity the one object of the insertion; it leaves the object node it had in the project.</summary>
  public bool SetObject(McDbEntity entity) {
    if (entity == null || entity.ID.IsNull)
      return false;
    foreach (ProjectNode old in Node.ChildrenOf(ProjectNodeKind.Object, null))
      old.Erase();
    ProjectNode had = Node.FindObjectNode(entity.ID.m_id);
    if (had != null)
      had.Erase();
    Node.Add(ProjectNodeKind.Object, string.Empty).ObjectId = entity.ID.m_id;
    return true;
  }

  /// <summary>The document of the insertion (the console host keeps every document open, so none is opened or activated).</summary>
  public McDocument GetDocument(bool open, bool activate) {
    return Document;
  }
}

public partial class McObjNode {
  /// <summary>The id of the drawing's object of the node (its document is open in the console host).</summary>
  public McObjectId GetDBObjectID(bool openDocument) {
    return new McObjectId(Node.ObjectId);
  }
}

public partial class McProjectCtrl {
  private readonly Dictionary<string, IMgdProjectSubWindow> m_subWindows = new Dictionary<string, IMgdProjectSubWindow>();

  /// <summary>Adds a tab of a name to the side bar, showing the window.</summary>
  public bool SetSubWindow(string name, IMgdProjectSubWindow window) {
    if (string.IsNullOrEmpty(name) || window == null)
      return false;
    m_subWindows[name] = window;
    return true;
  }
}

public partial class McProjectManager {
  /// <summary>The project side bar of the host: the console host has none.</summary>
  public static McProjectCtrl GetSideBar() {
    return null;
  }
}
}
