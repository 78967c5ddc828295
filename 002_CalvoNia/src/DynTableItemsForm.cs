using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CalvoNia.Properties;

namespace CalvoNia
{
    /// <summary>
    /// The editor of a table attribute: its columns (names, value types and value lists) as the
    /// columns of a grid, a row for each value. The row of SyncIndex is the one the table shows;
    /// selecting another row makes it the synchronised one. OK writes the cells back into the
    /// value lists of ColumnValues (as the types of their columns).
    /// </summary>
    public class DynTableItemsForm : Form
    {
        private readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true };

        public string EditedTableName { get; set; }

        public List<string> ColumnNames { get; set; }

        public List<Type> ColumnTypes { get; set; }

        public List<List<object>> ColumnValues { get; set; }

        public int SyncIndex { get; set; }

        public DynTableItemsForm()
        {
            ClientSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterParent;
            ConnectTypesForm.AddOkCancel(this, m_grid);
            Load += (sender, e) => FillGrid();
            FormClosing += (sender, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    ReadGrid();
            };
        }

        private void FillGrid()
        {
            Text = Resources.IDS_TABLE_EDITOR + (string.IsNullOrEmpty(EditedTableName) ? "" : ": " + EditedTableName);
            m_grid.Columns.Clear();
            int rows = 0;
            for (int c = 0; c < ColumnNames.Count; c++)
            {
                m_grid.Columns.Add("c" + c, ColumnNames[c]);
                rows = Math.Max(rows, ColumnValues[c].Count);
            }
            for (int r = 0; r < rows; r++)
            {
                object[] cells = new object[ColumnNames.Count];
                for (int c = 0; c < cells.Length; c++)
                    cells[c] = r < ColumnValues[c].Count ? ColumnValues[c][r] : null;
                m_grid.Rows.Add(cells);
            }
            if (SyncIndex >= 0 && SyncIndex < rows)
                m_grid.CurrentCell = m_grid.Rows[SyncIndex].Cells[0];
        }

        private void ReadGrid()
        {
            for (int c = 0; c < ColumnNames.Count; c++)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(ColumnTypes[c]);
                ColumnValues[c].Clear();
                foreach (DataGridViewRow row in m_grid.Rows)
                {
                    if (row.IsNewRow)
                        continue;
                    object cell = row.Cells[c].Value;
                    ColumnValues[c].Add(cell == null || ColumnTypes[c].IsInstanceOfType(cell) ? cell : converter.ConvertFrom(null, Pelvira.Util.GetCulture(), cell));
                }
            }
            if (m_grid.CurrentRow != null && !m_grid.CurrentRow.IsNewRow)
                SyncIndex = m_grid.CurrentRow.Index;
        }
    }
}
