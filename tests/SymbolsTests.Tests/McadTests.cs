/*
 * Runs commands of the plug-in, each on a one-row test table built for the run, and checks what
 * they made. Each test builds a header and cells, and Row swaps placeholder names in the cells for
 * handles of freshly added drawing objects. Table puts the table on the drawing and Run types the
 * command with the answer "0". The test then reads resultType from the registry and the handles
 * the command wrote in the Объекты cell, and checks the class, color or a property of the objects
 * they name. xUnit makes a new instance for each test, so the base constructors restart the host
 * and open a new drawing every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using TestTool;
using Xunit;

namespace SymbolsTests.Tests
{
	/// <summary>The API tests (_MCAD) of 004, each on a test table made for the run.</summary>
	[Collection("host")]
	public class McadTests : Host
	{
		/// <summary>The cells of a row name the drawing's points #P1, #P2, #P3, the circle #C and the lines #L1, #L2 (crossing at 50,0).</summary>
		private string[] Row(string cells)
		{
			// Every call adds new points, a circle and two lines to the drawing, so two rows made
			// by two calls name different objects.
			Dictionary<string, string> objects = new Dictionary<string, string>
			{
				{ "#P1", Hex(AddPoint(10, 10)) }, { "#P2", Hex(AddPoint(20, 30)) }, { "#P3", Hex(AddPoint(40, 5)) },
			};
			// The circle is centred at 50,50 with radius 5; the vertical line below ends at that
			// centre.
			DbCircle circle = new CircArc3d(new Point3d(50, 50, 0), Vector3d.ZAxis, 5);
			circle.DbEntity.AddToCurrentDocument();
			// Line1 runs along the x axis from 0 to 100 and line2 runs along x = 50 from -50 to
			// 50, so they cross at 50,0.
			DbLine line1 = new LineSeg3d(new Point3d(0, 0, 0), new Point3d(100, 0, 0)), line2 = new LineSeg3d(new Point3d(50, -50, 0), new Point3d(50, 50, 0));
			line1.DbEntity.AddToCurrentDocument();
			line2.DbEntity.AddToCurrentDocument();
			objects.Add("#C", Hex(circle.ID));
			objects.Add("#L1", Hex(line1.ID));
			objects.Add("#L2", Hex(line2.ID));
			// Cells are split on '|' and each cell has every placeholder replaced, so "#P1;#P2"
			// becomes two hex handles joined by ';'. No placeholder is the start of another, so
			// the order of replacement does not matter, and empty cells stay empty.
			return Array.ConvertAll(cells.Split('|'), cell => objects.Aggregate(cell, (text, o) => text.Replace(o.Key, o.Value)));
		}

		/// <summary>
		/// The classes argument lists the expected class names joined by ';' in ordinal order,
		/// because the names found are sorted that way before comparing. The two old-roughness rows
		/// differ only in their leaders cell, one with two points and one empty.
		/// </summary>
		[Theory]
		[InlineData("T_SYMBOLS_CREATE_FILL_MCAD", "Окружности;Номер;Описание;Стандарт;Шероховатость;Шаг резьбы;Представление;Сектора;Обозначение центра;Объекты;Количество объектов;Образец;Примечание", "#C|1|d|s|Ra|1|19|5|1||||", "McHoleFill")]
		[InlineData("T_SYMBOLS_CREATE_HOLECHART_MCAD", "Начало координат;Угол поворота(град);Отверстия;Декартова/Скалярная;Имя;Нумеровать отверстия;Перечень координат;Таблица отверстий;Таблица обозначений;Объекты", "0,0,0|30|#C|1|A|1|1|1|1|", "McCoordSystem")]
		[InlineData("T_SYMBOLS_CREATE_GRAD_MCAD", "Точка вставки;Угол;Положение текста;Обозначение уклона;Представление;Текст на полке;Объекты;Количество объектов;Образец;Примечание", "#P1|#P2|#P3|1||1||||", "McConeAngle")]
		[InlineData("T_SYMBOLS_CREATE_DATID_MCAD", "Точка вставки;Положение знака;Объекты;Количество объектов;Образец;Примечание", "#P1|#P2||||", "McDatumIdentifier")]
		[InlineData("T_SYMBOLS_CREATE_MARK_MCAD", "Точка вставки;Положение знака;Маркирование/Клеймение;Стрелка/Точка;Содержание;Способ нанесения;Объекты;Количество объектов;Образец;Примечание", "#P1|#P2|1|1|K|M||||", "McMark")]
		[InlineData("T_NOTE_CREATE_NOTE_MCAD", "Точка вставки;Тип;Тексты;Выноски;Притупление;Стрелка;Многострочный текст;Рамка;Последняя строка без полки;Выравнивание;Объекты;Количество объектов;Образец;Коментарий", "#P1|0|a;b;c|#P2;#P3|1|1|0|0|0|1||||", "McNote")]
		[InlineData("T_NOTE_CREATE_NOTEC_MCAD", "Точка вставки;Полка;Тексты;Стрелка;Выноски;Шаг угла наклона;Объекты;Многострочный текст;Рамка;Ориентация гребня;Выравнивание;Количество объектов;Образец;Коментарий", "#P1|#P2|a;b|1|#P3|15||0|0|0|1|||", "McNoteComb")]
		[InlineData("T_NOTE_CREATE_NOTEH_MCAD", "Точка вставки;Тексты;Выравнивание;Многострочный текст;Рамка;Стрелка;Выноски;Объекты;Количество объектов;Образец;Коментарий", "#P1|a;b|1|0|0|1|x,#P2;y,#P3||||", "McNoteChain")]
		[InlineData("T_NOTE_CREATE_NOTEK_MCAD", "Точка полки;Центр овала;Размер овала(точка);Выравнивание;Шаг угла наклона;Номер узла;Номер листа;Адрес узла;Объекты;Количество;Образец;Коментарий", "#P1|#P2|#P3|1|15|1|2|a||||", "McNoteKnot")]
		[InlineData("T_NOTE_CREATE_NOTEM_MCAD", "Точка вставки;Положение полки;Стрелка;Выравнивание;Тексты;Граница первой строки;Многострочный текст;Рамка;Последняя строка без полки;Объекты;Количество объектов;Образец;Коментарий", "#P1|#P2|1|1|a;b|1|0|1|0||||", "McNoteMultilayer")]
		[InlineData("T_NOTE_CREATE_NOTEP_MCAD", "Точка вставки;Текст1;Текст2;Выравнивание;Многострочный текст;Рамка;Шаг угла наклона;Стрелка;Выноски;Объекты;Количество объектов;Образец;Коментарий", "#P1|a|b|1|0|0|15|1|#P2||||", "McNotePosition")]
		[InlineData("T_NOTE_CREATE_NOTES_MCAD", "Точка полки;Первый штрих(точка);Второй штрих(точка);Один штрих;Выравнивание;Номер узла;Номер листа;Адрес узла;Объекты;Количество объектов;Образец;Коментарий", "#P1|x,#P2|y,#P3|0|1|1|2|a||||", "McNoteSecant")]
		[InlineData("T_ROUGHNESS_CREATE_OLD_MCAD", "Точка вставки;Угол;Параметр1;Параметр2;Метод обработки;Базовая длина;Длина полки;Положение знака;Тип;Главный тип;Выноски;Объекты", "1,2,0|0|a|b|m|l|10|0.5|1|1|5,5,0;6,6,0|", "McOldRoughness")]
		[InlineData("T_ROUGHNESS_CREATE_OLD_MCAD", "Точка вставки;Угол;Параметр1;Параметр2;Метод обработки;Базовая длина;Длина полки;Положение знака;Тип;Главный тип;Выноски;Объекты", "1,2,0|0|a|b|m|l|10|0.5|1|1||", "McOldRoughness")]
		[InlineData("T_ROUGHNESS_CREATE_NEW_MCAD", "Точка вставки;Угол;Параметр1;Параметр2;Параметр3;Метод обработки;Припуск;Тип;Главный тип;Длина полки;Положение знака;Выноски;Объекты;Стрелка", "1,2,0|0|a|b|c|m|p|1|1|10|0.5|5,5,0||1", "McRoughness")]
		[InlineData("T_VIEWS_CREATE_SECT_MCAD", "Траектории;Направление;Разрез/Сечение;Точка вставки обозначения;Буква;Индекс;Масштаб;Повернуто;Развернуто;Зона;Лист;Объекты;Количество объектов;Образец;Примечание", "#P1;#P2|#P3|1|#P3|А|1|1:2|0|1|z|3||||", "McSectionVS;McSymbolVS")]
		[InlineData("T_VIEWS_CREATE_VIEW_MCAD", "Точка вставки;Направление;Точка вставки обозначения;Буква;Индекс;Масштаб;Повернуто;Развернуто;Зона;Лист;Объекты;Количество объектов;Образец;Примечание", "#P1|#P2|#P3|Б|1|1:2|1|0|z|3||||", "McEntityView;McSymbolVS")]
		[InlineData("T_VIEWS_CREATE_EVIEW_MCAD", "Точка вставки;Размер(точка);Точка вставки полки;Точка вставки обозначения;Точка вставки пар.объекта;Буква;Индекс;Масштаб;Повернуто;Развернуто;Зона;Лист;Объекты;Количество объектов;Образец", "#P1|#P2|#P3|#P3|#P2|В|1|1:2|1|0|z|3|||", "McNoteVS;McParametricObject;McSymbolVS")]
		[InlineData("T_WELD_CREATE_FIX_MCAD", "Точка соединения;Точка излома;Точка выноски;По замкнутому контуру;Тип;Объекты;Количество объектов;Образец;Примечание", "#P1|#P2|#P3|1|3||||", "CalvoNiaFix")]
		[InlineData("T_WELD_CREATE_WLEG_MCAD", "Ребро1;Ребро2;Объекты;Количество объектов;Образец", "#L1|#L2|||", "CalvoNiaFix")]
		[InlineData("T_WELD_CREATE_WJ_MCAD", "Элемент1;Элемент2;Сторона(точка);Тип;Объекты;Количество объектов;Образец", "#L1|#L2|#P1|1|||", "McWeldJoint")]
		public void ApiTestMakesItsObjectsAndWritesTheirHandles(string command, string columns, string cells, string classes)
		{
			string[] header = columns.Split(';');
			McTable table = Table(header, Row(cells));
			Assert.Contains("TESTSUCCES", Run(command, "0"));
			Assert.Equal("1", Windows.GetRegistryValue("resultType"));
			// RemoveEmptyEntries drops the empty piece left after a trailing ';' in the written
			// cell.
			string[] handles = table[1, Array.IndexOf(header, "Объекты")].Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			McObjectId[] made = Array.ConvertAll(handles, h => McObjectId.FromHandle(Test.strHandleToLong(h)));
			// Both the number of objects and their classes must match, since whole sequences are
			// compared.
			Assert.Equal(classes.Split(';'), made.Select(id => id.GetObject().GetType().Name).OrderBy(n => n, StringComparer.Ordinal));
			// Every object the command made must carry the color given by Test.trueColor.
			Assert.All(made, id => Assert.Equal(Test.trueColor, id.GetObjectOfType<McDbEntity>().Color));
		}
	
		/// <summary>The objects of a class that the row's test wrote in its Объекты cell.</summary>
		private static T Made<T>(McTable table, string[] header) where T : class
		{
			// Same reading of the Объекты cell as in the theory above.
			string[] handles = table[1, Array.IndexOf(header, "Объекты")].Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Single throws unless exactly one written object is of type T.
			return handles.Select(h => McObjectId.FromHandle(Test.strHandleToLong(h)).GetObject()).OfType<T>().Single();
		}

		/// <summary>
		/// The row's Шаг угла наклона of 15 is expected back in radians.
		/// </summary>
		[Fact]
		public void CombNoteGetsTheAngleStepOfItsRow()
		{
			string[] header = "Точка вставки;Полка;Тексты;Стрелка;Выноски;Шаг угла наклона;Объекты;Многострочный текст;Рамка;Ориентация гребня;Выравнивание;Количество объектов;Образец;Коментарий".Split(';');
			McTable table = Table(header, Row("#P1|#P2|a;b|1|#P3|15||0|0|0|1|||"));
			Assert.Contains("TESTSUCCES", Run("T_NOTE_CREATE_NOTEC_MCAD", "0"));
			// 15 degrees is π/12, about 0.261799, compared to 6 decimal places.
			Assert.Equal(Math.PI / 12, Made<Pelvira.Symbols.McNoteComb>(table, header).LineAngleStep, 6);
		}

		[Fact]
		public void SectionPointsFromItsLastTrajectoryPointToTheDirectionPoint()
		{
			// The Направление column is filled below with a point made for this test instead of
			// #P3.
			string[] header = "Траектории;Направление;Разрез/Сечение;Точка вставки обозначения;Буква;Индекс;Масштаб;Повернуто;Развернуто;Зона;Лист;Объекты;Количество объектов;Образец;Примечание".Split(';');
			// straight up from the trajectory's last point
			McTable table = Table(header, Row("#P1;#P2|" + Hex(AddPoint(20, 50)) + "|1|#P3|А|1|1:2|0|1|z|3||||"));
			Assert.Contains("TESTSUCCES", Run("T_VIEWS_CREATE_SECT_MCAD", "0"));
			// The last trajectory point #P2 is at 20,30 and the direction point is at 20,50, so
			// the vector is (0,20) and its angle is π/2.
			Assert.Equal(Math.PI / 2, Made<Pelvira.Symbols.McSectionVS>(table, header).Dir, 6);
		}

		/// <summary>
		/// A bad first row must not stop the second row from being run.
		/// </summary>
		[Fact]
		public void RowWhoseHandleNamesNoObjectFailsTheTestAndTheNextRowsRun()
		{
			string columns = "Окружности;Номер;Описание;Стандарт;Шероховатость;Шаг резьбы;Представление;Сектора;Обозначение центра;Объекты;Количество объектов;Образец;Примечание";
			// Row runs twice, so the drawing gets two circles, and the second row's #C names the
			// one added by the second call.
			McTable table = Table(columns.Split(';'), Row("0xFFFFF|1|d|s|Ra|1|19|5|1||||"), Row("#C|1|d|s|Ra|1|19|5|1||||"));
			// 0xFFFFF is expected to name no object, so the first row fails with a
			// NullReferenceException.
			Assert.Contains("TESTERROR - Exception System.NullReferenceException", Run("T_SYMBOLS_CREATE_FILL_MCAD", "0"));
			// One failed row is enough to make the run's resultType 0.
			Assert.Equal("0", Windows.GetRegistryValue("resultType"));
			// Column 9 is Объекты in this header, and it stays empty for the failed row.
			Assert.Equal("", table[1, 9].Value);
			// The second row still makes its hole fill; TrimEnd strips the ';' written after its
			// one handle.
			Assert.Equal("McHoleFill", McObjectId.FromHandle(Test.strHandleToLong(table[2, 9].Value.TrimEnd(';'))).GetObject().GetType().Name);
		}
	}
}
