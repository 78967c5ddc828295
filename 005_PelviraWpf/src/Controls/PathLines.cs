using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// The picture of one column of a tree node's connector lines: none, a vertical line through,
    /// a corner (half vertical, half horizontal), or a tee (vertical with half horizontal). W is
    /// the plain colour, Y the colour of the marked path (for a tee: of its upper, then lower part).
    /// </summary>
    public enum eTreePathLine
    {
        eNone,
        eVerticalLine_W,
        eVerticalLine_Y,
        eHalfVerticalHalfHorizontalLines_W,
        eHalfVerticalHalfHorizontalLines_Y,
        eVerticalHalfHorizontalLines_W,
        eVerticalHalfHorizontalLines_YW,
        eVerticalHalfHorizontalLines_WY,
    }

    /// <summary>A node of a tree that shows connector lines before each node.</summary>
    public interface IPathLinesTreeNode
    {
        IPathLinesTreeNode PathLinesParentNode { get; }

        /// <summary>The pictures of the columns before the node, from the root's column to its own.</summary>
        ObservableCollection<eTreePathLine> TreePathLinesCollection { get; }

        /// <summary>The place of a child in the shown order (-1 when it is not shown).</summary>
        int GetChildViewIndex(IPathLinesTreeNode childNode);

        int GetLastChildViewIndex();

        /// <summary>The place of the child on the marked path (-1 for none).</summary>
        int GetMarkedChildViewIndex();

        /// <summary>A picture of the last child's own column other than the corner, when true.</summary>
        bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine);

        List<IPathLinesTreeNode> GetPathLinesChildrenNodes();
    }

    /// <summary>Fills the connector lines of a tree's nodes.</summary>
    public static class IPathLinesUtils
    {
        /// <summary>Fills the pictures of every node under a root.</summary>
        public static void BuildPathLines(IPathLinesTreeNode rootNode)
        {
            if (rootNode != null)
                Build(rootNode, new List<eTreePathLine>());
        }

        private static void Build(IPathLinesTreeNode node, List<eTreePathLine> above)
        {
            List<IPathLinesTreeNode> children = node.GetPathLinesChildrenNodes();
            if (children == null)
                return;
            int last = node.GetLastChildViewIndex();
            int marked = node.GetMarkedChildViewIndex();
            foreach (IPathLinesTreeNode child in children)
            {
                int index = node.GetChildViewIndex(child);
                if (index < 0)
                    continue;
                eTreePathLine own;
                if (index == last)
                {
                    if (!node.GetCustomLastPathLine(child, out own))
                        own = index == marked ? eTreePathLine.eHalfVerticalHalfHorizontalLines_Y : eTreePathLine.eHalfVerticalHalfHorizontalLines_W;
                }
                else if (index < marked)
                    own = eTreePathLine.eVerticalHalfHorizontalLines_YW;
                else if (index == marked)
                    own = eTreePathLine.eVerticalHalfHorizontalLines_WY;
                else
                    own = eTreePathLine.eVerticalHalfHorizontalLines_W;
                child.TreePathLinesCollection.Clear();
                foreach (eTreePathLine line in above)
                    child.TreePathLinesCollection.Add(line);
                child.TreePathLinesCollection.Add(own);
                List<eTreePathLine> below = new List<eTreePathLine>(above);
                below.Add(index == last ? eTreePathLine.eNone : index < marked ? eTreePathLine.eVerticalLine_Y : eTreePathLine.eVerticalLine_W);
                Build(child, below);
            }
        }
    }
}
