/*
 * Checks the test-tool commands run through the shared host: tables loaded from CSV onto layer
 * TEST, the forced test result kept in the registry, and commands that remove or reset objects and
 * table rows by the colour marking their result. Each test calls Run with a command name, then
 * checks the drawing or the registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols.Tables;
using Xunit;

namespace TestTool.Tests
{
	[Collection("host")]
	public class TableTests : Host
	{
		[Fact]
		public void TableIsLoadedFromCsvOnLayerTestWithoutTheRowsItHasAndItsRowsAreCounted()
		{
			LoadTable("Команда;Параметры;Стек#z", "Команда;Параметры", "A;1", "B;2");
			// The second load repeats row B; the asserts below show its table keeps only the
			// header and C, and T_GETTESTROWS stores 3 for A, B and C.
			LoadTable("Команда;Параметры;Стек#z", "Команда;Параметры", "B;2", "C;3");
			List<McObjectId> tables = Test.GetIds(McTable.TypeID, "TEST");
			Assert.Equal(2, tables.Count);
			McTable first = tables[0].GetObjectOfType<McTable>(), second = tables[1].GetObjectOfType<McTable>();
			Assert.Equal("Стек", first[0, 2].Value);
			Assert.Equal("B", first[2, 0].Value);
			// Column 2 of a data row holds the text after # in the first argument.
			Assert.Equal("z", first[2, 2].Value);
			Assert.Equal(2, second.Rows.Count);
			Assert.Equal("C", second[1, 0].Value);
			Run("T_GETTESTROWS");
			Assert.Equal("3", Windows.GetRegistryValue("TESTROWS"));
		}

		[Fact]
		public void ForcedResultIsShownAndKeptInTheRegistry()
		{
			Assert.Contains("TESTSUCCES", Run("T_SET_TEST_RES", "1"));
			Assert.Equal("1", Windows.GetRegistryValue("resultType"));
			Assert.Contains("TESTERROR", Run("T_SET_TEST_RES", "no"));
			Assert.Equal("0", Windows.GetRegistryValue("resultType"));
		}

		[Fact]
		public void CleanUpRemovesObjectsAndRowsByTheirResultColour()
		{
			McObjectId failed = AddPoint(0, 0), passed = AddPoint(1, 1), other = AddPoint(2, 2);
			failed.GetObjectOfType<McDbEntity>().Color = Test.falseColor;
			passed.GetObjectOfType<McDbEntity>().Color = Test.trueColor;
			McTable table = Table(new[] { "Объекты" }, new[] { "a" }, new[] { "b" }, new[] { "c" });
			table[1, 0].FillColor = Test.falseColor;
			table[2, 0].FillColor = Test.trueColor;
			Run("T_DEL_FALSE_OBJECTS");
			Assert.DoesNotContain(failed, Test.GetIds());
			Run("T_DEL_FALSE_ROWSTABLE");
			Assert.Equal(new[] { "b", "c" }, new[] { table[1, 0].Value, table[2, 0].Value });
			Run("T_CLEAR_COLOR_STYLE");
			Assert.NotEqual(Test.trueColor, table[1, 0].FillColor);
			Assert.NotEqual(Test.trueColor, passed.GetObjectOfType<McDbEntity>().Color);
			// T_CLEAR_COLOR_STYLE removed the pass colour, so it is set again for the delete-true
			// commands to find.
			passed.GetObjectOfType<McDbEntity>().Color = Test.trueColor;
			table[1, 0].FillColor = Test.trueColor;
			Run("T_DEL_TRUE_OBJECTS");
			// Only the uncoloured point is left on layer "0".
			Assert.Equal(new[] { other }, Test.GetIds(Guid.Empty, "0").ToArray());
			Run("T_DEL_TRUE_ROWSTABLE");
			Assert.Equal(2, table.Rows.Count);
		}
	}
}
