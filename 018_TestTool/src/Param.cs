/*
 * Carries the parameters of one marker: a list of key strings, a table object id, a map from
 * column names to integers, string name-value pairs and a row number. The constructor fills each
 * property with an empty collection, a new McObjectId and row zero, so callers can add entries
 * without null checks. Clone builds a copy whose collections are separate from the source.
 */
using Pelvira;
using System;
using System.Collections.Generic;

namespace TestTool
{
    //Параметры маркера: для покраски маркера требуются имя таблицы, ключ запроса и имя столбца.
    public class Param : ICloneable
    {
        private List<string> _key;
        private McObjectId _table;
        private Dictionary<string, int> _column;
        private Dictionary<string, string> _value;
        private int _row;
        public List<string> Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public McObjectId Table
        {
            get { return _table; }
            set { _table = value; }
        }
        public Dictionary<string, int> Column
        {
            get { return _column; }
            set { _column = value; }
        }
        public Dictionary<string, string> Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }
        public Param()
        {
            Key = new List<string>();
            Table = new McObjectId();
            Column = new Dictionary<string, int>();
            Value = new Dictionary<string,string>();
            Row = 0;
        }
        public Object Clone()
        {
            // The list and both dictionaries are rebuilt, so adding or removing entries in a clone
            // leaves the source unchanged; the strings inside are shared. Key, Column and Value
            // must not be null here, since these copying constructors reject null.
            List<string> key = new List <string> (Key);
            McObjectId table = Table;
            Dictionary<string, int> column = new Dictionary <string, int> (Column);
            Dictionary<string, string> value = new Dictionary <string, string> (Value);
            int row = Row;
            return new Param
            {
                Key = key,
                Table = table,
                Column = column,
                Value = value,
                Row = row
            };
        }
    }
}
