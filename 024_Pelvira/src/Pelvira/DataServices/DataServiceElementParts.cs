using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pelvira.Engine;
using Pelvira.Graphics;

namespace Pelvira.DataServices
{
  // What 008 asks of the data service's elements and tables: an element's first tables, documents
  // by name, comment, kind and preview; a column by its name, the number of a row and of a table
  // (the code of a row of sizes, "table:row").
  public partial class Element
  {
    private static readonly ConditionalWeakTable<DataElement, ElementParts> parts = new ConditionalWeakTable<DataElement, ElementParts>();

    private sealed class ElementParts
    {
      public string Comment = "";
      public ElementCustomType CustomType = ElementCustomType.Custom;
    }

    /// <summary>The data table of the element at an index, or null.</summary>
    public DBTable GetDataTable(int index)
    {
      List<DataTable> tables = DataTable.Of(Native);
      return index >= 0 && index < tables.Count ? new DBTable(tables[index]) : null;
    }

    /// <summary>The document of the element with a system name, or null.</summary>
    public Document GetDocumentBySysName(string sysName)
    {
      DataDocument document = Native.Documents.Find(d => d.SysName == sysName);
      return document == null ? null : new Document(document);
    }

    /// <summary>The comment of the element (the text shown after its name).</summary>
    public string Comment
    {
      get { return parts.GetOrCreateValue(Native).Comment; }
      set { parts.GetOrCreateValue(Native).Comment = value ?? ""; }
    }

    /// <summary>The kind of the element's objects.</summary>
    public ElementCustomType CustomType
    {
      get { return parts.GetOrCreateValue(Native).CustomType; }
      set { parts.GetOrCreateValue(Native).CustomType = value; }
    }

    /// <summary>The picture that shows the element, or null.</summary>
    public McCxImage GetPreview()
    {
      return Native.Preview as McCxImage;
    }
  }

  public partial class DBTable
  {
    /// <summary>The index of the column with a name, or -1.</summary>
    public int GetColIdxByName(string name)
    {
      return Native.Columns.FindIndex(column => column.strName == name);
    }

    /// <summary>The number of a loaded row: its place among the stored rows, from 1.</summary>
    public int GetRowID(int row)
    {
      return Native.Rows.IndexOf(Native.Loaded[row]) + 1;
    }

    /// <summary>The number of the table: its place among its element's tables, from 0 (a parameter code names its element's first table "0:").</summary>
    public int TableID
    {
      get
      {
        foreach (DataElement element in DataService.Elements(DataService.Root, true))
        {
          int index = DataTable.Of(element).IndexOf(Native);
          if (index >= 0)
            return index;
        }
        return -1;
      }
    }
  }
}
