using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalvoNia
{
    /// <summary>
    /// A tree view that selects several nodes (a click with Ctrl adds a node to the selection or
    /// takes it away, a plain click selects that node alone) and finds the nodes whose text holds
    /// a string; when its nodes are drawn by the owner, the selected and the found ones are
    /// highlighted.
    /// </summary>
    public class McTreeViewEx : TreeView
    {
        private List<TreeNode> m_listSelectedNodes = new List<TreeNode>();
        private List<TreeNode> m_listFoundNodes = new List<TreeNode>();

        /// <summary>The selected nodes, in the order they were selected; null clears them.</summary>
        public List<TreeNode> SelectedNodes
        {
            get { return m_listSelectedNodes; }
            set
            {
                m_listSelectedNodes = value ?? new List<TreeNode>();
                Invalidate();
            }
        }

        /// <summary>The nodes found by the last FindNodes; null clears them.</summary>
        public List<TreeNode> FoundNodes
        {
            get { return m_listFoundNodes; }
            set
            {
                m_listFoundNodes = value ?? new List<TreeNode>();
                Invalidate();
            }
        }

        /// <summary>Finds the nodes (at any depth, in the order shown) whose text, in lower case, holds the text.</summary>
        public void FindNodes(string text)
        {
            List<TreeNode> found = new List<TreeNode>();
            FindNodes(Nodes, text, found);
            FoundNodes = found;
        }

        private static void FindNodes(TreeNodeCollection nodes, string text, List<TreeNode> found)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text.ToLowerInvariant().Contains(text))
                    found.Add(node);
                FindNodes(node.Nodes, text, found);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) == 0)
                m_listSelectedNodes.Clear();
            if (e.Node != null)
            {
                if (!m_listSelectedNodes.Remove(e.Node) || (ModifierKeys & Keys.Control) == 0)
                    m_listSelectedNodes.Add(e.Node);
            }
            Invalidate();
            base.OnAfterSelect(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            bool selected = m_listSelectedNodes.Contains(e.Node);
            if (!selected && !m_listFoundNodes.Contains(e.Node))
            {
                e.DrawDefault = true;
                base.OnDrawNode(e);
                return;
            }
            Color back = selected ? SystemColors.Highlight : Main.ColorHL;
            Color fore = selected ? SystemColors.HighlightText : ForeColor;
            using (Brush brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? Font, e.Bounds, fore, TextFormatFlags.VerticalCenter);
            base.OnDrawNode(e);
        }
    }
}
