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
	public partial class McTable : Pelvira.DatabaseServices.McEntity
	{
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

		/// <summary>The engine's table that this wrapper shows.</summary>
		internal Pelvira.Engine.NativeTable Native;

		/// <summary>The class id of tables.</summary>
		public static readonly Guid TypeID = new Guid("6C0E5A1D-7E32-4C6B-9A53-1D2B3F4A5E70");

		/// <summary>A new, empty table: not yet in a document.</summary>
		public unsafe McTable()
		{
			Native = new Pelvira.Engine.NativeTable();
			Pelvira.Engine.DrawingObject native = new Pelvira.Engine.DrawingObject(this, TypeID);
			// the engine's table has a title among its object properties (008's specifications set it)
			native.Properties((int)McProperties.PropertyType.Object)["Title"] = "";
			m_pPtr = (IMcObject*)native.Native;
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The insertion point of the table: its top left corner.</summary>
		public Point3d Origin;

		/// <summary>Asks for the insertion point and puts the table there, in the current document (a table in it already is moved).</summary>
		public override hresult PlaceObject(PlaceFlags lInsertType)
		{
			Pelvira.DatabaseServices.InputResult point = new Pelvira.DatabaseServices.InputJig().GetPoint("Insertion point:");
			if (point.Result != Pelvira.DatabaseServices.InputResult.ResultCode.Normal)
				return hresult.e_Abort;
			Origin = point.Point;
			return !ID.IsNull || DbEntity.AddToCurrentDocument() ? hresult.s_Ok : hresult.e_Fail;
		}

		/// <summary>The bounds of the table: its columns' width to the right of its origin, its rows' height below it.</summary>
		internal BoundBlock Bounds
		{
			get
			{
				double width = Enumerable.Range(0, Native.columns.Count).Sum(col => GetColumnWidth(col));
				double height = Enumerable.Range(0, Native.rows.Count).Sum(row => GetRowHeight(row));
				return new BoundBlock(new Point3d(Origin.X, Origin.Y - height, Origin.Z), new Point3d(Origin.X + width, Origin.Y, Origin.Z));
			}
		}

		internal Pelvira.Engine.NativeTable.CellData Data(int row, int col)
		{
			return Native.Data(row, col);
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

		/// <summary>Merges the cells of the range into one; ranges that it overlaps are split first.</summary>
		public bool Merge(RectRange range)
		{
			return Native.Merge(range, true);
		}

		/// <summary>Splits every merged range that has a cell in the range.</summary>
		public bool UnMerge(RectRange range)
		{
			return Native.Merge(range, false);
		}

		// The members that Cell reads and writes: cell text and its format.
		internal string GetCellText(int row, int col) { return Data(row, col).Text; }
		public void SetCellText(int row, int col, string value) { Data(row, col).Text = value ?? ""; }
		internal string GetCellFormula(int row, int col) { return Data(row, col).Formula; }
		internal void SetCellFormula(int row, int col, string value) { Data(row, col).Formula = value ?? ""; }
		internal string GetCellComment(int row, int col) { return Data(row, col).Comment; }
		internal void SetCellComment(int row, int col, string value) { Data(row, col).Comment = value ?? ""; }
		internal double GetColumnWidth(int col) { return col < 0 ? Pelvira.Engine.NativeTable.DefaultColumnWidth : Native.columns[col].Size; }
		internal double GetRowHeight(int row) { return row < 0 ? Pelvira.Engine.NativeTable.DefaultRowHeight : Native.rows[row].Size; }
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
			Native.cells[row][col] = Native.defaultCell.Copy(false);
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
			Pelvira.Engine.NativeTable.CellData data = Data(row, col);
			int side = Sides(borders).First();
			int weight = data.BorderWeights[side];
			return effective && weight == -1 ? Native.defaultCell.BorderWeights[side] : weight;
		}

		internal bool SetCellBorderAbs(BorderTypesEnum borders, int row, int col, int lineWeight)
		{
			Pelvira.Engine.NativeTable.CellData data = Data(row, col);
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
			Pelvira.Engine.NativeTable.CellData data = Data(row, col);
			Color[] colors = Sides(borders).Select(side => effective && data.BorderColors[side] == Cell.BorderColorDefault ? Native.defaultCell.BorderColors[side] : data.BorderColors[side]).Distinct().ToArray();
			return colors.Length == 1 ? colors[0] : Cell.BorderColorInconsistent;
		}

		internal bool SetCellColorAbs(int row, int col, BorderTypesEnum borders, Color color)
		{
			Pelvira.Engine.NativeTable.CellData data = Data(row, col);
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
			Pelvira.Engine.NativeTable.CellData data = Data(row, col);
			data.BlockName = name ?? "";
			data.BlockFileName = fileName ?? "";
			return true;
		}

		/// <summary>The graphics marker of a cell: its place in the table, row by row, from 1.</summary>
		internal int GetGSMarkerOfCell(int row, int col)
		{
			Data(row, col);
			return row * Native.columns.Count + col + 1;
		}

		/// <summary>The cells that the cell covers: its merged range, or the cell alone (X column, Y row).</summary>
		internal Rectangle GetCellRectAbs(int row, int col)
		{
			Data(row, col);
			foreach (RectRange r in Native.merged)
				if (r.Contains(row, col))
					return new Rectangle(r.Left, r.Top, r.Right - r.Left + 1, r.Bottom - r.Top + 1);
			return new Rectangle(col, row, 1, 1);
		}

		/// <summary>A row or a column of the table.</summary>
		public abstract class Line
		{
			internal readonly McTable table;
			internal readonly int index;
			private readonly List<Pelvira.Engine.NativeTable.LineData> lines;

			internal Line(McTable table, int index, bool isRow)
			{
				this.table = table;
				this.index = index;
				lines = isRow ? table.Native.rows : table.Native.columns;
			}

			internal Pelvira.Engine.NativeTable.LineData Data { get { return lines[index]; } }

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
				get { return Enumerable.Range(0, table.Native.columns.Count).Select(c => table[index, c]).ToList().AsReadOnly(); }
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
				get { return Enumerable.Range(0, table.Native.rows.Count).Select(r => table[r, index]).ToList().AsReadOnly(); }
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

			private List<Pelvira.Engine.NativeTable.LineData> Lines { get { return isRow ? table.Native.rows : table.Native.columns; } }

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
				double size = isRow ? Pelvira.Engine.NativeTable.DefaultRowHeight : Pelvira.Engine.NativeTable.DefaultColumnWidth;
				table.Native.Insert(isRow, index, count, i => new Pelvira.Engine.NativeTable.LineData { Size = size }, (i, j) => table.Native.defaultCell.Copy(false));
				return true;
			}

			public bool Delete(int index)
			{
				return table.Native.Remove(isRow, index, 1);
			}

			public bool DeleteRange(int index, int count)
			{
				return table.Native.Remove(isRow, index, count);
			}

			/// <summary>Puts a copy of the row at the end (the architecture's and 008's tables read it there).</summary>
			public bool Copy(int index, bool withContent = true)
			{
				return table.Native.CopyLines(isRow, index, Count, 1, withContent, 1);
			}

			/// <summary>Puts copies of count rows from index from at index to.</summary>
			public bool CopyRange(int from, int to, int count, bool withContent = true)
			{
				return table.Native.CopyLines(isRow, from, to, count, withContent, 1);
			}

			/// <summary>Puts count copies of the row at index to.</summary>
			public bool DuplicateRow(int from, int to, int count, bool withContent)
			{
				return table.Native.CopyLines(isRow, from, to, 1, withContent, count);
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

		public partial class RowsCollection : LinesCollection<Row>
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
