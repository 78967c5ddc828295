using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Pelvira.DatabaseServices;
using Renlelia.DataSources;

namespace Renlelia.Entities
{
    /// <summary>
    /// A table of the drawing: its parts (the body) show the records of data sources in rows of
    /// cells.
    /// </summary>
    public partial class Table : McEntity
    {
        public Table()
        {
            Body = new TableElement(this);
        }

        /// <summary>The body of the table.</summary>
        public TableElement Body { get; private set; }

        /// <summary>
        /// A part of a table that shows the records of a data source: a row for each record, a cell
        /// for each item of it, in columns that can be moved, hidden and sized; rows can be sorted by
        /// a column and cells merged.
        /// </summary>
        public sealed class TableElement : IDataSourceConsumer
        {
            DataSource dataSource;
            readonly List<Rectangle> mergedCells = new List<Rectangle>();

            public TableElement(Table parent)
            {
                Parent = parent;
                Rows = new RowsCollection(this);
                Columns = new ColumnsCollection(this);
                Cells = new CellsGrid(this);
            }

            /// <summary>The table that the element is a part of.</summary>
            public Table Parent { get; private set; }

            public RowsCollection Rows { get; private set; }

            public ColumnsCollection Columns { get; private set; }

            /// <summary>The cell of a row and a column: Cells[row, column].</summary>
            public CellsGrid Cells { get; private set; }

            /// <summary>Merges the cells of a range (from a row and a column, so many columns and rows) into one.</summary>
            public void MergeCells(int row, int column, int columnsCount, int rowsCount)
            {
                if (columnsCount > 1 || rowsCount > 1)
                    mergedCells.Add(new Rectangle(column, row, columnsCount, rowsCount));
            }

            /// <summary>Orders the rows by the values shown in a column (numbers by their value).</summary>
            public void Sort(SortRule rule)
            {
                Comparison<Row> compare = (x, y) =>
                {
                    string a = x[rule.Column].Content.FrontValue ?? "", b = y[rule.Column].Content.FrontValue ?? "";
                    double da, db;
                    int result = double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out da) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out db)
                        ? da.CompareTo(db) : string.Compare(a, b, StringComparison.CurrentCulture);
                    return rule.Order == SortOrder.Ascending ? result : -result;
                };
                Rows.Sort(compare);
            }

            #region IDataSourceConsumer

            public bool IsDataSourceAttached(DataSource ds)
            {
                return dataSource == ds;
            }

            public void AttachDataSource(DataSource ds)
            {
                dataSource = ds;
                if (ds.Consumer != this)
                    ds.Consumer = this;
                Rescan();
            }

            public void DeattachDataSource(int index)
            {
                dataSource = null;
                Rescan();
            }

            /// <summary>The document of the table entity that holds the element; empty when it is in none.</summary>
            public Guid Document
            {
                get
                {
                    McDbEntity entity = Parent.DbEntity;
                    return entity == null || entity.Document == null ? Guid.Empty : entity.Document.ID.ToGuid();
                }
            }

            public void RecordAppended(DataSource.Record record)
            {
                Rows.Add(NewRow(record));
            }

            /// <summary>Builds the rows again from the records of the data source.</summary>
            public void Rescan()
            {
                Rows.Clear();
                Columns.Reset(dataSource == null || dataSource.Records.Count == 0 ? 0 : dataSource.Records[0].Items.Count);
                if (dataSource != null)
                    for (int i = 0; i < dataSource.Records.Count; i++)
                        Rows.Add(NewRow(dataSource.Records[i]));
            }

            public void RecordRemoving(DataSource.Record record)
            {
                Rows.RemoveWhere(row => row.Record == record);
            }

            /// <summary>Removes a column (the data source drops the items at its index).</summary>
            public void Reduce(int index)
            {
                Columns.RemoveAt(index);
            }

            public bool SuppressRecalculate
            {
                get { return false; }
            }

            /// <summary>The values are read from the items as they are shown: nothing is kept to update.</summary>
            public void ValuesChanged()
            {
            }

            #endregion

            private Row NewRow(DataSource.Record record)
            {
                Row row = new Row(this, record);
                for (int i = 0; i < record.Items.Count; i++)
                    row.Cells.Add(new Cell(this, row, record.Items[i]));
                if (Columns.Count < record.Items.Count)
                    Columns.Reset(record.Items.Count);
                return row;
            }

            /// <summary>The index of the record of a row in the data source.</summary>
            internal int RecordIndex(Row row)
            {
                if (dataSource != null)
                    for (int i = 0; i < dataSource.Records.Count; i++)
                        if (dataSource.Records[i] == row.Record)
                            return i;
                return -1;
            }
        }

        /// <summary>The cells of a table element by row and column.</summary>
        public sealed class CellsGrid
        {
            readonly TableElement owner;

            internal CellsGrid(TableElement owner)
            {
                this.owner = owner;
            }

            public Cell this[int row, int column]
            {
                get { return owner.Rows[row][column]; }
            }
        }
    }
}
