using System;
using Renlelia.DataSources;

namespace Renlelia.Entities
{
    public partial class Table
    {
        /// <summary>A cell of a table element: the item of a record that it shows, and its format.</summary>
        public sealed class Cell
        {
            readonly Row row;

            internal Cell(TableElement owner, Row row, DataSource.Item content)
            {
                Owner = owner;
                this.row = row;
                Content = content;
                Format = new CellFormat();
            }

            public TableElement Owner { get; private set; }

            public DataSource.Item Content { get; private set; }

            public CellFormat Format { get; private set; }

            public object Tag { get; set; }

            /// <summary>The index in the data source of the record that the cell shows.</summary>
            public int RecordIndex
            {
                get { return Owner.RecordIndex(row); }
            }
        }

        /// <summary>How the content of a cell is placed in it.</summary>
        [Serializable]
        public sealed class CellFormat
        {
            public Pelvira.Text.HorizontalAlignment HorizontalAlignment { get; set; }

            public Pelvira.Text.VerticalAlignment VerticalAlignment { get; set; }
        }

        public enum SortOrder
        {
            Ascending,
            Descending
        }

        /// <summary>The order of rows by the values of a column.</summary>
        public sealed class SortRule
        {
            public SortRule(SortOrder order, int column)
            {
                Order = order;
                Column = column;
            }

            public SortOrder Order { get; private set; }

            public int Column { get; private set; }
        }
    }
}
