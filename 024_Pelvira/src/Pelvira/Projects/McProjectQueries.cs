using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Projects {
// The project nodes that plug-ins look up by query, create on demand and tie to objects.
public partial class McPrjNode {
  /// <summary>
  /// The child nodes (and their descendants when recursive) that a query selects: terms such as
  /// [node-type="Network"] (the node's type) or [Name="a"] (the value of one of its properties),
  /// joined by "and", "or" and parentheses.
  /// </summary>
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
      if (close < 0)
        throw new FormatException("A filter term is [name = \"value\"] or [name]: " + m_text);
      if (eq < 0 || close < eq) {
        // [name]: the node has the property (in any of its groups), whatever its value.
        string present = m_text.Substring(m_pos, close - m_pos).Trim();
        m_pos = close + 1;
        return n => {
          foreach (McProperties.PropertyType group in Enum.GetValues(typeof(McProperties.PropertyType))) {
            if (n.Properties((int)group).ContainsKey(present))
              return true;
          }
          return false;
        };
      }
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
  public McObjectId GetDBObjectID(bool openDocument = false) {
    return new McObjectId(Node.ObjectId);
  }
}

public partial class McProjectCtrl {
  /// <summary>Adds a tab of a name to the side bar, showing the window.</summary>
  public bool SetSubWindow(string name, IMgdProjectSubWindow window) {
    if (string.IsNullOrEmpty(name) || window == null)
      return false;
    m_activeSubWindow = window;
    return true;
  }
}

public partial class McProjectManager {
  /// <summary>The project side bar of the host.</summary>
  public static McProjectCtrl GetSideBar() {
    return NativeHost.SideBar;
  }
}
}
