/*
 * Keeps a column-wise snapshot of a table's cell texts so a later call can tell whether the table
 * was edited. Init records the row and column counts and copies selected columns according to the
 * node type string, and IsChanged compares a table against that snapshot. Init must run before
 * IsChanged, because the counts and stored columns are all IsChanged has to compare against.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    internal class NonEditableTableData
    {
        /// <summary>
        /// Keyed by column index; columns skipped for a node type are absent, so edits in them are
        /// not detected.
        /// </summary>
        private Dictionary<int, string[]> m_aColumns = new();
        private int m_nRowsCount = 0;
        private int m_nColumnsCount = 0;

        public bool Init(McTable table, string strNodeType)
        {
            try
            {
                // A null table returns false, and the earlier snapshot is kept because nothing has
                // been cleared yet.
                if (table == null)
                    return false;

                m_aColumns.Clear();

                m_nRowsCount = table.Rows.Count;
                m_nColumnsCount = table.Columns.Count;
                // An empty table is accepted before the node type is checked, so any type string
                // returns true here.
                if (m_nRowsCount == 0 || m_nColumnsCount == 0)
                {
                    return true;
                }

                if (strNodeType.CompareTo("km_bill_metal") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (strNodeType.CompareTo("km_bill_els") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        // For this node type columns 4 to 7 and 9 are not recorded.
                        if (col >= 4 && col <= 7 || col == 9)
                            continue; // МТ
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (strNodeType.CompareTo("km_els_spec") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (RfSpecificationTable.IsRfSpecificationNode(strNodeType))
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (strNodeType.CompareTo("km_send_spec") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (strNodeType.CompareTo("km_fast_rep") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        // Не записывать столбцы с числом объектов и массой изделия
                        switch (col)
                        {
                            case 1: continue;
                            case 6: continue;
                            case 7: continue;
                        }

                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else if (strNodeType.CompareTo("km_send_rep") == 0
                    || strNodeType.CompareTo("km_colors_rep") == 0)
                {
                    for (int col = 0; col < m_nColumnsCount; col++)
                    {
                        string[] aValues = new string[table.Rows.Count];
                        for (int row = 0; row < m_nRowsCount; row++)
                        {
                            aValues[row] = table[row, col].Value;
                        }
                        m_aColumns.Add(col, aValues);
                    }
                }
                else
                    return false;
            }
            catch
            {
            }
            // An exception while copying leaves the columns copied so far and still returns true.
            return true;
        }

        public bool IsChanged(McTable table)
        {
            try
            {
                // A missing table, a different shape, or a grid not starting at row and column 0
                // counts as changed.
                if (table == null)
                    return true;

                if (table.Columns.Count != m_nColumnsCount)
                    return true;
                if (table.Rows.Count != m_nRowsCount)
                    return true;
                // Two empty tables of equal shape count as unchanged.
                if (m_nRowsCount == 0 || m_nColumnsCount == 0)
                {
                    return false;
                }
                if (table.Rows.First().RowIndex != 0 || table.Columns.First().ColumnIndex != 0)
                    return true;

                foreach (var col in m_aColumns)
                {
                    for (int row = 0; row < col.Value.Length; row++)
                    {
                        // Only stored columns are compared, using string.Compare with the current
                        // culture; the first mismatching cell reports a change.
                        if (string.Compare(col.Value[row], table[row, col.Key].Value) != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { return true; }
            return false;
        }
    }

}
