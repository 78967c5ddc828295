/*
 * Shows the markers and templates of the element store as a checkable folder tree and reports the
 * checked elements. OnLoad builds the tree from the root folder, and checking a node checks or
 * clears its whole subtree. SelectedMarkers walks the tree lazily, so it reflects the check state
 * at the moment it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pelvira.DataServices;

namespace Renlelia.PlacingService
{
    public partial class SetOfMarkersDialog : Form
    {

        /// <summary>
        /// Depth-first and pre-order, visiting children from last to first. Folder nodes carry no
        /// Tag, so only checked element nodes are yielded.
        /// </summary>
        private IEnumerable<TreeNode> enumerate(TreeNode treeNode)
        {
            if (treeNode.Checked && treeNode.Tag is Element)
                yield return treeNode;

            for (int i = treeNode.Nodes.Count - 1; i >= 0; i--)
                foreach (TreeNode j in enumerate(treeNode.Nodes[i]))
                    yield return j;
        }


        public IEnumerable<Element> SelectedMarkers
        { 
            get
            {
                for (int i = treeView1.Nodes.Count - 1; i >= 0; i--)
                    foreach (TreeNode tn in enumerate(treeView1.Nodes[i]))
                        if (tn.Tag as Element != null)
                            yield return tn.Tag as Element;
            }
        }
        



        public SetOfMarkersDialog()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Connection connection = new Connection();
            Folder root = connection.GetRoot();

            var filter = ElementFilter.Create();
            filter.IncludeSubfolders = false;
            filter.SetDataTypes(new[] { DbDataTypes.Markers, DbDataTypes.Templates });
            fillTree(connection, filter, this.treeView1.Nodes, root);

        }
        private bool fillTree( Connection connection, ElementFilter filter, TreeNodeCollection treeNodeCollection, Folder folder )
        {
            // All calls share one filter, so this folder's elements are fetched before the
            // recursion below changes FolderID.
            filter.FolderID = folder.ID;
            var elements = connection.GetElements(filter);

            var inodes = folder.SubFolders;
            foreach (var i in inodes)
            { 
                TreeNode tn = new TreeNode(i.Name);
                if (fillTree(connection, filter, tn.Nodes, i))
                    treeNodeCollection.Add(tn);
            }
            if (elements.Count != 0)
                foreach (var i in elements)
                    treeNodeCollection.Add(new TreeNode(i.Name) { Tag = i });


            // Returning false lets the caller drop folders that have no elements anywhere beneath
            // them.
            return treeNodeCollection.Count != 0;
        }

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting Checked raises AfterCheck again for each child, so the change cascades
            // through the whole subtree.
            foreach (TreeNode child in e.Node.Nodes)
                child.Checked = e.Node.Checked;
        }
    }
}
