// Stand-in for the native data tables of the data service's elements (the tables of sizes of a
// library part): columns with their names, descriptions and value types, rows of values in the
// order they are stored, and the rows that a table has loaded in their current order. Only the
// host's library made them: an element of the console host has none until one is added here.
// A parametric object set to a parameter code takes the values of that row. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pelvira.DataServices;

namespace Pelvira.Engine
{
	/// <summary>A data table of an element.</summary>
	public sealed class DataTable
	{
		private static readonly ConditionalWeakTable<DataElement, List<DataTable>> tables = new ConditionalWeakTable<DataElement, List<DataTable>>();

		public readonly List<DBTableColumnInfo> Columns = new List<DBTableColumnInfo>();

		/// <summary>The rows in the order they are stored.</summary>
		public readonly List<object[]> Rows = new List<object[]>();

		/// <summary>The rows loaded, in their current order.</summary>
		public List<object[]> Loaded = new List<object[]>();

		/// <summary>The data tables of an element.</summary>
		public static List<DataTable> Of(DataElement element)
		{
			return tables.GetOrCreateValue(element);
		}
	}

	public sealed partial class DrawingObject
	{
		/// <summary>
		/// A parametric object set to its parameter codes ("table:row", several joined by ';': the
		/// table's place among its element's tables from 0, the row's among the stored rows from 1)
		/// takes the values of those rows, each column's under the column's name.
		/// </summary>
		internal override void OnPropertySet(int group, string name, object value)
		{
			Pelvira.Objects.McParametricObject part = Managed as Pelvira.Objects.McParametricObject;
			DataElement element = part == null || name != "PrmCodes" ? null : DataService.FindElement(part.ElementID);
			if (element == null)
				return;
			List<DataTable> tables = DataTable.Of(element);
			foreach (string code in Convert.ToString(value).Split(';'))
			{
				string[] numbers = code.Split(':');
				int table, row;
				if (numbers.Length != 2 || !int.TryParse(numbers[0], out table) || !int.TryParse(numbers[1], out row)
					|| table < 0 || table >= tables.Count || row < 1 || row > tables[table].Rows.Count)
					continue;
				for (int column = 0; column < tables[table].Columns.Count; column++)
					part.Change(new Pelvira.ExValue(tables[table].Columns[column].strName, tables[table].Rows[row - 1][column]), false);
			}
		}
	}
}
