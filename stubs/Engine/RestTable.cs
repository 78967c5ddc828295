// Stand-in for the native engine's table object (behind McTable): the rows and columns with
// their sizes and sections, the cells with their text and format, the merged ranges, and the
// rules that keep them together when rows and columns come and go. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using RectRange = Pelvira.Symbols.Tables.McTable.RectRange;

namespace Pelvira.Engine
{
	/// <summary>
	/// A table of the engine: rows and columns numbered from 0; the default cell holds the format
	/// that new cells start with.
	/// </summary>
	internal sealed class NativeTable
	{
		/// <summary>The text and format of one cell.</summary>
		[Serializable]
		public sealed class CellData
		{
			public string Text = "", Formula = "", Comment = "", TextStyle = "";
			public HorizTextAlign HorizAlign;
			public VertTextAlign VertAlign;
			public HorizontalFitsEnum HorzFit;
			public VerticalFitsEnum VertFit;
			public double TextHeight = 2.5, TextScale = 1.0, TextIndent = 1.0, TextAngle, TextOblique;
			public int TextWeight;
			public Color TextColor = Color.Black;
			public Color FillColor = Cell.FillColorNone;
			public CellFormatEnum Type;
			public CellPrecisionEnum Precision = CellPrecisionEnum.Auto;
			public bool Zeros, Enabled = true, ReadOnly, Wipeout;
			/// <summary>Lineweight and colour of the four sides: left, top, right, bottom.</summary>
			public int[] BorderWeights = { -1, -1, -1, -1 };
			public Color[] BorderColors = { Cell.BorderColorDefault, Cell.BorderColorDefault, Cell.BorderColorDefault, Cell.BorderColorDefault };
			public McObjectId BlockId;
			public string BlockName = "", BlockFileName = "";
			[NonSerialized] public ICollection<EntityGeometry> Graphics;

			/// <summary>A copy with the format; the text, formula and comment only when asked.</summary>
			public CellData Copy(bool withContent)
			{
			CellData copy = (CellData)MemberwiseClone();
			copy.BorderWeights = (int[])BorderWeights.Clone();
			copy.BorderColors = (Color[])BorderColors.Clone();
			if (!withContent)
			{
				copy.Text = copy.Formula = copy.Comment = "";
			}
			return copy;
			}
		}

		/// <summary>Height and section of a row, or width and visibility of a column.</summary>
		[Serializable]
		public sealed class LineData
		{
			public double Size;
			public bool Hidden;
			public SectionTypeEnum Section = SectionTypeEnum.None;

			public LineData Copy()
			{
			return (LineData)MemberwiseClone();
			}
		}

		public const double DefaultRowHeight = 8.0, DefaultColumnWidth = 30.0;

		public CellData defaultCell = new CellData();
		/// <summary>Cells by row, then by column.</summary>
		public List<List<CellData>> cells = new List<List<CellData>>();
		public List<LineData> rows = new List<LineData>();
		public List<LineData> columns = new List<LineData>();
		public List<RectRange> merged = new List<RectRange>();

		public CellData Data(int row, int col)
		{
			if (row == -1 && col == -1)
				return defaultCell;
			if (row < 0 || row >= rows.Count || col < 0 || col >= columns.Count)
				throw new ArgumentOutOfRangeException(row < 0 || row >= rows.Count ? "row" : "column", "No cell " + row + ", " + col + " in a table of " + rows.Count + " rows and " + columns.Count + " columns.");
			return cells[row][col];
		}

		/// <summary>Merges the range (merge) or splits the merged ranges that have a cell in it.</summary>
		public bool Merge(RectRange range, bool merge)
		{
			if (!Valid(range))
				return false;
			merged.RemoveAll(r => r.Intersects(range));
			if (merge && (range.Left != range.Right || range.Top != range.Bottom))
				merged.Add(range);
			return true;
		}

		private bool Valid(RectRange r)
		{
			return r.Left >= 0 && r.Top >= 0 && r.Left <= r.Right && r.Top <= r.Bottom && r.Right < columns.Count && r.Bottom < rows.Count;
		}

		/// <summary>
		/// Inserts count rows (or columns) at index, each a copy of the given cells or new ones of
		/// the default format. Merged ranges below (right of) the place move on; a range that the
		/// place cuts grows.
		/// </summary>
		public void Insert(bool isRow, int index, int count, Func<int, LineData> line, Func<int, int, CellData> cell)
		{
			List<LineData> lines = isRow ? rows : columns;
			for (int i = 0; i < count; i++)
			{
				lines.Insert(index + i, line(i));
				if (isRow)
				{
					List<CellData> newRow = new List<CellData>();
					for (int c = 0; c < columns.Count; c++)
						newRow.Add(cell(i, c));
					cells.Insert(index + i, newRow);
				}
				else
				{
					for (int r = 0; r < rows.Count; r++)
						cells[r].Insert(index + i, cell(i, r));
				}
			}
			for (int m = 0; m < merged.Count; m++)
			{
				RectRange r = merged[m];
				if (isRow)
				{
					if (r.Top >= index) r.Top += count;
					if (r.Bottom >= index) r.Bottom += count;
				}
				else
				{
					if (r.Left >= index) r.Left += count;
					if (r.Right >= index) r.Right += count;
				}
				merged[m] = r;
			}
		}

		/// <summary>Removes count rows (or columns) from index; merged ranges shrink or go.</summary>
		public bool Remove(bool isRow, int index, int count)
		{
			List<LineData> lines = isRow ? rows : columns;
			if (index < 0 || count < 0 || index + count > lines.Count)
				return false;
			lines.RemoveRange(index, count);
			if (isRow)
				cells.RemoveRange(index, count);
			else
				foreach (List<CellData> row in cells)
					row.RemoveRange(index, count);
			int last = index + count - 1;
			for (int m = merged.Count - 1; m >= 0; m--)
			{
				RectRange r = merged[m];
				int from = isRow ? r.Top : r.Left, to = isRow ? r.Bottom : r.Right;
				int newFrom = from > last ? from - count : Math.Min(from, index);
				int newTo = to > last ? to - count : Math.Min(to, index - 1);
				if (isRow) { r.Top = newFrom; r.Bottom = newTo; } else { r.Left = newFrom; r.Right = newTo; }
				if (newTo < newFrom || (r.Left == r.Right && r.Top == r.Bottom))
					merged.RemoveAt(m);
				else
					merged[m] = r;
			}
			return true;
		}

		public bool CopyLines(bool isRow, int from, int to, int count, bool withContent, int times)
		{
			List<LineData> lines = isRow ? rows : columns;
			if (from < 0 || count <= 0 || from + count > lines.Count || to > lines.Count)
				return false;
			if (to < 0)
				to = lines.Count;
			LineData[] sourceLines = lines.GetRange(from, count).ToArray();
			CellData[][] source = new CellData[count][];
			for (int i = 0; i < count; i++)
				source[i] = isRow ? cells[from + i].ToArray() : cells.Select(r => r[from + i]).ToArray();
			Insert(isRow, to, count * times, i => sourceLines[i % count].Copy(), (i, j) => source[i % count][j].Copy(withContent));
			return true;
		}

	}
}
