using System.Windows.Forms;
using Pelvira.Symbols.Tables;

namespace Renlelia.GUI.Forms
{
    /// <summary>The creation of a table: its numbers of rows and columns; OK places the new table in the drawing.</summary>
    public class TableCreateForm : Form
    {
        readonly NumericUpDown rows = new NumericUpDown { Minimum = 1, Maximum = 1000, Value = 3, Dock = DockStyle.Top };
        readonly NumericUpDown columns = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 3, Dock = DockStyle.Top };

        public TableCreateForm()
        {
            Text = "Table";
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            ok.Click += (sender, e) => Create();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(columns);
            Controls.Add(new Label { Text = "Columns", Dock = DockStyle.Top });
            Controls.Add(rows);
            Controls.Add(new Label { Text = "Rows", Dock = DockStyle.Top });
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Closes the dialog and places a new table of the size asked for.</summary>
        private void Create()
        {
            DialogResult = DialogResult.OK;
            Hide();
            McTable table = new McTable();
            table.Columns.AddRange(0, (int)columns.Value);
            table.Rows.AddRange(0, (int)rows.Value);
            table.PlaceObject();
        }
    }
}
