using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.Projects {
// Project nodes outside any document's project (a product being set up before it goes into a
// project), and nodes handed to the host to paste or drop into a project.

public partial class McProjectManager {
  /// <summary>A new node of a type in a project of its own, which no document has.</summary>
  public static McPrjNode GetTempNode(string type) {
    ProjectNode project = ProjectNode.NewProject(null);
    return McBasePrjNode.Of(project.Add(ProjectNodeKind.Node, type)) as McPrjNode;
  }

  /// <summary>Puts nodes on the host's clipboard of nodes, to be copied (or moved) into a project: the console host pastes none, so none are kept.</summary>
  public static bool SetNodesToClipboard(List<McPrjNode> nodes, DragDropEffects effect) {
    return nodes != null && nodes.Count > 0;
  }

}
}
