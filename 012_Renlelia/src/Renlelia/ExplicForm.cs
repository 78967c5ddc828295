/*
 * Lists the chosen rooms in a grid and, on OK, builds a McTable from them. SetObjects fills the
 * room list and the grid together, sorted by number, so both share one order. OnOk reads that same
 * list to fill a header row and one row per room, keeps the table and closes the dialog. Callers
 * call SetObjects before showing the dialog and read GetTable after it closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.Symbols.Tables;
using Renlelia.Properties;

namespace Renlelia
{
    /// <summary>
    /// The explication of rooms (the command explrooms): the rooms chosen, listed with their
    /// number, name and area, and on OK the table that lists them, one row a room in the order
    /// of their numbers. Written from its callers (ForCommands.explrooms): no file held it.
    /// </summary>
    public class ExplicForm : Form
    {
        /// <summary>
        /// Filled only by SetObjects and read by OnOk; its order is the order of the grid rows and
        /// of the table rows.
        /// </summary>
        private readonly List<McRoom> m_rooms = new List<McRoom>();
        private readonly DataGridView m_grid = new DataGridView();
        private readonly Button m_ok = new Button();
        private readonly Button m_cancel = new Button();
        /// <summary>
        /// Set only by OnOk: the built table when there are rooms, null when there are none.
        /// </summary>
        private McTable m_table;

        public ExplicForm()
        {
            Text = Resources.ExplicRooms_Title;
            ClientSize = new Size(420, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            m_grid.SetBounds(8, 8, 404, 270);
            m_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_grid.ReadOnly = true;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("number", Resources.ExplicRooms_Number);
            m_grid.Columns.Add("name", Resources.ExplicRooms_Name);
            m_grid.Columns.Add("area", Resources.ExplicRooms_Area);

            m_ok.Text = Resources.ExplicRooms_Ok;
            m_ok.SetBounds(256, 286, 75, 26);
            m_ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // OK has no DialogResult of its own, so the dialog closes only when OnOk sets one,
            // after the table is built.
            m_ok.Click += OnOk;
            m_cancel.Text = Resources.ExplicRooms_Cancel;
            m_cancel.SetBounds(337, 286, 75, 26);
            m_cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_cancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { m_grid, m_ok, m_cancel });
            AcceptButton = m_ok;
            CancelButton = m_cancel;
        }

        /// <summary>The rooms among the objects (and those of their nameplates); false when there are none.</summary>
        public bool SetObjects(McObjectId[] objects)
        {
            m_rooms.Clear();
            m_grid.Rows.Clear();
            // Both lists are already cleared here, so an empty call leaves no rooms from an
            // earlier one.
            if (objects == null || objects.Length == 0)
                return false;
            List<McRoom> rooms = RegisterForm.GetRoomsFromIDObjs(new List<McObjectId>(objects));
            // Null rooms are dropped so the sort and the grid never dereference one.
            if (rooms != null)
                m_rooms.AddRange(rooms.FindAll(r => r != null));
            m_rooms.Sort((a, b) => Util.CompareStrDigit(a.Number, b.Number));
            foreach (McRoom room in m_rooms)
                m_grid.Rows.Add(room.Number, room.Description, FormatArea(room));
            return m_rooms.Count != 0;
        }

        /// <summary>The table made on OK, or null.</summary>
        public McTable GetTable()
        {
            return m_table;
        }

        /// <summary>The area in square metres (the drawing in millimetres), two decimals.</summary>
        private static string FormatArea(McRoom room)
        {
            // For example, an area of 12,345,678 becomes 12.345678, shown as "12.35" with the
            // current culture's decimal separator.
            return (room.Area / 1000000.0).ToString("0.00", CultureInfo.CurrentCulture);
        }

        private void OnOk(object sender, EventArgs e)
        {
            // With no rooms, OK acts as Cancel and leaves no table.
            if (m_rooms.Count == 0)
            {
                m_table = null;
                DialogResult = DialogResult.Cancel;
                return;
            }
            McTable table = new McTable();
            // Three columns, matching the grid: number, name, area.
            table.Columns.AddRange(0, 3);
            // One extra row for the headers at index 0; room i goes to row i + 1, so 3 rooms make
            // 4 rows.
            table.Rows.AddRange(0, m_rooms.Count + 1);
            table[0, 0].Value = Resources.ExplicRooms_Number;
            table[0, 1].Value = Resources.ExplicRooms_Name;
            table[0, 2].Value = Resources.ExplicRooms_Area;
            for (int i = 0; i < m_rooms.Count; i++)
            {
                table[i + 1, 0].Value = m_rooms[i].Number;
                table[i + 1, 1].Value = m_rooms[i].Description;
                table[i + 1, 2].Value = FormatArea(m_rooms[i]);
            }
            m_table = table;
            DialogResult = DialogResult.OK;
        }
    }
}
