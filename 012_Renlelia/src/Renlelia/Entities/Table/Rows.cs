/*
 * Rows, columns and their collections for a table element. Each row holds one cell per item of its
 * record, kept in column order. A column finds its cells through the rows by its stored index. The
 * column collection keeps that index and every row's cells in step when columns are swapped or
 * removed, so Row[i] and the column with Index i name the same cell. The row collection keeps the
 * shown order, which sorting and swapping change without touching the records.
 */
using System;
using System.Collections.Generic;
using Renlelia.DataSources;

namespace Renlelia.Entities
{
    public partial class Table
    {
        /// <summary>A row of a table element: the cells of one record, in the order of the columns.</summary>
        public sealed class Row
        {
            /// <summary>
            /// Filled by the table element when the row is built, one cell per item;
            /// ColumnsCollection swaps and removes entries here to follow its columns.
            /// </summary>
            internal readonly List<Cell> Cells = new List<Cell>();

            internal Row(TableElement parent, DataSource.Record record)
            {
                Parent = parent;
                Record = record;
                Visible = true;
            }

            public TableElement Parent { get; private set; }

            internal DataSource.Record Record { get; private set; }

            public int Index
            {
                // A linear search of the owner's rows, so the index follows sorting and swapping;
                // it is -1 once the row has been removed.
                get { return Parent.Rows.IndexOf(this); }
            }

            public bool Visible { get; set; }

            public double Height { get; set; }

            public Cell this[int column]
            {
                get { return Cells[column]; }
            }
        }

        /// <summary>A column of a table element.</summary>
        public sealed class Column
        {
            /// <summary>
            /// Equal to the column's place in its collection and to the position of its cells in
            /// each row; Exchange and RemoveAt rewrite it to keep that so.
            /// </summary>
            internal int index;

            internal Column(TableElement parent, int index)
            {
                Parent = parent;
                this.index = index;
                Visible = true;
            }

            public TableElement Parent { get; private set; }

            public int Index
            {
                get { return index; }
            }

            public bool Visible { get; set; }

            public double Width { get; set; }

            /// <summary>The cell of the column in a row.</summary>
            public Cell this[int row]
            {
                // Reads through the row instead of holding cells, so a column follows any
                // reordering of the rows.
                get { return Parent.Rows[row][index]; }
            }
        }

        /// <summary>The rows of a table element, in the order they are shown.</summary>
        public sealed class RowsCollection
        {
            readonly List<Row> rows = new List<Row>();

            internal RowsCollection(TableElement owner)
            {
            }

            public int Count
            {
                get { return rows.Count; }
            }

            public Row this[int index]
            {
                get { return rows[index]; }
            }

            /// <summary>Swaps two rows.</summary>
            public void Exchange(int first, int second)
            {
                Row row = rows[first];
                rows[first] = rows[second];
                rows[second] = row;
            }

            internal int IndexOf(Row row)
            {
                return rows.IndexOf(row);
            }

            internal void Add(Row row)
            {
                rows.Add(row);
            }

            internal void Clear()
            {
                rows.Clear();
            }

            internal void RemoveWhere(Predicate<Row> match)
            {
                rows.RemoveAll(match);
            }

            internal void Sort(Comparison<Row> comparison)
            {
                // A stable sort: rows with equal values keep their order.
                List<Row> sorted = new List<Row>(rows);
                // Insertion sort on a copy: a row moves left only while its left neighbour
                // compares strictly greater, so equal rows never pass each other. Example: values
                // 2, 1a, 1b; 1a moves before 2, then 1b moves before 2 but stops behind 1a, giving
                // 1a, 1b, 2.
                for (int i = 1; i < sorted.Count; i++)
                    for (int j = i; j > 0 && comparison(sorted[j - 1], sorted[j]) > 0; j--)
                    {
                        Row row = sorted[j];
                        sorted[j] = sorted[j - 1];
                        sorted[j - 1] = row;
                    }
                rows.Clear();
                rows.AddRange(sorted);
            }
        }

        /// <summary>The columns of a table element, in the order they are shown.</summary>
        public sealed class ColumnsCollection
        {
            readonly TableElement owner;
            readonly List<Column> columns = new List<Column>();

            internal ColumnsCollection(TableElement owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get { return columns.Count; }
            }

            public Column this[int index]
            {
                get { return columns[index]; }
            }

            /// <summary>Swaps two columns with their cells in every row.</summary>
            public void Exchange(int first, int second)
            {
                Column column = columns[first];
                columns[first] = columns[second];
                columns[second] = column;
                // The indexes are rewritten after the swap so each column reports its new place.
                columns[first].index = first;
                columns[second].index = second;
                // Each row's cells are swapped the same way, so the cell at position i stays the
                // cell of the column with index i.
                for (int i = 0; i < owner.Rows.Count; i++)
                {
                    List<Cell> cells = owner.Rows[i].Cells;
                    Cell cell = cells[first];
                    cells[first] = cells[second];
                    cells[second] = cell;
                }
            }

            /// <summary>Keeps the columns there are and adds or drops columns to the count.</summary>
            internal void Reset(int count)
            {
                // Trims from the end and appends columns numbered by their position, so existing
                // columns keep their index. For example, going from 3 to 5 adds columns 3 and 4.
                while (columns.Count > count)
                    columns.RemoveAt(columns.Count - 1);
                while (columns.Count < count)
                    columns.Add(new Column(owner, columns.Count));
            }

            internal void RemoveAt(int index)
            {
                columns.RemoveAt(index);
                // Columns after the removed one shift left, so all indexes are renumbered, and
                // each row then drops its cell at that same index.
                for (int i = 0; i < columns.Count; i++)
                    columns[i].index = i;
                for (int i = 0; i < owner.Rows.Count; i++)
                    owner.Rows[i].Cells.RemoveAt(index);
            }
        }
    }
}
