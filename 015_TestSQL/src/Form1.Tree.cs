using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TestSQL
{
    // The test tree of the "Тесты" tab: a group is a folder, its tests are the files that
    // btnChooseFile_Click lists. The click handlers come from Form1.cs, the other version of the form.
    public partial class Form1
    {
        /// <summary>
        /// The group node that was right-clicked last: "Удалить из группы" works on it.
        /// </summary>
        TreeNode nodeDelete;

        /// <summary>
        /// The keys of the tree's group nodes.
        /// </summary>
        IEnumerable<string> folders => treeTest.Nodes.Cast<TreeNode>().Select(node => node.Name).ToList();

        /// <summary>
        /// Adds a test file to the tree under the node of its folder, its group, made with the first
        /// test of the group. The node's key is the file's path, its text the file's name.
        /// </summary>
        static void AppendToTree(TreeView tree, string file)
        {
            var group = Path.GetFileName(Path.GetDirectoryName(file));
            if (!tree.Nodes.ContainsKey(group))
                tree.Nodes.Add(group, group);
            tree.Nodes[group].Nodes.Add(file, Path.GetFileName(file));
        }

        private void treeTest_AfterCheck(object sender, TreeViewEventArgs e)
        {
        }

        /// <summary>
        /// Records which node was right-clicked, so the context-menu delete knows its target. A
        /// left click leaves the previous target in place.
        /// </summary>
        private void treeTest_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                nodeDelete = e.Node;
            }
        }

        /// <summary>
        /// "Удалить из группы": the checked tests of the right-clicked group leave it, their files
        /// deleted from the group's folder.
        /// </summary>
        private void toolDeleteGroup_Click(object sender, EventArgs e)
        {
            foreach (var test in nodeDelete.Nodes.Cast<TreeNode>().Where(node => node.Checked).ToList())
            {
                File.Delete(test.Name);
                test.Remove();
            }
        }
    }
}
