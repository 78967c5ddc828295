// Stand-in for Microsoft.Office.Interop.Excel: the interfaces and enums of the Excel COM types that
// 012's Excel import calls. A running Excel is reached through Marshal.GetActiveObject, which finds
// none here, so nothing implements them.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The Excel application.</summary>
    public interface _Application
    {
        /// <summary>What is selected in the active sheet (a Range for cells).</summary>
        object Selection { get; }

        /// <summary>The cells of the active sheet.</summary>
        Range Cells { get; }
    }

    /// <summary>A sheet of a workbook.</summary>
    public interface Worksheet
    {
        Range Cells { get; }
    }

    /// <summary>A range of cells.</summary>
    public interface Range
    {
        /// <summary>The cell of the range at a row and a column (from 1).</summary>
        object this[object RowIndex, object ColumnIndex] { get; }

        /// <summary>The range between two cells.</summary>
        RangeBetween Range { get; }

        Range Rows { get; }

        Range Columns { get; }

        /// <summary>The number of cells, rows or columns of the range.</summary>
        int Count { get; }

        /// <summary>The first row of the range (from 1).</summary>
        int Row { get; }

        /// <summary>The first column of the range (from 1).</summary>
        int Column { get; }

        /// <summary>The merged area that holds the range's first cell.</summary>
        Range MergeArea { get; }

        /// <summary>An XlHAlign.</summary>
        object HorizontalAlignment { get; }

        /// <summary>An XlVAlign.</summary>
        object VerticalAlignment { get; }

        object Value { get; }

        Worksheet Worksheet { get; }

        Range SpecialCells(XlCellType Type, object Value);

        /// <summary>Copies the range to the clipboard (or to a destination range).</summary>
        object Copy(object Destination);
    }

    /// <summary>The ranges of a sheet between two of its cells.</summary>
    public interface RangeBetween
    {
        Range this[object Cell1, object Cell2] { get; }
    }

    public enum XlHAlign
    {
        xlHAlignCenter,
        xlHAlignLeft,
        xlHAlignRight
    }

    public enum XlVAlign
    {
        xlVAlignBottom,
        xlVAlignCenter,
        xlVAlignTop
    }

    public enum XlCellType
    {
        xlCellTypeLastCell
    }

    public enum XlSpecialCellsValue
    {
        xlTextValues
    }
}
