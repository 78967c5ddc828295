/*
 * Header row model: keeps the column list and copies each column's Caption into CellsValues in
 * column order, so header cell i labels column i.
 */
using System.Collections.Generic;

namespace MyControls.TableTreeView
{
    public class TableTreeViewHeader
    {
        public int Height;
        public List<string> CellsValues;
        public List<TableTreeViewColumn> DataColumns;

        internal TableTreeViewHeader(List<TableTreeViewColumn> dataColumns)
        {
            this.DataColumns = dataColumns;
            CellsValues = new List<string>();
            for(int i=0;i<this.DataColumns.Count;i++)
            {
                CellsValues.Add(DataColumns[i].Caption);
            }
        }
    }
}
