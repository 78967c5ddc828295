namespace Pelvira.Symbols.Tables
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using Pelvira.Geometry;

	/// <summary>
	/// A drawing table: rows and columns of cells, each cell with its text and format, and the
	/// merged ranges. Rows and columns are numbered from 0; the default cell (row and column -1)
	/// holds the format that new cells start with. Cell reads and writes go through Cell.
	/// </summary>
	public partial class McTable
	{
		/// <summary>The text and format of one cell.</summary>
		[Serializable]
		internal sealed class CellData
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
		internal sealed class LineData
		{
			public double Size;
			public bool Hidden;
			public SectionTypeEnum Section = SectionTypeEnum.None;

			public LineData Copy()
			{
				return (LineData)MemberwiseClone();
			}
		}

		/// <summary>A rectangle of cells, its bounds included: columns Left to Right, rows Top to Bottom.</summary>
		[Serializable]
		public struct RectRange
		{
			public int Left, Top, Right, Bottom;

			public RectRange(int left, int top, int right, int bottom)
			{
				Left = left;
				Top = top;
				Right = right;
				Bottom = bottom;
			}

			/// <summary>The range of a cell rectangle (Cell.Rect): X and Y are its column and row.</summary>
			public static implicit operator RectRange(Rectangle rect)
			{
				return new RectRange(rect.Left, rect.Top, rect.Right - 1, rect.Bottom - 1);
			}

			internal bool Contains(int row, int col)
			{
				return row >= Top && row <= Bottom && col >= Left && col <= Right;
			}

			internal bool Intersects(RectRange other)
			{
				return other.Left <= Right && other.Right >= Left && other.Top <= Bottom && other.Bottom >= Top;
			}
		}

		internal const double DefaultRowHeight = 8.0, DefaultColumnWidth = 30.0;

		internal CellData defaultCell = new CellData();
		/// <summary>Cells by row, then by column.</summary>
		internal List<List<CellData>> cells = new List<List<CellData>>();
		internal List<LineData> rows = new List<LineData>();
		internal List<LineData> columns = new List<LineData>();
		internal List<RectRange> merged = new List<RectRange>();

		public McTable()
		{
		}

		public Cell this[int row, int column]
		{
			get
			{
				Data(row, column);
				return new Cell(column, row, this);
			}
		}

		/// <summary>The format that new cells take; changing it changes no existing cell.</summary>
		public Cell DefaultCell
		{
			get { return new Cell(-1, -1, this); }
		}

		public RowsCollection Rows
		{
			get { return new RowsCollection(this); }
		}

		public ColumnsCollection Columns
		{
			get { return new ColumnsCollection(this); }
		}

		internal CellData Data(int row, int col)
		{
			if (row == -1 && col == -1)
				return defaultCell;
			if (row < 0 || row >= rows.Count || col < 0 || col >= columns.Count)
				throw new ArgumentOutOfRangeException(row < 0 || row >= rows.Count ? "row" : "column", "No cell " + row + ", " + col + " in a table of " + rows.Count + " rows and " + columns.Count + " columns.");
			return cells[row][col];
		}

		/// <summary>Merges the cells of the range into one; ranges that it overlaps are split first.</summary>
		public bool Merge(RectRange range)
		{
			if (!Valid(range))
				return false;
			merged.RemoveAll(r => r.Intersects(range));
			if (range.Left != range.Right || range.Top != range.Bottom)
				merged.Add(range);
			return true;
		}

		/// <summary>Splits every merged range that has a cell in the range.</summary>
		public bool UnMerge(RectRange range)
		{
			if (!Valid(range))
				return false;
			merged.RemoveAll(r => r.Intersects(range));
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
		internal void Insert(bool isRow, int index, int count, Func<int, LineData> line, Func<int, int, CellData> cell)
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
		internal bool Remove(bool isRow, int index, int count)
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

		internal bool CopyLines(bool isRow, int from, int to, int count, bool withContent, int times)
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

		// The members that Cell reads and writes: cell text and its format.
		internal string GetCellText(int row, int col) { return Data(row, col).Text; }
		internal void SetCellText(int row, int col, string value) { Data(row, col).Text = value ?? ""; }
		internal string GetCellFormula(int row, int col) { return Data(row, col).Formula; }
		internal void SetCellFormula(int row, int col, string value) { Data(row, col).Formula = value ?? ""; }
		internal string GetCellComment(int row, int col) { return Data(row, col).Comment; }
		internal void SetCellComment(int row, int col, string value) { Data(row, col).Comment = value ?? ""; }
		internal double GetColumnWidth(int col) { return col < 0 ? DefaultColumnWidth : columns[col].Size; }
		internal double GetRowHeight(int row) { return row < 0 ? DefaultRowHeight : rows[row].Size; }
		internal HorizTextAlign GetCellHorizAlign(int row, int col) { return Data(row, col).HorizAlign; }
		internal void SetCellHorizAlign(HorizTextAlign value, int row, int col) { Data(row, col).HorizAlign = value; }
		internal VertTextAlign GetCellVertAlign(int row, int col) { return Data(row, col).VertAlign; }
		internal void SetCellVertAlign(VertTextAlign value, int row, int col) { Data(row, col).VertAlign = value; }
		internal HorizontalFitsEnum GetCellHorzFit(int row, int col) { return Data(row, col).HorzFit; }
		internal void SetCellHorzFit(HorizontalFitsEnum value, int row, int col) { Data(row, col).HorzFit = value; }
		internal VerticalFitsEnum GetCellVertFit(int row, int col) { return Data(row, col).VertFit; }
		internal void SetCellVertFit(VerticalFitsEnum value, int row, int col) { Data(row, col).VertFit = value; }
		internal string GetCellTextStyle(int row, int col) { return Data(row, col).TextStyle; }
		internal void SetCellTextStyle(string value, int row, int col) { Data(row, col).TextStyle = value ?? ""; }
		internal double GetCellTextHeight(int row, int col) { return Data(row, col).TextHeight; }
		internal void SetCellTextHeight(double value, int row, int col) { Data(row, col).TextHeight = value; }
		internal double GetCellTextScale(int row, int col) { return Data(row, col).TextScale; }
		internal void SetCellTextScale(double value, int row, int col) { Data(row, col).TextScale = value; }
		internal double GetCellTextIndent(int row, int col) { return Data(row, col).TextIndent; }
		internal void SetCellTextIndent(double value, int row, int col) { Data(row, col).TextIndent = value; }
		internal int GetCellTextWeight(int row, int col) { return Data(row, col).TextWeight; }
		internal void SetCellTextWeight(int value, int row, int col) { Data(row, col).TextWeight = value; }
		internal Color GetCellTextColor(int row, int col) { return Data(row, col).TextColor; }
		internal void SetCellTextColor(Color value, int row, int col) { Data(row, col).TextColor = value; }
		internal double GetCellTextAngle(int row, int col) { return Data(row, col).TextAngle; }
		internal void SetCellTextAngle(double value, int row, int col) { Data(row, col).TextAngle = value; }
		internal double GetCellTextOblique(int row, int col) { return Data(row, col).TextOblique; }
		internal Color GetCellFillColor(int row, int col) { return Data(row, col).FillColor; }
		internal void SetCellFillColor(int row, int col, Color value) { Data(row, col).FillColor = value; }
		internal CellFormatEnum GetCellType(int row, int col) { return Data(row, col).Type; }
		internal void SetCellType(int row, int col, CellFormatEnum value) { Data(row, col).Type = value; }
		internal CellPrecisionEnum GetCellPrecision(int row, int col) { return Data(row, col).Precision; }
		internal void SetCellPrecision(int row, int col, CellPrecisionEnum value) { Data(row, col).Precision = value; }
		internal bool GetCellZeros(int row, int col) { return Data(row, col).Zeros; }
		internal void SetCellZeros(int row, int col, bool value) { Data(row, col).Zeros = value; }
		internal bool GetCellEnabled(int row, int col) { return Data(row, col).Enabled; }
		internal void SetCellEnabled(int row, int col, bool value) { Data(row, col).Enabled = value; }
		internal bool GetCellReadOnly(int row, int col) { return Data(row, col).ReadOnly; }
		internal bool GetCellWipeout(int row, int col) { return Data(row, col).Wipeout; }
		internal void SetCellWipeout(int row, int col, bool value) { Data(row, col).Wipeout = value; }

		/// <summary>Gives the cell the default format and no text.</summary>
		internal bool ResetCell(int row, int col)
		{
			Data(row, col);
			cells[row][col] = defaultCell.Copy(false);
			return true;
		}

		/// <summary>The sides of a border mask, as indexes left, top, right, bottom.</summary>
		private static IEnumerable<int> Sides(BorderTypesEnum borders)
		{
			for (int side = 0; side < 4; side++)
				if (((int)borders & (1 << side)) != 0)
					yield return side;
		}

		/// <summary>
		/// The lineweight of the sides; with effective, a side left at the default (-1) reads the
		/// default cell's.
		/// </summary>
		internal int GetCellBorderAbs(int row, int col, BorderTypesEnum borders, bool effective)
		{
			CellData data = Data(row, col);
			int side = Sides(borders).First();
			int weight = data.BorderWeights[side];
			return effective && weight == -1 ? defaultCell.BorderWeights[side] : weight;
		}

		internal bool SetCellBorderAbs(BorderTypesEnum borders, int row, int col, int lineWeight)
		{
			CellData data = Data(row, col);
			foreach (int side in Sides(borders))
				data.BorderWeights[side] = lineWeight;
			return true;
		}

		/// <summary>
		/// The colour of the sides; BorderColorInconsistent where they differ. With effective, a
		/// side left at BorderColorDefault reads the default cell's.
		/// </summary>
		internal Color GetCellColorAbs(int row, int col, BorderTypesEnum borders, bool effective)
		{
			CellData data = Data(row, col);
			Color[] colors = Sides(borders).Select(side => effective && data.BorderColors[side] == Cell.BorderColorDefault ? defaultCell.BorderColors[side] : data.BorderColors[side]).Distinct().ToArray();
			return colors.Length == 1 ? colors[0] : Cell.BorderColorInconsistent;
		}

		internal bool SetCellColorAbs(int row, int col, BorderTypesEnum borders, Color color)
		{
			CellData data = Data(row, col);
			foreach (int side in Sides(borders))
				data.BorderColors[side] = color;
			return true;
		}

		internal bool SetCellGraphics(int row, int col, ICollection<EntityGeometry> geoms, bool shrink, bool objectStyle = false)
		{
			Data(row, col).Graphics = geoms;
			return true;
		}

		/// <summary>The address as in a spreadsheet: column letters, then the row from 1 ("B3").</summary>
		internal string AddressOfCell(int row, int col)
		{
			string letters = "";
			for (int n = col + 1; n > 0; n = (n - 1) / 26)
				letters = (char)('A' + (n - 1) % 26) + letters;
			return letters + (row + 1);
		}

		internal McObjectId GetEmbededBlockId(int row, int col) { return Data(row, col).BlockId; }
		internal string GetEmbededBlockName(int row, int col) { return Data(row, col).BlockName; }
		internal string GetEmbededBlockFileName(int row, int col) { return Data(row, col).BlockFileName; }

		internal bool SetCellBlockAbs(int row, int col, McObjectId id)
		{
			Data(row, col).BlockId = id;
			return true;
		}

		internal bool SetCellBlockAbs(int row, int col, string name, string fileName)
		{
			CellData data = Data(row, col);
			data.BlockName = name ?? "";
			data.BlockFileName = fileName ?? "";
			return true;
		}

		/// <summary>The graphics marker of a cell: its place in the table, row by row, from 1.</summary>
		internal int GetGSMarkerOfCell(int row, int col)
		{
			Data(row, col);
			return row * columns.Count + col + 1;
		}

		/// <summary>The cells that the cell covers: its merged range, or the cell alone (X column, Y row).</summary>
		internal Rectangle GetCellRectAbs(int row, int col)
		{
			Data(row, col);
			foreach (RectRange r in merged)
				if (r.Contains(row, col))
					return new Rectangle(r.Left, r.Top, r.Right - r.Left + 1, r.Bottom - r.Top + 1);
			return new Rectangle(col, row, 1, 1);
		}

		/// <summary>A row or a column of the table.</summary>
		public abstract class Line
		{
			internal readonly McTable table;
			internal readonly int index;
			private readonly List<LineData> lines;

			internal Line(McTable table, int index, bool isRow)
			{
				this.table = table;
				this.index = index;
				lines = isRow ? table.rows : table.columns;
			}

			internal LineData Data { get { return lines[index]; } }

			public bool Hidden
			{
				get { return Data.Hidden; }
				set { Data.Hidden = value; }
			}
		}

		public class Row : Line
		{
			internal Row(McTable table, int index) : base(table, index, true) { }

			public int RowIndex { get { return index; } }

			public double Height
			{
				get { return Data.Size; }
				set { Data.Size = value; }
			}

			public SectionTypeEnum SectionType
			{
				get { return Data.Section; }
				set { Data.Section = value; }
			}

			public IList<Cell> Cells
			{
				get { return Enumerable.Range(0, table.columns.Count).Select(c => table[index, c]).ToList().AsReadOnly(); }
			}
		}

		public class Column : Line
		{
			internal Column(McTable table, int index) : base(table, index, false) { }

			public int ColumnIndex { get { return index; } }

			public double Width
			{
				get { return Data.Size; }
				set { Data.Size = value; }
			}

			public IList<Cell> Cells
			{
				get { return Enumerable.Range(0, table.rows.Count).Select(r => table[r, index]).ToList().AsReadOnly(); }
			}
		}

		/// <summary>
		/// The rows (or columns) of the table. An index of -1 where rows go in means after the
		/// last; copies take the format of their source, and its text when withContent is true.
		/// </summary>
		public abstract class LinesCollection<T> : IEnumerable<T>
		{
			internal readonly McTable table;
			private readonly bool isRow;

			internal LinesCollection(McTable table, bool isRow)
			{
				this.table = table;
				this.isRow = isRow;
			}

			internal abstract T Make(int index);

			private List<LineData> Lines { get { return isRow ? table.rows : table.columns; } }

			public int Count { get { return Lines.Count; } }

			public T this[int index]
			{
				get
				{
					if (index < 0 || index >= Count)
						throw new ArgumentOutOfRangeException("index");
					return Make(index);
				}
			}

			public T First() { return this[0]; }

			public T Last() { return this[Count - 1]; }

			public bool Add()
			{
				return AddRange(-1, 1);
			}

			/// <summary>Inserts count new rows of the default format before index.</summary>
			public bool AddRange(int index, int count)
			{
				if (index < 0)
					index = Count;
				if (index > Count || count < 0)
					return false;
				double size = isRow ? DefaultRowHeight : DefaultColumnWidth;
				table.Insert(isRow, index, count, i => new LineData { Size = size }, (i, j) => table.defaultCell.Copy(false));
				return true;
			}

			public bool Delete(int index)
			{
				return table.Remove(isRow, index, 1);
			}

			public bool DeleteRange(int index, int count)
			{
				return table.Remove(isRow, index, count);
			}

			/// <summary>Puts a copy of the row right after it.</summary>
			public bool Copy(int index, bool withContent = true)
			{
				return table.CopyLines(isRow, index, index + 1, 1, withContent, 1);
			}

			/// <summary>Puts copies of count rows from index from at index to.</summary>
			public bool CopyRange(int from, int to, int count, bool withContent)
			{
				return table.CopyLines(isRow, from, to, count, withContent, 1);
			}

			/// <summary>Puts count copies of the row at index to.</summary>
			public bool DuplicateRow(int from, int to, int count, bool withContent)
			{
				return table.CopyLines(isRow, from, to, 1, withContent, count);
			}

			public IEnumerator<T> GetEnumerator()
			{
				for (int i = 0; i < Count; i++)
					yield return Make(i);
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		public class RowsCollection : LinesCollection<Row>
		{
			internal RowsCollection(McTable table) : base(table, true) { }

			internal override Row Make(int index) { return new Row(table, index); }
		}

		public class ColumnsCollection : LinesCollection<Column>
		{
			internal ColumnsCollection(McTable table) : base(table, false) { }

			internal override Column Make(int index) { return new Column(table, index); }
		}
	}
}
