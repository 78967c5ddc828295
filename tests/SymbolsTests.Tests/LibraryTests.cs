/*
 * Checks that T_LIBRARY_CREATE_ALLSIZE, given the handle of a placed parametric part, adds one
 * object per row of the part's size table and lays them out in a grid. The table is built in code
 * and attached to a data element before the part is placed. The objects present beforehand are
 * snapshotted, so only the newly added ones are compared.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Objects;
using TestTool;
using Xunit;

namespace SymbolsTests.Tests
{
	[Collection("host")]
	public class LibraryTests : Host
	{
		[Fact]
		public void AllSizesOfTheChosenPartArePlacedInColumnsByTheFirstNumericColumn()
		{
			// A library part of the host's data service with its table of sizes.
			DataElement bolt = DataService.CreateElement(DataService.Root, "Bolt", 0);
			DataTable sizes = new DataTable();
			sizes.Columns.Add(new DBTableColumnInfo { strName = "Name", strDesc = "name", lValueType = 0 });
			sizes.Columns.Add(new DBTableColumnInfo { strName = "d", strDesc = "diameter", lValueType = 1 });
			sizes.Columns.Add(new DBTableColumnInfo { strName = "L", strDesc = "length", lValueType = 1 });
			sizes.Rows.Add(new object[] { "M10x40", 10.0, 40.0 });
			sizes.Rows.Add(new object[] { "M8x30", 8.0, 30.0 });
			sizes.Rows.Add(new object[] { "M10x50", 10.0, 50.0 });
			DataTable.Of(bolt).Add(sizes);
			McParametricObject chosen = new McParametricObject();
			chosen.Initialize(bolt.Id);
			chosen.DbEntity.AddToCurrentDocument();
			// The snapshot is taken after the chosen part is added, so the part itself is not
			// counted among the placed sizes.
			List<McObjectId> before = Test.GetIds();

			Run("T_LIBRARY_CREATE_ALLSIZE", Hex(chosen.ID));

			// Columns are 50 beyond the largest number apart, rows as far; each size keeps its parameters.
			var placed = Test.GetIds(before).Select(id => id.GetObjectOfType<McParametricObject>())
				.Select(p => p.Origin + " " + p.Public.GetOrDefault("Name").Value + " " + p.Public.GetOrDefault("L").Value);
			// Trace: the largest number in the table is 50, so the pitch is 100. d=8 gives the
			// first column at x=100 and d=10 the second at x=200, where M10x50 goes one row on, to
			// y=200.
			Assert.Equal(new[] { "(100,100,0) M8x30 30", "(200,100,0) M10x40 40", "(200,200,0) M10x50 50" }, placed);
		}
	}
}
