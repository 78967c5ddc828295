// Stand-in for the native data tables of the data service's elements (the tables of sizes of a
// library part): columns with their names, descriptions and value types, rows of values in the
// order they are stored, and the rows that a table has loaded in their current order. Only the
// host's library made them: an element of the console host has none until one is added here.
// Compiled into the core.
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
}
