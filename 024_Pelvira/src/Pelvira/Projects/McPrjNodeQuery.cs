using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// Finding, making and moving nodes of a project tree, and the object nodes' ties to the drawing.
// A filter of SelectNodes is made of terms [name = "value"] (node-type is the type of the node,
// any other name one of its properties) joined by and, or and parentheses.

public partial class McPrjNode {
  /// <summary>The first child node of a type, made when there is none.</summary>
  public McPrjNode GetOrCreateChild(string nodeType) {
    return GetChildNode(nodeType) ?? Create(nodeType);
  }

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

  /// <summary>The nodes under this one (its children, or all below it when recursive) that a filter takes.</summary>
  public List<McPrjNode> SelectNodes(string filter, bool recursive = false) {
    List<McPrjNode> found = new List<McPrjNode>();
    Select(Node, new NodeFilter(filter), recursive, found);
    return found;
  }

  /// <summary>The first node under this one that a filter takes, or null.</summary>
  public McPrjNode SelectSingleNode(string filter, bool recursive = false) {
    List<McPrjNode> found = SelectNodes(filter, recursive);
    return found.Count == 0 ? null : found[0];
  }

  private static void Select(ProjectNode node, NodeFilter filter, bool recursive, List<McPrjNode> found) {
    foreach (ProjectNode child in node.ChildrenOf(ProjectNodeKind.Node, null)) {
      if (filter.Takes(child))
        found.Add((McPrjNode)Of(child));
      if (recursive)
        Select(child, filter, true, found);
    }
  }

  /// <summary>A parsed filter: or of ands of terms.</summary>
  private sealed class NodeFilter {
    private readonly string m_text;
    private int m_pos;
    private readonly Func<ProjectNode, bool> m_test;

    public NodeFilter(string text) {
      m_text = text ?? string.Empty;
      m_test = ParseOr();
    }

    public bool Takes(ProjectNode node) {
      return m_test(node);
    }

    private Func<ProjectNode, bool> ParseOr() {
      Func<ProjectNode, bool> left = ParseAnd();
      while (Word("or")) {
        Func<ProjectNode, bool> a = left, b = ParseAnd();
        left = n => a(n) || b(n);
      }
      return left;
    }

    private Func<ProjectNode, bool> ParseAnd() {
      Func<ProjectNode, bool> left = ParseTerm();
      while (Word("and")) {
        Func<ProjectNode, bool> a = left, b = ParseTerm();
        left = n => a(n) && b(n);
      }
      return left;
    }

    private Func<ProjectNode, bool> ParseTerm() {
      SkipSpaces();
      if (m_pos < m_text.Length && m_text[m_pos] == '(') {
        m_pos++;
        Func<ProjectNode, bool> inner = ParseOr();
        Expect(')');
        return inner;
      }
      Expect('[');
      int eq = m_text.IndexOf('=', m_pos);
      int close = m_text.IndexOf(']', m_pos);
      if (eq < 0 || close < eq)
        throw new FormatException("A filter term is [name = \"value\"]: " + m_text);
      string name = m_text.Substring(m_pos, eq - m_pos).Trim();
      string value = m_text.Substring(eq + 1, close - eq - 1).Trim().Trim('"');
      m_pos = close + 1;
      if (name == "node-type")
        return n => n.Type == value;
      return n => {
        foreach (McProperties.PropertyType group in Enum.GetValues(typeof(McProperties.PropertyType))) {
          object v;
          if (n.Properties((int)group).TryGetValue(name, out v))
            return v != null && Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) == value;
        }
        return false;
      };
    }

    private bool Word(string word) {
      SkipSpaces();
      if (string.Compare(m_text, m_pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
        return false;
      m_pos += word.Length;
      return true;
    }

    private void Expect(char c) {
      SkipSpaces();
      if (m_pos >= m_text.Length || m_text[m_pos] != c)
        throw new FormatException("'" + c + "' expected in the filter " + m_text);
      m_pos++;
    }

    private void SkipSpaces() {
      while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
        m_pos++;
    }
  }
}

public partial class McInsertionNode {
  /// <summary>Makes an entity the object of the insertion; it leaves the object node it had in the project.</summary>
  public bool SetObject(McDbEntity entity) {
    if (entity == null || entity.ID.IsNull)
      return false;
    ProjectNode insertion = Node;
    foreach (ProjectNode old in insertion.ChildrenOf(ProjectNodeKind.Object, null))
      old.Erase();
    ProjectNode had = insertion.FindObjectNode(entity.ID.m_id);
    if (had != null)
      had.Erase();
    insertion.Add(ProjectNodeKind.Object, string.Empty).ObjectId = entity.ID.m_id;
    return true;
  }
}

public partial class McObjNode {
  /// <summary>The id of the drawing's object of the node (the documents are all open in the engine).</summary>
  public McObjectId GetObjectId(bool openDocs) {
    return new McObjectId(Node.ObjectId);
  }

  public McObjectId GetDBObjectID(bool openDocs = false) {
    return GetObjectId(openDocs);
  }

  /// <summary>The class (type id) of the drawing's object of the node; empty when it is not in a document.</summary>
  public Guid ObjectCLSID {
    get {
      McEntity entity = GetObjectId(true).GetObject() as McEntity;
      return entity == null ? Guid.Empty : entity.ClassID;
    }
  }

  /// <summary>The place of the node's insertion among the insertions of its project node.</summary>
  public int InsIndex {
    get {
      ProjectNode insertion = Node.Parent;
      return insertion == null || insertion.Parent == null ? -1 : insertion.Parent.ChildrenOf(ProjectNodeKind.Insertion, null).IndexOf(insertion);
    }
  }

  /// <summary>Ties the node to an entity of the drawing.</summary>
  public bool UpdateNode(McDbEntity entity, bool force = false) {
    if (entity == null || entity.ID.IsNull)
      return false;
    Node.ObjectId = entity.ID.m_id;
    return true;
  }

  /// <summary>Updates the drawing's entity of the node from the project.</summary>
  public bool UpdateObject(McDbEntity entity, bool force = true) {
    return entity != null && entity.Update();
  }
}
}
