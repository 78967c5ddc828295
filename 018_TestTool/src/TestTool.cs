/*
 * Registers a set of test-support commands with the host CAD application, most of them under
 * several aliases (T_, TEST_ and TESTTOOL_ prefixes). The commands read input through InputJig
 * prompts or the current selection and act on the active drawing. They look up objects and
 * handles, erase entities or table rows by the pass/fail colours held in Test, compare the
 * geometry of two objects, and open, save or close documents. They also run shell commands and
 * record results for the test harness through Test.testSuccess and Test.testError. Shared test
 * state (listBefore, listAfter, the colours and the "TEST" tables) lives in the static Test
 * helper, so commands that depend on it, such as T_IS_CREATE_CHECK, need an earlier snapshot to
 * have been stored there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using Pelvira.Text;

namespace TestTool
{
	/// <summary>
	/// The ContainsCommands attribute marks this class as holding command methods. Through
	/// IExtensionApplication the host calls Initialize when the module loads and Terminate when it
	/// unloads.
	/// </summary>
	[ContainsCommands]
	class TestTool : IExtensionApplication
	{
		#region IExtensionApplication
		/// <summary>
		/// Runs once on load. It prints a banner and then passes the text "register prj_snapshot"
		/// to McContext.SendObject.
		/// </summary>
		public void Initialize()
		{
			McContext.ShowNotification("\r\nTESTTOOL INITIALIZE\r\n");
			McContext.SendObject("register prj_snapshot");
		}

		public void Terminate()
		{

		}
		#endregion
		#region test000
		/// <summary>
		/// Prints a help list of the available commands, grouped by "------" separators. It only
		/// displays text and changes nothing in the drawing.
		/// </summary>
		[CommandMethod("TESTTOOL", CommandFlags.Modal)]
		[CommandMethod("TEST", CommandFlags.Modal)]
		public void test000()
		{
			McContext.ShowNotification("------");
			McContext.ShowNotification("T_GET_HANDLE - Получить хендл выбранного объекта");
			McContext.ShowNotification("T_GET_TYPE - Получить тип выбранного объекта");
			McContext.ShowNotification("T_GET_COLOR - Получить цвет объекта");
			McContext.ShowNotification("T_GET_PARAMS - получение списка всех параметров объекта");
			McContext.ShowNotification("T_SELECT handle1[,handle2[...]] добавление указанных объектов в селекцию");

			McContext.ShowNotification("------");
			McContext.ShowNotification("T_DEL_FALSE_OBJECTS - удалить объекты с falsecolor");
			McContext.ShowNotification("T_DEL_TRUE_OBJECTS - удалить объекты с truecolor");
			McContext.ShowNotification("T_DEL_FALSE_ROWSTABLE - удалить из тестовой таблицы строки с falsecolor");
			McContext.ShowNotification("T_DEL_TRUE_ROWSTABLE - удалить из тестовой таблицы строки с truecolor");

			McContext.ShowNotification("------");
			McContext.ShowNotification("T_CLOSEACTIVE - закрывает активный документ");
			McContext.ShowNotification("T_CLOSEALL - закрывает все чертежи и добавляет новый пустой");
			McContext.ShowNotification("T_SAVE - сохраняет чертеж");
			McContext.ShowNotification("T_OPEN - открывает чертеж");

			McContext.ShowNotification("------");
			McContext.ShowNotification("T_CLEAR_COLOR_STYLE - очистка всех объектов от truecolor и falsecolor");
			McContext.ShowNotification("T_COMPARE - сравнение двух объектов на геометрию");
			McContext.ShowNotification("T_WINACTION - действие с формами, должно быть убрано и оформлено внешней утилитой");

			McContext.ShowNotification("T_EXEC - вызов внешней утилиты");

			McContext.ShowNotification("T_LOADTESTTABLE - загрузка тестовой таблицы, если записи существуют, они не перезаписываются");
			McContext.ShowNotification("T_SETOPTION - устанавливает новое значение из параметров оформления, запрашивает индекс параметра и значение. Индекcы(id) параметров можно посмотреть в AppOptions.xml");
			McContext.ShowNotification("T_GETTESTROWS количество строк в тестовых таблицах данных");
			McContext.ShowNotification("T_DEBUGON включить режим отладки");
			McContext.ShowNotification("T_DEBUGOFF выключить режим отладки");

			McContext.ShowNotification("------");
			McContext.ShowNotification("T_SET_TEST_RES принудительно установить результат выполнения теста");

			McContext.ShowNotification("------");
			McContext.ShowNotification("T_DELETE_TEMP_FILE - удалить файл с заданным именем во временном каталоге");
		}
		#endregion
		/// <summary>
		/// Lets a script force the test outcome. An empty answer, a non-numeric answer or "0"
		/// leaves v at 0 and calls Test.testError. Any other integer, such as "1" or "-3", calls
		/// Test.testSuccess.
		/// </summary>
		[CommandMethod("T_SET_TEST_RES", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		[CommandMethod("TESTTOOL_SET_TEST_RES", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		public void cmd_TESTTOOL_SET_TEST_RES()
		{
		    InputJig jig = new InputJig();
		    string ret = jig.GetText("Specify test result");
		    int v = 0;
		    // A whitespace-only answer skips parsing, so v stays 0 and the result is an error.
		    if(!ret.IsNullOrWhiteSpace())
		        if (!int.TryParse(ret, out v))
		            v = 0;
		    if (v == 0)
                Test.testError();
            else
                Test.testSuccess();
		}
		/// <summary>
		/// Adds objects to the current selection from a list of handles separated by spaces or
		/// commas. Entries that fail to parse, or that resolve to a null id, are skipped silently.
		/// </summary>
		[CommandMethod("T_SELECT", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_SELECT", CommandFlags.Modal)]
		public void cmd_TESTTOOL_SELECT()
		{
		    InputJig jig = new InputJig();
		    string ret = jig.GetText("Specify handles of objects to select");
		    int v = 0;
		    if (!ret.IsNullOrWhiteSpace())
		    {
                // Splitting "1A, 2B" on both separators yields an empty entry between the comma
                // and the space. long.TryParse rejects that entry, so the continue below drops it.
                string[] args = ret.Split(new char[] { ' ', ',' });
                foreach (var arg  in args)
                {
                    var h = 0L;
                    string s = arg;
                    var ns = System.Globalization.NumberStyles.None;
                    // NumberStyles.HexNumber does not accept a "0x" prefix or an "h" suffix, so
                    // both are stripped first. For example, "0x1A" and "1Ah" both become "1A",
                    // which parses as 26. A plain "26" is read as a decimal Integer, which also
                    // allows a sign and surrounding whitespace.
                    if (s.StartsWith("0x"))
                    {
                        ns = System.Globalization.NumberStyles.HexNumber;
                        s = s.Substring(2);
                    }
                    else if (s.EndsWith("h"))
                    {
                        ns = System.Globalization.NumberStyles.HexNumber;
                        s = s.Substring(0, s.Length - 1);
                    }
                    else
                    {
                        ns = System.Globalization.NumberStyles.Integer;
                    }
                    if (!long.TryParse(s, ns, System.Globalization.CultureInfo.InvariantCulture, out h))
                        continue;
                    // Handles that do not identify an object give a null id and are not selected.
                    var id = McObjectId.FromHandle( h );
                    if(!id.IsNull)
                        McObjectManager.SelectionSet.AddToSelection(id);
                }
		    }
		}
		#region test001
		/// <summary>
		/// Prints the handle of each picked entity in hex with a "0x" prefix. A handle of 255
		/// prints as "0xFF", which is the same form T_SELECT accepts back.
		/// </summary>
		[CommandMethod("TESTTOOL_GET_HANDLE", CommandFlags.Modal)]
		[CommandMethod("TEST_GET_HANDLE", CommandFlags.Modal)]
		[CommandMethod("T_GET_HANDLE", CommandFlags.Modal)]
		public void test001()
		{
			var ids = McObjectManager.SelectObjects("Выберите объект");
			foreach (McObjectId id in ids)
			{
				var entity = id.GetObjectOfType<McDbEntity>();
				long h = 0;
				McObjectId oId = McObjectId.Null;
				// ToHandle fills h through the ref argument, and h holds the value that is
				// printed.
				entity.ID.ToHandle(ref h, ref oId);
				McContext.ShowNotification("0x" + h.ToString("X"));
			}
		}
		#endregion

		#region test002
		/// <summary>
		/// Prints the runtime .NET type name of each picked object, as read from the database
		/// object returned by GetObject.
		/// </summary>
		[CommandMethod("TESTTOOL_GET_TYPE", CommandFlags.Modal)]
		[CommandMethod("TEST_GET_TYPE", CommandFlags.Modal)]
		[CommandMethod("T_GET_TYPE", CommandFlags.Modal)]
		public void test002()
		{
			var ids = McObjectManager.SelectObjects("Выберите объект");
			foreach (McObjectId id in ids)
			{
				var obj = id.GetObject();
				McContext.ShowNotification(obj.GetType().ToString());
			}
		}
		#endregion

		#region test003
		/// <summary>
		/// Prints the colour of each picked entity as a signed 32-bit ARGB integer. This is the
		/// value that the true/false colour comparisons elsewhere work with.
		/// </summary>
		[CommandMethod("TESTTOOL_GET_COLOR", CommandFlags.Modal)]
		[CommandMethod("TEST_GET_COLOR", CommandFlags.Modal)]
		[CommandMethod("T_GET_COLOR", CommandFlags.Modal)]
		public void test003()
		{
			var ids = McObjectManager.SelectObjects("Выберите объект");
			foreach (McObjectId id in ids)
			{
				var entity = id.GetObjectOfType<McDbEntity>();
				McContext.ShowNotification("intARGB:" + entity.Color.ToArgb());
			}
		}
		#endregion
		#region test004
		/// <summary>
		/// Dumps every property group of the first object in the current selection. It loops over
		/// all values of McProperties.PropertyType and prints each property as display name, name,
		/// type and value.
		/// </summary>
		[CommandMethod("TESTTOOL_GET_PARAMS", CommandFlags.Modal)]
		[CommandMethod("TEST_GET_PARAMS", CommandFlags.Modal)]
		[CommandMethod("T_GET_PARAMS", CommandFlags.Modal)]
		public void test004()
		{
			var lst = McObjectManager.SelectionSet.CurrentSelection;
			// The current selection is applied again, and the count this call returns decides
			// whether there is anything to inspect. Only lst[0] is read, even when several objects
			// are selected.
			int scnt = McObjectManager.SelectionSet.SetSelection(lst);
			if (scnt != 0)
			{
				McDbObject obj = lst[0].GetObjectOfType<McDbObject>();
				if (obj != null)
				{
					foreach (McProperties.PropertyType prpswanted in Enum.GetValues(typeof(McProperties.PropertyType)))
					{
						McContext.ShowNotification(">>" + prpswanted.ToString());
						var propss = obj.GetProperties(prpswanted);
						// A group that returns null is reported as "parameters not received", and
						// the loop moves on to the next PropertyType.
						if (propss != null)
						{
							var props = propss.GetProps();
							foreach (var prop in props)
							{
								McContext.ShowNotification(prop.DisplayName + "(" + prop.Name + "-" + prop.PropertyType + ")" + prop.GetValue().ToString());
							}
						}
						else
						{
							McContext.ShowNotification("Не получили параметры");
						}
					}
					McContext.ShowNotification("Готово");
				}
				else
				{
					McContext.ShowNotification("Объект не DB");
				}
			}
			else
			{
				McContext.ShowNotification("Нет объекта");
			}

		}
		#endregion
		#region test005
		/// <summary>
		/// Erases every object returned by Test.GetIds whose colour equals Test.falseColor, meaning
		/// the objects marked as failed.
		/// </summary>
		[CommandMethod("TESTTOOL_DEL_FALSE_OBJECTS", CommandFlags.Modal)]
		[CommandMethod("TEST_DEL_FALSE_OBJECTS", CommandFlags.Modal)]
		[CommandMethod("T_DEL_FALSE_OBJECTS", CommandFlags.Modal)]
		public void test005()
		{
			var lstIds = Test.GetIds();
			foreach (McObjectId id in lstIds)
			{
				var entity = id.GetObjectOfType<McDbEntity>();
				if (entity.Color == Test.falseColor)
				{
					entity.Erase();
				}
			}
		}
		#endregion

		#region test006
		/// <summary>
		/// Mirror of T_DEL_FALSE_OBJECTS: it erases objects whose colour equals Test.trueColor,
		/// meaning the objects marked as passed.
		/// </summary>
		[CommandMethod("T_DEL_TRUE_OBJECTS", CommandFlags.Modal)]
		[CommandMethod("TEST_DEL_TRUE_OBJECTS", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_DEL_TRUE_OBJECTS", CommandFlags.Modal)]
		public void test006()
		{
			var lstIds = Test.GetIds();
			foreach (McObjectId id in lstIds)
			{
				var entity = id.GetObjectOfType<McDbEntity>();
				if (entity.Color == Test.trueColor)
				{
					entity.Erase();
				}
			}
		}
		#endregion
		#region test007
		/// <summary>
		/// Deletes rows from each table found by Test.GetIds for McTable.TypeID with the "TEST"
		/// filter. A row is deleted if any of its cells has Test.falseColor as fill.
		/// </summary>
		[CommandMethod("T_DEL_FALSE_ROWSTABLE", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_DEL_FALSE_ROWSTABLE", CommandFlags.Modal)]
		[CommandMethod("TEST_DEL_FALSE_ROWSTABLE", CommandFlags.Modal)]
		public void test007()
		{
			var lstIds = Test.GetIds(McTable.TypeID, "TEST");
			foreach (McObjectId id in lstIds)
			{
				var entity = id.GetObjectOfType<McTable>();
				// The loop runs from the last row down so that Rows.Delete(i) does not shift rows
				// still to be visited. It stops before index 0, so the first row is never checked
				// or deleted.
				for (int i = entity.Rows.Count - 1; i > 0; i--)
				{
					bool fl = false;
					// Every column is checked, with no break, so a single matching cell anywhere
					// in the row is enough to mark it for deletion.
					for (int j = 0; j < entity.Columns.Count; j++)
					{
						if (entity.Rows[i].Cells[j].FillColor == Test.falseColor)
						{
							fl = true;
						}
					}
					if (fl)
					{
						entity.Rows.Delete(i);
					}
				}
			}
		}
		#endregion
		#region test008
		/// <summary>
		/// Same as T_DEL_FALSE_ROWSTABLE, but it removes rows that have any cell filled with
		/// Test.trueColor. Row 0 is again left out of the reverse loop.
		/// </summary>
		[CommandMethod("TESTTOOL_DEL_TRUE_ROWSTABLE", CommandFlags.Modal)]
		[CommandMethod("TEST_DEL_TRUE_ROWSTABLE", CommandFlags.Modal)]
		[CommandMethod("T_DEL_TRUE_ROWSTABLE", CommandFlags.Modal)]
		public void test008()
		{
			var lstIds = Test.GetIds( McTable.TypeID, "TEST" );
			foreach (McObjectId id in lstIds)
			{
				var entity = id.GetObjectOfType<McTable>();
				for (int i = entity.Rows.Count - 1; i > 0; i--)
				{
					bool fl = false;
					for (int j = 0; j < entity.Columns.Count; j++)
					{
						if (entity.Rows[i].Cells[j].FillColor == Test.trueColor)
						{
							fl = true;
						}
					}
					if (fl)
					{
						entity.Rows.Delete(i);
					}
				}
			}
		}
		#endregion
		#region test009
		/// <summary>
		/// Runs as a Session command so that it can switch between documents. The documents are
		/// listed first and a new empty one is created second, so the new document is not in
		/// lstDocs and is the only one left open.
		/// </summary>
		[CommandMethod("TESTTOOL_CLOSEALL", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("T_CLOSEALL", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TEST_CLOSEALL", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		public void test009()
		{
			var lstDocs = McDocumentsManager.GetDocuments();
			McDocumentsManager.CreateDocument();
			foreach (McDocument doc in lstDocs)
				doc.Close();
		}
		#endregion
		#region testCloseActive
		/// <summary>
		/// Closes the active document if there is one. With no active document it does nothing.
		/// </summary>
		[CommandMethod("TESTTOOL_CLOSEACTIVE", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		[CommandMethod("T_CLOSEACTIVE", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
		public void testCloseActive()
		{
			var doc = McDocumentsManager.GetActiveDoc();
			if (doc != null)
				doc.Close();
		}
		#endregion
		#region test010
		/// <summary>
		/// Saves the active document under the name typed at the prompt. An empty answer skips the
		/// save.
		/// </summary>
		[CommandMethod("TEST_SAVE", CommandFlags.Modal)]
		[CommandMethod("T_SAVE", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_SAVE", CommandFlags.Modal)]
		public void test010()
		{
			InputJig jig = new InputJig();
			string fName = jig.GetText("Сохранить как:");
			McDocument doc = McDocumentsManager.GetActiveDoc();
			if (fName.Length > 0)
				doc.SaveAs(fName);
		}
		#endregion
		#region test011
		/// <summary>
		/// Opens the file at the typed path. The test result goes to the harness: success if
		/// OpenDocument returns, error if anything in the block throws.
		/// </summary>
		[CommandMethod("T_OPEN", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TESTTOOL_OPEN", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TEST_OPEN", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		public void test011()
		{
			try
			{
				InputJig jig = new InputJig();
				string filePath = jig.GetText("Путь к файлу:", true);
				McDocument doc = McDocumentsManager.GetActiveDoc();
				McDocumentsManager.OpenDocument(filePath, true);
				Test.testSuccess();
			}
			catch
			{
				Test.testError();
			}
		}
		#endregion
		#region test012
		/// <summary>
		/// Delegates to Test.ClearColorStyle, which resets the true/false colour marking on
		/// objects.
		/// </summary>
		[CommandMethod("TEST_CLEAR_COLOR_STYLE", CommandFlags.Modal)]
		[CommandMethod("T_CLEAR_COLOR_STYLE", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_CLEAR_COLOR_STYLE", CommandFlags.Modal)]
		public void test012()
		{
			Test.ClearColorStyle();
		}
		#endregion
		#region test013
		/// <summary>
		/// Needs exactly two picked objects. It collects a list of EntityGeometry for each one and
		/// reports whether every geometry in the first has a matching geometry in the second.
		/// </summary>
		[CommandMethod("T_COMPARE", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_COMPARE", CommandFlags.Modal)]
		[CommandMethod("TEST_COMPARE", CommandFlags.Modal)]
		public void test013()
		{
			var objIds = McObjectManager.SelectObjects("Выберите 2 объекта");
			if (objIds.Length == 2)
			{
				List<EntityGeometry> firstGeom = new List<EntityGeometry>();
				List<EntityGeometry> secondGeom = new List<EntityGeometry>();
				var entity = objIds[0].GetObjectOfType<McEntity>();
				// Groups and block references are expanded into their members' geometry only when
				// the object's layer is "Test". Otherwise they fall through to the plain-entity
				// branch and its GeometryCache.
				if (objIds[0].IdentifiesObjectOfType<McGroup>() && entity.DbEntity.Layer == "Test")
				{ 
					McContext.ShowNotification("1 объект группа");
					firstGeom = CommonTests.getEntityGeometryFromGroup(objIds[0].GetObjectOfType<McGroup>());
				}
				else if (objIds[0].IdentifiesObjectOfType<McBlockRef>() && entity.DbEntity.Layer == "Test")
				{ 
					McContext.ShowNotification("1 объект блок");
					firstGeom = CommonTests.getEntityGeometryFromBlock(objIds[0].GetObjectOfType<McBlockRef>());
				}
				else if (objIds[0].IdentifiesObjectOfType<McEntity>())
				{
					McContext.ShowNotification("1 объект сущность");
					var ent = objIds[0].GetObjectOfType<McEntity>();
					// If no branch matches, the list stays empty, and the non-empty check below
					// then reports that one object is empty.
					firstGeom = ent.GeometryCache;
				}
				else
				{
					McContext.ShowNotification("Не определен тип 1 объекта");
				}
				 // The same type selection is repeated for the second object, reusing the entity
				 // variable.
				 entity = objIds[1].GetObjectOfType<McEntity>();
				if (objIds[1].IdentifiesObjectOfType<McGroup>() && entity.DbEntity.Layer == "Test")
				{
					McContext.ShowNotification("2 объект группа");
					secondGeom = CommonTests.getEntityGeometryFromGroup(objIds[1].GetObjectOfType<McGroup>());
				}
				else if (objIds[1].IdentifiesObjectOfType<McBlockRef>() && entity.DbEntity.Layer == "Test")
				{
					McContext.ShowNotification("2 объект блок");
					secondGeom = CommonTests.getEntityGeometryFromBlock(objIds[1].GetObjectOfType<McBlockRef>());
				}
				else if (objIds[1].IdentifiesObjectOfType<McEntity>())
				{
					McContext.ShowNotification("2 объект сущность");
					var ent = objIds[1].GetObjectOfType<McEntity>();
					secondGeom = ent.GeometryCache;
				}
				else
				{
					McContext.ShowNotification("Не определен тип 2 объекта");
				}
				McContext.ShowNotification("Далее");
				// Equal counts are required before any matching is done. For example, 3 line
				// segments against 4 segments is reported as a count mismatch without further
				// comparison.
				if (firstGeom.Count != 0 && secondGeom.Count != 0)
				{
					McContext.ShowNotification("Списки не пустые");
					if (firstGeom.Count == secondGeom.Count)
					{
						McContext.ShowNotification("Количество элементов совпадает");
						// Each list gets its own minimum point, and these are passed to every
						// CommonTests comparison together with the two geometries.
						Pelvira.Geometry.Point3d p1 = CommonTests.getMinPoint(firstGeom);
						Pelvira.Geometry.Point3d p2 = CommonTests.getMinPoint(secondGeom);
						bool flRes = true;
						foreach (EntityGeometry g1Sum in firstGeom)
						{
							bool fl = false;
							// The match is not one-to-one, because several geometries from the
							// first list may match the same geometry in the second. Two kPoint
							// entries always match each other, since only their type is checked.
							foreach (EntityGeometry g2Sum in secondGeom)
							{
								if (g1Sum.GeometryType == EntityGeomType.kPoint && g2Sum.GeometryType == EntityGeomType.kPoint)
								{
									fl = true;
								}
								if (g1Sum.GeometryType == EntityGeomType.kCircArc && g2Sum.GeometryType == EntityGeomType.kCircArc)
								{
									if (CommonTests.CompareCircArc(g1Sum.CircArc, p1, g2Sum.CircArc, p2)) fl = true;
								}
								if (g1Sum.GeometryType == EntityGeomType.kLine && g2Sum.GeometryType == EntityGeomType.kLine)
								{
									if (CommonTests.CompareLine(g1Sum.LineSeg, p1, g2Sum.LineSeg, p2)) fl = true;
								}
								if (g1Sum.GeometryType == EntityGeomType.kEllipticArc && g2Sum.GeometryType == EntityGeomType.kEllipticArc)
								{
									if (CommonTests.CompareEllipArc(g1Sum.EllipArc, p1, g2Sum.EllipArc, p2)) fl = true;
								}
								if (g1Sum.GeometryType == EntityGeomType.kPolyline && g2Sum.GeometryType == EntityGeomType.kPolyline)
								{
									if (CommonTests.ComparePolyLine(g1Sum.Polyline, p1, g2Sum.Polyline, p2)) fl = true;
								}
								if (g1Sum.GeometryType == EntityGeomType.kText && g2Sum.GeometryType == EntityGeomType.kText)
								{
									if (CommonTests.CompareTextGeom(g1Sum.Text, p1, g2Sum.Text, p2)) fl = true;
								}
							}
							// Once a geometry has found no partner, flRes stays false for the rest
							// of the loop.
							if (!fl)
							{
								flRes = fl;
							}
						}
						if (flRes)
						{
							McContext.ShowNotification("Объекты равны");
						}
						else
						{
							McContext.ShowNotification("Объекты не равны");
						}
					}
					else
					{
						McContext.ShowNotification("Не совпадает количество сущностей объектов");
					}
				}
				else
				{
					McContext.ShowNotification("Один из объектов пустой");
				}
			}
			else
			{
				McContext.ShowNotification("Не 2 объекта");
			}
		}
		#endregion

		#region test014
		/// <summary>
		/// Passes the typed text to Windows.winAction, which carries out an action on an open form.
		/// An empty answer does nothing.
		/// </summary>
		[CommandMethod("T_WINACTION", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TESTTOOL_WINACTION", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TEST_WINACTION", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		public void test014()
		{
			InputJig jig = new InputJig();
			string cmd = jig.GetText("Введите действие в форме:");
			if (cmd.Length > 0)
			{
				Windows.winAction(cmd);
			}
		}
		#endregion

		#region test015
		/// <summary>
		/// Runs the typed text through "cmd.exe /c" and waits for it to finish. Standard output is
		/// redirected and then discarded.
		/// </summary>
		[CommandMethod("TESTTOOL_EXEC", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("T_EXEC", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		[CommandMethod("TEST_EXEC", CommandFlags.Modal | CommandFlags.Session | CommandFlags.Interruptible)]
		public void test015()
		{
			InputJig jig = new InputJig();
			string cmd = jig.GetText("Введите параметры:");
			if (cmd.Length > 0)
			{
				ProcessStartInfo procInfo =
					new ProcessStartInfo()
					{
						FileName = "cmd.exe",
						Arguments = "/c " + cmd,
						RedirectStandardOutput = true,
						UseShellExecute = false,
					};
				Process p = Process.Start(procInfo);
				// The redirected output is read to the end before WaitForExit. A child process
				// that fills the output pipe would otherwise block, and both sides would wait on
				// each other.
				p.StandardOutput.ReadToEnd();
				p.WaitForExit();
			}
		}
		#endregion

		#region test016
		/// <summary>
		/// Test.Initialize runs first, and then the user is asked for a file path and a list of
		/// column names separated by ';'. The table is loaded only when both answers are non-empty.
		/// </summary>
		[CommandMethod("TESTTOOL_LOADTESTTABLE", CommandFlags.Modal)]
		[CommandMethod("TEST_LOADTESTTABLE", CommandFlags.Modal)]
		[CommandMethod("T_LOADTESTTABLE", CommandFlags.Modal)]
		public void test016()
		{
			Test.Initialize();
			InputJig jig = new InputJig();
			string filename = jig.GetText("Укажите путь к файлу");
			string columns = jig.GetText("Укажите столбцы таблицы через ;");

			if (filename.Length > 0 && columns.Length > 0)
			{
				Test.loadTestTable(filename, columns);
			}
		}
		#endregion
		#region test017
		/// <summary>
		/// Sets a formatting option through McParamManager.SetParam, taking the numeric id and then
		/// the value, and prints whatever SetParam returns. A non-numeric index makes int.Parse
		/// throw before SetParam is called.
		/// </summary>
		[CommandMethod("TEST_SETOPTION", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_SETOPTION", CommandFlags.Modal)]
		[CommandMethod("T_SETOPTION", CommandFlags.Modal)]
		public void test017()
		{
			InputJig jig = new InputJig();
			McContext.ShowNotification("Значение индекcов(id) параметров можно посмотреть в AppOptions.xml");
			string indexStr = jig.GetText("Индекс");
			string valueStr = jig.GetText("Значение");
			McContext.ShowNotification(McParamManager.SetParam(valueStr, int.Parse(indexStr)).ToString());
		}
		#endregion

		#region test018
		/// <summary>
		/// Counts the data rows across all "TEST" tables, taking one row per table off as the
		/// header, and stores the total under the registry value "TESTROWS". For example, tables
		/// with 5 and 3 rows give 4 + 2 = 6. With no tables the stored value is "0".
		/// </summary>
		[CommandMethod("T_GETTESTROWS", CommandFlags.Modal)]
		[CommandMethod("TESTTOOL_GETTESTROWS", CommandFlags.Modal)]
		[CommandMethod("TEST_GETTESTROWS", CommandFlags.Modal)]
		public void test018()
		{
			List<Param> pList = new List<Param>();
			var lstIds = Test.GetIds(McTable.TypeID, "TEST");
			int rowsCount = 0;
			if (lstIds.Count != 0)
			{
				foreach (McObjectId id in lstIds)
				{
					McTable table = id.GetObject() as McTable;
					rowsCount += table.Rows.Count - 1;
				}
			}
			Windows.SetRegistryValue("TESTROWS", rowsCount.ToString());
		}
		#endregion
		#region test019
		/// <summary>
		/// Switches on debug mode through Windows.DebugOn. Test.IsDebug checks elsewhere, such as
		/// in T_IS_CREATE_CHECK, decide whether extra notifications are printed.
		/// </summary>
		[CommandMethod("TESTTOOL_DEBUGON", CommandFlags.Modal)]
		[CommandMethod("TEST_DEBUGON", CommandFlags.Modal)]
		[CommandMethod("T_DEBUGON", CommandFlags.Modal)]
		public static void test019()
		{
			Windows.DebugOn();
		}
		#endregion
		#region test020
		/// <summary>
		/// Switches debug mode off through Windows.DebugOff.
		/// </summary>
		[CommandMethod("TESTTOOL_DEBUGOFF", CommandFlags.Modal)]
		[CommandMethod("T_DEBUGOFF", CommandFlags.Modal)]
		[CommandMethod("TEST_DEBUGOFF", CommandFlags.Modal)]
		public static void test020()
		{
			Windows.DebugOff();
		}
		#endregion

		#region test021
		/// <summary>
		/// Calls Test.Initialize on its own, without loading a table.
		/// </summary>
		[CommandMethod("TESTTOOL_INITIALIZE", CommandFlags.Modal)]
		[CommandMethod("TEST_INITIALIZE", CommandFlags.Modal)]
		[CommandMethod("T_INITIALIZE", CommandFlags.Modal)]
        public void test021()
        {
            Test.Initialize();
        }
        #endregion
        #region test022
        /// <summary>
        /// Checks that a step created the expected number of objects. Test.GetIds is given the
        /// earlier Test.listBefore snapshot, and its result is stored in Test.listAfter and
        /// compared with the expected count.
        /// </summary>
        [CommandMethod("TEST_IS_CREATE_CHECK", CommandFlags.Modal)]
        [CommandMethod("T_IS_CREATE_CHECK", CommandFlags.Modal)]
        [CommandMethod("TESTTOOL_IS_CREATE_CHECK", CommandFlags.Modal)]
        public void test022()
        {
            InputJig jig = new InputJig();
            int count = 1;
            string colName = "Объект";
            // An empty answer keeps the default count of 1. A non-numeric answer makes int.Parse
            // throw, the empty catch swallows it, and count also stays 1.
            string valueStr = jig.GetText("Количество созданных объектов (1)");
            if (valueStr != "")
            {
                try
                {
                    count = int.Parse(valueStr);
                }
                catch (Exception) { }
            }
            valueStr = jig.GetText("Колонка записи созданных объектов (Объект)");
            if (valueStr != "")
            {
                colName = valueStr;
            }
            Test.listAfter = Test.GetIds(Test.listBefore);
            if(Test.IsDebug())
                McContext.ShowNotification("Количество объектов после создания: " + Test.listAfter.Count().ToString());
            // On a match, the row is coloured trueColor, the column is cleared and then filled
            // with one handle for each object found. On a mismatch, the row is coloured falseColor
            // and the actual count goes to Test.testError.
            if (Test.listAfter.Count == count)
            {
                if (Test.IsDebug())
                    McContext.ShowNotification("Количество объектов равно " + count.ToString());
                Test.setColorRowParam(Test.trueColor);
                Test.setTextToTable(colName, "");
                foreach (McObjectId id in Test.listAfter)
                {
                    Test.setHandleToTable(colName, id);
                }
            }
            else
            {
                if (Test.IsDebug())
                    McContext.ShowNotification("Количество объектов неравно " + count.ToString());
                Test.setColorRowParam(Test.falseColor);
                Test.testError("Создано объектов: " + Test.listAfter.Count.ToString());
            }
        }
        #endregion

        #region test_zoom
        /// <summary>
        /// Passes the typed filter text to Test.zoom. An empty answer does nothing.
        /// </summary>
        [CommandMethod("T_ZOOM", CommandFlags.Modal)]
        [CommandMethod("TESTTOOL_ZOOM", CommandFlags.Modal)]
        [CommandMethod("TEST_ZOOM", CommandFlags.Modal)]
        public void test_zoom()
        {
            InputJig jig = new InputJig();
            string filterStr = jig.GetText("Объект зума");
            if (filterStr != "")
            {
                Test.zoom(filterStr);
            }
        }
        #endregion
        #region test023
        /// <summary>
        /// Deletes a file with the typed name from the user's temp directory.
        /// </summary>
        [CommandMethod("T_DELETE_TEMP_FILE", CommandFlags.Modal)]
        [CommandMethod("TESTTOOL_DELETE_TEMP_FILE", CommandFlags.Modal)]
        [CommandMethod("TEST_DELETE_TEMP_FILE", CommandFlags.Modal)]
        public void test023()
        {
            InputJig jig = new InputJig();
            string filename = jig.GetText("Имя временного файла:");
            // GetTempPath returns a path that ends with a directory separator, so plain
            // concatenation gives a valid full path.
            string fullFileName = System.IO.Path.GetTempPath() + filename;
            // File.Delete does not throw when the file does not exist, so asking to delete a
            // missing file does nothing.
            System.IO.File.Delete(fullFileName);
        }
        #endregion
    }
}
