/*
 * Holds a fixed grid of recordsCount by recordSize items, each created up front and owned by this
 * source. Records lazily builds a RecordCollection whose records and item collections fetch items
 * from that grid by index, so they hand out the same Item objects. The collection is not
 * serialized, so after deserialization it is rebuilt on first access.
 */
using System;
using Renlelia.Types;


namespace Renlelia.DataSources
{
    [Serializable]
    public sealed class SimpleDataSource : DataSource
    {
        public SimpleDataSource(IDataSourceOwner owner, int recordsCount, int recordSize)
            : base(owner)
        {
            rows = recordsCount;
            columns = recordSize;
            items = new Item[recordsCount, recordSize];

            for(int rec = 0; rec < recordsCount; rec++)
            {
                for(int fld = 0; fld < recordSize; fld++)
                {
                    items[rec, fld] = new Item(this);
                }
            }
        }


        public override RecordCollection Records
        {
            get
            {
                if(records == null)
                {
                    records = new RecordCollection(rows, delegate(int x)
                    {
                        return new Record(new ItemCollection(columns, delegate(int y)
                        {
                            return items[x, y];
                        }));
                    });
                }

                return records;
            }
        }


        private int rows;
        private int columns;
        private Item[,] items;
        [NonSerialized]
        private RecordCollection records;
    }
}
