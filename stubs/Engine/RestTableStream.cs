// Stand-in for the engine's persistence of its table object in a stream (008's test_tableExt
// writes a table and reads it into a table extension): the row heights, column widths and the
// cells' texts. Compiled into the core.
using System.Linq;

namespace Pelvira.Symbols.Tables
{
	public partial class McTable
	{
		public override bool SupportMcStreamSerialization()
		{
			return true;
		}

		public override hresult write(McStream stream)
		{
			stream.PutInt(Native.rows.Count);
			stream.PutInt(Native.columns.Count);
			Native.rows.ForEach(row => stream.PutDouble(row.Size));
			Native.columns.ForEach(column => stream.PutDouble(column.Size));
			Native.cells.ForEach(row => row.ForEach(cell => stream.PutString(cell.Text)));
			return hresult.s_Ok;
		}

		public override hresult read(McStream stream)
		{
			int rows, columns;
			if (!stream.GetInt(out rows) || !stream.GetInt(out columns) || !SetRowCountAbs(rows) || !SetColCount(columns))
				return hresult.e_Fail;
			foreach (Pelvira.Engine.NativeTable.LineData line in Native.rows.GetRange(0, rows).Concat(Native.columns.GetRange(0, columns)))
			{
				double size = 0;
				if (!stream.GetDouble(out size))
					return hresult.e_Fail;
				line.Size = size;
			}
			for (int row = 0; row < rows; row++)
				for (int column = 0; column < columns; column++)
				{
					string text;
					if (!stream.GetString(out text))
						return hresult.e_Fail;
					SetCellText(row, column, text);
				}
			return hresult.s_Ok;
		}
	}
}
