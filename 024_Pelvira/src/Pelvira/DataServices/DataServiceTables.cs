using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The data tables of the data service's elements (a library part's sizes), on the engine's
  // tables: the rows are read once loaded, in storage order or sorted by a column.
  public partial class DBTable
  {
    internal unsafe DBTable(DataTable table)
    {
      m_dwOwnerThreadID = Module1.GetCurrentThreadId();
      m_pTable = NativeObjects.New<IDBTable>(table);
    }

    private unsafe DataTable Native
    {
      get { return (DataTable)NativeObjects.Get(m_pTable); }
    }

    public int ColumnCount
    {
      get { return Native.Columns.Count; }
    }

    /// <summary>The number of rows loaded.</summary>
    public int RowsCount
    {
      get { return Native.Loaded.Count; }
    }

    /// <summary>The name, description and value type of a column.</summary>
    public DBTableColumnInfo getColData(int column)
    {
      DBTableColumnInfo info = Native.Columns[column];
      return new DBTableColumnInfo { strName = info.strName, strDesc = info.strDesc, lRID_Description = info.lRID_Description, lValueType = info.lValueType };
    }

    /// <summary>Loads every row, in storage order.</summary>
    public bool LoadAll()
    {
      Native.Loaded = new List<object[]>(Native.Rows);
      return true;
    }

    /// <summary>Puts the loaded rows back in storage order.</summary>
    public void ResetSorting()
    {
      DataTable table = Native;
      table.Loaded = table.Rows.Where(table.Loaded.Contains).ToList();
    }

    /// <summary>Sorts the loaded rows by the values of a column (rows of equal values keep their order).</summary>
    public void SortBy(int column)
    {
      DataTable table = Native;
      table.Loaded = table.Loaded.OrderBy(row => row[column], Comparer<object>.Create(CompareValues)).ToList();
    }

    /// <summary>The value of a cell of a loaded row.</summary>
    public object GetCell(int row, int column)
    {
      return Native.Loaded[row][column];
    }

    /// <summary>Values of one type by their order, others by their text.</summary>
    private static int CompareValues(object a, object b)
    {
      if (a is IComparable && b != null && a.GetType() == b.GetType())
        return ((IComparable)a).CompareTo(b);
      return string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b));
    }
  }

  public partial class Element
  {
    /// <summary>The data tables of the element.</summary>
    public ICollection<DBTable> GetDataTables()
    {
      return DataTable.Of(Native).ConvertAll(table => new DBTable(table));
    }
  }

  public partial class Connection
  {
    /// <summary>Whether the data service can be read: the engine's is there as long as the host runs.</summary>
    public bool IsOpen
    {
      get { return DataService.Root != null; }
    }
  }
}
