namespace Pelvira.Symbols.Tables
{
	// What 008 asks of a table's cells and rows beside their formats: a line weight of a border by
	// its name, a text underlined, a section inserted.

	/// <summary>The line weights that a table's border is set by (hundredths of a millimetre).</summary>
	public enum LineweightEnum
	{
		LineWeight80 = 80,
	}

	public partial class Cell
	{
		/// <summary>The border line weight (SetBorderLineweight's number) of a named weight.</summary>
		public static int MakeLinewidth(LineweightEnum weight)
		{
			return (int)weight;
		}

		/// <summary>Sets the cell's text, to be shown underlined (the engine stand-in keeps the text, it draws no underline).</summary>
		public void SetUnderlineText(string text)
		{
			Value = text;
		}
	}

	public partial class McTable
	{
		/// <summary>Makes the table count columns: new ones of the default format added at the end, or the last ones deleted.</summary>
		public bool SetColCount(int count)
		{
			return SetLineCount(Columns, count);
		}

		/// <summary>Makes the table count rows: new ones of the default format added at the end, or the last ones deleted.</summary>
		public bool SetRowCountAbs(int count)
		{
			return SetLineCount(Rows, count);
		}

		private static bool SetLineCount<T>(LinesCollection<T> lines, int count)
		{
			if (count < 0)
				return false;
			return lines.Count < count ? lines.AddRange(-1, count - lines.Count) : lines.Count == count || lines.DeleteRange(count, lines.Count - count);
		}

		/// <summary>Merges the rectangle of cells from one cell to another (in either order) into one.</summary>
		public bool Merge(Cell first, Cell second)
		{
			return Merge(new RectRange(System.Math.Min(first.ColumnIndex, second.ColumnIndex), System.Math.Min(first.RowIndex, second.RowIndex),
				System.Math.Max(first.ColumnIndex, second.ColumnIndex), System.Math.Max(first.RowIndex, second.RowIndex)));
		}

		public partial class RowsCollection
		{
			/// <summary>
			/// Inserts a section of a type before the row at an index: its first and last line, both
			/// of that type (008's specification has its title and the line under it so).
			/// </summary>
			public void InsertSection(SectionTypeEnum type, int index)
			{
				AddRange(index, 2);
				this[index].SectionType = this[index + 1].SectionType = type;
			}
		}
	}
}
