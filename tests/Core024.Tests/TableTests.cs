/*
 * Tests of the table symbol: cell values, copying of rows and columns, merged ranges, borders and
 * cell addresses. The helper Table fills each cell with its own "row,column", so after rows or
 * columns are inserted or deleted a test can read where a cell's content went. Only the first test
 * puts tables into a drawing; the others work on tables kept out of it.
 */
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Xunit;

namespace Core024.Tests
{
	/// <summary>
	/// Being in the xUnit "host" collection keeps these tests from running in parallel with the
	/// other classes that share the one native host.
	/// </summary>
	[Collection("host")]
	public class TableTests
	{
		/// <summary>
		/// A table put in the drawing (added, as 018's test tables are, or placed at a typed point)
		/// is found again by its id with its cells: the test commands write their results into it.
		/// </summary>
		[Fact]
		public void ATableInTheDrawingKeepsItsCellsWhenFoundByItsId()
		{
			NativeHost.Start();
			Database.Reset();
			Database.NewDocument("Drawing1.dwg");
			McTable table = Table(2, 2);
			table.DbEntity.Layer = "0";
			Assert.True(table.DbEntity.AddToCurrentDocument());
			McObjectId id = table.ID;
			McTable found = id.GetObject() as McTable;
			// The edit goes through the object found by id, and the next GetObject reads it back
			// as "1,1" + ";0x1A".
			found[1, 1].Value = found[1, 1].Value + ";0x1A";
			Assert.Equal("1,1;0x1A", (id.GetObject() as McTable)[1, 1].Value);

			// Prompts go to the string writer; the input holds an empty line and then the point,
			// one line for each PlaceObject call.
			NativeHost.Output = new System.IO.StringWriter();
			NativeHost.Input = new System.IO.StringReader("\n10,20\n");
			McTable placed = Table(1, 1);
			// The first call reads the empty line and aborts; the second reads 10,20, and the
			// origin gets z = 0.
			Assert.Equal(hresult.e_Abort, placed.PlaceObject());
			Assert.Equal(hresult.s_Ok, placed.PlaceObject());
			Assert.Equal(new Point3d(10, 20, 0), (placed.ID.GetObject() as McTable).Origin);
		}

		/// <summary>A table of the given size whose cells hold "row,column".</summary>
		private static McTable Table(int rows, int columns)
		{
			McTable table = new McTable();
			table.Columns.AddRange(0, columns);
			table.Rows.AddRange(0, rows);
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < columns; c++)
					table[r, c].Value = r + "," + c;
			return table;
		}

		[Fact]
		public void NewRowsTakeTheDefaultFormatAndCopiesTheirSourcesFormat()
		{
			McTable table = new McTable();
			table.DefaultCell.HorizontalTextAlign = HorizTextAlign.Center;
			table.DefaultCell.Type = CellFormatEnum.Number;
			// Given index -1, the two columns still reach the empty table, as table[0, 1] shows
			// below.
			table.Columns.AddRange(-1, 2);
			table.Rows.Add();
			Assert.Equal(HorizTextAlign.Center, table[0, 1].HorizontalTextAlign);
			Assert.Equal(CellFormatEnum.Number, table[0, 1].Type);

			table[0, 0].Value = "12.5";
			table[0, 0].Precision = CellPrecisionEnum.Precision2;
			table[0, 0].FillColor = Color.Red;
			table.Rows[0].Height = 12;
			table.Rows[0].SectionType = SectionTypeEnum.ReportData;

			// Rows without text after the last one, then one with it; columns copy alike.
			Assert.True(table.Rows.DuplicateRow(0, -1, 2, false));
			Assert.True(table.Rows.Copy(0));
			// One row, plus the two duplicated without text, plus one copied with its text, gives
			// 4 rows.
			Assert.Equal(4, table.Rows.Count);
			Assert.Equal(new[] { "12.5", "", "", "12.5" }, table.Rows.Select(r => r.Cells[0].Value).ToArray());
			Assert.All(table.Rows, r => Assert.Equal(CellPrecisionEnum.Precision2, r.Cells[0].Precision));
			Assert.All(table.Rows, r => Assert.Equal(Color.Red, r.Cells[0].FillColor));
			Assert.All(table.Rows, r => Assert.Equal(12, r.Height));
			Assert.Equal(SectionTypeEnum.ReportData, table.Rows.Last().SectionType);

			Assert.True(table.Columns.CopyRange(0, 2, 1, true));
			Assert.Equal("12.5", table[0, 2].Value);
			Assert.Equal(table.Columns[0].Width, table.Columns[2].Width);
			// There are only rows 0 to 3, so two rows from row 3 would run past the end.
			Assert.False(table.Rows.CopyRange(3, -1, 2, false));
			Assert.False(table.Rows.Delete(4));
		}

		[Fact]
		public void MergedRangesFollowInsertedAndDeletedRows()
		{
			McTable table = Table(4, 3);
			// The range is left, top, right, bottom, so the Rect gives column 0, row 1, width 2
			// and height 2; cell [2, 2] is outside it.
			Assert.True(table.Merge(new McTable.RectRange(0, 1, 1, 2)));
			Assert.Equal(new Rectangle(0, 1, 2, 2), table[2, 1].Rect);
			Assert.Equal(new Rectangle(2, 2, 1, 1), table[2, 2].Rect);

			// Inserting at 0 moves every row down one, so "0,0" is in row 1 and the merged range
			// covers rows 2 and 3.
			table.Rows.AddRange(0, 1);
			Assert.Equal("0,0", table[1, 0].Value);
			Assert.Equal(new Rectangle(0, 2, 2, 2), table[3, 0].Rect);

			// Deleting one of the two merged rows leaves a range of one row: a plain range again.
			table.Columns.Delete(1);
			Assert.Equal(new Rectangle(0, 2, 1, 2), table[2, 0].Rect);
			table.Rows.Delete(2);
			Assert.Equal(new Rectangle(0, 2, 1, 1), table[2, 0].Rect);
			// The rows are now new, 0, 2 and 3 and the columns 0 and 2, so [2, 1] holds the text
			// of the old cell 2,2.
			Assert.Equal("2,2", table[2, 1].Value);

			table.Merge(new McTable.RectRange(0, 0, 1, 1));
			Assert.True(table.UnMerge(table[1, 1].Rect));
			Assert.Equal(new Rectangle(0, 0, 1, 1), table[0, 0].Rect);
			// After the column delete only columns 0 and 1 are left, so a range reaching column 2
			// fails.
			Assert.False(table.Merge(new McTable.RectRange(0, 0, 2, 0)));
		}

		[Fact]
		public void BordersReadInconsistentWhereSidesDifferAndFallBackToTheDefaultCell()
		{
			McTable table = Table(1, 1);
			Cell cell = table[0, 0];
			table.DefaultCell.SetBorderColor(BorderTypesEnum.All, Color.Blue);
			cell.SetBorderColor(BorderTypesEnum.Top, Color.Green);
			Assert.Equal(Color.Green, cell.GetBorderColor(BorderTypesEnum.Top));
			Assert.Equal(Color.Blue, cell.GetBorderColor(BorderTypesEnum.Vertical));
			Assert.Equal(Cell.BorderColorDefault, cell.GetBorderColor(BorderTypesEnum.Left, false));
			// Top is green and left is blue from the default cell, so the corner reads
			// inconsistent.
			Assert.Equal(Cell.BorderColorInconsistent, cell.GetBorderColor(BorderTypesEnum.TopLeft));

			cell.SetBorderLineweight(BorderTypesEnum.Horizontal, 50);
			table.DefaultCell.SetBorderLineweight(BorderTypesEnum.All, 25);
			Assert.Equal(50, cell.GetBorderLineweight(BorderTypesEnum.Bottom));
			Assert.Equal(25, cell.GetBorderLineweight(BorderTypesEnum.Right));
			// Without the fallback to the default cell, a side that was never set reads -1.
			Assert.Equal(-1, cell.GetBorderLineweight(BorderTypesEnum.Right, false));
		}

		[Fact]
		public void CellAddressesCountColumnsInLetters()
		{
			McTable table = Table(12, 28);
			Assert.Equal("A1", table[0, 0].AddressOfCell());
			Assert.Equal("Z12", table[11, 25].AddressOfCell());
			// Columns 0 to 25 are A to Z and then 26 is AA, so column 27 is AB; the row number is
			// the index plus one.
			Assert.Equal("AB3", table[2, 27].AddressOfCell());
		}
	}
}
