// Stand-in for the host's dialog that chooses a block of a document (the floor sections of the
// room forms' library drawing): a list of the blocks' names with OK and Cancel. Compiled into the
// core.
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
	public partial class McDocument
	{
		/// <summary>Shows the blocks of the document to choose one; false when none is chosen.</summary>
		public bool ShowSelectBlockForm(ref string name, ref McObjectId id, IntPtr owner)
		{
			Drawing top = GetTopDoc().Drawing;
			using (Form form = new Form())
			using (ListBox list = new ListBox())
			using (Button ok = new Button())
			using (Button cancel = new Button())
			{
				form.Text = "Blocks";
				form.ClientSize = new Size(260, 300);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				list.SetBounds(8, 8, 244, 250);
				foreach (Drawing block in top.Blocks)
					list.Items.Add(block.Path);
				if (!string.IsNullOrEmpty(name))
					list.SelectedItem = name;
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(96, 266, 75, 26);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(177, 266, 75, 26);
				form.Controls.AddRange(new Control[] { list, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				IWin32Window parent = owner == IntPtr.Zero ? null : Control.FromHandle(owner);
				if (form.ShowDialog(parent) != DialogResult.OK || list.SelectedIndex < 0)
					return false;
				Drawing chosen = top.Blocks[list.SelectedIndex];
				name = chosen.Path;
				id = new McObjectId(chosen.Id);
				return true;
			}
		}
	}
}
