/*
 * Lets the user tick connect types and their trace templates in a tree, then writes the ticks back
 * into the caller's data. ConnectTypes and TraceTemplates must be set before the form loads,
 * because Load builds the tree from them. Each type becomes a root node, and each of its templates
 * becomes a child node tagged with its template object. AfterCheck carries a user's tick on a type
 * down to that type's children. On closing with OK, ReadTree copies every tick back; Cancel leaves
 * both dictionaries untouched.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CalvoNia.Properties;

namespace CalvoNia
{
    /// <summary>
    /// The choice of what tracing connects: the connect types of the equipment, each with the
    /// trace templates of that type, ticked in a tree. OK writes the ticks back into ConnectTypes
    /// and into the templates' bChecked.
    /// </summary>
    public class ConnectTypesForm : Form
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };

        public Dictionary<string, bool> ConnectTypes { get; set; }

        public Dictionary<string, List<McTracingTemplateData>> TraceTemplates { get; set; }

        public ConnectTypesForm()
        {
            Text = Resources.IDS_CONNECT_TYPES;
            ClientSize = new Size(320, 360);
            StartPosition = FormStartPosition.CenterParent;
            AddOkCancel(this, m_tree);
            // a type's tick goes to its templates
            m_tree.AfterCheck += (sender, e) =>
            {
                // Setting child.Checked in code raises AfterCheck again with action Unknown, so
                // this test stops the cascade there. It also keeps FillTree's own ticks from
                // overwriting the templates' stored states.
                if (e.Action != TreeViewAction.Unknown)
                    foreach (TreeNode child in e.Node.Nodes)
                        child.Checked = e.Node.Checked;
            };
            Load += (sender, e) => FillTree();
            FormClosing += (sender, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    ReadTree();
            };
        }

        /// <summary>The body filling the form above an OK and a Cancel button.</summary>
        internal static void AddOkCancel(Form form, Control body)
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            // Docking lays out the last added control first, so the buttons panel takes the bottom
            // strip and the body fills what remains. For the same reason Cancel sits at the far
            // right, with OK to its left.
            form.Controls.Add(body);
            form.Controls.Add(buttons);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }

        private void FillTree()
        {
            m_tree.Nodes.Clear();
            if (ConnectTypes == null)
                return;
            foreach (KeyValuePair<string, bool> type in ConnectTypes)
            {
                TreeNode node = m_tree.Nodes.Add(type.Key);
                node.Checked = type.Value;
                List<McTracingTemplateData> templates;
                if (TraceTemplates != null && TraceTemplates.TryGetValue(type.Key, out templates))
                {
                    foreach (McTracingTemplateData template in templates)
                    {
                        TreeNode child = node.Nodes.Add(template.sTemplateName);
                        // The tag holds the very template object from TraceTemplates, so ReadTree
                        // writes bChecked straight into the caller's lists.
                        child.Tag = template;
                        child.Checked = template.bChecked;
                    }
                }
            }
            m_tree.ExpandAll();
        }

        private void ReadTree()
        {
            foreach (TreeNode node in m_tree.Nodes)
            {
                // Node text is the dictionary key, so this updates the existing entry for that
                // type.
                ConnectTypes[node.Text] = node.Checked;
                foreach (TreeNode child in node.Nodes)
                    ((McTracingTemplateData)child.Tag).bChecked = child.Checked;
            }
        }
    }
}
