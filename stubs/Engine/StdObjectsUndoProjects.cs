// Stand-in for the native undo of the project tree: an undo group also takes back what was done
// to the nodes of the drawing's project since it started (the architecture's transactions undo
// the nodes they made this way).
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public sealed partial class UndoGroup
	{
		private sealed class SavedNode
		{
			public ProjectNode Node;
			public bool Erased;
			public string Name;
			public System.Guid ObjectId;
			public List<ProjectNode> Children;
			public Dictionary<int, Dictionary<string, object>> Properties;
		}

		private ProjectNode project;
		private List<SavedNode> savedNodes;

		private void SaveProject()
		{
			project = Projects.Of(drawing);
			savedNodes = new List<SavedNode>();
			if (project == null)
				return;
			foreach (ProjectNode node in project.Nodes.Values)
				savedNodes.Add(new SavedNode { Node = node, Erased = node.Erased, Name = node.Name, ObjectId = node.ObjectId, Children = new List<ProjectNode>(node.Children), Properties = node.CopyProperties() });
		}

		/// <summary>Nodes made since the start are erased; the others get back their state.</summary>
		private void RestoreProject()
		{
			if (project == null || savedNodes == null)
				return;
			HashSet<ProjectNode> kept = new HashSet<ProjectNode>();
			foreach (SavedNode s in savedNodes)
				kept.Add(s.Node);
			foreach (ProjectNode node in new List<ProjectNode>(project.Nodes.Values))
			{
				if (!kept.Contains(node) && !node.Erased)
					node.Erase();
			}
			foreach (SavedNode s in savedNodes)
			{
				s.Node.Erased = s.Erased;
				s.Node.Name = s.Name;
				s.Node.ObjectId = s.ObjectId;
				s.Node.Children.Clear();
				s.Node.Children.AddRange(s.Children);
				s.Node.RestoreProperties(s.Properties);
			}
		}
	}
}
