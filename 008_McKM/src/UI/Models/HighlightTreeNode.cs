using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM.UI.Models
{
    /// <summary>A node of the tree of highlighted project nodes: its project node's guid, its parent and children.</summary>
    public class HighlightTreeNode
    {
        public HighlightTreeNode(HighlightTreeNode parent, Guid nodeGuid)
        {
            Parent = parent;
            NodeGuid = nodeGuid;
        }

        public Guid NodeGuid { get; }

        public HighlightTreeNode Parent { get; set; }

        /// <summary>The node stands for a reference to a group (an assembly occurrence), not for the group itself.</summary>
        public bool IsGroupRef { get; set; }

        public List<HighlightTreeNode> Children { get; } = new List<HighlightTreeNode>();

        /// <summary>
        /// Adds a chain of nodes under this one, merged with the branches already here: a node of
        /// the chain whose project node is a child already (both groups or both references) takes
        /// its children into that child.
        /// </summary>
        public void AppendPath(HighlightTreeNode path)
        {
            HighlightTreeNode same = Children.FirstOrDefault(c => c.NodeGuid == path.NodeGuid && c.IsGroupRef == path.IsGroupRef);
            if (same == null)
            {
                path.Parent = this;
                Children.Add(path);
                return;
            }
            foreach (HighlightTreeNode child in path.Children.ToList())
                same.AppendPath(child);
        }
    }
}
