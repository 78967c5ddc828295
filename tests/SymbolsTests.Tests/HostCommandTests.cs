using Pelvira.Symbols.Tables;
using TestTool;
using Xunit;

namespace SymbolsTests.Tests
{
	/// <summary>The tests that drive the host's own commands, which the console host does not have.</summary>
	[Collection("host")]
	public class HostCommandTests : Host
	{
		private static readonly string[] MarkColumns = { "Точка вставки", "Положение знака", "Маркирование/Клеймение", "Стрелка/Точка", "Содержание", "Способ нанесения", "Объекты", "Количество объектов", "Образец", "Примечание" };

		[Fact]
		public void CommandWithOptionsReportsTheMissingHostCommandAndItsAnswersGoNowhere()
		{
			McTable table = Table(MarkColumns, new[] { Hex(AddPoint(1, 2)), Hex(AddPoint(3, 4)), "1", "1", "C", "M", "", "", "", "" });
			string printed = Run("T_SYMBOLS_CREATE_MARK", "0");
			Assert.Contains("Unknown command \"mcmark\".", printed);
			Assert.Contains("TESTERROR - Создано объектов: 0", printed);
			Assert.Equal("0", Windows.GetRegistryValue("resultType"));
			Assert.Equal("", table[1, 6].Value);
			// The next command's prompt reads its own answer, not the options typed for mcmark.
			Assert.Contains("(1): 0\n", Run("T_SYMBOLS_CREATE_MARK", "0").Replace("\r", ""));
		}

		[Fact]
		public void CommandWithDialogScriptReportsTheMissingHostCommandAndItsDialog()
		{
			Table(MarkColumns, new[] { Hex(AddPoint(1, 2)), Hex(AddPoint(3, 4)), "1", "1", "C", "M", "", "", "", "" });
			string printed = Run("T_SYMBOLS_CREATE_MARK_EX", "0");
			// typed alone from the test, the command is read by the host once the test has returned
			Assert.Equal("mcmark", Pelvira.Engine.NativeHost.ReadInput("Command: "));
			Assert.Contains("No window \"Маркирование и клеймение\"", printed);
			Assert.Contains("TESTERROR - Создано объектов: 0", printed);
			Assert.Equal("Создано объектов: 0", Windows.GetRegistryValue("resultMessage"));
		}

		[Fact]
		public void OutlineEndingWithASeparatorRunsItsRow()
		{
			string corner = Hex(AddPoint(0, 0));
			Table(new[] { "Стек", "Тип построения", "Построение", "Положение текста", "Текст1", "Текст2", "Текст3", "Высота текста", "Граница", "Объекты", "Образец" },
				new[] { corner, "", corner + ";" + Hex(AddPoint(5, 0)) + ";", Hex(AddPoint(2, 2)), "", "", "", "", "", "", "" });
			Assert.Contains("TESTSUCCES", Run("T_AREAS_CREATE_AREA1", "0"));
			Assert.Equal("1", Windows.GetRegistryValue("resultType"));
		}
	}
}
